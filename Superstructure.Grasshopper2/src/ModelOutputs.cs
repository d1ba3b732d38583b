using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Turns a model version's rows into items with their meta, and tags geometry with the entity and the version it came from.
/// </summary>
internal static class ModelOutputs
{
    /// <summary>User-string keys for the entity and the version a geometry came from.</summary>
    internal const string IdKey = "Structural.Id";
    internal const string VersionKey = "Structural.Version";

    /// <summary>
    /// Line members, surfaces, nodes and supports with their meta, followed by cases, combinations and the loads each item carries.
    /// <para>A keyed line member reuses the meta noted in <paramref name="before" /> where its row and loads are unchanged.</para>
    /// </summary>
    public static Groups Of(VersionElements rows, ModelVersion version, double scale, Document document, Kept? before = null)
    {
        // A fresh Kept for every solve, so members missing from this version drop out of what the
        // next solve can reuse.
        var kept = new Kept();
        var same = new Sameness();
        var items = new List<object>(
            rows.LineMembers.Count + rows.SurfaceMembers.Count + rows.Nodes.Count + rows.Supports.Count);
        // The capacity covers the four keyed groups only. Edge supports and foundations grow the
        // lists past it.
        var metas = new List<MetaData>(items.Capacity);
        var loaded = new List<object>();
        var loadedMeta = new List<MetaData>();
        var lines = new List<(MemberSpec Spec, MetaData Meta)>(rows.LineMembers.Count);
        var loadsOn = new List<(object Load, MetaData Meta)>(rows.Loads.Count);

        var text = Remember(version, document);
        var bundles = new Common();
        var carriers = new Carriers(rows);

        void Add(object item, MetaData meta, List<object>? own = null)
        {
            items.Add(item);
            metas.Add(meta);
            if (own is null)
                return;
            // The load output gets its own duplicate of the geometry, so a change to the item on
            // one side never shows on the other.
            loaded.Add(Copy(item));
            loadedMeta.Add(meta);
            foreach (var load in own)
                loadsOn.Add((load, meta));
        }

        foreach (var rowMember in rows.LineMembers)
        {
            var line = rowMember.MemberCurve(scale);
            if (line is null)
            {
                Add(rowMember, MetaData.Empty);
                continue;
            }

            MetaData memberMeta;
            if (!EntityKey.TryHex(rowMember.Key, out var memberHex))
            {
                memberMeta = MemberValues.Mark(MemberValues.Write(MetaData.Empty, rowMember), rowMember.Kind);
                Add(line, memberMeta);
            }
            else
            {
                // Take removes the entry, so a second member with the same hex gets null loads
                // rather than the same loads twice.
                var own = carriers.Take(carriers.OnLines, memberHex);
                // Reuses the meta noted in the last solve only when the row and its loads compare
                // equal; otherwise builds it afresh. Either way the result is noted in the new
                // Kept, so the next solve compares against this row.
                memberMeta = before?.Take(memberHex, rowMember, own, same)
                          ?? bundles.Line(rowMember, Guid.ParseExact(memberHex, "N"), own, line);
                kept.Note(memberHex, rowMember, own, memberMeta);
                Carry(line, memberHex, text);
                Add(line, memberMeta, own);
            }

            lines.Add((rowMember, memberMeta));
        }

        foreach (var surface in rows.SurfaceMembers)
        {
            var brep = surface.SurfaceBrep(scale);
            if (brep is null)
            {
                Add(surface, MetaData.Empty);
                continue;
            }

            if (!EntityKey.TryHex(surface.Key, out var surfaceHex))
            {
                // Unkeyed surfaces get meta but no id or version, and their loads stay unplaced.
                Add(brep, MemberValues.MarkSurface(MemberValues.WriteSurface(MetaData.Empty, surface), surface.Kind));
                continue;
            }

            var own = carriers.Take(carriers.OnSurfaces, surfaceHex);
            Carry(brep, surfaceHex, text);
            Add(brep, bundles.Surface(surface, Guid.ParseExact(surfaceHex, "N"), own), own);
        }

        foreach (var row in rows.Nodes)
        {
            var point = row.Point.ToPoint(scale);
            if (!EntityKey.TryHex(row.Key, out var hex))
            {
                Add(point, MetaData.Empty);
                continue;
            }

            // Node loads are matched by exact point equality. Remove hands them to the first keyed
            // node at that point only.
            var own = carriers.OnNodes.Remove(row.Point, out var loads) ? carriers.Placed(loads!) : null;
            Add(new ModelEntity(point, EntityKind.Node, hex, text), own is null ? MetaData.Empty : Common.Node(own), own);
        }

        foreach (var row in rows.Supports)
        {
            var point = row.Point.ToPoint(scale);
            if (!EntityKey.TryHex(row.Key, out var hex))
            {
                Add(point, SupportValues.Mark(SupportValues.Write(MetaData.Empty, row, point)));
                continue;
            }

            var own = carriers.OnSupports.Remove(row.Point, out var loads) ? carriers.Placed(loads!) : null;
            Add(new ModelEntity(point, EntityKind.Support, hex, text),
                bundles.Support(row, point, Guid.ParseExact(hex, "N"), own), own);
        }

        // Edge supports and elastic foundations pass through without meta.
        foreach (var inert in rows.EdgeSupports)
            Add(inert, MetaData.Empty);
        foreach (var inert in rows.ElasticFoundations)
            Add(inert, MetaData.Empty);

        var model = new List<object>(rows.Cases.Count + rows.Combinations.Count + loaded.Count);
        var modelMeta = new List<MetaData>(model.Capacity);
        foreach (var load in rows.Cases.Cast<object>().Concat(rows.Combinations))
        {
            model.Add(load);
            modelMeta.Add(MetaData.Empty);
        }

        model.AddRange(loaded);
        modelMeta.AddRange(loadedMeta);

        foreach (var free in carriers.Free)
        {
            var outline = RhinoGeometry.RingCurve(free.Polygon, false, scale);
            var face = Brep.CreatePlanarBreps([outline], RhinoGeometry.Tolerance(scale));
            var entry = bundles.Free(carriers.Placed([free]));
            // Falls back to the outline curve when the polygon gives no planar brep.
            var carried = (GeometryBase?)(face is { Length: > 0 } ? face[0] : null) ?? outline;
            // Free loads carry no entity id, only the version.
            Carry(carried, null, text);
            model.Add(carried);
            modelMeta.Add(entry);
            loadsOn.Add((free, entry));
        }

        // Loads that no carrier took end up here. This covers loads keyed to no member, points
        // with no keyed node or support, and members whose curve or brep came out null, since
        // those skip Take.
        foreach (var stranded in carriers.Left())
        {
            model.Add(stranded);
            modelMeta.Add(MetaData.Empty);
            loadsOn.Add((stranded, MetaData.Empty));
        }

        return new(items.ToArray(), metas.ToArray(), model.ToArray(), modelMeta.ToArray(), lines, loadsOn, kept);
    }

