/*
 * Plots one surface quantity of a chosen load case as coloured model surfaces, with a legend.
 * Process reads the model handle, the case, the quantity (input 2, default UMag), the clamp range,
 * the gradient, the pinned units and an optional member filter. It asks for results through
 * AskAndWait and selects the reply for the case. It then builds the plot in the component's own
 * SurfaceContour and writes the four outputs through ContourParts.Set. Every early return leaves
 * the outputs unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using GrasshopperIO;
using Rhino;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>Contour of a surface quantity: picks a case and a quantity, asks for its results, and plots
/// the model's surfaces coloured by value, with a legend.</summary>
[IoId("4efb7386-a0bb-49e2-8984-3e5a6f614d45")]
public sealed class ContourComponent : DrawingResultComponent
{
    static readonly ComponentText T = ResultTexts.Contour;
    /// <summary>
    /// Plot state kept across solutions; SweepCaches hands it to Sweep.
    /// </summary>
    readonly SurfaceContour _contour = new();

    public ContourComponent() : base(T, "Results") { }
    public ContourComponent(IReader reader) : base(reader) { }

    protected override string IconName => "plot_colour";
    public override IEnumerable<Guid> SupportedPins => ContourParts.Pins;

    protected override void AddInputs(InputAdder inputs)
    {
        ResultComponent.AddModel(inputs);
        ResultComponent.AddCase(inputs, T.Inputs[1]);
        // Process reads input 2 with the same choice set and default, so the two calls must stay
        // in step.
        ChoiceText.Add(inputs, T.Inputs[2], ResultQuantities.SurfaceChoice, SurfaceQuantity.UMag);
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
        // A null choice stops the solve before any request is made.
        if (ChoiceText.Read(access, 2, T.Inputs[2].Name, ResultQuantities.SurfaceChoice, SurfaceQuantity.UMag) is not { } quantity)
            return;
        var info = ResultQuantities.Surfaces[quantity];
        var clamp = ContourParts.Range(access);
        var palette = ContourParts.Gradient(access);
        var units = PinnedUnits.Read(access, Document, this, handle);
        // Null when input 5 is unwired; Ask receives it as is.
        var mine = ContourParts.MemberIds(access, 5, handle, T.Inputs[5].Name, Parameters.Input(5), units);
        var frames = AskAndWait(access, handle, caseText,
            chosen => SurfaceContour.Ask(Asker, handle, InstanceId, info.Key, mine, chosen));
        if (frames == null) return;
        var reply = ResultComponent.Select(access, frames, caseText);
        // A missing reply raises the remark only when no ticks have arrived at all; otherwise the
        // solve ends silently.
        if (reply == null)
        {
            if (frames.Tick.Length == 0) access.AddRemark("No results", "No results yet.");
            return;
        }
        var notes = new List<ResultNote>();
        var plot = _contour.Plot(handle, frames, reply, info, palette, clamp,
            units.MetresPerUnit, Units(access, units), notes, out var label);
        // Label is assigned even when the plot gives back null.
        Label = label;
        ResultComponent.Say(access, notes);
        // Notes have already been reported, so warnings show even when nothing is drawn.
        if (plot == null) return;
        // The metas are keyed by member id; Set looks each result's drawing up there.
        var metas = ContourDrawing.Plain(Document, handle, units.MetresPerUnit, false);
        ContourParts.Set(access, plot, metas);
    }

}
