namespace Superstructure.Contracts;

/// <summary>
/// What one submit call actually did, numbered: whether a batch was sent, how many commands of
/// which kind it held, how long the answer took, and the refusal or reject when there was one.
/// </summary>
/// <param name="Sent">True iff a batch was actually sent this round (a <see cref="Refusal"/> or an empty result both leave this false, and the other counters at zero).</param>
/// <param name="Refusal">The reason the client refused the whole batch. Null otherwise.</param>
/// <param name="Warnings">Anything flagged for this call; the counts and kinds reflect only the kept commands.</param>
/// <param name="Commands">Count of commands actually sent. 0 when nothing was sent at all.</param>
/// <param name="Added">ADD commands among the kept ones.</param>
/// <param name="Updated">UPDATE commands among the kept ones.</param>
/// <param name="Removed">REMOVE commands among the kept ones.</param>
/// <param name="AckMs">Milliseconds from the send to the first response -- the reject's when <see cref="Reject"/> is non-null, otherwise the ack's. 0 when nothing was sent.</param>
/// <param name="Reject">The error the server refused with, or null.</param>
/// <param name="Kinds">The distinct kinds across the kept commands, each at most once. Empty when Sent is false.</param>
public sealed record SubmitReport(
    bool Sent, string? Refusal, IReadOnlyList<string> Warnings,
    int Commands, int Added, int Updated, int Removed,
    double AckMs, string? Reject, IReadOnlyList<string> Kinds)
{
    /// <summary>A call that produced nothing at all to report save its warnings.</summary>
    public static SubmitReport Nothing(IReadOnlyList<string> warnings) =>
        new(Sent: false, Refusal: null, Warnings: warnings,
            Commands: 0, Added: 0, Updated: 0, Removed: 0,
            AckMs: 0, Reject: null, Kinds: Array.Empty<string>());
}
