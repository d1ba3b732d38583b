namespace Superstructure.Contracts;

/// <summary>Which kind of object a filter applies to.</summary>
public enum FilterKind
{
    /// <summary>
    /// LineMember is 0, the default of this enum.
    /// </summary>
    LineMember,
    SurfaceMember,
    Node,
    Support,
    Load,
}
