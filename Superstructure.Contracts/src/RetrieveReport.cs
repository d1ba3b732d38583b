namespace Superstructure.Contracts;

/// <summary>
/// What retrieve() gave you: the version it retrieved, its number and its label, or the error where it failed.
/// </summary>
public sealed record RetrieveReport(ModelVersion? Version, string VersionNumber, string Label, string? Error = null)
{
    /// <summary>
    /// Version number and label are empty on failure, never null.
    /// </summary>
    public static RetrieveReport Failed(string error) => new(null, "", "", error);
}
