namespace Superstructure.Contracts;


/// <summary>Which results, mesh and label settings belong together.</summary>
public enum SurfaceKind
{
    /// <summary>
    /// Slab is zero, so a default SurfaceKind selects slab results.
    /// </summary>
    Slab = 0,
    Wall,
    Plate,
    DeepBeam,
}
