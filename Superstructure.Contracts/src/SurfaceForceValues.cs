namespace Superstructure.Contracts;

using System.Runtime.CompilerServices;

/// <summary>
/// What reading the surface fields makes: the quantities' arrays and the positions of the surface
/// members' meshes, block by block.
/// </summary>
/// <param name="Values">the shown quantities, one block of one array per surface member</param>
/// <param name="Positions">the positions of each surface member's mesh, scaled by the model's metres per unit</param>
public sealed record SurfaceForceValues(IReadOnlyList<float[][]> Values, IReadOnlyList<float[]> Positions)
{
    /// <summary>In order: the membrane forces x, y, xy, the shears, then the bending moments likewise.</summary>
    public static readonly SurfaceQuantity[] Shown =
    [
        SurfaceQuantity.Nxx, SurfaceQuantity.Nyy, SurfaceQuantity.Nxy,
        SurfaceQuantity.Qx, SurfaceQuantity.Qy,
        SurfaceQuantity.Mxx, SurfaceQuantity.Myy, SurfaceQuantity.Mxy,
    ];

    /// <summary>Records the asks the reading needs.</summary>
    public static void Ask(ResultAsker asker, ModelVersion handle, Guid id,
        IReadOnlyList<string> ids, ResultCaseAsk chosen)
    {
        asker.Want(handle, id, ResultWant.SurfaceArrays,
            string.Join(",", Shown.Select(q => ResultQuantities.Surfaces[q].Key)), ids, chosen);
    }

    /// <summary>
    /// From the mesh and the surface arrays: every shown quantity the solve holds, per its block and
    /// in its shown unit; null, with a note, when there is nothing to show.
    /// </summary>
    public static SurfaceForceValues Read(ResultsView results, ResultSelection chosen,
        double metresPerUnit, ResultUnits units, List<ResultNote> notes)
    {
        // This exits early only when a mesh is present and has no surfaces. A missing mesh falls
        // through to the per-quantity reads, which report why.
        if (results.Mesh is { } meshView && meshView.Surfaces is { Count: 0 })
        {
            notes.Add(ResultNote.Warning("No surface members", "The model has no surface members."));
            return null;
        }
        var arrays = ResultCaseInput.ArraysKey(chosen);
        var values = new List<float[][]>(Shown.Length);
        MeshView mesh = null;
        foreach (var quantity in Shown)
        {
            var source = SurfaceFields.Read(results, arrays,
                ResultQuantities.Surfaces[quantity].Key, units, out var missing);
            if (source is null)
            {
                notes.Add(missing.Warning
                    ? ResultNote.Warning("No such field", missing.Why)
                    : ResultNote.Remark("Not in yet", missing.Why));
                // A solved model lacking this one quantity: the others are still shown.
                if (results.Mesh is not null && results.Arrays.ContainsKey(arrays)) { values.Add(null); continue; }
                // Without a mesh or arrays for this case, no quantity can be shown, so the whole
                // reading stops at the first miss.
                return null;
            }
            // Positions are built from the mesh of the last quantity read.
            mesh = source.Mesh;
            values.Add([.. mesh.Surfaces.Select(s =>
                ResultUnits.Show(MeshBlocks.Values(s, source.Field.Values), source.Unit))]);
        }
        // Reached only when every quantity was skipped as null.
        if (mesh is null) return null;
        // This checks again on the mesh that came with the fields, since the early check covers
        // only the results' own mesh.
        if (mesh.Surfaces.Count == 0)
        {
            notes.Add(ResultNote.Warning("No surface members", "The model has no surface members."));
            return null;
        }
        return new SurfaceForceValues(values,
            [.. mesh.Surfaces.Select(s => MeshBlocks.Positions(mesh, s, metresPerUnit))]);
    }
}
