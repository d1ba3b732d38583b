namespace Superstructure.Contracts;


/// <summary>The symbol a support is drawn with.</summary>
public enum SupportGlyph
{
    /// <summary>
    /// Pinned is zero, so a default SupportGlyph draws the pinned symbol.
    /// </summary>
    Pinned = 0,
    Fixed,
    Roller,
    Other,
}
