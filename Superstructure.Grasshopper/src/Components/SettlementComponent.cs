/*
 * Binds the shared load component behaviour to the settlement table, so settlements are wrapped
 * and unwrapped as load goo. Its exposure shows it only in the secondary tier's dropdown.
 */
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>Support settlements.</summary>
public sealed class SettlementComponent : LoadComponent<SettlementSpec>
{
    internal override PassThrough<SettlementSpec> Table => SettlementObject.Table;

    public override Guid ComponentGuid => new("6E17B2C9-D05A-4F83-9B41-C8A3E7F260D5");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("settlement");

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
}
