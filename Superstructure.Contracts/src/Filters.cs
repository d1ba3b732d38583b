namespace Superstructure.Contracts;

/// <summary>
/// The one universal Filter, the same on every host. `KindOf` says what a record is, `Span` says
/// between which two elevations a thing lies. Kinds, sections, materials, types, levels and load
/// cases each narrow the selection.
/// </summary>
public static class Filters
{
    /// <summary>The component's name.</summary>
    public const string Name = "Filter";

    /// <summary>
    /// What a thing kinds as, `null` where it is none of the standard kinds (line or surface
    /// member, node, support, load).
    /// </summary>
    public static FilterKind? KindOf(object? o)
        => o is MemberSpec ? FilterKind.LineMember
         : o is SurfaceSpec ? FilterKind.SurfaceMember
         : o is NodeSpec ? FilterKind.Node
         : o is SupportSpec or EdgeSupportSpec or ElasticFoundationSpec ? FilterKind.Support
         : Loads.IsLoad(o) ? FilterKind.Load
         : null;

    /// <summary>
    /// Run the filter. One flag per object, true where it is selected. Each flag is one object's
    /// own verdict. Every criterion left empty admits everything; an object of no kind is never
    /// selected and is noted.
    /// </summary>
    /// <param name="objects">The objects to run the filter over, in order.</param>
    /// <param name="c">What the filter is told.</param>
    /// <param name="model">This model's gridlines, loads and tolerance.</param>
    public static FilterOutcome Run(IReadOnlyList<object> objects, FilterCriteria c, FilterModel model)
    {
        var notes = new List<string>();
        // Levels come from the model, from gridlines among the objects and from gridlines given as
        // wanted levels, so a wanted gridline counts even when the model lacks it. Duplicates
        // across these sources collapse by key.
        var (elevations, levelLines) = Levels(model.Gridlines.Concat(objects.OfType<GridlineSpec>()).Concat(c.Levels.OfType<GridlineSpec>()));
        // A null band list means no level criterion. An empty list means levels were asked for but
        // none matched, and then nothing passes the level test, because Any over no bands is
        // false.
        var bands = c.Levels.Count == 0 ? null : WantedBands(c.Levels, (elevations, levelLines), notes);
        // This is noted only when a level criterion was given. With fewer than two elevations,
        // SpanIntersectsBand always returns false.
        if (bands is not null && elevations.Count < 2)
            notes.Add((elevations.Count == 0 ? "No level" : "One level")
                + " in the model. Level bands need two levels or more, so nothing is on a level.");
        // Loads passed among the objects join the model's loads. A node or member can then be
        // selected by a load given alongside it.
        var loads = model.Loads.Concat(objects.Where(o => KindOf(o) == FilterKind.Load)).ToList();
        var selected = new bool[objects.Count];
        var unknown = 0;
        for (var i = 0; i < objects.Count; i++)
        {
            var o = objects[i];
            // Objects of no kind keep false, so they fall to Rest and are counted for the note.
            if (KindOf(o) is not { } kind)
            {
                unknown++;
                continue;
            }
            // The criteria are ANDed, and each empty list admits all. A non-empty section or
            // material list rejects objects with no section. A non-empty type list rejects nodes,
            // supports and loads, which have no element type.
            selected[i] = (c.Kinds.Count == 0 || c.Kinds.Contains(kind))
                && (c.Sections.Count == 0 || Tags.SectionOf(o) is { } s && c.Sections.Any(w => SectionIs(s, w)))
                && (c.Materials.Count == 0 || Tags.SectionOf(o)?.Material is { } m && c.Materials.Any(w => MaterialIs(m, w)))
                && (c.Types.Count == 0 || TypeOf(o) is { } t && c.Types.Contains(t))
                && (bands is null || Span(o) is { } span && bands.Any(b => FilterLevels.SpanIntersectsBand(elevations, span.Zmin, span.Zmax, b)))
                && (c.Cases.Count == 0 || Loaded(o, c.Cases, loads, model.ToleranceM));
        }

        if (unknown > 0)
            notes.Add($"{unknown} objects are not line or surface members, nodes, supports or loads; they go to Rest.");
        return new(selected, notes);
    }

