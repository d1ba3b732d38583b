/*
 * Describes area pressure loads in two forms, one bound to a polygon and one bound to a surface
 * member, and converts between them. Of wraps a surface load as an area load with an empty
 * polygon, copying pattern, in-plane vector, offset and provenance. Attached rebuilds the surface
 * load from those same fields, so a round trip keeps them. On the area form the surface fields are
 * excluded from JSON, so only the polygon form is written.
 */
namespace Superstructure.Contracts;

using System.Text.Json.Serialization;

/// <summary>Area load: a pressure over an explicit polygon, or over a surface member when <see cref="Surface"/> is set.</summary>
public sealed record AreaLoadSpec(
    string Key,
    IReadOnlyList<Vec3d> Polygon,
    LoadCaseSpec Case,
    double Pressure)
{
    public AreaSpan Span { get; init; }
    /// <summary>
    /// Defaults to the +X axis when no span direction is given.
    /// </summary>
    public Vec3d SpanDirection { get; init; } = new(1, 0, 0);
    /// <summary>
    /// Defaults to pointing down along Z, (0, 0, -1).
    /// </summary>
    public Vec3d Direction { get; init; } = new(0, 0, -1);
    [JsonIgnore] public ModelVersion? Origin { get; init; }
    [JsonIgnore] public Arrival? At { get; init; }
    public override string ToString() => $"Area load {Loads.Kilo(Pressure)} kN/m², {Case.Name}";

    [JsonIgnore] public SurfaceSpec? Surface { get; init; }
    [JsonIgnore] public SurfacePattern Pattern { get; init; }
    [JsonIgnore] public Vec3d InPlane { get; init; }
    [JsonIgnore] public double OffsetM { get; init; }

    /// <summary>
    /// Null unless Surface is set. Otherwise a new SurfaceLoadSpec is built on each read, which
    /// drops Polygon, Span, SpanDirection and Direction.
    /// </summary>
    [JsonIgnore] public SurfaceLoadSpec? Attached => Surface is null
        ? null
        : new SurfaceLoadSpec(Key, Surface, Case, Pressure) { Pattern = Pattern, InPlane = InPlane, OffsetM = OffsetM, Origin = Origin, At = At };

    public static AreaLoadSpec Of(SurfaceLoadSpec s)
        => new(s.Key, Array.Empty<Vec3d>(), s.Case, s.Pressure)
        {
            Surface = s.Surface, Pattern = s.Pattern, InPlane = s.InPlane, OffsetM = s.OffsetM,
            Origin = s.Origin, At = s.At,
        };
}

/// <summary>Area load on a surface member.</summary>
public sealed record SurfaceLoadSpec(
    string Key,
    SurfaceSpec Surface,
    LoadCaseSpec Case,
    double Pressure)
{
    public SurfacePattern Pattern { get; init; }
    public Vec3d InPlane { get; init; }
    public double OffsetM { get; init; }
    [JsonIgnore] public ModelVersion? Origin { get; init; }
    [JsonIgnore] public Arrival? At { get; init; }
    public override string ToString() => $"Area load {Loads.Kilo(Pressure)} kN/m² on a surface member, {Case.Name}";
}
