using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>
/// A node with no load, fixity or section of its own.
/// </summary>
public sealed record NodeSpec(
    string Key,
    Vec3d Point)
{
    public string? Name { get; init; }
    public Arrival? At { get; init; }

    /// <summary>
    /// Provenance is kept in memory only; it is not serialised.
    /// </summary>
    [JsonIgnore]
    public ModelVersion Origin { get; init; }

    public override string ToString() => $"Node {Point}";
}
