/*
 * Binds the pass-through component to the node table, passing "Members" to the base. Values are
 * wrapped in node goo, and the node parameter serves as its object parameter.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>A node, as a value.</summary>
public sealed class NodeComponent : PassThroughComponent<NodeSpec>
{
    public NodeComponent() : base("Members") { }

    internal override PassThrough<NodeSpec> Table => NodeObject.Table;

    public override Guid ComponentGuid => new("7C0E5A29-B4D8-4F13-A6E2-51F9D8B3C047");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("node");

    /// <summary>
    /// Primary tier, but obscure keeps it out of the visible ribbon panel and in the dropdown only.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new NodeParam();

    protected override IGH_Goo Wrap(NodeSpec value) => new NodeGoo(value);
}
