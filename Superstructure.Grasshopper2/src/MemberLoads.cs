using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Spike;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Reading and writing of loads carried on a model item's <see cref="MetaData"/>.<para/>
/// The list <see cref="StructuralNames.Loads"/> holds the loads themselves, one item per load. Each load's
/// axes (<see cref="StructuralNames.LoadAxisX"/>...) and, for loads placed on a curve, its points
/// (<see cref="StructuralNames.LoadStart"/>/<see cref="StructuralNames.LoadEnd"/>/<see cref="StructuralNames.LoadAt"/>)
/// are kept as separate entries beside the list, under the load's key.
/// </summary>
internal static class MemberLoads
{
    /// <summary>What the loads carried with <paramref name="item"/> do to <paramref name="item"/>.</summary>
    public static LoadedKind CarriedBy(object item, MetaData? meta, out CarriedLoads? loads)
    {
        // Without metadata nothing is carried, and the rest of the method falls through to None.
        loads = meta is null ? null : Of(item, meta);
        if (loads is not null)
        {
            // Any curve-like item counts as curve-loaded whatever kinds of load it carries. Point
            // and surface items need a load of a matching kind.
            if (MemberValues.AsCurve(item) is not null) return LoadedKind.Curve;
            if (ModelEntity.Plain(item) is Point3d
                && (loads.Points.Any() || loads.Settlements.Any())) return LoadedKind.Point;
            if (SurfaceMembers.IsSurface(item) && (loads.Areas.Any() || loads.Surfaces.Any()))
                return LoadedKind.Surface;
        }

        // Loads that fit no kind of item are dropped, so callers see null whenever the result is
        // None.
        loads = null;
        return LoadedKind.None;
    }

    /// <summary>
    /// The loads carried in <paramref name="meta"/>, or <c>null</c>.<para/>
    /// Each load with a stored move is turned by it; each load keyed by an id is stamped with the
    /// <see cref="ModelVersion"/> of <paramref name="item"/>; and when <paramref name="item"/> is given, the loads
    /// that belong on its frame (<see cref="Turns"/>) are read onto it (<see cref="AsRead(object,object,bool)"/>).
    /// When none of this applies, the kept list is returned as it is.
    /// </summary>
    public static CarriedLoads? Of(object? item, MetaData meta)
    {
        var carried = Kept(meta);
        if (carried is null) return null;
        // Only loads keyed by an id get an origin, so the version is looked up only when at least
        // one such key exists.
        var stamped = carried.Items.Any(l => EntityKey.IsId(KeyOf(l)));
        var turn = item is not null && OnMember(meta);
        var read = item is not null && carried.Items.Any(l => Turns(l, item!, turn));
        var moved = carried.Items.Any(l => MoveOf(meta, KeyOf(l)) is not null);
        // This fast path hands back the kept instance itself, not a copy, when no load needs
        // turning, stamping or reading.
        if (!stamped && !read && !moved) return carried;
        var origin = stamped ? ModelOutputs.VersionOf(item) : null;
        var all = carried.Items.Select(l =>
        {
            // The stored move goes first, so stamping and reading work on the turned load.
            var v = Turned(l, meta);
            // When item is null, origin is null and id-keyed loads have their origin cleared
            // rather than stamped.
            if (EntityKey.IsId(KeyOf(l))) v = WithOrigin(v, origin);
            // Once any load belongs on the frame, every load passes through AsRead, and AsRead
            // leaves the ones that do not belong unchanged.
            return read ? AsRead(v, item!, turn) : v;
        }).ToList();
        return new CarriedLoads(all);
    }

    /// <summary>The list of loads kept in <paramref name="meta"/>, or <c>null</c> when there is none.</summary>
    private static CarriedLoads? Kept(MetaData meta) =>
        meta[StructuralNames.Loads]?.IntendedData is IPear { Item: CarriedLoads carried } ? carried : null;

