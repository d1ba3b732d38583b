namespace Superstructure.Contracts;

/// <summary>
/// Waiting for something to finish: polling often, stopping when asked to, and showing each new status.
/// </summary>
public static class Waiting
{
    /// <summary>
    /// Until the task is done (true), or until stopped says to stop waiting (false). status is asked on each pass
    /// of the wait, and show is given each status that differs from the last one shown.
    /// </summary>
    public static bool For(Task task, Func<bool> stopped, Func<string?>? status = null, Action<string>? show = null,
        TimeSpan? poll = null)
    {
        // Each pass waits at most one poll, 30 ms by default, so stopped is noticed within about
        // that time.
        var pace = poll ?? Poll;
        string? last = null;
        // WaitAny returns 0 once the task ends, faulted or cancelled included, so a failed task
        // still answers true.
        while (Task.WaitAny([task], pace) != 0)
            if (stopped())
                return false;
            else if (status?.Invoke() is { } next && next != last)
            {
                // A null status is skipped and does not reset last, so a repeat after a null is
                // not shown again.
                last = next;
                show?.Invoke(next);
            }
        return true;
    }

    /// <summary>How often to notice a finish and a reason to stop waiting.</summary>
    public static readonly TimeSpan Poll = TimeSpan.FromMilliseconds(30);
}
