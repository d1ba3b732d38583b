using Superstructure.Contracts;
using SMesh = global::Rhino.Geometry.Mesh;
using SBrep = global::Rhino.Geometry.Brep;

namespace Superstructure.Rhino;

/// <summary>A surface member on the deformed mesh, with the per-vertex displacements that
/// move it. <see cref="PreviewMesh"/> draws the displaced mesh; <see cref="ExactSurface"/>
/// morphs the member's own surface by the same displacements.</summary>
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
    /// Falls back to an empty block when no block on the mesh is owned by this surface, so the
    /// preview is still built.
    /// </summary>
    public SMesh PreviewMesh() => DeformedGeometry.SurfaceMesh(Mesh,
        Mesh.Surfaces.FirstOrDefault(b => b.Owner == SurfaceId) ?? Superstructure.Contracts.MeshBlock.Empty,
        DisplacementsM, Scale, MetresPerUnit);

    public SBrep? ExactSurface()
    {
        // Returns null when no surface member's key parses to this id, or when the mesh holds no
        // displacements for it.
        if (Version.Rows.Elements.SurfaceMembers.FirstOrDefault(s =>
                EntityKey.TryHex(s.Key, out var id) && id == SurfaceId) is not { } surface)
            return null;
        return DisplacementField.Of(Mesh, SurfaceId, DisplacementsM) is { } field ? DeformedGeometry.MorphedSurface(surface, field, Scale, MetresPerUnit) : null;
    }
}
