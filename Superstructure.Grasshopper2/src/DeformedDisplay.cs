using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>A member's sections in a deformed model: its mesh, its outline, and the solid pieces
/// together with the model state, scale and units they are placed in.</summary>
public sealed record DeformedSections(
    string MemberId, global::Rhino.Geometry.Mesh? Mesh, global::Rhino.Geometry.Polyline[]? Outline,
    IReadOnlyList<SolidPiece>? Pieces, DeformedModel Model, double Scale, double MetresPerUnit)
{
    public override string ToString() =>
        $"Deformed sections, {Pieces!.Count} piece{(Pieces.Count == 1 ? "" : "s")}";

    /// <summary>Exact B-reps rebuilt from the pieces in the deformed model.</summary>
    public List<global::Rhino.Geometry.Brep> ExactBreps() =>
        Pieces!
            .Select(p => DeformedGeometry.SectionBrep(
                SectionSurfaces.Of(p, Model, Scale), MetresPerUnit))
            .OfType<global::Rhino.Geometry.Brep>()
            .ToList();
}

/// <summary>The swept section meshes of a result, split per member: moved into a deformed state
/// and cut into one mesh and one set of edges per member.</summary>
internal sealed class MemberSweeps
{
    /// <summary>The engine's sweep.</summary>
    public SectionSweep Sweep { get; }

    /// <summary>One part per member: the vertices, faces and edges its sweeps own, re-indexed.</summary>
    public IReadOnlyList<Part> Parts { get; }

    // Group the engine's ranges by member, in order of appearance; a part carries all of them.
    public MemberSweeps(SectionSweep sweep)
    {
        Sweep = sweep;
        int count = sweep.VertexCount;
        var owner = new int[count];
        // A value of -1 marks a vertex that lies in no range, so any face or edge touching it is
        // dropped.
        Array.Fill(owner, -1);
        var local = new int[count];
        var ids = new Dictionary<string, int>(StringComparer.Ordinal);
        var vertices = new List<List<int>>();
        var names = new List<string>();
        foreach (var range in sweep.Ranges)
        {
            if (!ids.TryGetValue(range.MemberId, out int id))
            {
                // Member ids are numbered in order of first appearance, so the Parts follow the
                // order of the ranges.
                ids[range.MemberId] = id = names.Count;
                names.Add(range.MemberId);
                vertices.Add([]);
            }

            for (int v = range.Start; v < range.Start + range.Count; v++)
            {
                owner[v] = id;
                // The local index is the vertex's place in its member's list. For example, a first
                // range with Start 10 and Count 3 maps vertices 10, 11 and 12 to 0, 1 and 2.
                local[v] = vertices[id].Count;
                vertices[id].Add(v);
            }
        }

        // A face or edge joins a member only when all its corners belong to that member.
        var faces = names.Select(_ => new List<int>()).ToList();
        var edges = names.Select(_ => new List<int>()).ToList();
        void Append(int[] all, int size, List<List<int>> into)
        {
            // A trailing group shorter than size is ignored.
            for (int i = 0; i + size <= all.Length; i += size)
            {
                int m = owner[all[i]];
                if (m < 0) continue;
                // A face or segment spanning two members belongs to neither and is dropped.
                bool whole = all.Skip(i).Take(size).All(v => owner[v] == m);
                if (!whole) continue;
                for (int k = 0; k < size; k++) into[m].Add(local[all[i + k]]);
            }
        }

        Append(sweep.Faces, 4, faces);
        Append(sweep.Edges, 2, edges);
        Parts = names.Select((id, m) => new Part(id, vertices[m].ToArray(), faces[m].ToArray(), edges[m].ToArray())).ToArray();
    }

    /// <summary>One member's slice of the sweep: its vertices (engine indices into the shared
    /// position buffer), and its faces and segments re-indexed into that list.</summary>
    public sealed record Part(string MemberId, int[] Vertices, int[] Faces, int[] Edges);

    /// <summary>The sweep's positions and normals in one state of the model, displaced in
    /// parallel chunks.</summary>
    public (float[] Positions, float[] Normals) Moved(
        DeformedModel model, double scale, double metresPerUnit)
    {
        // Both buffers take the full sweep length, and each chunk writes only its own span, so the
        // parallel writers never share an index.
        var positions = new float[Sweep.Rest.Length];
        var normals = new float[Sweep.Normals.Length];
        System.Threading.Tasks.Parallel.ForEach(
            Sweep.Parts(Environment.ProcessorCount),
            p => Sweep.Displace(model, scale, metresPerUnit, positions, normals, p.Item1, p.Item2));
        return (positions, normals);
    }

    /// <summary>One member's part of the swept meshing, as its own mesh.</summary>
    public static global::Rhino.Geometry.Mesh? Mesh(Part part, float[] positions, float[] normals)
    {
        var vertices = new float[3 * part.Vertices.Length];
        var normal = new float[vertices.Length];
        for (int v = 0; v < part.Vertices.Length; v++)
        {
            // Positions are packed as x, y, z per vertex, so engine vertex 5 starts at offset 15.
            int i = 3 * part.Vertices[v];
            vertices[3 * v] = positions[i]; vertices[3 * v + 1] = positions[i + 1]; vertices[3 * v + 2] = positions[i + 2];
            normal[3 * v] = normals[i]; normal[3 * v + 1] = normals[i + 1]; normal[3 * v + 2] = normals[i + 2];
        }
        return RhinoGeometry.BlockMesh(vertices, part.Faces, null, normal);
    }

    /// <summary>One member's segments joined into polylines.</summary>
    public static global::Rhino.Geometry.Polyline[]? Edges(Part part, float[] positions)
    {
        // Edges are stored as index pairs, and an odd trailing index is ignored.
        var segments = new global::Rhino.Geometry.Line[part.Edges.Length / 2];
        for (int s = 0; s < segments.Length; s++)
        {
            // Edge indices are local to the part, so they map back through Vertices to engine
            // indices before reading positions.
            int a = 3 * part.Vertices[part.Edges[2 * s]];
            int b = 3 * part.Vertices[part.Edges[2 * s + 1]];
            segments[s] = new global::Rhino.Geometry.Line(
                positions[a], positions[a + 1], positions[a + 2],
                positions[b], positions[b + 1], positions[b + 2]);
        }
        return MemberSolids.Runs(segments);
    }
}
