namespace Superstructure.Contracts;

/// <summary>
/// One drawable solid piece: a member segment's extrusion (or a void piece's carve
/// tool), the piece's outline and holes, and the path it is extruded along from
/// <see cref="PathStart"/> to <see cref="PathEnd"/>, with <see cref="Up"/> orienting the
/// outline. <see cref="OffsetY"/> and <see cref="OffsetZ"/> are the outline's offset where
/// it differs.
/// </summary>
public sealed record SolidPiece(
    string MemberId,
    string SectionId,
    string? Designation,
    bool Surface,
    Vec3d PathStart,
    Vec3d PathEnd,
    Vec3d Up,
    IReadOnlyList<SectionEdge> Outer,
    IReadOnlyList<IReadOnlyList<SectionEdge>> Holes)
{
    /// <summary>
    /// The segment's position in its member — 0 for the one at the member's start, counting
    /// up; 0 for a beam's only element.
    /// </summary>
    public int Segment { get; init; }

    /// <summary>
    /// The vertical offset, in metres, from the segment's frame; 0 where there is none.
    /// </summary>
    public double OffsetY { get; init; }

    /// <summary>
    /// The horizontal offset; see <see cref="OffsetY"/>.
    /// </summary>
    public double OffsetZ { get; init; }
}
