// Stands in for Rhino's user interface helpers (Rhino.UI.OpenFileDialog, Dialogs, RhinoEtoApp). What the user picks
// in a file dialog or a list is given by the host or a test as queued answers, as the object picker's are; with none
// queued the dialog answers as cancelled or dismissed. What was asked is kept so a host or a test can read it.
namespace Rhino.UI;

public enum ShowMessageButton { OK }

public enum ShowMessageIcon { Warning, Exclamation, Information }

public enum ShowMessageResult { OK, Cancel }

public sealed class OpenFileDialog
{
    public string Title { get; set; } = "";
    public string Filter { get; set; } = "";
    public string FileName { get; set; } = "";

    /// <summary>Files a host or a test queues for the next open dialogs, one each; with none, a dialog is cancelled.</summary>
    public static Queue<string> Answers { get; } = new();

    /// <summary>True with the file picked in <see cref="FileName"/>; false when cancelled.</summary>
    public bool ShowOpenDialog()
    {
        Dialogs.Shown.Add($"open file: {Title}");
        if (!Answers.TryDequeue(out var picked)) return false;
        FileName = picked;
        return true;
    }
}

public static class Dialogs
{
    /// <summary>Every dialog shown, in order, as "kind: title: message".</summary>
    public static List<string> Shown { get; } = new();

    /// <summary>Items a host or a test queues for the next lists, one each; with none, a list is dismissed.</summary>
    public static Queue<object> ListBoxAnswers { get; } = new();

    /// <summary>The item picked, one of the list's; null when the list is dismissed without a pick.</summary>
    public static object? ShowListBox(string title, string message, System.Collections.IList items, object? selectedItem)
    {
        Shown.Add($"list: {title}: {message}");
        return ListBoxAnswers.TryDequeue(out var picked) && items.Contains(picked) ? picked : null;
    }

    /// <summary>The message is written to the command line; the dialog answers as dismissed.</summary>
    public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
    {
        Shown.Add($"message: {title}: {message}");
        RhinoApp.WriteLine($"{title}: {message}");
        return buttons == ShowMessageButton.OK ? ShowMessageResult.OK : ShowMessageResult.Cancel;
    }
}

public static class RhinoEtoApp
{
    /// <summary>Null: the stand-in shows no Eto window of its own.</summary>
    public static Eto.Forms.Window? MainWindow => null;
}
