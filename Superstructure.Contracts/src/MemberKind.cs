namespace Superstructure.Contracts;


/// <summary>What a member is, by its properties.</summary>
public enum MemberKind
{
    /// <summary>
    /// Beam is zero, so a default MemberKind reads as Beam.
    /// </summary>
    Beam = 0,
    Column,
    Brace,
    RigidLink,
}
