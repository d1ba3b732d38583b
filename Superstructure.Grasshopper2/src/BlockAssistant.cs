/*
 * Displays, measures and reshapes block specs in Grasshopper by walking their members. Line and
 * surface members go to shared single-spec assistants. Framings with at least two corners become
 * closed polylines. Nested blocks recurse with the parent's metadata. Block points are converted
 * with the viewport's metres-per-unit scale, read again on each draw, box, transform or deform
 * call. Transform and deform return whatever the Blocks helpers build from the instance and a map.
 */
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Types.Assistant;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using Geo = Rhino.Geometry.Transform;

namespace Superstructure.Grasshopper2;

/// <summary>Draws a block list by delegating each member to its single-spec assistant.</summary>
public sealed class BlockAssistant : SpecAssistant<BlockSpec>
{
    /// <summary>
    /// One instance of each member assistant serves every block drawn, so no assistant is created
    /// per member.
    /// </summary>
    static readonly LineMemberAssistant Lines = new LineMemberAssistant();
    static readonly SurfaceMemberAssistant Surfaces = new SurfaceMemberAssistant();

    public BlockAssistant() : base("block") {}

    public override void Draw(Pear<BlockSpec> pear, DisplayBag bag)
    {
        BlockSpec? block = pear.Item;
        if (block is not null)
        {
            // A pear with no item draws nothing.
            Draw(block, pear.Meta, bag);
        }
    }

    static void Draw(BlockSpec b, MetaData meta, DisplayBag bag)
    {
        double scale = PinnedUnits.ViewportMetresPerUnit();
        foreach (BlockMember member in b.Members)
        {
            // Members of any other kind match no case and are skipped without error.
            switch (member.Value)
            {
                case MemberSpec member2:
                    Lines.Draw(Pear<MemberSpec>.Create(member2, meta), bag);
                    break;
                case SurfaceSpec member3:
                    Surfaces.Draw(Pear<SurfaceSpec>.Create(member3, meta), bag);
                    break;
                // A null list or fewer than two corners skips this case. Otherwise the first
                // corner is appended again to close the outline: corners A, B, C give the polyline
                // A, B, C, A.
                case FramingSpec framing when framing.Corners is { Count: >= 2 }:
                    bag.AddCurve(Pear<Polyline>.Create(
                        new Polyline(framing.Corners.Select(p => RhinoGeometry.ToPoint(p, scale))
                            .Append(RhinoGeometry.ToPoint(framing.Corners[0], scale))),
                        meta));
                    break;
                case BlockSpec nested:
                    // Nested blocks recurse with the outer metadata, so their parts display like
                    // the parent's.
                    Draw(nested, meta, bag);
                    break;
            }
        }
    }

    /// <summary>The box around the block's points, shown in the viewport's units; Unset where there are none.</summary>
    private static BoundingBox Box(BlockSpec b, Geo? transformation)
    {
        double scale = PinnedUnits.ViewportMetresPerUnit();
        // Empty is an invalid box, and the first union with a point makes it valid.
        BoundingBox box = global::Rhino.Geometry.BoundingBox.Empty;
        foreach (Vec3d p in Blocks.Points(b.Members))
        {
            Point3d test = RhinoGeometry.ToPoint(p, scale);
            // The transformation is applied after unit conversion, so it acts in viewport units.
            if (transformation is { } t)
            {
                test.Transform(t);
            }
            box.Union(test);
        }
        // With no points the box stays invalid and Unset is returned instead.
        return box.IsValid ? box : global::Rhino.Geometry.BoundingBox.Unset;
    }

    public override BoundingBox BoundingBox(BlockSpec instance) => Box(instance, null);
    public override BoundingBox TransformBox(BlockSpec instance, Geo transformation) => Box(instance, transformation);

    /// <summary>
    /// The Rhino matrix becomes an affine map using the current viewport scale, and Blocks.Apply
    /// builds the result from it.
    /// </summary>
    public override object Transform(BlockSpec instance, Geo matrix) => Blocks.Apply(instance, matrix.ToAffine(PinnedUnits.ViewportMetresPerUnit()));

    public override object Deform(BlockSpec instance, SpaceMorph morph)
    {
        double scale = PinnedUnits.ViewportMetresPerUnit();
        // Each point is converted to viewport units, morphed, then converted back with the same
        // scale.
        return Blocks.Morph(instance, p => RhinoGeometry.ToMetres(morph.MorphPoint(RhinoGeometry.ToPoint(p, scale)), scale));
    }
}
