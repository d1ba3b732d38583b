namespace Superstructure.Contracts;


/// <summary>What a load is applied over.</summary>
public enum LoadShape
{
    /// <summary>
    /// Point is zero, so a default LoadShape is a point load.
    /// </summary>
    Point = 0,
    Line,
    Area,
}
