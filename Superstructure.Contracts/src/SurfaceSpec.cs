using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>
/// One analysis surface: polygon, type, section and openings, plus the shell/meshing settings.
/// Stable Key is the round-trip identity.
/// </summary>
public sealed record SurfaceSpec(
    string Key,
    IReadOnlyList<Vec3d> Vertices,
    SurfaceKind Kind,
    SectionSpec? Section = null,
    IReadOnlyList<IReadOnlyList<Vec3d>>? Openings = null)
{
    /// <summary>
    /// When true the Kind is treated as chosen automatically rather than fixed by the caller.
    /// </summary>
    public bool TypeAuto { get; init; }
    public double OffsetM { get; init; }

    // Null = let GSA choose.
    public double? MeshSizeM { get; init; }
    /// <summary>
    /// Null leaves the meshing method unset, like a null mesh size.
    /// </summary>
    public MeshMethod? MeshMethod { get; init; }

    // The stability choice, as data on the part rather than a table the write reads.
    public StabilityChoice Stability { get; init; }

    // How the span becomes a direction.
    public SpanModeChoice SpanMode { get; init; }
    /// <summary>The span belonging to <see cref="SpanMode"/>.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public SlabSpan Span { get; init; }

    /// <summary>The span direction, in radians from the element axis; 0 is the axis itself.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public double SpanAngleRad { get; init; }

    /// <summary>An ellipse part: Vertices carry the polyline approximation of the outline.</summary>
    public bool Ellipse { get; init; }
    /// <summary>
    /// Defaults to an empty list, so a surface built without it never reads null here, though an
    /// init can still set null.
    /// </summary>
    public IReadOnlyList<int>? EllipseOpenings { get; init; } = Array.Empty<int>();

    public string? Name { get; init; }
    /// <summary>When the part went in; null for a part not in the written order.</summary>
    public Arrival? At { get; init; }

    /// <summary>
    /// Optional external identity; Key stays the round-trip identity.
    /// </summary>
    public string? AppId { get; init; }
    /// <summary>Provenance: which add wrote this surface. Off the wire.</summary>
    [JsonIgnore]
    public ModelVersion Origin { get; init; }

    /// <summary>
    /// An ellipse omits the corner count because its vertices are only an approximation; openings
    /// and section appear only when present.
    /// </summary>
    public override string ToString() =>
        $"{Kind}{(Ellipse ? ", an ellipse" : $" with {Vertices.Count} corners")}"
        + $"{(Openings is { Count: > 0 } ? $", {Openings.Count} openings" : "")}"
        + $"{(Section is not null ? " " + Section.DisplayName : "")}";
}
