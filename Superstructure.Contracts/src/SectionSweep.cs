namespace Superstructure.Contracts;

/// <summary>A section swept along each solid piece's path: rings of section vertices at stations
/// along the path, walls between consecutive rings, end caps and edge lines. `Ranges` names each
/// piece's run of vertices and the member that owns it, and `Displace` moves them with the deformed
/// model while the triangulation stays the same.</summary>
public sealed class SectionSweep
{
    public const int CurvedSteps = 4;

    /// <summary>One piece's run of vertices and the member it belongs to.</summary>
    public sealed record Range(string MemberId, int Start, int Count);

    private readonly Ring[] _rings;

    // Each range's rings and the axis of its piece, found once when the sweep is built.
    private readonly (int First, int End, Vec3d Axis)[] _rangeRings;

    /// <summary>A hash of the member ids and of which of their elements are straight, for telling
    /// one model's shape against another's.</summary>
    public static ulong Straightness(DeformedModel model)
    {
        // FNV-1a, 64-bit: this offset basis and the prime below are the standard constants.
        ulong h = 14695981039346656037UL;
        foreach (var (id, runs) in model.Members)
        {
            // Each character of the id is folded in, so two models with the same members in the
            // same order and the same straightness hash equal.
            foreach (var ch in id) h = (h ^ ch) * 1099511628211UL;
            foreach (var run in runs)
            foreach (var e in run.Elements) h = (h ^ (e.IsStraight ? 1UL : 2UL)) * 1099511628211UL;
        }
        return h;
    }

    private SectionSweep(
        float[] rest, float[] normals, int[] faces, Range[] ranges, Ring[] rings,
        (int First, int End, Vec3d Axis)[] rangeRings, int[] edges)
    {
        Edges = edges;
        Rest = rest;
        Normals = normals;
        Faces = faces;
        Ranges = ranges;
        _rings = rings;
        _rangeRings = rangeRings;
    }

    /// <summary>Line index pairs: the section's creases along the walls and the cap outlines.</summary>
    public int[] Edges { get; }

    /// <summary>Rest positions: three floats per vertex, in source units.</summary>
    public float[] Rest { get; }

    /// <summary>The rest surface's normals: three floats per vertex.</summary>
    public float[] Normals { get; }

    /// <summary>Face indices, four per face; a cap triangle repeats its last index.</summary>
    public int[] Faces { get; }

    public IReadOnlyList<Range> Ranges { get; }

    public int VertexCount => Rest.Length / 3;

