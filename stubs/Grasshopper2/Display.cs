// Stand-in for Grasshopper 2's preview (Grasshopper2.Display): the bag a component fills with what it
// draws, kept so a headless host can read it back, and the display defaults.
using Grasshopper2.Data;
using Rhino.Geometry;

namespace Grasshopper2.Display;

public static class Defaults
{
    /// <summary>The stroke width of an ordinary wire.</summary>
    public const float WireStrokeStandard = 1.0f;
}

/// <summary>What one object draws in the viewport.</summary>
public sealed class DisplayBag
{
    public List<IPear> Curves { get; } = [];
    public List<Pear<Mesh>> Meshes { get; } = [];
    public List<Pear<Brep>> Breps { get; } = [];
    public List<Pear<Point3d>> Points { get; } = [];
    public List<IPear> Texts { get; } = [];

    public void AddCurve<T>(Pear<T> curve) => Curves.Add(curve);
    public void AddCurves<T>(IEnumerable<Pear<T>> curves) => Curves.AddRange(curves);
    public void AddMesh(Pear<Mesh> mesh) => Meshes.Add(mesh);
    public void AddBrep(Pear<Brep> brep) => Breps.Add(brep);
    public void AddPoint(Pear<Point3d> point) => Points.Add(point);
    public void AddTexts<T>(IEnumerable<Pear<T>> texts) => Texts.AddRange(texts.Cast<IPear>());

    /// <summary>The box around everything drawn; invalid when nothing with a size was drawn.</summary>
    public BoundingBox Bounds
    {
        get
        {
            var box = BoundingBox.Empty;
            foreach (var c in Curves)
                box.Union(c.Item switch
                {
                    Curve curve => curve.GetBoundingBox(true),
                    Line line => new BoundingBox([line.From, line.To]),
                    Polyline polyline => new BoundingBox(polyline),
                    _ => BoundingBox.Empty,
                });
            foreach (var m in Meshes)
                if (m.Item is { } mesh) box.Union(mesh.GetBoundingBox(true));
            foreach (var b in Breps)
                if (b.Item is { } brep) box.Union(brep.GetBoundingBox(true));
            foreach (var p in Points) box.Union(p.Item);
            return box;
        }
    }

    public int Count => Curves.Count + Meshes.Count + Breps.Count + Points.Count + Texts.Count;
}
