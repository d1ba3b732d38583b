/*
 * Lets the user choose a model to open, either a local file through Rhino's open dialog or a model
 * listed by a server. The server path starts on a background task that waits for the session to
 * connect and then asks the factory for the list. A continuation carries the result, or the task's
 * error, back onto Rhino's UI thread. There the list is shown in a list box, or a message explains
 * why nothing can be opened. The caller's callback gets the picked model's address; nothing is
 * returned on that path.
 */
using global::Rhino;
using global::Rhino.UI;
using Superstructure.Contracts;

namespace Superstructure.Rhino;

/// <summary>Picks a model to open: a local file, or one of the models on the app's sync
/// server.</summary>
public static class ModelPickers
{
    public const string LocalFileItem = "Open local file…";
    public const string ServerItem = "Open from server…";

    public static string? LocalFile()
    {
        var dialog = new OpenFileDialog
        {
            Title = "Open local file",
            Filter = "Superstructure models (*.ssm;*.gwa;*.gwb;*.xlsx)|*.ssm;*.gwa;*.gwb;*.xlsx|All files (*.*)|*.*",
        };
        // Null means the dialog was cancelled.
        return dialog.ShowOpenDialog() ? dialog.FileName : null;
    }

    /// <summary>Lists the server's models off Rhino's UI thread, then shows them on it;
    /// <paramref name="set"/> gets the picked model's address.</summary>
    public static void ServerModel(ISession session, ISessionFactory factory, DocumentIdentity identity, Action<string> set)
    {
        // Tries to connect up to 30 times, each try waiting up to 5 seconds plus a 1-second pause,
        // then lists the models even if still unconnected.
        Task.Run(() =>
        {
            // Waits out a session still connecting.
            for (int i = 0; i < 30 && !session.Connect(TimeSpan.FromSeconds(5)).Connected; i++)
                Thread.Sleep(1000);
            return factory.ListServerModels(identity, "", TimeSpan.FromSeconds(20));
        }).ContinueWith(t =>
        {
            // A faulted task becomes a failed list, so the same display path reports it; the
            // result is read only when the task did not fault.
            var list = t.IsFaulted ? ServerModelList.Failed("", t.Exception?.GetBaseException().Message ?? "failed") : t.Result;
            RhinoApp.InvokeOnUiThread(new Action(() => ShowServerModels(list, set)));
        }, TaskScheduler.Default);
    }

    private static void ShowServerModels(ServerModelList list, Action<string> set)
    {
        var at = list.Endpoint.Length > 0 ? list.Endpoint : "the app's sync server";
        if (list.Error is not null) { Warn($"Could not list the models on {at}: {list.Error}", ShowMessageIcon.Warning); return; }

        // Only available models are offered, and the first is preselected.
        var names = list.Models.Where(m => m.Available).Select(m => m.Name).ToList();
        if (names.Count == 0) { Warn($"No models to open on {at}.", ShowMessageIcon.Information); return; }

        // A cancelled list box returns no string, so the callback is not called.
        if (Dialogs.ShowListBox("Open from server", "Models on " + at, names, names[0]) is string picked)
            set(ModelUrl.For(list.Endpoint, picked));
    }

    public static void Warn(string message, ShowMessageIcon icon = ShowMessageIcon.Warning)
        => Dialogs.ShowMessage(message, "Open from server", ShowMessageButton.OK, icon);
}