    /// <summary>Writes each range's vertices placed on the deformed model, and their normals too when
    /// `normals` has the length of `Normals`. A ring is turned about its element curve at its centre;
    /// where the element is degenerate or does not run along the piece's axis, each vertex is placed
    /// through the curve instead. A range whose member the model lacks keeps its rest positions.
    /// `firstRange`/`endRange` limit the pass to those ranges.</summary>
    public void Displace(DeformedModel model, double scale, double metresPerUnit, Span<float> displaced, Span<float> normals = default, int firstRange = 0, int endRange = int.MaxValue)
    {
        var rest = Rest.AsSpan();
        var restNormals = Normals.AsSpan();
        // Normals are written only when the caller's span matches `Normals` in length; an empty or
        // shorter span leaves normals untouched.
        var rotated = normals.Length == restNormals.Length && normals.Length > 0;
        // The pass is clamped to the valid range indices, so `endRange` may be left at its default
        // or run past the end.
        for (var range = Math.Max(0, firstRange); range < Math.Min(endRange, Ranges.Count); range++)
        {
            var part = Ranges[range];
            var (first, end, axis) = _rangeRings[range];

            if (!model.Members.TryGetValue(part.MemberId, out var runs))
            {
                // Positions and normals are copied unchanged, so a member missing from the model
                // is drawn at rest rather than left as stale data.
                rest.Slice(3 * part.Start, 3 * part.Count).CopyTo(displaced[(3 * part.Start)..]);
                if (rotated) restNormals.Slice(3 * part.Start, 3 * part.Count).CopyTo(normals[(3 * part.Start)..]);
                continue;
            }

            for (var r = first; r < end; r++)
            {
                var ring = _rings[r];
                // With a single run the nearest-run search is skipped.
                var e0 = DeformedModel.ElementAt(runs.Count == 1 ? runs[0] : DeformedModel.Nearest(runs, ring.Centre), ring.Centre);

                var span = e0.RestB - e0.RestA;
                var length2 = span.Dot(span);
                var across = span.Cross(axis);
                // Checks the element against the piece's axis: the cross product's squared length
                // against 1e-18 of the span's squared length is a sine squared, so only spans
                // within about 1e-9 radians of the axis take the rigid ring path. A zero or NaN
                // length also fails `length2 > 0` and falls to the per-vertex path.
                if (!(length2 > 0) || across.Dot(across) > 1e-18 * length2)
                {
                    // A degenerate element, or one not along the axis: each vertex through the curve.
                    for (var i = ring.Start; i < ring.Start + ring.Count; i++)
                    {
                        var p0 = new Vec3d(rest[3 * i] * metresPerUnit, rest[3 * i + 1] * metresPerUnit, rest[3 * i + 2] * metresPerUnit);
                        var q0 = e0.PointDrawn(p0, scale);
                        displaced[3 * i] = (float)(q0.X / metresPerUnit);
                        displaced[3 * i + 1] = (float)(q0.Y / metresPerUnit);
                        displaced[3 * i + 2] = (float)(q0.Z / metresPerUnit);
                        // The rotation is sampled at each vertex's own parameter, so normals
                        // follow a twisting or bending element vertex by vertex.
                        if (rotated) Turn(e0.RotationAt(e0.ParameterOf(p0)) * scale, restNormals, normals, i);
                    }
                    continue;
                }

                // Turned once and carried on the ring.
                var at = e0.ParameterOf(ring.Centre);
                var restPoint = e0.RestAt(at);
                var displacement = e0.DisplacementAt(at) * scale;
                var w = e0.RotationAt(at) * scale;

                // Where the section's axes end up.
                var local = ElementCurve.Turned(new Vec3d(1, 0, 0), w);
                var up = ElementCurve.Turned(new Vec3d(0, 1, 0), w);
                var across2 = ElementCurve.Turned(new Vec3d(0, 0, 1), w);

                var ox = restPoint.X + displacement.X;
                var oy = restPoint.Y + displacement.Y;
                var oz = restPoint.Z + displacement.Z;
                var rx = restPoint.X;
                var ry = restPoint.Y;
                var rz = restPoint.Z;
                var last = 3 * (ring.Start + ring.Count);
                for (var i = 3 * ring.Start; i < last; i += 3)
                {
                    // Offsets are taken from the element's rest point in metres and turned by the
                    // ring's rotated axes, so the whole ring moves as one rigid section and keeps
                    // its shape on the deformed model.
                    var dx = rest[i] * metresPerUnit - rx;
                    var dy = rest[i + 1] * metresPerUnit - ry;
                    var dz = rest[i + 2] * metresPerUnit - rz;
                    // Results are divided back by `metresPerUnit` so `displaced` stays in the same
                    // source units as `Rest`.
                    displaced[i] = (float)((ox + local.X * dx + up.X * dy + across2.X * dz) / metresPerUnit);
                    displaced[i + 1] = (float)((oy + local.Y * dx + up.Y * dy + across2.Y * dz) / metresPerUnit);
                    displaced[i + 2] = (float)((oz + local.Z * dx + up.Z * dy + across2.Z * dz) / metresPerUnit);

                    if (rotated)
                    {
                        var nx = restNormals[i];
                        var ny = restNormals[i + 1];
                        var nz = restNormals[i + 2];
                        // Normals are turned by the same axes but not moved, since only their
                        // direction matters.
                        normals[i] = (float)(local.X * nx + up.X * ny + across2.X * nz);
                        normals[i + 1] = (float)(local.Y * nx + up.Y * ny + across2.Y * nz);
                        normals[i + 2] = (float)(local.Z * nx + up.Z * ny + across2.Z * nz);
                    }
                }
            }
        }
    }

    /// <summary>How the sweep goes to workers: consecutive ranges grouped into spans of roughly equal
    /// vertex counts, about `count` of them, rather than equal range counts.</summary>
    public IReadOnlyList<(int From, int To)> Parts(int count)
    {
        var parts = new List<(int, int)>();
        if (Ranges.Count == 0) return parts;
        // The vertex target per part is at least 1, so a `count` of zero or more than the vertex
        // total still gives parts. For example, 1000 vertices and `count` 4 gives a goal of 250.
        int goal = Math.Max(1, VertexCount / Math.Max(1, count)), start = 0, vertices = 0;
        for (var i = 0; i < Ranges.Count; i++)
        {
            vertices += Ranges[i].Count;
            // A part closes once it reaches the goal, and the last range always closes one, so
            // every range lands in exactly one part. One large range may make a part far past the
            // goal, giving fewer than `count` parts.
            if (vertices >= goal || i + 1 >= Ranges.Count) { parts.Add((start, i + 1)); start = i + 1; vertices = 0; }
        }
        return parts;
    }

