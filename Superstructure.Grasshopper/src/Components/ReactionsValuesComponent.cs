/*
 * Reads the support reactions of one case or envelope side, converts them from N and N·m to kN and
 * kN·m, and lists them with their node points. Under an envelope, rows are built from each
 * reaction's max/min pair; otherwise the case's stored rows are used. Every row's force goes into
 * the sum. Only rows whose node is found among the view's nodes go into the three lists, which
 * therefore stay aligned with one another. The sum is set only for a single case.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

// Reactions values, the thin frontend: this case's support reactions and their sum, in kN and kN·m.
// Edge supports carry no single point and sit in the sum but not in the lists.
public sealed class ReactionsValuesComponent : AskingComponent
{
    public ReactionsValuesComponent() : base(
        "Reactions values",
        "Reactions values",
        "Get the support reactions as forces and moments.",
        "Superstructure",
        Ribbon.Group("Results"))
    { }

    public override Guid ComponentGuid => new Guid("88b16cc0-1929-438f-91ef-4c788635435b");

    protected override System.Drawing.Bitmap Icon => Superstructure.Grasshopper.Icons.Get("reactions_values");

    public override GH_Exposure Exposure => GH_Exposure.tertiary;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddParameter(ResultsInput.CaseParam(ResultKind.Uls));
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager p)
    {
        p.AddVectorParameter(ResultsInput.WithUnit("Forces", ResultUnits.Kilonewton), "F",
            "Forces in global axes.", GH_ParamAccess.list);
        p.AddVectorParameter(ResultsInput.WithUnit("Moments", ResultUnits.KilonewtonMetre), "M",
            "Moments in global axes.", GH_ParamAccess.list);
        p.AddPointParameter("Nodes", "N", "Supported nodes, in the same order.", GH_ParamAccess.list);
        p.AddVectorParameter(ResultsInput.WithUnit("Sum", ResultUnits.Kilonewton), "S",
            "Sum of the forces.", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var handle = ResultsInput.Handle(this, da, 0);
        if (handle == null)
        {
            return;
        }

        // Only reactions are requested, with no member filter.
        var view = AskAndWait(handle, da, 1, t => Want(handle, ResultWant.Reactions, null, null, t));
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

        ResultsInput.Show(this, chosen, ResultKind.Uls);
        var rows = chosen.Envelope
            // Under an envelope the side is chosen along each reaction directly, never combined.
            ? view.EnvelopeReactions.Select(r => new ReactionRow(r.NodeId,
                Superstructure.Contracts.Envelopes.Side(r.ForceMax, r.ForceMin, chosen.Side),
                Superstructure.Contracts.Envelopes.Side(r.MomentMax, r.MomentMin, chosen.Side))).ToList()
            : view.Reactions.TryGetValue(chosen.Case.Id, out var rows1)
                ? rows1
                : null;
        // A single case with an empty row list goes on and gives empty lists and a zero sum, but
        // an empty envelope is treated as not yet arrived.
        if (rows == null || (chosen.Envelope && rows.Count == 0))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                chosen.Envelope
                    ? "The reaction envelope is not in yet; it comes with the next solve."
                    : "The reactions of this case are not in yet; they come with the next solve.");
            return;
        }

        var metres = RhinoGeometry.ActiveMetresPerUnit();
        // Node ids map to positions in metres, which are converted to model units when the points
        // are made.
        var nodes = view.Nodes.ToDictionary(n => n.Id, n => n.PositionM);
        var forces = new List<GH_Vector>();
        var moments = new List<GH_Vector>();
        var points = new List<GH_Point>();
        var sum = Vector3d.Zero;
        var hidden = 0;
        foreach (var row in rows)
        {
            // Dividing by 1000 turns N into kN, so a Z force of 2500 N becomes 2.5 kN.
            var f = new Vector3d(row.ForceN.X / 1000, row.ForceN.Y / 1000, row.ForceN.Z / 1000);
            // The force is added before the node lookup, so reactions without a point still count
            // in the sum.
            sum += f;
            if (!nodes.TryGetValue(row.NodeId, out var position))
            {
                hidden++;
                continue;
            }

            var m = new Vector3d(row.MomentNm.X / 1000, row.MomentNm.Y / 1000, row.MomentNm.Z / 1000);
            forces.Add(new GH_Vector(f));
            moments.Add(new GH_Vector(m));
            points.Add(new GH_Point(RhinoGeometry.ToPoint(position, metres)));
        }

        if (hidden > 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                $"{hidden} reactions of edge supports are in Sum but not in the lists: they have no single point.");
        }

        Outputs.List(da, 0, forces);
        Outputs.List(da, 1, moments);
        Outputs.List(da, 2, points);
        // Under an envelope, each row's side is picked on its own, so the rows do not form one
        // load state and no sum is given.
        if (!chosen.Envelope)
        {
            da.SetData(3, sum);
        }
    }
}
