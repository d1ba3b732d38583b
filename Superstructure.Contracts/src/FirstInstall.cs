namespace Superstructure.Contracts;

/// <summary>
/// Where the one-time install are, shared by the wizard and the disabled default button.
/// <para>
/// A plugin admin cannot decline its own install, so "declined" is the same state as "run
/// it later": a not-installed message with the menu item on it and nothing in front of the
/// default parameter set.
/// </para>
/// </summary>
public enum FirstInstallStage
{
    /// <summary>Superstructure is installed; nothing to do.</summary>
    Installed,

    /// <summary>Not installed, and the wizard has not been asked to install.</summary>
    NotInstalled,

    /// <summary>The plugin's admin declined; the default button says so.</summary>
    Declined,

    /// <summary>
    /// A downloaded package that could not be installed: nothing in front of the default
    /// parameter set, the message is its own.
    /// </summary>
    Unavailable,

    /// <summary>
    /// Both count as Running, so the window keeps watching; neither can be started again (CanStart
    /// is false).
    /// </summary>
    Downloading,
    Installing,

    /// <summary>The install left it where it was.</summary>
    Failed,

    /// <summary>
    /// The package is on disk and the wizard asked to reuse it: stage it into the
    /// Updates folder, where the host's updater and the next launch both find it.
    /// </summary>
    Saving,

    /// <summary>Staged for the next launch; nothing is running now.</summary>
    Finished,
}

/// <summary>
/// What the first-install wizard's window says. These strings are part of the conversation with
/// the user, so the tests pin them.
/// </summary>
public sealed record FirstInstallState(
    FirstInstallStage Stage,
    string Step = "",
    double Progress = -1,
    string? Error = null)
{
    /// <summary>A download in progress (0..1), or a step without a number (&lt; 0).</summary>
    public double Progress { get; init; } = Progress;

    /// <summary>The wizard is working, so the window must be watching.</summary>
    public bool Running => Stage is FirstInstallStage.Downloading or FirstInstallStage.Installing;

    /// <summary>The wizard can be started from here.</summary>
    public bool CanStart => Stage is FirstInstallStage.NotInstalled or FirstInstallStage.Declined
        or FirstInstallStage.Failed;

    /// <summary>The program is on this machine, installed or staged for the next start.</summary>
    public bool HasProgram => Stage is FirstInstallStage.Installed or FirstInstallStage.Finished;
}

/// <summary>
/// These strings are matched by text elsewhere: SaysNotInstalled keys on the "Superstructure is not
/// installed" prefix, so rewording that prefix changes which messages it recognises.
/// </summary>
public static class FirstInstallText
{
    /// <summary>Title of the wizard and of its dialog questions.</summary>
    public const string Title = "Install Superstructure";

    /// <summary>The default button, when there is nothing else to decide.</summary>
    public const string Install = "Install";

    /// <summary>
    /// The wizard's other answer; choosing it leaves the stage where a later start is still
    /// offered.
    /// </summary>
    public const string NotNow = "Not now";

    /// <summary>What the user clicks to start the wizard again.</summary>
    public const string MenuItem = "Install Superstructure…";

    /// <summary>
    /// Begins differently from the component messages, so SaysNotInstalled does not match it.
    /// </summary>
    public const string Heading = "Superstructure is not installed yet";

    /// <summary>
    /// Shown under the heading; keep it one sentence pair, since Details follows it on its own
    /// line.
    /// </summary>
    public const string Prompt =
        "This Grasshopper plugin sends your definition to the Superstructure app, which runs the " +
        "analysis. Install it to use the plugin; it's free.";

    /// <summary>
    /// Offered once HasProgram is true, so the user reruns the solution rather than the wizard.
    /// </summary>
    public const string Recompute = "Superstructure is installed: recompute (F5)";

    /// <summary>The host launched; the user only has to restart Rhino.</summary>
    public const string InstalledButNotStarting =
        "Superstructure is installed; restart Rhino if it still does not start.";

    /// <summary>"N MB · installs for your user account only · no admin rights needed".</summary>
    public static string Details(long? bytes) => Capital(
        $"{(bytes is > 0 ? Size(bytes.Value) + " download · " : "")}" +
        "installs for your user account only · no admin rights needed");

    /// <summary>Sizes are MB all the way up: that is how the numbers are quoted in listings.</summary>
    public static string Size(long bytes)
    {
        // Decimal megabytes, not 1,048,576: 5,300,000 bytes reads "5.3 MB" and 123,456,789 reads
        // "123 MB".
        const double mb = 1_000_000.0;
        // Below 10 MB one decimal is kept, from 10 up it is rounded whole; invariant culture keeps
        // the dot on every locale.
        var mbs = bytes / mb;
        return mbs < 10
            ? $"{mbs.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)} MB"
            : $"{Math.Round(mbs).ToString("0", System.Globalization.CultureInfo.InvariantCulture)} MB";
    }

    /// <summary>The wizard's last line while it is working.</summary>
    public static string Progress(FirstInstallState s) => s.Stage switch
    {
        FirstInstallStage.Downloading => s.Progress >= 0
            ? $"Downloading Superstructure, {(int)(s.Progress * 100)} %"
            : "Downloading Superstructure",
        FirstInstallStage.Installing => "Installing Superstructure",
        _ => "" };

    /// <summary>
    /// What a component says while the install is not done, or null when there is nothing to say.
    /// </summary>
    public static string? Component(FirstInstallState s) => s.Stage switch
    {
        FirstInstallStage.NotInstalled or FirstInstallStage.Declined =>
            $"Superstructure is not installed. This plugin needs it: right-click Model and choose " +
            MenuItem,
        FirstInstallStage.Downloading => "Superstructure is not installed yet: downloading it" +
            (s.Progress >= 0 ? $", {(int)(s.Progress * 100)} %" : "")
            + ". Recompute (F5) once it is installed.",
        FirstInstallStage.Installing => "Superstructure is not installed yet: its installer is " +
            "open. Recompute (F5) once it has finished.",
        FirstInstallStage.Failed => $"Superstructure is not installed: {s.Error}. Right-click " +
            $"Model and choose {MenuItem} to try again.",
        FirstInstallStage.Unavailable =>
            Capital(s.Step),
        _ => null };

    /// <summary>
    /// Whether a component's message is one of the not-installed messages above.
    /// </summary>
    public static bool SaysNotInstalled(string message) =>
        message.StartsWith("Superstructure is not installed", StringComparison.Ordinal);

    /// <summary>
    /// Only the first character is raised; an empty string comes back unchanged, so an Unavailable
    /// state with no Step yields "".
    /// </summary>
    private static string Capital(string s) => s.Length == 0
        ? s : char.ToUpperInvariant(s[0]) + s[1..];
}
