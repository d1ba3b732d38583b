/*
 * Turns incoming values into member details, restraint releases and nodes for downstream
 * components, each through the shared pass-through base. Member details accept ready details,
 * member or surface specs, or raw surface and curve geometry, which is read in the document's
 * pinned units. A restraint release is built from the first input's data and the value's names. A
 * node is written into the metadata of a point: the valid point given on the first input, or else
 * one made from the node's own coordinates.
 */
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using GrasshopperIO;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Sets down extra details on a member or a surface.
/// </summary>
[IoId("50035370-96bd-4b52-b5f5-434be452eb8b")]
public sealed class MemberDetailsComponent
  : PassThroughComponent<MemberDetails>
{
  public MemberDetailsComponent()
    : base(MemberDetailsObject.Table, "Members") { }

  /// <summary>
  /// Rebuilds the component from stored data through the base class.
  /// </summary>
  public MemberDetailsComponent(IReader reader) : base(reader) { }

  /// <inheritdoc/>
  protected override PassThrough<MemberDetails> Table => MemberDetailsObject.Table;

  /// <inheritdoc/>
  protected override string IconName => "member_details";

  /// <inheritdoc/>
  protected override MemberDetails Unwrap(
    object value, IDataAccess access, out string why)
  {
    // Spec values are tried before geometry so that ready-made inputs skip unit conversion and
    // surface reading.
    why = null;
    if (value is MemberDetails details) return details;
    if (value is MemberSpec spec) return MemberDetails.Of(spec);
    if (value is SurfaceSpec surface) return MemberDetails.Of(surface);
    // The metadata of the first input's item, or null when there is none, lets the readers below
    // reuse member data already attached to the geometry.
    var meta = access.GetIPear(0, out var pear) ? pear.Meta : null;
    var units = PinnedUnits.Read(access, Document);
    // Surfaces are tried before curves, so a surface is read as a surface member and never as a
    // spanning curve.
    if (SurfaceMembers.IsSurface(value) && SurfaceMembers.Of(
      value, meta, units.MetresPerUnit, units.ToleranceM,
      out _, out _) is { } onSurface)
      return MemberDetails.Of(onSurface);
    if (MemberValues.AsCurve(value) is { } curve
      && MemberValues.OfCurve(curve, meta, units.MetresPerUnit,
        units.ToleranceM, out _, out _) is { } spanning)
      return MemberDetails.Of(spanning);
    // The plain type name shows which input type was refused, and null tells the caller that no
    // details were produced.
    why = $"Member details: a {ModelEntity.Plain(value).GetType().Name} "
      + "is neither Member details nor a member.";
    return null;
  }
}

/// <summary>
/// Sets down a restraint release for members.
/// </summary>
[IoId("9b7f460b-839b-4ec4-91f8-b652e9bdfa0f")]
public sealed class RestraintReleaseComponent
  : PassThroughComponent<RestraintRelease>
{
  public RestraintReleaseComponent()
    : base(RestraintReleaseObject.Table, "Members") { }

  public RestraintReleaseComponent(IReader reader) : base(reader) { }

  /// <inheritdoc/>
  protected override PassThrough<RestraintRelease> Table
    => RestraintReleaseObject.Table;

  /// <inheritdoc/>
  protected override string IconName => "restraint_release";

  /// <inheritdoc/>
  protected override RestraintRelease Unwrap(
    object value, IDataAccess access, out string why)
  {
    // The result of GetIPear is not checked, so pear may be null when the first input is empty.
    access.GetIPear(0, out var pear);
    return RestraintReleaseObject.ToEdit(
      SupportValues.Given(pear), ValueNames.Of(value), out why);
  }
}

/// <summary>
/// Sets down a node on a given point, or at its own position when no valid
/// point is given.
/// </summary>
[IoId("7c0e5a29-b4d8-4f13-a6e2-51f9d8b3c047")]
public sealed class NodeComponent : PassThroughComponent<NodeSpec>
{
  public NodeComponent()
    : base(NodeObject.Table, "Members") { }

  public NodeComponent(IReader reader) : base(reader) { }

  /// <inheritdoc/>
  protected override PassThrough<NodeSpec> Table => NodeObject.Table;

  /// <inheritdoc/>
  protected override string IconName => "node";

  protected override void BeforeProcess(Solution solution)
  {
    base.BeforeProcess(solution);
    // Set after the base setup so that the metadata mixing behaviour chosen here is the one in
    // force while this solution runs.
    Parameters.MetaMixingBehaviour = MixingBehaviour.Add;
  }

  /// <inheritdoc/>
  protected override void SetObject(
    IDataAccess access, NodeSpec node, object[] given)
  {
    object point;
    MetaData meta;
    // A valid point on the first input keeps its original item and metadata, so the node is added
    // alongside whatever that point already carries.
    if (access.GetIPear(0, out var pear)
      && ModelEntity.Plain(pear.Item) is global::Rhino.Geometry.Point3d p
      && p.IsValid)
    {
      point = pear.Item;
      meta = pear.Meta ?? MetaData.Empty;
    }
    else
    {
      // With no usable point, the node's own position is converted to document units; for example,
      // at 0.001 metres per unit (millimetres), 2 m becomes 2000.
      point = RhinoGeometry.ToPoint(
        node.Point, PinnedUnits.MetresPerUnit(access));
      meta = MetaData.Empty;
    }
    // The node is stored in the metadata next to the point, not as a separate value.
    access.SetItem(0, point, NodeValues.Write(meta, node));
  }
}