    /// <summary>
    /// The move stored for the load at <paramref name="key"/>: its three axes read from the metadata, as an
    /// <see cref="Affine"/> without translation. <c>null</c> when any axis is missing or the axes are the identity.
    /// </summary>
    private static Affine? MoveOf(MetaData meta, string key)
    {
        // All three axes must be present. A load with only some of them is treated as having no
        // move.
        if (!meta.Get(StructuralNames.LoadAxisX(key), out Vector3d axisX)
            || !meta.Get(StructuralNames.LoadAxisY(key), out Vector3d axisY)
            || !meta.Get(StructuralNames.LoadAxisZ(key), out Vector3d axisZ)) return null;
        // The identity moves nothing.
        if (axisX == Vector3d.XAxis && axisY == Vector3d.YAxis && axisZ == Vector3d.ZAxis) return null;
        // Each axis becomes a column of the matrix, so X maps to axisX and so on. Translation is
        // always zero.
        return new Affine(axisX.X, axisY.X, axisZ.X,
            axisX.Y, axisY.Y, axisZ.Y,
            axisX.Z, axisY.Z, axisZ.Z, Vec3d.Zero);
    }

    /// <summary>A load turned by its stored move (<see cref="MoveOf"/>), or the load itself when it has none.</summary>
    private static object Turned(object load, MetaData meta)
    {
        // A load that KeyOf does not know has the empty key, so its move is looked up under an
        // empty key.
        var move = MoveOf(meta, KeyOf(load));
        return move is { } a ? SpecTransform.Turn(load, a) : load;
    }

    /// <summary>The axis entries of the load at <paramref name="key"/>, written as the identity.</summary>
    private static IEnumerable<(MetaName, MetaValue)> AxesOf(string key) =>
    [
        (StructuralNames.LoadAxisX(key), MemberValues.Value(Vector3d.XAxis)),
        (StructuralNames.LoadAxisY(key), MemberValues.Value(Vector3d.YAxis)),
        (StructuralNames.LoadAxisZ(key), MemberValues.Value(Vector3d.ZAxis)),
    ];

    /// <summary>Whether <paramref name="meta"/> carries member values (<see cref="MemberValues.CarriesMemberValues"/>).</summary>
    public static bool OnMember(MetaData? meta) => meta is not null && MemberValues.CarriesMemberValues(meta);

    /// <summary>
    /// A load read onto <paramref name="item"/>'s frame when it belongs there (<see cref="Turns"/>): an
    /// <see cref="AreaLoadSpec"/> becomes a <see cref="SurfaceLoadSpec"/> and the other way round, keeping key,
    /// case, pressure and origin; a <see cref="LineLoadSpec"/> drops its polyline and is read in surfaces.
    /// Any other load is returned unchanged.
    /// </summary>
    public static object AsRead(object load, object item, MetaData? meta) => AsRead(load, item, OnMember(meta));

    /// <summary>
    /// Area and surface loads swap according to whether the metadata carries member values. Line
    /// loads are read only off a member, and only on curve-like items.
    /// </summary>
    private static object AsRead(object load, object item, bool onMember) =>
        !Turns(load, item, onMember) ? load : load switch
        {
            AreaLoadSpec a => new SurfaceLoadSpec(a.Key, null, a.Case, a.Pressure)
                { Origin = a.Origin },
            SurfaceLoadSpec s => new AreaLoadSpec(s.Key, [], s.Case, s.Pressure) { Origin = s.Origin },
            LineLoadSpec l => (l with { Polyline = [] }).InSurfaces,
            _ => load
        };

    /// <summary>Whether a load belongs on <c>item</c>'s frame — <see cref="AsRead(object,object,bool)"/>'s test.</summary>
    private static bool Turns(object load, object item, bool onMember) => load switch
    {
        AreaLoadSpec => onMember && SurfaceMembers.IsSurface(item),
        SurfaceLoadSpec => !onMember && SurfaceMembers.IsSurface(item),
        LineLoadSpec => !onMember
            && item is Curve or Line or Polyline or Arc,
        _ => false
    };

