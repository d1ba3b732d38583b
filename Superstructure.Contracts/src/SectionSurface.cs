using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// One edge of a member's cross-section swept along the member as a NURBS net:
/// rows along the member, columns across the edge.
/// </summary>
/// <remarks>
/// `Points` is an along-by-across grid of control points with one weight per column.
/// The degree across is 1 for a straight edge and 2 for an arc.
/// </remarks>
public sealed record SectionSurface(
    string MemberId,
    int DegreeAcross,
    Vec3d[,] Points,
    double[] Weights,
    double[] KnotsAlong,
    double[] KnotsAcross)
{
    /// <summary>The degree lengthwise of the sweep.</summary>
    public int DegreeAlong { get; init; } = 3;
}

/// <summary>Builds the section surfaces of a member piece over its deformed shape.</summary>
public static class SectionSurfaces
{
    /// <summary>
    /// One surface for every edge of the piece's outline and holes, swept over the part of
    /// the deformed run the piece covers, with the deformation multiplied by <paramref name="scale"/>.
    /// </summary>
    public static List<SectionSurface> Of(SolidPiece piece, DeformedModel model, double scale)
    {
        var surfaces = new List<SectionSurface>();
        // Surface pieces and members without a deformed run get no surfaces.
        if (piece.Surface || !model.Members.TryGetValue(piece.MemberId, out var runs)) return surfaces;

        var path = piece.PathEnd - piece.PathStart;
        if (path.Length <= 1e-12) return surfaces;
        var direction = path.Unit;

        // The section's frame: up made square to the path, and the side across both.
        var y = (piece.Up - direction * piece.Up.Dot(direction)).Unit;
        // Up parallel to the path leaves no frame, so nothing is built.
        if (y.Length == 0d) return surfaces;
        var x = y.Cross(direction);

        // The run is chosen by the midpoint of the piece, and start and end are measured along
        // that run's axis.
        var run = DeformedModel.Nearest(runs, piece.PathStart + path * 0.5);
        double start = (piece.PathStart - run.Origin).Dot(run.Axis);
        double end = (piece.PathEnd - run.Origin).Dot(run.Axis);
        double low = Math.Min(start, end);
        double high = Math.Max(start, end);
        // The piece's sideways distance from the run axis; it is added to each section point
        // before the rotation is applied.
        var offset = piece.PathStart - (run.Origin + run.Axis * start);

        // The shape pieces of every element the piece overlaps, cut to the overlap.
        var spans = new List<(ElementCurve Element, ShapePiece Shape, double From, double To)>();
        // Stations holds one more entry than Elements; element i covers stations i to i+1.
        for (int i = 0; i < run.Elements.Length; i++)
        {
            double s0 = run.Stations[i];
            double s1 = run.Stations[i + 1];
            double a = Math.Max(s0, low);
            double b = Math.Min(s1, high);
            if (s1 - s0 <= 0d || b - a <= 1e-9) continue;

            // The overlap is rescaled to the element's local 0 to 1 parameter; for example
            // stations 2 to 6 with an overlap of 3 to 4 give t0 = 0.25 and t1 = 0.5.
            double t0 = (a - s0) / (s1 - s0);
            double t1 = (b - s0) / (s1 - s0);
            foreach (var shape in run.Elements[i].Pieces)
            {
                double from = Math.Max(t0, shape.T0);
                double to = Math.Min(t1, shape.T1);
                if (to - from <= 1e-9) continue;
                spans.Add((run.Elements[i], shape, from, to));
            }
        }

        if (spans.Count == 0) return surfaces;

        // Every span is raised to the highest degree so that all spans share one control-point
        // layout.
        int degree = spans.Max(s => s.Shape.Degree);
        var along = new List<(Vec3d[] RestPts, Vec3d[] Displacement, Vec3d[] Rotation)>(spans.Count);
        var knotsAlong = new List<double>();
        double length = 0d;
        foreach (var (element, shape, from, to) in spans)
        {
            var restStart = element.RestAt(from);
            var restEnd = element.RestAt(to);
            var rest = new Vec3d[degree + 1];
            for (int k = 0; k <= degree; k++)
            {
                rest[k] = restStart + (restEnd - restStart) * ((double)k / degree);
            }

            // Maps the overlap into the shape piece's own 0 to 1 range before splitting its Bézier
            // curve.
            double span = shape.T1 - shape.T0;
            double subFrom = (from - shape.T0) / span;
            double subTo = (to - shape.T0) / span;
            var displacement = ElementCurve.Elevate(Sub(shape.U, subFrom, subTo), degree);
            var rotation = ElementCurve.Elevate(Sub(shape.R, subFrom, subTo), degree);
            along.Add((rest, displacement, rotation));

            // Each span adds its start knot degree times, so the spans join as Bézier pieces; the
            // 1e-9 minimum keeps the knots strictly increasing even when a span has no rest
            // length.
            for (int k = 0; k < degree; k++) knotsAlong.Add(length);
            length += Math.Max(restStart.DistanceTo(restEnd), 1e-9);
        }
        // With the start knots this makes degree·spans + 1 knots; the end repeats needed for
        // clamping are assumed to be added by whoever reads the surface.
        for (int k = 0; k < degree; k++) knotsAlong.Add(length);

        // Neighbouring spans share their joining control point; for example 2 cubic spans give 3·2
        // + 1 = 7 points.
        int alongCount = degree * along.Count + 1;

        Vec3d[] Column(double sectionX, double sectionY)
        {
            var arm = offset + x * sectionX + y * sectionY;
            var column = new Vec3d[alongCount];
            for (int s = 0; s < along.Count; s++)
            {
                var (rest, displacement, rotation) = along[s];
                for (int k = 0; k <= degree; k++)
                {
                    // The shared point between two spans is written twice, and the later span's
                    // value is the one kept.
                    column[degree * s + k] = rest[k] + displacement[k] * scale
                        + ElementCurve.Turned(arm, rotation[k] * scale);
                }
            }
            return column;
        }

        foreach (var loop in new IReadOnlyList<SectionEdge>[] { piece.Outer }.Concat(piece.Holes))
        {
            for (int i = 0; i < loop.Count; i++)
            {
                var edge = loop[i];
                // A straight edge runs to the start of the next edge; the last edge wraps to the
                // first, closing the loop.
                var next = loop[(i + 1) % loop.Count];

                (double X, double Y)[] net;
                double[] weights;
                double[] knotsAcross;
                int degreeAcross;
                if (edge.Arc)
                {
                    (net, weights, knotsAcross, degreeAcross) = ArcNet(edge);
                }
                else
                {
                    net = [(edge.StartX, edge.StartY), (next.StartX, next.StartY)];
                    weights = [1d, 1d];
                    knotsAcross = [0d, 1d];
                    degreeAcross = 1;
                }

                // A straight edge of no length has no surface.
                if (!edge.Arc && Math.Abs(edge.StartX - next.StartX) + Math.Abs(edge.StartY - next.StartY) <= 1e-12)
                {
                    continue;
                }

                var points = new Vec3d[alongCount, net.Length];
                for (int c = 0; c < net.Length; c++)
                {
                    var column = Column(net[c].X, net[c].Y);
                    for (int k = 0; k < alongCount; k++) points[k, c] = column[k];
                }

                surfaces.Add(new SectionSurface(piece.MemberId, degreeAcross, points, weights, knotsAlong.ToArray(), knotsAcross)
                {
                    DegreeAlong = degree,
                });
            }
        }

        return surfaces;
    }

