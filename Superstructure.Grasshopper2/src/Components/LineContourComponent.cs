/*
 * Plots one line quantity of a chosen load case as coloured member lines, with a legend, following
 * the same steps as the surface contour. Here the quantity defaults to My and the whole quantity
 * info is passed to Ask. The member filter also accepts curves and member specs. Results arrive
 * through AskAndWait and are drawn by the component's own LineContourPlot. ContourParts.Set writes
 * them to the four shared outputs.
 */
using System;
using System.Collections.Generic;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using GrasshopperIO;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>Contour of one line quantity along the model's members: choose a case and a quantity;
/// the lines draw coloured by value, with a legend.</summary>
[IoId("a3f1c7e2-5b94-4d08-9e6a-2c7d8b41f053")]
public sealed class LineContourComponent : DrawingResultComponent
{
    static readonly ComponentText T = ResultTexts.LineContour;
    /// <summary>
    /// Plot state kept across solutions; SweepCaches hands it to Sweep.
    /// </summary>
    readonly LineContourPlot _contour = new();

    public LineContourComponent() : base(T, "Results") { }
    public LineContourComponent(IReader reader) : base(reader) { }

    protected override string IconName => "plot_colour";
    public override IEnumerable<Guid> SupportedPins => ContourParts.Pins;

    protected override void AddInputs(InputAdder inputs)
    {
        ResultComponent.AddModel(inputs);
        ResultComponent.AddCase(inputs, T.Inputs[1]);
        ChoiceText.Add(inputs, T.Inputs[2], ResultQuantities.LineChoice, LineQuantity.My);
        ContourParts.AddRest(inputs, T);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
        ContourParts.AddOutputs(outputs, T);
    }

    protected override void SweepCaches() => _contour.Sweep();

    protected override void Process(IDataAccess access)
    {
        if (ResultComponent.Handle(access) is not { } handle) return;
        var caseText = ResultComponent.CaseText(access, 1);
        if (ChoiceText.Read(access, 2, T.Inputs[2].Name, ResultQuantities.LineChoice, LineQuantity.My) is not { } quantity)
            return;
        var info = ResultQuantities.Lines[quantity];
        var clamp = ContourParts.Range(access);
        var palette = ContourParts.Gradient(access);
        var units = PinnedUnits.Read(access, Document, this, handle);
        // true makes wired curves and member specs resolve to member ids instead of drawing "Not a
        // member" warnings.
        var mine = ContourParts.MemberIds(access, 5, handle, T.Inputs[5].Name, Parameters.Input(5), units, true);
        var frames = AskAndWait(access, handle, caseText,
            shown => LineContourPlot.Ask(Asker, handle, InstanceId, info, mine, shown));
        if (frames == null) return;
        var reply = ResultComponent.Select(access, frames, caseText);
        // The tick check comes before the reply check, so an empty tick list always gives the
        // remark, even when a reply was selected.
        if (frames.Tick.Length == 0)
        {
            access.AddRemark("No results", "No results yet.");
            return;
        }
        if (reply == null) return;
        var notes = new List<ResultNote>();    
        var plot = _contour.Plot(handle, frames, reply, info, palette, clamp,
            units.MetresPerUnit, Units(access, units), notes, out var label);
        // A null label keeps the previous one.
        if (label != null) Label = label;
        ResultComponent.Say(access, notes);
        if (plot == null) return;
        // The metas are keyed by member id, which Set uses to match each result to its drawing.
        var metas = ContourDrawing.Plain(Document, handle, units.MetresPerUnit, false);
        ContourParts.Set(access, plot, metas);
    }
}
