/*
 * Binds the shared load component behaviour to the point-load table, with its own id, icon and a
 * visible slot in the secondary ribbon tier.
 */
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>A concentrated load at one point.</summary>
public sealed class PointLoadComponent : LoadComponent<PointLoadSpec>
{
    internal override PassThrough<PointLoadSpec> Table => PointLoadObject.Table;

    public override Guid ComponentGuid => new("C41B7E08-5A9D-4C26-8F13-B2D6E0A95F71");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("point_load");

    public override GH_Exposure Exposure => GH_Exposure.secondary;
}
