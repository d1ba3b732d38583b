namespace Superstructure.Contracts;

/// <summary>
/// One named branch of a model on a shared server, as the child of a model in the tree.
/// <paramref name="ActiveSessions"/> counts the branch's sessions, <paramref name="Latched"/>
/// marks a latched branch, and <paramref name="Merged"/> marks a merged branch.
/// </summary>
public sealed record ServerBranchInfo(string Name, uint ActiveSessions, bool Latched, bool Merged);

/// <summary>
/// One model hosted by a shared server — a node of the model tree (its branches nest beneath it).
/// <paramref name="ActiveSessions"/> is the model-wide total;
/// <paramref name="Branches"/> breaks it down by branch — empty when the model did not answer
/// (<see cref="BranchesError"/> carries why).
/// </summary>
public sealed record ServerModelInfo(string Name, bool IsDefault, bool Available,
	uint ActiveSessions, IReadOnlyList<ServerBranchInfo> Branches, string? BranchesError);

/// <summary>What a shared server hosts — the companion to <see cref="ModelTarget"/>.
/// <see cref="Error"/> is set when the server could not be queried.</summary>
public sealed record ServerModelList(string Endpoint, IReadOnlyList<ServerModelInfo> Models, string? Error)
{
	/// <summary>The unreachable shape: no models, with the error.</summary>
	public static ServerModelList Failed(string endpoint, string error) => new(endpoint, [], error);
}
