/*
 * Passes section details through or builds them, using the shared pass-through base with the field
 * table SectionDetailsObject.Table and wrapping values as SectionDetailsGoo. Its own Unwrap turns
 * incoming goo into details through that goo type's cast, and gives a reason instead of a value
 * when the cast fails.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// Pass section details through, showing what they are worth as a table; or build them and show
/// that.
/// </summary>
public sealed class SectionDetailsComponent : PassThroughComponent<SectionDetailsSpec>
{
    public SectionDetailsComponent() : base("Properties") { }

    internal override PassThrough<SectionDetailsSpec> Table => SectionDetailsObject.Table;

    public override Guid ComponentGuid => new("671bea7d-6fd7-48ee-8a31-2d3ed44c0cc5");
    protected override System.Drawing.Bitmap Icon => Icons.Get("section_details");
    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new SectionDetailsParam();
    protected override IGH_Goo Wrap(SectionDetailsSpec value) => new SectionDetailsGoo(value);

    protected override SectionDetailsSpec? Unwrap(IGH_Goo goo, out string? why)
    {
        // Cleared first, so a successful cast reports no reason; on failure the result is null and
        // why names the incoming goo's type.
        why = null;
        var typed = new SectionDetailsGoo();
        if (typed.CastFrom(goo)) return typed.Value;
        why = "Section details: a " + goo.TypeName + " is neither Section details nor a section.";
        return null;
    }
}
