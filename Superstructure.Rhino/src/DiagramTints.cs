using Superstructure.Contracts;
using Line = global::Rhino.Geometry.Line;
using Mesh = global::Rhino.Geometry.Mesh;
using Polyline = global::Rhino.Geometry.Polyline;
using BoundingBox = global::Rhino.Geometry.BoundingBox;

namespace Superstructure.Rhino;

/// <summary>A diagram's drawn lines and the fills between them and their members' axes,
/// grouped by colour, with the ticks in their values' colours.</summary>
public sealed class DiagramTints
{
    private readonly Dictionary<Rgb, List<Line>> _lines = new();
    private readonly Dictionary<Rgb, Mesh> _fills = new();

    /// <summary>A drawn line as Rhino points in <paramref name="units">model units</paramref>.</summary>
    public static Polyline PolylineOf(DiagramPolyline line, double units)
    {
        var values = line.PositionsM;
        var polyline = new Polyline(values.Length / 3);
        // Any trailing one or two coordinates that don't make a whole point are dropped.
        for (int i = 0; i + 2 < values.Length; i += 3)
            polyline.Add(new Point3d(values[i] / units, values[i + 1] / units, values[i + 2] / units));
        return polyline;
    }

    /// <summary>A point in metres as a Rhino point in model units.</summary>
    private static Point3d At(Vec3d m, ref double units) => new(m.X / units, m.Y / units, m.Z / units);

    /// <summary>Tints one drawn line by the sign of its values (or by <paramref name="colour"/>):
    /// a span whose ends differ in sign splits where the value crosses zero, and each span is
    /// filled down to the member's axis. Arrows, and lines whose arcs don't match the polyline,
    /// only get their curve drawn and return false.</summary>
    public bool Add(DiagramPolyline line, Polyline polyline, double units, DiagramQuantity quantity, ref BoundingBox box,
        bool curve = true, bool ticks = true, Func<double, Rgb>? colour = null)
    {
        // Fills need one arc position per point, so arrows and mismatched lines get only a
        // single-colour curve.
        if (line.Arrow || line.ArcM.Length != polyline.Count)
        {
            // An arrow is tinted by its first value when a colour function is given, otherwise by
            // the quantity's style.
            var style = colour is not null && line.Values.Length != 0 ? colour(line.Values[0]) : DiagramStyle.Of(quantity);
            if (curve) for (int i = 1; i < polyline.Count; i++) Segment(style, polyline[i - 1], polyline[i]);
            return false;
        }

        for (int i = 1; i < polyline.Count; i++)
        {
            double ev = line.Values[i - 1], fv = line.Values[i];
            var cf = colour?.Invoke(ev) ?? DiagramStyle.Of(quantity, ev);
            var cl = colour?.Invoke(fv) ?? DiagramStyle.Of(quantity, fv);
            // A span of near-zero arc length would make a degenerate fill, so only its line is
            // drawn.
            if (Math.Abs(line.ArcM[i] - line.ArcM[i - 1]) < 1e-6f)
            {
                if (curve) Segment(cl, polyline[i - 1], polyline[i]);
                continue;
            }

            double x = (double)line.ArcM[i - 1], lx = (double)line.ArcM[i];
            var earth = At(line.Start + line.Axis * x, ref units);
            var head = At(line.Start + line.Axis * lx, ref units);
            if (ev * fv < 0)
            {
                // Linear zero crossing: with ev = 2 and fv = -6 it lies a quarter of the way from
                // earth to head.
                var cross = earth + (head - earth) * (ev / (ev - fv));
                if (curve)
                {
                    Segment(cf, polyline[i - 1], cross);
                    Segment(cl, cross, polyline[i]);
                }
                Face(cf, earth, cross, polyline[i - 1]);
                Face(cl, cross, head, polyline[i]);
            }
            else
            {
                // When the start value is zero the span takes the end value's colour, so a span
                // from 0 to -3 gets the negative tint.
                var tint = ev != 0 ? cf : cl;
                if (curve) Segment(tint, polyline[i - 1], polyline[i]);
                // The corners run axis start, axis end, then back along the diagram, so the quad
                // doesn't cross itself.
                Face(tint, earth, head, polyline[i], polyline[i - 1]);
            }
        }

        if (ticks)
        {
            foreach (var (earth, head, value) in ResultDiagrams.Ticks(line))
                Segment(colour?.Invoke(value) ?? DiagramStyle.Of(quantity, value), At(earth, ref units), At(head, ref units));
        }

        // Only the axis ends are added to the box, not the diagram's offset points.
        box.Union(At(line.Start + line.Axis * (double)line.ArcM[0], ref units));
        box.Union(At(line.Start + line.Axis * (double)line.ArcM[^1], ref units));
        return true;
    }

    private void Segment(Rgb colour, Point3d a, Point3d b)
    {
        if (!_lines.TryGetValue(colour, out var lines)) _lines[colour] = lines = new();
        lines.Add(new(a, b));
    }

    private void Face(Rgb colour, params Point3d[] corners)
    {
        if (!_fills.TryGetValue(colour, out var fill)) _fills[colour] = fill = new();
        // Each face indexes its own new vertices, so fills of one colour share a mesh but no
        // vertices.
        int first = fill.Vertices.Count;
        fill.Vertices.AddVertices(corners);
        if (corners.Length == 4)
            fill.Faces.AddFace(first, first + 1, first + 2, first + 3);
        else
            fill.Faces.AddFace(first, first + 1, first + 2);
    }

    /// <summary>One tint per colour: its lines and its fill, with the fill's normals computed.</summary>
    public List<PreviewScene.Tint> Tints()
        => _lines.Keys.Union(_fills.Keys).Select(colour =>
    {
        // A colour may have lines and no fill, in which case the tint gets a null fill.
        _fills.TryGetValue(colour, out var fill);
        fill?.Normals.ComputeNormals();
        return new PreviewScene.Tint(colour, _lines.TryGetValue(colour, out var lines) ? lines.ToArray() : [], fill);
    }).ToList();
}
