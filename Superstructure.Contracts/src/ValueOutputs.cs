namespace Superstructure.Contracts;

using System.Runtime.CompilerServices;

/// <summary>
/// The texts a Values step writes, with their labels positioned in the frame they are written in.
/// </summary>
public sealed record ValueOutputs(IReadOnlyList<ValueLabel> Labels, IReadOnlyList<string> Texts,
    string ValuesName, IReadOnlyList<ResultNote> Notes)
{
    /// <summary>
    /// Every number of every diagram and contour, with each diagram label's plane scaled in place so
    /// the numbers sit where the drawn ones do; the spacing is given in model length.
    /// </summary>
    public static ValueOutputs Of(IReadOnlyList<(DiagramDrawing Diagram, DiagramPolyline Line)> lines,
        IReadOnlyList<ContourPart> parts, ValueShow show, double spacing, double metresPerLength,
        double scale, int digits)
    {
        var notes = new List<ResultNote>();
        var labels = new List<ValueLabel>();
        if (lines.Count > 0)
        {
            // Spacing is given in model length but is passed on in metres.
            var set = ResultValues.Diagram(lines, show, spacing * metresPerLength);
            notes.AddRange(set.Notes.Select(n => ResultNote.Remark("Values", n)));
            // Only diagram labels are scaled by 1/scale. Contour labels keep their planes as
            // given.
            labels.AddRange(set.Labels.Select(l => l with { Plane = l.Plane.Scaled(1 / scale) }));
        }
        if (parts.Count > 0)
        {
            var set = ResultValues.Contour(parts, show);
            notes.AddRange(set.Notes.Select(n => ResultNote.Remark("Values", n)));
            labels.AddRange(set.Labels);
        }
        var units = labels.Select(l => l.Unit).Distinct().ToList();
        // With mixed units no single unit fits the header, so each text carries its own.
        if (units.Count > 1)
            notes.Add(ResultNote.Remark("Units", "The numbers are in " + string.Join(", ", units)
                + "; each text names its own."));
        // The header names a unit only when all labels share one non-empty unit. With no labels it
        // is the bare name.
        var header = units.Count == 1 && units[0].Length > 0
            ? ResultValues.Outputs[0].Name + " [" + units[0] + "]" : ResultValues.Outputs[0].Name;
        return new ValueOutputs(labels,
            labels.Select(l => ResultValues.Text(l.Value, l.Unit, digits)).ToList(), header, notes);
    }

    /// <summary>
    /// The digits the texts are written with: at least one. Gives a warning and 3 otherwise.
    /// </summary>
    public static int Digits(int given, out string warning)
    {
        warning = null;
        // Zero and negative values fall back to 3.
        if (given >= 1) return given;
        warning = $"Digits must be 1 or more; {3} is used.";
        return 3;
    }

    /// <summary>
    /// The label height: greater than zero. Gives a warning and the style's default height
    /// otherwise.
    /// </summary>
    public static double Size(double given, TextStyle style, double metresPerLength, out string warning)
    {
        warning = null;
        // NaN fails this test too and gets the default.
        if (given > 0) return given;
        var def = TextStyles.DefaultSize(style, metresPerLength);
        warning = $"Size must be more than zero; {def:0.###} is used.";
        return def;
    }
}
