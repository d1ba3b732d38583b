namespace Superstructure.Contracts;


/// <summary>How a surface is loaded.</summary>
public enum SurfacePattern
{
    /// <summary>A uniform load over the surface.</summary>
    Uniform = 0,

    /// <summary>A hydrostatic load, one way over the whole surface.</summary>
    Hydrostatic,
}
