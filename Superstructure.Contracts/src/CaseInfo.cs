namespace Superstructure.Contracts;

/// <summary>
/// One measurement case: its id, its name, whether it is a combination, and its grouping,
/// row number and declared purposes.
/// </summary>
/// <param name="Id">The case bits, as text.</param>
/// <param name="Name">The case's display name.</param>
/// <param name="IsCombination">True for a combination case.</param>
public sealed record CaseInfo(string Id, string Name, bool IsCombination)
{
    /// <summary>Which group this case belongs to.</summary>
    public ResultGroup Group { get; init; }

    /// <summary>This case's row number.</summary>
    public int Number { get; init; }

    /// <summary>What this case is for -- empty for a case with no special purpose at all.</summary>
    public IReadOnlyList<ResultPurpose> Purposes { get; init; } = Array.Empty<ResultPurpose>();
}
