using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Spike;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>A load, a loading, or a combination: a pass-through filed under Loads that accepts only the load
/// it stands for, and names what it was given otherwise.</summary>
public abstract class LoadComponent<T> : PassThroughComponent<T> where T : class
{
    protected LoadComponent(PassThrough<T> table) : base(table, "Loads") { }
    protected LoadComponent(IReader reader) : base(reader) { }

    protected override T? Unwrap(object? value, IDataAccess access, out string? why)
    {
        why = null;
        if (value is T typed) return typed;

        // The message names the table, the component (the table name when it has none) and what
        // kind of value came in.
        why = Loads.NotThisLoad(Table.Name, Table.ComponentName ?? Table.Name, value, ValueNames.Of(value));
        // null with why set tells the base that the value was refused and why.
        return null!;
    }

    protected override object? In(PassField<T> f, object? value, Units units, IDataAccess access)
    {
        // Load details given whole are taken as they are.
        if (f.Name == "Load details")
            if (LoadDetails.From(value) is { } typed) return typed;

        return base.In(f, value, units, access);
    }
}

/// <summary>A load that also draws: its marks are collected during a run (<see cref="LoadDrawing"/>).</summary>
public abstract class DrawnLoadComponent<T> : LoadComponent<T> where T : class
{
    private double _unit;
    private double _held;
    private readonly List<MarkOn> _marks = [];

    protected DrawnLoadComponent(PassThrough<T> table) : base(table) { }
    protected DrawnLoadComponent(IReader reader) : base(reader) { }

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        // The loaded thing is left unchanged, so its count is its first list's.
        Parameters.MetaMixingBehaviour = MixingBehaviour.First;
        // Draw may be called from item runs in parallel, so the list is cleared under the same
        // lock that Draw adds under. Marks from the previous solution never mix with this one's.
        lock (_marks) _marks.Clear();
    }

    /// <summary>Collects the marks of <paramref name="geometry"/> under <paramref name="meta"/> for drawing.</summary>
    protected void Draw(IDataAccess access, object geometry, MetaData meta, string key, double metresPerUnit)
    {
        var marks = LoadMarks.Of(geometry, meta, metresPerUnit, PinnedUnits.Read(access, Document).ToleranceM, key);

        lock (_marks)
        {
            _marks.AddRange(marks);
            // One unit is kept for all marks: the last item drawn sets it. This holds as long as
            // every item of a run shares the document's pinned units.
            _unit = metresPerUnit;
        }
    }

    protected override void PostProcess(Solution solution, FleetingCustomData customData)
    {
        base.PostProcess(solution, customData);

        List<MarkOn> marks;
        // A copy is taken under the lock, so LoadDrawing works on a fixed list even if another run
        // were still adding.
        lock (_marks) marks = [.. _marks];

        // _held is passed by reference so LoadDrawing can keep its own state across solutions.
        LoadDrawing.Note(customData, marks, _unit, ref _held);
    }

    protected override void PopulateDisplay(SolutionData result, global::Grasshopper2.Display.DisplayBag bag, CancellationToken token)
    {
        LoadDrawing.Show(result, bag, Document, token);
    }

    public override BoundingBox DisplayBounds() =>
        MemberSolids.Bounds(base.DisplayBounds(), DisplayCache);
}

/// <summary>A combination (of load cases or of other combinations), its own component as everywhere else.</summary>
[IoId("8a2d4e91-0c6b-4f37-b5d8-17e3a9c62f40")]
public sealed class CombinationComponent : PassThroughComponent<CombinationSpec>
{
    public CombinationComponent() : base(CombinationObject.Table, "Loads") { }
    public CombinationComponent(IReader reader) : base(reader) { }

    protected override PassThrough<CombinationSpec> Table => CombinationObject.Table;

    protected override string IconName => "load_combination";
}

/// <summary>A point load: an acting point and the load on it. A point that already carries a point load edits
/// that load; a point or node given gets a new one.</summary>
[IoId("c41b7e08-5a9d-4c26-8f13-b2d6e0a95f71")]
public sealed class PointLoadComponent : DrawnLoadComponent<PointLoadSpec>
{
    public PointLoadComponent() : base(PointLoadObject.Table) { }
    public PointLoadComponent(IReader reader) : base(reader) { }

    protected override PassThrough<PointLoadSpec> Table => PointLoadObject.Table;

