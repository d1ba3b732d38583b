/*
 * Turns a list of contour results into isoline polylines and their level values, with one output
 * branch per input result. A step is chosen first: a typed Spacing if Isolines.Spacing accepts it,
 * otherwise a default taken from the colour maps the results carry. Each result's lines come from
 * a cache keyed by its isoline key and the step. Draw converts them into curves, numbers, preview
 * segments and a box, and these are appended to the branch with the same index as the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// Lines of equal value drawn on contours, one branch per result.
/// </summary>
public sealed class IsolinesComponent : DrawingComponent
{
    public IsolinesComponent()
        : base("Isolines", "Isolines",
            "Draw lines of equal value on contours. Zero is always a line.",
            "Superstructure", Superstructure.Contracts.Ribbon.Group("Results")) { }

    public override Guid ComponentGuid => new("6d2e9a41-3c7b-4f58-8e1d-b04f5a92c6e3");

    /// <summary>Drawn once per contour, and then whenever the spacing changes.</summary>
    private readonly SolveCache<(object Key, double Spacing), Drawn> _drawn = new();

    protected override System.Drawing.Bitmap Icon => Icons.Get("plot");
    public override GH_Exposure Exposure => GH_Exposure.senary | GH_Exposure.obscure;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(new ResultParam(), "Results", "Res",
            "Results from Contour or Line contour.", GH_ParamAccess.list);
        p.AddNumberParameter("Spacing", "Sp",
            "Step between lines, in the unit of the results. Default: a round step, about one line per colour of the gradient.",
            GH_ParamAccess.item);
        // Spacing may be left empty, in which case GetData returns false and the automatic step is
        // used.
        p[1].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddCurveParameter("Lines", "L",
            "Isolines as polylines on each contour, one branch per result.",
            GH_ParamAccess.tree);
        p.AddNumberParameter("Values", "V",
            "Value of each line, one branch per result.", GH_ParamAccess.tree);
    }

    protected override void SweepCaches() => _drawn.Sweep();

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var results = ResultParam.Contours(this, da, 0);
        // With no results the component stops before setting any output.
        if (results.Count == 0) return;

        double giveSpacing = 0;
        var typed = da.GetData(1, ref giveSpacing) ? (double?)giveSpacing : null;

        // Cleared on each solve so that a step shown for an automatic spacing does not linger once
        // a valid Spacing is typed.
        Message = null;
        var carries = results
            .Select(r => r?.Value?.Map)
            .OfType<ColourMap>().ToList();
        // The default spans all results together: maps over 0..10 and 5..20 give a range of 0..20
        // and the largest stop count among them. Results without a map are skipped, and if none
        // has one there is no default.
        var fromTheResults = carries.Count == 0 ? null
            : Isolines.DefaultSpacing(
                carries.Min(m => m.Lo), carries.Max(m => m.Hi),
                carries.Max(m => m.Stops.Count));

        // wasTyped comes back true when a typed value was rejected in favour of the automatic
        // step. A null spacing means neither source gave a step.
        double? spacing = Isolines.Spacing(typed, fromTheResults, out bool wasTyped);
        if (wasTyped) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            "Spacing must be more than zero; the automatic step is used.");
        if (spacing is not double step)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "Spacing: these results have no colour range to take a step from. Give a Spacing.");
            return;
        }

        if (typed is null || wasTyped)
        {
            // The unit comes from the first result whose field or line face names one. If none
            // does, the null unit leaves a trailing space that TrimEnd removes, giving e.g. "Every
            // 5".
            var unit = results.Select(r => r?.Value?.Field?.Unit ?? r?.Value?.LineFace?.Unit)
                              .FirstOrDefault(u => !string.IsNullOrEmpty(u));
            // The step is written in the results' own unit, as a legend writes its range.
            Message = ("Every " + LegendText.Plain(step) + " " + unit).TrimEnd();
        }

        var lines     = new GH_Structure<GH_Curve>();
        var levels    = new GH_Structure<GH_Number>();
        int unlabelled = 0;

        var parent = da.ParameterTargetPath(0);
        for (int i = 0; i < results.Count; i++)
        {
            var branch = parent.AppendElement(i);
            // Paths are made before the source check, so a result without values still gets its
            // own empty branch and branch i stays matched to input i.
            lines.EnsurePath(branch);
            levels?.EnsurePath(branch);

            var source = results[i]?.Value?.IsolineSource;
            if (source is null) { unlabelled++; continue; }

            // Drawing runs only on a cache miss for this source and step, so a re-solve with the
            // same inputs reuses the converted curves.
            var d = _drawn.Get((source.IsolineKey, step), () => Draw(source.Isolines(step, 300)));
            // A refusal is reported as a warning, but whatever lines the set holds are still
            // output.
            if (d.Refused is not null)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Result {i}: {d.Refused}");

            Preview.Lines(d.Segments, d.Box);
            lines.AppendRange(d.Curves, branch);
            levels?.AppendRange(d.Levels, branch);
        }

        if (unlabelled > 0)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, unlabelled == 1
                ? "One contour has no values: its results are gone."
                : $"{unlabelled} contours have no values: their results are gone.");

        da.SetDataTree(0, lines);
        if (levels is not null) da.SetDataTree(1, levels);
    }

    /// <summary>One result's lines, turned into what the rest of Grasshopper carries.</summary>
    private sealed class Drawn
    {
        public required List<GH_Curve>   Curves;
        public required List<GH_Number>  Levels;
        public required Line[]           Segments;
        public required BoundingBox      Box;
        public string Refused;
    }

    /// <summary>
    /// Keeps Curves and Levels index-matched, with one curve and one level per line in set order.
    /// The box starts empty and grows by union with each polyline.
    /// </summary>
    private static Drawn Draw(IsolineSet set)
    {
        var curves   = new List<GH_Curve>(set.Lines.Count);
        var levels   = new List<GH_Number>(set.Lines.Count);
        var segments = new List<Line>();
        var box      = BoundingBox.Empty;

        foreach (var line in set.Lines)
        {
            var a = line.Points;
            var pts = new Polyline(line.PointCount);
            // Points arrive as a flat x, y, z array, so nine numbers make three points. A trailing
            // group shorter than three is ignored.
            for (int i = 0; i + 2 < a.Length; i += 3) pts.Add(a[i], a[i + 1], a[i + 2]);

            // A polyline of n points yields n − 1 segments, so three points add two and a single
            // point adds none.
            for (int i = 1; i < pts.Count; i++) segments.Add(new Line(pts[i - 1], pts[i]));
            box.Union(pts.BoundingBox);

            curves.Add(new GH_Curve(new PolylineCurve(pts)));
            levels.Add(new GH_Number(line.Level));
        }

        return new Drawn { Curves = curves, Levels = levels,
                           Segments = [.. segments], Box = box, Refused = set.Refused };
    }
}
