using System.Collections.Generic;
using System.Text.Json.Serialization;
namespace Superstructure.Contracts;
/// <summary>A line load along a member, from Start to End as fractions of its length. Start 0, End 1 is the whole member.</summary>
public sealed record LineLoadSpec(
    string Key, MemberSpec Member, LoadCaseSpec Case, Vec3d Force)
{
    /// <summary>
    /// When set, this is the force at End. InSurfaces and Of copy it both ways.
    /// </summary>
    public Vec3d? ForceEnd { get; init; }

    public double Start { get; init; }

    /// <summary>
    /// Start defaults to 0 and End to 1, so a load built with neither set covers the whole member.
    /// InSurfaces and Of do not carry Start, End, Moment, MomentEnd or OffsetM across, so those
    /// fall back to their defaults in the converted record.
    /// </summary>
    public double End { get; init; } = 1;

    public LoadAxes Axes { get; init; }

    public Vec3d? Moment { get; init; }

    public Vec3d? MomentEnd { get; init; }

    public Vec3d OffsetM { get; init; }

    /// <summary>The source version this load was read from, or null if new. Nothing serializes it.</summary>
    [JsonIgnore] public ModelVersion? Origin { get; init; }

    /// <summary>The scenario and step this load entered at, or null if it is in the committed model. Nothing serializes it.</summary>
    [JsonIgnore] public Arrival? At { get; init; }

    /// <summary>
    /// The summary shows only the magnitude of Force. Direction, ForceEnd and any polyline are not
    /// shown.
    /// </summary>
    public override string ToString() => $"Line load {Loads.Kilo(Force.Length)} kN/m, {Case.Name}";

    /// <summary>The polyline of a free line load carried by this type, which then has a null Member; null for a load on a member.</summary>
    [JsonIgnore] public IReadOnlyList<Vec3d>? Polyline { get; init; }

    /// <summary>This load as a free line load if it carries a polyline; null otherwise.</summary>
    [JsonIgnore] public SurfaceLineLoadSpec? InSurfaces
        => Polyline == null ? null
        : new SurfaceLineLoadSpec(Key, Polyline, Case, Force) { ForceEnd = ForceEnd, Axes = Axes, Origin = Origin, At = At };

    /// <summary>Wraps a free line load as a LineLoadSpec without a member, keeping its polyline.</summary>
    public static LineLoadSpec Of(SurfaceLineLoadSpec s) => new(s.Key, null!, s.Case, s.Force) { Polyline = s.Polyline, ForceEnd = s.ForceEnd, Axes = s.Axes, Origin = s.Origin, At = s.At };
}

/// <summary>A line load along a free polyline rather than a member.</summary>
public sealed record SurfaceLineLoadSpec(
    string Key, IReadOnlyList<Vec3d> Polyline, LoadCaseSpec Case, Vec3d Force)
{
    public Vec3d? ForceEnd { get; init; }

    /// <summary>
    /// Axes is left out of the JSON when it holds the enum's default value. Reading the JSON back
    /// gives that same default, so the value survives a round trip.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public LoadAxes Axes { get; init; }

    /// <summary>As LineLoadSpec.Origin.</summary>
    [JsonIgnore] public ModelVersion? Origin { get; init; }

    /// <summary>As LineLoadSpec.At.</summary>
    [JsonIgnore] public Arrival? At { get; init; }

    public override string ToString() => $"Free line load {Loads.Kilo(Force.Length)} kN/m, {Case.Name}";
}

/// <summary>A point load on a member, at Position along it. Force and Moment are in newtons and newton-metres.</summary>
public sealed record MemberPointLoadSpec(
    string Key, MemberSpec Member, LoadCaseSpec Case, double Position, Vec3d Force)
{
    /// <summary>
    /// Moment is not nullable here, unlike on LineLoadSpec, so an unset moment is the zero vector.
    /// </summary>
    public Vec3d Moment { get; init; }

    public Vec3d OffsetM { get; init; }

    /// <summary>The source version this load was read from, or null if new. Nothing serializes it.</summary>
    [JsonIgnore] public ModelVersion? Origin { get; init; }

    /// <summary>The scenario and step this load entered at, or null for a committed one. Nothing serializes it.</summary>
    [JsonIgnore] public Arrival? At { get; init; }

    /// <summary>
    /// Position prints with up to three decimals, so 0.12345 shows as 0.123 and 0.5 as 0.5.
    /// </summary>
    public override string ToString() => $"Member point load {Loads.Kilo(Force.Length)} kN at {Position:0.###}, {Case.Name}";
}