    /// <summary>
    /// Grid series, gridlines, framings, masses, voids and blocks with their meta, each keyed one tagged with its entity and version.
    /// </summary>
    public static (object[] Items, MetaData[] Metas) Modelling(VersionElements rows, ModelVersion version, double scale, Document document)
    {
        var items = new List<object>();
        var metas = new List<MetaData>();
        var text = Remember(version, document);

        void Tag(object item, MetaData meta, string key, EntityKind? kind = null)
        {
            if (EntityKey.TryHex(key, out var hex))
            {
                // Geometry gets the id and version written on it. Other items are wrapped only
                // when a kind is given, so framings, masses and voids that are not geometry pass
                // through untagged.
                if (item is GeometryBase carrying)
                    Carry(carrying, hex, text);
                else if (kind is { } identified)
                    item = new ModelEntity(item, identified, hex, text);
            }

            items.Add(item);
            metas.Add(meta);
        }

        foreach (var series in rows.GridSeries)
            Tag(GridSeriesValues.Plane(series, scale), GridSeriesValues.Write(MetaData.Empty, series), series.Key, EntityKind.GridSeries);
        foreach (var line in rows.Gridlines)
            Tag(GridlineValues.Shape(line, scale), GridlineValues.Write(MetaData.Empty, line), line.Key, EntityKind.Gridline);
        foreach (var outline in rows.Framings)
            Tag(FramingValues.Outline(outline, scale), FramingValues.Write(MetaData.Empty, outline), outline.Key);

        foreach (var mass in rows.Masses)
        {
            var shape = MassValues.Brep(mass, scale);
            if (shape is not null)
                Tag(shape, MassValues.Write(MetaData.Empty, mass), mass.Key);
            else
                Tag(mass, MetaData.Empty, "");
        }

        foreach (var void_ in rows.VoidCutters)
        {
            var shape = VoidCutterValues.Brep(void_, scale);
            if (shape is not null)
                Tag(shape, VoidCutterValues.Write(MetaData.Empty, void_), void_.Key);
            else
                Tag(void_, MetaData.Empty, "");
        }

        foreach (var block in rows.Blocks)
            Tag(block, MetaData.Empty, "");

        return (items.ToArray(), metas.ToArray());
    }