    protected override string IconName => "point_load";

    /// <summary>A point that carries a point load gives that load, placed at the point (in metres).</summary>
    protected override PointLoadSpec? Unwrap(object? value, IDataAccess access, out string? why)
    {
        if (LoadedPoint(access, value, out var load, out var pear))
        {
            why = null;
            return load with
            {
                Point = RhinoGeometry.ToMetres((Point3d)ModelEntity.Plain(pear.Item)!, PinnedUnits.MetresPerUnit(access)),
            };
        }

        return base.Unwrap(value, access, out why);
    }

    /// <summary>Whether <paramref name="value"/> is a valid point whose pear carries a point load, and that load.</summary>
    private static bool LoadedPoint(IDataAccess access, object? value, out PointLoadSpec load, out IPear pear)
    {
        load = null!;
        pear = null!;

        // The ternary assigns load only when a point load was found. The "is not null && true"
        // part always yields true, so a found load returns true and anything else returns false.
        return ModelEntity.Plain(value) is Point3d p
            && p.IsValid
            && access.GetIPear(0, out pear)
            && MemberLoads.LastPoint(pear.Meta ?? MetaData.Empty) is { } l
                ? (load = l) is not null && true
                : false;
    }

    // The input index of the "Point or node" field.
    private static readonly int PointAt = PointLoadObject.Table.Places(true)[PointLoadObject.Table.Fields.ToList()
        .FindIndex(f => f.Name == "Point or node")];

    protected override void SetObject(IDataAccess access, PointLoadSpec load, object?[] given)
    {
        // The held item, when it is a point that already carries a point load.
        IPear? boundPear = null;
        // Item 0 is read only to test whether the held thing is a point that already carries a
        // point load. boundPear is set only when this is true.
        var boundTo = access.GetItem<object?>(0, out var was) && was is not null && LoadedPoint(access, was, out _, out boundPear);
        // The point or node given, as a point.
        var pointItem = access.GetIPear(PointAt, out var pointHeld) ? ModelEntity.PointItem(pointHeld?.Item) : null;
        var pointOfItem = ModelEntity.Plain(pointItem);
        var pointAfter = pointOfItem is Point3d p && p.IsValid;

        if (!boundTo && !pointAfter)
        {
            base.SetObject(access, load, given);
            return;
        }

        MetaData meta;
        object? on;
        // A valid point given wins over the held point. The held pear is used only when no point
        // was given.
        if (!pointAfter)
        {
            on = boundPear!.Item;
            meta = boundPear.Meta ?? MetaData.Empty;
        }
        else
        {
            on = pointItem;
            meta = pointHeld!.Meta ?? MetaData.Empty;
        }

        var metresPerUnit = PinnedUnits.MetresPerUnit(access);

        // When the held item already carries a point load, that load is edited, even if a point
        // was also given. In that case it is written onto the given point, with that point's meta.
        if (boundTo)
        {
            // The load the point carries is edited in place.
            var meta2 = MemberLoads.Edit(meta, load);
            access.SetItem(0, on, meta2);
            Draw(access, on!, meta2, load.Key, metresPerUnit);
            return;
        }

        var coverage = access.CoverageOut(0);
        // The id depends only on this component's InstanceId and the output's twig and item index.
        // A re-run at the same place gives the same id, so the added load is the same load each
        // time, not a new one.
        var id = MemberValues.IdAt(InstanceId, coverage.TwigIndex, coverage.ItemIndex);
        var meta3 = MemberLoads.Add(meta, load, id);
        access.SetItem(0, on, meta3);
        // A new load is keyed by its id in "D" form. An edited load keeps its own Key.
        Draw(access, on!, meta3, id.ToString("D"), metresPerUnit);
    }
}

/// <summary>A line load: a line or a member it lies on. A curve that already carries a line load edits that
/// load; a member given gets a new one.</summary>
[IoId("e7d25a93-1b4c-4e08-a6f2-93c0d8b14e56")]
public sealed class LineLoadComponent : DrawnLoadComponent<LineLoadSpec>
{
    public LineLoadComponent() : base(LineLoadObject.Table) { }
    public LineLoadComponent(IReader reader) : base(reader) { }

    protected override PassThrough<LineLoadSpec> Table => LineLoadObject.Table;

    protected override string IconName => "line_load";

