/*
 * Builds a point support from a valid point, a restraint word read into a fixity and release, a
 * plane defaulting to world XY, and an optional name, passed to Supports.Point with the point in
 * metres. The support's values are written into the incoming point's metadata, which is marked and
 * given a piece mark id from output 0's position, and a second output gives the support's plane at
 * the point. RestraintParameter is the restraint input shared with the edge support; it offers the
 * fixity words for its kind and stores that kind with the file.
 */
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.UI;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// The support at a point: where it is, its restraint, its plane, and an
/// optional name.
/// </summary>
[IoId("92627344-2fcd-4c4b-929f-b8ca689d5ee0")]
public sealed class SupportValuesComponent : Component, IPinCushion
{
  /// <summary>
  /// Input and output slots; they must follow the order used in AddInputs and AddOutputs.
  /// </summary>
  private const int PointAt = 0;
  private const int RestraintAt = 1;
  private const int PlaneAt = 2;
  private const int NameAt = 3;
  private const int SupportOut = 0;
  private const int PlaneOut = 1;

  public SupportValuesComponent()
    : base(Places.Nomen("Support",
      "Create a support at a point. It lands on the node within the tolerance.", "Members")) { }

  public SupportValuesComponent(IReader reader) : base(reader) { }

  protected override global::Grasshopper2.UI.Icon.IIcon IconInternal => Icons.Get("pin_support") ?? base.IconInternal;

  protected override void AddInputs(InputAdder inputs)
  {
    var names = Supports.PointInputs;
    var nicknames = Supports.PointNicknames;
    var plain = Supports.PointTexts;

    inputs.AddGeneric(names[0], nicknames[0], plain[0], Access.Item, Requirement.Needed);
    var restraint = new RestraintParameter();
    inputs.Add(restraint, Requirement.Optional);
    // The restraint defaults to the pinned fixity word, so an unconnected input still reads as a
    // pinned support.
    restraint.Set(Choices.Fixity.NameOf(SupportFixity.Pinned));
    inputs.AddPlane(names[2], nicknames[2], plain[2], Access.Item, Requirement.Optional)
      .Set(Plane.WorldXY);
    inputs.AddText(names[3], nicknames[3], plain[3], Access.Item, Requirement.Optional);
  }

  protected override void AddOutputs(OutputAdder outputs)
  {
    outputs.AddGeneric("Support", "Sp", "Point support.", Access.Item);
    outputs.AddPlane("Plane", "P", "Plane of the support, at its point.", Access.Item);
  }

  protected override void BeforeProcess(Solution solution)
  {
    base.BeforeProcess(solution);
    Parameters.MetaMixingBehaviour = MixingBehaviour.ShiftPath;
  }

  protected override void Process(IDataAccess access)
  {
    // Anything that is not a valid point, including a missing input, ends the run without a
    // message.
    if (!access.GetIPear(PointAt, out var pear)
        || ModelEntity.PointItem(pear?.Item) is not { } pointItem
        || ModelEntity.Plain(pointItem) is not Point3d point
        || !point.IsValid)
    {
      return;
    }

    var (fixity, release) = Restraint(access);

    // A missing or invalid plane falls back to world XY rather than failing.
    if (!access.GetItem(PlaneAt, out Plane planePin) || !planePin.IsValid)
    {
      planePin = Plane.WorldXY;
    }

    access.GetItem(NameAt, out string? name);

    SupportSpec spec;
    try
    {
      // The support's orientation comes from the plane input's X and Z axes; a FieldException here
      // is reported under Plane and stops the run.
      spec = Supports.Point(
        "",
        RhinoGeometry.ToMetres(point, PinnedUnits.MetresPerUnit(access)),
        fixity,
        new Vec3d(planePin.XAxis.X, planePin.XAxis.Y, planePin.XAxis.Z),
        new Vec3d(planePin.ZAxis.X, planePin.ZAxis.Y, planePin.ZAxis.Z),
        name);
    }
    catch (FieldException error)
    {
      access.AddError("Plane", $"Plane: {error.Message}");
      return;
    }
    // The release read with the fixity replaces the spec's restraint after the spec is built.
    spec = spec with { Restraint = release };

    var meta = SupportValues.Mark(SupportValues.Write(pear!.Meta ?? MetaData.Empty, spec, point));
    // The output is the incoming point item itself, with the support carried in its metadata and a
    // piece mark from SupportId.
    access.SetItem(SupportOut, pointItem, MemberValues.PieceMark(meta, SupportId(access)));

    // The support's plane at its point, spanned by the first two axes of its own plane.
    var (xAxis, yAxis, _) = SupportPlanes.Axes(spec.Plane);
    // The origin is the input point in document units, not the metre value stored in the spec.
    access.SetItem(PlaneOut, new Plane(point, new Vector3d(xAxis.X, xAxis.Y, xAxis.Z),
      new Vector3d(yAxis.X, yAxis.Y, yAxis.Z)));
  }