    /// <summary>
    /// An independent duplicate of a curve or brep; anything else is returned as it is.
    /// </summary>
    public static object Copy(object item) =>
        item switch
        {
            Curve curve => curve.DuplicateCurve(),
            Brep brep => brep.DuplicateBrep(),
            _ => item,
        };

    /// <summary>
    /// The meta of each keyed line and surface member, by its hex.
    /// </summary>
    public static Dictionary<string, MetaData> MemberMeta(VersionElements rows, double scale)
    {
        var bundled = new Common();
        var carriers = new Carriers(rows);
        var meta = new Dictionary<string, MetaData>(StringComparer.Ordinal);

        foreach (var rowMember in rows.LineMembers)
        {
            if (!EntityKey.TryHex(rowMember.Key, out var hex))
                continue;
            var curve = rowMember.MemberCurve(scale);
            if (curve is not null)
                meta[hex] = bundled.Line(rowMember, Guid.ParseExact(hex, "N"), carriers.Take(carriers.OnLines, hex), curve);
        }

        foreach (var surface in rows.SurfaceMembers)
        {
            // Surfaces whose brep is null are left out, matching Of, where they get no meta.
            if (!EntityKey.TryHex(surface.Key, out var hex) || surface.SurfaceBrep(scale) is null)
                continue;
            meta[hex] = bundled.Surface(surface, Guid.ParseExact(hex, "N"), carriers.Take(carriers.OnSurfaces, hex));
        }

        return meta;
    }

    /// <summary>
    /// Metadata for each keyed support, by the hex of the keyed node at the same point.
    /// <para>The loads that sit on the support's point go in through the support's own bundle.</para>
    /// </summary>
    public static Dictionary<string, MetaData> SupportMeta(VersionElements rows, double scale)
    {
        var bundled = new Common();
        var carriers = new Carriers(rows);
        var nodes = new Dictionary<Vec3d, string>();
        foreach (var node in rows.Nodes)
            if (EntityKey.TryHex(node.Key, out var nodeHex))
                nodes.TryAdd(node.Point, nodeHex);

        var meta = new Dictionary<string, MetaData>(StringComparer.Ordinal);
        foreach (var support in rows.Supports)
        {
            // A support is skipped when no keyed node sits at exactly its point. With several
            // nodes at one point, TryAdd keeps the first.
            if (!EntityKey.TryHex(support.Key, out var hex) || !nodes.TryGetValue(support.Point, out var nodeHex))
                continue;
            var own = carriers.OnSupports.Remove(support.Point, out var loads) ? carriers.Placed(loads!) : null;
            // Keyed by the node's hex, not the support's, so lookups go through the node.
            meta[nodeHex] = bundled.Support(support, support.Point.ToPoint(scale), Guid.ParseExact(hex, "N"), own);
        }

        return meta;
    }

    private const int MadeLimit = 512;

    private static readonly ConcurrentDictionary<string, WeakReference<ModelVersion>> Made = new(StringComparer.Ordinal);

    /// <summary>Writes the entity's hex, where there is one, and the version onto a geometry.</summary>
    private static void Carry(GeometryBase geometry, string? hex, string version)
    {
        if (hex is not null)
            geometry.SetUserString(IdKey, hex);
        geometry.SetUserString(VersionKey, version);
    }

    /// <summary>Carries a version over a geometry this layer made of its own.</summary>
    internal static void CarryVersion(GeometryBase geometry, ModelVersion version, Document document) =>
        geometry.SetUserString(VersionKey, Remember(version, document));

    /// <summary>
    /// The value carried under a key by a model entity or a geometry, or null where there is none or it is empty.
    /// </summary>
    private static string? Carried(object? item, string key)
    {
        var value = item switch
        {
            ModelEntity tagged => key is IdKey ? tagged.Id : tagged.Version,
            GeometryBase geometry => geometry.GetUserString(key),
            _ => null,
        };
        // An empty stored string counts the same as none.
        return string.IsNullOrEmpty(value) ? null : value;
    }

