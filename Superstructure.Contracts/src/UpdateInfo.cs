namespace Superstructure.Contracts;

/// <summary>
/// What the self-updater has done, right now. Whoever wants to see it takes a
/// <see cref="IUpdateSource"/> as a plain constructor dependency and never references the shell.
/// Once a check has given an answer (<see cref="UpdateStage.UpToDate"/>,
/// <see cref="UpdateStage.Staged"/>, <see cref="UpdateStage.Failed"/>), that answer stands.
/// </summary>
/// <param name="Stage">Where the updater is right now.</param>
/// <param name="AvailableBuild">The remote's build number, 0 until the manifest has been fetched.</param>
/// <param name="Release">The remote's release tag (e.g. "r-5"), "" until the manifest has been fetched.</param>
/// <param name="SyncBlocked">True iff this binary is too old for the sync server, as shown after the stage text.</param>
/// <param name="Progress">Zero..one while <see cref="UpdateStage.Downloading"/>.</param>
/// <param name="Detail">Free-text, shown for <see cref="UpdateStage.Failed"/> ("" otherwise).</param>
/// <param name="Restarting">True once the process is restarting into <see cref="Release"/>.</param>
public sealed record UpdateInfo(UpdateStage Stage, uint AvailableBuild, string Release, bool SyncBlocked, float Progress, string Detail, bool Restarting)
{
    /// <summary>The fallback when nothing has reported an update state yet.</summary>
    public static readonly UpdateInfo Unknown = new(UpdateStage.Unknown, 0, "", false, 0, "", false);

    /// <summary>One line, for a tooltip and for a test.</summary>
    public override string ToString() =>
        (Stage switch
        {
            UpdateStage.Unknown => "not asked",
            UpdateStage.Disabled => "off (a dev build, or BELNOTO_NO_UPDATE_CHECK)",
            UpdateStage.Checking => "checking",
            UpdateStage.UpToDate => "up to date",
            UpdateStage.Downloading => $"downloading {Release}, {Progress * 100:0} %",
            UpdateStage.Staged => Restarting
                ? $"restarting into {Release}"
                : $"{Release} staged; restart the app to update",
            UpdateStage.Failed => "failed: " + Detail,
            _ => $"{Stage}"
        }) + (SyncBlocked ? " (too old for the sync server)" : "");
}
