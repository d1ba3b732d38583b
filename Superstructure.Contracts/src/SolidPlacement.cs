using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

public static class SolidPlacement
{
    /// <summary>
    /// Turns a ring of edges into a point list plus, per point, the index of the arc edge it lies
    /// on or -1. With fillets off, each filleting arc is replaced by its tangent corner.
    /// </summary>
    public static (List<(double Y, double Z)> Points, int[] Arcs) Outline(IReadOnlyList<SectionEdge> ring, bool fillets = true)
    {
        var points = new List<(double, double)>();
        var arcs = new List<int>();
        bool corner = false;
        for (var i = 0; i < ring.Count; i++)
        {
            var e = ring[i];
            var afterCorner = corner;
            corner = false;
            if (!fillets && Corner(e) is { } p)
            {
                points.Add(p);
                arcs.Add(-1);
                // A corner makes the next straight edge's start redundant, since that start is the
                // arc's end; the next edge is then skipped.
                corner = !ring[(i + 1) % ring.Count].Arc;
                // a corner where the ring closes back on itself would sit on top of
                // the one already at the join - keep one of them
                if (i + 1 == ring.Count && corner && points.Count > 1)
                {
                    points.RemoveAt(0);
                    arcs.RemoveAt(0);
                }
                continue;
            }
            // Skips the straight edge whose start coincides with the arc end the corner replaced.
            if (afterCorner && !e.Arc)
                continue;
            points.Add((e.StartX, e.StartY));
            arcs.Add(e.Arc ? i : -1);
            if (!e.Arc)
                continue;
            // The arc's end point is left out: it is the next edge's start.
            var n = Math.Max(2, (int)Math.Ceiling(Math.Abs(e.T1 - e.T0) / (Math.PI / 8)));
            for (var k = 1; k < n; k++)
            {
                var t = e.T0 + (e.T1 - e.T0) * k / n;
                points.Add((e.CentreX + e.Rx * Math.Cos(t), e.CentreY + e.Ry * Math.Sin(t)));
                arcs.Add(i);
            }
        }
        return (points, arcs.ToArray());
    }

    /// <summary>A point is a crease when the surface normals of the segments on
    /// either side of it diverge by more than 20 degrees.</summary>
    public static bool[] Creases(IReadOnlyList<(double Y, double Z)> points, IReadOnlyList<int> arcs, IReadOnlyList<SectionEdge> edges)
    {
        // Each point's crease test uses the segment ending at it and the segment starting at it,
        // with index wrap for a closed ring.
        int n = points.Count;
        var crease = new bool[n];
        for (int k = 0; k < n; k++)
        {
            var start = SegmentNormal(points, arcs, edges, (k + n - 1) % n, points[k]);
            var end = SegmentNormal(points, arcs, edges, k, points[k]);
            // Cos of 20 degrees is about 0.94, so a dot product below that is a crease.
            crease[k] = start.Y * end.Y + start.Z * end.Z < Math.Cos(Math.PI / 9);
        }
        return crease;
    }

    /// <summary>
    /// Unit outward normal of the segment from points[segment] to the next point, evaluated at
    /// `at`. A zero-length segment gives (0, 0), which never passes the crease threshold.
    /// </summary>
    internal static (double Y, double Z) SegmentNormal(IReadOnlyList<(double Y, double Z)> points, IReadOnlyList<int> arcs, IReadOnlyList<SectionEdge> edges, int segment, (double Y, double Z) at)
    {
        var (y1, z1) = points[segment];
        var (y2, z2) = points[(segment + 1) % points.Count];
        var (dy, dz) = (y2 - y1, z2 - z1);
        var len = Math.Sqrt(dy * dy + dz * dz);
        if (len == 0) return (0, 0);
        var flat = (Y: dz / len, Z: -dy / len);
        if (arcs[segment] < 0) return flat;
        // On an arc the surface normal is the ellipse gradient, which the chord's
        // normal above only approximates.
        var e = edges[arcs[segment]];
        var gy = (at.Y - e.CentreX) / Math.Max(e.Rx * e.Rx, 1e-30);
        var gz = (at.Z - e.CentreY) / Math.Max(e.Ry * e.Ry, 1e-30);
        var glen = Math.Sqrt(gy * gy + gz * gz);
        if (glen == 0) return flat;
        // The gradient is flipped to point the same way as the chord normal, so both sides of a
        // crease test agree in orientation.
        var sign = gy * flat.Y + gz * flat.Z < 0 ? -1 / glen : 1 / glen;
        return (gy * sign, gz * sign);
    }

