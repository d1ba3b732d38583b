using Rhino.Geometry;

// A curve or a brep read from the wire.
namespace Superstructure.Grasshopper2.Components;

internal static class Geometry
{
    /// <summary>
    /// Each curve-like value is turned into a new curve; a Curve itself is returned without
    /// copying.
    /// </summary>
    public static Curve Curve(object value) => value switch
    {
        Curve c => c,
        Line l => new LineCurve(l),
        Polyline pl => pl.ToPolylineCurve(),
        Arc a => new ArcCurve(a),
        Circle c => new ArcCurve(c),
        Rectangle3d r => r.ToPolyline().ToPolylineCurve(),
        Ellipse el => el.ToNurbsCurve(),
        _ => null,
    };

    // A brep from a brep, an extrusion, a surface or a box.  A brep is
    // duplicated, so callers never share one.
    public static Brep Brep(object value) => value switch
    {
        Brep b => b.DuplicateBrep(),
        Extrusion e => e.ToBrep(),
        Surface s => global::Rhino.Geometry.Brep.CreateFromSurface(s),
        Box b => b.ToBrep(),
        _ => null,
    };
}
