using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

internal static class ModelGroups
{
    /// <summary>A version's sections followed by its materials.</summary>
    public static IEnumerable<object> Properties(VersionElements rows) =>
        rows.Sections.Cast<object>().Concat(rows.Materials);
}

/// <summary>
/// Reading and drawing of the shapes the modelling components pass through, in the units read
/// with <see cref="PinnedUnits.Read"/>.
/// </summary>
internal static class ModellingGeometry
{
    /// <summary>A solid wired in: its single piece, or the list of pieces when there are none or
    /// several. A message from the reading is a warning at the input.</summary>
    public static object Solids(object value, string input, Units units, IDataAccess access)
    {
        var pieces = SolidValues.Pieces(value, input, units.MetresPerUnit, units.ToleranceM, out var message);
        if (message != null) access.AddWarning(input, message);
        // A single piece is passed alone; zero or several pieces go on as the list, so callers
        // must accept both.
        return pieces is { Count: 1 } ? pieces[0] : pieces;
    }

    /// <summary>A solid read whole; a message from the reading is a warning at the input.</summary>
    public static object Solid(object value, string input, Units units, IDataAccess access)
    {
        var shape = SolidValues.Whole(value, input, units.MetresPerUnit, units.ToleranceM, out var message);
        if (message != null) access.AddWarning(input, message);
        return shape;
    }

    /// <summary>A <c>Prism</c>'s or a mesh's body as a Rhino Brep at the given scale; <c>null</c>
    /// for any other value.</summary>
    public static object? Drawn(object value, double scale) =>
        value is Prism prism ? RhinoGeometry.PrismBrep(prism, scale)
            : value is SolidMesh mesh ? RhinoGeometry.MeshBrep(mesh, scale)
            : null;

    /// <summary>What a modelling output carries: the wired shape as it stands, unless none is wired
    /// or the solid input was wired; then the built Brep kept with the shape, or the record when
    /// nothing was built.</summary>
    public static object Out(object? shape, bool onSolid, Brep? built, object record, EntityKind kind) =>
        shape is null || onSolid ? built is null ? record : ModelOutputs.Keep(shape, built, kind) : shape;

    /// <summary>A ring of corners read from a geometry input; the reading's warning and remark are
    /// reported at the input.</summary>
    public static object? Ring(object value, string input, Units units, IDataAccess access)
    {
        IReadOnlyList<Vec3d> ring = FramingValues.Corners(value, input, units.MetresPerUnit, units.ToleranceM,
            out var warning, out var remark);
        if (warning != null) access.AddWarning(input, warning);
        if (remark != null) access.AddRemark(input, remark);
        return ring;
    }

    /// <summary>The metadata the first input's item carries — <c>null</c> when there is none.</summary>
    public static MetaData? Meta(IDataAccess access) =>
        access.GetIPear(0, out var pear) ? pear?.Meta : null;

    /// <summary>The wired shape while it is geometry — <c>null</c> when none is wired or it is not.</summary>
    public static object? Shape(IDataAccess access) =>
        access.GetItem<object?>(0, out var shape) && shape is not null && SurfaceMembers.IsGeometry(shape)
            ? shape : null;
}

/// <summary>
/// A mass passed through as its solid, its record carried in the solid's metadata.
/// </summary>
[IoId("4c93e8b1-0a5d-4f27-96e3-b8d2174f5a06")]
public sealed class MassComponent : PassThroughComponent<MassSpec>
{
    public MassComponent() : base(MassObject.Table, "Modelling") { }

    public MassComponent(IReader reader) : base(reader) { }

