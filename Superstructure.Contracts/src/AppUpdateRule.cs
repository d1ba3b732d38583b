using System;

namespace Superstructure.Contracts;

/// <summary>
/// Whether to put the new version on — asked about when there is something to put on, or on
/// demand.
/// </summary>
public static class AppUpdateRule
{
    /// <summary>A ticked-over version is asked about once, and where the answer was no it is asked
    /// about again only after this long — not at every tick, and not silently forever.</summary>
    public static readonly TimeSpan AskAgainAfter = TimeSpan.FromHours(4);

    /// <summary>What the tick-over means for the prompt, whether it has been asked recently, and
    /// what is built: nothing while it is being fetched or going on; restart into it when it has been;
    /// ask when there is one that has not been asked about, or has not been for a while. Kept here
    /// because that is where it can be tested without a window behind it.</summary>
    public static Step Next(UpdateInfo now, TimeSpan sinceAsked) => now.Stage switch
    {
        UpdateStage.Staged => now.Restarting ? Step.Nothing : Step.Restart,
        UpdateStage.Disabled or UpdateStage.Checking or UpdateStage.Downloading => Step.Nothing,
        _ => sinceAsked >= AskAgainAfter ? Step.Ask : Step.Nothing,
    };

    /// <summary>
    /// Restart is offered only once an update is staged and no restart is already under way; the
    /// other stages never prompt, whatever sinceAsked is.
    /// </summary>
    public enum Step { Nothing, Ask, Restart }
}