    /// <summary>Whether a section is the one wanted, by its key or by one of its names.</summary>
    public static bool SectionIs(SectionSpec s, object wanted)
        => wanted switch
        {
            SectionSpec w => w.Key.Length > 0 && w.Key == s.Key,
            string n => NameKey(n) is { Length: > 0 } key
                && new[] { s.Details?.Mark, s.Details?.Label, s.Designation, s.Profile?.ToString(), s.DisplayName }
                    .Any(v => v is not null && NameKey(v) == key),
            _ => false,
        };

    /// <summary>
    /// Whether a material is the one wanted: a material object of the same key, or a name that its
    /// name, grade or display name carries.
    /// </summary>
    public static bool MaterialIs(MaterialSpec m, object wanted)
        => wanted switch
        {
            MaterialSpec w => w.Key.Length > 0 && w.Key == m.Key,
            string n => NameKey(n) is { Length: > 0 } key
                && new[] { m.Name, m.Grade, m.DisplayName }.Any(v => v is not null && NameKey(v) == key),
            _ => false,
        };

    /// <summary>Whether a load case is the one wanted, by its key or by its name.</summary>
    public static bool CaseIs(LoadCaseSpec c, object wanted)
        => wanted switch
        {
            LoadCaseSpec w => w.Key.Length > 0 && w.Key == c.Key,
            string n => n.Trim().Length > 0
                && string.Equals(c.Name.Trim(), n.Trim(), StringComparison.OrdinalIgnoreCase),
            _ => false,
        };

    /// <summary>
    /// This is a shared empty alias array for choices that take no other spellings.
    /// </summary>
    private static readonly string[] None = [];

    /// <summary>The canonical key of a name, as the catalogue gives it; sections and materials compare by it.</summary>
    private static string NameKey(string name) => Catalogue.Key(name);

    /// <summary>The element type of a line or surface member, `null` for anything else.</summary>
    private static ElementType? TypeOf(object o)
        => o is MemberSpec member ? MemberTypes.Of(member.Kind)
         : o is SurfaceSpec surface ? MemberTypes.Of(surface.Kind)
         : null;

    /// <summary>What the filter kinds choice offers.</summary>
    public static readonly Choice<FilterKind> Kinds = new(
        ("line member", FilterKind.LineMember, ["line members", "line"]),
        ("surface member", FilterKind.SurfaceMember, ["surface members", "surface"]),
        ("node", FilterKind.Node, ["nodes"]),
        ("support", FilterKind.Support, ["supports"]),
        ("load", FilterKind.Load, ["loads"]));

    /// <summary>What the filter types choice offers.</summary>
    public static readonly Choice<ElementType> Types = new(
        ("beam", ElementType.Beam, None),
        ("column", ElementType.Column, None),
        ("brace", ElementType.Brace, None),
        ("slab", ElementType.Slab, None),
        ("wall", ElementType.Wall, None),
        ("plate", ElementType.Plate, None),
        ("rigid link", ElementType.RigidLink, None),
        ("deep beam", ElementType.DeepBeam, None));

    /// <summary>The filter's own inputs, with the nicknames it is called by.</summary>
    public static readonly IReadOnlyList<(string Name, string Nickname)> Inputs =
    [
        ("Objects", "O"),
        ("Kind", "K"),
        ("Section", "Sc"),
        ("Material", Nicknames.Of("Material")),
        ("Type", Nicknames.Of("Type")),
        ("Level", "Lv"),
        ("Load case", Nicknames.Of("Load case")),
    ];

    /// <summary>The filter's own outputs.</summary>
    public static readonly IReadOnlyList<(string Name, string Nickname)> Outputs =
    [
        ("Selected", "Sel"),
        ("Rest", "Rst"),
    ];

