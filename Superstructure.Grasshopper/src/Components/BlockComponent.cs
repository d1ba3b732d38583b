using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// A block: members, surfaces, framings and blocks reused whole, passed through by its fields.
/// </summary>
public sealed class BlockComponent : PassThroughComponent<BlockSpec>
{
    public BlockComponent() : base("Modelling") { }

    internal override PassThrough<BlockSpec> Table => BlockObject.Table;

    public override System.Guid ComponentGuid => new("c4a7e2d9-1f36-4b58-8e0a-93d5b6f1c274");
    protected override System.Drawing.Bitmap Icon => Icons.Get("block");

    /// <summary>
    /// Set here directly, not through the parameter tier table.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override IGH_Param ObjectParam() => new BlockParam();
    protected override IGH_Goo Wrap(BlockSpec value) => new BlockGoo(value);

    /// <summary>
    /// Members, surfaces, framings and nested blocks are wrapped in their own goos so they connect
    /// to their typed parameters; any other field value goes to the base conversion with the scale.
    /// </summary>
    protected override object Out(PassField<BlockSpec> f, object value, double scale) => value switch
    {
        // Each comes out wrapped in its own goo.
        MemberSpec m => new LineMemberGoo(m),
        SurfaceSpec s => new SurfaceMemberGoo(s),
        FramingSpec g => new FramingGoo(g),
        BlockSpec b => new BlockGoo(b),
        _ => base.Out(f, value, scale),
    };
}
