using System;
using System.Threading;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

/// <summary>
/// Goo around one of the engine's geometry records: shown in the viewport as
/// curves, breps or points, and baked as real geometry. One template for all
/// of them; only Build differs.
/// </summary>
/// <typeparam name="T">The engine's record type.</typeparam>
public abstract class ElementGoo<T> : GH_GeometricGoo<T>, IGH_PreviewData, IGH_BakeAwareData, IBatchPreview, IHoldsGeometry
  where T : class
{
  /// <summary>
  /// For Grasshopper's serialiser.
  /// </summary>
  protected ElementGoo()
  {
  }

  protected ElementGoo(T value)
    : base(value)
  {
  }

  /// <summary>
  /// A goo of the same kind around the value.
  /// </summary>
  protected abstract ElementGoo<T> Wrap(T value);

  /// <summary>
  /// The value moved by an affine map.
  /// </summary>
  protected abstract T Transformed(T value, Affine map);

  /// <summary>
  /// The value with each of its points mapped.
  /// </summary>
  protected abstract T Morphed(T value, Func<Vec3d, Vec3d> map);

  /// <summary>
  /// The geometry the caller's connection carried, as the caller wrote it.
  /// Null when nothing was held, or when this goo was read from a file.
  /// </summary>
  public IGH_GeometricGoo Unread { get; private set; }

  /// <summary>
  /// Hold what the caller's connection carries (its own type's goo), as this
  /// goo's geometry.
  /// </summary>
  public bool Hold(IGH_GeometricGoo raw)
  {
    // The raw goo is kept as the caller wrote it, even when the cast below fails; Hold always
    // returns true.
    Unread = raw;
    CastFrom(raw);
    return true;
  }

  /// <inheritdoc />
  public override bool IsValid => Value != null || Unread != null;

  /// <inheritdoc />
  public override string TypeDescription => $"Superstructure {TypeName.ToLowerInvariant()}";

  /// <inheritdoc />
  public override string ToString() => Value?.ToString() ?? Unread?.ToString() ?? "null";

  /// <summary>
  /// The record's geometry in active document units, built once per unit
  /// (switching units rebuilds). Null when there is no record or it builds
  /// no geometry.
  /// </summary>
  public GeometryBase Geometry
  {
    get
    {
      if (Value == null)
        return null;
      var metresPerUnit = RhinoGeometry.ActiveMetresPerUnit();
      // Volatile read and write let previews on other threads see a whole Built record; two
      // threads may both rebuild, and the last write wins.
      var built = Volatile.Read(ref _built);
      // Rebuilt when the unit scale changes or the last build gave no geometry, so a record that
      // builds nothing is tried again on every read.
      if (built?.Geometry == null || built.Scale != metresPerUnit)
      {
        built = new Built(Build(Value, metresPerUnit), metresPerUnit);
        Volatile.Write(ref _built, built);
      }
      return built.Geometry;
    }
  }
  private Built _built;

  /// <summary>
  /// The cached geometry and the unit scale it was built in.
  /// </summary>
  private sealed record Built(GeometryBase Geometry, double Scale);

  /// <summary>
  /// The geometry for the record, in active document units.
  /// </summary>
  protected abstract GeometryBase Build(T value, double scale);

  /// <inheritdoc />
  public override IGH_Goo Duplicate()
  {
    var duplicate = Wrap(Value);
    // Duplicate keeps the held raw geometry, while DuplicateGeometry drops it.
    duplicate.Unread = Unread;
    return duplicate;
  }

  /// <inheritdoc />
  public override IGH_GeometricGoo DuplicateGeometry() => Wrap(Value);

  /// <inheritdoc />
  public override bool Write(GH_IO.Serialization.GH_IWriter writer) => SpecSerial.Write(writer, Value);

  /// <inheritdoc />
  public override bool Read(GH_IO.Serialization.GH_IReader reader)
  {
    // Unread is not restored from the file, and the cache is dropped so the read value gets built
    // afresh.
    Value = SpecSerial.Read(reader) as T;
    _built = null;
    return true;
  }

  /// <inheritdoc />
  public override BoundingBox Boundingbox => Geometry?.GetBoundingBox(true) ?? BoundingBox.Empty;

  /// <inheritdoc />
  public override BoundingBox GetBoundingBox(Transform xform) => Geometry?.GetBoundingBox(xform) ?? BoundingBox.Empty;

  /// <inheritdoc />
  public override IGH_GeometricGoo Transform(Transform xform) =>
    Value is { } value
      ? Wrap(Transformed(value, RhinoGeometry.ToAffine(xform, RhinoGeometry.ActiveMetresPerUnit())))
      : null;

  /// <inheritdoc />
  public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
  {
    if (Value is not { } value)
      return null;
    var scale = RhinoGeometry.ActiveMetresPerUnit();
    // Each point goes to document units, is morphed there, and comes back to metres, so the morph
    // sees the same geometry the viewport shows.
    return Wrap(Morphed(value, p => RhinoGeometry.ToMetres(xmorph.MorphPoint(RhinoGeometry.ToPoint(p, scale)), scale)));
  }

  /// <inheritdoc />
  public BoundingBox ClippingBox => Boundingbox;

  /// <inheritdoc />
  public virtual void DrawViewportWires(GH_PreviewWireArgs args)
  {
    switch (Geometry)
    {
      case Curve curve:
        args.Pipeline.DrawCurve(curve, args.Color, args.Thickness);
        break;
      case Brep brep:
        args.Pipeline.DrawBrepWires(brep, args.Color);
        break;
      case Point point:
        args.Pipeline.DrawPoint(point.Location, args.Color);
        break;
    }
  }

  /// <inheritdoc />
  public virtual void DrawViewportMeshes(GH_PreviewMeshArgs args)
  {
    if (Geometry is Brep brep)
      args.Pipeline.DrawBrepShaded(brep, args.Material);
  }

  /// <summary>
  /// Whether a batched brep is drawn filled.
  /// </summary>
  protected virtual bool Shaded => true;

  /// <summary>
  /// Collect this goo's viewport contribution into a batch: a curve as a
  /// curve, a brep filled or not as Shaded says, a point as a support.
  /// </summary>
  public virtual void AddTo(PreviewBatch.Builder batch)
  {
    switch (Geometry)
    {
      case Curve curve:
        batch.AddCurve(curve);
        break;
      case Brep brep:
        batch.AddBrep(brep, Shaded);
        break;
      case Point point:
        batch.Supports.Add(PreviewBatch.SupportAt.Plain(point.Location));
        break;
    }
  }

  /// <inheritdoc />
  public bool BakeGeometry(global::Rhino.RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
  {
    obj_guid = Guid.Empty;
    var geometry = Geometry;
    if (doc == null || geometry == null)
      return false;
    var attributes = att?.Duplicate() ?? doc.CreateDefaultAttributes();
    // A name set by the caller is kept; the record's own name is used only when none was given.
    if (string.IsNullOrEmpty(attributes.Name) && Value is { } value && NameOf(value) is { } suggested)
      attributes.Name = suggested;
    // A copy is added so the document never owns the cached geometry.
    obj_guid = doc.Objects.Add(geometry.Duplicate(), attributes);
    return obj_guid != Guid.Empty;
  }

  /// <summary>
  /// The value's own name, suggested as a baked object's name; null for a
  /// value with no name of its own.
  /// </summary>
  protected abstract string NameOf(T value);

  /// <inheritdoc />
  public override bool CastTo<Q>(ref Q target)
  {
    var geometry = Geometry;
    object cast = null;
    switch (geometry)
    {
      case Curve curve:
        if (typeof(Q) == typeof(GH_Curve))
          cast = new GH_Curve(curve.DuplicateCurve());
        else if (typeof(Q) == typeof(Curve))
          cast = curve.DuplicateCurve();
        else if (typeof(Q) == typeof(GH_Line) && curve is LineCurve line)
          cast = new GH_Line(line.Line);
        else if (typeof(Q) == typeof(Line) && curve is LineCurve lineCurve)
          cast = lineCurve.Line;
        break;
      case Brep brep:
        if (typeof(Q) == typeof(GH_Brep))
          cast = new GH_Brep(brep.DuplicateBrep());
        else if (typeof(Q) == typeof(Brep))
          cast = brep.DuplicateBrep();
        else if (typeof(Q) == typeof(GH_Surface) && brep.Faces.Count == 1)
          cast = new GH_Surface(brep.DuplicateBrep());
        break;
      case Point point:
        if (typeof(Q) == typeof(GH_Point))
          cast = new GH_Point(point.Location);
        else if (typeof(Q) == typeof(Point3d))
          cast = point.Location;
        break;
    }

    // Any type not matched here, or no geometry at all, goes to the base cast.
    if (cast == null)
      return base.CastTo(ref target);
    target = (Q)cast;
    return true;
  }
}
