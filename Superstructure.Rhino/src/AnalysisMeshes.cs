namespace Superstructure.Rhino;

using System.Linq;
using global::Rhino.Geometry;
using Superstructure.Contracts;

// The shaded surface meshes of a model, and its member lines, built from the model's own mesh view.
public static class AnalysisMeshes
{
    // One shaded surface from a position array and the faces that walk it. The normals are computed before the mesh is compacted.
    public static Mesh Shaded(float[] positions, int[] faces)
    {
        Mesh mesh = RhinoGeometry.BlockMesh(positions, faces, null, null);
        // Normals come from the faces as laid out before compaction; compacting first could drop
        // or renumber vertices they depend on.
        mesh.Normals.ComputeNormals();
        mesh.Compact();
        return mesh;
    }

    // One shaded surface per model surface, displaced by `displacementsM` times `amplification` where displacements are given.
    public static List<Mesh> Surfaces(MeshView mesh, double scale, float[]? displacementsM = null, double amplification = 1.0)
        => mesh.Surfaces.Select(part => Shaded(
            displacementsM is null ? Contracts.MeshBlocks.Positions(mesh, part, scale) : Contracts.MeshBlocks.Positions(mesh, part, scale, displacementsM, amplification),
            part.Faces)).ToList();

    // One line per model member, tagged with that member's owner, or with an empty tag where none is known.
    public static List<(string Tag, Polyline Line)> Lines(MeshView mesh, double scale)
    {
        float[] p = mesh.PositionsM;
        // Positions are metres in x, y, z triples, so node n starts at 3 * n; dividing by scale
        // gives model units, e.g. 2.5 m at a scale of 0.001 is 2500.
        Point3d At(int n) => new(p[(3 * n)] / scale, p[(3 * n) + 1] / scale, p[(3 * n) + 2] / scale);
        List<(string Tag, Polyline Line)> lines = new(mesh.MemberChains.Count);
        for (int m = 0; m < mesh.MemberChains.Count; m++)
        {
            int[] chain = mesh.MemberChains[m];
            Polyline line = new(chain.Length);
            foreach (int node in chain) { line.Add(At(node)); }

            // Owners may be fewer than chains; a chain past the end of the owner list is tagged
            // with an empty string rather than failing.
            lines.Add((m < mesh.MemberChainOwners.Count ? mesh.MemberChainOwners[m] : "", line));
        }

        return lines;
    }

}