    protected override PassThrough<MassSpec> Table => MassObject.Table;
    protected override string IconName => "massing";

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        // Each of these components sets metadata mixing to Direct after the base preparation, so
        // the base setting does not override it; the wired item's metadata then reaches SetObject
        // to be merged with the record.
        Parameters.MetaMixingBehaviour = MixingBehaviour.Direct;
    }

    protected override int ShapeField => 0;

    protected override object? ShapeOf(PassField<MassSpec> f, object? value, Units units) =>
        SolidValues.IsSolid(value) ? value : null;

    protected override MassSpec? Carried(IDataAccess access, Units units)
    {
        var shape = ModellingGeometry.Shape(access);
        var mass = shape is null ? null : MassValues.Of(shape, ModellingGeometry.Meta(access), units);
        // The key is cleared on the record read from metadata, so a pass-through never carries the
        // earlier object's key forward.
        return mass is null ? null : mass with { Key = "" };
    }

    protected override object? In(PassField<MassSpec> f, object? value, MetaData? meta, Units units,
        IDataAccess access)
    {
        // When the incoming metadata already carries a mass record, the solid input is read as
        // absent so the carried record's shape stands rather than being read again from the wire.
        if (f.Name == "Solid") return MassValues.Carries(meta) ? null : ModellingGeometry.Solids(value, f.Name, units, access);
        return f.Name == "Framing details" && FramingValues.Carries(meta)
            ? FramingValues.Read(meta, []).Details : base.In(f, value, meta, units, access);
    }

    protected override object? Out(PassField<MassSpec> f, object? value, double scale) =>
        value is Prism or SolidMesh ? ModellingGeometry.Drawn(value, scale) : base.Out(f, value, scale);

    protected override void SetObject(IDataAccess access, MassSpec mass, object?[] given)
    {
        var wired = ModellingGeometry.Shape(access);
        var solid = wired is not null && SolidValues.IsSolid(wired) ? wired : null;
        var meta = solid is null ? MetaData.Empty : ModellingGeometry.Meta(access) ?? MetaData.Empty;

        // True only when the shape slot itself holds items, as distinct from a solid reaching the
        // component through its first input; the solid slot then wins and a Brep is rebuilt from
        // the record.
        var wiredShape = access.GetTwig<object>(Table.Places(true)[0], out var read) && read is { ItemCount: > 0 };
        // A Brep is built when no solid is wired or when the solid slot is filled; otherwise the
        // wired solid passes on untouched.
        var brep = solid is null || wiredShape ? MassValues.Brep(mass, PinnedUnits.MetresPerUnit(access)) : null;
        var shape = ModellingGeometry.Out(solid, wiredShape, brep, mass, EntityKind.Mass);
        // A record left unbuilt (no solid wired, nothing drawn) goes out bare, so no metadata is
        // written for it; any drawn shape carries the mass record merged into the wired solid's
        // metadata.
        access.SetItem(0, shape, shape is MassSpec ? MetaData.Empty : MassValues.Write(meta, mass));
    }
}

/// <summary>
/// A void cutter passed through as its solid, its record carried in the solid's metadata.
/// </summary>
[IoId("d2c61f84-7e39-4a05-b3d1-9f68e20c4a17")]
public sealed class VoidCutterComponent : PassThroughComponent<VoidCutterSpec>
{
    public VoidCutterComponent() : base(VoidCutterObject.Table, "Modelling") { }

    public VoidCutterComponent(IReader reader) : base(reader) { }

