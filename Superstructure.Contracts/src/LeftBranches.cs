namespace Superstructure.Contracts;

/// <summary>The left-branch memory a Grasshopper component keeps: distinct, order-preserved, newline-separated.</summary>
public static class LeftBranches
{
    /// <summary>
    /// Every branch from a stored string, empties dropped and case-ordinal first occurrences
    /// kept in order.
    /// </summary>
    public static IReadOnlyList<string> Read(string? stored)
        => (stored ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Distinct(StringComparer.Ordinal)
            .ToList();

    /// <summary>
    /// The stored string with these branches appended — ignoring empty entries and repeats, so an
    /// interleaved delete→paste cycle can never lose a neighbour's branch.
    /// </summary>
    public static string Add(string? stored, IEnumerable<string> branches)
        => string.Join("\n", Read(stored).Concat(branches.Where(b => b.Length > 0)).Distinct(StringComparer.Ordinal));

    /// <summary>The stored string with this component's branches removed — the deletion half of the contract.</summary>
    public static string Forget(string? stored, Guid component)
        => string.Join("\n", Read(stored).Where(b => !OptionBranch.BelongsTo(b, component)));
}
