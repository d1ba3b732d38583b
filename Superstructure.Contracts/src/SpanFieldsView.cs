namespace Superstructure.Contracts;

/// <summary>
/// Immutable span-wide view of a result's per-span members: <c>Case</c>,
/// <c>Quantity</c> and <c>Unit</c> identify it, <c>RangeMin</c> /
/// <c>RangeMax</c> hold its scalar range, <c>Members</c> the named-member
/// pieces. Enveloped instances also carry per-side ranges, read through
/// <see cref="Range"/>.
/// </summary>
public sealed record SpanFieldsView(
    string Case, string Quantity, string Unit,
    float RangeMin, float RangeMax, bool Magnitude,
    IReadOnlyDictionary<string, IReadOnlyList<SpanPiece>> Members)
{
    /// <summary>
    /// Defaults to false, and while false Range ignores both side ranges and returns (RangeMin,
    /// RangeMax) for every side.
    /// </summary>
    public bool Envelope { get; init; }
    public ResultPurpose Purpose { get; init; }
    /// <summary>
    /// The Max and Min sides' own ranges, used by <see cref="Range"/> when
    /// the instance is enveloped.
    /// </summary>
    public (float Minimum, float Maximum) MaxSideRange { get; init; }
    /// <summary>
    /// Both side ranges default to (0, 0), so an enveloped instance built without them reports (0,
    /// 0) for the Max or Min side.
    /// </summary>
    public (float Minimum, float Maximum) MinSideRange { get; init; }
    /// <summary>
    /// The combinations behind the envelope and each corner's value.
    /// Both start empty.
    /// </summary>
    public IReadOnlyList<string> CurveCombinations { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Corner keys compare ordinally and case-sensitively, unlike quantity names, so "A" and "a"
    /// are distinct corners.
    /// </summary>
    public IReadOnlyDictionary<string, string> Corners { get; init; } =
        new Dictionary<string, string>(StringComparer.Ordinal);

    /// <summary>
    /// The scalar range for the given side: the plain
    /// <c>(RangeMin, RangeMax)</c> unless enveloped, otherwise the Max or
    /// Min side's own range (any other reduction reads the plain range).
    /// </summary>
    public (float Minimum, float Maximum) Range(EnvelopeReduction side) =>
        !Envelope
            ? (RangeMin, RangeMax)
            : side switch { EnvelopeReduction.Max => MaxSideRange, EnvelopeReduction.Min => MinSideRange, _ => (RangeMin, RangeMax) };
}
