/*
 * Turns a twig of surface results into contour polylines and their levels, with one output branch
 * for each result that can be drawn. Process first gathers the results that have values and counts
 * the diagram-line items it cannot draw. It then settles one spacing for the whole twig: either
 * the given Spacing or a step worked out from the combined colour ranges. Each result's rings are
 * converted by Draw and kept in a cache keyed by the result's isoline key and the spacing, and
 * PostProcess calls Sweep on that cache after each solution. Curves, per-level meta data and
 * levels are set as trees that share the same paths.
 */
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Draws a result as rings at fixed levels, one set per result.
/// </summary>
[IoId("6d2e9a41-3c7b-4f58-8e1d-b04f5a92c6e3")]
public sealed class IsolinesComponent : Component
{
    private static readonly ComponentText T = ResultTexts.IsolinesText;
    /// <summary>
    /// The key pairs the field's key object with the spacing. A new spacing therefore draws again,
    /// while the same field and spacing reuse the curves drawn earlier.
    /// </summary>
    private readonly SolveCache<(object Key, double Spacing), Drawn> _drawn = new();

    public IsolinesComponent() : base(Places.Nomen(T.Name, T.Description, "Results"))
    {
        Threading = ThreadingState.Maybe;
    }

    public IsolinesComponent(IReader reader) : base(reader)
    {
        Threading = ThreadingState.Maybe;
    }

    protected override IIcon IconInternal => Icons.Get("plot") ?? base.IconInternal;

    protected override void AddInputs(InputAdder inputs)
    {
        var p = T.Inputs;
        inputs.AddGeneric(p[0].Name, p[0].Nickname, p[0].Text, Access.Twig, Requirement.Required);
        inputs.AddNumber(p[1].Name, p[1].Nickname, p[1].Text, Access.Item, Requirement.Optional);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
        var p = T.Outputs;
        outputs.AddCurve(p[0].Name, p[0].Nickname, p[0].Text, Access.Tree);
        outputs.AddNumber(p[1].Name, p[1].Nickname, p[1].Text, Access.Tree);
    }

    protected override void PostProcess(Solution solution, FleetingCustomData customData)
    {
        // This runs once per solution after every Process call, and before the base PostProcess.
        _drawn.Sweep();
        base.PostProcess(solution, customData);
    }

