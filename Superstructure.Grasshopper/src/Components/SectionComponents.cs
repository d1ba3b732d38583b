using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>The part every section component shares: the goo, its parameter, and its material and details components.</summary>
public abstract class SectionComponentBase : PassThroughComponent<SectionSpec>
{
    protected SectionComponentBase() : base("Properties") { }

    protected override System.Drawing.Bitmap Icon => Icons.Get("section");
    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override IGH_Param ObjectParam() => new SectionParam();
    protected override IGH_Goo Wrap(SectionSpec value) => new SectionGoo(value);

    /// <summary>
    /// Material and details fields get their own typed parameters so those goos wire straight in;
    /// other fields take the base's choice.
    /// </summary>
    protected override IGH_Param FieldParam(PassField<SectionSpec> f) => f.Name switch
    {
        "Material" => new MaterialParam(),
        "Section details" => new SectionDetailsParam(),
        _ => base.FieldParam(f)
    };
}

/// <summary>Pass a line section through, or build one.</summary>
public sealed class LineSectionComponent : SectionComponentBase
{
    public LineSectionComponent() { }

    /// <summary>
    /// Only the table differs from the surface section; icon and parameters come from the shared
    /// base.
    /// </summary>
    internal override PassThrough<SectionSpec> Table => SectionObjects.Line;

    /// <summary>
    /// Saved definitions find this component by this id, so it must never change.
    /// </summary>
    public override Guid ComponentGuid => new("511448fe-3ee7-4234-aed8-5b23970a000d");
}

/// <summary>Pass a surface section through, or build one.</summary>
public sealed class SurfaceSectionComponent : SectionComponentBase
{
    public SurfaceSectionComponent() { }

    internal override PassThrough<SectionSpec> Table => SectionObjects.Surface;

    public override Guid ComponentGuid => new("b826202e-3310-411e-867a-ae8534068319");
    /// <summary>
    /// Surface sections keep the shared parameters and differ only in the icon and table.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => Icons.Get("surface_section");
}