    protected override PassThrough<VoidCutterSpec> Table => VoidCutterObject.Table;
    protected override string IconName => "void";

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        Parameters.MetaMixingBehaviour = MixingBehaviour.Direct;
    }

    protected override VoidCutterSpec? Carried(IDataAccess access, Units units)
    {
        var shape = ModellingGeometry.Shape(access);
        var cutter = shape is null ? null : VoidCutterValues.Of(shape, ModellingGeometry.Meta(access), units);
        // As with masses, the carried record's key is cleared before it is used.
        return cutter is null ? null : cutter with { Key = "" };
    }

    protected override object? In(PassField<VoidCutterSpec> f, object? value, MetaData? meta, Units units,
        IDataAccess access) =>
        f.Name == "Solid"
            ? VoidCutterValues.Carries(meta) ? null : ModellingGeometry.Solid(value, f.Name, units, access)
            : base.In(f, value, meta, units, access);

    protected override object? Out(PassField<VoidCutterSpec> f, object? value, double scale) =>
        value is Prism or SolidMesh ? ModellingGeometry.Drawn(value, scale) : base.Out(f, value, scale);

    protected override void SetObject(IDataAccess access, VoidCutterSpec cutter, object?[] given)
    {
        var wired = ModellingGeometry.Shape(access);
        var solid = wired is not null && SolidValues.IsSolid(wired) ? wired : null;
        var meta = solid is null ? MetaData.Empty : ModellingGeometry.Meta(access) ?? MetaData.Empty;

        // Unlike a mass, a wired solid is never redrawn here: a Brep is built only when no solid
        // is wired, so onSolid is always false below.
        var brep = solid is null ? VoidCutterValues.Brep(cutter, PinnedUnits.MetresPerUnit(access)) : null;
        var shape = ModellingGeometry.Out(solid, onSolid: false, brep, cutter, EntityKind.VoidCutter);
        access.SetItem(0, shape, shape is VoidCutterSpec ? MetaData.Empty : VoidCutterValues.Write(meta, cutter));
    }
}

/// <summary>
/// A grid series passed through as its plane, its record carried in the plane's metadata.
/// </summary>
[IoId("3b6f0d72-51c8-4e2a-9a47-0f81c5d6e913")]
public sealed class GridSeriesComponent : PassThroughComponent<GridSeriesSpec>
{
    public GridSeriesComponent() : base(GridSeriesObject.Table, "Modelling") { }

    public GridSeriesComponent(IReader reader) : base(reader) { }

    protected override PassThrough<GridSeriesSpec> Table => GridSeriesObject.Table;
    protected override string IconName => "grid";

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        Parameters.MetaMixingBehaviour = MixingBehaviour.Direct;
    }

    protected override int ShapeField => 0;

    /// <summary>The wire's loose shape as a valid plane, or <c>null</c>.</summary>
    protected override object? ShapeOf(PassField<GridSeriesSpec> f, object? value, Units units)
    {
        var shape = ModelEntity.Plain(value);
        return shape is Plane plane && plane.IsValid ? plane : null;
    }

    protected override GridSeriesSpec? Carried(IDataAccess access, Units units)
    {
        var meta = ModellingGeometry.Meta(access);
        // Without a grid series record in the metadata nothing is carried, and the fields start
        // from their defaults.
        return meta is null || !GridSeriesValues.Carries(meta)
            ? null : GridSeriesValues.Values(meta, Table.Create());
    }

    /// <summary>A curve wired into <c>Bounds</c> is read as a ring of corners; anything else as the
    /// parameter would read it.</summary>
    protected override object? In(PassField<GridSeriesSpec> f, object? value, MetaData? meta, Units units,
        IDataAccess access) =>
        f.Name == "Bounds" && Geometry.Curve(value) != null
            ? ModellingGeometry.Ring(value, f.Name, units, access)
            : base.In(f, value, meta, units, access);

    /// <summary>A ring of corners as a closed polyline; any other value as the parameter would draw it.</summary>
    protected override object? Out(PassField<GridSeriesSpec> f, object? value, double scale) =>
        value is IReadOnlyList<Vec3d> ring ? RhinoGeometry.ClosedPolyline(ring, scale) : base.Out(f, value, scale);

    protected override void SetObject(IDataAccess access, GridSeriesSpec series, object?[] given)
    {
        var wired = ModellingGeometry.Shape(access);
        // Metadata is kept only from a wired plane, so a series record is never merged into
        // another shape's metadata.
        var plan = ModelEntity.Plain(wired) is Plane;
        var meta = plan ? ModellingGeometry.Meta(access) ?? MetaData.Empty : MetaData.Empty;
        // The plane is always rebuilt from the series record and kept with the wired shape, so
        // changed fields always reach the output plane.
        access.SetItem(0, ModelOutputs.Keep(wired, GridSeriesValues.Plane(series, PinnedUnits.MetresPerUnit(access)),
                EntityKind.GridSeries),
            GridSeriesValues.Write(meta, series));
    }
}

