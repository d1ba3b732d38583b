// Stands in for the Rhino mesh members that the Rhino3dm package lacks: the unsafe lock, naked edges and
// meshing a brep (Mesh.GetUnsafeLock, Mesh.GetNakedEdges, Mesh.CreateFromBrep).
namespace Rhino.Geometry;

public static class MeshExtensions
{
    extension(Mesh m)
    {
        /// <summary>A lock handing out the mesh's lists as raw arrays; a writable one writes them back on Dispose.</summary>
        public MeshUnsafeLock GetUnsafeLock(bool writable) => new(m, writable);

        /// <summary>
        /// The mesh's boundary: every edge with one face, chained into polylines (closed where the boundary closes),
        /// or null when the mesh has no such edge.
        /// </summary>
        public Polyline[]? GetNakedEdges()
        {
            var topology = m.TopologyEdges;
            var next = new Dictionary<int, List<int>>();
            var naked = new List<(int I, int J)>();
            for (var e = 0; e < topology.Count; e++)
            {
                if (topology.GetConnectedFaces(e).Length != 1) continue;
                var pair = topology.GetTopologyVertices(e);
                naked.Add((pair.I, pair.J));
            }
            if (naked.Count == 0) return null;
            for (var k = 0; k < naked.Count; k++)
            {
                foreach (var v in new[] { naked[k].I, naked[k].J })
                {
                    if (!next.TryGetValue(v, out var list)) next[v] = list = new List<int>();
                    list.Add(k);
                }
            }
            var used = new bool[naked.Count];
            var result = new List<Polyline>();
            for (var k = 0; k < naked.Count; k++)
            {
                if (used[k]) continue;
                used[k] = true;
                var chain = new List<int> { naked[k].I, naked[k].J };
                // Walks forward from the end, then backward from the start, until the chain closes or stops.
                for (var pass = 0; pass < 2; pass++)
                {
                    while (chain[^1] != chain[0])
                    {
                        var at = chain[^1];
                        var step = next[at].FirstOrDefault(s => !used[s], -1);
                        if (step < 0) break;
                        used[step] = true;
                        chain.Add(naked[step].I == at ? naked[step].J : naked[step].I);
                    }
                    if (chain[^1] == chain[0]) break;
                    chain.Reverse();
                }
                var vertices = m.TopologyVertices;
                result.Add(new Polyline(chain.Select(v => (Point3d)vertices[v])));
            }
            return result.ToArray();
        }

