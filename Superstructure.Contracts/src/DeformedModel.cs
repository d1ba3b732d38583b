using System.Runtime.CompilerServices;

namespace Superstructure.Contracts;

/// A mesh's members drawn where the analysis put them: each open chain of
/// mesh edges carries the displacements and rotations of its vertices, and
/// every span between two vertices gets a deflected curve. Stations are
/// cumulative rest lengths along the chain.
public sealed class DeformedModel
{
    public sealed record Run(
        int[] Vertices,
        ElementCurve[] Elements,
        double[] Stations,
        Vec3d Origin,
        Vec3d Axis);

    private readonly Dictionary<string, IReadOnlyList<Run>> _members;

    private DeformedModel(
        Dictionary<string, IReadOnlyList<Run>> members, int elements, int inferred, int skipped)
    {
        _members = members;
        Elements = elements;
        Inferred = inferred;
        SkippedVertices = skipped;
    }

    public IReadOnlyDictionary<string, IReadOnlyList<Run>> Members => _members;

    /// Drawn pieces in the whole model, so callers can tell "not built" from
    /// "nothing structural".
    public int Elements { get; }

    /// Of that, pieces whose shape source is inferred.
    public int Inferred { get; }

    public int SkippedVertices { get; }

    /// <summary>
    /// Keyed by the entity's hex form, and only for entities whose line yields exactly one row.
    /// </summary>
    public static Dictionary<string, MemberRow> Rows(IEnumerable<MemberSpec> lineMembers)
    {
        var rows = new Dictionary<string, MemberRow>();
        foreach (var line in lineMembers)
        {
            if (!EntityKey.TryHex(line.Key, out var hex))
                continue;
            var members = LineGeometry.Rows(line);
            // Several rows may share an entity only when metadata is duplicated;
            // joining them as if they lay end to end would fabricate geometry.
            if (members.Count == 1) rows[hex] = members[0];
        }
        return rows;
    }

