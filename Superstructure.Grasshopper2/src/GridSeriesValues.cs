using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// A grid series in Grasshopper's hands: its plane — origin and axes, all the geometry claims —
/// carrying the settings it says as metadata. Re-reading is the writing, in reverse.
/// </summary>
internal static class GridSeriesValues
{
    /// <summary>The contract table's own plane field — one fact, not two spellings.</summary>
    private static PassField<GridSeriesSpec> PlaneField => GridSeriesObject.Table.Fields[0];

    /// <summary>True where a tie carries the series kind.</summary>
    public static bool Carries(MetaData meta) => ModellingValues.Carries(meta, "GridSeries");

    /// <summary>
    /// What <paramref name="meta"/> says, written over <paramref name="spec"/>: name, mode,
    /// modules and subdivisions, and the bounds — millimetres into metres — where all four are
    /// carried.
    /// </summary>
    public static GridSeriesSpec Values(MetaData meta, GridSeriesSpec spec)
    {
        // Values the meta lacks fall back to empty or zero, not to what spec held. A missing name
        // comes back null.
        GridSeriesSpec values = spec with { Name = ModellingValues.Text(meta, StructuralNames.GridSeriesName),
            Radial = ModellingValues.Boolean(meta, StructuralNames.GridSeriesRadial) ?? false,
            ModuleXMm = ModellingValues.Whole(meta, StructuralNames.GridSeriesModuleX) ?? 0,
            SubdivisionsX = ModellingValues.Whole(meta, StructuralNames.GridSeriesSubdivisionsX) ?? 0,
            ModuleYMm = ModellingValues.Whole(meta, StructuralNames.GridSeriesModuleY) ?? 0,
            SubdivisionsY = ModellingValues.Whole(meta, StructuralNames.GridSeriesSubdivisionsY) ?? 0 };
        spec = values;
        // Bounds are taken only as a complete set of four finite numbers, so a partial set keeps
        // spec's own bounds.
        if (ModellingValues.Number(meta, StructuralNames.GridSeriesMinX) is double minX
            && ModellingValues.Number(meta, StructuralNames.GridSeriesMaxX) is double maxX
            && ModellingValues.Number(meta, StructuralNames.GridSeriesMinY) is double minY
            && ModellingValues.Number(meta, StructuralNames.GridSeriesMaxY) is double maxY)
        {
            // Meta carries millimetres and the spec holds metres. For example, 12500 becomes 12.5.
            spec = spec with
            {
                MinX = minX / 1000d, MaxX = maxX / 1000d, MinY = minY / 1000d, MaxY = maxY / 1000d,
            };
        }
        return spec;
    }

    /// <summary>
    /// The settings <paramref name="meta"/> carries, placed at <paramref name="plane"/>'s origin
    /// and axes — metres. <c>null</c> where the placement faults; the partial result where it
    /// only repairs.
    /// </summary>
    public static GridSeriesSpec Read(Plane plane, MetaData meta, double scale)
    {
        // The table's fresh spec is the base, so nothing from an earlier read carries over.
        GridSeriesSpec values = Values(meta, GridSeriesObject.Table.Create());
        try
        {
            // Setting the plane field can throw a FieldException that either faults or only
            // repairs.
            return PlaneField.Set(values, Frame(plane, scale));
        }
        catch (FieldException repair)
        {
            // A repair still yields its partial spec. A fault yields null.
            return repair.Fault ? null : repair.Partial as GridSeriesSpec;
        }
    }

    /// <summary>A plane as the basis the fields speak — origin in metres, x and z axes as they are.</summary>
    public static Frame Frame(Plane p, double scale) =>
        new(RhinoGeometry.ToMetres(p.Origin, scale),
            new Vec3d(p.XAxis.X, p.XAxis.Y, p.XAxis.Z),
            new Vec3d(p.ZAxis.X, p.ZAxis.Y, p.ZAxis.Z));

    /// <summary>
    /// The datum a settings spells: its anchor on the ground, its rotation about it —
    /// metres turned into model units by <paramref name="scale"/> and degrees into radians, the
    /// series having no z-reference of its own.
    /// </summary>
    public static Plane Plane(GridSeriesSpec s, double scale)
    {
        // The rotation is in degrees, so 90 gives π/2 and the x axis becomes (0, 1, 0).
        double radians = s.RotationDeg * System.Math.PI / 180d;
        // The anchor's Z is dropped, so the datum always lies on the ground.
        Vec3d anchor = s.Anchor with { Z = 0 };
        return new Plane(RhinoGeometry.ToPoint(anchor, scale),
            new Vector3d(System.Math.Cos(radians), System.Math.Sin(radians), 0),
            new Vector3d(-System.Math.Sin(radians), System.Math.Cos(radians), 0));
    }

    /// <summary>
    /// <paramref name="spec"/> written over <paramref name="meta"/>, whatever else it carries:
    /// its own written values go where they stand, an unwritten mode's are never minted, and
    /// names the series does not write are left untouched.
    /// </summary>
    public static MetaData Write(MetaData meta, GridSeriesSpec s)
    {
        // The radial flag is always written, so a false value still overwrites a stale true.
        List<(MetaName Name, MetaValue Value)> entries = new(10)
        {
            (StructuralNames.GridSeriesRadial, MemberValues.Value(s.Radial)),
        };
        // A blank name is not written, so Replace clears any earlier name.
        if (!string.IsNullOrWhiteSpace(s.Name))
            entries.Add((StructuralNames.GridSeriesName, MemberValues.Value(s.Name.Trim())));
        // Bounds are written only when bounded, and then all four together, matching how Values
        // reads them.
        if (s.Bounded)
        {
            // Bounded is taken here to guarantee all four values, since the null-forgiving access
            // throws otherwise.
            entries.Add((StructuralNames.GridSeriesMinX, MemberValues.Value(ModellingValues.Mm(s.MinX!.Value))));
            entries.Add((StructuralNames.GridSeriesMaxX, MemberValues.Value(ModellingValues.Mm(s.MaxX!.Value))));
            entries.Add((StructuralNames.GridSeriesMinY, MemberValues.Value(ModellingValues.Mm(s.MinY!.Value))));
            entries.Add((StructuralNames.GridSeriesMaxY, MemberValues.Value(ModellingValues.Mm(s.MaxY!.Value))));
        }
        // Zero counts are left unwritten, so Replace removes their stale entries. Counts are
        // stored as doubles because Whole reads them back as numbers.
        if (s.ModuleXMm > 0) entries.Add((StructuralNames.GridSeriesModuleX, MemberValues.Value((double)s.ModuleXMm)));
        if (s.SubdivisionsX > 0) entries.Add((StructuralNames.GridSeriesSubdivisionsX, MemberValues.Value((double)s.SubdivisionsX)));
        if (s.ModuleYMm > 0) entries.Add((StructuralNames.GridSeriesModuleY, MemberValues.Value((double)s.ModuleYMm)));
        if (s.SubdivisionsY > 0) entries.Add((StructuralNames.GridSeriesSubdivisionsY, MemberValues.Value((double)s.SubdivisionsY)));
        return ModellingValues.Replace(meta, StructuralNames.GridSeriesWritten, entries);
    }
}