        /// <summary>
        /// One mesh per face of the brep. Each edge is sampled once and its points shared by the faces on either
        /// side, so a closed brep gives meshes that weld into a closed mesh. A face is cut into triangles in its
        /// own parameter plane; a curved face then has its inner edges split until they follow the surface.
        /// </summary>
        public static Mesh[]? CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            if (brep == null || brep.Faces.Count == 0) return null;
            var size = brep.GetBoundingBox(false).Diagonal.Length;
            var tolerance = meshingParameters?.Tolerance > 0 ? meshingParameters.Tolerance : Math.Max(size * 1e-3, 1e-9);
            var maxAngle = meshingParameters?.RefineAngle > 0 ? meshingParameters.RefineAngle : 0.2;
            var samples = new List<(double T, Point3d P)>[brep.Edges.Count];
            foreach (var edge in brep.Edges)
            {
                // Edges are sampled finer than the faces are refined, so a chord between neighbouring edge samples
                // across a face passes without splitting.
                var ts = Sampling.Parameters(edge, tolerance / 2, maxAngle);
                var list = ts.Select(t => (t, edge.PointAt(t))).ToList();
                list[0] = (ts[0], edge.StartVertex?.Location ?? edge.PointAtStart);
                list[^1] = (ts[^1], edge.EndVertex?.Location ?? edge.PointAtEnd);
                samples[edge.EdgeIndex] = list;
            }
            var meshes = new List<Mesh>();
            foreach (var face in brep.Faces)
                if (FaceMesh(face, samples, tolerance) is { } mesh)
                    meshes.Add(mesh);
            return meshes.ToArray();
        }
    }

    private static Mesh? FaceMesh(BrepFace face, List<(double T, Point3d P)>[] samples, double tolerance)
    {
        var points = new List<Point3d>();
        var uvs = new List<Point2d>();
        var rings = new List<List<Point2d>>();
        var outerFirst = face.Loops.OrderBy(l => l.LoopType == BrepLoopType.Outer ? 0 : 1).ToList();
        foreach (var loop in outerFirst)
        {
            var ring = new List<Point2d>();
            foreach (var trim in loop.Trims)
            {
                if (trim.Edge is not { } edge)
                {
                    // A singular trim (a pole): one point where the surface collapses.
                    var pole = trim.PointAtStart;
                    ring.Add(new Point2d(pole.X, pole.Y));
                    points.Add(face.PointAt(pole.X, pole.Y));
                    continue;
                }
                var list = samples[edge.EdgeIndex];
                var reversed = trim.IsReversed();
                var edgeDomain = edge.Domain;
                var trimDomain = trim.Domain;
                for (var k = 0; k < list.Count - 1; k++)
                {
                    var (t, p) = list[reversed ? list.Count - 1 - k : k];
                    var s = edgeDomain.NormalizedParameterAt(t);
                    var seed = trim.PointAt(trimDomain.ParameterAt(reversed ? 1 - s : s));
                    ring.Add(Project(face, p, new Point2d(seed.X, seed.Y)));
                    points.Add(p);
                }
            }
            if (ring.Count >= 3) rings.Add(ring);
            else points.RemoveRange(points.Count - ring.Count, ring.Count);
        }
        if (rings.Count == 0) return null;
        foreach (var ring in rings) uvs.AddRange(ring);
        // The cutting happens in parameter space stretched by the surface's mean speed in each direction, so
        // that shapes there are close to their shapes in space.
        var (su, sv) = Speeds(face);
        var st = uvs.Select(p => new Point2d(p.X * su, p.Y * sv)).ToList();
        var stRings = rings.Select(r => (IReadOnlyList<Point2d>)r.Select(p => new Point2d(p.X * su, p.Y * sv)).ToList()).ToList();
        var triangles = Sampling.Triangulate(stRings[0], stRings.Skip(1).ToList());
        Flip(st, triangles);
        if (!face.IsPlanar(tolerance)) Refine(face, points, uvs, st, (su, sv), triangles, tolerance);

        var mesh = new Mesh();
        mesh.Vertices.AddVertices(points);
        for (var i = 0; i + 2 < triangles.Count; i += 3)
        {
            if (face.OrientationIsReversed) mesh.Faces.AddFace(triangles[i], triangles[i + 2], triangles[i + 1]);
            else mesh.Faces.AddFace(triangles[i], triangles[i + 1], triangles[i + 2]);
        }
        mesh.Normals.ComputeNormals();
        return mesh;
    }

    /// <summary>The parameters on the surface nearest the point, by Newton steps from a seed.</summary>
    private static Point2d Project(Surface s, Point3d p, Point2d seed)
    {
        var du = s.Domain(0);
        var dv = s.Domain(1);
        double u = Math.Clamp(seed.X, du.Min, du.Max), v = Math.Clamp(seed.Y, dv.Min, dv.Max);
        for (var k = 0; k < 30; k++)
        {
            if (!s.Evaluate(u, v, 1, out var at, out var d) || d.Length < 2) break;
            var r = p - at;
            double a = d[0] * d[0], b = d[0] * d[1], c = d[1] * d[1], g1 = d[0] * r, g2 = d[1] * r;
            var det = a * c - b * b;
            if (Math.Abs(det) < 1e-30) break;
            var su = (c * g1 - b * g2) / det;
            var sv = (a * g2 - b * g1) / det;
            var nu = Math.Clamp(u + su, du.Min, du.Max);
            var nv = Math.Clamp(v + sv, dv.Min, dv.Max);
            var moved = Math.Abs(nu - u) + Math.Abs(nv - v);
            u = nu; v = nv;
            if (moved < 1e-14 * (1 + Math.Abs(u) + Math.Abs(v))) break;
        }
        return new Point2d(u, v);
    }

    /// <summary>
    /// Splits inner edges (those with a triangle on each side) at their middle in parameter space while the chord's
    /// middle is further than the tolerance from the surface. Boundary edges stay, so neighbours still meet.
    /// </summary>
    private static void Refine(Surface s, List<Point3d> points, List<Point2d> uvs, List<Point2d> st, (double U, double V) speed,
        List<int> triangles, double tolerance)
    {
        for (var pass = 0; pass < 16 && points.Count < 20000; pass++)
        {
            var edges = Edges(triangles);
            var touched = new HashSet<int>();
            var split = 0;
            foreach (var ((a, b), tris) in edges.OrderByDescending(e => points[e.Key.Item1].DistanceTo(points[e.Key.Item2])))
            {
                if (tris.Count != 2 || touched.Contains(tris[0]) || touched.Contains(tris[1])) continue;
                var uv = new Point2d((uvs[a].X + uvs[b].X) / 2, (uvs[a].Y + uvs[b].Y) / 2);
                var chord = (points[a] + points[b]) / 2;
                var near = Project(s, chord, uv);
                if (s.PointAt(near.X, near.Y).DistanceTo(chord) <= tolerance) continue;
                var on = s.PointAt(uv.X, uv.Y);
                var m = points.Count;
                points.Add(on);
                uvs.Add(uv);
                st.Add(new Point2d(uv.X * speed.U, uv.Y * speed.V));
                foreach (var t in tris)
                {
                    touched.Add(t);
                    // The triangle keeps its turning: (a, b, c) becomes (a, m, c) and (m, b, c).
                    var k = 0;
                    while (!(IsEdge(triangles, t, k, a, b))) k++;
                    int p = triangles[3 * t + k], q = triangles[3 * t + (k + 1) % 3], c = triangles[3 * t + (k + 2) % 3];
                    triangles[3 * t] = p; triangles[3 * t + 1] = m; triangles[3 * t + 2] = c;
                    triangles.AddRange([m, q, c]);
                }
                split++;
            }
            if (split == 0) break;
            Flip(st, triangles);
        }
    }

    /// <summary>Each edge of the triangles, by its two vertices (lower first), with the triangles on it.</summary>
    private static Dictionary<(int, int), List<int>> Edges(List<int> triangles)
    {
        var edges = new Dictionary<(int, int), List<int>>();
        for (var t = 0; t < triangles.Count / 3; t++)
            for (var k = 0; k < 3; k++)
            {
                int a = triangles[3 * t + k], b = triangles[3 * t + (k + 1) % 3];
                var key = a < b ? (a, b) : (b, a);
                if (!edges.TryGetValue(key, out var list)) edges[key] = list = new List<int>();
                list.Add(t);
            }
        return edges;
    }

    /// <summary>
    /// Swaps the diagonal of two triangles sharing an inner edge where the fourth corner lies inside the circle
    /// through the other three (in the stretched parameter plane), until none does: a Delaunay cut of the face.
    /// </summary>
    private static void Flip(List<Point2d> st, List<int> triangles)
    {
        for (var pass = 0; pass < 100; pass++)
        {
            var flipped = 0;
            var touched = new HashSet<int>();
            foreach (var ((a, b), tris) in Edges(triangles))
            {
                if (tris.Count != 2 || touched.Contains(tris[0]) || touched.Contains(tris[1])) continue;
                int t1 = tris[0], t2 = tris[1], k = 0;
                while (!IsEdge(triangles, t1, k, a, b)) k++;
                int p = triangles[3 * t1 + k], q = triangles[3 * t1 + (k + 1) % 3], c = triangles[3 * t1 + (k + 2) % 3];
                var d = triangles[3 * t2] + triangles[3 * t2 + 1] + triangles[3 * t2 + 2] - p - q;
                if (Turn(st, p, d, c) <= 0 || Turn(st, d, q, c) <= 0 || !InCircle(st[p], st[q], st[c], st[d])) continue;
                triangles[3 * t1] = p; triangles[3 * t1 + 1] = d; triangles[3 * t1 + 2] = c;
                triangles[3 * t2] = d; triangles[3 * t2 + 1] = q; triangles[3 * t2 + 2] = c;
                touched.Add(t1); touched.Add(t2);
                flipped++;
            }
            if (flipped == 0) return;
        }
    }

    /// <summary>Whether d lies strictly inside the circle through a, b and c (counter-clockwise).</summary>
    private static bool InCircle(Point2d a, Point2d b, Point2d c, Point2d d)
    {
        double ax = a.X - d.X, ay = a.Y - d.Y, bx = b.X - d.X, by = b.Y - d.Y, cx = c.X - d.X, cy = c.Y - d.Y;
        var det = (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay)
                + (cx * cx + cy * cy) * (ax * by - bx * ay);
        var scale = (ax * ax + ay * ay) * (bx * bx + by * by + cx * cx + cy * cy) + 1e-300;
        return det > 1e-12 * scale;
    }

    private static double Turn(List<Point2d> st, int a, int b, int c) =>
        (st[b].X - st[a].X) * (st[c].Y - st[a].Y) - (st[b].Y - st[a].Y) * (st[c].X - st[a].X);

    /// <summary>The surface's mean speed along u and along v, sampled over its domain.</summary>
    private static (double U, double V) Speeds(Surface s)
    {
        double su = 0, sv = 0;
        var n = 0;
        for (var i = 0; i <= 4; i++)
            for (var j = 0; j <= 4; j++)
                if (s.Evaluate(s.Domain(0).ParameterAt(i / 4.0), s.Domain(1).ParameterAt(j / 4.0), 1, out _, out var d)
                    && d.Length >= 2)
                {
                    su += d[0].Length; sv += d[1].Length; n++;
                }
        return n == 0 || su <= 0 || sv <= 0 ? (1, 1) : (su / n, sv / n);
    }

    private static bool IsEdge(List<int> triangles, int t, int k, int a, int b)
    {
        int p = triangles[3 * t + k], q = triangles[3 * t + (k + 1) % 3];
        return (p == a && q == b) || (p == b && q == a);
    }
}
