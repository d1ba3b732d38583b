using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>
/// A boundary reaction at the node at Point (metres). <see cref="SupportFixity"/> names what is
/// blocked; <see cref="RestraintRelease"/> is what is released of it.
/// </summary>
public sealed record SupportSpec(
    string Key,
    Vec3d Point,
    SupportFixity Fixity)
{
    /// <summary>
    /// Omitted from JSON when null, so a support with nothing released writes no restraint field.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public RestraintRelease? Restraint { get; init; }

    /// <summary>Local plane of the support release. Null = default plane.</summary>
    public SupportPlane? Plane { get; init; }

    public string? Name { get; init; }
    public Arrival? At { get; init; }

    /// <summary>
    /// Provenance stays in memory only and is not serialised.
    /// </summary>
    [JsonIgnore]
    public ModelVersion Origin { get; init; }

    /// <summary>
    /// Display text comes from Supports.Describe so support wording stays in one place.
    /// </summary>
    public override string ToString() => Supports.Describe(this);
}
