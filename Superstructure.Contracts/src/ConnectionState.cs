namespace Superstructure.Contracts;

/// <summary>
/// What the last connection attempt produced — pure data, so the decision of whether the session
/// is open can be tested without an application behind it. It is whether a version is *taken*,
/// not whether a working copy exists: that distinction moved the moment one version behind a
/// group held an editable definition of its own, which is what tore the connection down and
/// rebuilt it after the attach.
/// </summary>
public sealed record ConnectionState(
    bool Connected,
    string AppRelease,
    uint AppBuild,
    string Branch,
    bool Shared,
    string Error,
    string Notice = null)
{
    /// <summary>
    /// Every field besides the error is blank or zero, so a failed attempt reads as not connected,
    /// with no release, build or branch.
    /// </summary>
    public static ConnectionState Down(string error) => new(false, "", 0, "", false, error);

    /// <summary>
    /// The step text rides in Error, so a pending attempt also reads as not connected; only
    /// OnItsWay tells it apart from a failure.
    /// </summary>
    public static ConnectionState Coming(string step) => Down(step) with { OnItsWay = true };

    /// <summary>A connection attempt is running and has not reported back yet.</summary>
    public bool OnItsWay { get; init; }

    /// <summary>The structural API's advertised connection, for the panel's readout.</summary>
    public string Model { get; init; } = "";

    /// <summary>Where a command went — the control endpoint, or the file it was saved to.</summary>
    public string Endpoint { get; init; } = "";

    /// <summary>Where the model was saved. Empty when it was pushed to a live application.</summary>
    public string FilePath { get; init; } = "";

    /// <summary>The axis of a ByRefVersionsAndLocations application for which a taken version, if
    /// any, is reported. Empty when there is none — and that is what decides whether there is a
    /// branch at all to lose.</summary>
    public string Target { get; init; } = "";

    /// <summary>Whether that axis creates a model per version definition rather than a branch per
    /// version (Simulation does; Architecture does not).</summary>
    public bool BranchPerDefinition { get; init; }

    /// <summary>Whether the application versions definitions at all.</summary>
    public bool Versions { get; init; }

    /// <summary>Whether the taken document is a version's own branch.</summary>
    public bool BranchTaken { get; init; }

    /// <summary>Whether there is an editable copy to work on — the main model, or the taken
    /// version's branch working copy. This is what writes happen against.</summary>
    public bool WorkingCopy { get; init; }

    /// <summary>Whether the version around the taken document versions definitions in groups.</summary>
    public bool VersionsGroup { get; init; }

    /// <summary>What the loaded model was pulled from.</summary>
    public ModelTarget Source { get; init; }

    /// <summary>
    /// Left null unless set; readers must allow for no units having been reported.
    /// </summary>
    public SettingsSpec AppUnits { get; init; }

    /// <summary>The tick of the version the loaded model was pulled from — empty off a version.</summary>
    public string PulledTick { get; init; } = "";
}

/// <summary>What a request to load the model produced.</summary>
public sealed record PullReport(string Tick, bool Changed, string? Error = null)
{
    /// <summary>
    /// Error is what marks the failure, so passing null here would make Pulled report true for a
    /// report with an empty tick.
    /// </summary>
    public static PullReport Failed(string error) => new("", false, error);

    /// <summary>
    /// Success is judged only by Error being null, not by Changed or an empty tick; an empty error
    /// string still counts as a failure.
    /// </summary>
    public bool Pulled => Error is null;
}

/// <summary>What a request for the application's latest version produced — common to
/// Simulation and Architecture. <c>Main</c> is null when there is none.</summary>
public sealed record LatestReport(ModelVersion Main, bool Changed, string Error)
{
    /// <summary>
    /// Main is null here, the same as a successful lookup that found no version; only Error tells
    /// the two apart.
    /// </summary>
    public static LatestReport Failed(string error) => new(null, false, error);
}

/// <summary>What a request to push the model produced.</summary>
public sealed record SaveReport(string Where, int Commands, string? Error = null)
{
    /// <summary>
    /// As with pulls, a null error would make Saved true, here with zero commands and no location.
    /// </summary>
    public static SaveReport Failed(string error) => new("", 0, error);

    /// <summary>
    /// Only a null Error counts as saved; Commands may be zero on a successful save.
    /// </summary>
    public bool Saved => Error is null;
}