/// <summary>
/// A gridline passed through as its shape, its record carried in the shape's metadata. Its series
/// is a grid plane wired in, or the series named in the shape's own metadata.
/// </summary>
[IoId("8a2e4c19-d6f3-47b0-b1e5-3c97f0a826d4")]
public sealed class GridlineComponent : PassThroughComponent<GridlineSpec>
{
    private const int AxisAt = 0;
    private const int PositionAt = 1;
    private const int AngleAt = 2;
    private const int SeriesAt = 3;

    public GridlineComponent() : base(GridlineObject.Table, "Modelling") { }

    public GridlineComponent(IReader reader) : base(reader) { }

    protected override PassThrough<GridlineSpec> Table => GridlineObject.Table;
    protected override string IconName => "gridline";

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        Parameters.MetaMixingBehaviour = MixingBehaviour.Direct;
    }

    /// <summary>A plane in the series slot that carries a grid series is read as that series;
    /// anything else as the parameter would read it.</summary>
    protected override object? In(PassField<GridlineSpec> f, object? value, MetaData? meta, Units units,
        IDataAccess access)
    {
        if (f.Name == Table.Fields[SeriesAt].Name && ModelEntity.Plain(value) is Plane plane
            && GridSeriesValues.Carries(meta))
        {
            // A plane whose metadata names a series but cannot be read falls through to the
            // parameter's own reading.
            if (GridSeriesValues.Read(plane, meta, units.MetresPerUnit) is { } series) return series;
        }

        return base.In(f, value, meta, units, access);
    }

    protected override GridlineSpec? Unwrap(object? value, IDataAccess access, out string? why)
    {
        if (value is not GridlineSpec)
        {
            var meta = ModellingGeometry.Meta(access);
            var units = PinnedUnits.Read(access, Document);
            // Only a value that is a gridline shape with its metadata is read here; everything
            // else, including a bare GridlineSpec, goes to the base unwrap.
            if (GridlineValues.IsShape(value, meta)
                && GridlineValues.Read(value, meta, Series(access, units, value, meta), units.MetresPerUnit) is { } line)
            {
                why = null;
                return line;
            }
        }

        return base.Unwrap(value, access, out why);
    }

    /// <summary>The grid series the line is read with — what the series slot is wired with, else
    /// one named after the series the shape's metadata names, radial unless the shape is a plane;
    /// <c>null</c> when neither.</summary>
    private GridSeriesSpec? Series(IDataAccess access, Units units, object? shape, MetaData? meta)
    {
        // The series slot's wire takes precedence over the series name in the shape's metadata.
        var place = Table.Places(true)[SeriesAt];

        if (access.GetItem<object?>(place, out var wired) && wired is not null)
        {
            MetaData? carried = access.GetIPear(place, out var pear) ? pear?.Meta : null;
            // The wired value goes through the same reading as the slot itself, so a plane
            // carrying a grid series resolves to that series; anything else yields no series.
            return In(Table.Fields[SeriesAt], wired, carried, units, access) is GridSeriesSpec series ? series : null;
        }

        var name = GridlineValues.SeriesName(meta);
        return name is null ? null : new GridSeriesSpec("") { Name = name, Radial = ModelEntity.Plain(shape) is not Plane };
    }

    /// <summary>A line's series as its name, or the series itself when it has none; any other value
    /// as the parameter would draw it.</summary>
    protected override object? Out(PassField<GridlineSpec> f, object? value, double scale) =>
        value is GridSeriesSpec series ? series.Name ?? (object)series : base.Out(f, value, scale);

    protected override void SetObject(IDataAccess access, GridlineSpec line, object?[] given)
    {
        var wired = ModellingGeometry.Shape(access);
        var meta = wired is not null ? ModellingGeometry.Meta(access) ?? MetaData.Empty : MetaData.Empty;
        // Any of the four slots being given means the line changed, so its shape is redrawn from
        // the record even when a shape was wired; with none given the wired shape passes on as it
        // stands.
        var rebuild = given[0] is not null || given[1] is not null || given[2] is not null || given[3] is not null;
        access.SetItem(0, wired is not null && !rebuild ? wired
                : ModelOutputs.Keep(wired, GridlineValues.Shape(line, PinnedUnits.MetresPerUnit(access)), EntityKind.Gridline),
            GridlineValues.Write(meta, line));
    }
}

