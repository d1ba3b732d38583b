// Stands in for Rhino's user interface helpers (Rhino.UI.OpenFileDialog, Dialogs, RhinoEtoApp). Running headless,
// every dialog answers as if cancelled or dismissed; what was asked is kept so a host or a test can read it.
namespace Rhino.UI;

public enum ShowMessageButton { OK = 0 }

public enum ShowMessageIcon { Warning = 48, Exclamation = 48, Information = 64 }

public enum ShowMessageResult { OK = 1, Cancel = 2 }

public sealed class OpenFileDialog
{
    public string Title { get; set; } = "";
    public string Filter { get; set; } = "";
    public string FileName { get; set; } = "";

    /// <summary>False: no file is picked headless.</summary>
    public bool ShowOpenDialog()
    {
        Dialogs.Shown.Add($"open file: {Title}");
        return false;
    }
}

public static class Dialogs
{
    /// <summary>Every dialog shown, in order, as "kind: title: message".</summary>
    public static List<string> Shown { get; } = new();

    /// <summary>Null: the list is dismissed without a pick.</summary>
    public static object? ShowListBox(string title, string message, System.Collections.IList items, object? selectedItem)
    {
        Shown.Add($"list: {title}: {message}");
        return null;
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
    /// <summary>Null: there is no main window headless.</summary>
    public static Eto.Forms.Window? MainWindow => null;
}
