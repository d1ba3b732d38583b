namespace Superstructure.Contracts;

/// <summary>
/// The framing details a plan carries: how many beams or how far apart, whether they are
/// flipped, edge beams, the beam type and its releases.
/// </summary>
public sealed record FramingDetails
{
    /// <summary>
    /// Kept equal to the MaxSpacingM initialiser; change both together.
    /// </summary>
    public const double DefaultMaxSpacingM = 2d;

    /// <summary>
    /// Shared instance, which the init-only record keeps unchanged; use "with" to build variants.
    /// </summary>
    public static readonly FramingDetails Default = new();

    /// <summary>How many beams fill the span; unset reads <see cref="MaxSpacingM"/>.</summary>
    public int? Count { get; init; }

    /// <summary>Without <see cref="Count"/>, beams 2 m apart by default.</summary>
    public double MaxSpacingM { get; init; } = 2.0;
    /// <summary>
    /// Only adds ", flipped" to Describe; nothing else reads it here.
    /// </summary>
    public bool Flip { get; init; }
    public bool EdgeBeams { get; init; }

    /// <summary>
    /// Beam unless set; Describe does not mention it.
    /// </summary>
    public MemberKind Type { get; init; } = MemberKind.Beam;

    /// <summary>Releases of the framing members; <see cref="MemberReleases.Fixed"/> (no releases)
    /// by default. A precast panel plan releases the members against rotation about their own
    /// axis only: the supports take the flexure but not the torsion (spec §17).</summary>
    public MemberReleases Releases { get; init; } = MemberReleases.Fixed;

    /// <summary>The framing in words (§19.2).</summary>
    public string Describe() =>
        $"{(Count is { } c ? $"{c} beams" : $"at most {MaxSpacingM:0.###} m apart")}{(Flip ? ", flipped" : "")}{(EdgeBeams ? ", edge beams" : "")}";

    /// <summary>
    /// Describe yields a lower-case fragment such as "3 beams, edge beams" and Texts.Sentence turns
    /// it into the sentence.
    /// </summary>
    public override string ToString() => Texts.Sentence(Describe());
}
