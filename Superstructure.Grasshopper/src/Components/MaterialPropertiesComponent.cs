using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>Pass a material through, showing what it is worth as a table; or build one and show that.</summary>
public sealed class MaterialPropertiesComponent : PassThroughComponent<MaterialSpec>
{
    /// <summary>
    /// The name given to the base is the ribbon group this component sits in.
    /// </summary>
    public MaterialPropertiesComponent() : base("Properties") { }

    internal override PassThrough<MaterialSpec> Table => MaterialObject.Table;

    /// <summary>
    /// Saved definitions find this component by this id, so it must never change.
    /// </summary>
    public override Guid ComponentGuid => new("61301353-fbc5-44e8-90ad-cd43e040867b");
    protected override System.Drawing.Bitmap Icon => Icons.Get("material_properties");
    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new MaterialParam();
    protected override IGH_Goo Wrap(MaterialSpec value) => new MaterialGoo(value);
}
