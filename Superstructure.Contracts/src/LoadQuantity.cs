namespace Superstructure.Contracts;


/// <summary>What a `LoadForce` asks the engine to generate.</summary>
public enum LoadQuantity
{
    /// <summary>
    /// Force is zero, so a default LoadQuantity generates a force.
    /// </summary>
    Force = 0,
    Moment,
    Movement,
}