    /// <summary>Sweeps each piece's section along its path: rings at the path's ends and at the mesh
    /// nodes of the member's chains lying on the path, with `stepsPerElement` steps between them
    /// unless the model's element there is straight; walls between consecutive rings, crease lines
    /// along them, and end caps where the run asks for them.</summary>
    public static SectionSweep Build(
        IEnumerable<SolidPiece> pieces, MeshView? mesh, IReadOnlyDictionary<string, IReadOnlyList<int[]>>? chains,
        double metresPerUnit, int stepsPerElement = 4, DeformedModel? model = null, bool fillets = true, bool surfaces = false)
    {
        var rest = new List<float>();
        var normals = new List<float>();
        var faces = new List<int>();
        var edges = new List<int>();
        var ranges = new List<Range>();
        var rings = new List<Ring>();
        var ringCentres = new List<(int First, int End, Vec3d Axis)>();
        var layouts = new Dictionary<int, Layout?>();

        var solids = pieces.ToList();

        var runs = SolidPlacement.Runs(solids.Where(p => !p.Surface).ToList());

        // Surface pieces are swept on their own, capped at both ends.
        if (surfaces) runs.AddRange(solids.Where(p => p.Surface).Select(p => (p, true, true)));

        // One vertex appended, its position in source units.
        void Put(Vec3d p, Vec3d cap)
        {
            rest.Add((float)(p.X / metresPerUnit));
            rest.Add((float)(p.Y / metresPerUnit));
            rest.Add((float)(p.Z / metresPerUnit));
            normals.Add((float)cap.X);
            normals.Add((float)cap.Y);
            normals.Add((float)cap.Z);
        }

        foreach (var (piece, capBack, capFront) in runs)
        {
            var axis = piece.PathEnd - piece.PathStart;
            var len = axis.Length;
            // A path of near-zero length has no direction, so the piece adds nothing to the sweep.
            if (len <= 1e-12) continue;
            var dir = axis * (1 / len);

            var up = piece.Up;
            // `Up` is made square to the path; if it runs along the path nothing is left, and the
            // piece is skipped.
            up -= dir * up.Dot(dir);
            var upUnit = up.Unit;
            if (upUnit.Length == 0) continue;
            var across = upUnit.Cross(dir);

            var key = SolidPlacement.ProfileKey(piece);
            // Layouts are cached by profile key, so pieces sharing a section triangulate it once;
            // a null layout is cached too and skips every such piece.
            if (!layouts.TryGetValue(key, out var layout)) layouts[key] = layout = Layout.Of(piece, fillets);

            if (layout is null) continue;

            // Stations along the path: its two ends and every chain node lying on it.
            var stations = new List<double> { 0, 1 };
            if (!piece.Surface && mesh != null && chains is not null
                && chains.TryGetValue(piece.MemberId, out var members))
            {
                // Nodes farther from the path line than the piece's offset plus a small tolerance
                // are taken as off this path and add no station.
                var coplanar = Math.Sqrt(piece.OffsetY * piece.OffsetY + piece.OffsetZ * piece.OffsetZ) + 1e-6 * len + 1e-9;
                foreach (var node in members.SelectMany(m => m))
                {
                    if (node < 0 || node >= mesh.VertexCount) continue;
                    var rel = mesh.Position(node) - piece.PathStart;
                    var u = rel.Dot(dir) / len;
                    // `u` may go a hair outside [0, 1] to keep end nodes lost to rounding, and is
                    // then clamped.
                    if (u is < -1e-9 or > 1.000000001) continue;
                    if ((rel - dir * rel.Dot(dir)).Length > coplanar) continue;
                    stations.Add(Math.Clamp(u, 0, 1));
                }
            }

            stations.Sort();

            IReadOnlyList<DeformedModel.Run>? member = null;
            if (model is not null && model.Members.TryGetValue(piece.MemberId, out var run))
                member = run;

            // Coincident stations merged; spans over a curved element stepped.
            var pruned = new List<double>();
            for (var i = 0; i < stations.Count; i++)
            {
                // Stations within 1e-9 of the previous one are dropped, so coincident nodes make
                // no zero-length walls.
                if (pruned.Count > 0 && stations[i] - pruned[^1] <= 1e-9) continue;
                if (pruned.Count > 0)
                {
                    var start = pruned[^1];
                    var steps = piece.Surface ? 1 : stepsPerElement;
                    if (member is not null)
                    {
                        var mid = piece.PathStart + axis * (0.5 * (start + stations[i]));
                        var runEl = member.Count == 1 ? member[0] : DeformedModel.Nearest(member, mid);
                        // An element the model reports straight needs no steps between its
                        // stations. With no model, each span gets `stepsPerElement` steps, so 4
                        // adds three stations between each pair.
                        if (DeformedModel.ElementAt(runEl, mid).IsStraight) steps = 1;
                    }
                    for (var k = 1; k < steps; k++) pruned.Add(start + (stations[i] - start) * k / steps);
                }
                pruned.Add(stations[i]);
            }

            var firstV = rest.Count / 3;
            var firstRing = rings.Count;
            var perRing = layout.RingCount;
            foreach (var u in pruned)
            {
                var c = piece.PathStart + axis * u;
                // Ring vertices are added as one block per station, so ring k's vertices start at
                // `firstV + k * perRing`, which the walls below rely on.
                rings.Add(new Ring(rest.Count / 3, perRing, c));
                for (var i = 0; i < perRing; i++)
                {
                    var (outX, outY, nxo, nyo) = layout.Ring[i];
                    Put(c + across * outX + upUnit * outY, across * nxo + upUnit * nyo);
                }
            }

            // Walls between consecutive rings, one quad per section side, and the creases along them.
            for (var ring = 0; ring + 1 < pruned.Count; ring++)
            {
                var a = firstV + ring * perRing;
                var b = a + perRing;
                // `Sides` holds index pairs, each the two ends of one section side on the ring.
                for (var q = 0; q + 1 < layout.Sides.Length; q += 2)
                {
                    var p = layout.Sides[q];
                    var o = layout.Sides[q + 1];
                    Quad(faces, a + p, a + o, b + o, b + p);
                }
                foreach (var index in layout.Creases)
                    Pair(edges, a + index, b + index);
            }

            // End caps, at whichever ends the run asks for, triangulated from the section's outline.
            foreach (var (u, dir2) in new[] { (0.0, -1.0), (1.0, 1.0) })
            {
                if (layout.CapTriangles.Length == 0) continue;
                // The back cap faces against the path and the front cap along it; the cap normal
                // is the path direction times `dir2`.
                if (dir2 < 0 ? !capBack : !capFront) continue;
                var c = piece.PathStart + axis * u;
                var start = rest.Count / 3;
                // A cap is recorded as a ring too, so `Displace` moves cap vertices with the rest
                // of the piece.
                rings.Add(new Ring(start, layout.Cap.Length, c));
                foreach (var (outX, outY) in layout.Cap)
                    Put(c + across * outX + upUnit * outY, dir * dir2);
                for (var t = 0; t + 2 < layout.CapTriangles.Length; t += 3)
                {
                    var a = start + layout.CapTriangles[t];
                    var b = start + layout.CapTriangles[t + 1];
                    var d = start + layout.CapTriangles[t + 2];
                    // The winding is reversed on the back cap so both caps face outward; the
                    // repeated last index makes a triangle fill a four-index face.
                    if (dir2 > 0) Quad(faces, a, b, d, d);
                    else Quad(faces, a, d, b, b);
                }
                for (var e = 0; e + 1 < layout.CapOutline.Length; e += 2)
                    Pair(edges, start + layout.CapOutline[e], start + layout.CapOutline[e + 1]);
            }

            var count = rest.Count / 3 - firstV;
            // Only pieces that added vertices get a range, so `Ranges` and `_rangeRings` stay
            // aligned index for index.
            if (count > 0)
            {
                ranges.Add(new Range(piece.MemberId, firstV, count));
                ringCentres.Add((firstRing, rings.Count, axis));
            }
        }

        return new SectionSweep(rest.ToArray(), normals.ToArray(), faces.ToArray(), ranges.ToArray(), rings.ToArray(), ringCentres.ToArray(), edges.ToArray());
    }

