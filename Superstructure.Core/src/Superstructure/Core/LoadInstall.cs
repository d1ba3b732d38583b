using System.Diagnostics;

namespace Superstructure.Core;

/// <summary>
/// The offer to install the App immediately after its Rhino Load succeeds, decided from the inputs it is
/// decided from and from nothing else, so the whole chain can be tested without Rhino.
/// </summary>
public static class LoadInstall
{
    public enum Verdict
    {
        /// <summary>Every condition holds and the App is not already installed: put the question.</summary>
        Ask,
        /// <summary>The App is already installed: there is nothing to offer.</summary>
        AlreadyInstalled,
        /// <summary>The compiled host is a development build: its App would have no way to be opened and nothing to update it.</summary>
        DevBuild,
        /// <summary>The host process is not Rhino, or Rhino asked for no window.</summary>
        NotInRhino,
        /// <summary>The person switched the offer off.</summary>
        SwitchedOff,
        /// <summary>There is no installable App for this platform (Grasshopper, which has no MSI).</summary>
        Unavailable
    }

    public static Verdict Decide(AppPlatform platform, uint clientBuild, string? hostProcessPath, bool headless, bool switchedOff, bool appInstalled)
    {
        // A zero build number is what marks a development build, and it is checked first so such a
        // host never asks, even when every other condition would hold.
        if (clientBuild == 0) return Verdict.DevBuild;
        // Headless sessions are folded into the same verdict as a foreign host, since in either
        // case there is no window to put the question in.
        if (headless || !platform.IsRhino(hostProcessPath)) return Verdict.NotInRhino;
        if (switchedOff) return Verdict.SwitchedOff;
        if (appInstalled) return Verdict.AlreadyInstalled;
        // Availability is checked only after the installed test, so an App already present reports
        // AlreadyInstalled even on a platform with nothing to install.
        if (platform.Unavailable is not null) return Verdict.Unavailable;
        return Verdict.Ask;
    }

    /// <summary>The Rhino end of the offer, reading about the world and nothing written by the caller.</summary>
    public static bool Ask(uint clientBuild, bool headless) =>
        Decide(AppPlatform.Current, clientBuild, Environment.ProcessPath, headless, UpdateFeed.Disabled, Session.AppInstalled()) == Verdict.Ask;

    /// <summary>How long waiting for the seat another install is using may go on before that offer is taken back.</summary>
    public static readonly TimeSpan Patience = TimeSpan.FromMinutes(30);

    /// <summary>
    /// Follow an install that something else is driving, saying what it is doing once as it begins, once
    /// for each step it reaches, and once if it comes to nothing, and saying nothing else about a job that
    /// is merely still going.
    /// </summary>
    internal static void Follow(AppInstall install, Action<string> say)
    {
        var gate = new object();
        var ended = false;
        var last = "";
        // Retry comes before joining so that an install which has already ended is started again
        // rather than reported as finished.
        install.Retry();
        void Hear()
        {
            var now = install.Now;
            string? line = null;
            // Hear may run on the install's thread and on this one at once; the lock keeps the
            // step and end reports from being said twice or out of turn.
            lock (gate)
            {
                if (ended) return;
                if (now.Running)
                {
                    if (now.Step == last) return;
                    last = now.Step;
                    line = "Superstructure: installing the app for this user, " + now.Step;
                }
                else
                {
                    // Once the end is said, later calls return early, so success or failure is
                    // reported exactly once.
                    ended = true;
                    line = now.Error is null
                        ? "Superstructure: the app is installed."
                        : "Superstructure: installing the app failed: " + now.Error + ". Right-click Model and choose Install Superstructure… to try again.";
                }
            }
            // The line is said outside the lock, so a slow or re-entrant say cannot hold up
            // another report.
            say(line);
        }
        // Join reports the state at joining; a still-running job gets its current step said here,
        // since no change may arrive to trigger it.
        if (install.Join(Hear).Running) Hear();
    }

    /// <summary>
    /// The file the installers pass around among themselves: every caller on the machine and in the session
    /// opens this same path, which is the whole of how they find one another. Under the temp directory rather
    /// than <see cref="Paths.Home"/>, because the GUI durability smoke isolates its home directory per run and
    /// two runs reaching the same seat across those directories is exactly what this is for.
    /// </summary>
    public static string LockPath => Path.Combine(Path.GetTempPath(), "Superstructure", "install.lock");

    /// <summary>
    /// Wait for the seat the installers pass around and, once it is taken, run <paramref name="install"/>
    /// unless the App is installed by then, coming back with the install's own outcome. Comes back null when
    /// the App turned out to be installed already, and with a message when the seat could not be taken
    /// within <paramref name="patience"/>.
    /// </summary>
    internal static string? Exclusive(string lockPath, TimeSpan patience, TimeSpan poll, Func<bool> installed, Action<string> setStep, Func<string?> install)
    {
        // The stream is the seat itself: it stays held until the method returns, covering the
        // installed check and the install.
        using var fs = Take(lockPath, patience, poll, () => setStep("waiting for another Superstructure install on this machine to finish"));
        if (fs is null) return $"another Superstructure install for this user has held {lockPath} for over {patience.TotalMinutes:0} minutes; not starting a second";
        // The installed check comes after the seat is taken, because the previous holder may have
        // just installed the App.
        return installed() ? null : install();
    }

    /// <summary>
    /// Wait for and take the seat the installers pass around, until <paramref name="patience"/> has been spent
    /// waiting. The failure to take it and the failure to open the file are the same one answer, and reside here:
    /// whether this caller gets to write is one decision, made once.
    /// </summary>
    internal static FileStream? Take(string lockPath, TimeSpan patience, TimeSpan poll, Action? onWait)
    {
        var sw = Stopwatch.StartNew();
        var waiting = false;
        while (true)
        {
            try
            {
                // The directory is created on every attempt, so a temp directory cleared while
                // waiting does not end the wait early.
                Directory.CreateDirectory(Path.GetDirectoryName(lockPath)!);
                // FileShare.None makes any second opener fail with an IOException, which is what
                // makes this file a machine-wide lock.
                return new FileStream(lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // The deadline is checked only after a failed attempt, so a zero patience still
                // gets one try.
                if (sw.Elapsed >= patience) return null;
                // onWait fires once per wait, on the first failure, not on every poll.
                if (!waiting) { waiting = true; onWait?.Invoke(); }
                Thread.Sleep(poll);
            }
        }
    }
}
