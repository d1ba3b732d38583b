/*
 * Places settlements on points and area loads on closed curves or surfaces as metadata on that
 * geometry, and draws each one. Each component has two modes. When the first input already carries
 * a load of its kind, that last load is read back in Unwrap and replaced in SetObject through
 * MemberLoads.Edit, keyed by the load's Key. When a shape is given on the dedicated input instead,
 * a new load is attached with an id built from the instance id and the output twig and item
 * indices. With neither, the base pass-through behaviour runs unchanged.
 */
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using GrasshopperIO;
using System;
using System.Collections.Generic;
using System.Linq;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Sets down a settlement on a point, or edits the one a point already
/// carries.
/// </summary>
[IoId("6e17b2c9-d05a-4f83-9b41-c8a3e7f260d5")]
public sealed class SettlementComponent : DrawnLoadComponent<SettlementSpec>
{
  /// <summary>Where the point lands.</summary>
  private static readonly int PointAt = SettlementObject.Table.Places(true)[
    SettlementObject.Table.Fields.ToList().FindIndex(f => f.Name is "Point or node")];

  public SettlementComponent() : base(SettlementObject.Table) { }

  public SettlementComponent(IReader reader) : base(reader) { }

  /// <inheritdoc/>
  protected override PassThrough<SettlementSpec> Table => SettlementObject.Table;

  /// <inheritdoc/>
  protected override string IconName => "settlement";

  /// <summary>
  /// Whether <paramref name="value"/> is a valid point whose first input
  /// already carries a settlement; if so, <paramref name="load"/> is the last
  /// one and <paramref name="pear"/> is where it was read.
  /// </summary>
  private static bool LoadedPoint(
    IDataAccess access, object value, out SettlementSpec load, out IPear pear)
  {
    // Both out values are cleared first, so callers see null whenever this returns false.
    load = null;
    pear = null;
    if (ModelEntity.Plain(value) is global::Rhino.Geometry.Point3d point
      && point.IsValid
      && access.GetIPear(0, out pear)
      && MemberLoads.LastSettlement(pear.Meta ?? MetaData.Empty)
        is { } settlement)
    {
      load = settlement;
      return true;
    }
    return false;
  }

  /// <inheritdoc/>
  protected override SettlementSpec Unwrap(
    object value, IDataAccess access, out string why)
    => LoadedPoint(access, value, out var load, out var pear)
      ? (why = null, load with
      {
        Point = RhinoGeometry.ToMetres((global::Rhino.Geometry.Point3d)
          ModelEntity.Plain(pear.Item), PinnedUnits.MetresPerUnit(access))
      }).Item2
      : base.Unwrap(value, access, out why);

  /// <inheritdoc/>
  protected override void SetObject(
    IDataAccess access, SettlementSpec load, object[] given)
  {
    // Non-null only in edit mode, where it holds the first input's point and metadata.
    IPear loaded = null;
    // Edit mode needs a non-null item on the first input that is a valid point already carrying a
    // settlement.
    var wasChanged = access.GetItem(0, out object item)
      && item is not null
      && LoadedPoint(access, item, out _, out loaded);
    // PointAt is the input slot of the "Point or node" field; PointItem pulls a point out of
    // whatever was given there.
    var pointAt = access.GetIPear(PointAt, out var atIPear)
      ? ModelEntity.PointItem(atIPear?.Item) : null;
    var isPoint = ModelEntity.Plain(pointAt)
      is global::Rhino.Geometry.Point3d p && p.IsValid;
    // With no settlement to edit and no point to attach to, the load passes through as a plain
    // value.
    if (!wasChanged && !isPoint)
    {
      base.SetObject(access, load, given);
      return;
    }

    object where;
    MetaData at;
    // An explicit point takes precedence over the edited point's position and metadata.
    if (isPoint)
    {
      where = pointAt;
      at = atIPear.Meta ?? MetaData.Empty;
    }
    else
    {
      where = loaded.Item;
      at = loaded.Meta ?? MetaData.Empty;
    }
    var scale = PinnedUnits.MetresPerUnit(access);
    // Editing replaces the existing settlement in place and reuses its Key for drawing, so no new
    // id is issued.
    if (wasChanged)
    {
      var tagged = MemberLoads.Edit(at, load);
      access.SetItem(0, where, tagged);
      Draw(access, where, tagged, load.Key, scale);
      return;
    }
    // The id depends on the output position, so each twig and item gets its own id, and the same
    // position gets the same id on the next solve.
    var tagCoverage = access.CoverageOut(0);
    var id = MemberValues.IdAt(InstanceId, tagCoverage.TwigIndex, tagCoverage.ItemIndex);
    var attached = MemberLoads.Add(at, load, id);
    access.SetItem(0, where, attached);
    // The "D" format writes the id as hyphenated hex digits, the same form a Key takes when the
    // load is edited later.
    Draw(access, where, attached, id.ToString("D"), scale);
  }
}

