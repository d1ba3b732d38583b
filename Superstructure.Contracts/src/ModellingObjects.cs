/*
 * Field tables for mass details, masses, void cutters and nodes. Each field pairs a getter with a
 * setter that returns a new record through `with`, so the record passed in is never changed. When
 * input can only be partly taken, a setter throws FieldException whose Partial holds the record
 * built from what was accepted. Where a table sets Complete, it returns a message while the object
 * still lacks its required input and null once it is complete. KeyKind names the key's kind, and
 * WithKey stamps a key onto a record.
 */
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

public static class MassDetailsObject
{
    /// <summary>
    /// Text that stands for the world grid in the Unsupported grids field. The getter writes it in
    /// place of each null entry, and it is the field's empty item.
    /// </summary>
    public const string WorldGrid = "Main grid";

    /// <summary>
    /// Replaces ExcludedLevels wholesale with the level gridlines among the flattened items.
    /// Anything else is described by its ToString, with "" when that is null.
    /// </summary>
    private static MassDetails Levels(MassDetails d, object? v)
    {
        var levels = new List<GridlineSpec>();
        var notLevels = new List<string>();
        foreach (var item in ModellingFields.Items(v))
        {
            if (item is GridlineSpec level && level.Axis == GridAxisKind.Level) levels.Add(level);
            else notLevels.Add(item.ToString() ?? "");
        }
        // The partial record is built before the check so that the exception below can carry the
        // accepted levels.
        var partial = d with { ExcludedLevels = levels };
        // Names every rejected item at once and picks "is" or "are" from their count. For example,
        // two rejected items read "a, b are not a level".
        if (notLevels.Count > 0)
            throw new FieldException($"only levels make slabs; {string.Join(", ", notLevels)} {(notLevels.Count == 1 ? "is" : "are")} not a level, left out.") { Partial = partial };
        return partial;
    }

    /// <summary>
    /// A null entry in the result means the world grid. So GridSeriesSpec items are kept as they
    /// are, items that ModellingFields.IsWorldGrid recognises become null, and the rest are
    /// rejected by their text.
    /// </summary>
    private static MassDetails Grids(MassDetails d, object? v)
    {
        var grids = new List<GridSeriesSpec?>();
        var neither = new List<string>();
        foreach (var item in ModellingFields.Items(v))
        {
            if (item is GridSeriesSpec series) grids.Add(series);
            else if (ModellingFields.IsWorldGrid(item)) grids.Add(null);
            else neither.Add(FieldValues.Text(item));
        }
        var partial = d with { UnsupportedGrids = grids };
        // Quotes each rejected item and joins them as "x", "y". Partial still holds every accepted
        // series and world-grid entry.
        if (neither.Count > 0)
            throw new FieldException($"\"{string.Join("\", \"", neither)}\" {(neither.Count == 1 ? "is" : "are")} neither a Grid series nor the world grid; left out.") { Partial = partial };
        return partial;
    }

    /// <summary>
    /// Release fields write the A (start) or B (end) member of the column or beam release pair with
    /// a nested `with`, so the other end of the pair is kept.
    /// </summary>
    public static readonly PassThrough<MassDetails> Table = new PassThrough<MassDetails>(
        "Mass details",
        Nicknames.Of("Mass details"),
        "Create or edit mass details: base supports, what the mass leaves out, releases and name.",
        () => MassDetails.Default,
        new PassField<MassDetails>(
            "Base supports",
            "BSp",
            "True pins the feet of the base columns. Default: true",
            FieldKind.Boolean,
            d => d.BaseSupports,
            (d, v) => d with { BaseSupports = FieldValues.Boolean(v) }),
        new PassField<MassDetails>(
            "Excluded levels",
            "XL",
            "Levels that make no slab in the mass; columns run through them. Default: none",
            FieldKind.Object,
            d => d.ExcludedLevels,
            Levels)
        { List = true },
        new PassField<MassDetails>(
            "Excluded intersections",
            "XI",
            "Points on grid crossings that make no column in the mass. Default: none",
            FieldKind.Point,
            d => d.ExcludedIntersections,
            (d, v) => d with { ExcludedIntersections = ModellingFields.Items(v).OfType<Vec3d>().ToList() })
        { List = true },
        new PassField<MassDetails>(
            "Unsupported grids",
            "XS",
            "Grid series whose base columns get no support. An empty item or \"Main grid\" is the world grid. Default: none",
            FieldKind.Generic,
            d => d.UnsupportedGrids
                    .Select(s => s is null ? (object)WorldGrid : s)
                    .ToList(),
            Grids)
        { List = true, EmptyItem = WorldGrid },
        ReleaseFields.Of<MassDetails>(
            "Column Release Start",
            "ReS",
            "each column's start, its foot",
            d => d.ColumnReleases.A,
            (d, r) => d with { ColumnReleases = d.ColumnReleases with { A = r } }),
        ReleaseFields.Of<MassDetails>(
            "Column Release End",
            "ReE",
            "each column's end, its top",
            d => d.ColumnReleases.B,
            (d, r) => d with { ColumnReleases = d.ColumnReleases with { B = r } }),
        ReleaseFields.Of<MassDetails>(
            "Beam Release Start",
            "ReS",
            "each primary beam's start",
            d => d.BeamReleases.A,
            (d, r) => d with { BeamReleases = d.BeamReleases with { A = r } }),
        ReleaseFields.Of<MassDetails>(
            "Beam Release End",
            "ReE",
            "each primary beam's end",
            d => d.BeamReleases.B,
            (d, r) => d with { BeamReleases = d.BeamReleases with { B = r } }),
        ModellingFields.Name<MassDetails>(
            "Name of the mass. Default: \"Volume n\"",
            d => d.Name,
            (d, n) => d with { Name = n }));
}

