namespace Superstructure.Contracts;


/// <summary>Where an update stands.</summary>
public enum UpdateStage
{
    /// <summary>
    /// Unknown is zero, so an UpdateStage that was never set reads as Unknown.
    /// </summary>
    Unknown = 0,
    Disabled,
    Checking,
    UpToDate,
    Downloading,
    Staged,
    Failed,
}
