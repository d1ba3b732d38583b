// Stands in for Rhino's application object (Rhino.RhinoApp), here always running headless: no UI thread, so work
// sent to it runs at once on the caller's thread, and idle time comes only when a host or a test raises it.
namespace Rhino;

public static class RhinoApp
{
    /// <summary>True: the stand-in has no window.</summary>
    public static bool IsRunningHeadless => true;

    /// <summary>Raised by <see cref="RaiseIdle"/>, which a host loop or a test calls when nothing else is to do.</summary>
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

    /// <summary>Raises <see cref="Idle"/> once.</summary>
    public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

    private static readonly object Gate = new();
}