public static class MassObject
{
    /// <summary>
    /// Flattens nested lists, then sorts the items into prisms and meshes. Throws if any item is
    /// neither.
    /// </summary>
    public static MassSpec WithSolids(MassSpec m, IReadOnlyList<object?> items)
    {
        // Flattens one level only. Each item that is itself a sequence of objects is spread into
        // its elements, and lists nested deeper stay as single items.
        items = items.SelectMany(i => i is IEnumerable<object?> many ? (IEnumerable<object?>)many : [i]).ToList();
        // The first item that is neither a Prism nor a SolidMesh aborts the call. This exception
        // has no Partial, so nothing from the call is kept.
        if (items.FirstOrDefault(i => i is not (Prism or SolidMesh)) is { } other)
            throw new FieldException($"a {other.GetType().Name} is not a closed solid.");
        // Prisms is always replaced by a list. Solids becomes null rather than an empty list when
        // no meshes came in.
        var meshes = items.OfType<SolidMesh>().ToList();
        return m with
        {
            Prisms = items.OfType<Prism>().ToList(),
            Solids = meshes.Count > 0 ? meshes : null,
        };
    }

    /// <summary>
    /// Corrects framing details to what a mass can use and keeps one note per correction. EdgeBeams
    /// is forced to false and Type to Beam.
    /// </summary>
    private static MassSpec Framing(MassSpec m, FramingDetails d)
    {
        var notes = new List<string>();
        if (d.EdgeBeams) { notes.Add("a mass's bays take no edge beams: its primary beams are its edges. Left out."); d = d with { EdgeBeams = false }; }
        if (d.Type != MemberKind.Beam) { notes.Add($"a mass's secondary beams are beams; the {Choices.MemberType.Plain(d.Type)} type is left out."); d = d with { Type = MemberKind.Beam }; }
        var partial = m with { Framing = d };
        // Every correction is reported in one message joined by spaces, and Partial carries the
        // mass with the corrected details. For example, edge beams set together with a non-beam
        // type gives two notes and both fixes.
        if (notes.Count > 0) throw new FieldException(string.Join(" ", notes)) { Partial = partial };
        return partial;
    }