/// <summary>
/// Sets down an area load on a closed curve or a surface, or edits the one
/// already there.
/// </summary>
[IoId("59b3e0d4-7c61-4a2f-8e95-d1f4a6c03b87")]
public sealed class AreaLoadComponent : DrawnLoadComponent<AreaLoadSpec>
{
  /// <summary>Where the shape landed.</summary>
  private static readonly int SurfaceAt = AreaLoadObject.Table.Places(true)[
    AreaLoadObject.Table.Fields.ToList().FindIndex(f => f.Name is "Surface")];

  public AreaLoadComponent() : base(AreaLoadObject.Table) { }

  public AreaLoadComponent(IReader reader) : base(reader) { }

  /// <inheritdoc/>
  protected override PassThrough<AreaLoadSpec> Table => AreaLoadObject.Table;

  /// <inheritdoc/>
  protected override string IconName => "area_load";

  /// <inheritdoc/>
  protected override object Wrap(AreaLoadSpec value)
    => (object)value.Attached ?? value;

  /// <inheritdoc/>
  protected override AreaLoadSpec Unwrap(
    object value, IDataAccess access, out string why)
  {
    // A surface load spec is turned straight into an area load, without looking at the inputs.
    why = null;
    if (value is SurfaceLoadSpec surfaceLoad)
      return AreaLoadSpec.Of(surfaceLoad);
    // With no area load on the first input, the value is read in the ordinary pass-through way.
    if (!LoadedSurface(access, out var last, out var pear))
      return base.Unwrap(value, access, out why);
    var units = PinnedUnits.Read(access, Document);
    // AsRead yields either a surface load, tied to a surface member, or a plain area load.
    var read = MemberLoads.AsRead(last, pear.Item, pear.Meta);
    // The Surface field is re-read from the current geometry, so an edited load follows changes
    // made to the shape.
    if (read is SurfaceLoadSpec onSurface)
      return AreaLoadSpec.Of(onSurface) with
      {
        Surface = SurfaceMembers.Of(pear.Item, pear.Meta,
          units.MetresPerUnit, units.ToleranceM, out _, out _)
      };
    // A plain area load gets its outline polygon from the geometry, or an empty one when no
    // outline can be read.
    return ((AreaLoadSpec)read) with
    {
      Polygon = SurfaceMembers.AreaPolygon(
        pear.Item, units.MetresPerUnit, units.ToleranceM)
        ?? Array.Empty<Vec3d>()
    };
  }

  /// <summary>
  /// Whether the first input already carries an area load; if so,
  /// <paramref name="last"/> is the last one and <paramref name="pear"/> is
  /// where it was read.
  /// </summary>
  private static bool LoadedSurface(
    IDataAccess access, out object last, out IPear pear)
  {
    last = null;
    pear = null;
    // Unlike the settlement check, any non-null item qualifies here, with no geometric validity
    // test.
    if (access.GetIPear(0, out pear)
      && pear.Item is not null
      && MemberLoads.LastArea(pear.Meta ?? MetaData.Empty) is
      { } onTop)
    {
      last = onTop;
      return true;
    }
    return false;
  }

  /// <inheritdoc/>
  protected override object In(PassField<AreaLoadSpec> f, object value,
    Units units, IDataAccess access)
    => f.Name is "Surface"
      && (Geometry.Curve(value) is not null || SurfaceMembers.IsSurface(value))
      ? ReadSurface(value,
        access.GetIPear(SurfaceAt, out var at) ? at.Meta : null, units,
        (warning, text) =>
        {
          // The flag picks the message level: true raises a warning, false only a remark.
          if (warning)
            access.AddWarning("Surface", text);
          else
            access.AddRemark("Surface", text);
        })
      : base.In(f, value, units, access);

