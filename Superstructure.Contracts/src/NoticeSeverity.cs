namespace Superstructure.Contracts;


/// <summary>A notice's severity.</summary>
public enum NoticeSeverity
{
    /// <summary>
    /// Warning is zero, so a default severity is a warning, not an error.
    /// </summary>
    Warning = 0,
    Error,
}
