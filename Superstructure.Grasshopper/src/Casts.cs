using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

/// <summary>
/// Anything that can be plugged in where a model element is wanted: the geometry Rhino
/// gives Grasshopper, or a model element of our own.
/// </summary>
internal static class Casts
{
    private static double ToleranceM { get => RhinoGeometry.DefinitionToleranceM; }

    /// <summary>A platform object that carries our specification, whether it is ours or it has had arithmetic applied to it.</summary>
    public static T Spec<T>(object source) where T : class
    {
        // Order matters: a bare spec is matched first, then our wrappers, then a platform wrapper
        // that arithmetic may have left it in.
        switch (source)
        {
            case T t: return t;
            case ElementGoo<T> own: return own.Value;
            // A support's value is matched only when it holds the requested spec type, so a
            // support of another kind falls through to null.
            case SupportGoo g when g.Value is T carried: return carried;
            case SpecGoo<T> carrying: return carrying.Value;
            case GH_ObjectWrapper w when w.Value is T carried: return carried;
            default: return null;
        }
    }

    /// <summary>A curve as a line member, by the shape its section gives it.</summary>
    public static MemberSpec ToLineMember(object source, out string why)
    {
        why = null;
        Curve curve = null;
        // A failed conversion and a null curve both count as not a curve.
        if (!GH_Convert.ToCurve(source, ref curve, GH_Conversion.Both) || curve is null)
        {
            why = "not a curve";
            return null;
        }
        double scale = RhinoGeometry.ActiveMetresPerUnit();
        MemberShape shape = default;
        // MemberPath fills in the shape and, on failure, the reason; a path of fewer than two
        // points cannot make a member, and the reason it gave is kept.
        var outline = RhinoGeometry.MemberPath(curve, scale, ToleranceM, out shape, out why, true);
        if (outline is null || outline.Count < 2)
            return null;
        // The empty name and TypeAuto leave naming and the member type to be settled later, so
        // Beam is only a starting kind.
        return new MemberSpec("", outline, shape, MemberKind.Beam, null) { TypeAuto = true };
    }

    /// <summary>A rectangle, a surface or a planar mesh as a surface member, by the area it covers.</summary>
    public static SurfaceSpec ToSurfaceMember(object source, out string why)
    {
        why = null;
        double scale = RhinoGeometry.ActiveMetresPerUnit();

        // Only an actual rectangle takes this path; other closed curves fall through to the mesh
        // and brep checks.
        Rectangle3d? rectangle = source switch
        {
            GH_Rectangle r => r.Value,
            Rectangle3d r => r,
            _ => null,
        };
        // An invalid rectangle is not rejected here but tried as a brep further down.
        if (rectangle is { IsValid: true })
        {
            // A rectangle is a closed polyline: its outline and its area are what it is.
            var polyline = RhinoGeometry.Corners(rectangle.Value.ToNurbsCurve(), scale, ToleranceM, out why);
            // Three corners is the least that encloses an area.
            if (polyline is null || polyline.Count < 3)
                return null;
            return new SurfaceSpec("", polyline, SurfaceKind.Slab, null, System.Array.Empty<IReadOnlyList<Vec3d>>()) { TypeAuto = true };
        }

        // A planar mesh is its outline as an area, with its holes as openings.
        Mesh mesh = source switch
        {
            GH_Mesh m => m.Value,
            Mesh m => m,
            _ => null,
        };
        if (mesh is not null)
        {
            // MeshOutline is expected to set the holes whenever it returns a boundary, since they
            // are read without a null check.
            List<List<Vec3d>> holes = null;
            var boundary = RhinoGeometry.MeshOutline(mesh, scale, ToleranceM, out holes, out why);
            if (boundary is null || boundary.Count < 3)
                return null;
            return new SurfaceSpec("", boundary, SurfaceKind.Slab, null, holes.Select(h => (IReadOnlyList<Vec3d>)h).ToList()) { TypeAuto = true };
        }

        Brep brep = null;
        if (!GH_Convert.ToBrep(source, ref brep, GH_Conversion.Both) || brep is null)
        {
            why = "not a planar surface, a rectangle or a planar mesh";
            return null;
        }
        // Circles and ellipses are kept as ellipses alongside the vertices, for the outline and
        // for each opening.
        var outline = RhinoGeometry.Outline(brep, scale, ToleranceM, out why);
        if (outline == null || outline.Vertices.Count < 3) return null;
        return new SurfaceSpec(
            "",
            outline.Vertices,
            SurfaceKind.Slab,
            null,
            outline.Openings) { TypeAuto = true, Ellipse = outline.Ellipse, EllipseOpenings = outline.EllipseOpenings };
    }

    /// <summary>A point as a node, in metres.</summary>
    public static NodeSpec ToNode(object source)
    {
        Point3d point = Point3d.Unset;
        // An unset or invalid point gives null, with no reason given.
        if (!GH_Convert.ToPoint3d(source, ref point, GH_Conversion.Both) || !point.IsValid)
            return null;
        // Coordinates are scaled from document units to metres; at 0.001 metres per unit a point
        // at 2500 becomes 2.5.
        return new NodeSpec("", RhinoGeometry.ToMetres(point, RhinoGeometry.ActiveMetresPerUnit()));
    }

    /// <summary>Geometry or one of our own elements, whichever it is.</summary>
    public static object ToElement(IGH_Goo goo, out string why)
    {
        why = null;
        // Our own types are matched before the platform geometry types, so an element is never
        // converted again as geometry.
        switch (goo)
        {
            // Our own elements pass through as they are.
            case LineMemberGoo m: return m.Value;
            case SurfaceMemberGoo s: return s.Value;
            case NodeGoo n: return n.Value;
            case SupportGoo st: return st.Value;
            case VoidCutterGoo vc: return vc.Value;
            case MassGoo ms: return ms.Value;
            case FramingGoo f: return f.Value;
            case GridlineGoo gl: return gl.Value;
            case GridSeriesGoo s: return s.Value;
            case BlockGoo b: return b.Value;
            // A carried specification passes through, whether an element's own mark or one
            // arithmetic leaves it in (which hides the mark but keeps the specification).
            case GH_ObjectWrapper w
                when w.Value is MemberSpec or SurfaceSpec or NodeSpec or SupportSpec or EdgeSupportSpec
                    or ElasticFoundationSpec or VoidCutterSpec or MassSpec or FramingSpec
                    or GridlineSpec or GridSeriesSpec or BlockSpec:
                return w.Value;

            // Geometry comes in through the platform's own conversions.
            case GH_Point p:
                // A point that fails conversion returns null with why left unset.
                return ToNode(goo);
            case GH_Curve or GH_Line or GH_Arc or GH_Circle:
            {
                var member = ToLineMember(goo, out var reason);
                if (member is null)
                    why = "the curve cannot be a line member: " + reason;
                return member;
            }
            case GH_Surface or GH_Brep or GH_Rectangle or GH_Mesh:
            {
                var member = ToSurfaceMember(goo, out var reason);
                if (member is null)
                    why = "the surface cannot be a surface member: " + reason;
                return member;
            }
        }
        // Reached for any goo not matched above; goo must not be null here.
        why = goo.TypeName + " is not a line member, surface member, node, support or modelling object";
        return null;
    }
}
