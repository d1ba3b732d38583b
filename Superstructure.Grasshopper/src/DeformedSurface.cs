using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

public sealed record DeformedSurface(
    string SurfaceId,
    MeshView Mesh,
    float[] DisplacementsM,
    double Scale,
    double MetresPerUnit,
    ModelVersion Version)
{
    public override string ToString() => "Deformed surface member";

    /// <summary>
    /// The surface's mesh at its displaced points, for preview.
    /// </summary>
    public Mesh PreviewMesh()
    {
        // A member absent from the mesh yields an empty block and so an empty mesh instead of
        // failing.
        var block = Mesh.Surfaces.FirstOrDefault(b => b.Owner == SurfaceId) ?? MeshBlock.Empty;
        Mesh mesh = RhinoGeometry.BlockMesh(
            MeshBlocks.Positions(Mesh, block, MetresPerUnit, DisplacementsM, Scale),
            block.Faces);
        mesh.Normals.ComputeNormals();
        return mesh;
    }

    /// <summary>
    /// The surface morphed by its displacement field. <c>null</c> when the member
    /// or its field is missing.
    /// </summary>
    public Brep? ExactSurface()
    {
        // The member is matched by its key's hex form; a key that fails to convert never matches.
        SurfaceSpec? surface = Version.Rows.Elements.SurfaceMembers
            .FirstOrDefault(s => EntityKey.TryHex(s.Key, out var hex) && hex == SurfaceId);

        if (surface is null)
        {
            return null;
        }

        // Null when the mesh holds no field for this surface.
        DisplacementField? field = DisplacementField.Of(Mesh, SurfaceId, DisplacementsM);
        return field is null
            ? null
            : DeformedGeometry.MorphedSurface(surface, field, Scale, MetresPerUnit);
    }
}
