namespace Superstructure.Contracts;

/// <summary>
/// Which value of a set of combinations is drawn.
/// </summary>
public enum EnvelopeReduction
{
    /// <summary>The one whose absolute value is greatest, drawn at its own sign.</summary>
    Worst,

    /// <summary>The greatest.</summary>
    Max,

    /// <summary>The least.</summary>
    Min,
}
