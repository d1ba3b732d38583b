using Grasshopper2.Components;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Rhino.Geometry;
using Superstructure.Contracts;
using GrasshopperIO;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Support under a surface member: an elastic foundation, a bed of vertical
/// springs of a modulus of subgrade reaction, for a raft or a slab on ground.
/// </summary>
[IoId("7262d546-5f70-4307-837b-75566c27374e")]
public sealed class ElasticFoundationComponent : Component, IPinCushion
{
  public ElasticFoundationComponent()
    : base(Places.Nomen("Elastic foundation",
      "Create an elastic foundation: a bed of vertical springs under a surface member, for a raft or a slab on ground.",
      "Members")) { }

  public ElasticFoundationComponent(IReader reader) : base(reader) { }

  protected override global::Grasshopper2.UI.Icon.IIcon IconInternal => Icons.Get("elastic_foundation") ?? base.IconInternal;

  protected override void AddInputs(InputAdder inputs)
  {
    inputs.AddGeneric("Surface member", Nicknames.Of("Surface member"),
      "Surface member to support.", Access.Item, Requirement.Needed);
    inputs.AddNumber(ElasticFoundation.InputName(SettingsSpec.Default), "k_s",
      "Modulus of subgrade reaction k_s. 0 is no foundation.", Access.Item, Requirement.Needed);
  }

  protected override void AddOutputs(OutputAdder outputs)
    => outputs.AddGeneric("Support", "Sp", "Elastic foundation.", Access.Item);

  protected override void Process(IDataAccess access)
  {
    // Units are read before anything else so the settings seen on every run, even an empty one,
    // name the stiffness input afterwards.
    var units = PinnedUnits.Read(access, Document);
    // Kept for PostProcess, which runs after the solve and has no data access of its own.
    _fromPins = units.Settings;
    if (!access.GetIPear(0, out var pear) || pear.Item is not { } carried)
    {
      return;
    }

    // A line member, or a curve that carries one, is not one to go under;
    // say so, rather than the generic answer.
    if (carried is MemberSpec
        || (MemberValues.AsCurve(carried) is { } curve
            && pear.Meta is { } meta
            && MemberValues.Carries(meta)
            && MemberValues.OfCurve(curve, meta, units.MetresPerUnit, units.ToleranceM, out _, out _) is not null))
    {
      access.AddWarning("Not a surface member",
        "An elastic foundation goes under a surface member, not a line member.");
      return;
    }

    // A surface member, or one drawn as geometry: the same slab either way.
    var surface = carried as SurfaceSpec;
    // Only geometry that yields a face is tried; a surface is passed as is, other geometry as its
    // face.
    if (surface is null && SurfaceMembers.FaceOf(carried, units.MetresPerUnit, units.ToleranceM) is { } face)
    {
      surface = SurfaceMembers.Of(SurfaceMembers.IsSurface(carried) ? carried : face, pear.Meta,
        units.MetresPerUnit, units.ToleranceM, out _, out _);
    }
    if (surface is null)
    {
      access.AddError("Not a surface member", $"Surface member: a {ValueNames.Of(carried)} is not a surface member.");
      return;
    }

    // Without a stiffness no foundation is made; the input is needed, so the missing value is
    // already reported.
    if (!access.GetItem(1, out double stiffness))
    {
      return;
    }

    try
    {
      var key = ComponentKeys.For(access, InstanceId, "foundation");
      // Make throws FieldException for a stiffness it refuses; the message is shown under the
      // input's name.
      access.SetItem(0, ElasticFoundation.Make(key, surface, stiffness, units.Settings));
    }
    catch (FieldException error)
    {
      access.AddError("Spring stiffness", $"Spring stiffness: {error.Message}");
    }
  }

  /// <summary>
  /// Names the stiffness input for the settings the pins carried.
  /// </summary>
  protected override void PostProcess(Solution solution, FleetingCustomData customData)
  {
    base.PostProcess(solution, customData);
    // Nothing is renamed before a solve has seen settings, or while the stiffness input is
    // missing.
    if (_fromPins is null || Parameters is not { InputCount: > 1 })
    {
      return;
    }

    var want = ElasticFoundation.InputName(_fromPins);
    var stiff = Parameters.Input(1);
    // Renaming only on change keeps the document from being touched on every solve.
    if (stiff.Nomen.Name != want)
    {
      stiff.ModifyNameAndInfo(want);
    }
  }

  // The submodel seen at a solve, for the name put on the field it feeds.

  private SettingsSpec? _fromPins;

  public IEnumerable<Guid> SupportedPins => PinnedUnits.PinsFor([Quantity.Force], true);
}
