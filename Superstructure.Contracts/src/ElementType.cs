namespace Superstructure.Contracts;

/// <summary>The kind of a structural element.</summary>
public enum ElementType
{
    /// <summary>
    /// Beam is 0, the default of this enum.
    /// </summary>
    Beam,
    Column,
    Brace,
    Slab,
    Wall,
    Plate,
    RigidLink,
    DeepBeam,
}
