global using Point3d = Rhino.Geometry.Point3d;
global using PolylineCurve = Rhino.Geometry.PolylineCurve;
using Superstructure.Contracts;

namespace Superstructure.Rhino;

/// <summary>One drawn line of a result diagram as a Rhino curve.</summary>
public sealed class DiagramLine(DiagramDrawing drawing, int index, PolylineCurve curve)
{
    public DiagramDrawing Drawing { get; } = drawing;
    /// <summary>Which <b>Drawing.Polylines</b> entry this line comes from.</summary>
    public int Index { get; } = index;
    /// <summary>The drawn line this curve comes from, with its values.</summary>
    public DiagramPolyline Line => Drawing.Polylines[Index];
    public PolylineCurve Curve { get; } = curve;
    public object? Load { get; init; }

    /// <summary>
    /// An arrow with no values shows a reaction of 0.
    /// </summary>
    public override string ToString() => Line.Arrow
        ? "Reaction " + LegendText.Plain(Line.Values.Length != 0 ? Line.Values[0] : 0) + " " + Drawing.Unit
        : $"Diagram line, {Line.Values.Length} points, {Drawing.Unit}";
}
