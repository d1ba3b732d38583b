/*
 * Exposes a load-case combination as a component by binding the pass-through component to the
 * combination table. Values are wrapped in combination goo, and any field that LoadParams
 * recognises, such as a cases field, gets its own typed parameter instead of the base one.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>A combination of load cases, as a value.</summary>
public sealed class CombinationComponent : PassThroughComponent<CombinationSpec>
{
    public CombinationComponent() : base("Loads") { }

    internal override PassThrough<CombinationSpec> Table => CombinationObject.Table;

    /// <summary>
    /// Grasshopper stores this id in saved definitions, so changing it leaves existing instances
    /// unrecognised.
    /// </summary>
    public override Guid ComponentGuid => new("8A2D4E91-0C6B-4F37-B5D8-17E3A9C62F40");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("load_combination");

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override IGH_Param ObjectParam() => new CombinationParam();

    protected override IGH_Goo Wrap(CombinationSpec value) => new CombinationGoo(value);

    /// <summary>A cases field takes load cases through their own parameter.</summary>
    protected override IGH_Param FieldParam(PassField<CombinationSpec> f) => LoadParams.For(f.Name) ?? base.FieldParam(f);
}
