/*
 * Bundles the element lists read for one version into one immutable record: eight positional lists
 * with an optional Error, plus more lists and a tolerance set through init properties. A failed
 * read has all lists empty and Error set.
 */
namespace Superstructure.Contracts;

public sealed record VersionElements(
    IReadOnlyList<MemberSpec> LineMembers,
    IReadOnlyList<SurfaceSpec> SurfaceMembers,
    IReadOnlyList<NodeSpec> Nodes,
    IReadOnlyList<SupportSpec> Supports,
    IReadOnlyList<EdgeSupportSpec> EdgeSupports,
    IReadOnlyList<object> Loads,
    IReadOnlyList<SectionSpec> Sections,
    IReadOnlyList<MaterialSpec> Materials,
    string? Error = null)
{
    /// <summary>
    /// Builds a result callers can iterate without null checks: every positional list is an empty
    /// array, Error holds the message, and the init lists keep their empty defaults.
    /// </summary>
    public static VersionElements Failed(string error)
    {
        return new VersionElements(
            Array.Empty<MemberSpec>(),
            Array.Empty<SurfaceSpec>(),
            Array.Empty<NodeSpec>(),
            Array.Empty<SupportSpec>(),
            Array.Empty<EdgeSupportSpec>(),
            Array.Empty<object>(),
            Array.Empty<SectionSpec>(),
            Array.Empty<MaterialSpec>(),
            error);
    }

    /// <summary>
    /// The constructor never sets these lists, so each defaults to an empty array unless an
    /// initializer supplies one.
    /// </summary>
    public IReadOnlyList<ElasticFoundationSpec> ElasticFoundations { get; init; } = Array.Empty<ElasticFoundationSpec>();
    public IReadOnlyList<VoidCutterSpec> VoidCutters { get; init; } = Array.Empty<VoidCutterSpec>();
    public IReadOnlyList<GridSeriesSpec> GridSeries { get; init; } = Array.Empty<GridSeriesSpec>();
    public IReadOnlyList<GridlineSpec> Gridlines { get; init; } = Array.Empty<GridlineSpec>();
    public IReadOnlyList<MassSpec> Masses { get; init; } = Array.Empty<MassSpec>();
    public IReadOnlyList<FramingSpec> Framings { get; init; } = Array.Empty<FramingSpec>();
    public IReadOnlyList<BlockSpec> Blocks { get; init; } = Array.Empty<BlockSpec>();
    public IReadOnlyList<LoadCaseSpec> Cases { get; init; } = Array.Empty<LoadCaseSpec>();
    public IReadOnlyList<CombinationSpec> Combinations { get; init; } = Array.Empty<CombinationSpec>();

    /// <summary>
    /// No default, so this stays null unless set.
    /// </summary>
    public double? SnapToleranceM { get; init; }
}