    /// <summary>The vertical reach of a thing, `null` where it has none.</summary>
    public static (double Zmin, double Zmax)? Span(object? o)
    {
        // Any object not listed here has no span, so it never passes a level criterion.
        IReadOnlyList<Vec3d>? pts = o is MemberSpec member ? LineGeometry.Points(member)
            : o is SurfaceSpec surface ? surface.Vertices
            : o is NodeSpec node ? [node.Point]
            : o is SupportSpec support ? [support.Point]
            : o is EdgeSupportSpec edge && edge.Surface is { } host && edge.EdgeIndex < host.Vertices.Count
                && edge.EdgeIndex >= 0 ? [host.Vertices[edge.EdgeIndex], host.Vertices[(edge.EdgeIndex + 1) % host.Vertices.Count]]
            : o is ElasticFoundationSpec founding ? founding.Surface.Vertices
            : o is PointLoadSpec { Point: { } loadPoint } ? [loadPoint]
            : o is LineLoadSpec { Member: { } line } ? LineGeometry.Points(line)
            : o is SurfaceLineLoadSpec ring ? ring.Polyline
            : o is MemberPointLoadSpec { Member: { } carrier } t ? Places.Along(carrier, t.Position) is { } at ? [at] : null
            : o is AreaLoadSpec area ? area.Polygon
            : o is SurfaceLoadSpec { Surface: { } loaded } ? loaded.Vertices
            : o is SettlementSpec { Point: { } settled } ? [settled]
            : null;
        // An empty point list counts as no span, so Min and Max never run on an empty sequence.
        return pts is { Count: > 0 } ? (pts.Min(p => p.Z), pts.Max(p => p.Z)) : null;
    }

    /// <summary>
    /// Whether a thing is loaded by a wanted case: a load by its own case, a node by point loads or
    /// settlements at it within tolerance, a line member by line or point loads on it.
    /// </summary>
    private static bool Loaded(object o, IReadOnlyList<object> cases, IReadOnlyList<object> loads, double tolerance)
    {
        bool InCase(LoadCaseSpec c) => cases.Any(w => CaseIs(c, w));
        // Anything that carries its own case is judged only by that case. A load is never selected
        // because of other loads near it.
        return Loads.CaseOf(o) is { } oneCase ? InCase(oneCase)
            : o is NodeSpec node ? loads.OfType<PointLoadSpec>().Any(p => InCase(p.Case)
                    && p.Point is { } at && at.DistanceTo(node.Point) <= tolerance)
                || loads.OfType<SettlementSpec>().Any(t => InCase(t.Case)
                    && t.Point is { } at && at.DistanceTo(node.Point) <= tolerance)
            : o is MemberSpec member ? loads.OfType<LineLoadSpec>().Any(l => InCase(l.Case)
                    && l.Member is { } of && SameMember(of, member))
                || loads.OfType<MemberPointLoadSpec>().Any(l => InCase(l.Case)
                    && l.Member is { } on && SameMember(on, member))
            : false;
    }

    /// <summary>
    /// Whether two members are one member: by application id where the first carries one and the
    /// ids agree, otherwise by key where the first has one.
    /// </summary>
    private static bool SameMember(MemberSpec a, MemberSpec b)
    {
        // An application id match counts only when the first member has an id. When the ids
        // differ, the keys may still match.
        if (!string.IsNullOrEmpty(a.AppId) && a.AppId == b.AppId) return true;
        // Empty keys never match, so two keyless members without a shared id are not the same
        // member.
        return a.Key.Length > 0 && a.Key == b.Key;
    }