    public static DeformedModel Build(
        MeshView mesh, IReadOnlyList<Deflection> nodes, float[] vertexDisplacementsM,
        IReadOnlyDictionary<string, MemberRow>? rows = null,
        IReadOnlyDictionary<string, IReadOnlyList<int[]>>? chains = null,
        float[]? vertexRotationsRad = null, BeamShapesView? shapes = null)
    {
        Vec3d At(float[] mw, int on) => new(mw[3 * on], mw[3 * on + 1], mw[3 * on + 2]);

        int verticesN = mesh.VertexCount;

        var byId = new Dictionary<string, Deflection>(nodes.Count);
        foreach (var node in nodes) byId[node.NodeId] = node;

        var rotation = new Vec3d?[verticesN];
        var translation = new Vec3d?[verticesN];
        // Per-node results reach only the vertices that mesh.Tier1Nodes maps to a known node id;
        // every other vertex stays null until per-vertex arrays fill it.
        foreach (var (nodeId, on) in mesh.Tier1Nodes)
            if (on >= 0 && on < verticesN && byId.TryGetValue(nodeId, out var node))
            {
                rotation[on] = node.RotationRad;
                translation[on] = node.TranslationM;
            }
        // Per-vertex displacements, when given for every vertex, replace the
        // per-node values.
        if (vertexDisplacementsM is { Length: var displacementLength } && displacementLength == 3 * verticesN)
            for (int on = 0; on < verticesN; on++)
                translation[on] = At(vertexDisplacementsM, on);
        // Likewise per-vertex rotations replace the per-node rotations.
        if (vertexRotationsRad is { Length: var rotationLength } && rotationLength == 3 * verticesN)
            for (int on = 0; on < verticesN; on++)
                rotation[on] = At(vertexRotationsRad, on);
        // Edge index keyed by the edge's two vertex ids, lowest first, so a
        // span finds its stored shape.
        var edgeIx = shapes is null ? null : EdgeIndex.GetValue(mesh, EdgesOf);
        // The edge index is built once per mesh instance and released together with the mesh.
        chains ??= MemberChains.Of(mesh);
        var members = new Dictionary<string, IReadOnlyList<Run>>(chains.Count);

        int elements = 0, inferred = 0, skipped = 0;
        foreach (var (entityId, chainList) in chains)
        {
            MemberRow? row = rows is not null
                && rows.TryGetValue(entityId, out var line) ? line : null;
            var runs = new List<Run>(chainList.Count);
            foreach (var raw in chainList)
            {
                // Vertices without a translation cannot be drawn; they are
                // counted as skipped.
                var drawable = new List<int>(raw.Length);
                foreach (int v in raw)
                {
                    // Out-of-range ids are dropped without being counted as skipped.
                    if (v < 0 || v >= verticesN) continue;
                    if (translation[v] is null) { skipped++; continue; }
                    drawable.Add(v);
                }
                // A run needs at least two drawable vertices to form a span.
                if (drawable.Count < 2) continue;

                var releases = Releases.None;
                var releasesB = Releases.None;
                // Only endpoint selections are accepted. A mesh edge can be a
                // selected interior subsegment; moving its reported line ends
                // onto the current vertices would fabricate boundary behaviour.
                if (row is { } member)
                {
                    var a = mesh.Position(drawable[0]);
                    var b = mesh.Position(drawable[^1]);
                    // The chain is flipped when its far end lies nearer the row's A end, so
                    // releases and LocalZ are applied in the row's own direction.
                    if (b.DistanceTo(member.A) < a.DistanceTo(member.A)) drawable.Reverse();
                    // The 1e-6 tolerance is in the same units as mesh positions; an end farther
                    // away keeps Releases.None.
                    if (mesh.Position(drawable[0]).DistanceTo(member.A) <= 1e-6)
                        releases = member.ReleasesA;
                    if (mesh.Position(drawable[^1]).DistanceTo(member.B) <= 1e-6)
                        releasesB = member.ReleasesB;
                }

                var rest = drawable.Select(v => mesh.Position(v)).ToArray();
                ElementCurve[] curves;
                // Once an entity has any stored shapes, every span of it takes the stored or chord
                // path and is never solved here, even when no shape matches a span.
                if (shapes is not null && shapes.Members.ContainsKey(entityId))
                {
                    curves = new ElementCurve[drawable.Count - 1];
                    for (int k = 0; k + 1 < drawable.Count; k++)
                    {
                        int a = drawable[k], b = drawable[k + 1];
                        // Edges are looked up by (lower id, higher id), matching how EdgesOf keyed
                        // them, so the walk direction does not matter.
                        curves[k] = (edgeIx!.TryGetValue((Math.Min(a, b), Math.Max(a, b)), out var e)
                                     && shapes.ByEdge.TryGetValue(e, out var shape)
                                         ? shape.Curve(rest[k], rest[k + 1])
                                         : null)
                                    // Spans without a stored shape fall back
                                    // to the chord between the two displaced ends.
                                    ?? ElementCurve.Chord(
                                        rest[k], rest[k + 1], translation[a]!.Value, translation[b]!.Value);
                    }
                }
                else
                {
                    var deflections = drawable.Select(v => translation[v]!.Value).ToArray();
                    var rotations = drawable.Select(v => rotation[v]).ToArray();
                    curves = DeflectedShapes.Member(
                        rest, deflections, rotations,
                        row is { } m ? m.LocalZ : null, releases, releasesB);
                }
                // Stations are cumulative rest chord lengths; vertices at (0,0,0), (3,0,0),
                // (3,4,0) give 0, 3, 8.
                var stations = new double[rest.Length];
                for (int k = 1; k < rest.Length; k++)
                    stations[k] = stations[k - 1] + rest[k - 1].DistanceTo(rest[k]);

                runs.Add(new Run(
                    drawable.ToArray(), curves, stations,
                    rest[0], (rest[^1] - rest[0]).Unit));
                elements += curves.Length;
                inferred += curves.Count(c => c.Source == ShapeSource.Inferred);
            }
            if (runs.Count > 0) members[entityId] = runs;
        }

        return new DeformedModel(members, elements, inferred, skipped);
    }

