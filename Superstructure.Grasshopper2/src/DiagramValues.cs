using Grasshopper2.Data;
using Grasshopper2.Data.Meta;

using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Attaches value diagrams, their display attributes and isoline levels to data meta, and reads a diagram back.
/// </summary>
internal static class DiagramValues
{
    /// <summary>
    /// Records a value diagram on <paramref name="on"/>, with its quantity and shown unit and, when it has
    /// values, its maximum and minimum divided by the shown unit's scale and named after the SI unit (or the
    /// shown unit when there is no SI name).
    /// </summary>
    public static MetaData Carried(MetaData on, DiagramLine line, string quantity)
    {
        var values = line.Line.Values;
        var shown = line.Drawing.Shown;
        var carried = new List<(MetaName, MetaValue)>(5)
        {
            (StructuralNames.Diagram, MemberValues.Value(line)),
            (StructuralNames.DiagramQuantity, MemberValues.Value(quantity)),
            (StructuralNames.DiagramUnit, MemberValues.Value(shown.Unit)),
        };

        // Max and min are only taken when there are values, since Max and Min throw on an empty
        // sequence.
        if (values.Length > 0)
        {
            // An empty SI name falls back to the shown unit, so the extreme's meta name always
            // carries a unit.
            var siUnit = shown.Si.Length > 0 ? shown.Si : shown.Unit;
            var scale = shown.Scale;
            // Dividing by the shown unit's scale turns the raw extremes into the shown unit; with
            // a scale of 1000 a raw maximum of 2500 is recorded as 2.5.
            carried.Add((StructuralNames.DiagramMax(siUnit), MemberValues.Value(values.Max() / scale)));
            carried.Add((StructuralNames.DiagramMin(siUnit), MemberValues.Value(values.Min() / scale)));
        }

        // Override lets these entries replace any diagram entries already on the meta, so
        // recording a diagram twice keeps only the latest.
        return on.Merge(MemberValues.Bundle(carried), MergeBehaviour.Override);
    }

    /// <summary>
    /// The diagram behind a reading, if the meta on that node names one.
    /// </summary>
    public static DiagramLine? Line(MetaData? meta)
    {
        // The diagram is only returned when the stored value is a pear holding a DiagramLine; any
        // other shape of value gives null.
        return meta?[StructuralNames.Diagram]?.IntendedData is IPear pear ? pear.Item as DiagramLine : null;
    }

    /// <summary>
    /// Display attributes for a diagram's lines: the given colour, opaque, at the standard wire stroke.
    /// </summary>
    public static MetaData Lines(MetaData carried, Rgb colour)
    {
        // Alpha 1 makes the lines fully opaque; Override replaces any colour or stroke already
        // carried.
        return carried.Merge(MetaData.Empty
            .Add(StandardNames.Display.Colour, global::Grasshopper2.Types.Colour.Colour.FromRgb(colour.R, colour.G, colour.B, 1f))
            .Add(StandardNames.Display.Stroke, (double)global::Grasshopper2.Display.Defaults.WireStrokeStandard), MergeBehaviour.Override);
    }

    /// <summary>
    /// Display attributes for a diagram's fill: the given colour at low opacity, with no edge thickness.
    /// </summary>
    public static MetaData Fill(MetaData carried, Rgb colour)
    {
        // Alpha 0.12 keeps the fill faint so lines and geometry behind it stay visible, and zero
        // thickness hides both welded and naked edges.
        return carried.Merge(MetaData.Empty
            .Add(StandardNames.Display.Diffuse, global::Grasshopper2.Types.Colour.Colour.FromRgb(colour.R, colour.G, colour.B, 0.12f))
            .Add(StandardNames.Display.WeldedThickness, 0d)
            .Add(StandardNames.Display.NakedThickness, 0d), MergeBehaviour.Override);
    }

    /// <summary>
    /// Records the level an isoline was drawn at, and its unit when one is given.
    /// </summary>
    public static MetaData Isoline(MetaData on, double level, string unit)
    {
        var carried = new List<(MetaName, MetaValue)>(2)
        {
            (StructuralNames.IsolineLevel, MemberValues.Value(level)),
        };

        // A null or empty unit adds no unit entry at all, so readers see the level alone.
        if (!string.IsNullOrEmpty(unit))
        {
            carried.Add((StructuralNames.IsolineUnit, MemberValues.Value(unit)));
        }

        return on.Merge(MemberValues.Bundle(carried), MergeBehaviour.Override);
    }
}