    /// <summary>
    /// The model's levels from its gridlines: level gridlines with an elevation, one per key,
    /// sorted by elevation.
    /// </summary>
    private static (IReadOnlyList<double> Elevations, IReadOnlyList<GridlineSpec> LevelLines) Levels(IEnumerable<GridlineSpec> gridlines)
    {
        var seen = new HashSet<string>();
        var levels = new List<GridlineSpec>();
        foreach (var g in gridlines)
        {
            if (g.Axis != GridAxisKind.Level || g.PositionM is not { } m) continue;
            // A gridline without a key is keyed by its elevation and label, formatted invariantly
            // so the key does not depend on culture, e.g. "3.5/L2". Two keyless gridlines with the
            // same elevation and label count as one level.
            var key = g.Key.Length > 0 ? g.Key : FormattableString.Invariant($"{g.PositionM}/{g.Label}");
            if (seen.Add(key)) levels.Add(g);
        }

        // OrderBy is stable, so levels at equal elevations keep the order in which they were
        // found.
        var sorted = FilterLevels.Sort(levels.Select(l => (l.PositionM!.Value, l)));
        // Band indices refer to positions in this sorted order, for both the elevations and the
        // gridlines.
        return (sorted.Select(s => s.Item1).ToList(), sorted.Select(s => s.Item2).ToList());
    }

    /// <summary>Match each wanted level against the model's levels: a gridline by its key, or else by elevation and label; a name by label. Each wanted level that matches none is noted.</summary>
    private static List<int> WantedBands(IReadOnlyList<object> wanted, (IReadOnlyList<double> Elevations, IReadOnlyList<GridlineSpec> LevelLines) levels, List<string> notes)
    {
        var bands = new List<int>();
        foreach (var w in wanted)
        {
            var found = false;
            // There is no break here. A label or key shared by several levels adds every one of
            // them as a band.
            for (var i = 0; i < levels.LevelLines.Count; i++)
            {
                var l = levels.LevelLines[i];
                var same = w switch
                {
                    GridlineSpec g => g.Key.Length > 0 ? g.Key == l.Key : g.PositionM == l.PositionM && g.Label == l.Label,
                    string n => string.Equals((l.Label ?? "").Trim(), n.Trim(), StringComparison.OrdinalIgnoreCase),
                    _ => false,
                };
                if (!same) continue;
                bands.Add(i);
                found = true;
            }

            if (found) continue;
            // Only wanted levels that matched nothing are noted, one note each.
            notes.Add(w switch
            {
                GridlineSpec g and { Axis: not GridAxisKind.Level } => $"Level: {g} is not a level (a Z gridline); it names no level.",
                string n => "Level: the model has no level labelled \"" + n.Trim() + "\".",
                _ => $"Level: \"{w}\" is not a Level gridline or its label.",
            });
        }

        return bands;
    }
}

/// <summary>The level-band tests the filters share.</summary>
public static class FilterLevels
{
    /// <summary>Sort elevation-keyed levels ascending, carrying each level with its elevation.</summary>
    public static List<(double Elevation, T Level)> Sort<T>(IEnumerable<(double Elevation, T Level)> levels) => [.. levels.OrderBy(l => l.Elevation)];

    /// <summary>The index of the level a height belongs to: the nearest one, the split between two levels lying halfway between them; -1 where there are no levels.</summary>
    public static int LevelOfZ(IReadOnlyList<double> elevations, double z)
    {
        // -1 lies below every band index, so callers that compare against bands select nothing.
        if (elevations.Count == 0) return -1;
        var at = 0;
        // Each level owns heights up to the midpoint with the next level, and the midpoint itself
        // stays with the lower one. For elevations 0, 3 and 7: z = 1.5 gives level 0, z = 1.6
        // gives 1, z = 5 gives 1, and z = 5.1 gives 2.
        for (var i = 0; i + 1 < elevations.Count; i++)
            if (z > 0.5 * (elevations[i] + elevations[i + 1])) at = i + 1;
        return at;
    }

    /// <summary>Whether a thing's vertical reach zmin..zmax covers a level: the levels of its two ends and every one between. Needs two levels or more.</summary>
    public static bool SpanIntersectsBand(IReadOnlyList<double> elevations, double zmin, double zmax, int band)
    {
        // An inverted span is treated as empty and covers no level.
        if (elevations.Count < 2 || zmin > zmax) return false;
        var lo = LevelOfZ(elevations, zmin);
        var hi = LevelOfZ(elevations, zmax);
        // A span covers every level between those of its two ends. With elevations 0, 3 and 7, a
        // span from 1.6 to 5.1 covers bands 1 and 2 but not 0.
        return band >= lo && band <= hi;
    }
}
