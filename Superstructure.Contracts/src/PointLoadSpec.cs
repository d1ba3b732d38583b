/*
 * Describes a force and moment applied under a load case at an optional point; More is written to
 * JSON only when non-null, while Whole, Origin and At are never serialized.
 */
using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

public sealed record PointLoadSpec(string Key, Vec3d? Point, LoadCaseSpec Case, Vec3d Force)
{
    public Vec3d Moment { get; init; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyList<Vec3d>? More { get; init; }

    [JsonIgnore]
    public PointLoadSpec? Whole { get; init; }

    [JsonIgnore]
    public ModelVersion? Origin { get; init; }

    [JsonIgnore]
    public Arrival? At { get; init; }

    public override string ToString()
    {
        return $"Point load {Loads.Kilo(Force.Length)} kN, {Case.Name}";
    }
}
