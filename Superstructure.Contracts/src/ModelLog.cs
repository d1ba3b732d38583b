namespace Superstructure.Contracts;

/// <summary>
/// The lines a computation says to a person, in the model's log and on a page's note.
/// </summary>
public static class ModelLog
{
    /// <summary>
    /// WithStale compares lines to NoChanges, so this text must stay exactly what Of returns.
    /// </summary>
    public const string NoChanges = "No changes", NotUpdated = "Not updated";

    /// <summary>
    /// Why an option was not updated: refused, rejected, or without a model for its inputs.
    /// Null where it is current and has a version.
    /// </summary>
    public static (string Head, string Says)? WhyNotUpdated(OptionOutcome o) => o.Report.Refusal is not null
        ? ("Refused", o.Report.Refusal)
        : o.Report.Reject is not null
            ? ("Rejected", "The app rejected the changes: " + o.Report.Reject)
            : o.Current && o.Version is not null
                ? null
                : (NotUpdated,
                    "Not updated: there is no model for these inputs" + (o.Report.Warnings.Count > 0 ? "; see the warnings." : "."));

    /// <summary>
    /// What a changing command's note says: the update where anything was sent, NoChanges where nothing was and the
    /// device is connected, else NotUpdated — followed by the stale objects removed, if any.
    /// </summary>
    public static string Of(SubmitReport r, bool connected, int staleRemoved) =>
        WithStale(r.Sent
            ? Updated(r.Commands, r.Added, r.Updated, r.Removed, r.AckMs)
            : r.Commands == 0 && connected
                ? NoChanges
                : NotUpdated, staleRemoved);

    /// <summary>Says which release the app updated itself to.</summary>
    public static string AppUpdated(string release) => "Superstructure updated itself to " + release;

    /// <summary>What a model has been opened as.</summary>
    public static string Opened(ModelTarget target) => $"Opened {target} · main at its latest";

    /// <summary>
    /// The invariant culture keeps a dot for the decimal separator, so 12.34 prints as "12.3 ms" in
    /// any locale.
    /// </summary>
    public static string Updated(int changes, int added, int updated, int removed, double ms) =>
        $"{changes} {(changes == 1 ? "change" : "changes")} · {added} added, {updated} changed, {removed} removed · " + ms.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + " ms";

    /// <summary>
    /// One removed reads "1 object", otherwise "objects", zero included.
    /// </summary>
    public static string Stale(int removed) => $"{removed} {(removed == 1 ? "object" : "objects")} not in this file removed";

    /// <summary>The line followed by the stale objects removed first, where any were; the stale line alone in place of NoChanges.</summary>
    public static string WithStale(string line, int removed) =>
        removed > 0 ? line == NoChanges ? Stale(removed) : line + " · " + Stale(removed) + " first" : line;

    /// <summary>What a page says when there is no model: the reason given, with "Not solved" on the front.</summary>
    public static string NotSolved(string reason) => "Not solved · " + reason;

    /// <summary>The reason a program gives, as one sentence: uppercase first and a full stop at the end.</summary>
    public static string Sentence(string reason)
    {
        // Whitespace alone comes back as the empty string with no full stop.
        var s = reason.Trim();
        if (s.Length == 0) return s;
        // Only the first letter is raised; "beam failed" becomes "Beam failed." and the rest is
        // kept as given.
        s = char.ToUpperInvariant(s[0]) + s[1..];
        return s[^1] is '.' or '!' or '?' ? s : s + ".";
    }

    /// <summary>
    /// The lines a load standing said, each as its severity (Error, else Warning), its case and its text.
    /// </summary>
    public static IEnumerable<string> OfLoads(LoadStanding standing) =>
        standing.Said.Select(line => (line.Severity == NoticeSeverity.Error ? "Error" : "Warning") + " · " + line.Case + " · " + line.Text);
}