    /// <summary>
    /// The default mass has an empty key and no prisms, so Complete asks for a Solid until one is
    /// wired.
    /// </summary>
    public static readonly PassThrough<MassSpec> Table = new PassThrough<MassSpec>(
        "Mass",
        Nicknames.Of("Mass"),
        "Create or edit a mass: solids the app turns into slabs at every level, columns at every grid crossing, and beams where sections are given.",
        () => new MassSpec("", []),
        new PassField<MassSpec>(
            "Solid",
            "S",
            "Closed solids. One swept along a straight line (a polygon, circle or ellipse) is held as drawn; any other is cut at the model's levels, a storey a solid. Stack them for setbacks. Required",
            FieldKind.Surface,
            m =>
            {
                // The Solid output lists the prisms first and then the meshes, which mirrors how
                // WithSolids splits them. With no meshes, the Prisms list is returned as it
                // stands.
                var meshes = m.Solids;
                return meshes is { Count: > 0 }
                    ? m.Prisms.Cast<object>().Concat(meshes).ToList()
                    : m.Prisms;
            },
            (m, v) => WithSolids(m, ModellingFields.Items(v).ToList()))
        { List = true },
        new PassField<MassSpec>(
            "Slab section",
            "SS",
            "Section of the slabs, from Surface section. Default: the model's",
            FieldKind.Object,
            m => m.SlabSection,
            (m, v) => m with { SlabSection = ModellingFields.SurfaceSection(v) }),
        new PassField<MassSpec>(
            "Column section",
            "CS",
            "Section of the columns, from Line section. Default: the model's",
            FieldKind.Object,
            m => m.ColumnSection,
            (m, v) => m with { ColumnSection = ModellingFields.LineSection(v) }),
        new PassField<MassSpec>(
            "Primary beams",
            "PB",
            "Section of the primary beams, from Line section: a beam on every gridline between two columns. Default: no primary beams",
            FieldKind.Object,
            m => m.BeamSection,
            (m, v) => m with { BeamSection = ModellingFields.LineSection(v) }),
        new PassField<MassSpec>(
            "Secondary beams",
            "SB",
            "Section of the secondary beams, from Line section: every bay is framed. Default: no secondary beams",
            FieldKind.Object,
            m => m.SecondarySection,
            (m, v) => m with { SecondarySection = ModellingFields.LineSection(v) }),
        new PassField<MassSpec>(
            "Framing details",
            Nicknames.Of("Framing details"),
            "Count or spacing, flip and releases of the secondary beams, from Framing details. Default: at most 2 m apart",
            FieldKind.Object,
            m => m.Framing,
            (m, v) => v is FramingDetails d
                ? Framing(m, d)
                : throw new FieldException($"a {v.GetType().Name} is not Framing details.")),
        new PassField<MassSpec>(
            "Mass details",
            Nicknames.Of("Mass details"),
            "Base supports, what the mass leaves out, releases and name, from Mass details",
            FieldKind.Object,
            m => m.Details,
            (m, v) => v is MassDetails d ? m with { Details = d } : throw new FieldException($"a {v.GetType().Name} is not Mass details.")),
        new PassField<MassSpec>(
            "Framings",
            Nicknames.Of("Framing"),
            "Framings generated in the bays. Empty until the mass comes from a model",
            FieldKind.Object,
            m => m.GeneratedFramings.Count > 0 ? m.GeneratedFramings : null,
            (m, _) => m)
        { List = true, OutputOnly = true },
        new PassField<MassSpec>(
            "Blocks",
            Nicknames.Of("Block"),
            "Floor blocks generated. Empty until the mass comes from a model",
            FieldKind.Object,
            m => m.GeneratedBlocks.Count > 0 ? m.GeneratedBlocks : null,
            (m, _) => m)
        { List = true, OutputOnly = true })
    {
        // Returns null when the mass has at least one solid, and otherwise the message telling the
        // user what is missing.
        Complete = m => m.SolidCount is 0 ? "A mass needs a Solid." : null,
        KeyKind = "mass",
        WithKey = (m, key) => m with { Key = key },
    };
}

/// <summary>
/// Cuts is read from text through CutsChoice, which also accepts the listed other names such as
/// "riser" or "mass".
/// </summary>
public static class VoidCutterObject
{
    /// <summary>What a void cutter cuts, with the other names each goes by.</summary>
    public static readonly Choice<VoidCuts> CutsChoice = new([
        ("surfaces", VoidCuts.Surfaces, ["surface", "riser"]),
        ("masses", VoidCuts.Masses, ["mass"]),
    ]);

