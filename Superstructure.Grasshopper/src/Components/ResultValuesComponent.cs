/*
 * Gathers diagram polylines and contour fields from the Results input and turns them into value
 * labels at the chosen positions. It previews them as text or dots, and outputs each value, plane
 * and text. The preview is cleared before each run, filled during each solve and sealed
 * afterwards. It is released when the component leaves the document or the document closes, and
 * drawing and baking read it. Diagram label planes are rescaled to model units, while contour
 * labels are added as they come. When every label shares one unit, the first output's name carries
 * that unit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// Shows the numbers of a plotted diagram, reactions or contour as 3D text or dots: at each member's
/// peaks, its turning points, at a spacing, or at every station.
/// </summary>
public sealed class ResultValuesComponent : GH_Component
{
    public ResultValuesComponent()
        : base("Result values", "Values",
               "Show the numbers on a diagram, reactions or contour, as 3D text or dots.",
               "Superstructure", Ribbon.Group("Results")) { }

    public override Guid ComponentGuid => new("a681b7d2-e960-4b09-aa0d-db1cc69c610b");
    protected override System.Drawing.Bitmap Icon => Icons.Get("result_values");
    public override GH_Exposure Exposure => GH_Exposure.senary;

    /// <summary>
    /// One preview gathers the labels of every iteration of a solution, between BeforeSolveInstance
    /// and AfterSolveInstance.
    /// </summary>
    private readonly TextPreview _preview = new();

    public override void RemovedFromDocument(GH_Document document)
    {
        _preview.Release();
        base.RemovedFromDocument(document);
    }

    public override void DocumentContextChanged(GH_Document document, GH_DocumentContext context)
    {
        // Only closing the document releases the preview; other context changes keep it.
        if (context == GH_DocumentContext.Close) _preview.Release();
        base.DocumentContextChanged(document, context);
    }

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        var fields = ResultValues.Inputs;
        p.AddParameter(new ResultParam(), fields[0].Item1, fields[0].Item2, "Results from Diagram, Reactions, Contour or Line contour.", GH_ParamAccess.list);
        p.AddParameter(ChoiceInput.Make(fields[1].Item1, fields[1].Item2,
            "Where the numbers go: each member's largest and smallest (Peaks), its ends, turning points and jumps (Turns), at a spacing (Interval), or every station (All)",
            ResultValues.Show, ValueShow.Peaks));
        p.AddNumberParameter(fields[2].Item1, fields[2].Item2, "Distance between numbers along a member, in the length unit. Interval only. Default: 1 m.", GH_ParamAccess.item);
        p.AddIntegerParameter(fields[3].Item1, fields[3].Item2, "Significant figures. Default: 3.", GH_ParamAccess.item);
        p.AddParameter(ChoiceInput.Make(fields[4].Item1, fields[4].Item2, "3D text in the model, or a dot at screen size",
            TextStyles.Style, TextStyle.Text3d));
        p.AddNumberParameter(fields[5].Item1, fields[5].Item2, "Height of 3D text, in the length unit, or font size of a dot, in points. Default: 0.1 m, or 12 points.", GH_ParamAccess.item);
        // Results, position and style must be given; interval, digits and size fall back to
        // defaults.
        p[2].Optional = p[3].Optional = p[5].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        var fields = ResultValues.Outputs;
        p.AddNumberParameter(fields[0].Item1, fields[0].Item2, "Each number, in the unit named on the output.", GH_ParamAccess.list);
        p.AddPlaneParameter(fields[1].Item1, fields[1].Item2, "Plane of each number's text, in the same order.", GH_ParamAccess.list);
        p.AddTextParameter(fields[2].Item1, fields[2].Item2, "Each number as shown, with its unit.", GH_ParamAccess.list);
    }

    protected override void BeforeSolveInstance()
    {
        _preview.Clear();
        base.BeforeSolveInstance();
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var parts = new List<IGH_Goo>();
        if (!da.GetDataList(0, parts)) { return; }

        var show = ChoiceInput.Read(this, da, 1, ResultValues.Show) ?? ValueShow.Peaks;
        var settings = DefinitionSettings.Of(OnPingDocument());
        // The default interval is 1 m in the definition's length unit: with millimetres, at 0.001
        // m per unit, it is 1000.
        var interval = 1.0 / settings.MetresPerLength;
        da.GetData(2, ref interval);
        var digits = 3;
        da.GetData(3, ref digits);
        // Zero or negative digits are replaced by 3, with a warning.
        if (digits < 1) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Digits must be 1 or more; {3} is used."); digits = 3; }
        var style = ChoiceInput.Read(this, da, 4, TextStyles.Style) ?? TextStyle.Text3d;
        // The default size depends on the style, either text height or dot points. `!(height > 0)`
        // also catches NaN, because every comparison with NaN is false.
        var height = TextStyles.DefaultSize(style, settings.MetresPerLength);
        da.GetData(5, ref height);
        if (!(height > 0)) { height = TextStyles.DefaultSize(style, settings.MetresPerLength); AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Size must be more than zero; {height:0.###} is used."); }

        var diagrams = new List<(DiagramDrawing, DiagramPolyline)>();
        var parcels = new List<ContourPart>();
        // Diagram lines go to diagrams and surface results go to parcels, while any other goo is
        // skipped without a message.
        foreach (var goo in parts)
        {
            if (goo is DiagramLineGoo d)
            {
                if (d.Value is { } diagram) { diagrams.Add((diagram.Drawing, diagram.Line)); }
                continue;
            }

            if (goo is not SurfaceResultGoo r) { continue; }
            var surface = r.Value;
            // A surface's field is preferred over its line face; either one supplies member id,
            // positions, values, faces and unit.
            if (surface?.Field is { } field)
            {
                parcels.Add(new ContourPart(surface.Reference.MemberId, field.RestPositions,
                    field.Values, field.Block.Faces, field.Unit));
            }
            else if (surface?.LineFace is { } line)
            {
                parcels.Add(new ContourPart(surface.Reference.MemberId, line.Positions,
                    line.Values, line.Block.Faces, line.Unit));
            }
            else if (surface is { NoValues: true }) { continue; }
            else { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "A baked contour has no values: its results are gone. Plot it again."); }
        }

        var metresPerUnit = RhinoGeometry.ActiveMetresPerUnit();
        var labels = new List<ValueLabel>();
        if (diagrams.Count > 0)
        {
            // The interval is handed over in metres: 1000 mm × 0.001 gives 1 m.
            var set = ResultValues.Diagram(diagrams, show, interval * settings.MetresPerLength);
            foreach (var note in set.Notes) { AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, note); }
            // Diagram label planes are divided by metres per model unit; in a millimetre document
            // that factor is 0.001, so a plane at 2 lands at 2000.
            labels.AddRange(set.Labels.Select(l => l with { Plane = l.Plane.Scaled(1.0 / metresPerUnit) }));
        }
        if (parcels.Count > 0)
        {
            var set = ResultValues.Contour(parcels, show);
            foreach (var note in set.Notes) { AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, note); }
            // Contour labels are added without rescaling.
            labels.AddRange(set.Labels);
        }

        // The distinct units decide the output name: one non-empty unit goes in brackets, several
        // raise a remark and leave the plain name.
        var units = labels.Select(l => l.Unit).Distinct().ToList();
        if (units.Count > 1)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                $"The numbers are in {string.Join(", ", units)}; each text names its own.");
        }
        var named = units.Count == 1 && units[0].Length > 0
            ? $"{ResultValues.Outputs[0].Item1} [{units[0]}]"
            : ResultValues.Outputs[0].Item1;
        ParamNames.Rename(Params.Output[0], named);

        // The texts are computed once and shared by the preview and the third output, so the two
        // match item by item.
        var texts = labels.Select(l => ResultValues.Text(l.Value, l.Unit, digits)).ToList();
        for (var k = 0; k < labels.Count; k++)
        {
            _preview.Add(texts[k], labels[k].Plane, Color.Empty, height, style);
        }

        // All three outputs follow the label order, so item k of each one belongs to the same
        // label.
        Outputs.List(da, 0, labels.Select(l => new GH_Number(l.Value)));
        Outputs.List(da, 1, labels.Select(l => new GH_Plane(TextPreview.ToPlane(l.Plane))));
        Outputs.List(da, 2, texts.Select(t => new GH_String(t)));
    }

    protected override void AfterSolveInstance()
    {
        // The preview is sealed after the last iteration; Any, Box, Draw and Bake then read it.
        _preview.Seal();
        base.AfterSolveInstance();
    }

    public override bool IsPreviewCapable => _preview.Any;
    public override BoundingBox ClippingBox => _preview.Box;
    /// <summary>
    /// Nothing is drawn in the mesh pass; the text is drawn in the wire pass.
    /// </summary>
    public override void DrawViewportMeshes(IGH_PreviewArgs args) { }

    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
        // Hidden or locked components draw nothing; the selection state is handed to the preview.
        if (Hidden || Locked) { return; }
        _preview.Draw(args, Attributes.Selected);
    }

    public override bool IsBakeCapable => _preview.Any;

    /// <summary>Bake the text as what it is, rather than as a preview that goes when the run does.</summary>
    public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) =>
        BakeGeometry(doc, doc.CreateDefaultAttributes(), obj_ids);

    public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids) =>
        _preview.Bake(doc, att, obj_ids);
}