    // The corner a fillet rounds: where the tangents at the arc's two ends meet.
    // None when the arc turns more than a quarter or the tangents are parallel.
    static (double Y, double Z)? Corner(SectionEdge e)
    {
        // Only arcs turning a quarter or less, and not zero, count as fillets.
        if (!e.Arc || Math.Abs(e.T1 - e.T0) > 1.5707963277948966 || e.T1 == e.T0)
            return null;
        var (a, b) = (e.CentreX + e.Rx * Math.Cos(e.T0), e.CentreY + e.Ry * Math.Sin(e.T0));
        var (c, d) = (e.CentreX + e.Rx * Math.Cos(e.T1), e.CentreY + e.Ry * Math.Sin(e.T1));
        var (u1, v1) = (-e.Rx * Math.Sin(e.T0), e.Ry * Math.Cos(e.T0));
        var (u2, v2) = (-e.Rx * Math.Sin(e.T1), e.Ry * Math.Cos(e.T1));
        var det = u1 * v2 - v1 * u2;
        if (Math.Abs(det) < 1e-12 * (Math.Abs(u1 * v2) + Math.Abs(v1 * u2) + 1e-300))
            return null;
        // Solves a + s*u1 = c + r*u2 for s with Cramer's rule; the determinant test above rejects
        // near-parallel tangents relative to their size.
        var s = ((c - a) * v2 - (d - b) * u2) / det;
        return (a + s * u1, b + s * v1);
    }

    /// <summary>
    /// The largest radius among all fillet arcs in the pieces; 0 when none exists.
    /// </summary>
    public static double FilletSize(IEnumerable<SolidPiece> pieces)
    {
        double m = 0;
        foreach (var p in pieces)
            foreach (var ring in new[] { p.Outer }.Concat(p.Holes))
                foreach (var e in ring)
                    if (Corner(e) != null)
                        m = Math.Max(m, Math.Max(e.Rx, e.Ry));
        return m;
    }

    /// <summary>
    /// Per piece, whether it is its member's first and last segment. Surface pieces are always both
    /// ends.
    /// </summary>
    public static (bool, bool)[] Ends(IReadOnlyList<SolidPiece> pieces)
    {
        var first = new Dictionary<string, int>();
        var last = new Dictionary<string, int>();
        foreach (var p in pieces.Where(p => !p.Surface))
        {
            first[p.MemberId] = first.TryGetValue(p.MemberId, out var f) ? Math.Min(f, p.Segment) : p.Segment;
            last[p.MemberId] = last.TryGetValue(p.MemberId, out var l) ? Math.Max(l, p.Segment) : p.Segment;
        }
        return pieces.Select(p => p.Surface ? (true, true) : (p.Segment == first[p.MemberId], p.Segment == last[p.MemberId])).ToArray();
    }

    /// <summary>The cross-section only: path and orientation say where a run is,
    /// not what it is made of.</summary>
    public static int ProfileKey(SolidPiece piece)
    {
        // Holes' count is hashed separately so shapes whose edges differ only in ring grouping
        // hash differently.
        var h = new HashCode();
        Ring(piece.Outer);
        h.Add(piece.Holes.Count);
        foreach (var ring in piece.Holes)
            Ring(ring);
        return h.ToHashCode();

        void Ring(IReadOnlyList<SectionEdge> ring)
        {
            h.Add(ring.Count);
            // Coordinates: runs only continue between segments of the same shape.
            foreach (var e in ring)
                h.Add(e);
        }
    }

    /// <summary>A piece's local frame: y and z from the up vector made square to
    /// the path, and the path's chord. Undefined when the path has no length or
    /// runs along the up vector.</summary>
    public static (Vec3d Y, Vec3d Z, Vec3d X)? Frame(SolidPiece piece)
    {
        var d = piece.PathEnd - piece.PathStart;
        double len = d.Length;
        if (len <= 1e-12) return null;
        var x = d * (1 / len);
        // Up minus its component along the path, normalised; it is zero when up is parallel to the
        // path.
        var z = (piece.Up - x * piece.Up.Dot(x)).Unit;
        if (z.Length == 0) return null;
        // X is the unnormalised chord, so its length is the piece's length.
        return (z.Cross(x), z, d);
    }

    /// <summary>A member's pieces for line placement: the outline shifted by the
    /// member's offsets, and the sketch's voids split between the shell and
    /// counters by whether each void's first point lies inside it.</summary>
    public static List<SolidPiece> LinePieces(string memberId, string sectionId, string designation, SectionOutlineSpec outline, double offsetY, double offsetZ, IEnumerable<(Vec3d A, Vec3d B, Vec3d Up)> segments)
    {
        IReadOnlyList<SectionEdge> Ring(IReadOnlyList<SectionEdge> ring) => ring
            .Select(e => e with { StartX = e.StartX + offsetY, StartY = e.StartY + offsetZ, CentreX = e.CentreX + offsetY, CentreY = e.CentreY + offsetZ })
            .ToList();
        var shell = Ring(outline.Outer);
        var inner = new List<IReadOnlyList<SectionEdge>>();
        var outer = new List<IReadOnlyList<SectionEdge>>();
        // The shell polygon uses the coarser 45-degree arc split; it is only used for inside
        // tests.
        var pocket = Polygon(shell);
        foreach (var v in outline.Voids)
        {
            if (v.Count == 0) continue;
            var r = Ring(v);
            (Inside(pocket, r[0].StartX, r[0].StartY) ? inner : outer).Add(r);
        }
        var pieces = new List<SolidPiece>();
        int segment = 0;
        foreach (var (A, B, Up) in segments)
        {
            // Every segment gets one shell piece carrying the inner voids and one piece per
            // outside void, all with the same segment number.
            pieces.Add(new SolidPiece(memberId, sectionId, designation, false, A, B, Up, shell, inner) { Segment = segment, OffsetY = offsetY, OffsetZ = offsetZ });
            foreach (var c in outer)
                pieces.Add(new SolidPiece(memberId, sectionId, designation, false, A, B, Up, c, Array.Empty<IReadOnlyList<SectionEdge>>()) { Segment = segment, OffsetY = offsetY, OffsetZ = offsetZ });
            segment++;
        }
        return pieces;
    }

