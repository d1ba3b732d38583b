/*
 * Starts a first install on a system the app does not support and waits for its final message. It
 * then checks that the message, the shared install status and the panel state from
 * FirstInstallRule all carry the platform's own reason.
 */
using Superstructure.Contracts;
using Superstructure.Core;

namespace Superstructure.Tests.Core;

public class FirstInstallTests
{
    [Fact]
    public void The_first_install_on_this_system_reports_it_unavailable()
    {
        var why = AppPlatform.Current.Unavailable;
        Assert.NotNull(why);   // these tests run on neither Windows nor macOS
        var said = new List<string>();
        var ended = new ManualResetEventSlim();
        new SessionFactory().StartFirstInstall(line =>
        {
            lock (said) said.Add(line);
            // Progress lines about installing are passed over; any other line marks the end, so
            // the wait does not stop at the first progress report.
            if (!line.Contains("installing the app for this user")) ended.Set();
        });

        // The wait is bounded at twenty seconds, so a stalled install fails the test instead of
        // hanging it.
        Assert.True(ended.Wait(TimeSpan.FromSeconds(20)));
        lock (said)
            Assert.Equal("Superstructure: installing the app failed: " + why +
                ". Right-click Model and choose Install Superstructure… to try again.", said.Last());
        var status = AppInstall.Shared.Now;
        Assert.False(status.Running);
        Assert.Equal(why, status.Error);
        // With no app installed, the panel shows the system's own reason.
        var state = FirstInstallRule.State(AppPlatform.Current, appInstalled: false, status);
        Assert.Equal((FirstInstallStage.Unavailable, why), (state.Stage, state.Step));
    }
}
