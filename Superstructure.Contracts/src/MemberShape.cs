namespace Superstructure.Contracts;


/// <summary>A member's geometry.</summary>
public enum MemberShape
{
    /// <summary>
    /// Straight is zero, so a default MemberShape is Straight, not Arc.
    /// </summary>
    Straight = 0,
    Arc,
}