  // The support's id, from where its output lands.

  private Guid SupportId(IDataAccess access)
  {
    // The id is derived from this component's InstanceId and output 0's branch and item index.
    var at = access.CoverageOut(SupportOut);
    return MemberValues.IdAt(InstanceId, at.TwigIndex, at.ItemIndex);
  }

  /// <summary>The restraint input, read as a fixity and a release.</summary>

  private static (SupportFixity Fixity, RestraintRelease? Release) Restraint(IDataAccess access)
  {
    access.GetIPear(RestraintAt, out var given);
    // Passing false reads the words as a point fixity; any warning is shown under the restraint
    // input's name.
    var fixity = Supports.Read(SupportValues.Given(given), false, Supports.PointInputs[1],
      out string? warning);
    if (warning is not null)
    {
      access.AddWarning(Supports.PointInputs[1], warning);
    }
    return fixity;
  }

  /// <summary>Tagged with the length unit.</summary>

  public IEnumerable<Guid> SupportedPins => PinnedUnits.PinsFor([Quantity.Length], false);
}

/// <summary>
/// The restraint input, offering what the input there means: <see cref="Supports.EdgeInputs"/>[2]
/// at an edge, <see cref="Supports.PointInputs"/>[1] at a point — the same connector,
/// the words in each case its own.
/// </summary>
[IoId("42d56ed3-91ff-4bc9-b246-cf4e220fd131")]
public sealed class RestraintParameter : GenericParameter
{
  /// <summary>
  /// Without an argument, the parameter is the point-support kind.
  /// </summary>
  public RestraintParameter() : this(false) { }

  public RestraintParameter(bool edge) : base(
    new Nomen(edge ? Supports.EdgeInputs[2] : Supports.PointInputs[1],
      edge ? Supports.EdgeTexts[2] : Supports.PointTexts[1], "Superstructure", Ribbon.Group("Members")),
    Access.Item)
  {
    _edge = edge;
    UserName = edge ? Supports.EdgeNicknames[2] : Supports.PointNicknames[1];
    Offer();
  }

  public RestraintParameter(IReader reader) : base(reader)
  {
    // Only an edge parameter writes the flag, so a stored point parameter, which has none, reads
    // back as the point kind.
    _edge = reader.HasItem(EdgeName) && reader.Boolean(EdgeName);
    Offer();
  }

  private static readonly GrasshopperIO.Name EdgeName = new("superstructure.edge");

  private readonly Presets<string> _presets = new();

  private readonly bool _edge;

  public override void Store(IWriter writer)
  {
    base.Store(writer);
    if (_edge)
    {
      writer.Boolean(EdgeName, true);
    }
  }

  private void Offer()
  {
    // Each fixity word of the chosen kind becomes a preset whose name and value are the word
    // itself.
    foreach (var word in (_edge ? Choices.EdgeFixity : Choices.Fixity).Names)
    {
      _presets.Add(word, "", word);
    }
  }

  public override IPresets PresetsWeak => _presets;

  protected override global::Grasshopper2.UI.Icon.IIcon IconInternal
    => Icons.Get("param_" + RecordParams.RestraintRelease.Icon) ?? base.IconInternal;
}
