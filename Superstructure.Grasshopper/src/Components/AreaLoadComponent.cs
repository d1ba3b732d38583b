using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>An area load, placed on a surface.</summary>
public sealed class AreaLoadComponent : LoadComponent<AreaLoadSpec>
{
    internal override PassThrough<AreaLoadSpec> Table => AreaLoadObject.Table;

    public override Guid ComponentGuid => new("59B3E0D4-7C61-4A2F-8E95-D1F4A6C03B87");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("area_load");

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <summary>
    /// A load attached to a surface goes out as that attached object rather than the area load
    /// wrapper.
    /// </summary>
    protected override IGH_Goo Wrap(AreaLoadSpec value) => new LoadGoo(value.Attached ?? (object)value);

    protected override AreaLoadSpec? Unwrap(IGH_Goo goo, out string? why)
    {
        why = null;
        // A surface load coming back in is rebuilt as an area load, so the attached form
        // round-trips through this component.
        if (goo is LoadGoo { Value: SurfaceLoadSpec patch })
            return AreaLoadSpec.Of(patch);
        return base.Unwrap(goo, out why);
    }

    /// <summary>A wired surface is taken as any object, to be read as a curve or a brep.</summary>
    protected override IGH_Param FieldParam(PassField<AreaLoadSpec> f) =>
        f.Name == "Surface" ? new Param_GenericObject() : base.FieldParam(f);
}