/// <summary>
/// A framing passed through as its outline, its record carried in the outline's metadata. The
/// outline is read as a ring of corners and written back as a closed polyline.
/// </summary>
[IoId("e71b3a05-9f24-4d6c-8b12-a5c0d93e4f71")]
public sealed class FramingComponent : PassThroughComponent<FramingSpec>
{
    public FramingComponent() : base(FramingObject.Table, "Modelling") { }

    public FramingComponent(IReader reader) : base(reader) { }

    protected override PassThrough<FramingSpec> Table => FramingObject.Table;
    protected override string IconName => "framing";

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        Parameters.MetaMixingBehaviour = MixingBehaviour.Direct;
    }

    protected override int ShapeField => 0;

    protected override object? ShapeOf(PassField<FramingSpec> f, object? value, Units units) =>
        FramingValues.IsOutline(value) ? value : null;

    protected override FramingSpec? Carried(IDataAccess access, Units units) =>
        FramingValues.Read(ModellingGeometry.Meta(access), []);

    protected override object? In(PassField<FramingSpec> f, object? value, MetaData? meta, Units units,
        IDataAccess access)
    {
        // A curve or surface in the outline slot is read as a ring of corners and written back as
        // a closed polyline.
        if (f.Name == Table.Fields[0].Name && (Geometry.Curve(value) != null || SurfaceMembers.IsSurface(value)))
            return ModellingGeometry.Ring(value, f.Name, units, access);

        return f.Name == "Framing details" && FramingValues.Carries(meta)
            ? FramingValues.Read(meta, []).Details : base.In(f, value, meta, units, access);
    }

    /// <summary>A ring of corners as a closed polyline; any other value as the parameter would draw it.</summary>
    protected override object? Out(PassField<FramingSpec> f, object? value, double scale) =>
        value is IReadOnlyList<Vec3d> ring ? RhinoGeometry.ClosedPolyline(ring, scale) : base.Out(f, value, scale);

    protected override void SetObject(IDataAccess access, FramingSpec framing, object?[] given)
    {
        var wired = ModellingGeometry.Shape(access);
        var shape = wired is not null && FramingValues.IsOutline(wired) ? wired : null;
        var meta = shape is null ? MetaData.Empty : ModellingGeometry.Meta(access) ?? MetaData.Empty;

        var place = Table.Places(true)[0];
        // A filled outline slot means the outline is redrawn from the record; otherwise a wired
        // outline passes on unchanged.
        var wiredShape = access.GetTwig<object>(place, out var read) && read is { ItemCount: > 0 };
        access.SetItem(0, shape is not null && !wiredShape ? shape
                : FramingValues.Outline(framing, PinnedUnits.MetresPerUnit(access)),
            FramingValues.Write(meta, framing));
    }
}

/// <summary>
/// A framing's details, read off details, a framing, a mass, or the record a wired outline or
/// solid carries. With a framing outline wired, the details are written into its record.
/// </summary>
[IoId("1f8d62a4-3b07-4e95-a2c8-6d4e19b07c53")]
public sealed class FramingDetailsComponent : PassThroughComponent<FramingDetails>
{
    public FramingDetailsComponent() : base(FramingDetailsObject.Table, "Modelling") { }

    public FramingDetailsComponent(IReader reader) : base(reader) { }

