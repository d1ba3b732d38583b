// Stands in for Rhino's Plane.FitPlaneToPoints, which the Rhino3dm package lacks.
namespace Rhino.Geometry;

public static class PlaneExtensions
{
    extension(Plane)
    {
        /// <summary>
        /// The least-squares plane through the points: their centroid, and the normal along which they spread
        /// least. Failure for fewer than three points or points on one line.
        /// </summary>
        public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
        {
            plane = Plane.Unset;
            var list = points.ToList();
            if (list.Count < 3) return PlaneFitResult.Failure;
            var centre = new Point3d(list.Average(p => p.X), list.Average(p => p.Y), list.Average(p => p.Z));
            var m = new double[3, 3];
            foreach (var p in list)
            {
                var d = new[] { p.X - centre.X, p.Y - centre.Y, p.Z - centre.Z };
                for (var i = 0; i < 3; i++)
                    for (var j = 0; j < 3; j++)
                        m[i, j] += d[i] * d[j];
            }
            var (values, vectors) = Jacobi(m);
            var order = Enumerable.Range(0, 3).OrderBy(i => values[i]).ToArray();
            var scale = Math.Max(values[order[2]], 1e-300);
            if (values[order[1]] <= 1e-12 * scale) return PlaneFitResult.Failure;
            var x = new Vector3d(vectors[0, order[2]], vectors[1, order[2]], vectors[2, order[2]]);
            var y = new Vector3d(vectors[0, order[1]], vectors[1, order[1]], vectors[2, order[1]]);
            plane = new Plane(centre, x, y);
            return plane.IsValid ? PlaneFitResult.Success : PlaneFitResult.Failure;
        }
    }

    /// <summary>Eigenvalues and eigenvectors (columns) of a symmetric 3×3 matrix by Jacobi rotations.</summary>
    private static (double[] Values, double[,] Vectors) Jacobi(double[,] source)
    {
        var a = (double[,])source.Clone();
        var v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        for (var sweep = 0; sweep < 50; sweep++)
        {
            var off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
            if (off < 1e-300) break;
            for (var p = 0; p < 2; p++)
                for (var q = p + 1; q < 3; q++)
                {
                    if (Math.Abs(a[p, q]) < 1e-300) continue;
                    var theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
                    var t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                    var c = 1 / Math.Sqrt(t * t + 1);
                    var s = t * c;
                    for (var k = 0; k < 3; k++)
                    {
                        var akp = a[k, p]; var akq = a[k, q];
                        a[k, p] = c * akp - s * akq; a[k, q] = s * akp + c * akq;
                    }
                    for (var k = 0; k < 3; k++)
                    {
                        var apk = a[p, k]; var aqk = a[q, k];
                        a[p, k] = c * apk - s * aqk; a[q, k] = s * apk + c * aqk;
                    }
                    for (var k = 0; k < 3; k++)
                    {
                        var vkp = v[k, p]; var vkq = v[k, q];
                        v[k, p] = c * vkp - s * vkq; v[k, q] = s * vkp + c * vkq;
                    }
                }
        }
        return (new[] { a[0, 0], a[1, 1], a[2, 2] }, v);
    }
}
