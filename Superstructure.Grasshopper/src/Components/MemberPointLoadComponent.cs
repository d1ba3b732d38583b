/*
 * Binds the shared load component behaviour to the member point-load table. Its exposure puts it
 * in the secondary tier, but only in the ribbon's dropdown rather than as a visible button.
 */
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>A point load on a member.</summary>
public sealed class MemberPointLoadComponent : LoadComponent<MemberPointLoadSpec>
{
    internal override PassThrough<MemberPointLoadSpec> Table => MemberPointLoadObject.Table;

    public override Guid ComponentGuid => new("1D9F6C37-E28A-4B50-9C74-A0E5B3D81F29");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("member_point_load");

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
}
