// Part of the Rhino stand-in: the curve sampling and planar triangulation that the geometry extension members
// (standing in for Rhino's own curve and meshing functions missing from Rhino3dm) share.
namespace Rhino.Geometry;

internal static class Sampling
{
    /// <summary>
    /// Curve parameters from start to end such that each chord stays within <paramref name="tolerance"/> of the
    /// curve and the tangent turns at most <paramref name="maxAngle"/> (when above 0) along it; kinks and span
    /// ends are always kept.
    /// </summary>
    public static List<double> Parameters(Curve c, double tolerance, double maxAngle, double maxLength = 0)
    {
        var domain = c.Domain;
        var breaks = new SortedSet<double> { domain.T0, domain.T1 };
        for (var i = 0; i < c.SpanCount; i++)
        {
            var span = c.SpanDomain(i);
            breaks.Add(span.T0);
            breaks.Add(span.T1);
        }
        var t = domain.T0;
        while (c.GetNextDiscontinuity(Continuity.C1_continuous, t, domain.T1, out var next) && next > t)
        {
            breaks.Add(next);
            t = next;
        }
        var list = breaks.Where(b => b >= domain.T0 && b <= domain.T1).ToList();
        var result = new List<double> { list[0] };
        for (var i = 1; i < list.Count; i++)
        {
            if (list[i] - list[i - 1] <= 1e-14 * Math.Max(1, Math.Abs(list[i]))) continue;
            Refine(c, list[i - 1], list[i], tolerance, maxAngle, maxLength, 0, result);
        }
        return result;
    }

    private static void Refine(Curve c, double a, double b, double tolerance, double maxAngle, double maxLength, int depth,
        List<double> into)
    {
        if (depth < 20 && NeedsSplit(c, a, b, tolerance, maxAngle, maxLength))
        {
            var m = (a + b) / 2;
            Refine(c, a, m, tolerance, maxAngle, maxLength, depth + 1, into);
            Refine(c, m, b, tolerance, maxAngle, maxLength, depth + 1, into);
            return;
        }
        into.Add(b);
    }

    private static bool NeedsSplit(Curve c, double a, double b, double tolerance, double maxAngle, double maxLength)
    {
        var pa = c.PointAt(a);
        var pb = c.PointAt(b);
        if (maxLength > 0 && pa.DistanceTo(pb) > maxLength) return true;
        foreach (var f in new[] { 0.25, 0.5, 0.75 })
            if (DistanceToSegment(c.PointAt(a + (b - a) * f), pa, pb) > tolerance)
                return true;
        if (maxAngle > 0)
        {
            var e = (b - a) * 1e-6;
            var ta = c.TangentAt(a + e);
            var tb = c.TangentAt(b - e);
            if (Vector3d.VectorAngle(ta, tb) > maxAngle) return true;
        }
        return false;
    }

    public static double DistanceToSegment(Point3d p, Point3d a, Point3d b)
    {
        var ab = b - a;
        var l2 = ab * ab;
        if (l2 <= 0) return p.DistanceTo(a);
        var s = Math.Clamp(((p - a) * ab) / l2, 0, 1);
        return p.DistanceTo(a + ab * s);
    }

    /// <summary>An arc-length table: parameters and the length from the start to each.</summary>
    public static (List<double> T, List<double> S) LengthTable(Curve c)
    {
        var box = c.GetBoundingBox(false);
        var coarse = Parameters(c, Math.Max(box.Diagonal.Length * 1e-4, 1e-12), 0.05);
        var ts = new List<double> { coarse[0] };
        for (var i = 1; i < coarse.Count; i++)
            for (var k = 1; k <= 8; k++)
                ts.Add(coarse[i - 1] + (coarse[i] - coarse[i - 1]) * k / 8);
        var s = new List<double>(ts.Count) { 0 };
        var prev = c.PointAt(ts[0]);
        for (var i = 1; i < ts.Count; i++)
        {
            var p = c.PointAt(ts[i]);
            s.Add(s[^1] + prev.DistanceTo(p));
            prev = p;
        }
        return (ts, s);
    }

    /// <summary>The parameter at the given length from the start, read off a table.</summary>
    public static double ParameterAtLength((List<double> T, List<double> S) table, double length)
    {
        var (ts, s) = table;
        if (length <= 0) return ts[0];
        if (length >= s[^1]) return ts[^1];
        var i = s.BinarySearch(length);
        if (i >= 0) return ts[i];
        i = ~i;
        var f = (length - s[i - 1]) / (s[i] - s[i - 1]);
        return ts[i - 1] + (ts[i] - ts[i - 1]) * f;
    }

