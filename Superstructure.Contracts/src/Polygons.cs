namespace Superstructure.Contracts;

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Simple-polygon triangulation (ear clipping with holes) plus a Lawson edge-flip
/// pass, with a planar projection for rings in 3D.
/// </summary>
public static class Polygons
{
    /// <summary>Twice the signed area of a ring (positive = counter-clockwise).</summary>
    public static double Area2(IReadOnlyList<(double X, double Y)> ring)
    {
        double a = 0; int j = ring.Count - 1;
        // Shoelace sum over each edge (j, i), where j trails i; for the unit square
        // (0,0),(1,0),(1,1),(0,1) this yields 2, which is twice the area and positive because the
        // ring runs counter-clockwise.
        for (int i = 0; i < ring.Count; j = i++) a += (ring[j].X - ring[i].X) * (ring[j].Y + ring[i].Y);
        return a;
    }

    /// <summary>Triangulates an outline with its holes; returns the points and the triangle indices into them.</summary>
    public static (List<(double X, double Y)> Points, int[] Triangles) Triangulate(
        IReadOnlyList<(double X, double Y)> outline, IReadOnlyList<IReadOnlyList<(double X, double Y)>>? holes = null)
    {
        List<(double X, double Y)> points = new();

        List<int> Ring(IReadOnlyList<(double X, double Y)> ring, bool anticlockwise)
        {
            List<(double X, double Y)> r = new();
            // Consecutive duplicate vertices are dropped here, and a closing point that repeats
            // the first is trimmed on the next line, so a zero-length edge cannot reach the
            // clipper.
            foreach (var p in ring) { if (r.Count == 0 || r[^1] != p) r.Add(p); }
            while (r.Count > 1 && r[0] == r[^1]) r.RemoveAt(r.Count - 1);
            // The outline is forced counter-clockwise and holes clockwise, so that each bridged
            // hole runs against the outer ring and the merged ring stays one consistent simple
            // boundary.
            if (r.Count >= 3 && (Area2(r) > 0) != anticlockwise) r.Reverse();
            int start = points.Count;
            points.AddRange(r);
            return Enumerable.Range(start, r.Count).ToList();
        }

        List<int> outer = Ring(outline, anticlockwise: true);
        // An outline with fewer than three distinct vertices has no area; the cleaned points come
        // back with no triangles.
        if (outer.Count < 3) return (points, System.Array.Empty<int>());
        List<List<int>> rings = new() { outer };
        foreach (var h in holes ?? System.Array.Empty<IReadOnlyList<(double X, double Y)>>())
        {
            List<int> ring = Ring(h, anticlockwise: false);
            // A hole that collapses to fewer than three vertices is skipped, although its points
            // stay in the returned list.
            if (ring.Count >= 3) rings.Add(ring);
        }

        // Bridge each hole into the outer ring, rightmost hole first.
        List<int> main = new(outer);
        // Holes are merged in descending order of their rightmost X, so each bridge ray is cast
        // while every hole further right is already part of the main ring.
        foreach (var hole in rings.Skip(1).OrderByDescending(r => r.Max(i => points[i].X)))
            Bridge(points, main, hole);

        List<(int A, int B, int C)> tris = Clip(points, main);

        // Lawson flips, but never across a ring boundary.
        HashSet<(int A, int B)> fixedEdges = new();
        // Every outline and hole edge is pinned, so flips can only reshape the interior and never
        // cut across the boundary.
        foreach (var ring in rings)
            for (int i = 0; i < ring.Count; i++)
            {
                int a = ring[i], b = ring[(i + 1) % ring.Count];
                fixedEdges.Add((System.Math.Min(a, b), System.Math.Max(a, b)));
            }
        Flip(points, tris, fixedEdges);

        return (points, tris.SelectMany(t => new[] { t.A, t.B, t.C }).ToArray());
    }

