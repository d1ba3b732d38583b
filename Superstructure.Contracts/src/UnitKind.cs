namespace Superstructure.Contracts;


/// <summary>The fixed unit kinds the app's project units map onto.</summary>
public enum UnitKind
{
    /// <summary>
    /// Displacement is zero. The values are implicit, so keep this order stable.
    /// </summary>
    Displacement = 0,
    Force,
    Moment,
    Stress,
    ForcePerMetre,
    MomentPerMetre,
    Angle,
}
