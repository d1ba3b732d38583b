namespace Superstructure.Contracts;

/// <summary>
/// Whether an edit moved a model.
/// </summary>
public static class EditMark
{
    /// <summary>
    /// False for the first edit of a session; otherwise whether any outcome sent at least one command.
    /// </summary>
    public static bool Moves(bool firstOfSession, IEnumerable<OptionOutcome> outcomes) =>
        !firstOfSession && outcomes.Any(o => o.Report.Sent && o.Report.Commands > 0);
}
