namespace Superstructure.Contracts;

/// Splits each entity's mesh edges into ordered chains of vertices, so a
/// member split into many edges is read as one continuous run.
public static class MemberChains
{
    public static Dictionary<string, IReadOnlyList<int[]>> Of(MeshView mesh)
    {
        var runs = new Dictionary<string, IReadOnlyList<int[]>>(mesh.EdgeOwners.Count);
        foreach (var (entityId, values) in mesh.EdgeOwners)
        {
            var pairs = new List<(int A, int B)>(values.Length);
            foreach (int edge in values)
            {
                // Skip edge indices that lie past the mesh's edge array.
                if (2 * edge + 1 >= mesh.Edges.Length) continue;
                // Edge e is stored as the vertex pair at 2e and 2e+1 of the flat edge array.
                pairs.Add((mesh.Edges[2 * edge], mesh.Edges[2 * edge + 1]));
            }
            runs[entityId] = Runs(pairs);
        }
        return runs;
    }

    /// The member's vertices in traversal order, read from the mesh edges.
    /// Two edges share an endpoint id exactly when they meet at one vertex,
    /// so open chains are walked from their lowest free end.
    public static List<int[]> Runs(List<(int A, int B)> pairs)
    {
        var next = new Dictionary<int, List<int>>();
        void Link(int from, int to)
        {
            if (!next.TryGetValue(from, out var l)) next[from] = l = new(2);
            l.Add(to);
        }
        foreach (var (a, b) in pairs)
        {
            if (a == b) continue; // degenerate edge joins a vertex to itself
            Link(a, b);
            Link(b, a);
        }

        var runs = new List<int[]>();
        // A vertex with three or more neighbours means the edges branch, so no single walk can
        // cover them.
        if (next.Values.Any(l => l.Count > 2))
        {
            // Branching topology has no canonical order; keep the edges'
            // own orientation.
            foreach (var (a, b) in pairs)
                if (a != b) runs.Add(new[] { a, b });
            return runs;
        }

        var seen = new HashSet<int>();
        // Walks start only at free ends, the vertices with one neighbour, taken in ascending id so
        // the output does not depend on dictionary order.
        foreach (int start in next.Where(kv => kv.Value.Count == 1)
                                  .Select(kv => kv.Key).OrderBy(v => v))
        {
            // The far end of a chain already walked is also a free end; skipping it stops the same
            // chain being emitted reversed.
            if (seen.Contains(start)) continue;
            var run = new List<int> { start };
            seen.Add(start);
            int current = start;
            while (true)
            {
                // With at most two neighbours per vertex, at most one neighbour is unseen, so the
                // walk cannot fork.
                int @out = next[current].FirstOrDefault(v => !seen.Contains(v), -1);
                if (@out < 0) break;
                run.Add(@out);
                seen.Add(@out);
                current = @out;
            }
            runs.Add(run.ToArray());
        }
        // Closed loops have no free end; keep their edges as single pairs.
        foreach (var (a, b) in pairs)
            if (a != b && !seen.Contains(a)) runs.Add(new[] { a, b });
        return runs;
    }
}
