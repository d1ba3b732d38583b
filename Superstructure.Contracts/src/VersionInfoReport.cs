namespace Superstructure.Contracts;

/// <summary>
/// What app.versions gave you: the revisions, the options, the collaborators, the source, what is still unread,
/// and the error where nothing could be read.
/// </summary>
public sealed record VersionInfoReport(
    IReadOnlyList<Revision> Revisions,
    IReadOnlyList<string> Options,
    IReadOnlyList<Collaborator> Collaborators,
    string Source,
    IReadOnlyList<string> Unread,
    string? Error = null
) { public static VersionInfoReport Failed(string error) => new([], [], [], "", [], error); }
