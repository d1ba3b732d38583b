/*
 * Exposes per-member analysis options as a component. It accepts member-details goo directly, or
 * anything a MemberDetailsGoo can cast from, and explains a failure otherwise.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>Per-member analysis options.</summary>
public sealed class MemberDetailsComponent : PassThroughComponent<MemberDetails>
{
    public MemberDetailsComponent() : base("Members") { }

    internal override PassThrough<MemberDetails> Table => MemberDetailsObject.Table;

    public override Guid ComponentGuid => new("50035370-96BD-4B52-B5F5-434BE452EB8B");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("member_details");

    public override GH_Exposure Exposure => GH_Exposure.tertiary;

    protected override IGH_Param ObjectParam() => new MemberDetailsParam();

    protected override IGH_Goo Wrap(MemberDetails value) => new MemberDetailsGoo(value);

    protected override MemberDetails? Unwrap(IGH_Goo goo, out string? why)
    {
        why = null;
        var almost = new MemberDetailsGoo();
        // An existing member-details goo counts only when its value is set. Otherwise a fresh goo
        // tries CastFrom, and its value is used if the cast succeeds.
        if (goo is MemberDetailsGoo { Value: not null } own)
            return own.Value;
        if (almost.CastFrom(goo))
            return almost.Value;
        // This is reached only when both the direct match and the cast fail.
        why = $"Member details: a {goo.TypeName} is neither Member details nor a member.";
        return null;
    }
}