    /// <summary>A curve given as the line member comes in as the member it carries, when it carries one, and
    /// otherwise as a load line (<see cref="Superstructure.Rhino.ShapeReading.LoadLine"/>), whose warning and
    /// remark are reported.</summary>
    protected override object? In(PassField<LineLoadSpec> f, object? value, Units units, IDataAccess access)
    {
        if (f.Name == "Line member"
            && MemberValues.AsCurve(value) is { } curve)
        {
            // The member's meta is read from the member input, not from item 0. This lets a curve
            // that carries a member be taken as that member.
            var meta = access.GetIPear(MemberAt, out var memberHeld) ? memberHeld!.Meta : null;
            // Only a curve whose meta marks a member becomes a member. Any other curve is read as
            // a bare load line.
            if (MemberLoads.OnMember(meta))
                return MemberValues.OfCurve(curve, meta, units.MetresPerUnit, units.ToleranceM, out _, out _);

            var line = ShapeReading.LoadLine(curve, "Line member", units.MetresPerUnit, units.ToleranceM, out var warning, out var remark);
            if (warning is not null) access.AddWarning("Line member", warning);
            if (remark is not null) access.AddRemark("Line member", remark);
            return line;
        }

        return base.In(f, value, units, access);
    }

    /// <summary>Out as the surfaces it lies in, where it has them; otherwise as itself.</summary>
    protected override object Wrap(LineLoadSpec value) => value.InSurfaces ?? (object)value;

    /// <summary>A load line goes out as a polyline curve at the given scale
    /// (<see cref="RhinoGeometry.PolylineOf"/>).</summary>
    protected override object? Out(PassField<LineLoadSpec> f, object value, double scale)
    {
        if (f.Name == "Line member"
            && value is IReadOnlyList<Vec3d> points)
        {
            // Points come in as metres, and scale converts them back to model units.
            return RhinoGeometry.PolylineOf(points, scale).ToPolylineCurve();
        }

        return base.Out(f, value, scale);
    }

    /// <summary>A surface line load is taken as a line load; a curve that carries a line load gives that load,
    /// on the member the curve carries or else on the curve as a load line.</summary>
    protected override LineLoadSpec? Unwrap(object? value, IDataAccess access, out string? why)
    {
        // A surface line load is taken before the held-curve test, so it never reads as a refused
        // value.
        if (value is SurfaceLineLoadSpec surfaceLoad)
        {
            why = null;
            return LineLoadSpec.Of(surfaceLoad);
        }

        if (LoadedCurve(access, value, out var load, out var pear))
        {
            why = null;
            var units = PinnedUnits.Read(access, Document);
            // DuplicateCurve gives a copy, so building the member or load line never alters the
            // held curve.
            var on = MemberValues.AsCurve(pear.Item)!.DuplicateCurve();

            if (MemberLoads.OnMember(pear.Meta))
            {
                var memberMeta = MemberValues.OfCurve(on, pear.Meta, units.MetresPerUnit, units.ToleranceM, out _, out var memberNote);
                return load with { Member = memberMeta };
            }

            // Member is cleared so a load line and a member are never both set.
            return load with { Member = null, Polyline = ShapeReading.LoadLine(on, "Line member", units.MetresPerUnit, units.ToleranceM, out _, out var note) };
        }

        return base.Unwrap(value, access, out why);
    }

    /// <summary>Whether <paramref name="value"/> is a curve whose pear carries a line load, and that load.</summary>
    private static bool LoadedCurve(IDataAccess access, object? value, out LineLoadSpec load, out IPear pear)
    {
        load = null!;
        pear = null!;

        return MemberValues.AsCurve(value) is not null
            && access.GetIPear(0, out pear)
            && (MemberLoads.LastLine(pear.Meta ?? MetaData.Empty)) is { } l
                ? (load = l) is not null && true
                : false;
    }

    // The field index and input index of the "Line member" field.
    private static readonly int MemberField = LineLoadObject.Table.Fields.ToList()
        .FindIndex(f => f.Name == "Line member");
    private static readonly int MemberAt = LineLoadObject.Table.Places(true)[MemberField];

