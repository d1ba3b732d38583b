// Stands in for Grasshopper 1's global state (Grasshopper.Instances, Grasshopper.CentralSettings): the servers,
// the settings, the canvas and editor when there is one, and whether the host runs without a window.
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper;

public delegate void CanvasCreatedEventHandler(GH_Canvas canvas);

public static class Instances
{
    static GH_Canvas? _canvas;

    public static GH_ComponentServer ComponentServer { get; } = new();
    public static GH_DocumentServer DocumentServer { get; } = new();
    public static GH_SettingsServer Settings { get; } = new("grasshopper_kernel");

    /// <summary>True: this host has no window, so no canvas or editor unless one is made.</summary>
    public static bool RunningHeadless { get; set; } = true;

    /// <summary>The canvas, once the host has made one.</summary>
    public static GH_Canvas ActiveCanvas
    {
        get => _canvas!;
        set
        {
            _canvas = value;
            if (value is not null) CanvasCreated?.Invoke(value);
        }
    }

    public static GH_DocumentEditor DocumentEditor { get; set; } = new();

    public static event CanvasCreatedEventHandler? CanvasCreated;

    public static void RedrawCanvas() => _canvas?.Refresh();
}

public static class CentralSettings
{
    public static bool PreviewMeshEdges { get; set; } = true;
}
