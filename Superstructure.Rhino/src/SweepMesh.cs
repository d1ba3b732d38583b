using Superstructure.Contracts;
using SMesh = global::Rhino.Geometry.Mesh;
using Line = global::Rhino.Geometry.Line;

namespace Superstructure.Rhino;

/// <summary>A sweep-built Rhino mesh and a live view of its deformed edges.</summary>
public sealed class SweepMesh(SectionSweep sweep)
{
    /// <summary>
    /// Vertex ranges are split once per sweep, one part per processor, and reused by every call to
    /// Moved.
    /// </summary>
    private readonly IReadOnlyList<(int First, int Count)> _parts = sweep.Parts(Environment.ProcessorCount);

    public SectionSweep Sweep { get; } = sweep;
    /// <summary>Wireframe segments along the sweep's edges, rewritten by each <see cref="Moved"/>.</summary>
    public Line[] Lines { get; } = new Line[sweep.Edges.Length / 2];

    /// <summary>A fresh mesh displaced by <paramref name="model"/> at <paramref name="scale"/> and
    /// <paramref name="metresPerUnit"/>, with <see cref="Lines"/> set to its moved edges.</summary>
    public unsafe SMesh Moved(DeformedModel model, double scale, double metresPerUnit)
    {
        var n = Sweep.VertexCount;
        return RhinoGeometry.BlockMesh(n, Sweep.Faces, null, withNormals: true, (v, normals) =>
        {
            // Each part writes only its own vertex range, so the parallel displacement needs no
            // locking.
            Parallel.For(0, _parts.Count, p => Sweep.Displace(model, scale, metresPerUnit,
                    new((void*)v, 3 * n), new((void*)normals, 3 * n), _parts[p].First, _parts[p].Count));

            // The edge pass runs after displacement has finished, so the lines read the moved
            // positions.
            var at = (float*)v;
            var edges = Sweep.Edges;
            var lines = Lines;
            Parallel.For(0, Environment.ProcessorCount, part =>
            {
                // Long arithmetic keeps Length times part from overflowing int; the parts tile
                // 0..Length with no gaps, e.g. 10 lines on 4 processors gives 0-2, 2-5, 5-7, 7-10.
                int start = (int)((long)lines.Length * part / Environment.ProcessorCount),
                    end = (int)((long)lines.Length * (part + 1) / Environment.ProcessorCount);
                for (int k = start; k < end; k++)
                {
                    // Edges hold vertex index pairs, and each vertex is three floats, hence the
                    // factor of three.
                    int a = 3 * edges[2 * k], b = 3 * edges[2 * k + 1];
                    lines[k] = new(at[a], at[a + 1], at[a + 2], at[b], at[b + 1], at[b + 2]);
                }
            });
        });
    }
}
