/*
 * Builds the editable field tables for five load kinds: line loads, member point loads, area
 * loads, gravity and settlements. Each table is a PassThrough over an immutable spec record. Each
 * field reads a value from the spec and writes a new copy with `with`, or throws FieldException
 * when it rejects the input. The Details setters merge a LoadDetails into the spec and gather
 * every rejected part in a list. They then throw a single FieldException with the joined messages,
 * whose Partial still holds the parts that were accepted. Complete returns null when the spec has
 * what it needs, else a message, and WithKey stamps the key onto a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>The distributed load table: a line load along a line member, or a free one along a line, polyline or arc.</summary>
public static class LineLoadObject
{
    private const string InSurfacesOnly = "a free line load";

    /// <summary>
    /// The line load is either on a member (Member set, Polyline null) or free (Polyline set,
    /// Member null). The Line member field switches between these, and its getter shows whichever
    /// one is set.
    /// </summary>
    public static readonly PassThrough<LineLoadSpec> Table = new PassThrough<LineLoadSpec>(
        name: "Load", nickname: Nicknames.Of("Load"),
        description: "Create or edit a line load: a distributed load along a line member, or a free one along a line, polyline or arc, which the app puts on the beam it lies along, else into the slabs and walls under it.",
        create: () => new LineLoadSpec("", null, LoadCases.Default, Vec3d.Zero),
        fields:
        [
            LoadFields.Case<LineLoadSpec>(l => l.Case, (l, c) => l with { Case = c }),
            new PassField<LineLoadSpec>("Line member", Nicknames.Of("Line member"),
                "Line member the load acts on; or a line, polyline or arc that is not a line member, for a free line load: the app puts it on the beam it lies along, else into the slabs and walls under it. An arc is taken as straight pieces. Required",
                FieldKind.Object, l => (object?)l.Member ?? l.Polyline,
                (l, v) =>
                    v is MemberSpec m ? l with { Member = m, Polyline = null } :
                    v is IReadOnlyList<Vec3d> path ? Along(l, path) :
                    v is SurfaceSpec ? throw new FieldException("a surface member takes an Area load; a line load lying in it takes a line or polyline here.") :
                    throw new FieldException($"\"{v}\" is not a line member, a line or a polyline.")),
            LoadFields.Vector<LineLoadSpec>("Force", "w",
                "Force per length, in global axes unless Load details say otherwise; down is negative z. Default: none", Quantity.ForcePerLength,
                l => l.Force, (l, f) => l with { Force = f }),
            LoadFields.Details<LineLoadSpec>(Details),
        ])
    {
        // A line load is complete with either a member or a path. The default from create has
        // neither, so it starts incomplete.
        ComponentName = "Line load", ComponentNickname = "Line load", Complete = l => l.Member is not null || l.Polyline is not null ? null : "A line load needs a Line member, or a line or polyline.",
        KeyKind = "lineload", WithKey = (l, key) => l with { Key = key },
    };

    /// <summary>A free line load along the given path, running its whole length.</summary>
    private static LineLoadSpec Along(LineLoadSpec l, IReadOnlyList<Vec3d> path)
    {
        // A single point gives no segment to run along, so fewer than two points is rejected
        // outright, with no Partial.
        if (path.Count < 2)
        {
            throw new FieldException("a line load needs a line of two points or more.");
        }
        // Sums the segment lengths. For example, (0,0,0) to (3,4,0) to (3,4,1) gives 5 + 1 = 6.
        double length = 0;
        for (int i = 0; i + 1 < path.Count; i++)
        {
            length += path[i].DistanceTo(path[i + 1]);
        }
        // A path made only of repeated points sums to zero and is rejected. The 1e-9 tolerance
        // also catches near-zero lengths from rounding.
        if (length <= 1e-9)
        {
            throw new FieldException("the line has no length.");
        }
        // Built before the check below, so the error can still hand back the path with the
        // member-only settings reset. These are Start 0, End 1, no moments and a zero offset.
        var whole = l with { Member = null, Polyline = path, Start = 0, End = 1, Moment = null, MomentEnd = null, OffsetM = Vec3d.Zero };
        // Switching an existing member load to a free path keeps the path but reports any
        // member-only setting it drops. The message goes out through the exception, with the reset
        // copy as Partial.
        if (l.Start != 0 || l.End != 1 || l.Moment is not null || l.MomentEnd is not null || l.OffsetM.Length > 0)
        {
            throw new FieldException("a free line load runs the whole line, with no moment or offset; the load's Start, End, moment and offset are left out.") { Partial = whole };
        }
        return whole;
    }

    /// <summary>
    /// Merges Load details into a line load, with one set of rules for a load on a member and
    /// another for a free one.
    /// </summary>
    private static LineLoadSpec Details(LineLoadSpec l, LoadDetails d)
    {
        // A free load takes far fewer details, so it has its own rules.
        if (l.Polyline is not null)
        {
            return InSurfacesDetails(l, d);
        }
        var left = new System.Collections.Generic.List<string>();
        // Unset details fall back to the whole member (0 to 1), global axes and no offset. The
        // offset's x is cleared, because x runs along the member and shifting there moves nothing.
        Vec3d offset = d.OffsetM ?? Vec3d.Zero;
        var table = l with { Start = d.Start ?? 0, End = d.End ?? 1, Axes = d.Axes ?? LoadAxes.Global, ForceEnd = d.ForceEnd, Moment = d.Moment, MomentEnd = d.MomentEnd, OffsetM = offset with { X = 0 } };
        LoadFields.Lacks(left, offset.X != 0, "an offset along the member moves nothing; its x is left out.");
        // Start must be at least 0, End at most 1, and Start strictly less than End. For example,
        // 0.6 to 0.4, or 0.5 to 0.5, fails and is reset to 0 to 1 with a note.
        if (!(table.Start >= 0 && table.Start < table.End && table.End <= 1))
        {
            // Invariant formatting keeps the decimal point a period whatever the current culture.
            // For example, 0.25 prints as 0.25.
            left.Add(System.FormattableString.Invariant($"a load runs from Start to End, from 0 to 1 with Start before End; {table.Start:0.###} to {table.End:0.###} is not, so it covers the whole member."));
            table = table with { Start = 0, End = 1 };
        }
        // An inherited area-load field still set is left out.
        LoadFields.Lacks(left, d.Pattern == SurfacePattern.Hydrostatic, "a pattern is an area load's on a surface member; left out.");
        LoadFields.Lacks(left, d.InPlane is { Length: > 0 }, "an in-plane traction is an area load's on a surface member; left out.");
        // All the notes are reported together. Partial carries the table with the bad parts
        // cleared or reset, so the accepted values are kept.
        if (left.Count > 0)
        {
            throw new FieldException(string.Join(" ", left)) { Partial = table };
        }
        return table;
    }

    /// <summary>
    /// For a free line load, only the end force and the axes are taken from the details. Every
    /// other member-only or area-only part is reported and left out.
    /// </summary>
    private static LineLoadSpec InSurfacesDetails(LineLoadSpec l, LoadDetails d)
    {
        var left = new System.Collections.Generic.List<string>();
        // Null axes default to global. Start, End, moments and offset are never copied onto the
        // spec here, so any earlier values it had remain.
        var carried = l with { ForceEnd = d.ForceEnd, Axes = d.Axes ?? LoadAxes.Global };
        LoadFields.Lacks(left, LoadFields.Range(d), "Start and End are a load's on a line member; a free line load runs the whole line. Left out.");
        LoadFields.Lacks(left, d.Moment is not null || d.MomentEnd is not null, "a moment is a load's on a line member; a free line load has none. Left out.");
        LoadFields.Lacks(left, d.OffsetM is { Length: > 0 }, "an offset is from a member's axis; a free line load acts on the line as given. Left out.");
        LoadFields.Lacks(left, d.Pattern == SurfacePattern.Hydrostatic, "a pattern is an area load's on a surface member; left out.");
        LoadFields.Lacks(left, d.InPlane is { Length: > 0 }, "an in-plane traction is an area load's on a surface member; left out.");
        if (left.Count > 0)
        {
            throw new FieldException(string.Join(" ", left)) { Partial = carried };
        }
        return carried;
    }
}

/// <summary>The concentrated load table.</summary>
public static class MemberPointLoadObject
{
    /// <summary>
    /// A member point load starts at mid-member (Position 0.5) with zero force and no member.
    /// </summary>
    public static readonly PassThrough<MemberPointLoadSpec> Table = new PassThrough<MemberPointLoadSpec>(
        name: "Load", nickname: Nicknames.Of("Load"),
        description: "Create or edit a member point load: a force at a point along a line member.",
        create: () => new MemberPointLoadSpec("", null, LoadCases.Default, 0.5, Vec3d.Zero),
        fields:
        [
            LoadFields.Case<MemberPointLoadSpec>(l => l.Case, (l, c) => l with { Case = c }),
            LoadFields.LineMember<MemberPointLoadSpec>("a member point load", l => l.Member, (l, m) => l with { Member = m }),
            new PassField<MemberPointLoadSpec>("Position", "t",
                "Position along the member, 0 at its start to 1 at its end. Default: 0.5", FieldKind.Number,
                l => l.Position, (l, v) =>
                {
                    // Both ends are allowed, so 0 and 1 are accepted. A value such as 1.2 or -0.1
                    // throws, with no Partial, and the old position stays.
                    double t = FieldValues.Number(v);
                    return t >= 0 && t <= 1 ? l with { Position = t } : throw new FieldException("a position is from 0 (the member's start) to 1 (its end).");
                }),
            LoadFields.Vector<MemberPointLoadSpec>("Force", "F", "Force in global axes; down is negative z. Default: none", Quantity.Force,
                l => l.Force, (l, f) => l with { Force = f }),
            LoadFields.Details<MemberPointLoadSpec>(Details),
        ])
    {
        ComponentName = "Member point load", ComponentNickname = "Member point load", Complete = l => l.Member is not null ? null : "A member point load needs a Line member.",
        KeyKind = "memberpointload", WithKey = (l, key) => l with { Key = key },
    };

    private static MemberPointLoadSpec Details(MemberPointLoadSpec l, LoadDetails d)
    {
        var left = new System.Collections.Generic.List<string>();
        // The moment is multiplied by d.MetresPerLength, and a missing moment becomes zero. The
        // offset defaults to zero.
        var carried = l with
        {
            Moment = (d.Moment ?? Vec3d.Zero) * d.MetresPerLength,
            OffsetM = d.OffsetM ?? Vec3d.Zero,
        };
        LoadFields.Lacks(left, d.ForceEnd is not null, "an end force is a line load's; left out.");
        LoadFields.Lacks(left, LoadFields.Range(d), "Start and End are a line load's; a member point load's place is its Position. Left out.");
        // Null axes and global axes both pass. Only another axis choice is reported.
        LoadFields.Lacks(left, d.Axes is { } axes && axes != LoadAxes.Global, "a member point load's force is in global axes; the axes are left out.");
        LoadFields.Lacks(left, d.MomentEnd is not null, "an end moment is a line load's; left out.");
        LoadFields.Lacks(left, d.Pattern == SurfacePattern.Hydrostatic, "a pattern is an area load's on a surface member; left out.");
        LoadFields.Lacks(left, d.InPlane is { Length: > 0 }, "an in-plane traction is an area load's on a surface member; left out.");
        if (left.Count > 0)
        {
            throw new FieldException(string.Join(" ", left)) { Partial = carried };
        }
        return carried;
    }
}

/// <summary>The area load table: on a surface member, or on a free surface or closed curve.</summary>
public static class AreaLoadObject
{
    private const string FreeOnly = "is a free area load's; a load on a surface member acts against its normal. Left out.";

    /// <summary>
    /// An area load is either attached to a surface member (Surface set, Polygon empty) or free on
    /// a polygon of at least three points (Surface null). Span, span direction and load direction
    /// apply only to the free form.
    /// </summary>
    public static readonly PassThrough<AreaLoadSpec> Table = new PassThrough<AreaLoadSpec>(
        name: "Load", nickname: Nicknames.Of("Load"),
        description: "Create or edit an area load: a pressure on a surface, taken down to the members under it, or on a surface member.",
        create: () => new AreaLoadSpec("", System.Array.Empty<Vec3d>(), LoadCases.Default, 0),
        fields:
        [
            LoadFields.Case<AreaLoadSpec>(l => l.Case, (l, c) => l with { Case = c }),
            new PassField<AreaLoadSpec>("Surface", "S", "Planar surface or closed planar curve, for a free load; or a surface member, which the load is then attached to. Required", FieldKind.Object,
                l => (object?)l.Surface ?? (l.Polygon.Count < 3 ? null : l.Polygon),
                (l, v) =>
                    v is SurfaceSpec s ? l with { Surface = s, Polygon = System.Array.Empty<Vec3d>() } :
                    v is IReadOnlyList<Vec3d> p && p.Count >= 3 ? l with { Polygon = p, Surface = null } :
                    v is MemberSpec ? throw new FieldException("a line member takes a Line load or a Member point load, not an area load.") :
                    throw new FieldException("not a planar surface, a closed planar curve or a surface member.")),
            new PassField<AreaLoadSpec>("Pressure", "q", "Pressure: along Load direction on a free load, against the normal on a surface member. Default: none", FieldKind.Number,
                l => l.Pressure, (l, v) => l with { Pressure = FieldValues.Number(v) }) { Unit = Quantity.Pressure },
            new PassField<AreaLoadSpec>("Span", "Sp", "How a free load goes to the members: by tributary area, or one way along the span direction. Default: Tributary", FieldKind.Choice,
                l => l.Surface is null ? Choices.Span.NameOf(l.Span) : null,
                (l, v) => l.Surface is null
                    ? l with { Span = Choices.Span.Parse(FieldValues.Text(v)) is { } s ? s : throw new FieldException($"\"{v}\" is not one of {Choices.Span.Describe()}.") }
                    : throw new FieldException("a span is a free area load's; a load on a surface member acts against its normal. Left out.")) { Choices = Choices.Span.Names },
            new PassField<AreaLoadSpec>("Span direction", "SD", "Horizontal span direction of a one-way load. Default: global x", FieldKind.Vector,
                l => l.Surface is null ? (object?)l.SpanDirection : null,
                (l, v) =>
                {
                    // A span direction on an attached load is refused before the value is even
                    // checked.
                    if (l.Surface is not null)
                    {
                        throw new FieldException("a span direction is a free area load's; a load on a surface member acts against its normal. Left out.");
                    }
                    Vec3d direction = v is Vec3d dv ? dv : throw new FieldException($"\"{v}\" is not a vector.");
                    // Span must already be OneWay on the spec. When both fields are written, Span
                    // has to come first, or this throws.
                    if (l.Span != AreaSpan.OneWay)
                    {
                        throw new FieldException("only a one-way load has a span direction; left out.");
                    }
                    // The direction is taken in plan; its z is left out.
                    var horizontal = new Vec3d(direction.X, direction.Y, 0);
                    // A purely vertical vector such as (0,0,1) has no plan component and is
                    // rejected.
                    if (horizontal.Length < 1e-9)
                    {
                        throw new FieldException("a span direction is horizontal; this one has no horizontal part.");
                    }
                    // For example, (3,4,2) becomes (0.6,0.8,0). Because z was not zero, the error
                    // below still carries this stored direction as its Partial.
                    var loaded = l with { SpanDirection = horizontal.Unit };
                    return Math.Abs(direction.Z) > 1e-9 ? throw new FieldException("a span direction is horizontal; its z is left out.") { Partial = loaded } : loaded;
                }),
            new PassField<AreaLoadSpec>("Load direction", "D", "Direction a free load's pressure acts in, in global axes. Default: down", FieldKind.Vector,
                l => l.Surface is null ? (object?)l.Direction : null,
                (l, v) =>
                    l.Surface is null
                        ? l with { Direction = v is Vec3d dv && dv.Length > 1e-9 ? dv.Unit : throw new FieldException("a load direction is a vector that is not zero.") }
                        : throw new FieldException("a load direction is a free area load's; a load on a surface member acts against its normal. Left out.")),
            new PassField<AreaLoadSpec>("Load details", Nicknames.Of("Load details"), "Pattern, in-plane traction and offset of a load on a surface member, from Load details. Default: none", FieldKind.Object,
                l => l.Attached is { } sl ? LoadDetails.Of(sl) : null,
                (l, v) => v is LoadDetails d ? Details(l, d) : throw new FieldException($"a {v.GetType().Name} is not Load details.")),
        ])
    {
        // Complete needs either a surface member or a polygon of three or more points. The default
        // empty polygon fails.
        ComponentName = "Area load", ComponentNickname = "Area load", Complete = l => l.Surface is not null || l.Polygon.Count >= 3 ? null : "An area load needs a Surface.",
        KeyKind = "areaload", WithKey = (l, key) => l with { Key = key },
    };

    /// <summary>
    /// Details only apply to a load attached to a surface member. On a free load they throw without
    /// any Partial.
    /// </summary>
    private static AreaLoadSpec Details(AreaLoadSpec l, LoadDetails d)
    {
        if (l.Surface is null)
        {
            throw new FieldException("Load details are for a load on a surface member; left out.");
        }
        var left = new System.Collections.Generic.List<string>();
        Vec3d inPlane = d.InPlane ?? Vec3d.Zero;
        Vec3d offset = d.OffsetM ?? Vec3d.Zero;
        // A missing pattern becomes the enum's default value. The in-plane traction keeps only x
        // and y, and the offset keeps only its z, stored as a single number along the normal.
        var table = l with { Pattern = d.Pattern.GetValueOrDefault(), InPlane = inPlane with { Z = 0 }, OffsetM = offset.Z };
        LoadFields.Lacks(left, inPlane.Z != 0, "an in-plane traction is on global x and y; its z is left out. Use Pressure for the component along the normal.");
        LoadFields.Lacks(left, offset.X != 0 || offset.Y != 0, "an area load's offset is along the surface member's normal only; x and y are left out.");
        LoadFields.Lacks(left, d.ForceEnd is not null, "an end force is a line load's; left out.");
        LoadFields.Lacks(left, LoadFields.Range(d), "Start and End are a line load's; left out.");
        LoadFields.Lacks(left, d.Axes is { } a && a != LoadAxes.Global, "axes are a line load's; left out.");
        LoadFields.Lacks(left, d.Moment is not null || d.MomentEnd is not null, "a moment is a line or member point load's; left out.");
        if (left.Count > 0)
        {
            throw new FieldException(string.Join(" ", left)) { Partial = table };
        }
        return table;
    }
}

/// <summary>The gravity load table.</summary>
public static class GravityObject
{
    /// <summary>
    /// A load case; one that is given only by its name is taken as a self-weight case of that name.
    /// </summary>
    private static LoadCaseSpec CaseOf(object v)
    {
        // LoadCases.Of turns the field's value into a case. If that case equals the one ByName
        // would build from the same name, it was given by name only. It is then replaced by the
        // self-weight case of that name. Any other case is kept as given.
        var byName = LoadCases.Of(v);
        return byName != LoadCases.ByName(byName.Name) ? byName : LoadCases.SelfWeightByName(byName.Name);
    }

    /// <summary>
    /// Gravity defaults to no case and a factor of 1. It has no Complete check of its own.
    /// </summary>
    public static readonly PassThrough<GravitySpec> Table = new PassThrough<GravitySpec>(
        name: "Load", nickname: Nicknames.Of("Load"),
        description: "Create or edit gravity: the structure's own weight in a load case, by a factor. With a Gravity wired in, the model's self-weight is what Gravity gives and no more; with none, the model keeps its own Self weight case.",
        create: () => new GravitySpec("", null, 1),
        fields:
        [
            new PassField<GravitySpec>("Case", Nicknames.Of("Load case"),
                "Load case the structure's own weight goes in: a self-weight or permanent case, or a name. Default: the model's own Self weight case", FieldKind.Object,
                g => g.Case, (g, v) => g with { Case = CaseOf(v) }),
            new PassField<GravitySpec>("Self-weight factor", "SW", "Factor on the structure's own weight. Default: 1", FieldKind.Number,
                g => g.Factor, (g, v) => g with { Factor = FieldValues.Number(v) }),
        ])
    {
        ComponentName = "Gravity", ComponentNickname = "Gravity",
        KeyKind = "gravity", WithKey = (g, key) => g with { Key = key },
    };
}

/// <summary>The settlement load table.</summary>
public static class SettlementObject
{
    /// <summary>
    /// A settlement starts with zero displacement, zero rotation and no point.
    /// </summary>
    public static readonly PassThrough<SettlementSpec> Table = new PassThrough<SettlementSpec>(
        name: "Load", nickname: Nicknames.Of("Load"),
        description: "Create or edit a settlement: an imposed displacement and rotation of a supported node.",
        create: () => new SettlementSpec("", null, LoadCases.Default, Vec3d.Zero, Vec3d.Zero),
        fields:
        [
            LoadFields.Case<SettlementSpec>(l => l.Case, (l, c) => l with { Case = c }),
            LoadFields.Point<SettlementSpec>("settlement", l => l.Point, (l, p) => l with { Point = p }),
            LoadFields.Vector<SettlementSpec>("Displacement", "u", "Displacement in global axes. Default: none", Quantity.Displacement,
                l => l.DisplacementM, (l, u) => l with { DisplacementM = u }),
            new PassField<SettlementSpec>("Rotation", "θ", "Rotation as three angles, about global x, y and z. Default: none", FieldKind.Angle,
                l => new System.Collections.Generic.List<double> { l.RotationRad.X, l.RotationRad.Y, l.RotationRad.Z },
                (l, v) =>
                {
                    // A string is enumerable as characters, so it is excluded and treated as a
                    // single value. Any single value becomes a one-item list. Each item goes
                    // through FieldValues.Number.
                    var angles = (v as System.Collections.IEnumerable is { } many and not string
                        ? many.Cast<object>()
                        : new object[] { v }).Select(FieldValues.Number).ToList();
                    // Exactly three angles are needed, so a lone number fails with "1 were given".
                    // For example, [0, 0.01, 0] gives a rotation of 0.01 about global y.
                    return angles.Count == 3
                        ? l with { RotationRad = new Vec3d(angles[0], angles[1], angles[2]) }
                        : throw new FieldException($"a rotation is three angles, about global x, y and z; {angles.Count} were given.");
                }) { Unit = Quantity.Angle, List = true },
        ])
    {
        // Complete needs the point to be set, and the default from create leaves it unset.
        ComponentName = "Settlement", ComponentNickname = "Settlement", Complete = l => l.Point is not null ? null : "A settlement needs a Point or node.",
        KeyKind = "settlement", WithKey = (l, key) => l with { Key = key },
    };
}
