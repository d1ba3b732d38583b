namespace Superstructure.Contracts;


/// <summary>Which way a `LoadForce` points.</summary>
public enum LoadAxes
{
    /// <summary>
    /// Global is zero, so a default LoadAxes points along the global axes.
    /// </summary>
    Global = 0,
    Projected,
    Local,
}
