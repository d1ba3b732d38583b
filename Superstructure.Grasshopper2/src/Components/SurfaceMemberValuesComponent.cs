using System.Linq;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// A surface member. The pass-through component for
/// <see cref="SurfaceMemberObject"/>: the input's piped geometry drives
/// the first run; the record's own inputs layer over it.
/// </summary>
[IoId("95ad6618-3d74-4c06-99c9-da0b4381ae2e")]
public sealed class SurfaceMemberValuesComponent : Component, IPinCushion
{
  private const int SurfaceAt = 0;
  private const int SectionAt = 1;
  private const int OpeningsAt = 2;
  private const int DetailsAt = 3;

  public SurfaceMemberValuesComponent()
    : base(Places.Nomen(Table.Name, Table.Description, "Members"))
  { }

  public SurfaceMemberValuesComponent(IReader reader) : base(reader) { }

  protected override global::Grasshopper2.UI.Icon.IIcon IconInternal => Icons.Get("slab") ?? base.IconInternal;

  private static PassThrough<SurfaceSpec> Table => SurfaceMemberObject.Table;

  private static PassField<SurfaceSpec> Field(string name) => Table.Fields.First(f => f.Name == name);

  // The record's fields given as inputs and outputs, in order.

  private static readonly string[] TableFields =
    ["Surface section", "Openings", "Member details"];

  protected override void AddInputs(InputAdder inputs)
  {
    inputs.AddGeneric(Table.Name, Table.Nickname, Table.ObjectInputText, Access.Item,
      Requirement.Optional);
    foreach (var name in TableFields)
    {
      var field = Field(name);
      var access = field.List ? Access.List : Access.Item;
      if (name == TableFields[1])
      {
        // Openings: curves, read as rings once given.
        inputs.AddCurve(field.Name, field.Nickname, field.InputText, access, Requirement.Optional);
      }
      else
      {
        // The section and the details: records, as given.
        inputs.AddGeneric(field.Name, field.Nickname, field.InputText, access, Requirement.Optional);
      }
    }
  }

  protected override void AddOutputs(OutputAdder outputs)
  {
    outputs.AddGeneric(Table.Name, Table.Nickname, Table.ObjectOutputText, Access.Item);
    foreach (var name in TableFields)
    {
      var field = Field(name);
      outputs.AddGeneric(field.Name, field.Nickname, field.OutputText,
        field.List ? Access.List : Access.Item);
    }
  }

  protected override void BeforeProcess(Solution solution)
  {
    base.BeforeProcess(solution);
    // ShiftPath keeps each member's meta data on its own path when inputs of different shapes mix.
    Parameters.MetaMixingBehaviour = MixingBehaviour.ShiftPath;
  }

