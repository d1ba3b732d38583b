namespace Superstructure.Contracts;

/// <summary>
/// What is asked of retrieve(): an option, or — Option left null — the revision given.
/// </summary>
public sealed record RetrieveAsk(string? Option, RevisionAsk? Revision)
{
    /// <summary>
    /// A blank option is held as null, which makes the ask fall back to its revision.
    /// </summary>
    public static RetrieveAsk OptionAt(string option) =>
        new(string.IsNullOrWhiteSpace(option) ? null : option.Trim(), null);

    /// <summary>
    /// The key in Key below joins null parts as empty text, so a null Text and an empty Text give
    /// the same key.
    /// </summary>
    public static RetrieveAsk RevisionOf(RevisionAsk revision) => new(null, revision);

    /// <summary>Whether a revision is asked for that is zero changes back.</summary>
    public bool KeepsThePoint =>
        Revision is not null
        && Revision.Steps == 0;

    /// <summary>The key of this ask for a given model version: branch, tick, option and revision.</summary>
    public string Key(ModelVersion from) =>
        $"{from.Branch}|{from.Tick}|{Option}|{Revision?.Text}|{Revision?.Steps}";
}
