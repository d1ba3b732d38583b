namespace Superstructure.Contracts;


/// <summary>The physical quantity a value is measured in.</summary>
public enum Quantity
{
    /// <summary>
    /// None is zero, so a default Quantity carries no unit. Later members take implicit numbers, so
    /// keep their order.
    /// </summary>
    None = 0,
    Length,
    Force,
    Moment,
    Stress,
    Displacement,
    SectionLength,
    Angle,
    Density,
    ForcePerLength,
    Pressure,
    MomentPerLength,
    MomentPerAngle,
}