    /// <summary>A member's line pieces from its rows, its section and its
    /// offsets.</summary>
    public static List<SolidPiece> MemberPieces(MemberSpec m, SectionOutlineSpec outline, string? memberId = null)
    {
        // A member's own offsets are its placement; otherwise the section's apply.
        var offsets = Math.Abs(m.OffsetM.Y) > 1e-9 || Math.Abs(m.OffsetM.Z) > 1e-9
            ? m.OffsetM : m.Section?.Details?.OffsetM ?? Vec3d.Zero;
        return LinePieces(memberId ?? m.Key, m.Section?.Key ?? "", m.Section?.DisplayName ?? "", outline, offsets.Y, offsets.Z,
            LineGeometry.Rows(m).Select(r => (r.A, r.B, r.LocalZ)));
    }

    public static List<(double Y, double Z)> Polygon(IReadOnlyList<SectionEdge> ring)
    {
        var points = new List<(double, double)>();
        foreach (var e in ring)
        {
            points.Add((e.StartX, e.StartY));
            if (!e.Arc) continue;
            var n = Math.Max(2, (int)Math.Ceiling(Math.Abs(e.T1 - e.T0) / (Math.PI / 4)));
            for (var k = 1; k < n; k++)
            {
                var t = e.T0 + (e.T1 - e.T0) * k / n;
                points.Add((e.CentreX + e.Rx * Math.Cos(t), e.CentreY + e.Ry * Math.Sin(t)));
            }
        }
        return points;
    }

    public static bool Inside(List<(double Y, double Z)> polygon, double x, double y)
    {
        bool inside = false;
        // Even-odd ray cast toward +x; a point exactly on an edge may fall either way.
        for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
        {
            var (xi, yi) = polygon[i];
            var (xj, yj) = polygon[j];
            if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi)
                inside = !inside;
        }
        return inside;
    }

    /// Consecutive spans that share a profile and visibly share an axis, folded into
    /// one line piece - so a member's end is an end once, not once per segment.
    /// Line pieces only: surfaces are one span each.
    public static List<(SolidPiece Piece, bool Open0, bool Open1)> Runs(IReadOnlyList<SolidPiece> lines)
    {
        var ends = Ends(lines);
        var runs = new List<(SolidPiece Piece, bool Open0, bool Open1)>();
        var last = new Dictionary<(string MemberId, int Profile), (int Index, int Segment)>();
        for (int k = 0; k < lines.Count; k++)
        {
            var p = lines[k];
            var key = (p.MemberId, ProfileKey(p));
            // A piece joins a run only when it is the very next segment of the same member and
            // profile and lies on the run's line.
            if (last.TryGetValue(key, out var prev) && prev.Segment == p.Segment - 1 && Continues(runs[prev.Index].Piece, p))
            {
                // The merged run keeps its first piece's start and open flag and takes the new
                // piece's end flag.
                runs[prev.Index] = (runs[prev.Index].Piece with { PathEnd = p.PathEnd }, runs[prev.Index].Open0, ends[k].Item2);
                last[key] = (prev.Index, p.Segment);
            }
            else
            {
                runs.Add((p, ends[k].Item1, ends[k].Item2));
                last[key] = (runs.Count - 1, p.Segment);
            }
        }
        return runs;
    }

    static bool Continues(SolidPiece run, SolidPiece next)
    {
        var a = run.PathEnd - run.PathStart;
        var b = next.PathEnd - next.PathStart;
        double la = a.Length, lb = b.Length;
        if (la <= 1e-12 || lb <= 1e-12) return false;
        double tol = 1e-9 * Math.Max(1, la + lb);
        // Folding extends `run` and discards `next`, so the pieces must be the same
        // line, not merely similar: parallel is not enough (a↑ then a↓ is parallel)
        // and the member's orientation against the axis must agree too.
        if ((next.PathStart - run.PathEnd).Length > tol) return false;
        // Direction check is scale-free: the cross product is compared against the lengths'
        // product.
        if (a.Cross(b).Length > 1e-9 * la * lb || a.Dot(b) <= 0) return false;
        if ((run.Up.Unit - next.Up.Unit).Length > 1e-9) return false;
        return run.OffsetY == next.OffsetY && run.OffsetZ == next.OffsetZ;
    }
}
