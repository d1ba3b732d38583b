/*
 * Builds an edge support from a surface member, an edge number and a restraint input, and outputs
 * it as a Support. SolveInstance reads all three inputs first. It then checks the edge number
 * against the member's corner count before keying and building the spec, so a bad number gives a
 * warning and no output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>Creates a support along one edge of a surface member.</summary>
public sealed class EdgeSupportComponent : GH_Component
{
    public EdgeSupportComponent()
        : base("Edge support", "Edge support",
               "Create a support along one edge of a surface member.",
               "Superstructure", Ribbon.Group("Members")) { }

    public override Guid ComponentGuid => new("1fb8770c-25e5-4e07-9f09-7fc41ae2c4c6");
    protected override System.Drawing.Bitmap Icon => Icons.Get("edge_pin_support");
    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        // Input names come from the shared EdgeInputs table, in order: member, edge, restraint.
        var inputs = Supports.EdgeInputs;
        p.AddParameter(new SurfaceMemberParam(), inputs[0], "S", "Surface member to support.", GH_ParamAccess.item);
        p.AddIntegerParameter(inputs[1], "E", "Edge number, from 0: edge i runs from corner i to corner i + 1.", GH_ParamAccess.item, 0);
        p.AddParameter(RestraintReleaseParam.Holding(Choices.EdgeFixity.Names, Choices.EdgeFixity.NameOf(SupportFixity.Pinned)),
                       inputs[2], Nicknames.Of("Restraint/release"), "What the edge restrains, from Restraint/release: true restrains a direction; "
                       + "a spring is not taken along an edge. Or a name: "
                       + string.Join(", ", Choices.EdgeFixity.Names) + ". Default: Pinned.", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p) =>
        p.AddParameter(new SupportParam(), "Support", "Sp", "Edge support.", GH_ParamAccess.item);

    protected override void SolveInstance(IGH_DataAccess da)
    {
        SurfaceMemberGoo? surface = null;
        // Nothing is output when no member arrives or when it wraps no value.
        if (!da.GetData(0, ref surface) || surface?.Value is null) { return; }

        var edge = 0;
        da.GetData(1, ref edge);
        // Reading the restraint input gives both a named fixity and an explicit restraint, and the
        // spec carries both.
        var (fixity, restraint) = SupportInputs.Read(this, da, 2, (given, _) => Supports.EdgeGiven(given), Choices.EdgeFixity);

        // Edges are counted like corners, so a surface with 4 corners accepts edges 0 to 3, while
        // 4 or -1 gives the warning.
        if (edge < 0 || edge >= surface.Value.Vertices.Count)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Edge {edge} does not exist on a surface with {surface.Value.Vertices.Count} corners.");
            return;
        }

        // The key is built from this component and its member input under the edgesupport tag, and
        // it identifies the support inside the spec.
        var key = ComponentKeys.For(this, da, 0, "edgesupport", null);
        da.SetData(0, new SupportGoo(
            new EdgeSupportSpec(key, surface.Value, edge, fixity) { Restraint = restraint }));
    }
}
