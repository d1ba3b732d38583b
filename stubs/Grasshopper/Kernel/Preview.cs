// Stands in for Grasshopper 1's preview and bake interfaces (Grasshopper.Kernel): what objects and goo draw into
// the Rhino display pipeline and bake into a Rhino document.
using System.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel;

public interface IGH_PreviewObject
{
    bool Hidden { get; set; }
    bool IsPreviewCapable { get; }
    BoundingBox ClippingBox { get; }
    void DrawViewportWires(IGH_PreviewArgs args);
    void DrawViewportMeshes(IGH_PreviewArgs args);
}

public interface IGH_BakeAwareObject
{
    bool IsBakeCapable { get; }
    void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids);
    void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids);
}

public interface IGH_PreviewData
{
    BoundingBox ClippingBox { get; }
    void DrawViewportWires(GH_PreviewWireArgs args);
    void DrawViewportMeshes(GH_PreviewMeshArgs args);
}

public interface IGH_BakeAwareData
{
    bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid);
}

/// <summary>What a document's preview hands each object to draw with.</summary>
public interface IGH_PreviewArgs
{
    GH_Document Document { get; }
    DisplayPipeline Display { get; }
    RhinoViewport Viewport { get; }
    DisplayMaterial ShadeMaterial { get; }
    DisplayMaterial ShadeMaterial_Selected { get; }
    Color WireColour { get; }
    Color WireColour_Selected { get; }
    int DefaultCurveThickness { get; }
}

/// <summary>The preview arguments of a document drawn into one pipeline and viewport.</summary>
public sealed class GH_PreviewArgs(GH_Document document, DisplayPipeline display, RhinoViewport viewport) : IGH_PreviewArgs
{
    public GH_Document Document { get; } = document;
    public DisplayPipeline Display { get; } = display;
    public RhinoViewport Viewport { get; } = viewport;
    public DisplayMaterial ShadeMaterial { get; set; } = new(Color.FromArgb(150, 0, 0), 0.5);
    public DisplayMaterial ShadeMaterial_Selected { get; set; } = new(Color.FromArgb(0, 150, 0), 0.5);
    public Color WireColour { get; set; } = Color.FromArgb(150, 0, 0);
    public Color WireColour_Selected { get; set; } = Color.FromArgb(0, 150, 0);
    public int DefaultCurveThickness { get; set; } = 2;
}

public sealed class GH_PreviewWireArgs(DisplayPipeline pipeline, Color colour, int thickness)
{
    public DisplayPipeline Pipeline { get; } = pipeline;
    public Color Color { get; } = colour;
    public int Thickness { get; } = thickness;
}

public sealed class GH_PreviewMeshArgs(DisplayPipeline pipeline, DisplayMaterial material)
{
    public DisplayPipeline Pipeline { get; } = pipeline;
    public DisplayMaterial Material { get; } = material;
}