    /// <summary>
    /// Carries the id and version of the item a result came from over to the result.
    /// Points and planes are wrapped as model entities, geometry gets the values written on it, and anything else is returned as it is.
    /// </summary>
    internal static object Keep(object? from, object made, EntityKind kind)
    {
        var id = Carried(from, IdKey);
        var version = Carried(from, VersionKey);
        // With nothing to carry, the result is returned untouched.
        if (id is null && version is null)
            return made;

        switch (made)
        {
            case Point3d or Plane:
                // Only a model entity source can rebase itself with At. Any other source wraps the
                // result, using "" for a missing id or version.
                if (from is not ModelEntity source)
                    return new ModelEntity(made, kind, id ?? "", version ?? "");
                return source.At(made);
            case GeometryBase geometry:
                if (id is not null)
                    geometry.SetUserString(IdKey, id);
                if (version is not null)
                    geometry.SetUserString(VersionKey, version);
                return geometry;
            default:
                return made;
        }
    }

    private static string Remember(ModelVersion version, Document document)
    {
        // The same branch and tick in the same document always give the same string, so
        // remembering it again only refreshes the weak reference.
        var identity = $"{version.Branch}@{version.Tick} in {document.Identity}";
        // Pruning runs only past the limit and removes only versions already collected. Entries
        // still alive stay, so the count can stay above the limit.
        if (Made.Count > MadeLimit)
            foreach (var gone in Made.Where(entry => !entry.Value.TryGetTarget(out _)).Select(entry => entry.Key).ToList())
                Made.TryRemove(gone, out _);
        Made[identity] = new(version);
        return identity;
    }

    internal static ModelVersion? VersionOf(object? item)
    {
        var key = Carried(item, VersionKey);
        // Null when the string was never remembered in this process or its version has since been
        // collected.
        return key is not null && Made.TryGetValue(key, out var weak) && weak.TryGetTarget(out var version)
            ? version
            : null;
    }

    /// <summary>The entity a geometry came from and the version it came from, from carrier-supplied data alone.</summary>
    public static (string Id, ModelVersion? Version) Identity(object? item, EntityKind? reads = null)
    {
        // A model entity yields its id only when its kind equals reads. With reads null, no model
        // entity yields an id. Plain geometry always does.
        var id = item is not ModelEntity entity || entity.Kind == reads
            ? Carried(item, IdKey)
            : null;
        // An id that does not parse as a 32-digit guid gives "". A valid one is rewritten through
        // Guid formatting, so upper-case hex comes out lower-case.
        return (id is not null && Guid.TryParseExact(id, "N", out var guid) ? EntityKey.Of(guid.ToString("N")) : "",
            VersionOf(item));
    }

    /// <summary>The items and meta of one solve, the line members with their meta, the loads with the meta of what carries them, and the member meta noted for the next solve.</summary>
    public readonly record struct Groups(
        object[] Members,
        MetaData[] MemberMeta,
        object[] Loads,
        MetaData[] LoadMeta,
        IReadOnlyList<(MemberSpec Spec, MetaData Meta)> Lines,
        IReadOnlyList<(object Load, MetaData Meta)> LoadsOn,
        Kept Kept);

    public sealed class Kept
    {
        private readonly Dictionary<string, (MemberSpec Spec, List<object>? Loads, MetaData Meta)> _members =
            new(StringComparer.Ordinal);

        public int Count => _members.Count;
        public int Reused { get; private set; }

        internal void Note(string hex, MemberSpec row, List<object>? loads, MetaData meta) =>
            _members[hex] = (row, loads, meta);

        /// <summary>The meta noted for this member, where its row and loads are the same as they were then.</summary>
        internal MetaData? Take(string hex, MemberSpec row, List<object>? loads, Sameness same)
        {
            if (!_members.TryGetValue(hex, out var prior) || !same.Row(row, prior.Spec) || !same.Loads(loads, prior.Loads))
                return null;
            Reused++;
            return prior.Meta;
        }
    }

    /// <summary>Sorts the version's loads by the line, surface, node or support they sit on, collects the free area loads, and keeps track of which loads were handed out.</summary>
    private sealed class Carriers
    {
        private readonly VersionElements _rows;

        public Dictionary<string, List<object>> OnLines { get; } = new(StringComparer.Ordinal);
        public Dictionary<string, List<object>> OnSurfaces { get; } = new(StringComparer.Ordinal);
        public Dictionary<Vec3d, List<object>> OnNodes { get; } = new();
        public Dictionary<Vec3d, List<object>> OnSupports { get; } = new();
        public List<AreaLoadSpec> Free { get; } = new();

