/*
 * Binds the shared load component behaviour to the gravity table, so this body force is edited
 * through load goo like the other loads, with its own id, icon and secondary tier.
 */
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>A body force over the whole structure.</summary>
public sealed class GravityComponent : LoadComponent<GravitySpec>
{
    internal override PassThrough<GravitySpec> Table => GravityObject.Table;

    public override Guid ComponentGuid => new("6E9BCF82-A314-4841-8819-8883B53D1CA8");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("gravity_load");

    public override GH_Exposure Exposure => GH_Exposure.secondary;
}
