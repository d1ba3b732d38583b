/*
 * Describes a load case by key, name and kind; SelfWeight uses the optional factor when set and
 * otherwise the kind's default from LoadCases.
 */
using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

public sealed record LoadCaseSpec(string Key, string Name, LoadCaseKind Kind)
{
    public ImposedCategory Category { get; init; }

    public double? SelfWeightFactor { get; init; }

    [JsonIgnore]
    public double SelfWeight => SelfWeightFactor
        ?? LoadCases.DefaultSelfWeight(Kind);

    [JsonIgnore]
    public ModelVersion? Origin { get; init; }

    public override string ToString()
    {
        return $"{Name} ({Choices.LoadCaseKind.Plain(Kind)})";
    }
}