        public Carriers(VersionElements rows)
        {
            _rows = rows;
            foreach (var load in rows.Loads)
            {
                switch (load)
                {
                    // A load whose key gives no hex matches no case and is never placed, so it
                    // comes out through Left.
                    case LineLoadSpec { Member.Key: var key } when EntityKey.TryHex(key, out var hex):
                        Add(OnLines, hex, load);
                        break;
                    case MemberPointLoadSpec { Member.Key: var key } when EntityKey.TryHex(key, out var hex):
                        Add(OnLines, hex, load);
                        break;
                    case SurfaceLoadSpec { Surface.Key: var key } when EntityKey.TryHex(key, out var hex):
                        Add(OnSurfaces, hex, load);
                        break;
                    // Only point loads and settlements with no Whole and no More are tied to a
                    // point. The rest stay unplaced.
                    case PointLoadSpec { Point: { } point, Whole: null, More: null }:
                        Add(OnNodes, point, load);
                        break;
                    case SettlementSpec { Point: { } point, Whole: null, More: null }:
                        Add(OnSupports, point, load);
                        break;
                    // Area polygons with fewer than three vertices are not treated as free loads.
                    case AreaLoadSpec { Polygon: { Count: >= 3 } } area:
                        Free.Add(area);
                        break;
                }
            }
        }

        private static void Add<T>(Dictionary<T, List<object>> into, T key, object load)
        {
            if (!into.TryGetValue(key, out var loads))
                into[key] = loads = new();
            loads.Add(load);
        }

        /// <summary>The loads that belong to one entity, handed out once and set aside after.</summary>
        public List<object>? Take(Dictionary<string, List<object>> from, string key) =>
            from.Remove(key, out var loads) ? Placed(loads!) : null;

        private readonly HashSet<object> _placed = new(ReferenceEqualityComparer.Instance);

        /// <summary>Marks these loads as placed.</summary>
        public List<object> Placed(List<object> loads)
        {
            foreach (var load in loads)
                _placed.Add(load);
            return loads;
        }

        /// <summary>The loads of the version that were not placed on anything.</summary>
        public IEnumerable<object> Left() => _rows.Loads.Where(load => Loads.IsLoad(load) && !_placed.Contains(load));
    }

    /// <summary>
    /// Whether a member row and its loads are unchanged from noted ones, comparing sections and load cases by their serialised form.
    /// </summary>
    internal sealed class Sameness
    {
        private readonly Dictionary<(object, object), bool> _shared = new(new ByReference());

        private bool Shared(object? a, object? b)
        {
            if (a == b)
                return true;
            if (a is null || b is null)
                return false;
            if (_shared.TryGetValue((a, b), out var same))
                return same;
            // Caches by the pair of references, in order, so each distinct pair is serialised and
            // compared once per solve.
            return _shared[(a, b)] = SpecJson.Write(a) == SpecJson.Write(b);
        }

        /// <summary>
        /// Vertices and section are checked on their own. Vertices, section, Origin and At are
        /// copied from k before the record comparison, so Origin and At never make two rows differ.
        /// </summary>
        public bool Row(MemberSpec m, MemberSpec k) =>
            m.Vertices.Count == k.Vertices.Count && m.Vertices.SequenceEqual(k.Vertices) && Shared(m.Section, k.Section) &&
            m with { Vertices = k.Vertices, Section = k.Section, Origin = k.Origin, At = k.At } == k;