    /// <summary>
    /// A line load placed on a curve: the curve is read as a path, the load is placed along it
    /// (<see cref="LoadPlacing"/>), and the load's polyline becomes the stretch of the path between the placed
    /// ends, with the placed forces. <c>null</c> when the curve gives no path or the load cannot be placed.
    /// </summary>
    public static SurfaceLineLoadSpec? OnCurve(SurfaceLineLoadSpec load, Curve curve, MetaData? meta, double metresPerUnit,
        double toleranceM)
    {
        // Both the path and the placing work in metres; metresPerUnit scales model units into
        // them.
        var path = ShapeReading.LoadLine(curve, "Line member", metresPerUnit, toleranceM, out _, out _);
        // A path needs two points to have a length to place along.
        if (path is null || path.Count < 2) return null;
        // The member is nameless and exists only to give the placing a path.
        var stretched = new LoadPlacing(new MemberSpec("", path, MemberShape.Straight, MemberTypes.Line(path), null),
            meta, metresPerUnit, toleranceM).Of(LineLoadSpec.Of(load));
        if (stretched is null) return null;
        return load with
        {
            Polyline = Stretch(path, stretched.Start, stretched.End),
            Force = stretched.Force,
            ForceEnd = stretched.ForceEnd
        };
    }

    /// <summary>
    /// The stretch of <paramref name="path"/> between <paramref name="start"/> and <paramref name="end"/> —
    /// fractions of its length: the path itself when those are its ends, otherwise the vertices from the
    /// point at <paramref name="start"/> to the one at <paramref name="end"/>, ends included; the whole path
    /// when fewer than two points are found.
    /// </summary>
    private static IReadOnlyList<Vec3d> Stretch(IReadOnlyList<Vec3d> path, double start, double end)
    {
        // Fractions outside 0..1 cover the whole path, so it comes back as it is, with no copy and
        // no walk.
        if (start <= 0 && end >= 1) return path;
        var total = 0.0;
        for (var i = 0; i + 1 < path.Count; i++) total += path[i].DistanceTo(path[i + 1]);
        // Fractions become distances along the path. For a path 10 long with start 0.2 and end
        // 0.7, the stretch runs from 2 to 7.
        var a = Math.Clamp(start, 0, 1) * total;
        var b = Math.Clamp(end, 0, 1) * total;
        var along = 0.0;
        var stretch = new List<Vec3d>();
        for (var i = 0; i + 1 < path.Count; i++)
        {
            var length = path[i].DistanceTo(path[i + 1]);
            // A zero-length segment has no direction, so any point on it is its first vertex. This
            // also keeps the division off zero.
            Vec3d At(double s) => length > 0 ? path[i] + (path[i + 1] - path[i]) * ((s - along) / length) : path[i];
            // The start point is added once, in the first segment that reaches a. Later segments
            // see a non-empty stretch and skip this test.
            if (stretch.Count == 0 && a <= along + length) stretch.Add(At(a));
            // The end can fall in the same segment as the start, in which case the stretch is just
            // those two points.
            if (stretch.Count > 0 && b <= along + length)
            {
                stretch.Add(At(b));
                break;
            }

            // Inner vertices are kept between the ends, but a vertex equal to the last point added
            // (for instance a start exactly at a vertex) is not repeated.
            if (stretch.Count > 0 && stretch[^1].DistanceTo(path[i + 1]) > 0) stretch.Add(path[i + 1]);
            along += length;
        }

        // When both fractions run past the walked length, or the path has fewer than two points,
        // fewer than two points are found, and the whole path stands in.
        return stretch.Count >= 2 ? stretch : path;
    }

    /// <summary>A load stamped with <paramref name="origin"/>; any other object is returned unchanged.</summary>
    private static object WithOrigin(object load, ModelVersion? origin) => load switch
    {
        LineLoadSpec x => x with { Origin = origin },
        SurfaceLineLoadSpec x => x with { Origin = origin },
        MemberPointLoadSpec x => x with { Origin = origin },
        PointLoadSpec x => x with { Origin = origin },
        SettlementSpec x => x with { Origin = origin },
        AreaLoadSpec x => x with { Origin = origin },
        SurfaceLoadSpec x => x with { Origin = origin },
        _ => load
    };

