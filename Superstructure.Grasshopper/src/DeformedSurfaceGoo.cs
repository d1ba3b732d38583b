using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Superstructure.Grasshopper;

/// <summary>
/// A surface member moved by its displacements: it is a mesh out of the box,
/// and its own surface, bent by the displacements, on bake (bending is a bake
/// decision).
/// </summary>
public sealed class DeformedSurfaceGoo : GH_GeometricGoo<DeformedSurface>, IGH_PreviewData, IGH_BakeAwareData
{
  /// <summary>
  /// For Grasshopper's serialiser.
  /// </summary>
  public DeformedSurfaceGoo()
  {
  }

  public DeformedSurfaceGoo(DeformedSurface value)
    : base(value)
  {
  }

  /// <inheritdoc />
  public override bool IsValid => Value != null;

  /// <inheritdoc />
  public override string TypeName => "Deformed surface member";

  /// <inheritdoc />
  public override string TypeDescription =>
    "Surface member moved by its displacements: a mesh, its own surface bent on bake";

  /// <inheritdoc />
  public override string ToString() => Value?.ToString() ?? "null";

  /// <inheritdoc />
  public override IGH_Goo Duplicate() => new DeformedSurfaceGoo(Value);

  /// <inheritdoc />
  public override IGH_GeometricGoo DuplicateGeometry() => new DeformedSurfaceGoo(Value);

  /// <summary>
  /// The moved surface as a mesh; built once and cached.
  /// </summary>
  public Mesh Mesh => _mesh ??= Value?.PreviewMesh();
  private Mesh _mesh;

  /// <summary>
  /// The bent surface (null while the engine's rows are not at hand, or when
  /// it could not be made).
  /// </summary>
  public Brep Brep
  {
    get
    {
      if (!_brepTried && Value != null)
      {
        // A null return here leaves _brepTried false, so a later read once the rows arrive still
        // builds the surface.
        if (!AppWait.RowsAtHand(Value.Version))
          return null;
        // Set before building, so a surface that fails to build is tried once only and stays null.
        _brepTried = true;
        _brep = Value.ExactSurface();
      }
      return _brep;
    }
  }
  private Brep _brep;
  private bool _brepTried;

  /// <inheritdoc />
  public override BoundingBox Boundingbox => Mesh?.GetBoundingBox(true) ?? BoundingBox.Empty;

  /// <inheritdoc />
  public override BoundingBox GetBoundingBox(Transform xform) => Mesh?.GetBoundingBox(xform) ?? BoundingBox.Empty;

  /// <inheritdoc />
  public override IGH_GeometricGoo Transform(Transform xform)
  {
    // Copied so the cached mesh is never moved; the result is a plain mesh goo, not a deformed
    // member.
    var mesh = Mesh?.DuplicateMesh();
    if (mesh == null)
      return null;
    mesh.Transform(xform);
    return new GH_Mesh(mesh);
  }

  /// <inheritdoc />
  public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
  {
    // As with Transform, the morph works on a copy and hands back a plain mesh.
    var mesh = Mesh?.DuplicateMesh();
    if (mesh == null)
      return null;
    xmorph.Morph(mesh);
    return new GH_Mesh(mesh);
  }

  /// <inheritdoc />
  public BoundingBox ClippingBox => Boundingbox;

  /// <inheritdoc />
  public void DrawViewportWires(GH_PreviewWireArgs args)
  {
  }

  /// <inheritdoc />
  public void DrawViewportMeshes(GH_PreviewMeshArgs args)
  {
    if (Mesh is { } mesh)
      args.Pipeline.DrawMeshShaded(mesh, args.Material);
  }

  /// <inheritdoc />
  /// <remarks>
  /// While the engine's rows are not at hand nothing is baked; when the bent
  /// surface could not be made, the mesh is baked instead.
  /// </remarks>
  public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
  {
    obj_guid = Guid.Empty;
    if (doc == null || Value == null)
      return false;
    var attributes = att?.Duplicate() ?? doc.CreateDefaultAttributes();
    // The member's surface id goes on the baked object whether it ends up a brep or a mesh.
    attributes.SetUserString("superstructure.member", Value.SurfaceId);
    var brep = Brep;
    // Rows not at hand yet: nothing is baked rather than falling back to the mesh, so a later bake
    // can still give the bent surface.
    if (brep == null && !_brepTried)
      return false;
    if (brep != null)
      obj_guid = doc.Objects.AddBrep(brep.DuplicateBrep(), attributes);
    else if (Mesh is { } facets)
      obj_guid = doc.Objects.AddMesh(facets.DuplicateMesh(), attributes);
    return obj_guid != Guid.Empty;
  }

  /// <inheritdoc />
  public override bool CastTo<Q>(ref Q target)
  {
    object cast = null;
    // Each cast hands out a copy, so callers can edit it without touching the cached mesh or
    // surface.
    if (typeof(Q) == typeof(GH_Mesh) && Mesh != null)
    {
      cast = new GH_Mesh(Mesh.DuplicateMesh());
    }
    else if (typeof(Q) == typeof(Mesh) && Mesh != null)
    {
      cast = Mesh.DuplicateMesh();
    }
    else if (typeof(Q) == typeof(GH_Brep) && Brep != null)
    {
      cast = new GH_Brep(Brep.DuplicateBrep());
    }
    else if (typeof(Q) == typeof(Brep) && Brep != null)
    {
      cast = Brep.DuplicateBrep();
    }

    // Brep casts fall through to the base while the rows are not at hand, since Brep is then null.
    if (cast == null)
      return base.CastTo(ref target);
    target = (Q)cast;
    return true;
  }
}