    private static void Quad(List<int> to, int a, int b, int c, int d)
    {
        to.Add(a); to.Add(b); to.Add(c); to.Add(d);
    }

    private static void Pair(List<int> to, int a, int b)
    {
        to.Add(a);
        to.Add(b);
    }

    /// <summary>The sweep with no mesh, chains or model: one step between the path's ends.</summary>
    public static SectionSweep Undeformed(IEnumerable<SolidPiece> pieces, double metresPerUnit,
        bool fillets = true, bool surfaces = true) =>
        Build(pieces, null, null, metresPerUnit, 1, null, fillets, surfaces);

    private static void Turn(Vec3d w, ReadOnlySpan<float> rest, Span<float> turned, int i)
    {
        var t = ElementCurve.Turned(new Vec3d(rest[3 * i], rest[3 * i + 1], rest[3 * i + 2]), w);
        turned[3 * i] = (float)t.X;
        turned[3 * i + 1] = (float)t.Y;
        turned[3 * i + 2] = (float)t.Z;
    }

    // A section's plan as swept: the ring's vertices with their normals, the side pairs, the creases
    // and the cap's triangulation and outline.
    private sealed class Layout
    {
        public required (double X, double Y, double Nx, double Ny)[] Ring;
        public required int[] Sides;

        // Ring indices where the section folds between two sides.
        public required int[] Creases;
        public required (double X, double Y)[] Cap;
        public required int[] CapTriangles;
        public required int[] CapOutline;
        public int RingCount => Ring.Length;

