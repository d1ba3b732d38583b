namespace Superstructure.Contracts;


/// <summary>Whether the automatically generated stability cases are included.</summary>
public enum StabilityChoice
{
    /// <summary>
    /// Auto is zero, so a choice that was never set leaves inclusion on Auto.
    /// </summary>
    Auto = 0,
    Included,
    Excluded,
}
