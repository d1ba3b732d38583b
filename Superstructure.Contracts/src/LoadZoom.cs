namespace Superstructure.Contracts;


/// <summary>The view at which a load is generated.</summary>
public enum LoadZoom
{
    /// <summary>
    /// Near is zero, so a default LoadZoom is the near view.
    /// </summary>
    Near = 0,
    Middle,
    Far,
}
