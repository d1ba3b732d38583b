using System.Collections.Generic;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

internal static partial class GridlineValues
{
    /// <summary>The display geometry of a read gridline – a level plane, a vertical plane or a circle.</summary>
    public static object Shape(GridlineSpec g, double scale)
    {
        // Without a series, local and world coordinates coincide.
        var series = g.Series;
        // Where a local (x, y) falls in world model coordinates.
        Point3d At(double x, double y) =>
            RhinoGeometry.ToPoint(series is null ? new Vec3d(x, y, 0) : series.World(x, y), scale);
        // The series axes in world coordinates.
        var aligned = (series?.RotationDeg ?? 0) * global::System.Math.PI / 180d;
        // The series X axis rotated by RotationDeg, matching the rotation the reader used.
        var axisX = new Vector3d(global::System.Math.Cos(aligned), global::System.Math.Sin(aligned), 0);
        var axisY = new Vector3d(-global::System.Math.Sin(aligned), global::System.Math.Cos(aligned), 0);
        // A missing position draws at zero.
        var position = g.PositionM ?? 0;
        // Positions are in metres and are divided by scale back into model units; an unrecognised
        // axis is drawn as a circle.
        return g.Axis switch
        {
            GridAxisKind.Level => new Plane(new Point3d(0, 0, position / scale), Vector3d.XAxis, Vector3d.YAxis),
            GridAxisKind.X => new Plane(At(position, 0), axisY, Vector3d.ZAxis),
            GridAxisKind.Y => new Plane(At(0, position), axisX, Vector3d.ZAxis),
            GridAxisKind.Angle =>
                // A vertical plane through the series origin along the gridline's angle.
                new Plane(At(0, 0),
                    new Vector3d(global::System.Math.Cos(aligned + (g.AngleRad ?? 0)),
                        global::System.Math.Sin(aligned + (g.AngleRad ?? 0)), 0), Vector3d.ZAxis),
            _ => new ArcCurve(new Circle(new Plane(At(0, 0), axisX, axisY), position / scale)),
        };
    }

    /// <summary>The gridline's Grasshopper carriage: colour, label, series and the mark.</summary>
    public static MetaData Write(MetaData meta, GridlineSpec g)
    {
        // The colour pair is always first, so a count of one means no field was added.
        var pairs = new List<(MetaName Name, MetaValue Value)> { ModellingValues.Colour(ModellingColours.Gridline) };
        if (!string.IsNullOrWhiteSpace(g.Label))
            pairs.Add((StructuralNames.GridlineLabel, MemberValues.Value(g.Label.Trim())));
        if (!string.IsNullOrWhiteSpace(g.Series?.Name))
            pairs.Add((StructuralNames.GridlineSeries, MemberValues.Value(g.Series!.Name.Trim())));
        // A lone colour would not carry the mark, so an empty label is added to keep the item
        // readable as a gridline.
        if (pairs.Count == 1)
            pairs.Add((StructuralNames.GridlineLabel, MemberValues.Value(""))); // the mark cannot stand alone
        // Replace is keyed by GridlineWritten, so rewriting overwrites the earlier gridline
        // fields.
        return ModellingValues.Replace(meta, StructuralNames.GridlineWritten, pairs);
    }
}
