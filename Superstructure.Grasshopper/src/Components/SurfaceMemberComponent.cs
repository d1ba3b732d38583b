using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>A surface member, its outline wired as a brep and its openings as curves.</summary>
public sealed class SurfaceMemberComponent : PassThroughComponent<SurfaceSpec>
{
    public SurfaceMemberComponent() : base("Members") { }

    internal override PassThrough<SurfaceSpec> Table => SurfaceMemberObject.Table;

    public override Guid ComponentGuid => new("95AD6618-3D74-4C06-99C9-DA0B4381AE2E");

    protected override System.Drawing.Bitmap? Icon => Icons.Get("slab");

    public override GH_Exposure Exposure => GH_Exposure.tertiary;

    protected override IGH_Param ObjectParam() => new SurfaceMemberParam();

    protected override IGH_Goo Wrap(SurfaceSpec value) => new SurfaceMemberGoo(value);

    protected override IGH_Param FieldParam(PassField<SurfaceSpec> f) => f.Name switch
    {
        "Surface section" => new SectionParam(),
        "Member details" => new MemberDetailsParam(),
        _ => base.FieldParam(f)
    };

    /// <summary>
    /// A wired brep is read as its outline, a wired curve as an opening; anything else is kept as it is.
    /// </summary>
    private protected override object? In(PassField<SurfaceSpec> f, object? value, double scale, Notes notes)
    {
        switch (value)
        {
            case Brep brep:
                // The brep's outer boundary and openings are read together as one outline.
                var outline = RhinoGeometry.Outline(brep, scale, MemberGeometry.ToleranceM, out var why);
                if (why is not null)
                    notes.Add(outline is null ? GH_RuntimeMessageLevel.Warning : GH_RuntimeMessageLevel.Remark, $"Surface: {why}");
                // An outline with fewer than three vertices is rejected as null, even when no
                // reason was given.
                return outline is not null && outline.Vertices.Count >= 3 ? outline : null;
            case Curve curve:
                // A curve on this component is always read as an opening, never as the outline.
                return MemberGeometry.Ring(curve, scale, notes);
            default:
                return value;
        }
    }

    /// <summary>An outline goes out as a brep with its openings, a ring of vertices as one closed curve over them.</summary>
    protected override object? Out(PassField<SurfaceSpec> f, object? value, double scale) => value switch
    {
        SurfaceOutline outline => RhinoGeometry.SurfaceBrep(
            new SurfaceSpec("", outline.Vertices, SurfaceKind.Slab, null, outline.Openings) { Ellipse = outline.Ellipse, EllipseOpenings = outline.EllipseOpenings }, scale),
        IReadOnlyList<Vec3d> ring => MemberGeometry.RingCurve(ring, scale),
        _ => base.Out(f, value, scale)
    };
}
