namespace Superstructure.Contracts;


/// <summary>How a slab spans.</summary>
public enum SlabSpan
{
    /// <summary>
    /// NotSet is zero, so a default SlabSpan means no span was chosen.
    /// </summary>
    NotSet = 0,
    TwoWay,
    OneWay,
}
