namespace Superstructure.Contracts;

public static class MeshDeflections
{
    /// <summary>Undeformed vertex positions, their displacement vectors, and per-vertex
    /// magnitudes: the chosen case or combination with no amplification, or the shown
    /// envelope side. Null when the case has no mesh arrays.</summary>
    public static List<Node> Read(ResultsView r, string? caseId, EnvelopeReduction? side)
    {
        var mesh = r.Mesh;
        // Returns null despite the non-null type; callers must check.
        if (mesh is null) return null!;
        int n = mesh.VertexCount;
        var nodes = new List<Node>(n);

        if (side is null)
        {
            // A single case needs its arrays stored against this mesh's fingerprint and vertex
            // count.
            if (caseId is null || !r.Arrays.TryGetValue(caseId, out var arrays) || !Matches(arrays, mesh, n))
                return null!;
            for (int i = 0; i < n; i++)
            {
                var u = At(arrays.DisplacementsM, i);
                nodes.Add(new Node(At(mesh.PositionsM, i), u, u.Length));
            }
            return nodes;
        }

        // An envelope needs both sides present and matching the mesh, and a per-vertex magnitude
        // array of the same length.
        r.Arrays.TryGetValue("envelope:max", out var max);
        r.Arrays.TryGetValue("envelope:min", out var min);
        if (!Matches(max, mesh, n) || !Matches(min, mesh, n)) return null!;
        // the displacement magnitudes stored with the envelope
        var magnitude = max.Scalars.FirstOrDefault(s => string.Equals(s.Key, "umag", StringComparison.OrdinalIgnoreCase)).Value?.Values;
        if (magnitude is null || magnitude.Length != n) return null!;
        for (int i = 0; i < n; i++)
            nodes.Add(new Node(At(mesh.PositionsM, i), Envelopes.Side(At(max.DisplacementsM, i), At(min.DisplacementsM, i), side.Value), magnitude[i]));
        return nodes;
    }

    /// <summary>Arrays stored while a mesh was loaded: same mesh, same particle order.</summary>
    private static bool Matches(MeshArraysView? a, MeshView mesh, int n) =>
        a is not null && a.Fingerprint == mesh.Fingerprint && a.DisplacementsM.Length == 3 * n;

    internal static Vec3d At(float[] f, int i) =>
        new(f[3 * i], f[3 * i + 1], f[3 * i + 2]);

    public readonly record struct Node(Vec3d At, Vec3d U, double Magnitude);
}