        public static Layout? Of(SolidPiece piece, bool fillets)
        {
            var loops = new List<(List<(double X, double Y)> Plan, int[] Arcs, List<SectionEdge> Edges)>();
            foreach (var ring in new[] { piece.Outer }.Concat(piece.Holes))
            {
                var (plan, arcs) = SolidPlacement.Outline(ring, fillets);
                if (plan.Count < 3) continue;
                // The outer loop one way round, the holes the other.
                if (Polygons.Area2(plan) > 0 != (loops.Count == 0))
                {
                    var n = plan.Count;
                    plan.Reverse();
                    // Arc labels belong to the segment starting at each vertex. After reversal,
                    // segment i runs from old vertex n-1-i to n-2-i, old segment n-2-i, so the
                    // labels are reindexed to match, wrapping at i = n-1.
                    arcs = [.. Enumerable.Range(0, n).Select(i => arcs[((n - 2 - i) % n + n) % n])];
                }
                loops.Add((plan, arcs, [.. ring]));
            }
            if (loops.Count == 0) return null;

            var vertices = new List<(double X, double Y, double Nx, double Ny)>();
            var sides = new List<int>();
            var creases = new List<int>();

            int Put((double X, double Y) p, (double X, double Y) n)
            {
                vertices.Add((p.X, p.Y, n.X, n.Y));
                return vertices.Count - 1;
            }

            foreach (var (plan, arcs, edges) in loops)
            {
                var m = plan.Count;
                var folds = SolidPlacement.Creases(plan, arcs, edges);

                // Each side gets its own two vertices with its own normal; along an arc the sides
                // share their vertex with the previous side of the same arc.
                var previous = -1;
                for (var i = 0; i < m; i++)
                {
                    var p = plan[i];
                    var pNext = plan[(i + 1) % m];
                    // A zero-length side makes no vertices, and it breaks arc sharing so the next
                    // side starts fresh.
                    if (p.X == pNext.X && p.Y == pNext.Y)
                    {
                        previous = -1;
                        continue;
                    }
                    int first, second;
                    if (arcs[i] < 0)
                    {
                        var n = SolidPlacement.SegmentNormal(plan, arcs, edges, i, p);
                        first = Put(p, n);
                        second = Put(pNext, n);
                    }
                    else
                    {
                        // Sides on the same arc share the joining vertex, so the arc shades
                        // smoothly; straight sides keep their own vertices for hard edges.
                        first = i > 0 && arcs[i - 1] == arcs[i] && previous >= 0
                            ? previous
                            : Put(p, SolidPlacement.SegmentNormal(plan, arcs, edges, i, p));
                        second = Put(pNext, SolidPlacement.SegmentNormal(plan, arcs, edges, i, pNext));
                    }
                    sides.Add(first);
                    sides.Add(second);
                    if (folds[i]) creases.Add(first);
                    previous = second;
                }
            }

            // The cap is the outer loop triangulated around the holes; its outline is drawn only when
            // the triangulation kept the loops' own vertices.
            var (capVertices, capTriangles) = Polygons.Triangulate(loops[0].Plan, [.. loops.Skip(1).Select(l => l.Plan)]);
            var capOutline = new List<int>();
            // The outline indexes the cap's vertices loop by loop, which is only valid when the
            // triangulation returned exactly the loops' vertices in order.
            if (capVertices.Count == loops.Sum(l => l.Plan.Count))
            {
                var offset = 0;
                foreach (var loop in loops)
                {
                    var n = loop.Plan.Count;
                    for (var i = 0; i < n; i++)
                    {
                        capOutline.Add(offset + i);
                        capOutline.Add(offset + (i + 1) % n);
                    }
                    offset += n;
                }
            }

            return new Layout
            {
                Ring = vertices.ToArray(),
                Sides = sides.ToArray(),
                Creases = creases.ToArray(),
                Cap = capVertices.ToArray(),
                CapTriangles = capTriangles,
                CapOutline = capOutline.ToArray(),
            };
        }
    }

    private readonly record struct Ring(int Start, int Count, Vec3d Centre);
}