    static readonly ConditionalWeakTable<MeshView, Dictionary<(int A, int B), int>> EdgeIndex = new();

    static Dictionary<(int A, int B), int> EdgesOf(MeshView mesh)
    {
        var map = new Dictionary<(int, int), int>(mesh.Edges.Length / 2);
        for (int e = 0; 2 * e + 1 < mesh.Edges.Length; e++)
        {
            int a = mesh.Edges[2 * e], b = mesh.Edges[2 * e + 1];
            // On duplicate vertex pairs the last edge index overwrites earlier ones.
            map[(Math.Min(a, b), Math.Max(a, b))] = e;
        }
        return map;
    }

    /// The element whose station span holds the projection of `p` onto the
    /// run's axis.
    internal static ElementCurve ElementAt(Run run, Vec3d p)
    {
        // Stations are measured along the chain but s is projected on the straight end-to-end
        // axis, so on a bent run the two only agree approximately.
        double s = (p - run.Origin).Dot(run.Axis);
        var stations = run.Stations;
        int lo = 0, hi = run.Elements.Length - 1;
        while (lo < hi)
        {
            // Rounding mid up keeps the search advancing when lo = mid; it finds the last element
            // whose start station is at or below s, and clamps to element 0 when s is negative.
            int mid = (lo + hi + 1) / 2;
            if (stations[mid] <= s) lo = mid; else hi = mid - 1;
        }
        return run.Elements[lo];
    }

    public Vec3d? PointDrawn(string memberId, Vec3d pointM, double scale)
        => _members.TryGetValue(memberId, out var runs)
            ? ElementAt(Nearest(runs, pointM), pointM).PointDrawn(pointM, scale)
            : null;

    /// Interleaved xyz in scene units in, the displaced points along this
    /// member out. An unknown member copies the input through unchanged and
    /// returns false.
    public bool DisplaceAlongMember(
        string memberId, ReadOnlySpan<float> rest, double scale, double metresPerUnit,
        Span<float> displaced)
    {
        if (!_members.TryGetValue(memberId, out var runs))
        {
            rest.CopyTo(displaced);
            return false;
        }
        // Reading stops at the last whole xyz triple; trailing floats are left unwritten.
        for (int i = 0; i + 2 < rest.Length; i += 3)
        {
            // Scene units are converted to metres to match the analysis geometry, then converted
            // back after displacement.
            var p = new Vec3d(rest[i] * metresPerUnit, rest[i + 1] * metresPerUnit, rest[i + 2] * metresPerUnit);
            // With several runs, the point belongs to the run whose rest
            // geometry lies nearest to it.
            var run = runs.Count == 1 ? runs[0] : Nearest(runs, p);
            var d = ElementAt(run, p).PointDrawn(p, scale);
            displaced[i] = (float)(d.X / metresPerUnit);
            displaced[i + 1] = (float)(d.Y / metresPerUnit);
            displaced[i + 2] = (float)(d.Z / metresPerUnit);
        }
        return true;
    }

    internal static Run Nearest(IReadOnlyList<Run> runs, Vec3d p)
    {
        var best = runs[0];
        double bestD = double.MaxValue;
        foreach (var run in runs)
        foreach (var c in run.Elements)
        {
            // Each run is scored by its closest element's rest curve; on a tie the earlier run
            // wins since only a strictly smaller distance replaces it.
            double d = c.RestAt(c.ParameterOf(p)).DistanceTo(p);
            if (d < bestD) { bestD = d; best = run; }
        }
        return best;
    }
}