    protected override void Process(IDataAccess access)
    {
        // The input is read as a whole twig, so one call sees every item of a branch and can
        // choose one spacing shared by all of them.
        if (!access.GetTwig<object>(0, out var twig) || twig is null)
        {
            return;
        }
        var todo = new List<(SurfaceResult Result, MetaData Meta)>();
        var leftOut = 0;
        // Null items are skipped, and results with NoValues are dropped without a warning. Other
        // items count as left out only when their meta carries diagram-line values; anything else
        // is ignored without a warning.
        for (var g = 0; g < twig.LeafCount; g++)
        {
            if (twig.NullAt(g))
            {
                continue;
            }
            var meta = twig.MetaAt(g) ?? MetaData.Empty;
            if (twig.ItemAt(g) is SurfaceResult r)
            {
                if (!r.NoValues)
                {
                    todo.Add((r, meta));
                }
            }
            else if (DiagramValues.Line(meta) is not null)
            {
                leftOut++;
            }
        }
        // Rings are over a surface, and say so.
        if (leftOut > 0)
        {
            access.AddWarning("Left out",
                DrawnResultTexts.DiagramLinesLeftOut(T.Name, leftOut));
        }
        if (todo.Count == 0)
        {
            return;
        }
        // The label is cleared once there is something to draw. It is set again below only when
        // the step is automatic.
        Label = "";
        double? given = access.GetItem<double>(1, out var spacing) ? spacing : null;
        // No Spacing takes a step from the results' colour ranges.
        var ranges = todo.Select(r => r.Result.Map).OfType<ColourMap>().ToList();
        // The fallback spans the lowest Lo and highest Hi over all colour maps and uses the
        // largest stop count. For example, maps of 0..10 and -5..20 give -5..20. Maps that are not
        // ColourMap add nothing, and if there are none the fallback is null.
        double? fallback = ranges.Count == 0
            ? null
            : Isolines.DefaultSpacing(ranges.Min(m => m.Lo), ranges.Max(m => m.Hi),
                ranges.Max(m => m.Stops.Count));
        // When chosen is true, the given Spacing was not used and the automatic step took its
        // place, as the warning below states.
        var step = Isolines.Spacing(given, fallback, out var chosen);
        if (chosen)
        {
            access.AddWarning("Spacing", "Spacing must be more than zero; the automatic step is used.");
        }
        // Having no step means no usable Spacing and no colour range, so nothing is output.
        if (!step.HasValue)
        {
            access.AddWarning("Spacing", "Spacing: these results have no colour range to take a step from. Give a Spacing.");
            return;
        }
        spacing = step.Value;
        // The label shows the step only when it was automatic. Its unit comes from the first
        // result that has a non-empty one, or is null if none does.
        if (!given.HasValue || chosen)
        {
            Label = DrawnResultTexts.Every(spacing,
                todo.Select(r => UnitOf(r.Result)).FirstOrDefault(u => !string.IsNullOrEmpty(u)));
        }
        var curves = new PolylineCurve[todo.Count][];
        var metas = new MetaData[todo.Count][];
        var levels = new double[todo.Count][];
        var skipped = 0;
        for (var i = 0; i < todo.Count; i++)
        {
            var (result, meta) = todo[i];
            if (result.IsolineSource is null)
            {
                // A result without a ring source gives no rings, and says so.
                skipped++;
                curves[i] = Array.Empty<PolylineCurve>();
                metas[i] = Array.Empty<MetaData>();
                levels[i] = Array.Empty<double>();
                continue;
            }
            // The rings for the same field and step are kept, so a redraw finds them again.
            var drawn = _drawn.Get((result.IsolineSource.IsolineKey, spacing),
                () => Draw(result.IsolineSource.Isolines(spacing, 300)));
            if (drawn.Refused is not null)
            {
                access.AddWarning("Not drawn",
                    DrawnResultTexts.Refused(i, drawn.Refused));
            }
            var unit = UnitOf(result);
            curves[i] = drawn.Curves;
            levels[i] = drawn.Levels;
            // Each level is one value portion; one branch per result.
            metas[i] = drawn.Levels
                .Select(level => DiagramValues.Isoline(meta, level, unit)).ToArray();
        }
        if (skipped > 0)
        {
            access.AddWarning("No values", DrawnResultTexts.ContoursGone(skipped));
        }
        var paths = new Paths(Enumerable.Range(0, todo.Count).Select(m => new Path(m)).ToArray());
        access.SetTree(0, Garden.TreeFromArrays(paths, curves, metas));
        access.SetTree(1, Garden.TreeFromArrays(paths, levels));
    }

    // The labels' unit is the result's own; a map that carries none gives none.
    static string? UnitOf(SurfaceResult r) => r.Field?.Unit ?? r.LineFace?.Unit;

    /// <summary>
    /// Points is a flat x, y, z array read three values at a time. The loop stops when fewer than
    /// three values remain, so a length of 7 gives two points. PointCount only sets the capacity.
    /// </summary>
    static Drawn Draw(IsolineSet set)
    {
        var curves = new PolylineCurve[set.Lines.Count];
        var levels = new double[set.Lines.Count];
        for (var i = 0; i < curves.Length; i++)
        {
            var line = set.Lines[i];
            var xyz = line.Points;
            var polyline = new Polyline(line.PointCount);
            for (var k = 0; k + 2 < xyz.Length; k += 3)
            {
                polyline.Add(xyz[k], xyz[k + 1], xyz[k + 2]);
            }
            curves[i] = new PolylineCurve(polyline);
            levels[i] = line.Level;
        }
        return new Drawn(curves, levels, set.Refused);
    }

    /// <summary>
    /// This is what the cache holds: curves and levels in parallel order, plus the set's refusal
    /// message, or null when there is none.
    /// </summary>
    private sealed record Drawn(PolylineCurve[] Curves, double[] Levels, string? Refused);
}
