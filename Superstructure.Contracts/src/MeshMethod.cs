namespace Superstructure.Contracts;


/// <summary>How a surface load is subdivided onto its surfaces.</summary>
public enum MeshMethod
{
    /// <summary>One subdivision count per side.</summary>
    Uniform = 0,

    /// <summary>A maximum edge length, subdivided further where the surface changes direction.</summary>
    Adaptive,
}
