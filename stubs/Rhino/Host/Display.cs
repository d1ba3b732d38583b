// Stands in for Rhino's display layer (Rhino.Display: DisplayPipeline, DisplayMaterial, DisplayPipelineAttributes,
// RhinoViewport, Text3d, DepthMode, PointStyle). Nothing is rendered; the pipeline keeps every call to draw, in
// order, with what was drawn and in which colour, and the viewport is a fixed camera.
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display;

public enum DepthMode { Neutral, AlwaysInFront }

public enum PointStyle { Simple = 0, X = 3, RoundSimple = 4, RoundActivePoint = 6, Pin = 15 }

/// <summary>A shading material: diffuse colour and transparency (0 opaque, 1 clear).</summary>
public class DisplayMaterial
{
    public DisplayMaterial(Color diffuse, double transparency)
    {
        Diffuse = diffuse;
        Transparency = transparency;
    }

    public Color Diffuse { get; set; }
    public double Transparency { get; set; }
}

public class DisplayPipelineAttributes
{
    public PointStyle PointStyle { get; set; } = PointStyle.Simple;
    public float PointRadius { get; set; } = 3;
}

/// <summary>One call to draw: what was called, the geometry handed over, its colour (or Empty) and any material.</summary>
public sealed record Drawn(string Call, object Geometry, Color Colour, DisplayMaterial? Material = null);

public class DisplayPipeline
{
    private readonly Stack<bool> _depthTesting = new();

    public DepthMode DepthMode { get; set; } = DepthMode.Neutral;
    public DisplayPipelineAttributes DisplayPipelineAttributes { get; } = new();
    public RhinoViewport Viewport { get; set; } = new();
    public bool DepthTesting { get; private set; } = true;

    /// <summary>Everything drawn, in order.</summary>
    public List<Drawn> Drawn { get; } = new();

    /// <summary>Whether the point is inside the viewport's view.</summary>
    public bool IsVisible(Point3d worldCoordinate) => Viewport.Sees(worldCoordinate);

    public void PushDepthTesting(bool enable)
    {
        _depthTesting.Push(DepthTesting);
        DepthTesting = enable;
    }

    public void PopDepthTesting()
    {
        if (_depthTesting.Count > 0) DepthTesting = _depthTesting.Pop();
    }

    public void DrawLines(IEnumerable<Line> lines, Color color, int thickness) => Keep("lines", lines.ToArray(), color);
    public void DrawCurve(Curve curve, Color color, int thickness) => Keep("curve", curve, color);
    public void DrawPoint(Point3d point, Color color) => Keep("point", point, color);
    public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, float radius, Color color) =>
        Keep("points", points.ToArray(), color);
    public void DrawPolygon(IEnumerable<Point3d> points, Color color, bool filled) =>
        Keep(filled ? "filled polygon" : "polygon", points.ToArray(), color);
    public void DrawDot(TextDot dot, Color fillColor, Color textColor, Color borderColor) => Keep("dot", dot, fillColor);
    public void Draw3dText(Text3d text, Color color, Plane textPlane) => Keep("text", text.Text, color);
    public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Drawn.Add(new("shaded mesh", mesh, material.Diffuse, material));
    public void DrawMeshWires(Mesh mesh, Color color) => Keep("mesh wires", mesh, color);
    public void DrawMeshFalseColors(Mesh mesh) => Keep("false colours", mesh, Color.Empty);
    public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Drawn.Add(new("shaded brep", brep, material.Diffuse, material));
    public void DrawBrepWires(Brep brep, Color color) => Keep("brep wires", brep, color);
    public void DrawExtrusionWires(Extrusion extrusion, Color color, int wireDensity) => Keep("extrusion wires", extrusion, color);

    private void Keep(string call, object geometry, Color colour) => Drawn.Add(new(call, geometry, colour));
}

/// <summary>
/// A fixed camera: by default a parallel view from above, looking down world Z at the origin, with
/// <see cref="PixelsPerUnit"/> screen pixels per world unit.
/// </summary>
public class RhinoViewport
{
    public Point3d CameraLocation { get; set; } = new(0, 0, 1000);
    public Vector3d CameraX { get; set; } = Vector3d.XAxis;
    public Vector3d CameraY { get; set; } = Vector3d.YAxis;
    public Vector3d CameraZ => Vector3d.CrossProduct(CameraX, CameraY);
    public Vector3d CameraDirection => -CameraZ;
    public bool IsPerspectiveProjection { get; set; }
    private const double PixelsPerUnit = 10;

    /// <summary>Pixels per world unit at the point; with perspective, fewer the further the point is.</summary>
    public bool GetWorldToScreenScale(Point3d pointInFrustum, out double pixelsPerUnit)
    {
        var depth = (CameraLocation - pointInFrustum) * CameraZ;
        pixelsPerUnit = IsPerspectiveProjection ? PixelsPerUnit * 1000 / Math.Max(depth, 1e-9) : PixelsPerUnit;
        return !IsPerspectiveProjection || depth > 0;
    }

    public bool GetCameraFrame(out Plane frame)
    {
        frame = new Plane(CameraLocation, CameraX, CameraY);
        return frame.IsValid;
    }

    /// <summary>Whether the point lies in front of the camera.</summary>
    internal bool Sees(Point3d point) => (CameraLocation - point) * CameraZ > 0;
}

/// <summary>Text placed in a plane, its box measured with characters 0.6 of the height wide.</summary>
public class Text3d : IDisposable
{
    public Text3d(string text, Plane plane, double height)
    {
        Text = text;
        TextPlane = plane;
        Height = height;
    }

    public string Text { get; set; }
    public Plane TextPlane { get; set; }
    public double Height { get; set; }
    public TextHorizontalAlignment HorizontalAlignment { get; set; } = TextHorizontalAlignment.Left;
    public TextVerticalAlignment VerticalAlignment { get; set; } = TextVerticalAlignment.Bottom;

    /// <summary>The text's box in world coordinates, placed about the plane's origin by the alignments.</summary>
    public BoundingBox BoundingBox
    {
        get
        {
            var width = 0.6 * Height * (Text?.Length ?? 0);
            var x0 = HorizontalAlignment switch
            {
                TextHorizontalAlignment.Center => -width / 2,
                TextHorizontalAlignment.Right => -width,
                _ => 0,
            };
            var y0 = VerticalAlignment switch
            {
                TextVerticalAlignment.Top => -Height,
                TextVerticalAlignment.Middle or TextVerticalAlignment.MiddleOfTop or TextVerticalAlignment.MiddleOfBottom => -Height / 2,
                _ => 0,
            };
            var plane = TextPlane;
            return new BoundingBox(new[]
            {
                plane.PointAt(x0, y0), plane.PointAt(x0 + width, y0),
                plane.PointAt(x0, y0 + Height), plane.PointAt(x0 + width, y0 + Height),
            });
        }
    }

    public void Dispose() { }
}
