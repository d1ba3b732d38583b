// Stands in for Rhino's application object (Rhino.RhinoApp), here always running headless: no UI thread, so work
// sent to it runs at once on the caller's thread, and no idle time comes.
namespace Rhino;

public static class RhinoApp
{
    /// <summary>True: the stand-in has no window.</summary>
    public static bool IsRunningHeadless => true;

    /// <summary>Never raised headless: there is no event loop to fall idle.</summary>
    public static event EventHandler? Idle;

    /// <summary>Lines written to the command line, in order.</summary>
    public static List<string> CommandHistory { get; } = new();

    /// <summary>Runs the method at once, on the calling thread, serialised with any other call.</summary>
    public static void InvokeOnUiThread(Delegate method, params object?[] args)
    {
        lock (Gate) method.DynamicInvoke(args);
    }

    public static void WriteLine(string message)
    {
        lock (CommandHistory) CommandHistory.Add(message);
        Console.WriteLine(message);
    }

    private static readonly object Gate = new();
}
