namespace Superstructure.Contracts;

/// <summary>
/// What is said of a file that is a copy of an open one and could not be given a model of its own.
/// </summary>
public static class DocumentCopy
{
    /// <summary>
    /// Shown as a refusal, so WhyNotUpdated heads it "Refused".
    /// </summary>
    public const string Refusal =
        "this file is a copy of an open one and could not be given a model of its own; close the other file, then recompute";
}
