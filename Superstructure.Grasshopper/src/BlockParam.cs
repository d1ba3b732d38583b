/*
 * Wraps a block spec for Grasshopper and shows it only through its members. Each member becomes a
 * preview item of its own kind, built lazily and cached. The bounding boxes, both draw calls and
 * batch preview all walk that one cached list. Moving and morphing go through Blocks and are
 * wrapped back as a new BlockGoo. BlockParam is the parameter that carries these items.
 */
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>
/// A block. One item's elements are its members, in the order given.
/// </summary>
public sealed class BlockGoo : ElementGoo<BlockSpec>
{
  public BlockGoo() { }
  public BlockGoo(BlockSpec v) : base(v) { }

  public override string TypeName => "Block";
  protected override ElementGoo<BlockSpec> Wrap(BlockSpec value) => new BlockGoo(value);
  protected override BlockSpec Transformed(BlockSpec value, Affine map) => Blocks.Apply(value, map);
  protected override BlockSpec Morphed(BlockSpec value, Func<Vec3d, Vec3d>? map) => Blocks.Morph(value, map);
  /// <summary>
  /// A block has no geometry of its own, so nothing is built for it here.
  /// </summary>
  protected override global::Rhino.Geometry.GeometryBase? Build(BlockSpec value, double scale) => null;
  protected override string NameOf(BlockSpec value) => value.Name;

  /// <summary>
  /// The members, as preview data, built once per item: the union of their
  /// boxes and every draw path use the same list.
  /// </summary>
  IReadOnlyList<global::Grasshopper.Kernel.IGH_PreviewData>? _members;
  /// <summary>
  /// A nested BlockSpec becomes another BlockGoo, so nested blocks draw through this same path.
  /// Members of any other kind map to null, are dropped by OfType, and never draw. A null Value
  /// gives an empty list.
  /// </summary>
  IReadOnlyList<global::Grasshopper.Kernel.IGH_PreviewData> Members =>
    _members ??= (Value is null ? [] : Value.Members
      .Select<BlockMember, global::Grasshopper.Kernel.IGH_PreviewData?>(m => m.Value switch
      {
        MemberSpec line => new LineMemberGoo(line),
        SurfaceSpec surface => new SurfaceMemberGoo(surface),
        FramingSpec framing => new FramingGoo(framing),
        BlockSpec block => new BlockGoo(block),
        _ => null
      })
      .OfType<global::Grasshopper.Kernel.IGH_PreviewData>()
      .ToList());

  public override global::Rhino.Geometry.BoundingBox Boundingbox
  {
    get
    {
      // A block with no members gives back BoundingBox.Empty.
      var box = global::Rhino.Geometry.BoundingBox.Empty;
      foreach (var member in Members)
        box.Union(member.ClippingBox);
      return box;
    }
  }

  public override global::Rhino.Geometry.BoundingBox GetBoundingBox(global::Rhino.Geometry.Transform xform)
  {
    var box = global::Rhino.Geometry.BoundingBox.Empty;
    // Members that aren't IGH_GeometricGoo are left out of the transformed box, although
    // Boundingbox counts every member's ClippingBox.
    foreach (var member in Members)
      if (member is global::Grasshopper.Kernel.Types.IGH_GeometricGoo geometric)
        box.Union(geometric.GetBoundingBox(xform));
    return box;
  }

  public override void DrawViewportWires(global::Grasshopper.Kernel.GH_PreviewWireArgs args)
  {
    foreach (var member in Members)
      member.DrawViewportWires(args);
  }

  public override void DrawViewportMeshes(global::Grasshopper.Kernel.GH_PreviewMeshArgs args)
  {
    foreach (var member in Members)
      member.DrawViewportMeshes(args);
  }

  public override void AddTo(PreviewBatch.Builder batch)
  {
    // Members without IBatchPreview add nothing to the batch.
    foreach (var member in Members)
      if (member is IBatchPreview preview)
        preview.AddTo(batch);
  }

  public override bool CastFrom(object? source)
  {
    // When no BlockSpec can be had from the source, Value is left as it was and the cast reports
    // failure.
    if (Casts.Spec<BlockSpec>(source) is not { } spec)
      return false;
    Value = spec;
    return true;
  }
}

public sealed class BlockParam : ElementParam<BlockGoo>
{
  public BlockParam() : base(
    "Block",
    Nicknames.Of("Block"),
    "Members grouped as one. Moved or arrayed copies stay linked.",
    new("6f0d9a3e-5b27-4c81-9e46-a1c38d7b2f05"), "block") { }
}
