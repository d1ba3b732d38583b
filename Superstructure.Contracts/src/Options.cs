namespace Superstructure.Contracts;

using System.Text.Json;

/// <summary>
/// Writing the same model under several sets of assumptions. Every piece of an
/// assumption (mesh size, mesh kind, limiting violation, subdivision) lives on
/// the model, so an assumption is an ORDINARY COMMIT carrying a different piece,
/// and the history branches by itself. The branch name and the path carry no
/// model state at all; they group the commits and name the choice.
/// </summary>
public sealed record OptionRequest(string Path, Definition Definition, bool Fork = false);

/// <summary>
/// Current and StaleRemoved are init-only extras set after the submit; a new outcome defaults to
/// not current with zero removed.
/// </summary>
public sealed record OptionOutcome(string Path, string Branch, SubmitReport Report, ModelVersion Version)
{
    public bool Current { get; init; }
    public int StaleRemoved { get; init; }
}

/// <summary>
/// One moment in time for a branch: a name for those working with it, and where
/// it stands. Revisions are metadata beside the record, not inside it, exactly
/// as Git keeps its tags apart from its objects; so naming one never changes a
/// hash, and the same kernel run derives the same calculation either way.
/// <para>
/// The Version is the pin: a revision stores the one number that exists (the
/// Apr-1 seed has nothing else) and the reader lists are built from the
/// revision of origin onward. This is what keeps naming a release out of the
/// hashes, which a list on the record would put there.
/// </para>
/// </summary>
public sealed record Revision(
    string Name, RevisionLabel Kind, string Version, string? Tick, DateTimeOffset? Made,
    string? Author)
{
    /// <summary>
    /// Prints the version before the name, e.g. "3.1 Tender".
    /// </summary>
    public override string ToString() => Version + " " + Name;
}

public sealed record Collaborator(string Name, int Changes)
{
    /// <summary>
    /// Singular only at exactly one: "Ana (1 change)", "Ana (0 changes)", "Ana (2 changes)".
    /// </summary>
    public override string ToString() => $"{Name} ({Changes} {(Changes == 1 ? "change" : "changes")})";
}
