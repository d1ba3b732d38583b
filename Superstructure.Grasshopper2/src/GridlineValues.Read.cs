using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

internal static partial class GridlineValues
{
    private static Vector3d Normal(Plane p)
    {
        // The plane's Z axis is unitized so that the 1e-6 tolerance tests on its components
        // compare directions, not lengths.
        var n = p.ZAxis;
        n.Unitize();
        return n;
    }

    /// <summary>The centre and radius of a circular item, whichever circle type it was drawn with.</summary>
    private static (Point3d Center, double Radius)? Round(object item) => item switch
    {
        Circle c => (c.Center, c.Radius),
        Arc a => (a.Center, a.Radius),
        Curve curve when curve.TryGetArc(out var arc) => (arc.Center, arc.Radius),
        _ => null,
    };

    /// <summary>
    /// The answer for one item, or <c>null</c> when it is not a gridline: a level plane is a level, a vertical
    /// plane a sheet, an elevation or a radial gridline; a circle carrying the <c>"Gridline"</c> meta is a
    /// circular gridline whose position is its radius.
    /// </summary>
    public static GridlineSpec Read(object item, MetaData meta, GridSeriesSpec series, double scale)
    {
        // The wrapper is stripped first so that the plane and circle pattern matches see the bare
        // geometry.
        item = ModelEntity.Plain(item);
        var spec = new GridlineSpec("") { Label = ModellingValues.Text(meta, StructuralNames.GridlineLabel), Series = series };

        // A circle only reads as a gridline when it carries the mark.
        if (Round(item) is (var center, var radius)
            && (item is not Plane && Carries(meta)))
        {
            // A circle's position is its radius in metres, e.g. radius 5000 at scale 0.001 gives 5
            // m.
            return spec with { Axis = GridAxisKind.Radius, PositionM = radius * scale };
        }

        // An unmarked circle falls through to here and gives null.
        if (item is not Plane p) return null;
        var n = Normal(p);
        if (IsLevel(p))
            return spec with { Axis = GridAxisKind.Level, PositionM = p.Origin.Z * scale };
        // Normal Z above 1e-6 but short of level means a sloped plane.
        if (System.Math.Abs(n.Z) > 1e-6)
            return null; // sloped – not a gridline

        // A vertical plane: a radial gridline in a radial series, else a sheet or an elevation by the
        // series axis its normal follows.
        var aligned = (series?.RotationDeg ?? 0) * global::System.Math.PI / 180d;
        var c = global::System.Math.Cos(aligned);
        var s = global::System.Math.Sin(aligned);
        if (series is not null && series.Radial)
        {
            // The cross product of up with the normal gives the plane's horizontal in-plane
            // direction; its angle is measured from the series X axis.
            var radialN = Vector3d.CrossProduct(Vector3d.ZAxis, n); // within the plane, horizontal
            return spec with { Axis = GridAxisKind.Angle, AngleRad = System.Math.Atan2(-s * radialN.X + c * radialN.Y, c * radialN.X + s * radialN.Y) };
        }
        // The origin is converted to metres before Local so that the positions match the series,
        // which works in metres.
        var local = Rhino.RhinoGeometry.ToMetres(p.Origin, scale);
        var (gx, gy) = series is null ? (local.X, local.Y) : series.Local(local);
        // The normal's components along the series axes.
        var localX = -s * n.X + c * n.Y;
        var localY = c * n.X + s * n.Y;
        // A normal with no series-X component reads as a sheet placed at its local x, even though
        // localY carries the normal here.
        if (System.Math.Abs(localX) <= 1e-6)
            return spec with { Axis = GridAxisKind.X, PositionM = gx };
        // A normal that is neither pure series X nor pure series Y is skewed to the series and is
        // not a gridline.
        return System.Math.Abs(localY) <= 1e-6 ? spec with { Axis = GridAxisKind.Y, PositionM = gy } : null;
    }
}
