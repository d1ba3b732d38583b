using static System.Math;

namespace Superstructure.Contracts;

/// <summary>Classifies members by the angle their axis makes with horizontal,
/// and maps between member kinds, element types and section categories.</summary>
public static class MemberTypes
{
    /// <summary>
    /// Lines up to 30 degrees are beams, from 75 degrees columns, and between them braces; surfaces
    /// reuse 75 as the wall threshold.
    /// </summary>
    public const double BeamUpToDeg = 30, ColumnFromDeg = 75;
    /// <summary>
    /// Lets an angle landing exactly on a threshold, give or take rounding, fall on the inclusive
    /// side.
    /// </summary>
    const double Slack = 1e-9;

    /// <summary>The angle of the line from `a` to `b` above horizontal, 0 to 90.</summary>
    public static double AngleDeg(Vec3d a, Vec3d b)
    {
        var d = b - a;
        // Min guards Asin against a ratio a hair above 1 from rounding; a zero-length line counts
        // as horizontal.
        return d.Length > 0 ? Asin(Min(1.0, Abs(d.Z) / d.Length)) * 180 / PI : 0;
    }

    /// <summary>The angle of a ring's plane to horizontal: 0 is horizontal, 90 is vertical.</summary>
    public static double AngleDeg(IReadOnlyList<Vec3d> ring)
    {
        var n = Normal(ring);
        // Abs makes the result the same for either winding, so it stays between 0 and 90.
        return Acos(Min(1.0, Abs(n.Z))) * 180 / PI;
    }

    /// <summary>Newell's sum: the averaged normal of a ring.</summary>
    public static Vec3d Normal(IReadOnlyList<Vec3d> ring)
    {
        var n = Vec3d.Zero;
        for (var i = 0; i < ring.Count; i++)
        {
            var a = ring[i];
            var b = ring[(i + 1) % ring.Count];
            // Each edge adds its share of twice the projected area on each axis, which holds for
            // non-planar or concave rings.
            n += new Vec3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
        }
        return n.Unit;
    }

    public static MemberKind Line(IReadOnlyList<Vec3d> vertices)
    {
        // With fewer than two points there is no direction, so the line defaults to a beam.
        if (vertices.Count < 2) return MemberKind.Beam;
        // Only the end points count; interior vertices never change the kind.
        var angle = AngleDeg(vertices[0], vertices[^1]);
        if (angle <= BeamUpToDeg + Slack) return MemberKind.Beam;
        return angle >= ColumnFromDeg - Slack ? MemberKind.Column : MemberKind.Brace;
    }

    /// <summary>
    /// Fewer than three points cannot define a plane, so such a ring is a slab.
    /// </summary>
    public static SurfaceKind Surface(IReadOnlyList<Vec3d> ring) =>
        ring.Count >= 3 && AngleDeg(ring) >= ColumnFromDeg - Slack ? SurfaceKind.Wall : SurfaceKind.Slab;

    /// <summary>
    /// Plain starts with "auto", so each type sits one index further on.
    /// </summary>
    public static string Name(ElementType t) => Plain[(int)t + 1];

    /// <param name="value">The host's value: a spec's name, or the string a
    ///   per-component answer is packed into.</param>
    /// <returns>The type, or null for "auto".</returns>
    public static ElementType? Parse(object? value) =>
        Choices.ToList().IndexOf(FieldValues.Pick(value, Choices)) is var i and > 0 ? (ElementType)(i - 1) : null;

    public static ElementType Of(MemberKind k) => k switch
    {
        MemberKind.Column => ElementType.Column,
        MemberKind.Brace => ElementType.Brace,
        MemberKind.RigidLink => ElementType.RigidLink,
        _ => ElementType.Beam,
    };

    public static ElementType Of(SurfaceKind k) => k switch
    {
        SurfaceKind.Wall => ElementType.Wall,
        SurfaceKind.Plate => ElementType.Plate,
        SurfaceKind.DeepBeam => ElementType.DeepBeam,
        _ => ElementType.Slab,
    };

    public static MemberKind? LineKind(ElementType t) => t switch
    {
        ElementType.Beam => MemberKind.Beam,
        ElementType.Column => MemberKind.Column,
        ElementType.Brace => MemberKind.Brace,
        ElementType.RigidLink => MemberKind.RigidLink,
        _ => null,
    };

    public static SurfaceKind? SurfaceKindOf(ElementType t) => t switch
    {
        ElementType.Slab => SurfaceKind.Slab,
        ElementType.Wall => SurfaceKind.Wall,
        ElementType.Plate => SurfaceKind.Plate,
        ElementType.DeepBeam => SurfaceKind.DeepBeam,
        _ => null,
    };

    public static SectionCategory Category(MemberKind k) => k switch
    {
        MemberKind.Column => SectionCategory.Column,
        MemberKind.Brace => SectionCategory.Brace,
        _ => SectionCategory.Beam,
    };

    public static SectionCategory Category(SurfaceKind k) => k switch
    {
        SurfaceKind.Wall or SurfaceKind.DeepBeam => SectionCategory.Wall,
        SurfaceKind.Plate => SectionCategory.Plate,
        _ => SectionCategory.Slab,
    };

    /// <summary>
    /// Order must match ElementType plus one, since Name and Parse convert by index.
    /// </summary>
    static readonly string[] Plain = ["auto", "beam", "column", "brace",
                                       "slab", "wall", "plate", "rigid link", "deep beam"];

    public static readonly IReadOnlyList<string> Choices = Plain
        .Select(Texts.Sentence).ToList();
}
