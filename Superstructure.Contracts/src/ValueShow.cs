namespace Superstructure.Contracts;


/// <summary>Which points along a line a value is reported at. `All` reports every point, `Interval` every Nth.</summary>
public enum ValueShow
{
    /// <summary>
    /// Peaks is zero, so a default ValueShow reports at peaks.
    /// </summary>
    Peaks = 0,
    Turns,
    Interval,
    All,
}
