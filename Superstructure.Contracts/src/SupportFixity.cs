namespace Superstructure.Contracts;


/// <summary>How a support restrains its node.</summary>
public enum SupportFixity
{
    /// <summary>
    /// Pinned is zero, so a default SupportFixity is Pinned. Custom is declared last.
    /// </summary>
    Pinned = 0,
    Fixed,
    RollerX,
    RollerY,
    RollerZ,
    Custom,
}