    /// <summary>
    /// Adds the entries for <paramref name="loads"/> to <paramref name="into"/>: each load's axes, and, with a
    /// curve, the points of line loads and member point loads along it; last the list of loads as carried
    /// (<see cref="ForTheList"/>).
    /// </summary>
    public static void Entries(List<(MetaName, MetaValue)> into, IReadOnlyList<object> loads, Curve? curve)
    {
        // Every load is written to the list in its carried form, even when it has no curve points.
        var carried = new List<object>(loads.Count);
        foreach (var load in loads)
        {
            carried.Add(ForTheList(load));
            // The axes are always written as the identity, so a move read back later holds only
            // what another writer stores.
            into.AddRange(AxesOf(KeyOf(load)));
            // Without a curve no start, end or point entries are written. Loads of those kinds
            // keep only their fractions.
            if (curve is null) continue;
            if (load is LineLoadSpec line)
            {
                into.Add((StructuralNames.LoadStart(line.Key), MemberValues.Value(PointAt(curve, line.Start))));
                into.Add((StructuralNames.LoadEnd(line.Key), MemberValues.Value(PointAt(curve, line.End))));
            }
            else if (load is MemberPointLoadSpec member)
                into.Add((StructuralNames.LoadAt(member.Key), MemberValues.Value(PointAt(curve, member.Position))));
        }

        // The list entry is added after all of each load's entries.
        into.Add((StructuralNames.Loads, MemberValues.Value(new CarriedLoads(carried))));
    }

    /// <summary>
    /// A load as the list carries it: its member, point or surface is dropped, and the origin is cleared from
    /// the load and its case. An area load is carried as <see cref="OnTheList"/> makes it.
    /// </summary>
    private static object ForTheList(object load) => load switch
    {
        LineLoadSpec x => x with { Member = null, Case = NoOrigin(x.Case), Origin = null },
        MemberPointLoadSpec x => x with { Member = null, Case = NoOrigin(x.Case), Origin = null },
        PointLoadSpec x => x with { Point = null, Case = NoOrigin(x.Case), Origin = null },
        SettlementSpec x => x with { Point = null, Case = NoOrigin(x.Case), Origin = null },
        AreaLoadSpec x => OnTheList(x, x.Key),
        SurfaceLoadSpec x => x with { Surface = null, Case = NoOrigin(x.Case), Origin = null },
        _ => load
    };

    /// <summary>
    /// The case is copied only when it has an origin to clear.
    /// </summary>
    private static LoadCaseSpec NoOrigin(LoadCaseSpec c) => c.Origin is null ? c : c with { Origin = null };

    /// <summary>A line load stored under <paramref name="id"/>, without its member and polyline.</summary>
    public static MetaData Add(MetaData meta, LineLoadSpec load, Guid id) =>
        Put(meta, load with { Member = null, Polyline = null, Key = id.ToString("D") });

    /// <summary>A line load stored under <paramref name="id"/>, without its member and polyline; with a curve,
    /// its start and end points along the curve are stored beside it.</summary>
    public static MetaData Add(MetaData meta, LineLoadSpec load, Guid id, Curve? curve)
    {
        var key = id.ToString("D");
        // The load is re-keyed to the id, so adding with an existing id replaces that load.
        var carried = load with { Member = null, Polyline = null, Key = key };
        if (curve is null) return Put(meta, carried);
        var geometry = MetaData.Empty
            .Add(StructuralNames.LoadStart(key), PointAt(curve, load.Start))
            .Add(StructuralNames.LoadEnd(key), PointAt(curve, load.End));
        // The point entries are merged after Put, because Put removes values whose key no load
        // holds.
        return Put(meta, carried).Merge(geometry);
    }

