namespace Superstructure.Contracts;

/// <summary>
/// How an area load is carried: by tributary area, or one way.
/// </summary>
public enum AreaSpan
{
    /// <summary>
    /// Area loads go to members by tributary area.
    /// </summary>
    Tributary,
    /// <summary>
    /// Area loads span one way only.
    /// </summary>
    OneWay,
}
