/*
 * Builds the metadata keys that structural data is stored under. Each key starts with "Structural"
 * and adds further parts, and some keys are marked transformable so their values move with the
 * geometry. Fixed keys are static readonly fields. Load, dimension and diagram keys are built per
 * call from a string, and IsLoadValue reverses the load builders. Lists at the end group the keys
 * each kind of output writes, and SupportValues uses SupportWritten to choose which stale keys to
 * remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper2.Data.Meta;

namespace Superstructure.Grasshopper2;

/// <summary>
///   The MetaName keys the Structural components read and write. A dimension key is derived from its
///   proto field name.
/// </summary>
public static class StructuralNames
{
	/// <summary>
	/// First part of every key. SupportValues.Carries compares against the literal "Structural", so
	/// the two must stay equal.
	/// </summary>
	private const string Root = "Structural";

	/// <summary>
	/// The collection expression puts Root before the given parts; Plain("Span", "Angle", "rad")
	/// gives the parts Structural, Span, Angle, rad.
	/// </summary>
	private static MetaName Plain(params string[] parts) => new([Root, ..parts]);

	// Transformable keeps the name with a piece that moves, so its datum rides a transform.
	private static MetaName Follows(params string[] parts) => Plain(parts).MakeTransformable();

	/// <summary>Key of a dimension field, CLR name by its proto spelling: thickness_mm is Thickness.</summary>
	public static MetaName Dimension(string protoField)
	{
		// A field without the "_mm" suffix gives a null key, so callers must handle null. The
		// comparison is ordinal and case-sensitive.
		if (!protoField.EndsWith("_mm", StringComparison.Ordinal))
			return null;

		// Strips "_mm", splits on underscores and capitalises each word: "thickness_mm" gives
		// "Thickness" and "flange_width_mm" gives "FlangeWidth". RemoveEmptyEntries drops the
		// empty pieces left by doubled or leading underscores, so w[0] always exists.
		var clr = string.Concat(protoField[..^"_mm".Length]
			.Split('_', StringSplitOptions.RemoveEmptyEntries)
			.Select(static w => char.ToUpperInvariant(w[0]) + w[1..]));

		// Dimension keys sit under Section, beside SectionName and the other section keys, and end
		// with the unit part "mm".
		return Plain("Section", clr, "mm");
	}

	/// <summary>The carry key of a span load's datum on <paramref name="key"/> (its bare load_key).</summary>
	public static MetaName LoadStart(string key) => Follows("Load", key, "Start");
	public static MetaName LoadEnd(string key) => Follows("Load", key, "End");
	public static MetaName LoadAt(string key) => Follows("Load", key, "At");
	/// <summary>
	/// The three axis builders, like the ones above, make four-part transformable keys: root, Load,
	/// the load key, and a suffix that IsLoadValue checks.
	/// </summary>
	public static MetaName LoadAxisX(string key) => Follows("Load", key, "X");
	public static MetaName LoadAxisY(string key) => Follows("Load", key, "Y");
	public static MetaName LoadAxisZ(string key) => Follows("Load", key, "Z");

	/// <summary>
	///   Whether <paramref name="name"/> is one of a span load's datum keys, and if so its bare
	///   load_key.
	/// </summary>
	public static bool IsLoadValue(MetaName name, out string key)
	{
		// The out parameter must be set before any return, so a false result leaves key empty.
		key = "";

		// A load key has exactly four parts and must be transformable, so a plain key with the
		// same parts is rejected. LoadAt("q1") passes here and returns "q1".
		if (name.Count != 4 || !name.IsTransformable || name[0] != Root || name[1] != "Load")
			return false;

		// This suffix set must match the six Load builders; a new builder needs its suffix added
		// here or IsLoadValue will reject it.
		if (name[3] is not ("Start" or "End" or "At" or "X" or "Y" or "Z"))
			return false;

		key = name[2];
		return true;
	}

	// A diagram's peak in the given unit: one key a side, so a peak each way survives.
	public static MetaName DiagramMax(string unit) => Plain("Diagram", "Max", unit);
	/// <summary>
	/// Max and Min differ only in the third part, so both peaks can be stored side by side.
	/// DiagramMax("kNm") gives Structural, Diagram, Max, kNm.
	/// </summary>
	public static MetaName DiagramMin(string unit) => Plain("Diagram", "Min", unit);

	/// <summary>
	/// Of these member keys only LocalZ is transformable, so the local axis turns with the member
	/// while offsets and angles stay as stored numbers.
	/// </summary>
	public static readonly MetaName
	Type = Plain("Type"),
	Angle = Plain("Angle", "rad"),
	OffsetY = Plain("Offset", "Y", "mm"),
	OffsetZ = Plain("Offset", "Z", "mm"),
	ReleaseStart = Plain("Release", "Start"),
	ReleaseEnd = Plain("Release", "End"),
	Precamber = Plain("Precamber", "mm"),
	Name = Plain("Name"),
	ReferencePoint = Plain("ReferencePoint"),
	StabilityMember = Plain("StabilityMember"),
	SlsSpanMode = Plain("SlsSpanMode"),
	LocalZ = Follows("LocalZ");

	public static readonly MetaName
	Section = Plain("Section"),
	SectionName = Plain("Section", "Name"),
	SectionProfile = Plain("Section", "Profile"),
	SectionCategory = Plain("Section", "Category");

	public static readonly MetaName
	MaterialGrade = Plain("Material", "Grade"),
	MaterialType = Plain("Material", "Type");

	/// <summary>
	/// Thickness is built through Dimension, so it equals the key Dimension returns for
	/// "thickness_mm" at run time.
	/// </summary>
	public static readonly MetaName
	Thickness = Dimension("thickness_mm"),
	MeshSize = Plain("Mesh", "Size", "mm"),
	MeshMethod = Plain("Mesh", "Method");

	/// <summary>
	/// SpanDirection, Normal and PieceMove follow transforms, while Span, Loads and PieceId keep
	/// their values unchanged.
	/// </summary>
	public static readonly MetaName
	Span = Plain("Span"),
	SpanAngle = Plain("Span", "Angle", "rad"),
	SpanDirection = Follows("Span", "Direction"),
	Normal = Follows("Normal"),
	Loads = Plain("Loads"),
	PieceId = Plain("Piece", "Id"),
	PieceMove = Follows("Piece", "Move");

	/// <summary>
	/// Only the Rhino plane key is transformable. The base key and the two angle keys, one in
	/// radians and one in degrees, are plain; SupportValues reads the radian key first.
	/// </summary>
	public static readonly MetaName
	SupportRestraint = Plain("Support", "Restraint"),
	SupportDirections = Plain("Support", "Restraint", "Directions"),
	SupportName = Plain("Support", "Name"),
	SupportPlane = Follows("Support", "Plane"),
	SupportPlaneBase = Plain("Support", "Plane", "Base"),
	SupportPlaneAngle = Plain("Support", "Plane", "Angle", "rad"),
	SupportPlaneAngleDeg = Plain("Support", "Plane", "Angle", "deg");

	public static readonly MetaName NodeName = Plain("Node", "Name");

	/// <summary>
	/// Bounds and modules carry "mm" as their last part; subdivision counts have no unit part.
	/// </summary>
	public static readonly MetaName
	GridSeriesName = Plain("GridSeries", "Name"),
	GridSeriesRadial = Plain("GridSeries", "Radial"),
	GridSeriesMinX = Plain("GridSeries", "Bounds", "MinX", "mm"),
	GridSeriesMaxX = Plain("GridSeries", "Bounds", "MaxX", "mm"),
	GridSeriesMinY = Plain("GridSeries", "Bounds", "MinY", "mm"),
	GridSeriesMaxY = Plain("GridSeries", "Bounds", "MaxY", "mm"),
	GridSeriesModuleX = Plain("GridSeries", "Module", "X", "mm"),
	GridSeriesSubdivisionsX = Plain("GridSeries", "Subdivisions", "X"),
	GridSeriesModuleY = Plain("GridSeries", "Module", "Y", "mm"),
	GridSeriesSubdivisionsY = Plain("GridSeries", "Subdivisions", "Y");

	public static readonly MetaName
	GridlineLabel = Plain("Gridline", "Label"),
	GridlineSeries = Plain("Gridline", "Series");

	public static readonly MetaName
	FramingSection = Plain("Framing", "Section"),
	FramingCount = Plain("Framing", "Count"),
	FramingMaxSpacing = Plain("Framing", "MaxSpacing", "mm"),
	FramingFlip = Plain("Framing", "Flip"),
	FramingEdgeBeams = Plain("Framing", "EdgeBeams"),
	FramingType = Plain("Framing", "Type");

	public static readonly MetaName
	MassName = Plain("Mass", "Name"),
	MassSlabSection = Plain("Mass", "SlabSection"),
	MassColumnSection = Plain("Mass", "ColumnSection"),
	MassPrimaryBeams = Plain("Mass", "PrimaryBeams"),
	MassSecondaryBeams = Plain("Mass", "SecondaryBeams"),
	MassFraming = Plain("Mass", "Framing"),
	MassDetails = Plain("Mass", "Details");

	public static readonly MetaName
	VoidCutterCuts = Plain("VoidCutter", "Cuts"),
	VoidCutterName = Plain("VoidCutter", "Name");

	public static readonly MetaName
	Diagram = Plain("Diagram"),
	DiagramQuantity = Plain("Diagram", "Quantity"),
	DiagramUnit = Plain("Diagram", "Unit");

	public static readonly MetaName
	IsolineLevel = Plain("Isoline", "Level"),
	IsolineUnit = Plain("Isoline", "Unit");

	/// <summary>The keys a structural member carries.</summary>
	public static readonly IReadOnlyList<MetaName> Written = [
		Type, Angle, OffsetY, OffsetZ,
		ReleaseStart, ReleaseEnd, Precamber,
		Name, LocalZ, ReferencePoint, StabilityMember,
		SlsSpanMode, Section, SectionName, SectionProfile, SectionCategory,
		MaterialGrade, MaterialType, Thickness, MeshSize, MeshMethod,
		Normal, Span, SpanAngle, SpanDirection, StandardNames.Physics.Material, StandardNames.Physics.Density,
	];

	/// <summary>The keys the GridSeries outputs carry.</summary>
	public static readonly IReadOnlyList<MetaName> GridSeriesWritten = [
		GridSeriesName, GridSeriesRadial, GridSeriesMinX, GridSeriesMaxX,
		GridSeriesMinY, GridSeriesMaxY, GridSeriesModuleX, GridSeriesSubdivisionsX,
		GridSeriesModuleY, GridSeriesSubdivisionsY,
	];

	/// <summary>
	/// Static initialisers run in textual order, so each list must stay below the fields it names.
	/// A list moved above them would hold null entries.
	/// </summary>
	public static readonly IReadOnlyList<MetaName> GridlineWritten = [GridlineLabel, GridlineSeries];

	public static readonly IReadOnlyList<MetaName> FramingWritten = [
		FramingSection, FramingCount, FramingMaxSpacing, FramingFlip, FramingEdgeBeams, FramingType,
	];

	public static readonly IReadOnlyList<MetaName> MassWritten = [
		MassName, MassSlabSection, MassColumnSection,
		MassPrimaryBeams, MassSecondaryBeams, MassFraming, MassDetails,
	];

	public static readonly IReadOnlyList<MetaName> VoidCutterWritten = [VoidCutterCuts, VoidCutterName];

	/// <summary>The modelling kinds, each with its own keys.</summary>
	public static readonly IReadOnlyList<string> ModellingKinds = [
		"GridSeries", "Gridline", "Framing", "Mass", "VoidCutter",
	];

	/// <summary>The keys a support writes on a Point.</summary>
	public static readonly IReadOnlyList<MetaName> SupportWritten = [
		SupportRestraint, SupportDirections, SupportName,
		SupportPlane, SupportPlaneBase, SupportPlaneAngle, SupportPlaneAngleDeg,
		StandardNames.Display.Symbol,
	];
}
