namespace Superstructure.Contracts;


/// <summary>The results a line result can be read as.</summary>
public enum LineQuantity
{
    /// <summary>
    /// UMag is zero. The members are implicit, so reordering them shifts every stored value.
    /// </summary>
    UMag = 0,
    Ux,
    Uy,
    Uz,
    VonMises,
    Sigma,
    N,
    Vy,
    Vz,
    My,
    Mz,
    T,
}
