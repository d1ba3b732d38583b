// Stands in for Rhino's application object (Rhino.RhinoApp): Rhino with its window, unless the host's start asks for a
// headless one. It has no UI thread of its own, so work sent to it runs at once on the caller's thread, and no idle
// time comes.
namespace Rhino;

public static class RhinoApp
{
    /// <summary>False: Rhino runs with its window. A host's start sets it, before it loads a plug-in, to run headless.</summary>
    public static bool IsRunningHeadless { get; set; }

    /// <summary>Never raised: the stand-in has no event loop to fall idle.</summary>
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