    protected override void SetObject(IDataAccess access, LineLoadSpec load, object?[] given)
    {
        // The held item, when it is a curve that already carries a line load.
        LineLoadSpec? wasLoad = null;
        IPear? wasPear = null;
        var lastRead = access.GetItem<object?>(0, out var lastWas) && lastWas is not null && LoadedCurve(access, lastWas, out wasLoad, out wasPear);

        // The member given, when there is one.
        IPear? memberPear = null;
        // given[MemberField] must be non-null. An empty member input leaves memberPear unset, and
        // only the held curve is used.
        var bound = given[MemberField] is not null && access.GetIPear(MemberAt, out memberPear);

        var units = PinnedUnits.Read(access, Document);

        if (!lastRead && !bound)
        {
            base.SetObject(access, load, given);
            return;
        }

        // A member given wins over the held curve, both for the curve and for the meta written to.
        var holder = bound ? memberPear! : wasPear;

        // The curve comes off the holder's item: a member given wins over the held curve.
        var curve = MemberValues.AsCurve(holder!.Item)?.DuplicateCurve();
        var meta = holder.Meta ?? MetaData.Empty;

        var metresPerUnit = units.MetresPerUnit;

        if (lastRead)
        {
            // The curve is written again only when a member is given or the range moved.
            var curve2 = bound || load.Start != wasLoad!.Start || load.End != wasLoad.End ? curve : null;
            var meta2 = MemberLoads.Edit(meta, load, curve2);
            access.SetItem(0, holder.Item, meta2);
            Draw(access, holder.Item, meta2, load.Key, metresPerUnit);
            return;
        }

        var coverage = access.CoverageOut(0);
        var id = MemberValues.IdAt(InstanceId, coverage.TwigIndex, coverage.ItemIndex);
        // A new load stores the holder's curve alongside it. This curve may be null when the
        // holder's item is not a curve.
        var meta3 = MemberLoads.Add(meta, load, id, curve);
        access.SetItem(0, holder.Item, meta3);
        Draw(access, holder.Item, meta3, id.ToString("D"), metresPerUnit);
    }
}

/// <summary>A point load on a member: the line it acts on, plus its position along it
/// (<see cref="MemberPointLoadSpec.Position"/>). A curve that already carries one edits that load; a member
/// given gets a new one.</summary>
[IoId("1d9f6c37-e28a-4b50-9c74-a0e5b3d81f29")]
public sealed class MemberPointLoadComponent : DrawnLoadComponent<MemberPointLoadSpec>
{
    public MemberPointLoadComponent() : base(MemberPointLoadObject.Table) { }
    public MemberPointLoadComponent(IReader reader) : base(reader) { }

    protected override PassThrough<MemberPointLoadSpec> Table => MemberPointLoadObject.Table;

    protected override string IconName => "member_point_load";

    /// <summary>A curve given as the line member comes in as the member it carries.</summary>
    protected override object? In(PassField<MemberPointLoadSpec> f, object? value, Units units, IDataAccess access)
    {
        if (f.Name == "Line member"
            && MemberValues.AsCurve(value) is { } curve)
        {
            // Unlike the line load, a curve here is always read as a member, whether or not its
            // meta marks one.
            var meta = access.GetIPear(MemberAt, out var memberHeld) ? memberHeld!.Meta : null;
            return MemberValues.OfCurve(curve, meta, units.MetresPerUnit, units.ToleranceM, out _, out _);
        }

        return base.In(f, value, units, access);
    }

    /// <summary>A curve that carries a member point load gives that load, on the member the curve carries
    /// (<see cref="LoadedCurve"/>).</summary>
    protected override MemberPointLoadSpec? Unwrap(object? value, IDataAccess access, out string? why)
    {
        if (LoadedCurve(access, value, out var load, out var pear))
        {
            why = null;
            var units = PinnedUnits.Read(access, Document);
            // The member is rebuilt from a copy of the held curve and its meta. The load's other
            // fields come from the load it carries.
            var member = MemberValues.OfCurve(MemberValues.AsCurve(pear.Item)!.DuplicateCurve(), pear.Meta, units.MetresPerUnit, units.ToleranceM, out _, out var note);

            return load with { Member = member };
        }

        return base.Unwrap(value, access, out why);
    }

