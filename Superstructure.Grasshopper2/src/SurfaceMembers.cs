using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Construction, reading, and outlining of structural <b>Surface Members</b> from Rhino
/// geometry and metadata, finished by the shared surface member table.
/// </summary>
internal static class SurfaceMembers
{
    /// <summary>
    /// Every spec built here is finished by this shared table, so refusals and defaults match those
    /// of the surface member component.
    /// </summary>
    private static PassThrough<SurfaceSpec> Table => SurfaceMemberObject.Table;

    /// <summary>
    /// True for a geometry that is a surface: a Rhino brep, extrusion, surface or box.
    /// </summary>
    public static bool IsSurface(object item) =>
        item is Brep or Extrusion or Surface or Box;

    /// <summary>True for any usable geometry (the socket's item hint accepts these).</summary>
    public static bool IsGeometry(object item) =>
        item is GeometryBase or Point3d or Vector3d or Plane or Line or Arc or Circle
            or Ellipse or Polyline or Rectangle3d or Box or ModelEntity;

    /// <summary>The item as a brep, or the face a curve bounds; null when it is neither.</summary>
    public static Brep FaceOf(object item, double scale, double toleranceM)
    {
        Brep? brep = Components.Geometry.Brep(item);
        if (brep is null)
        {
            // A curve that is not a brep is filled into a face; anything that is neither gives
            // null.
            Curve? curve = Components.Geometry.Curve(item);
            if (curve is null) { return null!; }
            brep = ShapeReading.Face(curve, scale, toleranceM);
        }
        return brep;
    }

    /// <summary>
    /// The surface member for one item, or null with the refusing reason in
    /// <paramref name="note"/>. Metadata carrying member values is read onto the spec, which
    /// is turned to the normal it names; the item's identity becomes the key and origin.
    /// </summary>
    public static SurfaceSpec? Of(
        object item, MetaData? meta, double scale, double toleranceM,
        out bool values, out string? note, ICollection<(string Key, string Value)>? unread = null)
    {
        note = null;
        // Values counts only when the metadata carries member values; metadata without them is
        // ignored and the spec keeps its defaults.
        values = meta is not null && MemberValues.Carries(meta);
        Brep? brep = FaceOf(item, scale, toleranceM);
        if (brep is null)
        {
            note = "it is neither a planar surface nor a closed planar curve";
            return null;
        }
        SurfaceOutline? outline = RhinoGeometry.Outline(brep, scale, toleranceM, out note);
        // Fewer than three vertices cannot bound an area, so the item is refused; the reason is
        // whatever Outline left in note.
        if (outline is null || outline.Vertices.Count < 3) { return null; }
        // Only this path turns the ring to the metadata's normal, because here the vertex order
        // comes from the geometry itself.
        SurfaceSpec spec = OfOutline(outline, values ? meta : null, unread, true);
        (string key, ModelVersion? origin) = ModelOutputs.Identity(item, null);
        // An item without a key or origin keeps the spec's empty key, so anonymous geometry is not
        // given a blank identity.
        return key.Length > 0 || origin is not null ? spec with { Key = key, Origin = origin } : spec;
    }

    /// <summary>
    /// From an already-measured outline: identical values to <see cref="Of"/> minus the brep
    /// measurement. With <paramref name="turn"/>, the vertex order follows the metadata's
    /// normal. Refusals are thrown by the shared spec finish.
    /// </summary>
    public static SurfaceSpec OfOutline(
        SurfaceOutline outline, MetaData? meta, ICollection<(string Key, string Value)>? unread = null,
        bool turn = false)
    {
        SurfaceSpec spec = new("", outline.Vertices, SurfaceKind.Slab, null, outline.Openings)
        {
            TypeAuto = true, Ellipse = outline.Ellipse, EllipseOpenings = outline.EllipseOpenings,
        };
        if (meta is not null && MemberValues.Carries(meta))
        {
            if (turn && meta.Get(StructuralNames.Normal, out Vector3d normal))
            {
                // A negative dot means the ring winds against the named normal, so the boundary is
                // reversed before the values are read.
                if (RingNormal(spec.Vertices).Dot(new Vec3d(normal.X, normal.Y, normal.Z)) < 0)
                {
                    spec = Reversed(spec);
                }
            }
            // Values are read after the turn so that anything the metadata sets is applied to the
            // final vertex order.
            spec = MemberValues.ReadSurface(meta, spec, unread);
        }
        // The list collects the finish's notes and is thrown away; refusals reach the caller as
        // exceptions.
        return Table.Finish(spec, new List<string>());
    }

    /// <summary>
    /// The closed ring a surface component draws as the area: the curve's outline, or the
    /// brep's.
    /// </summary>
    public static IReadOnlyList<Vec3d>? AreaPolygon(
        object item, double scale, double toleranceM)
    {
        // A curve is tried before a brep, so an item readable as both is drawn from its curve
        // outline.
        if (Components.Geometry.Curve(item) is Curve curve)
        {
            return ShapeReading.AreaPolygon(curve, "Surface", scale, toleranceM, out _, out _);
        }
        if (Components.Geometry.Brep(item) is Brep brep)
        {
            return ShapeReading.AreaPolygon(
                brep, "Surface", scale, toleranceM, out _, out _);
        }
        return null;
    }

    /// <summary>The ring's area-weighted normal (for turning each surface its own way).</summary>
    public static Vec3d RingNormal(IReadOnlyList<Vec3d> ring)
    {
        double x = 0, y = 0, z = 0;
        // Newell's sum: each edge adds the cross terms of its endpoints, and the total is twice
        // the area times the unit normal. For the unit square (0,0,0),(1,0,0),(1,1,0),(0,1,0) it
        // gives (0,0,2).
        for (int i = 0; i < ring.Count; i++)
        {
            // The modulo closes the ring from the last vertex back to the first, so the ring must
            // not repeat its first point at the end.
            Vec3d a = ring[i], b = ring[(i + 1) % ring.Count];
            x += (a.Y - b.Y) * (a.Z + b.Z);
            y += (a.Z - b.Z) * (a.X + b.X);
            z += (a.X - b.X) * (a.Y + b.Y);
        }
        return new(x, y, z);
    }

    /// <summary>
    /// Reverse a surface's boundary pair together (vertex order decides the normal): openings
    /// keep their index pairing, each ring reversing as a whole — the pairing never splits.
    /// </summary>
    private static SurfaceSpec Reversed(SurfaceSpec s) => s with
    {
        Vertices = s.Vertices.Reverse().ToList(),
        Openings = s.Openings.Select(o => (IReadOnlyList<Vec3d>)o.Reverse().ToList()).ToList(),
    };
}
