/*
 * Converts structural member and surface specs to and from Grasshopper meta data entries named
 * under "Structural". Reading begins with geometry: OfCurve turns a curve into a vertex path, and
 * Read builds a default MemberSpec along it and overlays each carried value through Carried.
 * ReadSurface overlays carried values onto an existing SurfaceSpec in the same way. Carried
 * records any name that is present but holds the wrong kind of value into an optional unread
 * collection. Writing flattens a spec into name/value entries, either through LineValues or
 * SurfaceEntries, and Replace then drops stale structural names before merging. A piece move with
 * a negative determinant counts as a mirror, which flips the Y offset and reference point on both
 * read and write; the file also holds display colouring and hash-based item identifiers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;

using Rhino.Geometry;

using Superstructure.Contracts;
using Superstructure.Rhino;

using GhColour = Grasshopper2.Types.Colour.Colour;
using GhMaterial = Grasshopper2.Data.Meta.Material;
using Section = Superstructure.Contracts.SectionSpec;

namespace Superstructure.Grasshopper2;

/// <summary>
/// The bridge between a grasshopper meta value and <see cref="MemberSpec"/>.
/// </summary>
internal static class MemberValues
{
    /// <summary>
    /// Added to the wire thickness a structural line takes on canvas.
    /// </summary>
    public const double StrokeExtra = 1.5;

    /// <summary>
    /// A carred value, or <see cref="MetaValue.Null"/> on a type it cannot carry.
    /// </summary>
    internal static MetaValue Value(object value) =>
        MetaValue.TryCreate(value, out MetaValue made, out _) ? made : MetaValue.Null;

    /// <summary>
    /// A set of values carred as <see cref="StructuralNames.Written"/>.
    /// </summary>
    internal static MetaData Bundle(List<(MetaName Name, MetaValue Value)> entries) =>
        new(entries.ToArray());

    /// <summary>
    /// Whether any value is carred as <see cref="StructuralNames.Written"/>.
    /// </summary>
    public static bool Carries(MetaData meta) =>
        meta.Names().Any(n => n.Count > 1 && n[0] == "Structural");

    /// <summary>Whether any member value is carred.</summary>
    public static bool CarriesMemberValues(MetaData meta) =>
        meta.Names().Any(n => n.Count > 1
            && n[0] == "Structural"
            && !n.Equals(StructuralNames.Loads)
            && n[1] is not ("Load" or "Node" or "Mass" or "Piece" or "Support"
                or "Framing" or "GridSeries" or "VoidCutter" or "Gridline"));

    /// <summary>Whether any surface value is carred.</summary>
    public static bool CarriesSurfaceValues(MetaData meta) =>
        meta.ContainsName(StructuralNames.Normal);

    /// <summary>
    /// <paramref name="item"/> as a curve, when it is one: a guide curve carrying
    /// values into a canvas component arrives a line, an arc or a polyline.
    /// </summary>
    public static Curve? AsCurve(object item) => item switch
    {
        Curve curve => curve,
        Line line => new LineCurve(line),
        Polyline polyline => polyline.ToPolylineCurve(),
        Arc arc => new ArcCurve(arc),
        _ => null,
    };

    /// <summary>
    /// A member geometry carries, reading its values where it carries
    /// <see cref="StructuralNames.Section"/>, placing it where the geometry is.
    /// </summary>
    public static MemberSpec? OfCurve(Curve curve, MetaData? meta, double scale,
        double toleranceM, out bool values, out string why,
        ICollection<(string Name, string Wanted)>? unread = null)
    {
        // Carries only checks for some two-segment-or-longer name under "Structural", so any
        // structural value at all, even a load, turns value reading on.
        values = meta is not null && Carries(meta);
        // A null path or one with fewer than two vertices cannot form a member, so null is
        // returned with why as MemberPath set it.
        List<Vec3d>? path = RhinoGeometry.MemberPath(curve, scale, toleranceM,
            out MemberShape shape, out why);
        if (path is null || path.Count < 2)
            return null;
        // Without carried values the read runs over MetaData.Empty, which yields pure defaults and
        // adds nothing to unread.
        MemberSpec member = Read(values && meta is not null ? meta : MetaData.Empty,
            path, shape, unread);
        // Identity's key and origin are copied on only when there is a non-empty key or an origin;
        // otherwise the member keeps the empty key Read gave it.
        return ModelOutputs.Identity(curve) is var (key, origin) && (key.Length > 0 || origin is not null)
            ? member with { Key = key, Origin = origin }
            : member;
    }

    /// <summary>
    /// A fresh <see cref="MemberSpec"/> between <paramref name="start"/> and
    /// <paramref name="end"/>, every structural value carred on the way in.
    /// </summary>
    public static MemberSpec Read(MetaData meta, Vec3d start, Vec3d end) =>
        Read(meta, [start, end], MemberShape.Straight);

    /// <summary>
    /// A fresh <see cref="MemberSpec"/> along <paramref name="vertices"/>, every
    /// structural value carred on the way in.
    /// </summary>
    public static MemberSpec Read(MetaData meta, IReadOnlyList<Vec3d> vertices, MemberShape shape,
        ICollection<(string Name, string Wanted)>? unread = null)
    {
        // The starting spec guesses its kind from the vertices and marks it automatic, so a later
        // write omits Type unless a carried type below clears TypeAuto.
        MemberSpec spec = new("", vertices, shape, MemberTypes.Line(vertices), null) { TypeAuto = true };

        // A type text that does not parse as a MemberKind leaves the guessed kind and is not
        // reported as unread.
        if (Carried(meta, StructuralNames.Type, "a text", unread, out string? kind)
            && Enum.TryParse(kind, out MemberKind parsed))
            spec = spec with { Kind = parsed, TypeAuto = false };
        if (Carried(meta, StructuralNames.Angle, "a number", unread, out double angle))
            spec = spec with { AngleRad = angle };

        // Offsets are carried in millimetres and stored in metres, with a missing value meaning
        // zero: OffsetY 250 and no OffsetZ give (0, 0.25, 0).
        double offsetY = Carried(meta, StructuralNames.OffsetY, "a number", unread, out double oy) ? oy : 0;
        double offsetZ = Carried(meta, StructuralNames.OffsetZ, "a number", unread, out double oz) ? oz : 0;
        spec = spec with { OffsetM = new Vec3d(0, offsetY / 1000, offsetZ / 1000) };

        // A release text that Releases.Parse rejects leaves the default releases without reporting
        // it.
        if (Carried(meta, StructuralNames.ReleaseStart, "a text", unread, out string? releaseStart)
            && Releases.Parse(releaseStart) is { } rs)
            spec = spec with { ReleasesA = rs };
        if (Carried(meta, StructuralNames.ReleaseEnd, "a text", unread, out string? releaseEnd)
            && Releases.Parse(releaseEnd) is { } re)
            spec = spec with { ReleasesB = re };
        // Precamber is carried in millimetres, so 15 becomes 0.015 m.
        if (Carried(meta, StructuralNames.Precamber, "a number", unread, out double precamber))
            spec = spec with { PrecamberM = precamber / 1000 };

        // An empty name is skipped so the spec keeps its default name.
        if (Carried(meta, StructuralNames.Name, "a text", unread, out string? name) && name.Length > 0)
            spec = spec with { Name = name };
        if (Carried(meta, StructuralNames.ReferencePoint, "a text", unread, out string? reference)
            && MemberChoices.ReferencePoints.Parse(reference) is { } point)
            spec = spec with { ReferencePoint = point };
        if (Carried(meta, StructuralNames.StabilityMember, "a text", unread, out string? stability)
            && MemberChoices.Stability.Parse(stability) is { } stab)
            spec = spec with { Stability = stab };
        if (Carried(meta, StructuralNames.SlsSpanMode, "a text", unread, out string? spanMode)
            && MemberChoices.SpanModes.Parse(spanMode) is { } span)
            spec = spec with { SpanMode = span };
        // A carried local Z replaces any angle read above by zeroing AngleRad; LineValues.Of keeps
        // a fixed LocalZ only while the angle is zero, so the pair round-trips.
        if (Carried(meta, StructuralNames.LocalZ, "a direction", unread, out Vector3d localZ))
            spec = spec with { LocalZ = new Vec3d(localZ.X, localZ.Y, localZ.Z), AngleRad = 0 };

        // A rule laid against a reflection runs against its own footprint.
        if (MoveIsMirror(meta) is true)
            spec = spec with
            {
                OffsetM = spec.OffsetM with { Y = -spec.OffsetM.Y },
                ReferencePoint = SpecTransform.MirroredReferencePoint(spec.ReferencePoint),
            };

        // A carried whole section wins. Only when no Section name exists at all is the section
        // made automatic and typed. A Section name holding something else leaves the spec
        // unsectioned, with SectionOf having already reported it.
        if (SectionOf(meta, unread, "a section") is { } section)
            spec = spec with { Section = section };
        else if (!meta.ContainsName(StructuralNames.Section))
            spec = LineMemberObject.Typed(spec with { SectionAuto = true });
        return spec;
    }

    /// <summary>
    /// <paramref name="spec"/> with the values <paramref name="meta"/> carries over it.
    /// </summary>
    public static SurfaceSpec ReadSurface(MetaData meta, SurfaceSpec spec,
        ICollection<(string Name, string Wanted)>? unread = null)
    {
        // A surface type must parse and be a defined SurfaceKind; text that fails either test is
        // reported with the accepted choices, on top of any report Carried made for a non-text
        // value.
        if (Carried(meta, StructuralNames.Type, "a text", unread, out string? kind))
        {
            if (Enum.TryParse(kind, out SurfaceKind parsed) && Enum.IsDefined(parsed))
                spec = spec with { Kind = parsed, TypeAuto = false };
            else
                unread?.Add((StructuralNames.Type.ToString(), "a slab, wall or plate"));
        }
        // The single surface offset is millimetres to metres: -100 becomes -0.1.
        if (Carried(meta, StructuralNames.OffsetZ, "a number", unread, out double offsetZ))
            spec = spec with { OffsetM = offsetZ / 1000 };
        if (Carried(meta, StructuralNames.Name, "a text", unread, out string? name) && name.Length > 0)
            spec = spec with { Name = name };
        if (Carried(meta, StructuralNames.StabilityMember, "a text", unread, out string? stability)
            && MemberChoices.Stability.Parse(stability) is { } stab)
            spec = spec with { Stability = stab };
        // A parsed span mode of Cantilever is refused for surfaces and reported, leaving the
        // spec's earlier span mode.
        if (Carried(meta, StructuralNames.SlsSpanMode, "a text", unread, out string? spanMode)
            && MemberChoices.SpanModes.Parse(spanMode) is { } span)
        {
            if (span == SpanModeChoice.Cantilever)
                unread?.Add((StructuralNames.SlsSpanMode.ToString(),
                    "auto or not checked, a surface member has no cantilever"));
            else
                spec = spec with { SpanMode = span };
        }
        // Mesh size is carried in millimetres, so 500 becomes 0.5 m.
        if (Carried(meta, StructuralNames.MeshSize, "a number", unread, out double mesh))
            spec = spec with { MeshSizeM = mesh / 1000 };
        if (Carried(meta, StructuralNames.MeshMethod, "a text", unread, out string? method)
            && MemberChoices.MeshMethods.Parse(method) is { } meshMethod)
            spec = spec with { MeshMethod = meshMethod };
        // A span text that matches no choice is reported together with the list the choices
        // describe.
        if (Carried(meta, StructuralNames.Span, "a text", unread, out string? spanName))
        {
            if (MemberChoices.SlabSpans.Parse(spanName) is { } slabSpan)
                spec = spec with { Span = slabSpan };
            else
                unread?.Add((StructuralNames.Span.ToString(), MemberChoices.SlabSpans.Describe()));
        }
        // SpanAngle must be read before SpanDirection, because the measured direction is settled
        // against whatever angle the spec holds at that point.
        if (Carried(meta, StructuralNames.SpanAngle, "a number", unread, out double spanAngle))
            spec = spec with { SpanAngleRad = spanAngle };
        // The direction only has an effect when SurfaceAxes.AngleOf can measure it against the
        // vertices; otherwise the span angle stays as read.
        if (Carried(meta, StructuralNames.SpanDirection, "a direction", unread, out Vector3d direction)
            && SurfaceAxes.AngleOf(spec.Vertices, new Vec3d(direction.X, direction.Y, direction.Z))
                is { } measured)
            spec = spec with
            {
                SpanAngleRad = SurfaceAxes.Settled(spec.SpanAngleRad, measured),
            };
        // A carried section is kept only when it is a surface section; a line section is reported
        // as unread instead.
        if (SectionOf(meta, unread, "a surface section") is { } section)
        {
            if (section.IsSurface)
                spec = spec with { Section = section };
            else
                unread?.Add((StructuralNames.Section.ToString(), "a surface section"));
        }
        return spec;
    }

    /// <summary>
    /// Reads a typed value and reports a present but unreadable name to unread with the wanted
    /// description; absent names report nothing.
    /// </summary>
    internal static bool Carried<T>(MetaData meta, MetaName name, string wanted,
        ICollection<(string Name, string Wanted)>? unread, out T value)
    {
        // A string result is accepted only when the entry is stored as a string, so a number that
        // Get could render as text is rejected and reported.
        if (meta.Get(name, out value))
        {
            if (value is not string || meta[name]?.Type == MetaType.String)
                return true;
        }
        // This is reached on a failed or rejected read; value then holds whatever Get left in it,
        // which callers never use because false is returned.
        if (meta.ContainsName(name))
            unread?.Add((name.ToString(), wanted));
        return false;
    }

    /// <summary>
    /// The whole-section value Section carres, an unread name when it is the other kind.
    /// </summary>
    private static Section? SectionOf(MetaData meta,
        ICollection<(string Name, string Wanted)>? unread, string wanted)
    {
        // Only an intended datum that is an IPear whose item is a Section counts as a whole
        // section.
        if (meta[StructuralNames.Section]?.IntendedData is IPear { Item: Section section })
            return section;
        // Any other content under the Section name is reported with the caller's wanted text.
        if (meta.ContainsName(StructuralNames.Section))
            unread?.Add((StructuralNames.Section.ToString(), wanted));
        return null;
    }

    /// <summary>
    /// Null when no piece move is carried. A negative determinant means the transform reverses
    /// orientation, i.e. includes a reflection; callers test for true, so null and false both read
    /// as not mirrored.
    /// </summary>
    private static bool? MoveIsMirror(MetaData meta) =>
        meta.Get(StructuralNames.PieceMove, out Transform move) ? move.Determinant < 0 : null;

    /// <summary>
    /// <paramref name="spec"/>'s values over <paramref name="meta"/>.
    /// </summary>
    public static MetaData Write(MetaData meta, MemberSpec spec)
    {
        // The capacity is only a sizing hint for the roughly two dozen entries a sectioned line
        // produces.
        List<(MetaName Name, MetaValue Value)> entries = new(32);
        // Writing under the same mirror flips the Y offset and reference point back, undoing what
        // Read applied, so a read then write leaves the carried values unchanged.
        LineEntries(entries, spec, MoveIsMirror(meta) is true);
        // Replace drops structural names this spec no longer writes before laying the new ones
        // over meta.
        return Replace(meta, Bundle(entries));
    }

    /// <summary>
    /// The carred form of every line value <paramref name="spec"/> carries.
    /// </summary>
    internal static void LineEntries(List<(MetaName Name, MetaValue Value)> into, MemberSpec spec,
        bool mirrored)
    {
        // LineValues holds the compared form of the values; the name is added separately and is
        // not part of it.
        LineValues.Of(spec, mirrored).AddTo(into);
        AddName(into, spec.Name);
    }

    internal static void AddName(List<(MetaName Name, MetaValue Value)> into, string name)
    {
        // A null or empty name writes no entry.
        if (!string.IsNullOrEmpty(name))
            into.Add((StructuralNames.Name, Value(name)));
    }

    /// <summary>
    /// Values for a two-dimensional piece over <paramref name="meta"/>.
    /// </summary>
    public static MetaData WriteSurface(MetaData meta, SurfaceSpec spec)
    {
        List<(MetaName Name, MetaValue Value)> entries = new(16);
        SurfaceEntries(entries, spec);
        return Replace(meta, Bundle(entries));
    }

    internal static void SurfaceEntries(List<(MetaName Name, MetaValue Value)> into, SurfaceSpec spec)
    {
        // The normal is always written, and CarriesSurfaceValues tests for exactly this name, so
        // every written surface is recognised as carrying surface values.
        Vec3d normal = SurfaceMembers.RingNormal(spec.Vertices).Unit;
        into.Add((StructuralNames.Normal, Value(new Vector3d(normal.X, normal.Y, normal.Z))));
        // The offset is always written, in millimetres, even when zero.
        into.Add((StructuralNames.OffsetZ, Value(Mm(spec.OffsetM))));
        into.Add((StructuralNames.StabilityMember, Value(MemberChoices.Stability.NameOf(spec.Stability))));
        into.Add((StructuralNames.SlsSpanMode, Value(MemberChoices.SpanModes.NameOf(spec.SpanMode))));
        // Type is written only when not automatic, matching ReadSurface, which clears TypeAuto
        // when it reads one.
        if (!spec.TypeAuto)
            into.Add((StructuralNames.Type, Value(spec.Kind.ToString())));
        AddName(into, spec.Name);
        // Optional values are omitted while unset, and a span angle of exactly zero is not
        // written.
        if (spec.MeshSizeM is { } size)
            into.Add((StructuralNames.MeshSize, Value(Mm(size))));
        if (spec.MeshMethod is { } meshMethod)
            into.Add((StructuralNames.MeshMethod, Value(MemberChoices.MeshMethods.NameOf(meshMethod))));
        if (spec.Span != SlabSpan.NotSet)
            into.Add((StructuralNames.Span, Value(MemberChoices.SlabSpans.NameOf(spec.Span))));
        if (spec.SpanAngleRad != 0)
            into.Add((StructuralNames.SpanAngle, Value(spec.SpanAngleRad)));
        // The span direction is written only when SurfaceAxes yields one for this spec.
        if (SurfaceAxes.SpanDirection(spec) is { } direction)
            into.Add((StructuralNames.SpanDirection, Value(new Vector3d(direction.X, direction.Y, direction.Z))));
        // Surfaces always carry the whole section value alongside its descriptive fields.
        if (spec.Section is { } surfaceSection)
            into.AddRange(SectionEntries(surfaceSection, whole: true));
    }

    /// <summary>
    /// <paramref name="meta"/> with <paramref name="values"/>' names overwritten and
    /// <paramref name="meta"/>' other structural names removed.
    /// </summary>
    private static MetaData Replace(MetaData meta, MetaData values)
    {
        // With no existing meta the new values are returned unchanged.
        if (meta.Count == 0)
            return values;
        HashSet<MetaName> written = new(values.Names());
        // Names this code owns but the new set lacks are removed, so a value the spec dropped does
        // not linger; for example, a millimetre dimension from an earlier profile goes when the
        // section changes shape. Names outside the structural set are kept.
        MetaName[] removed = meta.Names().Where(n => Ours(n) && !written.Contains(n)).ToArray();
        if (removed.Length > 0)
            meta = meta.Remove(removed);
        // The new values are then merged over what remains.
        return meta.Merge(values, MergeBehaviour.Retarget);
    }

    /// <summary>
    /// The values the framing components carry a section as.
    /// </summary>
    internal static (MetaName Name, MetaValue Value)[] SectionEntries(Section section, bool whole = true)
    {
        // Put overwrites an entry of the same name in place rather than adding a duplicate, so a
        // name appears once, at its first position.
        List<(MetaName Name, MetaValue Value)> made = new(12);
        void Put(MetaName name, MetaValue value)
        {
            int at = made.FindIndex(e => e.Name.Equals(name));
            if (at >= 0)
                made[at] = (name, value);
            else
                made.Add((name, value));
        }
        // The whole section is added only when requested and when it can be carried as a meta
        // value.
        if (whole && MetaValue.TryCreate(section, out MetaValue wholeSection, out _))
            Put(StructuralNames.Section, wholeSection);
        Put(StructuralNames.SectionName, Value(section.DisplayName));
        // The designation is preferred over the profile's text; when both are empty or missing, no
        // profile entry is written.
        if ((section.Designation ?? section.Profile?.ToString()) is { Length: > 0 } designation)
            Put(StructuralNames.SectionProfile, Value(designation));
        Put(StructuralNames.SectionCategory, Value(section.Category.ToString()));
        if (section.Material is { } material)
        {
            if (material.Grade.Length > 0)
                Put(StructuralNames.MaterialGrade, Value(material.Grade));
            if (material.Kind != MaterialKind.Unspecified)
                Put(StructuralNames.MaterialType, Value(material.Kind.ToString()));
            if (Gh2Material(material) is { } grade)
                Put(StandardNames.Physics.Material, Value(grade.ToString()));
            // Density is written divided by 1000, so 7850 becomes 7.85, and only when it is
            // positive.
            if (material.Properties is { DensityKgM3: > 0 } properties)
                Put(StandardNames.Physics.Density, Value(properties.DensityKgM3 / 1000));
        }
        // Dimension i is paired with the shape's field i, up to the shorter of the two lists; a
        // field with no dimension name is skipped.
        if (section.Profile is { Dimensions: { Count: > 0 } } profile
            && ProfileShapes.Of(profile.Shape) is { } shape)
            for (int i = 0; i < shape.Dimensions.Count && i < profile.Dimensions.Count; i++)
                if (StructuralNames.Dimension(shape.Dimensions[i].Field) is { } name)
                    Put(name, Value(profile.Dimensions[i]));
        // Thickness is written only when positive.
        if (section.ThicknessMm > 0)
            Put(StructuralNames.Thickness, Value(section.ThicknessMm));
        // The entries are copied out as an array in insertion order.
        return [.. made.Select(e => (e.Name, e.Value))];
    }

    /// <summary>
    /// A material's Grasshopper 2 standard.
    /// </summary>
    internal static GhMaterial? Gh2Material(MaterialSpec material)
    {
        // The grade is trimmed before matching. For steel, 316 is tested before 304, then a "1.4"
        // prefix, and any other steel grade maps to null. Concrete above fck 50 maps to crushed
        // limestone, so "C50/60" gives 50 and the standard concrete, while "C55/67" gives the
        // limestone one. Timber grades starting with D, or with C or GL, match case-insensitively.
        string grade = material.Grade.Trim();
        return material.Kind switch
        {
            MaterialKind.Steel when grade.Contains("316", StringComparison.Ordinal) => GhMaterial.Stainless316,
            MaterialKind.Steel when grade.Contains("304", StringComparison.Ordinal) => GhMaterial.Stainless304,
            MaterialKind.Steel when grade.StartsWith("1.4", StringComparison.Ordinal) => GhMaterial.StainlessUnbranded,
            MaterialKind.Steel => null,
            MaterialKind.Concrete => Fck(grade) > 50 ? GhMaterial.ConcreteCrushedLimestone : GhMaterial.ConcreteStandard,
            MaterialKind.Timber when grade.StartsWith("D", StringComparison.OrdinalIgnoreCase) => GhMaterial.TimberCustom,
            MaterialKind.Timber when grade.StartsWith("C", StringComparison.OrdinalIgnoreCase)
                || grade.StartsWith("GL", StringComparison.OrdinalIgnoreCase) => GhMaterial.TimberDomestic,
            _ => null,
        };
    }

    private static double Fck(string grade)
    {
        // Leading letters are skipped and the following digits and dots kept: "C30/37" yields
        // "30". A grade that gives no number reads as 0, which selects standard concrete.
        string digits = new([.. grade.SkipWhile(char.IsLetter).TakeWhile(c => char.IsDigit(c) || c == '.')]);
        return double.TryParse(digits, NumberStyles.Float, CultureInfo.InvariantCulture, out double fck) ? fck : 0;
    }

    /// <summary>
    /// Besides the listed written names, any Structural Section name of four or more segments
    /// ending in "mm" counts as owned, so section dimension entries are cleared by Replace.
    /// </summary>
    private static bool Ours(MetaName n) =>
        StructuralNames.Written.Contains(n)
        || (n.Count >= 4 && n[0] == "Structural" && n[1] == "Section"
            && n[^1] == "mm");

    /// <summary>
    /// Metres are scaled to millimetres and rounded to nine decimals so floating noise does not
    /// reach the written value; 0.25 m writes as 250.
    /// </summary>
    private static double Mm(double metres)
    {
        const double mmPerM = 1_000;
        return Math.Round(metres * mmPerM, 9);
    }

    /// <summary>
    /// <paramref name="meta"/> with a content colour and a wire stroke for <paramref name="kind"/>.
    /// </summary>
    public static MetaData Mark(MetaData meta, MemberKind kind)
    {
        (int r, int g, int b) = kind switch
        {
            MemberKind.Column => (170, 90, 200),
            MemberKind.Brace => (200, 130, 60),
            _ => (60, 130, 200),
        };
        // Columns and braces take their own colours and every other kind the third; the stroke
        // widens the standard wire thickness by StrokeExtra.
        return meta
            .Add(StandardNames.Display.Colour, Ink(r, g, b))
            .Add(StandardNames.Display.Stroke, Defaults.WireStrokeStandard + StrokeExtra);
    }

    /// <summary>
    /// Byte channels are scaled to the 0 to 1 range with full opacity: 200 becomes about 0.784.
    /// </summary>
    private static GhColour Ink(int r, int g, int b) =>
        GhColour.FromRgb(r / 255d, g / 255d, b / 255d, 1f);

    /// <summary>
    /// <paramref name="meta"/> with a content colour for <paramref name="kind"/>.
    /// </summary>
    public static MetaData MarkSurface(MetaData meta, SurfaceKind kind)
    {
        (int r, int g, int b) = kind switch
        {
            SurfaceKind.Plate => (170, 90, 200),
            SurfaceKind.Wall => (200, 130, 60),
            _ => (60, 130, 200),
        };
        // Plates and walls reuse the column and brace colours, and every other surface kind takes
        // the third, but no stroke is added.
        return meta.Add(StandardNames.Display.Colour, Ink(r, g, b));
    }

    /// <summary>
    /// A stable identifier of component <paramref name="component"/>'s
    /// <paramref name="twig"/>'s data item <paramref name="item"/>.
    /// </summary>
    public static Guid IdAt(Guid component, int twig, int item) =>
        new(MD5.HashData(Encoding.UTF8.GetBytes($"{component:N}/{twig}/{item}")));

    /// <summary>
    /// The identifier of leg <paramref name="part"/> of the data item <paramref name="item"/>;
    /// leg zero is the item's own and reads nothing new out.
    /// </summary>
    public static Guid IdAt(Guid component, int twig, int item, int part) =>
        part <= 0 ? IdAt(component, twig, item) : new(
            MD5.HashData(Encoding.UTF8.GetBytes($"{component:N}/{twig}/{item}.{part}")));

    /// <summary>
    /// <paramref name="meta"/> marked as a piece, where it is not.
    /// </summary>
    public static MetaData PieceMark(MetaData meta, Guid id) =>
        meta.ContainsName(StructuralNames.PieceId)
        ? meta
        : meta.Add(StructuralNames.PieceId, id)
            .Add(StructuralNames.PieceMove, Transform.Identity);

    /// <summary>
    /// The carred form of a line member's values, ready to be added as meta entries.
    /// </summary>
    internal readonly record struct LineValues(double Angle, Vector3d LocalZ, double OffsetY, double OffsetZ,
        string ReleaseStart, string ReleaseEnd, double Precamber, string ReferencePoint, string Stability,
        string SpanMode, string? Type, SectionSpec? Section, bool SectionAuto)
    {
        /// <summary>
        /// Snapshot of the values a line member writes, so repeated writes can be compared without
        /// building meta.
        /// </summary>
        public static LineValues Of(MemberSpec spec, bool mirrored)
        {
            // A fixed local Z is kept only while the angle is zero; otherwise it is derived from
            // the spec, so a carried angle outranks a stored direction.
            Vec3d localZ = spec.LocalZ is { } fixedZ && spec.AngleRad == 0
                ? fixedZ
                : LineGeometry.StartLocalZ(spec);
            // The mirror flip matches the one Read applies, so a mirrored piece writes back the
            // values it was read from.
            double offsetY = mirrored ? -spec.OffsetM.Y : spec.OffsetM.Y;
            ReferencePointKind reference = mirrored
                ? SpecTransform.MirroredReferencePoint(spec.ReferencePoint)
                : spec.ReferencePoint;
            // Lengths are converted to millimetres here, and Type stays null for an automatic kind
            // so AddTo omits it.
            return new LineValues(LineGeometry.Rotation(spec), new Vector3d(localZ.X, localZ.Y, localZ.Z),
                Mm(offsetY), Mm(spec.OffsetM.Z), spec.ReleasesA.Code, spec.ReleasesB.Code,
                Mm(spec.PrecamberM), MemberChoices.ReferencePoints.NameOf(reference),
                MemberChoices.Stability.NameOf(spec.Stability), MemberChoices.SpanModes.NameOf(spec.SpanMode),
                spec.TypeAuto ? null : spec.Kind.ToString(), spec.Section, spec.SectionAuto);
        }

        /// <summary>
        /// The first ten entries are always written; Type and the section entries are added only
        /// when present.
        /// </summary>
        public void AddTo(List<(MetaName Name, MetaValue Value)> into)
        {
            into.Add((StructuralNames.Angle, Value(Angle)));
            into.Add((StructuralNames.LocalZ, Value(LocalZ)));
            into.Add((StructuralNames.OffsetY, Value(OffsetY)));
            into.Add((StructuralNames.OffsetZ, Value(OffsetZ)));
            into.Add((StructuralNames.ReleaseStart, Value(ReleaseStart)));
            into.Add((StructuralNames.ReleaseEnd, Value(ReleaseEnd)));
            into.Add((StructuralNames.Precamber, Value(Precamber)));
            into.Add((StructuralNames.ReferencePoint, Value(ReferencePoint)));
            into.Add((StructuralNames.StabilityMember, Value(Stability)));
            into.Add((StructuralNames.SlsSpanMode, Value(SpanMode)));
            if (Type is not null)
                into.Add((StructuralNames.Type, Value(Type)));
            // An automatic section writes only its descriptive fields, not the whole-section
            // value, so reading it back leaves the Section name absent and the section automatic
            // again.
            if (Section is not null)
                into.AddRange(SectionEntries(Section, !SectionAuto));
        }

        /// <summary>
        /// Equality by exact bits on numbers and by reference on the section.
        /// </summary>
        public sealed class Same : IEqualityComparer<LineValues>
        {
            /// <summary>
            /// Comparing raw bits makes 0.0 and -0.0 differ and treats identical NaN bits as equal,
            /// with no tolerance on any number.
            /// </summary>
            private static long Bits(double d) => BitConverter.DoubleToInt64Bits(d);

            /// <summary>
            /// The section is compared by reference, so two equal-looking but separate section
            /// objects make the values differ.
            /// </summary>
            public bool Equals(LineValues a, LineValues b) =>
                Bits(a.Angle) == Bits(b.Angle)
                && Bits(a.LocalZ.X) == Bits(b.LocalZ.X)
                && Bits(a.LocalZ.Y) == Bits(b.LocalZ.Y)
                && Bits(a.LocalZ.Z) == Bits(b.LocalZ.Z)
                && Bits(a.OffsetY) == Bits(b.OffsetY)
                && Bits(a.OffsetZ) == Bits(b.OffsetZ)
                && Bits(a.Precamber) == Bits(b.Precamber)
                && a.ReleaseStart == b.ReleaseStart
                && a.ReleaseEnd == b.ReleaseEnd
                && a.ReferencePoint == b.ReferencePoint
                && a.Stability == b.Stability
                && a.SpanMode == b.SpanMode
                && a.Type == b.Type
                && ReferenceEquals(a.Section, b.Section)
                && a.SectionAuto == b.SectionAuto;

            /// <summary>
            /// HashCode.Combine takes at most eight values, hence the nested call; the hash uses a
            /// subset of the fields Equals checks and hashes the section by identity, so equal
            /// values always hash alike.
            /// </summary>
            public int GetHashCode(LineValues v) =>
                HashCode.Combine(Bits(v.Angle), Bits(v.LocalZ.X), Bits(v.LocalZ.Y), Bits(v.LocalZ.Z),
                    Bits(v.OffsetZ), v.ReleaseStart, v.ReleaseEnd,
                    HashCode.Combine(Bits(v.OffsetY), Bits(v.Precamber), v.Type,
                        v.Section is null ? 0 : RuntimeHelpers.GetHashCode(v.Section)));
        }
    }
}