    /// <summary>
    /// Triangles of a polygon with holes in the plane, as index triples into the outer ring followed by each hole.
    /// The holes are bridged to the outer ring and the joined ring is cut into ears.
    /// Of the corners that can be cut, the one whose triangle has the largest smallest angle is cut first.
    /// </summary>
    public static List<int> Triangulate(IReadOnlyList<Point2d> outer, IReadOnlyList<IReadOnlyList<Point2d>> holes)
    {
        var points = new List<Point2d>(outer);
        var ring = Enumerable.Range(0, outer.Count).ToList();
        if (SignedArea(points, ring) < 0) ring.Reverse();
        var holeRings = new List<List<int>>();
        foreach (var hole in holes)
        {
            var start = points.Count;
            points.AddRange(hole);
            var h = Enumerable.Range(start, hole.Count).ToList();
            if (SignedArea(points, h) > 0) h.Reverse();
            holeRings.Add(h);
        }
        // Holes are bridged from their rightmost point, rightmost hole first, to the nearest ring vertex that the
        // bridge reaches without crossing an edge.
        foreach (var h in holeRings.OrderByDescending(h => h.Max(i => points[i].X)))
        {
            var mi = h.IndexOf(h.OrderByDescending(i => points[i].X).First());
            var m = points[h[mi]];
            var others = holeRings.Where(o => o != h).ToList();
            var bridge = -1;
            foreach (var r in Enumerable.Range(0, ring.Count).OrderBy(r => points[ring[r]].DistanceTo(m)))
            {
                if (!Crosses(points, m, points[ring[r]], ring) && !Crosses(points, m, points[ring[r]], h)
                    && others.All(o => !Crosses(points, m, points[ring[r]], o)))
                {
                    bridge = r;
                    break;
                }
            }
            if (bridge < 0) bridge = Enumerable.Range(0, ring.Count).OrderBy(r => points[ring[r]].DistanceTo(m)).First();
            var joined = new List<int>();
            joined.AddRange(ring.Take(bridge + 1));
            for (var k = 0; k <= h.Count; k++) joined.Add(h[(mi + k) % h.Count]);
            joined.AddRange(ring.Skip(bridge));
            ring = joined;
        }
        return EarClip(points, ring);
    }

    private static List<int> EarClip(List<Point2d> points, List<int> ring)
    {
        var triangles = new List<int>();
        var left = new List<int>(ring);
        // Each corner's ear score: the cut triangle's smallest angle, or -∞ where the corner is no ear. Only the two
        // neighbours of a cut corner change, so only they are scored again.
        var score = new List<double>(left.Count);
        for (var i = 0; i < left.Count; i++) score.Add(Score(points, left, i));
        while (left.Count > 3)
        {
            var cut = 0;
            for (var i = 1; i < left.Count; i++)
                if (score[i] > score[cut]) cut = i;
            if (double.IsNegativeInfinity(score[cut]))
            {
                // No clean ear (rounding or a degenerate ring): the most convex corner is cut.
                cut = Enumerable.Range(0, left.Count).OrderByDescending(i => Cross(points, left, i)).First();
            }
            var n = left.Count;
            var (a, b, c) = (left[(cut + n - 1) % n], left[cut], left[(cut + 1) % n]);
            if (Math.Abs(Cross(points[a], points[b], points[c])) > 0) triangles.AddRange([a, b, c]);
            left.RemoveAt(cut);
            score.RemoveAt(cut);
            n--;
            var before = (cut + n - 1) % n;
            var after = cut % n;
            score[before] = Score(points, left, before);
            score[after] = Score(points, left, after);
        }
        if (left.Count == 3 && Math.Abs(Cross(points[left[0]], points[left[1]], points[left[2]])) > 0)
            triangles.AddRange(left);
        return triangles;
    }

    private static double Score(List<Point2d> points, List<int> ring, int i)
    {
        if (!IsEar(points, ring, i)) return double.NegativeInfinity;
        var n = ring.Count;
        return MinAngle(points[ring[(i + n - 1) % n]], points[ring[i]], points[ring[(i + 1) % n]]);
    }

    private static double MinAngle(Point2d a, Point2d b, Point2d c)
    {
        static double Angle(Point2d o, Point2d x, Point2d y) =>
            Vector3d.VectorAngle(new Vector3d(x.X - o.X, x.Y - o.Y, 0), new Vector3d(y.X - o.X, y.Y - o.Y, 0));
        return Math.Min(Angle(a, b, c), Math.Min(Angle(b, c, a), Angle(c, a, b)));
    }

    private static bool IsEar(List<Point2d> points, List<int> ring, int i)
    {
        var n = ring.Count;
        int ia = ring[(i + n - 1) % n], ib = ring[i], ic = ring[(i + 1) % n];
        Point2d a = points[ia], b = points[ib], c = points[ic];
        if (Cross(a, b, c) <= 0) return false;
        foreach (var j in ring)
        {
            var p = points[j];
            if (j == ia || j == ib || j == ic || p.EpsilonEquals(a, 0) || p.EpsilonEquals(b, 0) || p.EpsilonEquals(c, 0))
                continue;
            if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0) return false;
        }
        return true;
    }

    private static double Cross(List<Point2d> points, List<int> ring, int i)
    {
        var n = ring.Count;
        return Cross(points[ring[(i + n - 1) % n]], points[ring[i]], points[ring[(i + 1) % n]]);
    }

    private static double Cross(Point2d a, Point2d b, Point2d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);

    private static double SignedArea(List<Point2d> points, List<int> ring)
    {
        var area = 0.0;
        for (var i = 0; i < ring.Count; i++)
        {
            var p = points[ring[i]];
            var q = points[ring[(i + 1) % ring.Count]];
            area += p.X * q.Y - q.X * p.Y;
        }
        return area / 2;
    }

    private static bool Crosses(List<Point2d> points, Point2d p, Point2d q, List<int> ring)
    {
        for (var i = 0; i < ring.Count; i++)
        {
            var a = points[ring[i]];
            var b = points[ring[(i + 1) % ring.Count]];
            if (a.EpsilonEquals(p, 0) || a.EpsilonEquals(q, 0) || b.EpsilonEquals(p, 0) || b.EpsilonEquals(q, 0)) continue;
            if (Cross(p, q, a) * Cross(p, q, b) < 0 && Cross(a, b, p) * Cross(a, b, q) < 0) return true;
        }
        return false;
    }

    /// <summary>Whether a point lies inside a closed polygon (even-odd rule).</summary>
    public static bool Inside(IReadOnlyList<Point2d> polygon, Point2d p)
    {
        var inside = false;
        for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
        {
            var a = polygon[i];
            var b = polygon[j];
            if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                inside = !inside;
        }
        return inside;
    }
}
