namespace Superstructure.Contracts;

/// <summary>
/// A member: a vertex run under a <see cref="MemberShape"/> and a
/// <see cref="MemberKind"/>, with one section. Topology and geometry only.
/// </summary>
public sealed record MemberSpec(
	string Key,
	IReadOnlyList<Vec3d> Vertices,
	MemberShape Shape,
	MemberKind Kind,
	SectionSpec Section)
{
	/// <summary>A straight member from vertex to vertex.</summary>
	public MemberSpec(string key, Vec3d a, Vec3d b, MemberKind kind, SectionSpec section)
		: this(key, new[] { a, b }, MemberShape.Straight, kind, section) { }

	/// <summary>The first vertex.</summary>
	public Vec3d A => Vertices[0];

	/// <summary>The last vertex.</summary>
	public Vec3d B => Vertices[^1];

	/// <summary>
	/// The member's own local z axis, when one is given.
	/// </summary>
	public Vec3d? LocalZ { get; init; }

	/// <summary>
	/// Rotation about the member axis, in radians.
	/// </summary>
	public double AngleRad { get; init; }

	/// <summary>
	/// The member's length in metres, as <see cref="LineGeometry"/> measures it.
	/// </summary>
	public double LengthM => LineGeometry.Length(this);

	/// <summary>
	/// Whether the member type is chosen automatically.
	/// </summary>
	public bool TypeAuto { get; init; }

	/// <summary>
	/// Whether the section is chosen automatically.
	/// </summary>
	public bool SectionAuto { get; init; }

	/// <summary>
	/// The member's translation off the line, metres.
	/// </summary>
	public Vec3d OffsetM { get; init; }

	/// <summary>
	/// The section point the member is placed on, before <see cref="OffsetM"/>.
	/// </summary>
	public ReferencePointKind ReferencePoint { get; init; }

	/// <summary>
	/// Cable stability choice.
	/// </summary>
	public StabilityChoice Stability { get; init; }

	/// <summary>
	/// Cable span mode.
	/// </summary>
	public SpanModeChoice SpanMode { get; init; }

	/// <summary>Precamber in metres.</summary>
	public double PrecamberM { get; init; }

	/// <summary>
	/// Releases at the first vertex.
	/// </summary>
	public Releases ReleasesA { get; init; } = Releases.None;

	/// <summary>Releases at the last vertex: <see cref="ReleasesA"/>'s counterpart.</summary>
	public Releases ReleasesB { get; init; } = Releases.None;

	/// <summary>
	/// The name the file gives the frame, when it gives one.
	/// </summary>
	public string? Name { get; init; }

	/// <summary>
	/// The member's own arrival, when it has one; null when it has none.
	/// </summary>
	public Arrival? At { get; init; }

	/// <summary>
	/// The application's own id for this member; null for a member without one.
	/// </summary>
	public string? AppId { get; init; }

	/// <summary>
	/// The model version this member was loaded from. Never serialized.
	/// </summary>
	[System.Text.Json.Serialization.JsonIgnore]
	public ModelVersion? Origin { get; init; }

	/// <summary>Kind, length, arc or segment count, and section.</summary>
	public override string ToString() =>
		$"{Kind} {LengthM:0.###} m"
		+ (Shape == MemberShape.Arc ? " arc" : Vertices.Count > 2 ? $", {Vertices.Count - 1} segments" : "")
		+ (Section is not null ? " " + Section.DisplayName : "");
}
