// Stands in for Grasshopper 1's global state (Grasshopper.Instances, Grasshopper.CentralSettings): the servers,
// the settings, the editor with its canvas, and whether the host runs without a window.
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino;

namespace Grasshopper;

public delegate void CanvasCreatedEventHandler(GH_Canvas canvas);

public static class Instances
{
    static GH_Canvas? _canvas = RhinoApp.IsRunningHeadless ? null : new();

    public static GH_ComponentServer ComponentServer { get; } = new();
    public static GH_DocumentServer DocumentServer { get; } = new();
    public static GH_SettingsServer Settings { get; } = new("grasshopper_kernel");

    /// <summary>False: Grasshopper runs with its editor; headless, with no editor or canvas, where Rhino's start asked for it.</summary>
    public static bool RunningHeadless { get; set; } = RhinoApp.IsRunningHeadless;

    /// <summary>The editor's canvas, there from the start unless headless; the host sets the document it shows.</summary>
    public static GH_Canvas ActiveCanvas
    {
        get => _canvas!;
        set
        {
            _canvas = value;
            if (value is not null) CanvasCreated?.Invoke(value);
        }
    }

    public static GH_DocumentEditor DocumentEditor { get; set; } = new() { Visible = !RhinoApp.IsRunningHeadless };

    public static event CanvasCreatedEventHandler? CanvasCreated;

    public static void RedrawCanvas() => _canvas?.Refresh();
}

public static class CentralSettings
{
    public static bool PreviewMeshEdges { get; set; } = true;
}