    /// <summary>
    /// The Solid field holds exactly one of Solid or Mesh. Setting either one clears the other and
    /// also resets Stack to empty and PrismIds to null.
    /// </summary>
    public static readonly PassThrough<VoidCutterSpec> Table = new PassThrough<VoidCutterSpec>(
        "Void cutter",
        Nicknames.Of("Void cutter"),
        "Create or edit a void cutter: a solid that cuts openings through surface members, or a void through masses.",
        () => new VoidCutterSpec(""),
        new PassField<VoidCutterSpec>(
            "Solid",
            "S",
            "A closed solid. One swept along a straight line (a polygon, circle or ellipse) is held as drawn; any other is cut at the model's levels, a storey a solid",
            FieldKind.Surface,
            v => (object?)v.Solid ?? v.Mesh,
            (v, x) => x switch
            {
                Prism p => v with { Solid = p, Mesh = null, Stack = [], PrismIds = null },
                SolidMesh m => v with { Solid = null, Mesh = m, Stack = [], PrismIds = null },
                _ => throw new FieldException("not a closed solid."),
            })
        { OnObject = true, MadeFrom = "Closed solid" },
        new PassField<VoidCutterSpec>(
            "Cuts",
            "C",
            "What it cuts: surface members it passes, or other masses. Default: Surfaces",
            FieldKind.Choice,
            v => CutsChoice.NameOf(v.Cuts),
            (v, x) => v with
            {
                Cuts = CutsChoice.Parse(FieldValues.Text(x))
                    ?? throw new FieldException($"\"{x}\" is not one of {CutsChoice.Describe()}."),
            })
        { Choices = CutsChoice.Names },
        ModellingFields.Name<VoidCutterSpec>(
            "Name of the cutter. Default: \"Riser n\" or \"Volume n\"",
            v => v.Name,
            (v, n) => v with { Name = n }))
    {
        // A cutter counts as complete with a solid or a non-empty Stack. Setting the Solid field
        // empties Stack, so after that HasSolid alone decides.
        Complete = v => v.HasSolid || v.Stack.Count != 0
            ? null
            : "A void cutter needs a solid: wire a closed solid into Void cutter.",
        KeyKind = "voidcutter",
        WithKey = (v, key) => v with { Key = key },
    };
}

/// <summary>
/// A node starts at a NaN point, and its X coordinate is what marks it as unplaced.
/// </summary>
public static class NodeObject
{
    /// <summary>
    /// Point of a node that has none yet; such a node is not complete until a point is wired.
    /// </summary>
    private static readonly Vec3d Unplaced = new(double.NaN, double.NaN, double.NaN);

    /// <summary>
    /// The Point getter returns null while X is not finite, so an unplaced node shows no point. Any
    /// value that is not a Vec3d throws without a Partial, which leaves the node as it was.
    /// </summary>
    public static readonly PassThrough<NodeSpec> Table = new PassThrough<NodeSpec>(
        "Node",
        Nicknames.Of("Node"),
        "Create or edit a node. Member ends, supports and loads within the tolerance land on it.",
        () => new NodeSpec("", Unplaced),
        new PassField<NodeSpec>(
            "Point",
            "Pt",
            "",
            FieldKind.Point,
            n => double.IsFinite(n.Point.X) ? (object?)n.Point : null,
            (n, v) => n with { Point = v is Vec3d p ? p : throw new FieldException($"\"{v}\" is not a point.") })
        { OnObject = true, MadeFrom = "Point" },
        new PassField<NodeSpec>(
            "Label",
            Nicknames.Of("Label"),
            "Name of the node, a label: two nodes may share one",
            FieldKind.Text,
            n => n.Name,
            (n, v) => n with { Name = ModellingFields.Text(v) }))
    {
        // Uses the same finiteness test on X as the Point getter, so a node shows a point exactly
        // when it is complete.
        Complete = n => double.IsFinite(n.Point.X) ? null : "A node needs a point: wire one into Node.",
        KeyKind = "node",
        WithKey = (n, key) => n with { Key = key },
    };
}
