namespace Superstructure.Contracts;

/// <summary>The colour scale: plain, signed, or a utilisation ratio.</summary>
public enum ColourAxis
{
    /// <summary>
    /// Plain colour scale, with no sign or ratio.
    /// </summary>
    Plain,
    Signed,
    Utilisation
}
