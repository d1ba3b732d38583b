using System.Runtime.InteropServices;

namespace Superstructure.Core;

/// <summary>
/// One operating system's name for the same thing: where the Superstructure app is installed there,
/// what the file on its feed is called, how that feed is told apart from every other platform's,
/// how the file becomes something that runs, and what that something is.
///
/// Windows and macOS differ in more than which executable: Rhino is <c>Rhino.exe</c> on one and
/// <c>Rhinoceros</c> on the other, and the app is installed under a different folder on each.
/// All of that lives here.
/// </summary>
public sealed record AppPlatform(
    string Name,              // "Windows", "macOS"
    string Channel,           // the feed's track: "windows-snapshot", "macos-arm64-snapshot"
    string ManifestName,      // that track's manifest
    string InstallRoot,       // where the app is installed on this platform
    string AppPath,           // the executable that is launched
    AppPlatform.Step Install, // what the file on the feed becomes
    string RhinoExe,          // what Rhino's process is called on this OS
    string Unavailable)       // why the app cannot be installed here; null when it can
{
    /// <summary>How the file on the feed becomes something that runs.</summary>
    public enum Step { RunInstaller, UnpackAppBundle }

    /// <summary>This machine.</summary>
    public static AppPlatform Current { get; } = ForThisMachine();

    /// <summary>
    /// Also the app's folder name under each install root, and the executable's base name inside
    /// the macOS bundle.
    /// </summary>
    public const string ExecutableName = "Superstructure";

    /// <summary>the macOS app's bundle, and what it is called inside one</summary>
    public const string MacBundle = "Superstructure.app";

    /// <summary>Whether the macOS app is on its feed.</summary>
    public const bool MacAppOnFeed = true;
    /// <summary>
    /// Becomes Unavailable only when MacAppOnFeed is false, which it is not as shown.
    /// </summary>
    public const string MacNotYet =
        "the Superstructure app is not yet available for macOS, so the plugin cannot install it; "
        + "set BELNOTO_APP_EXE to a build of the app to use one";
    /// <summary>
    /// Unavailable on any Mac whose processor is not Arm64, since the feed carries no other build.
    /// </summary>
    public const string MacIntel =
        "the Superstructure app for macOS runs on Apple Silicon only; this Mac has an Intel processor";

    /// <summary>
    /// Windows is tested first because it alone keys off LocalApplicationData; macOS and every
    /// other system are placed under the user profile.
    /// </summary>
    private static AppPlatform ForThisMachine()
    {
        if (OperatingSystem.IsWindows())
            return Windows(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

        // Read once here and shared by the macOS and other-system branches.
        string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        if (OperatingSystem.IsMacOS())
            return MacOS(home, RuntimeInformation.OSArchitecture, MacAppOnFeed);

        // Anything neither Windows nor macOS still gets a platform, so callers can report
        // Unavailable rather than handle a missing one.
        return Other(RuntimeInformation.OSDescription, home);
    }

    /// <summary>The Windows app, installed under <paramref name="localAppData"/>.</summary>
    public static AppPlatform Windows(string localAppData)
    {
        // For example "C:\Users\me\AppData\Local" gives "...\Local\Superstructure", and the app at
        // "...\Superstructure\Superstructure.exe".
        string installRoot = Path.Combine(localAppData, ExecutableName);
        return new AppPlatform(
            "Windows",
            "windows-snapshot",
            "manifest.json",
            installRoot,
            Path.Combine(installRoot, ExecutableName + ".exe"),
            Step.RunInstaller,
            "Rhino.exe",
            null);
    }

    /// <summary>
    /// <paramref name="cpu"/> is <see cref="Architecture.Arm64"/> or the Mac cannot have the app at all.
    /// The feed publishes only osx-arm64, so where <see cref="Architecture.X64"/> a mount would fail
    /// with "Bad CPU type in executable" — which reads as the app on the feed being wrong rather than
    /// this Mac being too old for it.
    /// </summary>
    public static AppPlatform MacOS(string home, Architecture cpu, bool appOnFeed)
    {
        // For example home "/Users/me" gives "/Users/me/Library/Application
        // Support/Superstructure".
        string installRoot = Path.Combine(home, "Library", "Application Support", ExecutableName);
        // The launched file is the binary inside the bundle, not the ".app" folder itself.
        string appBundle = Path.Combine(installRoot, MacBundle, "Contents", "MacOS", ExecutableName);

        // Checked here rather than where the feed is read: the track is one name whether or not
        // the build is runnable on this Mac.
        string unavailable = !appOnFeed ? MacNotYet
            : cpu != Architecture.Arm64 ? MacIntel
            : null;

        // An app dropped by hand into either Applications folder is found too.
        return new AppPlatform(
            "macOS",
            "macos-arm64-snapshot",
            "manifest-macos-arm64.json",
            installRoot,
            appBundle,
            Step.UnpackAppBundle,
            "Rhinoceros",
            Unavailable: unavailable)
        {
            AlsoIn = new[]
            {
                Path.Combine("/Applications", MacBundle, "Contents", "MacOS", ExecutableName),
                Path.Combine(home, "Applications", MacBundle, "Contents", "MacOS", ExecutableName),
            },
        };
    }

    /// <summary>Other connections' operating systems — to be told, plainly, that this machine has no app.</summary>
    public static AppPlatform Other(string osName, string home)
    {
        // The empty channel and manifest names mean this platform has no feed to read.
        string otherInstallRoot = Path.Combine(home, ".local", "share", "superstructure");

        // RhinoExe is null, so IsRhino is false for every process here.
        return new AppPlatform(
            osName,
            "",
            "",
            otherInstallRoot,
            Path.Combine(otherInstallRoot, ExecutableName.ToLowerInvariant()),
            Step.UnpackAppBundle,
            RhinoExe: null,
            Unavailable: $"the plugin cannot install the Superstructure app on {osName}; set BELNOTO_APP_EXE to a build of the app to use one");
    }

    /// <summary>
    /// The names the same build can be found under, beside <see cref="AppPath"/>. Empty where having the
    /// app means finding the one place the installer puts it.
    /// </summary>
    public IReadOnlyList<string> AlsoIn { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Where the Superstructure app already is, if it is: <see cref="AppPath"/>, or one of
    /// <see cref="AlsoIn"/>.
    ///
    /// Only <see cref="AppPath"/> is where the plugin puts a build it brings. The rest are where somebody
    /// put one before this plugin brought anything.
    /// </summary>
    public string InstalledApp(Func<string, bool> exists) =>
        exists(AppPath) ? AppPath : AlsoIn.FirstOrDefault(exists);

    /// <summary>
    /// Whether a process's executable is Rhino, judged by its file name alone.
    /// </summary>
    public bool IsRhino(string hostProcessPath) =>
        RhinoExe != null && hostProcessPath != null
            && string.Equals(
                hostProcessPath[(hostProcessPath.LastIndexOfAny(new[] { '/', '\\' }) + 1)..],
                RhinoExe,
                StringComparison.OrdinalIgnoreCase);
}