    protected override PassThrough<FramingDetails> Table => FramingDetailsObject.Table;
    protected override string IconName => "framing_details";

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        Parameters.MetaMixingBehaviour = MixingBehaviour.Direct;
    }

    /// <summary>The wired outline and the framing record its metadata carries — false when no
    /// outline carrying one is wired.</summary>
    private static bool Outline(IDataAccess access, out object? shape, out MetaData meta)
    {
        meta = MetaData.Empty;
        shape = ModellingGeometry.Shape(access);
        // The assignment inside the condition is always true; it only copies the found metadata
        // into the out parameter, which stays empty when any earlier test fails.
        return shape is not null && FramingValues.IsOutline(shape)
                                 && ModellingGeometry.Meta(access) is { } at
                                 && FramingValues.Carries(at) && (meta = at) is not null;
    }

    /// <summary>The details themselves, a framing's or a mass's, or those of the framing or mass
    /// record the wired shape carries.</summary>
    protected override FramingDetails? Unwrap(object? value, IDataAccess access, out string? why)
    {
        why = null;
        if (value is FramingDetails details) return details;
        if (value is FramingSpec framing) return framing.Details;
        if (value is MassSpec mass) return mass.Framing;
        // Tested after the typed records so a record passed directly wins over whatever outline is
        // wired.
        if (Outline(access, out _, out var outline))
            return FramingValues.Read(outline, []).Details;
        // A solid only yields details when its metadata carries a mass record.
        if (SolidValues.IsSolid(value) && ModellingGeometry.Meta(access) is { } solid && MassValues.Carries(solid))
            return MassValues.Read(solid).Framing;

        why = $"Framing details: a {ValueNames.Of(value)} is neither Framing details, a framing nor a mass.";
        return null;
    }

    /// <summary>With an outline wired, the details are set into the framing record it carries and
    /// the outline passes on with it; otherwise the details are set as they stand.</summary>
    protected override void SetObject(IDataAccess access, FramingDetails details, object?[] given)
    {
        if (!Outline(access, out var wired, out var record))
        {
            base.SetObject(access, details, given);
            return;
        }

        var framing = FramingValues.Read(record, []);
        var slot = FramingObject.Table.Fields.First(f => f.Name == "Framing details");
        // A failing set may still leave a partly updated framing; that is kept and the failure is
        // reported as a warning, so the outline still passes on.
        try { framing = slot.Set(framing, details); }
        catch (FieldException ex)
        {
            access.AddWarning("Warning", $"{slot.Name}: {ex.Message}");
            framing = ex.Partial as FramingSpec ?? framing;
        }

        // The wired outline passes on unchanged; only its framing record is rewritten.
        access.SetItem(0, wired, FramingValues.Write(record, framing));
    }
}

/// <summary>
/// A mass's details, read off details, a mass, or the mass record a wired solid carries.
/// </summary>
[IoId("b5e07a3d-62f1-4c89-8d24-07a9e3c1b6f8")]
public sealed class MassDetailsComponent : PassThroughComponent<MassDetails>
{
    public MassDetailsComponent() : base(MassDetailsObject.Table, "Modelling") { }

    public MassDetailsComponent(IReader reader) : base(reader) { }

    protected override PassThrough<MassDetails> Table => MassDetailsObject.Table;
    protected override string IconName => "mass_details";

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        Parameters.MetaMixingBehaviour = MixingBehaviour.Direct;
    }

    protected override MassDetails? Unwrap(object? value, IDataAccess access, out string? why)
    {
        why = null;
        if (value is MassDetails details) return details;
        if (value is MassSpec mass) return mass.Details;
        if (SolidValues.IsSolid(value) && ModellingGeometry.Meta(access) is { } meta && MassValues.Carries(meta))
            return MassValues.Read(meta).Details;

        why = $"Mass details: a {ValueNames.Of(value)} is neither Mass details nor a mass.";
        return null;
    }
}
