namespace Superstructure.Contracts;

/// <summary>Its end releases.</summary>
/// <param name="A">At the member's start; `None` is rigidly framed.</param>
/// <param name="B">At the end.</param>
public sealed record MemberReleases(Releases A, Releases B)
{
    /// <summary>
    /// Both ends released with None, so the member is rigidly framed at each end.
    /// </summary>
    public static readonly MemberReleases Fixed = new(Releases.None, Releases.None);
    public override string ToString() => $"Start: {A.Name}, End: {B.Name}";
}