    /// <summary>Triangulates a planar 3D ring set: projects onto the plane, triangulates, lifts back.</summary>
    public static (Vec3d[] Points, int[] Triangles, Vec3d Normal) Planar(
        IReadOnlyList<Vec3d> outline, IReadOnlyList<IReadOnlyList<Vec3d>> holes)
    {
        Vec3d n = Vec3d.Zero;
        for (int i = 0; i < outline.Count; i++)
        {
            Vec3d a = outline[i], b = outline[(i + 1) % outline.Count];
            // Newell's method: summing these per-edge terms gives a normal that still holds for a
            // non-convex ring, with its length proportional to the enclosed area.
            n += new Vec3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
        }
        n = n.Unit;
        // Collinear or too-short outlines have no plane, so empty arrays and a zero normal come
        // back.
        if (n.Length == 0 || outline.Count < 3) return (System.Array.Empty<Vec3d>(), System.Array.Empty<int>(), Vec3d.Zero);

        Vec3d o = outline[0];
        Vec3d u = Vec3d.Zero;
        // The first edge that is not parallel to the normal sets the in-plane U axis; V = n x U
        // completes a right-handed frame, so the projected winding matches the normal.
        for (int i = 1; i < outline.Count && u.Length == 0; i++)
        {
            Vec3d e = outline[i] - o;
            u = (e - n * e.Dot(n)).Unit;
        }
        Vec3d v = n.Cross(u);

        (double X, double Y) Project(Vec3d p) => ((p - o).Dot(u), (p - o).Dot(v));
        // Holes go through the same projection, so every ring must share the outline's plane; any
        // distance off that plane is dropped.
        var (pts, tris) = Triangulate(outline.Select(Project).ToList(), holes.Select(h => (IReadOnlyList<(double X, double Y)>)h.Select(Project).ToList()).ToList());
        return (pts.Select(p => o + u * p.X + v * p.Y).ToArray(), tris, n);
    }

    // --- internals ------------------------------------------------------