    /// <summary>A member point load stored under <paramref name="id"/>, without its member; with a curve, its
    /// point along the curve is stored beside it.</summary>
    public static MetaData Add(MetaData meta, MemberPointLoadSpec load, Guid id, Curve? curve)
    {
        var key = id.ToString("D");
        var updated = Put(meta, load with { Member = null, Key = key });
        return curve is null ? updated : updated.Merge(MetaData.Empty.Add(StructuralNames.LoadAt(key),
            PointAt(curve, load.Position)));
    }

    /// <summary>A point load stored under <paramref name="id"/>, with its point cleared.</summary>
    public static MetaData Add(MetaData meta, PointLoadSpec load, Guid id) =>
        Put(meta, load with { Point = null, Key = id.ToString("D") });

    /// <summary>A settlement stored under <paramref name="id"/>, with its point cleared.</summary>
    public static MetaData Add(MetaData meta, SettlementSpec load, Guid id) =>
        Put(meta, load with { Point = null, Key = id.ToString("D") });

    /// <summary>An area load stored under <paramref name="id"/> as <see cref="OnTheList"/> makes it.</summary>
    public static MetaData Add(MetaData meta, AreaLoadSpec load, Guid id) =>
        Put(meta, OnTheList(load, id.ToString("D")));

    /// <summary>
    /// An area load as the list carries it, under <paramref name="key"/> and without an origin: its attached
    /// surface load without its surface when it has one, otherwise the area load itself with its polygon,
    /// surface, pattern, in-plane direction and offset cleared.
    /// </summary>
    private static object OnTheList(AreaLoadSpec load, string key) => load.Attached switch
    {
        null => load with
        {
            Polygon = [],
            Surface = null,
            Case = NoOrigin(load.Case),
            Pattern = SurfacePattern.Uniform,
            InPlane = default,
            OffsetM = 0,
            Key = key,
            Origin = null
        },
        var a => a with { Surface = null, Case = NoOrigin(a.Case), Key = key, Origin = null }
    };

    /// <summary>The last line load carried in <paramref name="meta"/>.</summary>
    public static LineLoadSpec? LastLine(MetaData meta) => Of(null, meta)?.Lines.LastOrDefault();

    /// <summary>The last member point load carried in <paramref name="meta"/>.</summary>
    public static MemberPointLoadSpec? LastMemberPoint(MetaData meta) => Of(null, meta)?.MemberPoints.LastOrDefault();
    /// <summary>The last point load carried in <paramref name="meta"/>.</summary>
    public static PointLoadSpec? LastPoint(MetaData meta) => Of(null, meta)?.Points.LastOrDefault();
    /// <summary>The last settlement carried in <paramref name="meta"/>.</summary>
    public static SettlementSpec? LastSettlement(MetaData meta) => Of(null, meta)?.Settlements.LastOrDefault();
    /// <summary>The last area or surface load carried in <paramref name="meta"/>.</summary>
    public static object? LastArea(MetaData meta) => Of(null, meta)?.Items.LastOrDefault(l =>
        l is AreaLoadSpec or SurfaceLoadSpec);

    /// <summary>
    /// Re-applies a line load to the metadata under its own key, without its member and polyline; with a curve,
    /// its start and end points along the curve are stored again.
    /// </summary>
    public static MetaData Edit(MetaData meta, LineLoadSpec load, Curve? curve)
    {
        // The load keeps its own key, so Put replaces the load already stored under it. If none is
        // stored, it is added.
        var carried = load with { Member = null, Polyline = null };
        var updated = Put(meta, carried);
        if (curve is null) return updated;
        var geometry = MetaData.Empty
            .Add(StructuralNames.LoadStart(load.Key), PointAt(curve, load.Start))
            .Add(StructuralNames.LoadEnd(load.Key), PointAt(curve, load.End));
        return updated.Merge(geometry);
    }

    /// <summary>Re-applies a member point load to the metadata; with a curve, its point along the curve is
    /// stored again.</summary>
    public static MetaData Edit(MetaData meta, MemberPointLoadSpec load, Curve? curve)
    {
        var updated = Put(meta, load with { Member = null });
        return curve is null ? updated : updated.Merge(MetaData.Empty.Add(StructuralNames.LoadAt(load.Key),
            PointAt(curve, load.Position)));
    }