    /// <summary>
    /// An elliptical arc edge as a rational quadratic net: one span per quarter turn at most,
    /// each with a weighted middle point.
    /// </summary>
    internal static ((double X, double Y)[] Net, double[] Weights, double[] Knots, int Degree) ArcNet(SectionEdge e)
    {
        (double, double) At(double t, double factor) =>
            (e.CentreX + e.Rx * Math.Cos(t) * factor, e.CentreY + e.Ry * Math.Sin(t) * factor);

        double sweep = e.T1 - e.T0;
        // The 1e-9 stops a sweep of exactly a quarter turn from rounding up to two pieces; for
        // example a sweep of π gives 2 pieces.
        int pieces = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 2) - 1e-9));
        double step = sweep / pieces;
        // The middle weight is cos of half the step; for a quarter turn that is cos(π/4) ≈ 0.707.
        double weight = Math.Cos(step / 2d);

        var net = new (double X, double Y)[2 * pieces + 1];
        var weights = new double[2 * pieces + 1];
        var knots = new double[2 * pieces + 2];
        for (int j = 0; j < pieces; j++)
        {
            double t = e.T0 + step * j;
            net[2 * j] = At(t, 1d);
            weights[2 * j] = 1d;
            // The middle point is pushed outward by 1/weight so that the rational curve passes
            // along the ellipse.
            net[2 * j + 1] = At(t + step / 2d, 1d / weight);
            weights[2 * j + 1] = weight;
        }
        net[2 * pieces] = At(e.T1, 1d);
        weights[2 * pieces] = 1d;

        for (int j = 0; j <= pieces; j++)
        {
            // Each join knot is doubled, so the net is a chain of quadratic Bézier spans.
            knots[2 * j] = knots[2 * j + 1] = j;
        }

        return (net, weights, knots, 2);
    }

    /// <summary>The Bézier control points of the part of a curve between parameters <paramref name="a"/> and <paramref name="b"/>.</summary>
    internal static Vec3d[] Sub(IReadOnlyList<Vec3d> p, double a, double b)
    {
        var left = Split(p.ToArray(), b, keepLeft: true);
        // After cutting at b, a is rescaled into the left part's range, and b = 0 skips a division
        // by zero.
        return b > 0d ? Split(left, a / b, keepLeft: false) : left;
    }

    /// <summary>De Casteljau's split of a Bézier curve at <paramref name="t"/>, keeping one side.</summary>
    private static Vec3d[] Split(Vec3d[] p, double t, bool keepLeft)
    {
        int n = p.Length;
        var work = (Vec3d[])p.Clone();
        var left = new Vec3d[n];
        var right = new Vec3d[n];
        for (int i = 0; i < n; i++)
        {
            left[i] = work[0];
            right[n - 1 - i] = work[n - 1 - i];
            for (int j = 0; j < n - 1 - i; j++)
            {
                work[j] = work[j] * (1d - t) + work[j + 1] * t;
            }
        }

        return keepLeft ? left : right;
    }
}
