using System.Linq;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Spike;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

// Block: make one from members, surfaces and framings.
[IoId("c4a7e2d9-1f36-4b58-8e0a-93d5b6f1c274")]
public sealed class BlockComponent : PassThroughComponent<BlockSpec>
{
    public BlockComponent() : base(BlockObject.Table, "Modelling") { }

    public BlockComponent(IReader reader) : base(reader) { }

    protected override PassThrough<BlockSpec> Table => BlockObject.Table;

    protected override string IconName => "block";

    protected override void BeforeProcess(global::Grasshopper2.Doc.Solution solution)
    {
        base.BeforeProcess(solution);
        // Stop keeps the meta data of other inputs out of the block.
        Parameters.MetaMixingBehaviour = MixingBehaviour.Stop;
    }

    // The first field takes geometry as well: a framing, the pieces of a
    // SubD, or a member or surface shape with the loads it carries.
    protected override object In(PassField<BlockSpec> f, object value, MetaData meta, Units units, IDataAccess access)
    {
        // Values that are already specs skip the geometry reading and pass through unchanged.
        if (f.Name == Table.Fields[0].Name && value is not (MemberSpec or SurfaceSpec or FramingSpec or BlockSpec))
        {
            // A framing is tried before the SubD and shape readings, so geometry it accepts never
            // becomes a member.
            if (FramingValues.Of(value, meta, units) is { } framing)
                return framing;

            // A SubD's pieces, each a member or a surface.
            if (ModelEntity.Plain(value) is SubD)
                return new PassMany(MemberShapes.Many(value, meta, units.MetresPerUnit, units.ToleranceM)
                    .Where(s => s.Kind is ShapeKind.LineMember or ShapeKind.SurfaceMember && s.Spec != null)
                    .Select(s => s.Spec).ToList());

            // A member or surface shape, with its loads.
            var shape = MemberShapes.Of(value, meta, units.MetresPerUnit, units.ToleranceM);
            // Shapes that are neither a line nor a surface, or have no spec, fall through to the
            // base conversion.
            if (shape.Kind is ShapeKind.LineMember or ShapeKind.SurfaceMember && shape.Spec is { } spec)
                return WithLoads(spec, value, meta, units);
        }

        return base.In(f, value, meta, units, access);
    }

    // The loads a shape carries in its meta data, laid on the member or surface.
    private static object WithLoads(object member, object value, MetaData meta, Units units)
    {
        // Without loads in the meta data, the bare spec is returned and not wrapped in a
        // BlockMember.
        if (meta is null || !MemberLoads.OnMember(meta)) return member;
        var carried = MemberLoads.Of(value, meta);
        if (carried is null) return member;

        if (member is MemberSpec m)
        {
            var placing = new LoadPlacing(m, meta, units.MetresPerUnit, units.ToleranceM);
            // Loads that cannot be placed on the member are dropped; empty lists become null.
            var lines = carried.Lines.Select(placing.Of).OfType<LineLoadSpec>().ToList();
            var points = carried.MemberPoints.Select(placing.Of).OfType<MemberPointLoadSpec>().ToList();
            return new BlockMember(m) { LineLoads = lines.Count > 0 ? lines : null, MemberPointLoads = points.Count > 0 ? points : null };
        }
        if (member is SurfaceSpec s)
        {
            var surfaces = carried.Surfaces.ToList();
            return new BlockMember(Surface: s) { SurfaceLoads = surfaces.Count > 0 ? surfaces : null };
        }
        return member;
    }
}