        /// <summary>
        /// Both null counts as the same, one null as different. Loads are compared pairwise in
        /// order, so a reordered list counts as changed.
        /// </summary>
        public bool Loads(List<object>? a, List<object>? b)
        {
            if (a is null || b is null)
                return a is null && b is null;
            if (a.Count != b.Count)
                return false;
            for (var i = 0; i < a.Count; i++)
                if (!Load(a[i], b[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// Only line and member point loads can compare equal. Any other type, or mismatched types,
        /// blocks reuse. Member, Origin and At are ignored, and the case is compared by serialised
        /// form.
        /// </summary>
        private bool Load(object a, object b) =>
            a switch
            {
                LineLoadSpec la when b is LineLoadSpec lb =>
                    Shared(la.Case, lb.Case) && la with { Member = lb.Member, Case = lb.Case, Origin = lb.Origin, At = lb.At } == lb,
                MemberPointLoadSpec pa when b is MemberPointLoadSpec pb =>
                    Shared(pa.Case, pb.Case) && pa with { Member = pb.Member, Case = pb.Case, Origin = pb.Origin, At = pb.At } == pb,
                _ => false,
            };

        /// <summary>Compares pairs by the references they hold.</summary>
        private sealed class ByReference : IEqualityComparer<(object, object)>
        {
            public bool Equals((object, object) x, (object, object) y) => x.Item1 == y.Item1 && x.Item2 == y.Item2;
            public int GetHashCode((object, object) p) =>
                HashCode.Combine(RuntimeHelpers.GetHashCode(p.Item1), RuntimeHelpers.GetHashCode(p.Item2));
        }
    }

    /// <summary>Builds the meta of members, surfaces, supports, nodes and free loads, sharing the common part per kind.</summary>
    private sealed class Common
    {
        private readonly Dictionary<MemberKind, LineBundles> _lines = new();

        private readonly Dictionary<SurfaceKind, MetaData> _surfaces = new();

        /// <summary>The common part of a kind, marked as a piece with an empty id.</summary>
        private static MetaData Pieces(MetaData meta) => MemberValues.PieceMark(meta, Guid.Empty);
        private static void IdEntries(List<(MetaName, MetaValue)> into, Guid id) =>
            into.Add((StructuralNames.PieceId, MemberValues.Value(id)));
        private static MetaData Over(List<(MetaName Name, MetaValue Value)> own, Guid id, MetaData common)
        {
            IdEntries(own, id);
            return MemberValues.Bundle(own).Merge(common);
        }

        /// <summary>Every line member yields one bundle, and identical ones resolve to a single one.</summary>
        public MetaData Line(MemberSpec m, Guid id, List<object>? loads = null, Curve? curve = null)
        {
            if (!_lines.TryGetValue(m.Kind, out var kind))
                _lines[m.Kind] = kind = new(Pieces(MemberValues.Mark(MetaData.Empty, m.Kind)));

            // Members whose line values match share one bundle per kind. For example, ten
            // identical beams build the common entries once.
            var key = MemberValues.LineValues.Of(m, false);
            if (!kind.Values.TryGetValue(key, out var values))
            {
                var entries = new List<(MetaName, MetaValue)>(32);
                key.AddTo(entries);
                kind.Values[key] = values = MemberValues.Bundle(entries).Merge(kind.Common);
            }

            var own = new List<(MetaName, MetaValue)>(3);
            IdEntries(own, id);
            MemberValues.AddName(own, m.Name);
            if (loads is not null)
                MemberLoads.Entries(own, loads, curve);
            // Override lets the member's own id, name and loads win over the shared values.
            return values.Merge(MemberValues.Bundle(own), MergeBehaviour.Override);
        }

        public MetaData Surface(SurfaceSpec s, Guid id, List<object>? loads = null)
        {
            if (!_surfaces.TryGetValue(s.Kind, out var kind))
                _surfaces[s.Kind] = kind = Pieces(MemberValues.MarkSurface(MetaData.Empty, s.Kind));
            var own = new List<(MetaName, MetaValue)>(16);
            MemberValues.SurfaceEntries(own, s);
            if (loads is not null)
                MemberLoads.Entries(own, loads, null);
            return Over(own, id, kind);
        }

        private MetaData? _support;
        public MetaData Support(SupportSpec s, Point3d point, Guid id, List<object>? loads = null)
        {
            _support ??= Pieces(SupportValues.Mark(MetaData.Empty));
            var own = new List<(MetaName, MetaValue)>(8);
            SupportValues.Entries(own, s, point);
            if (loads is not null)
                MemberLoads.Entries(own, loads, null);
            return Over(own, id, _support);
        }

        public static MetaData Node(List<object> loads)
        {
            var own = new List<(MetaName, MetaValue)>(1);
            MemberLoads.Entries(own, loads, null);
            return MemberValues.Bundle(own);
        }

        public MetaData Free(List<object> loads)
        {
            var own = new List<(MetaName, MetaValue)>(2);
            MemberLoads.Entries(own, loads, null);
            return MemberValues.Bundle(own);
        }

        /// <summary>The common part of one member kind and the bundles made for its line values.</summary>
        private sealed record LineBundles(MetaData Common)
        {
            public Dictionary<MemberValues.LineValues, MetaData> Values { get; } = new(new MemberValues.LineValues.Same());
        }
    }
}
