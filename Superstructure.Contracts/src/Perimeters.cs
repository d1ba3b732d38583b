/*
 * Turns a given 3-D outline and its voids into a profile's local 2-D rings. Finish builds one
 * Frame from the outline, projects every ring into that frame's millimetre y,z coordinates and
 * winds them as the profile stores them, warning about points off the plane. Table's setters only
 * store the given curves, and Finish then converts them and clears them. World maps stored rings
 * back to metres, but in the z=0 plane rather than the original one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// From curve: one frame through the outline that the voids share too, so the outline's points and the voids'
/// come out in one plane.
/// </summary>
public static class Perimeters
{
    /// <summary>
    /// In metres, like the 3-D points, so a point more than 0.1 mm off the frame's plane counts as
    /// not planar.
    /// </summary>
    public const double ToleranceM = 0.0001;

    public static ProfileSpec Finish(ProfileSpec p, List<string> warnings)
    {
        if (p.GivenOutline is null && p.GivenVoids is null) return p;
        // Voids given with no usable outline fall back to the plan frame, where world x,y become
        // local y,z about the world origin.
        var frame = p.GivenOutline is { Count: >= 3 } o ? Frame.Of(o) : Frame.Plan;
        // If the outline has fewer than three points, Outer keeps its earlier value.
        ProfileSpec result = p with { GivenOutline = null, GivenVoids = null };
        if (p.GivenOutline is { Count: >= 3 } outline)
        {
            // This only warns; Local drops the off-plane component whether or not the outline is
            // planar.
            if (!frame.Planar(outline)) warnings.Add("Curve: the outline is not planar; it is flattened onto its best plane.");
            result = result with { Outer = Wound(outline.Select(frame.Local).ToList(), anticlockwise: true) };
        }
        if (p.GivenVoids is { } voids)
        {
            var rings = new List<IReadOnlyList<ProfilePoint>>();
            // Voids of fewer than three points are dropped without a warning.
            foreach (var v in voids)
                if (v.Count >= 3)
                {
                    if (!frame.Planar(v)) warnings.Add("Voids: a void is not in the outline's plane; it is flattened onto it.");
                    rings.Add(Wound(v.Select(frame.Local).ToList(), anticlockwise: false));
                }
            result = result with { Voids = rings };
        }
        return result;
    }

    /// <summary>Wound as the profile stores them: the outer one anticlockwise, the inner ones not.</summary>
    public static IReadOnlyList<ProfilePoint> Wound(List<ProfilePoint> ring, bool anticlockwise)
    {
        // A positive area means anticlockwise in y,z. The caller's list is reversed in place, and
        // a zero-area ring asked for anticlockwise is reversed too.
        if ((Area(ring) > 0) != anticlockwise) ring.Reverse();
        return ring;
    }

    /// <summary>
    /// Shoelace formula: for (0,0),(1,0),(1,1),(0,1) the cross terms are 0,1,1,0, which sum to 2
    /// and give an area of 1.
    /// </summary>
    public static double Area(IReadOnlyList<ProfilePoint> ring)
    {
        double sum = 0;
        for (int i = 0; i < ring.Count; i++)
        {
            var a = ring[i];
            var b = ring[(i + 1) % ring.Count];
            sum += a.YMm * b.ZMm - b.YMm * a.ZMm;
        }
        return sum / 2;
    }

    public static IReadOnlyList<Vec3d> World(IReadOnlyList<ProfilePoint> ring)
        => ring.Select(p => new Vec3d(p.YMm / 1000, p.ZMm / 1000, 0)).ToList();

    private static (double Y, double Z) Centroid(IReadOnlyList<ProfilePoint> ring)
    {
        double a = Area(ring);
        // A ring with near-zero area takes the mean of its vertices, so the division by 6a never
        // divides by about zero.
        if (System.Math.Abs(a) < 1e-12) return (ring.Average(p => p.YMm), ring.Average(p => p.ZMm));
        double y = 0, z = 0;
        for (int i = 0; i < ring.Count; i++)
        {
            var p = ring[i];
            var q = ring[(i + 1) % ring.Count];
            double cross = p.YMm * q.ZMm - q.YMm * p.ZMm;
            y += (p.YMm + q.YMm) * cross;
            z += (p.ZMm + q.ZMm) * cross;
        }
        // Dividing by the signed area cancels the sign of the cross terms, so either winding gives
        // the same centroid.
        return (y / (6 * a), z / (6 * a));
    }

    /// <summary>One frame through a closure: the plane of its normal vector, the closure's centroid at its origin.</summary>
    public sealed record Frame(Vec3d Origin, Vec3d Normal, Vec3d Y, Vec3d Z)
    {
        public static readonly Frame Plan = new(Vec3d.Zero, new Vec3d(0, 0, 1), new Vec3d(1, 0, 0), new Vec3d(0, 1, 0));

        public static Frame Of(IReadOnlyList<Vec3d> ring)
        {
            var n = MemberTypes.Normal(ring);
            // The normal is flipped to face +Z, or +Y when the plane is vertical, or +X after
            // that. This makes the frame the same whichever way the curve runs.
            bool faces = n.Z < -1e-9;
            if (!faces && System.Math.Abs(n.Z) <= 1e-9) faces = n.Y < -1e-9 || (System.Math.Abs(n.Y) <= 1e-9 && n.X < 0);
            if (faces) n = -n;
            var seed = new Vec3d(1, 0, 0);
            var y = (seed - n * seed.Dot(n)).Unit;
            // When the normal is along X, projecting the X seed leaves nothing, so the Y axis is
            // projected instead.
            if (y.Length < 1e-6) y = (new Vec3d(0, 1, 0) - n * n.Y).Unit;
            var z = n.Cross(y);
            var frame = new Frame(ring[0], n, y, z);
            (double cy, double cz) = Centroid([.. ring.Select(frame.Local)]);
            return frame with { Origin = ring[0] + y * (cy / 1000) + z * (cz / 1000) };
        }

        /// <summary>The local (y,z) in millimetres of a 3-D point of the plane.</summary>
        public ProfilePoint Local(Vec3d p)
        {
            var v = p - Origin;
            return new(v.Dot(Y) * 1000, v.Dot(Z) * 1000);
        }

        public bool Planar(IReadOnlyList<Vec3d> ring) => ring.All(p => System.Math.Abs((p - Origin).Dot(Normal)) <= ToleranceM);
    }

    public static readonly PassThrough<ProfileSpec> Table = new(
        "Profile",
        Nicknames.Of("Profile"),
        "Create or edit a profile from a closed planar curve, with closed curves for its voids.",
        () => new ProfileSpec(ProfileShape.Perimeter, []),
        [
            new PassField<ProfileSpec>("Curve", "C", "Outline, a closed planar curve. Required", FieldKind.Curve,
                p => p.Outer is { Count: >= 3 } o ? World(o) : null,
                (p, v) => p with { GivenOutline = v as IReadOnlyList<Vec3d> ?? throw new FieldException("not a closed curve.") }),
            new PassField<ProfileSpec>("Voids", "V", "Closed curves inside the outline, in its plane", FieldKind.Curve,
                p => p.Voids?.Select(World).ToList(),
                (p, v) => p with
                {
                    GivenVoids = ((IEnumerable<object>) v!)
                        .Cast<IReadOnlyList<Vec3d>>().ToList()
                }) { List = true }
        ])
    {
        // Invalid rejects profiles of other shapes, and Complete requires an outline of at least
        // three points after Finish has run.
        ComponentName = "From curve",
        ComponentNickname = "Curve",
        Finish = Finish,
        Invalid = p => p.Shape == ProfileShape.Perimeter ? null
            : "Profile: a " + ProfileShapes.Describe(p.Shape) + " profile is not a perimeter; edit it with its own component.",
        Complete = p => p.Outer is { Count: >= 3 } ? null : "From curve needs a closed Curve.",
    };
}
