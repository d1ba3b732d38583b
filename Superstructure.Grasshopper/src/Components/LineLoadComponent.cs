/*
 * Binds the shared load component behaviour to the line-load table, with its own component id,
 * icon and the secondary ribbon tier.
 */
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>A line load.</summary>
public sealed class LineLoadComponent : LoadComponent<LineLoadSpec>
{
    internal override PassThrough<LineLoadSpec> Table => LineLoadObject.Table;

    public override Guid ComponentGuid => new("E7D25A93-1B4C-4E08-A6F2-93C0D8B14E56");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("line_load");

    public override GH_Exposure Exposure => GH_Exposure.secondary;
}
