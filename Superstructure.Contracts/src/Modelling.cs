/*
 * Immutable record contracts for modelled framings and masses, whose init-only settings start from
 * shared default instances. A mass's solid count, generated framings and generated blocks are left
 * out of its JSON form.
 */
namespace Superstructure.Contracts;

using System.Text.Json.Serialization;

/// <summary>
/// A framing is a key plus its corner points. Its text form depends only on its Details.
/// </summary>
public sealed record FramingSpec(string Key, IReadOnlyList<Vec3d> Corners)
{
	public SectionSpec? Section { get; init; }
	public FramingDetails Details { get; init; } = FramingDetails.Default;
	public bool Generated { get; init; }
	public Arrival? At { get; init; }
	public override string ToString() => $"Framing, {Details.Describe()}";
}

/// Shared colours of the modelling views.
public static class ModellingColours
{
	public static readonly Rgb Gridline  = new(0.650f, 0.667f, 0.702f);
	public static readonly Rgb Framing   = new(0.3529412f, 0.37254903f, 0.4117647f);
	public static readonly Rgb Mass      = new(0.353f, 0.380f, 0.439f);
	/// <summary>
	/// Void cutters reuse the Mass colour instance, so both always draw in the same colour.
	/// </summary>
	public static Rgb VoidCutter => Mass;
}

/// A mass made of prisms and solids: a plain one, or a void cutter.
public sealed record MassSpec(string Key, IReadOnlyList<Prism> Prisms)
{
	public SectionSpec? SlabSection { get; init; }
	public SectionSpec? ColumnSection { get; init; }
	public SectionSpec? BeamSection { get; init; }
	public SectionSpec? SecondarySection { get; init; }
	public FramingDetails Framing { get; init; } = FramingDetails.Default;
	public MassDetails Details { get; init; } = MassDetails.Default;
	public bool VoidCutter { get; init; }
	public IReadOnlyList<SolidMesh>? Solids { get; init; }
	/// <summary>
	/// SolidCount is derived and so is not serialized. It adds prisms and extra solids, with null
	/// Solids counting as zero: 3 prisms and 2 solids give 5.
	/// </summary>
	[JsonIgnore]
	public int SolidCount => Prisms.Count + (Solids?.Count ?? 0);
	/// <summary>
	/// Generated framings and blocks are skipped in JSON and default to empty lists.
	/// </summary>
	[JsonIgnore]
	public IReadOnlyList<FramingSpec> GeneratedFramings { get; init; } = Array.Empty<FramingSpec>();
	[JsonIgnore]
	public IReadOnlyList<BlockSpec> GeneratedBlocks { get; init; } = Array.Empty<BlockSpec>();
	public IReadOnlyList<string>? PrismIds { get; init; }
	public Arrival? At { get; init; }
	/// <summary>
	/// A void cutter's text ignores its name and sections. A plain mass appends ", framed" only
	/// when SecondarySection is set, giving for example: Mass, 2 solids, framed "Core".
	/// </summary>
	public override string ToString() => VoidCutter
		? $"Void cutter mass, {SolidCount} solids"
		: $"Mass, {SolidCount} solids{(SecondarySection != null ? ", framed" : "")}{(Details.Name != null ? " \"" + Details.Name + "\"" : "")}";
}

public sealed record MassDetails
{
	/// <summary>
	/// Base supports are on unless a mass turns them off.
	/// </summary>
	public bool BaseSupports { get; init; } = true;
	public IReadOnlyList<GridlineSpec> ExcludedLevels { get; init; } = Array.Empty<GridlineSpec>();
	public IReadOnlyList<Vec3d> ExcludedIntersections { get; init; } = Array.Empty<Vec3d>();
	public IReadOnlyList<GridSeriesSpec> UnsupportedGrids { get; init; } = Array.Empty<GridSeriesSpec>();
	public MemberReleases ColumnReleases { get; init; } = MemberReleases.Fixed;
	public MemberReleases BeamReleases { get; init; } = MemberReleases.Fixed;
	public string? Name { get; init; }

	public override string ToString() => Name == null ? "Mass details" : "Mass details \"" + Name + "\"";

	public static readonly MassDetails Default = new();
}
