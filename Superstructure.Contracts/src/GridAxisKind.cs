namespace Superstructure.Contracts;

/// <summary>What a grid axis's value means.</summary>
public enum GridAxisKind
{
    /// <summary>
    /// X is 0, the default of this enum.
    /// </summary>
    X,
    Y,
    Level,
    Radius,
    Angle,
}
