/*
 * Turns one force diagram from a results view into a text formula per line member, along with the
 * stretch of x that formula covers. SolveInstance reads the model handle and registers a request
 * for cross sections and for the span fields of the picked quantity. It then waits for a view and
 * picks a single case or an envelope side. Each member's pieces are walked in order with a running
 * offset, so piece formulas land at their place along the whole member, and the piece lengths add
 * up to the domain. Formulas and domains come out in matching order, one pair per member.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

// Member formulas, for Grasshopper's Evaluate: the forces along a line member as formulas in x, the
// distance from its start, in the length unit, one per member. F goes into Evaluate and Domain into a
// Range. A member with no forces along it gets no formula.
public sealed class MemberFormulasComponent : AskingComponent
{
    /// <summary>
    /// Base names of the two outputs; each solve renames them with the unit appended in brackets.
    /// </summary>
    private const string Formula = "Expression";
    private const string Stretch = "Domain";

    public MemberFormulasComponent() : base(
        "Member formulas",
        "Formulas",
        "Get an internal force along the line members as a formula in x, for Grasshopper's Evaluate component.",
        "Superstructure",
        Ribbon.Group("Results"))
    { }

    public override Guid ComponentGuid => new Guid("3f8d21c6-5e47-4b9a-a0d3-7c16e9b4f052");

    protected override System.Drawing.Bitmap Icon => Superstructure.Grasshopper.Icons.Get("member_formulas");

    public override GH_Exposure Exposure => GH_Exposure.quarternary;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddParameter(ResultsInput.CaseParam(ResultKind.Uls));
        p.AddParameter(ChoiceInput.Make("Quantity", "Q", "Force to give the formula of",
            ResultQuantities.ForceChoice, DiagramQuantity.My));
        p.AddParameter(new LineMemberParam(), "Line members",
            Nicknames.Of("Line member"), "Only these line members. Default: all.",
            GH_ParamAccess.list);
        // Index 3 is the line members list; leaving it empty means every line member is used.
        p[3].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager p)
    {
        p.AddTextParameter(Formula, "F",
            "Formula of the force in x, one per member, for the F input of Grasshopper's Evaluate. "
            + "x is the distance from the member's start, in the length unit. Where the formula changes "
            + "along a member, it is written If(x≤a, …, …).",
            GH_ParamAccess.item);
        p.AddIntervalParameter(Stretch, "D",
            "The x the formula holds for, 0 to the member's length, one per member. Grasshopper's Range "
            + "makes values of x from it.",
            GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var handle = ResultsInput.Handle(this, da, 0);
        if (handle == null)
        {
            return;
        }

        var quantity = ChoiceInput.Read(this, da, 2, ResultQuantities.ForceChoice);
        // If nothing is read, or the choice is not a DiagramQuantity, the solve stops without
        // output.
        if (quantity is not DiagramQuantity picked)
        {
            return;
        }
        var info = ResultQuantities.Diagrams[picked];

        var wanted = new List<LineMemberGoo>();
        da.GetDataList(3, wanted);
        // ids may be null, which later stands for every line member.
        var ids = ResultsInput.MemberIds(this, da, 3, handle);

        // Cross sections are requested because their pieces give the lengths; the span fields are
        // requested only for the picked quantity's key and the shown case.
        var view = AskAndWait(handle, da, 1, shown =>
        {
            Want(handle, ResultWant.CrossSections, null, ids, null);
            Want(handle, ResultWant.SpanFields, info.Key, ids, shown);
        });
        if (view == null)
        {
            return;
        }

        if (view.Tick.Length == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "No results yet.");
            return;
        }

        var chosen = ResultsInput.Select(this, da, 1, view);
        if (chosen == null)
        {
            return;
        }

        // Envelope diagrams are stored under the key "envelope", while a single case's diagrams
        // are stored under its id.
        var fieldKey = chosen.Envelope ? "envelope" : chosen.Case.Id;
        // The diagram's values per piece; the quantity's unit is the diagram's own.
        if (!view.SpanFields.TryGetValue(fieldKey, out var layers)
            || !layers.TryGetValue(info.Key, out var diagram)
            || view.CrossSections == null)
        {
            ResultsInput.Show(this, chosen, info.Own);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                $"The {info.Name} along the members is not in yet; it comes with the next solve.");
            return;
        }
        ResultsInput.Show(this, chosen,
            Envelopes.FoldedOver(diagram.Purpose, info.Own));

        // Pieces with Surface set belong to surface members; if no piece is a line piece, there is
        // nothing to write a formula for.
        if (!view.CrossSections.Pieces.Any(p => !p.Surface))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model has no line members.");
            return;
        }

        // The min or max side only applies under an envelope; a single case passes null.
        var minmax = chosen.Envelope ? chosen.Side : (EnvelopeReduction?)null;
        var unit = ResultUnits.Default.For(diagram.Quantity, diagram.Unit);
        var factor = unit.Scale;
        var settings = DefinitionSettings.Of(OnPingDocument());
        ParamNames.Rename(Params.Output[0], "Expression [" + unit.Unit + "]");
        ParamNames.Rename(Params.Output[1], "Domain [" + settings.UnitOf(Quantity.Length) + "]");

        // With no member filter, every distinct member id among the line pieces is taken.
        var chosenIds = ids ?? view.CrossSections.Pieces
            .Where(p => !p.Surface)
            .Select(p => p.MemberId).Distinct().ToList();
        var perMember = MemberForcesComponent.Order(handle, wanted, chosenIds);
        var lengths = MemberFunctions.Lengths(view.CrossSections.Pieces);
        var none = new List<double>();
        // A piece with no length entry yields an empty list, so its Sum is 0 and the offset does
        // not move.
        List<double> Values(string hex) => lengths.GetValueOrDefault(hex, none);

        var formulas = new List<GH_String>(perMember.Count);
        var domains = new List<GH_Interval>(perMember.Count);
        var nothing = 0;
        for (var i = 0; i < perMember.Count; i++)
        {
            var spans = new List<MemberFormula>();
            // x is the length into the whole member.
            var offset = 0.0;
            foreach (var (hex, first, last) in perMember[i])
            {
                if (diagram.Members.TryGetValue(hex, out var diagrams))
                {
                    spans.AddRange(MemberFunctions.Formulas(diagrams, Values(hex), minmax, offset)
                        .Select(f => f.In(factor, settings.MetresPerLength)));
                }
                // The offset advances even for a piece with no diagram, so the pieces after it
                // keep their true position.
                offset += Values(hex).Sum();
            }

            if (spans.Count == 0)
            {
                nothing++;
            }
            // A null entry stands in for a member without forces, so formulas stay index-aligned
            // with domains, which always get an entry.
            formulas.Add(spans.Count > 0
                ? new GH_String(MemberFormula.Function(spans))
                : null);
            domains.Add(new GH_Interval(new global::Rhino.Geometry.Interval(0, offset / settings.MetresPerLength)));
        }

        if (nothing > 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                nothing == 1
                    ? "1 member has no forces along its length (a rigid link has none), so no formula."
                    : $"{nothing} members have no forces along their length (a rigid link has none), "
                      + "so no formulas.");
        }

        Outputs.List(da, 0, formulas);
        Outputs.List(da, 1, domains);
    }
}