    private static double Cross((double X, double Y) o, (double X, double Y) a, (double X, double Y) b)
        => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);

    /// <summary>Merges a hole into the ring along a bridge between mutually visible vertices.</summary>
    private static void Bridge(List<(double X, double Y)> points, List<int> ring, List<int> hole)
    {
        // Hole vertex with the greatest X; cast a ray to the right to the first
        // ring edge it crosses; bridge to the visible end of the hit edge.
        int hi = 0;
        for (int i = 1; i < hole.Count; i++) if (points[hole[i]].X > points[hole[hi]].X) hi = i;
        var m = points[hole[hi]];

        double best = double.PositiveInfinity;
        int hit = -1;
        var hitPoint = default((double X, double Y));
        for (int i = 0; i < ring.Count; i++)
        {
            var a = points[ring[i]];
            var b = points[ring[(i + 1) % ring.Count]];
            // Edges entirely above or below the ray are skipped, and so are horizontal edges,
            // which would divide by zero on the next line.
            if ((a.Y - m.Y) * (b.Y - m.Y) > 0 || a.Y == b.Y) continue;
            double t = (m.Y - a.Y) / (b.Y - a.Y);
            if (t < 0 || t > 1) continue;
            double x = a.X + t * (b.X - a.X);
            // Only crossings at or to the right of m count, and among those the nearest one wins.
            if (x < m.X || x - m.X >= best) continue;
            best = x - m.X;
            hit = i;
            hitPoint = (x, m.Y);
        }

        int bridge;
        // When the ray hits nothing, the bridge falls back to ring vertex 0, with no visibility
        // check.
        if (hit < 0) bridge = 0; // no edge hit: bridge to the first ring vertex
        else
        {
            int p = hit, q = (hit + 1) % ring.Count;
            // Of the hit edge's two ends, the one further right is preferred, since it lies on the
            // far side of the ray hit.
            bridge = points[ring[p]].X >= points[ring[q]].X ? p : q;
            // If the hit point is not the endpoint itself, a ring vertex inside the
            // triangle (m, hit point, endpoint) may block it; take the one with the
            // smallest angle to the ray, nearest first.
            var v = points[ring[bridge]];
            if (v != hitPoint)
            {
                double bestAng = double.PositiveInfinity, bestDist = double.PositiveInfinity;
                for (int i = 0; i < ring.Count; i++)
                {
                    var c = points[ring[i]];
                    if (i == bridge || c.X < m.X) continue;
                    if (!InTriangle(c, m, hitPoint, v)) continue;
                    // The absolute angle from the ray, together with the squared distance used as
                    // a tie-break, picks the blocking vertex that m can reach without crossing
                    // another.
                    double ang = System.Math.Abs(System.Math.Atan2(c.Y - m.Y, c.X - m.X));
                    double dist = (c.X - m.X) * (c.X - m.X) + (c.Y - m.Y) * (c.Y - m.Y);
                    if (ang < bestAng || (ang == bestAng && dist < bestDist)) { bestAng = ang; bestDist = dist; bridge = i; }
                }
            }
        }

        // Splice: ring[..bridge], hole (from its m, wrapping, back round to m), ring[bridge].
        List<int> spliced = new();
        // The loop runs hole.Count + 1 times, so m appears twice and the hole closes back on
        // itself before returning to the ring.
        for (int i = 0; i <= hole.Count; i++) spliced.Add(hole[(hi + i) % hole.Count]);
        spliced.Add(ring[bridge]);
        // The bridge vertex is repeated after the hole, which gives two coincident bridge edges
        // running in opposite directions.
        ring.InsertRange(bridge + 1, spliced);
    }

    private static bool InTriangle((double X, double Y) q, (double X, double Y) a, (double X, double Y) b, (double X, double Y) c)
    {
        double d1 = Cross(a, b, q), d2 = Cross(b, c, q), d3 = Cross(c, a, q);
        bool neg = d1 < 0 || d2 < 0 || d3 < 0, pos = d1 > 0 || d2 > 0 || d3 > 0;
        // A point on an edge or a corner counts as inside, so a touching vertex also blocks an
        // ear.
        return !(neg && pos);
    }

    private static List<(int A, int B, int C)> Clip(List<(double X, double Y)> points, List<int> ring)
    {
        List<(int A, int B, int C)> tris = new(ring.Count);
        List<int> idx = new(ring); // kept CCW; holes were merged with opposing winding

        // Collinearity threshold scaled to the geometry.
        double extent = 0;
        foreach (var p in points) extent = System.Math.Max(extent, System.Math.Max(System.Math.Abs(p.X), System.Math.Abs(p.Y)));
        // The tolerance scales with the square of the coordinate extent, since Cross is a product
        // of two lengths; at an extent of 1000 mm, eps is 1e-8.
        double eps = 1e-14 * System.Math.Max(1, extent * extent);

        while (idx.Count > 3)
        {
            int ear = -1;
            for (int i = 0, n = idx.Count; i < n && ear < 0; i++)
            {
                int pi = idx[(i + n - 1) % n], ci = idx[i], ni = idx[(i + 1) % n];
                var p = points[pi]; var c = points[ci]; var m = points[ni];
                if (Cross(p, c, m) <= eps) continue; // reflex or collinear
                bool isEar = true;
                for (int j = 0; j < n && isEar; j++)
                {
                    int k = idx[j];
                    if (k == pi || k == ci || k == ni) continue;
                    var q = points[k];
                    // Copies of the ear's corners, which bridging creates, must not block that
                    // same ear.
                    if (q == p || q == c || q == m) continue;
                    if (InTriangle(q, p, c, m)) isEar = false;
                }
                if (isEar) ear = i;
            }
            if (ear < 0)
            {
                // Degenerate residue (duplicates / collinear run): clip the least-reflex vertex.
                double best = double.NegativeInfinity;
                for (int i = 0; i < idx.Count; i++)
                {
                    int n = idx.Count;
                    double a = Cross(points[idx[(i + n - 1) % n]], points[idx[i]], points[idx[(i + 1) % n]]);
                    if (a > best) { best = a; ear = i; }
                }
            }
            int count = idx.Count;
            var t = (idx[(ear + count - 1) % count], idx[ear], idx[(ear + 1) % count]);
            // Near-flat triangles are dropped rather than emitted, but the vertex is removed
            // regardless, so the loop always shrinks the ring.
            if (Cross(points[t.Item1], points[t.Item2], points[t.Item3]) > eps) tris.Add(t);
            idx.RemoveAt(ear);
        }
        if (idx.Count == 3 && Cross(points[idx[0]], points[idx[1]], points[idx[2]]) > eps) tris.Add((idx[0], idx[1], idx[2]));
        return tris;
    }

    private static void Flip(List<(double X, double Y)> points, List<(int A, int B, int C)> triangles, HashSet<(int A, int B)> fixedEdges)
    {
        (int, int) Key(int a, int b) => (System.Math.Min(a, b), System.Math.Max(a, b));

        // Radian angle at a in triangle a-b-c (robust near ±180° degeneracies).
        double Angle(int a, int b, int c)
        {
            var ba = points[a]; var bb = points[b]; var bc = points[c];
            double ax = bb.X - ba.X, ay = bb.Y - ba.Y, cx = bc.X - ba.X, cy = bc.Y - ba.Y;
            return System.Math.Atan2(System.Math.Abs(ax * cy - ay * cx), ax * cx + ay * cy);
        }

        // Bounded: the pass cap guards against flips ping-ponging.
        for (int pass = 0; pass < triangles.Count * triangles.Count + 8; pass++)
        {
            Dictionary<(int, int), List<int>> edgeTris = new();
            for (int i = 0; i < triangles.Count; i++)
            {
                var (a, b, c) = triangles[i];
                foreach (var e in new[] { Key(a, b), Key(b, c), Key(c, a) })
                {
                    if (!edgeTris.TryGetValue(e, out var list)) edgeTris[e] = list = new List<int>(2);
                    list.Add(i);
                }
            }
            bool flipped = false;
            HashSet<int> touched = new();
            foreach (var (e, tri) in edgeTris)
            {
                // Only interior edges with exactly two triangles are flipped, and each triangle is
                // flipped at most once per pass, because the edge map goes stale after a flip.
                if (tri.Count != 2 || fixedEdges.Contains(e) || touched.Contains(tri[0]) || touched.Contains(tri[1])) continue;
                var t1 = triangles[tri[0]]; var t2 = triangles[tri[1]];
                var v1 = new[] { t1.A, t1.B, t1.C };
                var v2 = new[] { t2.A, t2.B, t2.C };
                int i1 = System.Array.FindIndex(v1, x => x != e.Item1 && x != e.Item2);
                int apex1 = v1[i1];
                int ea = v1[(i1 + 1) % 3], eb = v1[(i1 + 2) % 3];
                int apex2 = v2.First(x => x != ea && x != eb);
                // This is the Delaunay test: the edge is flipped only when the two opposite angles
                // add up to more than pi.
                if (Angle(apex1, ea, eb) + Angle(apex2, ea, eb) <= System.Math.PI + 1e-12) continue;
                // The flip is skipped when the quad is not strictly convex, because the new
                // diagonal would then leave the quad or flip a triangle's winding.
                if (Cross(points[ea], points[apex2], points[apex1]) <= 0 || Cross(points[apex2], points[eb], points[apex1]) <= 0) continue;
                triangles[tri[0]] = (ea, apex2, apex1);
                triangles[tri[1]] = (apex2, eb, apex1);
                touched.Add(tri[0]); touched.Add(tri[1]);
                flipped = true;
            }
            if (!flipped) return;
        }
    }
}
