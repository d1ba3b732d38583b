/*
 * Holds a load combination as parallel lists of load cases and factors, which Terms pairs up and
 * DisplayName and ToString render as text.
 */
using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

public sealed record CombinationTerm(LoadCaseSpec Case, double Factor);

public sealed record CombinationSpec(
    string Key,
    string? Name,
    CombinationKind Kind,
    IReadOnlyList<LoadCaseSpec> Cases,
    IReadOnlyList<double> Factors)
{
    public string? Nickname { get; init; }

    public bool Generated { get; init; }

    [JsonIgnore]
    public ModelVersion? Origin { get; init; }

    /// <summary>
    /// Zip stops at the shorter list, so unmatched cases or factors are dropped, and each read
    /// builds a new list.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<CombinationTerm> Terms => Cases
        .Zip(Factors, (c, f) => new CombinationTerm(c, f))
        .ToList();

    /// <summary>
    /// Without a Name, factors 1.35 and 1.5 on cases Dead and Live give "1.35 Dead + 1.5 Live",
    /// with factors formatted invariantly to at most two decimals.
    /// </summary>
    [JsonIgnore]
    public string DisplayName => Name
        ?? (Terms.Count == 0
            ? "Combination"
            : string.Join(" + ",
                Terms.Select(t => $"{t.Factor.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)} {t.Case.Name}")));

    public override string ToString()
    {
        return $"{DisplayName} ({Choices.CombinationKind.Plain(Kind)})";
    }
}
