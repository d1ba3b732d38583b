namespace Superstructure.Contracts;


/// <summary>Carries onto every member a section creates.</summary>
public enum SpanModeChoice
{
    /// <summary>
    /// Auto is zero, so a choice that was never set falls back to Auto.
    /// </summary>
    Auto = 0,
    Cantilever,
    NotChecked,
}
