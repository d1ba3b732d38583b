/*
 * Binds the pass-through component to the load-case table. Values are wrapped in load-case goo,
 * and the load-case parameter serves as its object parameter. Fields keep the base parameters and
 * conversions.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>A load case, as a value.</summary>
public sealed class LoadCaseComponent : PassThroughComponent<LoadCaseSpec>
{
    public LoadCaseComponent() : base("Loads") { }

    internal override PassThrough<LoadCaseSpec> Table => LoadCaseObject.Table;

    public override Guid ComponentGuid => new("3F6C1A52-7D04-4B8E-A2C9-5E81D07B4C13");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("load_case");

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override IGH_Param ObjectParam() => new LoadCaseParam();

    protected override IGH_Goo Wrap(LoadCaseSpec value) => new LoadCaseGoo(value);
}
