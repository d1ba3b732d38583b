namespace Superstructure.Contracts;

/// <summary>
/// The build number out of a binary's informational version -- the digits after <c>+build.</c>,
/// up to the next dot -- in one place, so every caller agrees about where the number is.
/// </summary>
public static class BuildNumber
{
    /// <summary>
    /// 0 for anything a release stamp wouldn't take (null, no <c>+build.</c> part, or no number
    /// after it).
    /// </summary>
    public static uint Of(string? informationalVersion)
    {
        if (informationalVersion is null)
        {
            return 0;
        }
        // Ordinal so the match never depends on the current culture; a miss covers stamps without
        // a build part, e.g. "1.2.0".
        var at = informationalVersion.IndexOf("+build.", StringComparison.Ordinal);
        if (at < 0)
        {
            return 0;
        }
        // More dotted parts may follow the number, so cut at the next dot.
        var rest = informationalVersion[(at + 7)..];
        var dot = rest.IndexOf('.');
        if (dot >= 0)
        {
            rest = rest[..dot];
        }
        // An empty or non-numeric rest, or one past uint range, yields 0; "1.2.0+build.417.a1b"
        // gives 417.
        return uint.TryParse(rest, out var build) ? build : 0;
    }
}
