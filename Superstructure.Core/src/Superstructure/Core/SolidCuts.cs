using System.Globalization;
using Superstructure.Contracts;

namespace Superstructure.Core;

/// The cutting itself, kept apart from the mesh classes that feed it so it can be
/// tested with plain arrays. Nothing in here touches a document or a session.
/// A closed solid is cut at each level into rings, and each ring becomes a prism
/// swept up to the next level.
internal static class SolidCuts
{
    public static List<Prism> Prisms(
        SolidMesh solid, IReadOnlyList<double> levelsM, double tol, List<string> notes)
    {
        var prisms = new List<Prism>();
        var mesh = Closed(solid, tol, notes);
        if (mesh is not { } m) return prisms;
        var (v, tri) = m;

        var z0 = v.Min(a => a.Z);
        var z1 = v.Max(a => a.Z);
        if (z1 - z0 <= tol)
        {
            notes.Add("the solid has no height");
            return prisms;
        }

        // Levels count only if strictly more than tol inside the solid's height, in ascending
        // order, and each at least tol above the last kept one. For example, z 0..9 with levels 3,
        // 6, 9, 9.0001 at tol 0.01 gives cuts 0, 3, 6, 9.
        var at = new List<double> { z0 };
        foreach (var l in levelsM.Where(l => l > z0 + tol && l < z1 - tol).OrderBy(l => l))
            if (l - at[^1] > tol) at.Add(l);
        at.Add(z1);
        // A level at the very top means the roof is a floor, so the last storey is cut at its top
        // like every other.
        var roofed = levelsM.Any(l => Math.Abs(l - z1) <= tol);

        var holed = new List<double>();
        for (var k = 0; k + 1 < at.Count; k++)
        {
            var a = at[k];
            var c = at[k + 1];
            // Only an unroofed top storey is cut at its own bottom, with a vertex on the plane
            // counted as below. Cutting at its top would meet only the roof.
            var top = k + 2 == at.Count && !roofed;
            var (rings, holes) = Section(v, tri, top ? a : c, !top, tol);
            var height = c - a;
            // Hole levels are deduplicated within tol so the note names each plane once.
            var plane = top ? a : c; // the cut's own level
            if (holes > 0 && !holed.Any(h => Math.Abs(h - plane) <= tol)) holed.Add(plane);
            foreach (var ring in rings)
                prisms.Add(new Prism(
                    ring.Select(p => p with { Z = a }).ToList(),
                    new Vec3d(0, 0, height)));
        }

        // A mass cannot hold a hole, so the holes are left out and noted.
        if (holed.Count > 0)
            notes.Add($"the solid's section{(holed.Count == 1 ? "" : "s")} at "
                + $"{string.Join(", ", holed.Select(z => z.ToString("0.###", CultureInfo.InvariantCulture)))} m "
                + $"{(holed.Count == 1 ? "has a hole" : "have holes")}, which a mass cannot hold; the hole{(holed.Count == 1 ? " is" : "s are")} left out");
        return prisms;
    }

    // ---- planar sections ----

    /// <summary>
    /// Where the mesh's surface crosses the plane, as closed loops of material, plus how
    /// many loops are holes. <c>fromBelow</c> counts a vertex exactly on the plane as
    /// above it.
    /// </summary>
    public static (List<List<Vec3d>> Rings, int Holes) Section(
        IReadOnlyList<Vec3d> vertices, IReadOnlyList<int> triangles, double z, bool fromBelow, double tol)
    {
        bool Above(Vec3d v) => fromBelow ? v.Z >= z : v.Z > z;

        // One crossing per edge, shared by its two triangles, keyed by vertex pair.
        var points = new Dictionary<(int, int), Vec3d>();
        (int, int) Cross(int i, int j)
        {
            // Ordering the pair gives both triangles of an edge the same key, so they share one
            // point and the segments join.
            var key = i < j ? (i, j) : (j, i);
            if (!points.ContainsKey(key))
            {
                var a = vertices[i];
                var b = vertices[j];
                // The two ends lie on opposite sides of the plane, so b.Z differs from a.Z and t
                // falls within 0..1.
                var t = (z - a.Z) / (b.Z - a.Z);
                points[key] = new Vec3d(
                    a.X + (b.X - a.X) * t,
                    a.Y + (b.Y - a.Y) * t,
                    z);
            }
            return key;
        }

        var segments = new List<((int, int) A, (int, int) B)>();
        for (var k = 0; k + 2 < triangles.Count; k += 3)
        {
            var i = triangles[k];
            var j = triangles[k + 1];
            var l = triangles[k + 2];
            var ai = Above(vertices[i]);
            var aj = Above(vertices[j]);
            var al = Above(vertices[l]);
            var cut = new List<(int, int)>(2);
            if (ai != aj) cut.Add(Cross(i, j));
            if (aj != al) cut.Add(Cross(j, l));
            if (al != ai) cut.Add(Cross(l, i));
            // A triangle changes side an even number of times, so it adds a segment only when the
            // plane splits it.
            if (cut.Count == 2) segments.Add((cut[0], cut[1]));
        }

        // Joined end to end. Several loops may come out, and each closes on itself.
        var at = new Dictionary<(int, int), List<int>>();
        for (var k = 0; k < segments.Count; k++)
        {
            at.TryAdd(segments[k].A, new List<int>(2));
            at.TryAdd(segments[k].B, new List<int>(2));
            at[segments[k].A].Add(k);
            at[segments[k].B].Add(k);
        }

        var loops = new List<List<Vec3d>>();
        var walked = new bool[segments.Count];
        for (var start = 0; start < segments.Count; start++)
        {
            if (walked[start]) continue;
            var loop = new List<(int, int)> { segments[start].A };
            var seg = start;
            var next = segments[start].B;
            var closed = false;
            while (true)
            {
                walked[seg] = true;
                if (next == loop[0])
                {
                    closed = true;
                    break;
                }
                loop.Add(next);
                // Each crossing is shared by two segments on a closed mesh. -1 marks a crossing
                // with no other segment.
                var other = at[next].FirstOrDefault(s => s != seg, -1);
                // An open end, or a segment already walked: the loop is dropped.
                if (other < 0 || walked[other]) break;
                seg = other;
                next = segments[seg].A == next ? segments[seg].B : segments[seg].A;
            }
            if (!closed) continue;

            var ring = Clean(loop.Select(k => points[k]).ToList(), tol);
            if (ring != null) loops.Add(ring);
        }

        // A ring inside an odd number of others is an opening; every other is material,
        // turned counter-clockwise.
        var material = new List<List<Vec3d>>();
        var holes = 0;
        for (var i = 0; i < loops.Count; i++)
        {
            var nest = 0;
            for (var j = 0; j < loops.Count; j++)
                if (j != i && Inside(loops[i][0], loops[j])) nest++;
            // Holes are only counted; their rings are thrown away.
            if (nest % 2 == 1)
            {
                holes++;
                continue;
            }
            var ring = loops[i];
            // A negative signed area means clockwise, so reversing makes every material ring
            // counter-clockwise.
            if (Area2(ring) < 0) ring.Reverse();
            material.Add(ring);
        }
        return (material, holes);
    }