  protected override void Process(IDataAccess access)
  {
    var units = PinnedUnits.Read(access, Document);
    var scale = units.MetresPerUnit;

    // Geometry piped into the first input gives the first run: a SubD's
    // first face, or the face of a surface.
    object? geometry = null;
    var meta = MetaData.Empty;
    SurfaceSpec? piped = null;
    var fromSubD = false;
    if (access.GetIPear(SurfaceAt, out var input) && input.Item is { } body)
    {
      if (body is SubD subD)
      {
        // Only the first face of a SubD is used; any face found not planar still gives a warning.
        var faces = SubDReading.Faces(subD, scale, units.ToleranceM, out var notPlanar);
        if (notPlanar > 0)
        {
          access.AddWarning("Surface", "Surface: the face is not planar");
        }
        if (faces.Count > 0)
        {
          fromSubD = true;
          geometry = body;
          meta = input.Meta ?? MetaData.Empty;
          // A SubD face is taken as an outline, with no units scaling at this point.
          piped = SurfaceMembers.OfOutline(faces[0], meta, null, false);
        }
      }
      else if (SurfaceMembers.FaceOf(body, scale, units.ToleranceM) is { } face)
      {
        geometry = SurfaceMembers.IsSurface(body) ? body : face;
        meta = input.Meta ?? MetaData.Empty;
        piped = SurfaceMembers.Of(face, meta, scale, units.ToleranceM, out _, out var reason);
        // A reason with no member is a warning; with a member it only notes what was changed.
        if (reason is not null)
        {
          if (piped is null)
          {
            access.AddWarning("Surface", $"Surface: {reason}");
          }
          else
          {
            access.AddRemark("Surface", $"Surface: {reason}");
          }
        }
      }
      else if (SurfaceMembers.IsGeometry(body))
      {
        access.AddError("Not used",
          $"{Table.Name}: a {ValueNames.Of(body).ToLowerInvariant()} is not what a {Table.Name.ToLowerInvariant()} is made from.");
        return;
      }
    }

    // With nothing piped in, the record starts from the table's defaults.
    var spec = piped ?? Table.Create();

    // The record's inputs layer over what came on: where given, each wins.
    var given = false;
    if (access.GetItem(SectionAt, out object? section) && section is not null)
    {
      spec = Apply(access, Field(TableFields[0]), spec, section);
    }
    // Openings count as given only if at least one curve became a ring, since only then may the
    // member be redrawn.
    if (access.GetTwig<object>(OpeningsAt, out var rings) && rings is not null && rings.ItemCount > 0
        && Rings(access, rings.Items, scale, units.ToleranceM) is { } openingItems)
    {
      given = true;
      spec = Apply(access, Field(TableFields[1]), spec, openingItems);
    }
    if (access.GetItem(DetailsAt, out object? details) && details is not null)
    {
      spec = Apply(access, Field(TableFields[2]), spec, details);
    }

    var warnings = new List<string>();
    // Finish may adjust the spec and collect warnings before the completeness check.
    spec = Table.Finish(spec, warnings);
    foreach (var note in warnings)
    {
      access.AddWarning("Warning", note);
    }
    // A record still missing a required value gives no output at all.
    if (Table.Complete?.Invoke(spec) is { } missing)
    {
      access.AddWarning("Not made", missing);
      return;
    }
    if (Table.Note?.Invoke(spec) is { } remark)
    {
      access.AddRemark("Remark", remark);
    }

    // Given openings redraw the member, unless it came from a SubD.
    var figure = !given || fromSubD
      ? geometry
      : RhinoGeometry.SurfaceBrep(spec, scale) ?? geometry;

    var asData = MemberValues.MarkSurface(MemberValues.WriteSurface(meta, spec), spec.Kind);
    access.SetItem(0, figure, MemberValues.PieceMark(asData, SurfaceId(access)));

    // The outputs: the record's values as carried.
    if ((Field(TableFields[0]).Get)(spec) is { } sectionOut)
    {
      access.SetItem(1, sectionOut);
    }
    if (((Field(TableFields[1]).Get)(spec) as IEnumerable<IReadOnlyList<Vec3d>>)
        is { } ringOuts)
    {
      // Rings go back out as curves in model units, ellipses drawn as ellipses.
      access.SetTwig(2, ringOuts.Select(ring => (object?) RhinoGeometry.RingCurve(
        ring, ring is EllipseRing, scale)).ToArray());
    }
    if ((Field(TableFields[2]).Get)(spec) is { } detailsOut)
    {
      access.SetItem(3, detailsOut);
    }
  }

  private Guid SurfaceId(IDataAccess access)
  {
    var at = access.CoverageOut(0);
    return MemberValues.IdAt(InstanceId, at.TwigIndex, at.ItemIndex);
  }

  /// <summary>
  /// Boundary spans for the openings input: any flat curve that can be
  /// boundary data — its ellipse box when it reads as an
  /// <see cref="EllipseRing"/>, its corners otherwise.
  /// Curves that give nothing at all are left out, with a warning.
  /// </summary>
  private static List<object>? Rings(IDataAccess access,
    IEnumerable<object?> items, double scale, double tolerance)
  {
    var rings = new List<object>();
    foreach (var it in items)
    {
      if (it is null || Geometry.Curve(it) is not { } curve)
      {
        continue;
      }
      // An ellipse is tried first, so a round opening keeps its shape rather than becoming a
      // polygon.
      if (RhinoGeometry.EllipseBox(curve, scale, tolerance) is { } box)
      {
        rings.Add(new EllipseRing(box));
      }
      else if (RhinoGeometry.Corners(curve, scale, tolerance, out var reason) is { Count: >= 3 } ring)
      {
        rings.Add(ring);
      }
      else
      {
        access.AddWarning("Openings", $"{"Openings"}: {reason ?? "a curve has fewer than three corners"}; left out.");
      }
    }
    // Null rather than an empty list, so openings whose curves all failed leave the record's
    // openings unchanged.
    return rings.Count > 0 ? rings : null;
  }

  // One input applied over the slab so far: a refusal is warned and the
  // slab stays as it was.

  private static SurfaceSpec Apply(IDataAccess access,
    PassField<SurfaceSpec> field, SurfaceSpec spec, object given)
  {
    try
    {
      return field.Set(spec, given);
    }
    catch (FieldException error)
    {
      var text = $"{field.Name}: {error.Message}";
      if (error.Fault)
      {
        access.AddError("Not made", text);
      }
      else
      {
        access.AddWarning("Warning", text);
      }
      // A partial result from the field is kept when there is one; otherwise the spec is
      // unchanged.
      return (error.Partial as SurfaceSpec) ?? spec;
    }
  }

  /// <summary>Tagged with the geometry pins.</summary>

  public IEnumerable<Guid> SupportedPins => PinnedUnits.Geometry;
}