    /// <summary>Re-applies a point load to the metadata, with its point cleared.</summary>
    public static MetaData Edit(MetaData meta, PointLoadSpec load) =>
        Put(meta, load with { Point = null });

    /// <summary>Re-applies a settlement to the metadata, with its point cleared.</summary>
    public static MetaData Edit(MetaData meta, SettlementSpec load) =>
        Put(meta, load with { Point = null });

    /// <summary>Re-applies an area load to the metadata under its own key, as <see cref="OnTheList"/> makes it.</summary>
    public static MetaData Edit(MetaData meta, AreaLoadSpec load) =>
        Put(meta, OnTheList(load, load.Key));

    /// <summary>
    /// Gets the ends of a line load's curve span from the metadata, if both are there.
    /// </summary>
    public static bool PointsOf(MetaData meta, string key, out Point3d start, out Point3d end)
    {
        // Start is always set by the first Get. End must also be set, since the second Get is
        // skipped when the first fails.
        end = default;
        return meta.Get(StructuralNames.LoadStart(key), out start) && meta.Get(StructuralNames.LoadEnd(key), out end);
    }

    /// <summary>Gets a member point load's point from the metadata.</summary>
    public static bool AtOf(MetaData meta, string key, out Point3d at) =>
        meta.Get(StructuralNames.LoadAt(key), out at);

    /// <summary>The curve point at a fraction of its length: its start at or below 0, its end at or above 1.</summary>
    private static Point3d PointAt(Curve curve, double fraction) =>
        fraction <= 0 ? curve.PointAtStart
        : fraction >= 1 ? curve.PointAtEnd
        : curve.PointAtNormalizedLength(fraction);

    /// <summary>
    /// Puts a load into the metadata's list: it replaces the load with the same key (and any later copies of
    /// that key), else it is added. The load's axes are written with the list, and every load value whose key
    /// no carried load holds any more is removed.
    /// </summary>
    private static MetaData Put(MetaData meta, object added)
    {
        var key = KeyOf(added);
        var list = Kept(meta)?.Items.ToList() ?? [];
        // Only the first load with the key is replaced in place. This keeps the list order.
        var at = list.FindIndex(l => KeyOf(l) == key);
        if (at < 0) list.Add(added);
        else
        {
            list[at] = added;
            // A key holds one load: later copies of it go.
            for (var i = list.Count - 1; i > at; i--)
                if (KeyOf(list[i]) == key) list.RemoveAt(i);
        }

        var carried = new CarriedLoads(list);
        // When the list cannot be made into a metadata value, the metadata is returned unchanged
        // and nothing is written.
        if (!MetaValue.TryCreate(carried, out var pear, out _)) return meta;
        // Merging the list writes the axes of the put load back to the identity. That clears any
        // stored move for that key.
        var updated = meta.Merge(new MetaData([(StructuralNames.Loads, pear), ..AxesOf(key)]));
        // Load values under a key that no carried load holds go.
        var held = list.Select(KeyOf).ToHashSet();
        // Values of removed loads are cleaned up here, including the points and axes of keys
        // dropped by duplicate removal.
        var gone = updated.Names().Where(n => StructuralNames.IsLoadValue(n, out var heldUnder) &&
            !held.Contains(heldUnder)).ToArray();
        // If removal yields null, the result is empty metadata rather than null.
        return gone.Length > 0 ? updated.Remove(gone) ?? MetaData.Empty : updated;
    }

    /// <summary>The load's key, found among every carried kind.</summary>
    internal static string KeyOf(object load) => load switch
    {
        LineLoadSpec x => x.Key,
        SurfaceLineLoadSpec x => x.Key,
        MemberPointLoadSpec x => x.Key,
        PointLoadSpec x => x.Key,
        SettlementSpec x => x.Key,
        AreaLoadSpec x => x.Key,
        SurfaceLoadSpec x => x.Key,
        _ => ""
    };
}