    /// <summary>Whether <paramref name="value"/> is a curve whose pear carries a member point load, and that load.</summary>
    private static bool LoadedCurve(IDataAccess access, object? value, out MemberPointLoadSpec load, out IPear pear)
    {
        load = null!;
        pear = null!;

        return MemberValues.AsCurve(value) is not null
            && access.GetIPear(0, out pear)
            && (MemberLoads.LastMemberPoint(pear.Meta ?? MetaData.Empty)) is { } l
                ? (load = l) is not null && true
                : false;
    }

    // The field index and input index of the "Line member" field.
    private static readonly int MemberField = MemberPointLoadObject.Table.Fields.ToList()
        .FindIndex(f => f.Name == "Line member");
    private static readonly int MemberAt = MemberPointLoadObject.Table.Places(true)[MemberField];

    protected override void SetObject(IDataAccess access, MemberPointLoadSpec load, object?[] given)
    {
        // The held item, when it is a curve that already carries a member point load.
        MemberPointLoadSpec? wasLoad = null;
        IPear? wasPear = null;
        var lastRead = access.GetItem<object?>(0, out var lastWas) && lastWas is not null && LoadedCurve(access, lastWas, out wasLoad, out wasPear);

        // The member given, when there is one.
        IPear? memberPear = null;
        var bound = given[MemberField] is not null && access.GetIPear(MemberAt, out memberPear);

        var units = PinnedUnits.Read(access, Document);

        if (!lastRead && !bound)
        {
            base.SetObject(access, load, given);
            return;
        }

        var holder = bound ? memberPear! : wasPear;

        // The curve comes off the holder's item: a member given wins over the held curve.
        var curve = MemberValues.AsCurve(holder!.Item)?.DuplicateCurve();
        var meta = holder.Meta ?? MetaData.Empty;

        var metresPerUnit = units.MetresPerUnit;

        if (lastRead)
        {
            // For a member point load, only a change of Position, or a member given, sends the
            // curve again.
            var curve2 = bound || load.Position != wasLoad!.Position ? curve : null;
            var meta2 = MemberLoads.Edit(meta, load, curve2);
            access.SetItem(0, holder.Item, meta2);
            Draw(access, holder.Item, meta2, load.Key, metresPerUnit);
            return;
        }

        var coverage = access.CoverageOut(0);
        var id = MemberValues.IdAt(InstanceId, coverage.TwigIndex, coverage.ItemIndex);
        var meta3 = MemberLoads.Add(meta, load, id, curve);
        access.SetItem(0, holder.Item, meta3);
        Draw(access, holder.Item, meta3, id.ToString("D"), metresPerUnit);
    }
}

/// <summary>The details of a load. Given load details, they pass through; given a loaded thing, its last load
/// gives them, and details applied to it edit that last load.</summary>
[IoId("b92e5d07-4a18-4c3f-a6d9-0e7c81f4b25a")]
public sealed class LoadDetailsComponent : PassThroughComponent<LoadDetails>
{
    public LoadDetailsComponent() : base(LoadDetailsObject.Table, "Loads") { }
    public LoadDetailsComponent(IReader reader) : base(reader) { }

    protected override PassThrough<LoadDetails> Table => LoadDetailsObject.Table;

