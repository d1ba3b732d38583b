using Grasshopper.Kernel;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using Point3d = Superstructure.Contracts.Vec3d;

namespace Superstructure.Grasshopper.Components;

/// <summary>A wired curve's polyline as a member's axis, and back, with the scaling each side of the crossing applies.</summary>
internal static class MemberGeometry
{
    /// <summary>
    /// The tolerance is taken from the definition, so geometry reading follows the document
    /// setting.
    /// </summary>
    public static double ToleranceM => RhinoGeometry.DefinitionToleranceM;

    public static object? Path(Curve curve, double scale, Notes notes)
    {
        var path = RhinoGeometry.MemberPath(curve, scale, ToleranceM, out var shape, out var why);
        if (why is not null)
            notes.Add(path is null ? GH_RuntimeMessageLevel.Warning : GH_RuntimeMessageLevel.Remark, $"Curve: {why}");
        // A member axis needs at least two vertices; anything shorter yields null.
        return path is { Count: >= 2 } ? new MemberPath(path, shape) : null;
    }

    /// <summary>A member's vertices as the curve through them, in the member's shape.</summary>
    public static Curve Curve(MemberPath p, double scale) =>
        RhinoGeometry.MemberCurve(new MemberSpec("", p.Vertices, p.Shape, MemberKind.Beam, null), scale);

    /// <summary>
    /// A wired curve read as an opening: an ellipse's box where the curve is one,
    /// otherwise its corner points.
    /// </summary>
    public static object? Ring(Curve curve, double scale, Notes notes)
    {
        // An ellipse is checked first so it keeps its exact shape instead of being cut into
        // corners.
        if (RhinoGeometry.EllipseBox(curve, scale, ToleranceM) is { } ellipse)
            return new EllipseRing(ellipse);

        var corners = RhinoGeometry.Corners(curve, scale, ToleranceM, out var why);
        if (corners is null || corners.Count < 3)
        {
            // A curve with fewer than three corners is dropped as an opening, with a warning
            // giving the reason.
            notes.Add(GH_RuntimeMessageLevel.Warning, $"Openings: {why ?? "a curve has fewer than three corners"}; left out.");
            return null;
        }
        return corners;
    }

    /// <summary>A ring's vertices as one closed curve over them in order, as an ellipse where they held one.</summary>
    public static Curve? RingCurve(IReadOnlyList<Point3d> ring, double scale) =>
        RhinoGeometry.RingCurve(ring, ring is EllipseRing, scale);
}
