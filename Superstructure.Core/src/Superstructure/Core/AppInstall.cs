namespace Superstructure.Core;

/// <summary>
/// The first install of the app for this user: one per process, run on a background thread, with
/// each step published to whoever watches.
/// </summary>
internal sealed class AppInstall
{
    /// <summary>One step of the install; progress is -1 when unknown.</summary>
    public delegate void Report(string step, double progress, bool installing);

    /// <summary>Where the install stands. Progress is -1 when unknown.</summary>
    public sealed record Status(bool Running, bool Installing, string Step, double Progress, bool Finished,
        string? Error, bool Declined);

    public static AppInstall Shared { get; } = new();

    private readonly object _gate = new();
    private Action? _watchers;
    private Status _now = new(false, false, "", -1, false, null, false);

    public Status Now { get { lock (_gate) return _now; } }

    public void Watch(Action hear) { lock (_gate) _watchers += hear; }
    public void Leave(Action hear) { lock (_gate) _watchers -= hear; }

    /// <summary>
    /// Subscribes and returns the status at that moment, so no change falls between. A job that has
    /// already ended is told to the new listener at once, since no change will come for it.
    /// </summary>
    public Status Join(Action hear)
    {
        Status now;
        lock (_gate) { _watchers += hear; now = _now; }
        if (!now.Running && (now.Finished || now.Error is not null)) hear();
        return now;
    }

    /// <summary>The person said no; a running install goes on.</summary>
    public void Decline() => Publish(s => s.Running ? s : s with { Declined = true });

    /// <summary>Starts the install unless one is running; an earlier error or decline is cleared.</summary>
    public void Retry()
    {
        lock (_gate)
        {
            if (_now.Running) return;
            _now = new(true, false, "starting", -1, false, null, false);
        }
        Changed();
        new Thread(Run) { IsBackground = true, Name = "Superstructure install" }.Start();
    }

    private void Run()
    {
        string? error;
        try { error = Session.InstallFromFeed((step, progress, installing) => Publish(s => s with { Step = step, Progress = progress, Installing = installing })); }
        catch (Exception ex) { error = ex.Message; }
        Publish(s => s with { Running = false, Installing = false, Progress = -1, Finished = error is null, Error = error });
    }

    private void Publish(Func<Status, Status> change)
    {
        lock (_gate) _now = change(_now);
        Changed();
    }

    private void Changed()
    {
        Action? watchers;
        lock (_gate) watchers = _watchers;
        watchers?.Invoke();
    }
}
