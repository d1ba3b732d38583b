/*
 * Immutable records carry one set of solve results to readers, plus a request that names either a
 * single load case or the envelope. ResultsView holds per-key result tables and envelope summary
 * values, and offers a shared Empty value for when no results exist.
 */
namespace Superstructure.Contracts;

using System.Text.Json;

public sealed record CrossSectionsView(ulong Fingerprint, IReadOnlyList<SolidPiece> Pieces);

public sealed record ResultsView(
    string Tick, bool Current,
    IReadOnlyList<CaseInfo> Cases, IReadOnlyList<NodeInfo> Nodes,
    IReadOnlyDictionary<string, IReadOnlyList<Deflection>> Deflections,
    IReadOnlyDictionary<string, IReadOnlyList<ReactionRow>> Reactions,
    IReadOnlyDictionary<string, IReadOnlyList<MemberForceRow>> MemberForces,
    IReadOnlyDictionary<string, IReadOnlyList<EnvelopeStationRow>> EnvelopeStations,
    MeshView? Mesh, IReadOnlyDictionary<string, MeshArraysView> Arrays,
    double EnvelopePeakM, string? EnvelopePeakNode, string? EnvelopeGovernor,
    int CombinationsFolded, int CombinationsTotal,
    CrossSectionsView? CrossSections = null)
{
    /// <summary>
    /// These properties sit outside the positional list, so a caller that omits them gets an empty
    /// collection rather than null.
    /// </summary>
    public IReadOnlyDictionary<string, BeamShapesView> BeamShapes { get; init; }
        = new Dictionary<string, BeamShapesView>();

    public IReadOnlyList<EnvelopeNodeRow> EnvelopeNodes { get; init; } = Array.Empty<EnvelopeNodeRow>();

    public IReadOnlyList<EnvelopeReactionRow> EnvelopeReactions { get; init; } = Array.Empty<EnvelopeReactionRow>();

    public string? EnvelopeGovernorId { get; init; }

    /// <summary>
    /// Stays at -1 unless a caller sets it, so Empty always reports -1.
    /// </summary>
    public int Edition { get; init; } = -1;

    public IReadOnlyDictionary<string, IReadOnlyDictionary<string, SpanFieldsView>> SpanFields { get; init; }
        = new Dictionary<string, IReadOnlyDictionary<string, SpanFieldsView>>();

    public IReadOnlyList<StandingLine> SolveSaid { get; init; } = Array.Empty<StandingLine>();

    /// <summary>
    /// One shared instance with an empty Tick, Current false, zero counts and every nullable field
    /// null; all collections are empty.
    /// </summary>
    public static readonly ResultsView Empty = new(
        Tick: "",
        Current: false,
        Cases: Array.Empty<CaseInfo>(),
        Nodes: Array.Empty<NodeInfo>(),
        Deflections: new Dictionary<string, IReadOnlyList<Deflection>>(),
        Reactions: new Dictionary<string, IReadOnlyList<ReactionRow>>(),
        MemberForces: new Dictionary<string, IReadOnlyList<MemberForceRow>>(),
        EnvelopeStations: new Dictionary<string, IReadOnlyList<EnvelopeStationRow>>(),
        Mesh: null,
        Arrays: new Dictionary<string, MeshArraysView>(),
        EnvelopePeakM: 0,
        EnvelopePeakNode: null,
        EnvelopeGovernor: null,
        CombinationsFolded: 0,
        CombinationsTotal: 0,
        CrossSections: null);
}

public sealed record ResultCaseAsk(string? CaseId, bool Envelope)
{
    /// <summary>
    /// With Envelope set, any chosen case is ignored and CaseId is null. Otherwise CaseId comes
    /// from s.Case, so it is also null when no case is selected.
    /// </summary>
    public static ResultCaseAsk Of(ResultSelection s) =>
        s.Envelope ? new ResultCaseAsk(null, Envelope: true) : new ResultCaseAsk(s.Case?.Id, Envelope: false);
}
