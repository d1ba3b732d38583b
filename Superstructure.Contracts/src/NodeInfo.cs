namespace Superstructure.Contracts;

/// <summary>
/// One synchronized node and its position.
/// </summary>
/// <param name="Id">The node's id.</param>
/// <param name="PositionM">The node's position, in metres.</param>
public sealed record NodeInfo(string Id, Vec3d PositionM);