    /// <summary>Drops repeated corners, straightens the ring, and refuses one left with
    /// fewer than three corners or no area.</summary>
    static List<Vec3d>? Clean(List<Vec3d> loop, double tol)
    {
        var ring = new List<Vec3d>(loop.Count);
        foreach (var p in loop)
            if (ring.Count == 0 || ring[^1].DistanceTo(p) > tol) ring.Add(p);
        while (ring.Count > 1 && ring[^1].DistanceTo(ring[0]) <= tol) ring.RemoveAt(ring.Count - 1);
        if (ring.Count < 3) return null;

        var held = Prism.Straight(ring, tol);
        // Area2 is twice the signed area, tested against tol squared so that slivers are refused.
        if (held.Count < 3 || Math.Abs(Area2(held)) <= tol * tol) return null;
        return held;
    }

    static double Area2(IReadOnlyList<Vec3d> ring)
    {
        double a = 0;
        for (var k = 0; k < ring.Count; k++)
        {
            var p = ring[k];
            var q = ring[(k + 1) % ring.Count];
            a += p.X * q.Y - q.X * p.Y;
        }
        return a;
    }

    static bool Inside(Vec3d p, IReadOnlyList<Vec3d> loop)
    {
        bool inside = false;
        for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
        {
            var pi = loop[i];
            var pj = loop[j];
            // This is the even-odd crossing test. A point exactly on an edge may fall either way.
            if ((pi.Y > p.Y) != (pj.Y > p.Y)
                && p.X < (pj.X - pi.X) * (p.Y - pi.Y) / (pj.Y - pi.Y) + pi.X) inside = !inside;
        }
        return inside;
    }

    /// Welds vertices that fall in one tolerance cell, drops degenerate triangles, and
    /// accepts the mesh only if every edge is shared by exactly two triangles.
    static (List<Vec3d> Vertices, List<int> Triangles)? Closed(
        SolidMesh solid, double tol, List<string> notes)
    {
        // At least four vertices and twelve indices, which is four triangles as in a tetrahedron.
        // Any index out of range refuses the mesh outright.
        if (solid.Vertices.Count < 4 || solid.Triangles.Count < 12 || solid.Triangles.Count % 3 != 0
            || solid.Triangles.Any(i => i < 0 || i >= solid.Vertices.Count))
        {
            notes.Add("the solid is not a closed mesh");
            return null;
        }

        // The floor of 1e-9 keeps the division finite when tol is zero.
        var grid = Math.Max(tol, 1e-9);
        var map = new Dictionary<(long, long, long), int>();
        var remap = new int[solid.Vertices.Count];
        var welded = new List<Vec3d>();
        for (var k = 0; k < solid.Vertices.Count; k++)
        {
            var v = solid.Vertices[k];
            // Welding rounds to grid cells, so two points closer than tol can still land in
            // neighbouring cells and stay apart.
            var key = ((long)Math.Round(v.X / grid), (long)Math.Round(v.Y / grid), (long)Math.Round(v.Z / grid));
            if (!map.TryGetValue(key, out var i)) map[key] = i = welded.Count;
            // The index equals welded.Count only for a key just added, so each cell keeps its
            // first vertex.
            if (i == welded.Count) welded.Add(v);
            remap[k] = i;
        }

        var tris = new List<int>(solid.Triangles.Count);
        var edges = new Dictionary<(int, int), int>();
        for (var k = 0; k + 2 < solid.Triangles.Count; k += 3)
        {
            var i = remap[solid.Triangles[k]];
            var j = remap[solid.Triangles[k + 1]];
            var l = remap[solid.Triangles[k + 2]];
            // Triangles collapsed by welding are dropped before edges are counted, so they add no
            // open edges.
            if (i == j || j == l || l == i) continue;
            tris.Add(i); tris.Add(j); tris.Add(l);
            foreach (var (p, q) in new[] { (i, j), (j, l), (l, i) })
            {
                var key = p < q ? (p, q) : (q, p);
                edges[key] = edges.GetValueOrDefault(key) + 1;
            }
        }

        // An edge used once is an opening, and one used three or more times is non-manifold.
        // Either refuses the mesh.
        if (edges.Count == 0 || edges.Values.Any(n => n != 2))
        {
            notes.Add("the solid is not closed");
            return null;
        }
        return (welded, tris);
    }
}
