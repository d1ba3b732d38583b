namespace Superstructure.Contracts;

/// <summary>Which quantity a diagram shows.</summary>
public enum DiagramQuantity
{
    /// <summary>
    /// Reactions are shown at supports, not along members.
    /// </summary>
    Reactions,
    N,
    Vy,
    Vz,
    My,
    Mz,
    T,
}
