// Stands in for the Rhino curve members that the Rhino3dm package lacks (Curve.ToPolyline, MakeClosed,
// DivideByCount, PointAtNormalizedLength), and for reading a curve back as a non-circular ellipse, which
// Rhino3dm's own TryGetEllipse does not do.
namespace Rhino.Geometry;

public static class CurveExtensions
{
    extension(Curve c)
    {
        /// <summary>
        /// The curve as straight segments, each within <paramref name="tolerance"/> of the curve and turning at most
        /// <paramref name="maxAngleRadians"/>, with segments no longer than <paramref name="maxEdgeLength"/> when that
        /// is above 0. The polyline starts and ends at the curve's ends, and closes where the curve closes.
        /// </summary>
        public PolylineCurve? ToPolyline(int mainSegmentCount, int subSegmentCount, double maxAngleRadians,
            double maxChordLengthRatio, double maxAspectRatio, double tolerance, double minEdgeLength,
            double maxEdgeLength, bool keepStartPoint)
        {
            if (c == null || !c.IsValid) return null;
            var tol = tolerance > 0 ? tolerance : Math.Max(c.GetBoundingBox(false).Diagonal.Length * 1e-3, 1e-9);
            var ts = Sampling.Parameters(c, tol, maxAngleRadians, maxEdgeLength);
            var points = ts.Select(c.PointAt).ToList();
            points[0] = c.PointAtStart;
            points[^1] = c.IsClosed ? points[0] : c.PointAtEnd;
            if (minEdgeLength > 0)
                for (var i = points.Count - 2; i > 0; i--)
                    if (points[i].DistanceTo(points[i - 1]) < minEdgeLength) points.RemoveAt(i);
            return points.Count < 2 ? null : new PolylineCurve(points);
        }

        /// <summary>
        /// Closes the curve: true when it already is; an end within the tolerance of the start is moved onto it;
        /// a poly curve with a wider gap gets a closing line.
        /// </summary>
        public bool MakeClosed(double tolerance)
        {
            if (c.IsClosed) return true;
            var start = c.PointAtStart;
            var end = c.PointAtEnd;
            if (start.DistanceTo(end) <= tolerance)
                return c.SetEndPoint(start) && c.IsClosed;
            if (c is PolyCurve poly)
                return poly.Append(new LineCurve(end, start)) && poly.IsClosed;
            return false;
        }

        /// <summary>The parameters dividing the curve into equal lengths, with both ends when asked.</summary>
        public double[]? DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1 || !c.IsValid) return null;
            var table = Sampling.LengthTable(c);
            var length = table.S[^1];
            if (length <= 0) return null;
            var first = includeEnds ? 0 : 1;
            // A closed curve's end is its start, so it is not given twice.
            var last = includeEnds && !c.IsClosed ? segmentCount : segmentCount - 1;
            var result = new List<double>();
            for (var i = first; i <= last; i++)
                result.Add(i == 0 ? c.Domain.T0 : i == segmentCount ? c.Domain.T1
                    : Sampling.ParameterAtLength(table, length * i / segmentCount));
            return result.ToArray();
        }

        /// <summary>The point at the given fraction (0 to 1) of the curve's length.</summary>
        public Point3d PointAtNormalizedLength(double length)
        {
            var table = Sampling.LengthTable(c);
            return c.PointAt(Sampling.ParameterAtLength(table, Math.Clamp(length, 0, 1) * table.S[^1]));
        }

        /// <summary>
        /// The curve read as an ellipse: closed, planar, and within the tolerance of the ellipse whose centre, axes
        /// and radii are those of the area it bounds (its centroid and second moments). The ellipse's plane has its
        /// X axis along the first radius and its Z axis along the curve's plane normal.
        /// </summary>
        public bool TryFitEllipse(out Ellipse ellipse, double tolerance)
        {
            ellipse = default;
            if (!c.IsClosed || !c.TryGetPlane(out var plane, tolerance)) return false;
            var domain = c.Domain;
            const int n = 720;
            var xy = new Point2d[n];
            for (var i = 0; i < n; i++)
            {
                plane.ClosestParameter(c.PointAt(domain.ParameterAt((double)i / n)), out var x, out var y);
                xy[i] = new Point2d(x, y);
            }
            double area = 0, cx = 0, cy = 0;
            for (var i = 0; i < n; i++)
            {
                var (p, q) = (xy[i], xy[(i + 1) % n]);
                var w = p.X * q.Y - q.X * p.Y;
                area += w; cx += (p.X + q.X) * w; cy += (p.Y + q.Y) * w;
            }
            area /= 2;
            if (Math.Abs(area) < 1e-300) return false;
            cx /= 6 * area; cy /= 6 * area;
            double ixx = 0, iyy = 0, ixy = 0;
            for (var i = 0; i < n; i++)
            {
                double x0 = xy[i].X - cx, y0 = xy[i].Y - cy, x1 = xy[(i + 1) % n].X - cx, y1 = xy[(i + 1) % n].Y - cy;
                var w = x0 * y1 - x1 * y0;
                ixx += (x0 * x0 + x0 * x1 + x1 * x1) * w;
                iyy += (y0 * y0 + y0 * y1 + y1 * y1) * w;
                ixy += (x0 * y1 + 2 * x0 * y0 + 2 * x1 * y1 + x1 * y0) * w;
            }
            // Second moments of the area about the centroid: ixx = ∫x², iyy = ∫y², ixy = ∫xy.
            ixx /= 12 * area; iyy /= 12 * area; ixy /= 24 * area;
            var angle = 0.5 * Math.Atan2(2 * ixy, ixx - iyy);
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            var iuu = ixx * cos * cos + 2 * ixy * sin * cos + iyy * sin * sin;
            var ivv = ixx * sin * sin - 2 * ixy * sin * cos + iyy * cos * cos;
            if (iuu <= 0 || ivv <= 0) return false;
            // An ellipse of radii a, b has area πab and ∫u² = area·a²/4, ∫v² = area·b²/4.
            var a = 2 * Math.Sqrt(iuu);
            var b = 2 * Math.Sqrt(ivv);
            foreach (var p in xy)
            {
                double dx = p.X - cx, dy = p.Y - cy;
                double u = dx * cos + dy * sin, v = -dx * sin + dy * cos;
                var r = Math.Sqrt(u * u / (a * a) + v * v / (b * b));
                if (r == 0 || Math.Abs(r - 1) * Math.Sqrt(u * u + v * v) / r > tolerance) return false;
            }
            var xAxis = plane.XAxis * cos + plane.YAxis * sin;
            var yAxis = Vector3d.CrossProduct(plane.ZAxis, xAxis);
            ellipse = new Ellipse(new Plane(plane.PointAt(cx, cy), xAxis, yAxis), a, b);
            return true;
        }
    }
}
