using System.Collections.Generic;
using System.Linq;
using Superstructure.Contracts;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;

namespace Superstructure.Grasshopper2;

/// <summary>
/// The modelling shapes' intake, shared by every model branch.
///
/// Grid series, framing, masses and void cutters are added as they arrive. Gridlines are recorded with
/// their meta, arrival and input, and only resolved once every item has been read, because a gridline
/// may name a series that arrives after it. Keeping each line's input means it can be named in a warning
/// if the line is left out.
/// </summary>
internal sealed class ModellingShapes
{
    Units hw;

    /// <summary>
    /// Each entry keeps its own definition, so lines from several model branches resolve only
    /// against their own branch's series.
    /// </summary>
    readonly List<(Definition Definition, object Item, MetaData Meta, Arrival At, string Input)> _lines = new();

    /// <summary>A shape's key: the name the shape carries, else one made from the place it arrived at.</summary>
    static string Key(object item, Arrival at, EntityKind kind) =>
        ModelOutputs.Identity(item, kind).Item1 is { Length: > 0 } label
            ? label : at.Key(kind is EntityKind.GridSeries ? "gridseries" : "gridline");

    public ModellingShapes(Units units) => hw = units;

    /// <summary>
    /// Adds one item — false if it isn't one of these.
    /// A grid series rides as a plane; its meta is what says it's a series rather than a gridline.
    /// A series that can't be read is left out with a warning.
    /// </summary>
    public bool Add(IDataAccess access, Definition def, object item, MetaData meta, Arrival at, string input)
    {
        if (ModelEntity.Plain(item) is global::Rhino.Geometry.Plane series
            && GridSeriesValues.Carries(meta) is true)
        {
            // Lengths are converted with the document's metres per unit, so a 10-unit spacing in
            // millimetres becomes 0.01 m.
            if (GridSeriesValues.Read(series, meta, hw.MetresPerUnit) is { } seriesValues)
                def.GridSeries.Add(seriesValues with { Key = Key(item, at, EntityKind.GridSeries) });
            else
                LeftOut(access, item, at, input);
            // True even when the series is left out: the item was a series, so no other kind may
            // claim it.
            return true;
        }

        // Checked after the series test, so a plane whose meta doesn't mark it as a series is
        // recorded as a gridline rather than dropped.
        if (ModelEntity.Plain(item) is global::Rhino.Geometry.Plane || GridlineValues.IsShape(item, meta))
            _lines.Add((def, item, meta, at, input));
        else if (FramingValues.Of(item, meta, hw) is { } frame)
            def.Framings.Add(frame with { At = at });
        else if (MassValues.Of(item, meta, hw) is { } mass)
            def.Masses.Add(mass with { At = at });
        else if (VoidCutterValues.Of(item, meta, hw) is { } cutter)
            def.VoidCutters.Add(cutter with { At = at });
        else
            return false;

        return true;
    }

    /// <summary>
    /// Resolves and adds the recorded lines — after every input has been read. A line naming a series
    /// that isn't there, or one that can't be read, is left out with a warning naming the input it
    /// came in through.
    /// </summary>
    public void Put(IDataAccess access)
    {
        foreach (var (def, item, meta, at, input) in _lines)
        {
            GridSeriesSpec? series = null;
            // A line naming no series reads with a null series; only a name that matches nothing
            // is left out.
            if (GridlineValues.SeriesName(meta) is { } named && (series = def.GridSeries
                    .FirstOrDefault(s => s.Name == named)) is null)
            {
                LeftOut(access, item, at, input);
                continue;
            }

            if (GridlineValues.Read(item, meta, series, hw.MetresPerUnit) is { } lineSpec)
                def.Gridlines.Add(lineSpec with { Key = Key(item, at, EntityKind.Gridline) });
            else
                LeftOut(access, item, at, input);
        }

        // Cleared so a second call doesn't add the same lines twice.
        _lines.Clear();
    }

    /// <summary>Warns that an item didn't resolve to anything addable, naming the input it came in
    /// through and the index it was at — the path points at a list, and this shape's a member of it.</summary>
    public static void LeftOut(IDataAccess access, object item, Arrival at, string input) =>
        access.AddWarning("Left out", $"{input}, item {at.Index} of {at.Path}: {ModelEntity.Plain(item).GetType().Name} "
            + "is not a line member, surface member, node, support or modelling object; left out.");
}
