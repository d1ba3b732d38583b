using System.Text.Json.Serialization;
namespace Superstructure.Contracts;
/// What a member or plate is made of, as the engineer sees it here.
///
/// The named fields are the informative core, the same values every backend reads whatever
/// it computes natively. <see cref="Origin"/> is the attribution read off a real model (see
/// <see cref="ModelVersion"/>); <see cref="Name"/> is a name the engineer gave a bespoke
/// material, absent for a catalogue grade.
public sealed record MaterialSpec(string Key, MaterialKind Kind, string Grade, MaterialPropertiesSpec Properties = null)
{
    /// <summary>Which version the values read off; null when they are the defaults.</summary>
    [JsonIgnore] public ModelVersion Origin { get; init; }

    /// <summary>What the engineer calls a bespoke material; null for a catalogue grade, which is its own name.</summary>
    public string Name { get; init; }

    /// <summary>
    /// The name to type where this reads: a catalogue grade is its own, a bespoke one is
    /// what its author called it (falling back to its grade only if it was left unnamed),
    /// and "Bespoke material" when there is neither.
    /// </summary>
    public string DisplayName => Name ?? (Grade.Length > 0 ? Grade : "Bespoke material");

    /// <summary>How it is narrated: its name, never its record's shape.</summary>
    public override string ToString() => DisplayName;
}