    protected override string IconName => "load_details";

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);

        // The loaded thing is left unchanged but for its count, which its first list decides.
        Parameters.MetaMixingBehaviour = MixingBehaviour.First;
    }

    /// <summary>The last load the held thing carries, if any.</summary>
    private static bool Loaded(IDataAccess access, out object? last, out IPear pear)
    {
        last = null;
        pear = null!;

        // Only the last of the loads the thing carries is used. A thing with no meta, no item or
        // no loads counts as not loaded.
        return access.GetIPear(0, out pear)
            && pear.Item is not null && pear.Meta is { } m
            && MemberLoads.Of(pear.Item, m) is { } loads
            && loads.Items.LastOrDefault() is { } l
                ? (last = l) is not null && true
                : false;
    }

    protected override LoadDetails? Unwrap(object? value, IDataAccess access, out string? why)
    {
        why = null;

        // Load details given directly are checked first, so a LoadDetails value is never read as a
        // loaded thing.
        if (LoadDetails.From(value) is { } typed) return typed;

        // A loaded thing gives the details of its last load.
        if (Loaded(access, out var last, out var pear)) return LoadDetails.Of(last!);

        // Unlike the other loads, a refused value here is named without the component's name.
        why = $"Load details: a {ValueNames.Of(value)} is neither Load details nor a load.";
        return null;
    }

    /// <summary>Details applied to a loaded thing edit its last load; otherwise they pass through.</summary>
    protected override void SetObject(IDataAccess access, LoadDetails details, object?[] given)
    {
        // When the held thing is not loaded, or its last load is of a kind Changed does not
        // handle, the details pass through unchanged.
        if (access.GetItem<object?>(0, out var heldThing) && heldThing is not null
            && Loaded(access, out var last, out var pear)
            && Changed(access, last!, details, pear) is { } edited)
        {
            access.SetItem(0, pear.Item, edited);
            return;
        }

        base.SetObject(access, details, given);
    }

    /// <summary>The loaded thing's meta with its last load edited by <paramref name="details"/>, or null when the
    /// last load is of no kind handled here. A line load's curve is written again only when its range moved.</summary>
    private MetaData? Changed(IDataAccess access, object last, LoadDetails details, IPear pear)
    {
        var meta = pear.Meta ?? MetaData.Empty;

        if (last is LineLoadSpec asked)
        {
            var load = Apply(access, LineLoadObject.Table, asked, details);
            // The curve is written again only when Start or End moved. Otherwise null leaves the
            // stored curve as it is.
            var move = load.Start != asked.Start || load.End != asked.End;
            return MemberLoads.Edit(meta, load, move ? MemberValues.AsCurve(pear.Item)?.DuplicateCurve() : null);
        }

        // A surface line load edits the carried line load with its key, or a line load made from it, keeping
        // its polyline.
        if (last is SurfaceLineLoadSpec surfaceAsked)
        {
            // The line load carried under the same key is edited when there is one. Otherwise a
            // line load is made from the surface load. Either way the surface load's polyline is
            // kept.
            var asked2 = MemberLoads.Of(null, meta)?.Lines.FirstOrDefault(l => l.Key == surfaceAsked.Key) ?? LineLoadSpec.Of(surfaceAsked);
            var load = Apply(access, LineLoadObject.Table, asked2 with { Polyline = surfaceAsked.Polyline }, details);
            return MemberLoads.Edit(meta, load, null);
        }

        if (last is MemberPointLoadSpec mpAsked)
        {
            var load = Apply(access, MemberPointLoadObject.Table, mpAsked, details);
            return MemberLoads.Edit(meta, load, null);
        }

        if (last is SurfaceLoadSpec surfaceAsked2)
        {
            var units = PinnedUnits.Read(access, Document);
            // A surface load is edited as an area load on the surface rebuilt from the held item.
            // Its warnings and remarks are dropped.
            var surface = SurfaceMembers.Of(pear.Item, meta, units.MetresPerUnit, units.ToleranceM, out _, out _);
            var load = Apply(access, AreaLoadObject.Table, AreaLoadSpec.Of(surfaceAsked2) with { Surface = surface }, details);
            return MemberLoads.Edit(meta, load);
        }

        if (last is AreaLoadSpec areaAsked)
        {
            var load = Apply(access, AreaLoadObject.Table, areaAsked, details);
            return MemberLoads.Edit(meta, load);
        }

        // null sends SetObject back to passing the details through.
        return null;
    }

    /// <summary>One load with the details applied over it. A field error is reported as a warning, and what was
    /// applied before it is kept.</summary>
    private static T Apply<T>(IDataAccess access, PassThrough<T> table, T load, LoadDetails details) where T : class
    {
        // Every table used here has a "Load details" field. First throws when a table has none.
        var field = table.Fields.First(f => f.Name == "Load details");

        try
        {
            // Set returns the load with the details applied over it.
            return field.Set(load, details);
        }
        catch (FieldException error)
        {
            access.AddWarning("Warning", $"{field.Name}: {error.Message}");
            // A field that fails keeps the fields applied before it when Partial is of the load's
            // type. Otherwise the load is kept as it was.
            return error.Partial as T ?? load;
        }
    }
}

/// <summary>Gravity as an analysis load.</summary>
[IoId("6e9bcf82-a314-4841-8819-8883b53d1ca8")]
public sealed class GravityComponent : LoadComponent<GravitySpec>
{
    public GravityComponent() : base(GravityObject.Table) { }
    public GravityComponent(IReader reader) : base(reader) { }

    protected override PassThrough<GravitySpec> Table => GravityObject.Table;

    protected override string IconName => "gravity_load";
}
