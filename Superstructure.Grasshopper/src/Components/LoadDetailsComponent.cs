/*
 * Exposes per-load options as a component. It accepts load-details goo directly, or anything a
 * LoadDetailsGoo can cast from, and reports a reason when neither works.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>Per-load options.</summary>
public sealed class LoadDetailsComponent : PassThroughComponent<LoadDetails>
{
    public LoadDetailsComponent() : base("Loads") { }

    internal override PassThrough<LoadDetails> Table => LoadDetailsObject.Table;

    public override Guid ComponentGuid => new("B92E5D07-4A18-4C3F-A6D9-0E7C81F4B25A");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("load_details");

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new LoadDetailsParam();

    protected override IGH_Goo Wrap(LoadDetails value) => new LoadDetailsGoo(value);

    protected override LoadDetails? Unwrap(IGH_Goo goo, out string? why)
    {
        why = null;
        var almost = new LoadDetailsGoo();
        // Goo of this type is returned as is only when it holds a value. A null value falls
        // through to CastFrom on a fresh goo, whose value is used when the cast succeeds.
        if (goo is LoadDetailsGoo { Value: not null } own)
            return own.Value;
        if (almost.CastFrom(goo))
            return almost.Value;
        // The reason names the incoming goo's type name, and returning null marks the input as
        // rejected.
        why = $"Load details: a {goo.TypeName} is neither Load details nor a load.";
        return null;
    }
}