  /// <summary>
  /// <paramref name="value"/> read as what an area load is on: the surface
  /// member when the load is on one, else the polygon of its outline.
  /// Warnings and remarks go to <paramref name="say"/>.
  /// </summary>
  private static object ReadSurface(object value, MetaData meta,
    Units units, Action<bool, string> say)
  {
    var metresPerUnit = units.MetresPerUnit;
    var tolerance = units.ToleranceM;
    // A surface is read as a surface member only when its metadata marks it as on a member;
    // otherwise its outline is used.
    if (SurfaceMembers.IsSurface(value) && MemberLoads.OnMember(meta))
    {
      if (SurfaceMembers.Of(
        value, meta, metresPerUnit, tolerance, out _, out var surfaceWarning)
        is { } surface)
        return surface;
      // A failed surface-member read yields null, which callers treat as no usable surface.
      if (surfaceWarning is not null)
        say(true, $"Surface: {surfaceWarning}");
      return null;
    }
    // Curves are turned into polygons directly; anything else is treated as a Brep.
    var curve = Geometry.Curve(value);
    var polygon = curve is not null
      ? ShapeReading.AreaPolygon(curve, "Surface", metresPerUnit, tolerance,
        out var warning, out var remark)
      : ShapeReading.AreaPolygon(Geometry.Brep(value), "Surface", metresPerUnit,
        tolerance, out warning, out remark);
    if (warning is not null) say(true, warning);
    if (remark is not null) say(false, remark);
    return polygon;
  }

  /// <inheritdoc/>
  protected override object Out(PassField<AreaLoadSpec> f, object value,
    double scale) => f.Name is "Surface" && value is
    IReadOnlyList<Vec3d> polygon
    ? RhinoGeometry.RingCurve(polygon, false, scale)
    : base.Out(f, value, scale);

  /// <inheritdoc/>
  protected override void SetObject(
    IDataAccess access, AreaLoadSpec load, object[] given)
  {
    IPear last = null;
    var wasChanged = access.GetItem(0, out object item)
      && item is not null
      && LoadedSurface(access, out _, out last);
    object surface = null;
    var units = PinnedUnits.Read(access, Document);
    if (access.GetIPear(SurfaceAt, out var at) && at.Item is object atItem)
    {
      // FaceOf finds a face in the item; a true surface is kept as given, while other face-bearing
      // items are replaced by that face.
      var face = SurfaceMembers.FaceOf(
        atItem, units.MetresPerUnit, units.ToleranceM);
      surface = face is not null
        ? SurfaceMembers.IsSurface(atItem) ? atItem : face
        : Geometry.Curve(atItem) is not null ? atItem : null;
      // For an edit, or for a curve-only shape, the shape must also read cleanly; the silent
      // callback drops messages, and a null read discards the shape.
      if (surface is not null
        && (wasChanged || face is null)
        && ReadSurface(atItem, at.Meta, units, (_, _) => { }) is null)
        surface = null;
    }
    if (!wasChanged && surface is null)
    {
      base.SetObject(access, load, given);
      return;
    }

    // Metadata comes from the new shape when one is given, otherwise from the load being edited.
    var same = (surface is not null ? at : last).Meta ?? MetaData.Empty;
    var scale = units.MetresPerUnit;
    if (wasChanged)
    {
      var tagged = MemberLoads.Edit(same, load);
      // An edit moves the load onto the new shape if there is one, else leaves it on the original
      // item.
      access.SetItem(0, surface ?? last.Item, tagged);
      Draw(access, surface ?? last.Item, tagged, load.Key, scale);
      return;
    }
    var tagCoverage = access.CoverageOut(0);
    var id = MemberValues.IdAt(InstanceId, tagCoverage.TwigIndex, tagCoverage.ItemIndex);
    var attached = MemberLoads.Add(same, load, id);
    // Only reached with a shape, because the no-edit, no-shape case returned earlier.
    access.SetItem(0, surface, attached);
    Draw(access, surface, attached, id.ToString("D"), scale);
  }
}
