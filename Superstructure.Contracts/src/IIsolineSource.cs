namespace Superstructure.Contracts;

/// <summary>Something isolines can be drawn from.</summary>
public interface IIsolineSource
{
    /// <summary>The key the isolines are kept under.</summary>
    object IsolineKey { get; }

    /// <summary>
    /// Isolines drawn at the given spacing, with cap given as their limit.
    /// </summary>
    IsolineSet Isolines(double spacing, int cap);
}
