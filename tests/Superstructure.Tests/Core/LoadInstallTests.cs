/*
 * Checks LoadInstall.Decide, which picks a verdict from the platform, the build number, the host
 * executable, the headless flag, the switched-off flag and whether the app is installed. The
 * theory rows run on a Windows platform; the last test uses a system with no app.
 */
using Superstructure.Core;
using static Superstructure.Core.LoadInstall;

namespace Superstructure.Tests.Core;

public class LoadInstallTests
{
    private static readonly AppPlatform Win = AppPlatform.Windows("/tmp/local");
    private const string Rhino = @"C:\Program Files\Rhino 8\System\Rhino.exe";

    [Theory]
    [InlineData(7u, Rhino, false, false, false, Verdict.Ask)]              // Rhino with a window and no app is asked
    [InlineData(0u, Rhino, false, false, true, Verdict.DevBuild)]          // a dev build never asks, whatever else holds
    [InlineData(7u, @"C:\tools\other.exe", false, false, false, Verdict.NotInRhino)]
    [InlineData(7u, Rhino, true, false, false, Verdict.NotInRhino)]        // headless is a foreign host
    [InlineData(7u, Rhino, false, true, false, Verdict.SwitchedOff)]
    public void Each_condition_gives_its_verdict(uint build, string host, bool headless, bool off, bool installed, Verdict want)
        => Assert.Equal(want, Decide(Win, build, host, headless, off, installed));

    [Fact]
    public void A_system_with_no_app_is_unavailable_unless_one_is_installed()
    {
        var other = AppPlatform.Other("Plan 9", "/home/u") with { RhinoExe = "Rhino.exe" };
        // On such a system the verdict turns on the installed flag: Unavailable without the app,
        // AlreadyInstalled with it.
        Assert.Equal(Verdict.Unavailable, Decide(other, 7, Rhino, false, false, appInstalled: false));
        Assert.Equal(Verdict.AlreadyInstalled, Decide(other, 7, Rhino, false, false, appInstalled: true));
    }
}
