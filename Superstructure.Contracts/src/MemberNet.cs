namespace Superstructure.Contracts;

/// One piecewise Bezier curve spanning the run's whole chain: the per-span
/// pieces joined end to end, with their knots stitched, so a tube laid
/// along it follows the deflected shape rather than straight lines between
/// adjacent points.
public sealed record MemberNet(int Degree, Vec3d[] Points, double[] Knots)
{
    /// Join one run's pieces into a single curve. Null when the run has no
    /// pieces.
    public static MemberNet? Of(IReadOnlyList<ElementCurve> elements, double scale)
    {
        var refs = elements
            .SelectMany(e => Enumerable.Range(0, e.Pieces.Count).Select(k => (e, k)))
            .ToList();
        if (refs.Count == 0) return null;

        int degree = refs.Max(p => p.e.Pieces[p.k].Degree);
        int pieces = refs.Count;

        // Each piece contributes degree control points beyond the shared first one, so three cubic
        // pieces give 3*3+1 = 10 points, with adjacent pieces sharing an end point.
        var points = new Vec3d[degree * pieces + 1];
        // Each of the pieces+1 joints carries the knot value repeated degree times; three cubic
        // pieces give 3*4 = 12 knots.
        var knots = new double[degree * (pieces + 1)];

        double accumulated = 0;
        int write = 0;
        for (int i = 0; i <= pieces; i++)
        {
            for (int k = 0; k < degree; k++) knots[write++] = accumulated;

            if (i == pieces) break;

            var (e, k2) = refs[i];
            var piece = e.Pieces[k2];
            // A zero-length piece still advances the parameter by a tiny amount, so knot spans
            // stay strictly increasing and At never divides by zero.
            accumulated += Math.Max(e.Length * (piece.T1 - piece.T0), 1e-9);

            var controls = e.ControlPoints(k2, scale, degree);
            // Writing at degree*i lets piece i's first control point overwrite the previous
            // piece's last, which joins the pieces end to end.
            for (int k = 0; k <= degree; k++) points[degree * i + k] = controls[k];
        }

        return new MemberNet(degree, points, knots);
    }

    /// The point at joined parameter `s`, found by evaluating the segment
    /// whose knot span holds it — parameters are arc sums, not [0,1].
    public Vec3d At(double s)
    {
        // Segment i's knot span runs from Knots[Degree*i] to Knots[Degree*(i+1)], the first knot
        // of each joint's repeated group.
        int segments = (Points.Length - 1) / Degree;
        for (int i = 0; i < segments; i++)
        {
            double a = Knots[Degree * i], b = Knots[Degree * (i + 1)];
            // A value past the last span still lands in the final segment, where the clamp pins it
            // to that segment's end.
            if (!(s > b) || i + 1 >= segments)
            {
                double u = b > a ? Math.Clamp((s - a) / (b - a), 0, 1) : 0;
                return ElementCurve.Bezier(Points.Skip(Degree * i).Take(Degree + 1).ToList(), u);
            }
        }
        return Points[^1];
    }
}
