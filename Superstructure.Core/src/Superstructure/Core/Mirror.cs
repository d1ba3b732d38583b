/*
 * Keeps an in-memory copy of a model's records: one dictionary per record table, keyed by the
 * Keys.Hex form of each record's id. It also keeps an index of the state's other id-bearing
 * tables, listing the uuids each of those rows references. Reset rebuilds everything from a full
 * Tier1State, and Apply folds a Tier1Delta by upserting first and removing second; both bump
 * Version under the one lock that SyncRoot exposes. The readers (RowIds, Holds, ForeignUses,
 * CaseList, NodeList, Generated, CombinationName) take the same lock and return freshly built
 * lists or sets. Clone gives separate tables over the same row objects, and the static helpers
 * turn integer millimetres into metres and pick a line member's end vertices.
 */
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using Belnoto.Model.V1;
using Sync = Belnoto.Sync.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>
/// The secondary's mirror of the model (§21.5): every Tier-1 record by id,
/// indexed with no foreign references, folded from each snapshot and delta.
/// </summary>
internal sealed class Mirror
{
    /// <summary>
    /// The single monitor behind every locked member here and behind SyncRoot; C# locks are
    /// re-entrant, so a caller already holding SyncRoot can call these methods.
    /// </summary>
    private readonly object _lock = new();

    /// <summary>
    /// Each table maps the Keys.Hex form of a row's id to the row. The dictionaries are public and
    /// mutable, so code outside this class should hold SyncRoot while reading them.
    /// </summary>
    public Dictionary<string, Node> Nodes { get; } = new();
    public Dictionary<string, LineMember> Members { get; } = new();
    public Dictionary<string, SurfaceMember> Surfaces { get; } = new();
    public Dictionary<string, Section> Sections { get; } = new();
    public Dictionary<string, Material> Materials { get; } = new();
    public Dictionary<string, NodeSupport> Supports { get; } = new();
    public Dictionary<string, SurfaceEdgeSupport> EdgeSupports { get; } = new();
    public Dictionary<string, LoadCase> Cases { get; } = new();
    public Dictionary<string, LoadCombination> Combinations { get; } = new();
    public Dictionary<string, NodeLoad> NodeLoads { get; } = new();
    public Dictionary<string, MemberLoad> MemberLoads { get; } = new();
    public Dictionary<string, SurfaceLoad> SurfaceLoads { get; } = new();
    public Dictionary<string, AreaLoad> AreaLoads { get; } = new();
    public Dictionary<string, SurfaceLineLoad> SurfaceLineLoads { get; } = new();
    public Dictionary<string, FreePointLoad> FreePointLoads { get; } = new();
    public Dictionary<string, FreeLineLoad> FreeLineLoads { get; } = new();
    public Dictionary<string, MemberPointLoad> MemberPointLoads { get; } = new();
    public Dictionary<string, SettlementLoad> Settlements { get; } = new();
    public Dictionary<string, Riser> Risers { get; } = new();
    public Dictionary<string, GridSeries> GridSeries { get; } = new();
    public Dictionary<string, Gridline> Gridlines { get; } = new();
    public Dictionary<string, Mass> Masses { get; } = new();
    public Dictionary<string, Framing> Framings { get; } = new();
    public Dictionary<string, BlockDefinition> BlockDefinitions { get; } = new();
    public Dictionary<string, BlockInstance> BlockInstances { get; } = new();
    /// <summary>
    /// Stays null after Reset unless the state carries settings; a later state or delta without
    /// settings leaves the current value in place.
    /// </summary>
    public ModelSettings? ModelSettings { get; private set; }

    /// <summary>
    /// Maps the id of each row from a table outside Modelled to every uuid that row's other fields
    /// hold. Upsert fills it, and Apply removes entries by the delta's repeated uuid lists.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> _foreign = new();

    /// <summary>The guard's lock: the applier folds and applies under it (§21.5).</summary>
    public object SyncRoot => _lock;

    /// <summary>Every record id the mirror holds—the catch-up vocabulary (§20.4).</summary>
    public HashSet<string> RowIds()
    {
        // Taken so the union is not built while Apply or Reset is changing the tables.
        lock (_lock)
        {
            // RowIds leaves out foreign-row ids, while Holds checks them, so the two sets differ.
            var ids = new HashSet<string>(StringComparer.Ordinal);
            // Unions the key sets of all twenty-five modelled tables; an id present in two tables
            // appears once.
            foreach (var table in new IEnumerable<string>[]
            {
                Nodes.Keys, Members.Keys, Surfaces.Keys, Sections.Keys, Materials.Keys,
                Supports.Keys, EdgeSupports.Keys, Cases.Keys, Combinations.Keys,
                NodeLoads.Keys, MemberLoads.Keys, SurfaceLoads.Keys, AreaLoads.Keys,
                SurfaceLineLoads.Keys, FreePointLoads.Keys, FreeLineLoads.Keys, MemberPointLoads.Keys,
                Settlements.Keys, Risers.Keys, GridSeries.Keys, Gridlines.Keys,
                Masses.Keys, Framings.Keys, BlockDefinitions.Keys, BlockInstances.Keys,
            })
            {
                ids.UnionWith(table);
            }
            // A new set is returned, so callers may change it without touching the mirror.
            return ids;
        }
    }

    /// <summary>The §20.6 version, read under the guard's lock with the fold.</summary>
    public long Version { get; private set; }

    /// <summary>
    /// Replaces the whole mirror with a full state: every table, the settings and the foreign index
    /// are cleared before the fold, so nothing from an earlier state survives.
    /// </summary>
    public void Reset(Tier1State state)
    {
        lock (_lock)
        {
        Nodes.Clear();
        Members.Clear();
        Surfaces.Clear();
        Sections.Clear();
        Materials.Clear();
        Supports.Clear();
        EdgeSupports.Clear();
        Cases.Clear();
        Combinations.Clear();
        NodeLoads.Clear();
        MemberLoads.Clear();
        SurfaceLoads.Clear();
        AreaLoads.Clear();
        SurfaceLineLoads.Clear();
        FreePointLoads.Clear();
        FreeLineLoads.Clear();
        MemberPointLoads.Clear();
        Settlements.Clear();
        Risers.Clear();
        GridSeries.Clear();
        Gridlines.Clear();
        Masses.Clear();
        Framings.Clear();
        BlockDefinitions.Clear();
        BlockInstances.Clear();
        ModelSettings = null;
        _foreign.Clear();
        Upsert(state);
        // Version rises once per Reset, after the fold, while the lock is still held, so a reader
        // holding SyncRoot never sees a half-built mirror with a new version.
        Version++;
        }
    }

    /// <summary>
    /// Folds one incremental change. Upserts go first and removals second, so an id both upserted
    /// and removed in the same delta ends up absent.
    /// </summary>
    public void Apply(Sync.Tier1Delta delta)
    {
        lock (_lock)
        {
            // Version rises once per delta whether or not the delta changes anything.
            Version++;
            // An unset message field reads as null in the protobuf C# API, so a removal-only delta
            // skips the fold.
            if (delta.Upserts != null)
            {
                Upsert(delta.Upserts);
            }
            // Each removal list drops ids only from its own table; an id that is not there is
            // ignored.
            Drop(delta.RemovedNodes, Nodes);
            Drop(delta.RemovedLineMembers, Members);
            Drop(delta.RemovedSurfaceMembers, Surfaces);
            Drop(delta.RemovedSections, Sections);
            Drop(delta.RemovedMaterials, Materials);
            Drop(delta.RemovedNodeSupports, Supports);
            Drop(delta.RemovedSurfaceEdgeSupports, EdgeSupports);
            Drop(delta.RemovedLoadCases, Cases);
            Drop(delta.RemovedLoadCombinations, Combinations);
            Drop(delta.RemovedNodeLoads, NodeLoads);
            Drop(delta.RemovedMemberLoads, MemberLoads);
            Drop(delta.RemovedSurfaceLoads, SurfaceLoads);
            Drop(delta.RemovedAreaLoads, AreaLoads);
            Drop(delta.RemovedSurfaceLineLoads, SurfaceLineLoads);
            Drop(delta.RemovedFreePointLoads, FreePointLoads);
            Drop(delta.RemovedFreeLineLoads, FreeLineLoads);
            Drop(delta.RemovedMemberPointLoads, MemberPointLoads);
            Drop(delta.RemovedSettlementLoads, Settlements);
            Drop(delta.RemovedRisers, Risers);
            Drop(delta.RemovedGridSeries, GridSeries);
            Drop(delta.RemovedGridlines, Gridlines);
            Drop(delta.RemovedMasses, Masses);
            Drop(delta.RemovedFramings, Framings);
            Drop(delta.RemovedBlockDefinitions, BlockDefinitions);
            Drop(delta.RemovedBlockInstances, BlockInstances);
            // Walks every repeated uuid field of the delta, including the lists just used above.
            // Any listed id that keys a foreign row is erased from the foreign index; ids of
            // modelled rows are not keys there, so removing them is a no-op.
            foreach (var field in Sync.Tier1Delta.Descriptor.Fields.InFieldNumberOrder())
            {
                if (!field.IsRepeated || field.FieldType != FieldType.Message || field.MessageType != Uuid.Descriptor)
                {
                    continue;
                }
                // The accessor returns the repeated field as a non-generic collection; the field
                // check above guarantees its items are Uuid.
                foreach (Uuid id in (System.Collections.IEnumerable)field.Accessor.GetValue(delta))
                {
                    _foreign.Remove(Keys.Hex(id.Value));
                }
            }
        }
    }

    /// <summary>Fold a record table into the mirror's; the flat rows of a state.</summary>
    private void Upsert(Tier1State s)
    {
        // Each table is last-write-wins per id: a row replaces any earlier row with the same
        // Keys.Hex key, including a duplicate earlier in the same state.
        foreach (var n in s.Nodes)
        {
            Nodes[Keys.Hex(n.Id.Value)] = n;
        }
        foreach (var m in s.LineMembers)
        {
            Members[Keys.Hex(m.Id.Value)] = m;
        }
        foreach (var m in s.SurfaceMembers)
        {
            Surfaces[Keys.Hex(m.Id.Value)] = m;
        }
        foreach (var d in s.Sections)
        {
            Sections[Keys.Hex(d.Id.Value)] = d;
        }
        foreach (var a in s.Materials)
        {
            Materials[Keys.Hex(a.Id.Value)] = a;
        }
        foreach (var sp in s.NodeSupports)
        {
            Supports[Keys.Hex(sp.Id.Value)] = sp;
        }
        foreach (var sp in s.SurfaceEdgeSupports)
        {
            EdgeSupports[Keys.Hex(sp.Id.Value)] = sp;
        }
        foreach (var c in s.LoadCases)
        {
            Cases[Keys.Hex(c.Id.Value)] = c;
        }
        foreach (var c in s.LoadCombinations)
        {
            Combinations[Keys.Hex(c.Id.Value)] = c;
        }
        foreach (var l in s.NodeLoads)
        {
            NodeLoads[Keys.Hex(l.Id.Value)] = l;
        }
        foreach (var l in s.MemberLoads)
        {
            MemberLoads[Keys.Hex(l.Id.Value)] = l;
        }
        foreach (var l in s.SurfaceLoads)
        {
            SurfaceLoads[Keys.Hex(l.Id.Value)] = l;
        }
        foreach (var l in s.AreaLoads)
        {
            AreaLoads[Keys.Hex(l.Id.Value)] = l;
        }
        foreach (var l in s.SurfaceLineLoads)
        {
            SurfaceLineLoads[Keys.Hex(l.Id.Value)] = l;
        }
        foreach (var l in s.FreePointLoads)
        {
            FreePointLoads[Keys.Hex(l.Id.Value)] = l;
        }
        foreach (var l in s.FreeLineLoads)
        {
            FreeLineLoads[Keys.Hex(l.Id.Value)] = l;
        }
        foreach (var l in s.MemberPointLoads)
        {
            MemberPointLoads[Keys.Hex(l.Id.Value)] = l;
        }
        foreach (var l in s.SettlementLoads)
        {
            Settlements[Keys.Hex(l.Id.Value)] = l;
        }
        foreach (var r in s.Risers)
        {
            Risers[Keys.Hex(r.Id.Value)] = r;
        }
        foreach (var g in s.GridSeries)
        {
            GridSeries[Keys.Hex(g.Id.Value)] = g;
        }
        foreach (var g in s.Gridlines)
        {
            Gridlines[Keys.Hex(g.Id.Value)] = g;
        }
        foreach (var g in s.Masses)
        {
            Masses[Keys.Hex(g.Id.Value)] = g;
        }
        foreach (var g in s.Framings)
        {
            Framings[Keys.Hex(g.Id.Value)] = g;
        }
        foreach (var d in s.BlockDefinitions)
        {
            BlockDefinitions[Keys.Hex(d.Id.Value)] = d;
        }
        foreach (var b in s.BlockInstances)
        {
            BlockInstances[Keys.Hex(b.Id.Value)] = b;
        }
        // Settings are replaced only when present, so a delta that carries no settings keeps the
        // previous ones.
        if (s.ModelSettings != null)
        {
            ModelSettings = s.ModelSettings;
        }
        // Every other repeated §20.2 table holds rows referenced from modelled
        // tables; their ids enter the §20.2 "no foreign references" index.
        foreach (var field in Tier1State.Descriptor.Fields.InFieldNumberOrder())
        {
            // Only repeated message tables outside Modelled qualify. FieldDescriptor.Name is the
            // proto field name, such as "line_members", which is why Modelled lists snake_case
            // names.
            if (!field.IsRepeated || field.FieldType != FieldType.Message || Modelled.Contains(field.Name))
            {
                continue;
            }
            // Tables whose rows have no "id" field of type Uuid are not indexed at all.
            FieldDescriptor? idField = field.MessageType.FindFieldByName("id");
            if (idField == null || idField.FieldType != FieldType.Message || idField.MessageType != Uuid.Descriptor)
            {
                continue;
            }
            foreach (IMessage row in (System.Collections.IEnumerable)field.Accessor.GetValue(s))
            {
                // A row whose id is unset reads as null here and is skipped.
                if (idField.Accessor.GetValue(row) is not Uuid id)
                {
                    continue;
                }
                // Each row gets a new set; the id field itself is passed as skip, so a row does
                // not list its own id as a use.
                var used = new HashSet<string>(StringComparer.Ordinal);
                CollectUuids(row, used, idField);
                // A row seen again under the same id replaces its earlier set instead of adding to
                // it.
                _foreign[Keys.Hex(id.Value)] = used;
            }
        }
    }

    /// <summary>The tables the plugin folds itself; a Tier-1 table added to the
    /// model but not here lands in the contract check of §20.2.</summary>
    private static readonly HashSet<string> Modelled = new(StringComparer.Ordinal)
    {
        "nodes", "line_members", "surface_members", "sections", "materials",
        "node_supports", "surface_edge_supports", "load_cases", "load_combinations",
        "node_loads", "member_loads", "surface_loads", "area_loads",
        "surface_line_loads", "free_point_loads", "free_line_loads", "member_point_loads", "settlement_loads",
        "risers", "grid_series", "gridlines", "masses", "framings",
        "block_definitions", "block_instances",
    };

    /// <summary>Every uuid a row's fields hold—the §20.2 "no foreign references".</summary>
    private static void CollectUuids(IMessage message, HashSet<string> into, FieldDescriptor skip)
    {
        // Recurses through all message-typed fields and ignores scalars and map fields.
        foreach (var field in message.Descriptor.Fields.InFieldNumberOrder())
        {
            // skip only matters at the top level; nested calls pass null, so an "id" inside a
            // nested message is collected as a reference.
            if (field == skip || field.FieldType != FieldType.Message || field.IsMap)
            {
                continue;
            }
            object? value = field.Accessor.GetValue(message);
            if (field.IsRepeated)
            {
                // A repeated message field yields IMessage items, so the cast in Collect holds for
                // them.
                foreach (object item in (System.Collections.IEnumerable)value!)
                {
                    Collect(item);
                }
            }
            else if (value is IMessage m)
            {
                Collect(m);
            }
        }

        // A Uuid is a leaf and any other message is descended into. For example, a row holding a
        // Uuid a and a nested message with Uuid b collects both a and b.
        void Collect(object m)
        {
            if (m is Uuid id)
            {
                // Empty uuids are treated as unset and left out.
                if (id.Value.Length > 0)
                {
                    into.Add(Keys.Hex(id.Value));
                }
            }
            else
            {
                CollectUuids((IMessage)m, into, null!);
            }
        }
    }

    /// <summary>Foreign ids a secondary row references (§20.2)—its append holds.</summary>
    public HashSet<string> ForeignUses()
    {
        // Taken so the union sees a consistent index, not one that Apply is changing.
        lock (_lock)
        {
            // Unions the per-row sets; a uuid referenced by several foreign rows appears once.
            var live = new HashSet<string>(StringComparer.Ordinal);
            foreach (HashSet<string> used in _foreign.Values)
            {
                live.UnionWith(used);
            }
            return live;
        }
    }

    /// <summary>
    /// Used only by Apply under the lock; it takes none itself.
    /// </summary>
    private static void Drop<T>(IEnumerable<Uuid> ids, Dictionary<string, T> table)
    {
        foreach (Uuid id in ids)
        {
            table.Remove(Keys.Hex(id.Value));
        }
    }

    /// <summary>A framed copy, for the §21.6 speculative apply.</summary>
    public Mirror Clone()
    {
        // Copies under the source's lock, so the copy reflects exactly one version of the tables.
        lock (_lock)
        {
            var copy = new Mirror();
            // CopyInto copies entries into the copy's own dictionaries, but the row objects are
            // shared between source and copy.
            CopyInto(Nodes, copy.Nodes);
            CopyInto(Members, copy.Members);
            CopyInto(Surfaces, copy.Surfaces);
            CopyInto(Sections, copy.Sections);
            CopyInto(Materials, copy.Materials);
            CopyInto(Supports, copy.Supports);
            CopyInto(EdgeSupports, copy.EdgeSupports);
            CopyInto(Cases, copy.Cases);
            CopyInto(Combinations, copy.Combinations);
            CopyInto(NodeLoads, copy.NodeLoads);
            CopyInto(MemberLoads, copy.MemberLoads);
            CopyInto(SurfaceLoads, copy.SurfaceLoads);
            CopyInto(AreaLoads, copy.AreaLoads);
            CopyInto(SurfaceLineLoads, copy.SurfaceLineLoads);
            CopyInto(FreePointLoads, copy.FreePointLoads);
            CopyInto(FreeLineLoads, copy.FreeLineLoads);
            CopyInto(MemberPointLoads, copy.MemberPointLoads);
            CopyInto(Settlements, copy.Settlements);
            CopyInto(Risers, copy.Risers);
            CopyInto(GridSeries, copy.GridSeries);
            CopyInto(Gridlines, copy.Gridlines);
            CopyInto(Masses, copy.Masses);
            CopyInto(Framings, copy.Framings);
            CopyInto(BlockDefinitions, copy.BlockDefinitions);
            CopyInto(BlockInstances, copy.BlockInstances);
            copy.ModelSettings = ModelSettings;
            // Each foreign set is duplicated, so the two mirrors' indexes do not share set
            // instances.
            foreach ((string id, HashSet<string> used) in _foreign)
            {
                copy._foreign[id] = new HashSet<string>(used, StringComparer.Ordinal);
            }
            return copy;
        }
    }

    /// <summary>
    /// Overwrites keys already in to and leaves other keys in to untouched; takes no lock.
    /// </summary>
    internal static void CopyInto<T>(Dictionary<string, T> from, Dictionary<string, T> to)
    {
        foreach ((string k, T v) in from)
        {
            to[k] = v;
        }
    }

    // ----- identity checks the bridge rests on ----------------------------

    public bool Holds(string hex)
    {
        lock (_lock)
        {
            // Also matches ids in the foreign index, so a foreign row's id counts as held here
            // even though RowIds leaves it out.
            return Nodes.ContainsKey(hex) || Members.ContainsKey(hex) || Surfaces.ContainsKey(hex)
        || Sections.ContainsKey(hex) || Materials.ContainsKey(hex) || Supports.ContainsKey(hex)
        || EdgeSupports.ContainsKey(hex) || Cases.ContainsKey(hex) || Combinations.ContainsKey(hex)
        || NodeLoads.ContainsKey(hex) || MemberLoads.ContainsKey(hex) || SurfaceLoads.ContainsKey(hex)
        || AreaLoads.ContainsKey(hex) || SurfaceLineLoads.ContainsKey(hex) || FreePointLoads.ContainsKey(hex)
        || FreeLineLoads.ContainsKey(hex) || MemberPointLoads.ContainsKey(hex) || Settlements.ContainsKey(hex)
        || Risers.ContainsKey(hex) || GridSeries.ContainsKey(hex) || Gridlines.ContainsKey(hex)
        || Masses.ContainsKey(hex) || Framings.ContainsKey(hex) || BlockDefinitions.ContainsKey(hex)
        || BlockInstances.ContainsKey(hex) || _foreign.ContainsKey(hex);
        }
    }

    // ----- the mirror as the bridge reads it (§21.5's translation rules) ---

    /// <summary>Model coordinates: integer millimetres as metres.</summary>
    public static Vec3d PositionM(Node n) => new(
        n.Position.X / 1000d, n.Position.Y / 1000d, n.Position.Z / 1000d);

    /// <summary>
    /// Takes no lock itself; Generated calls it while holding the lock. Returns null when the node
    /// is absent.
    /// </summary>
    public Vec3d? NodePositionM(string hex) =>
        Nodes.TryGetValue(hex, out Node? n) ? PositionM(n) : null;

    /// <summary>The end vertices a line piece models—a multi-span piece stands for
    /// its first and last (PROTOCOL.md §1.4's per-endpoint surface).</summary>
    public static (string a, string b)? Ends(LineMember m) =>
        m.Vertices.Count >= 2
            ? (Keys.Hex(m.Vertices[0].Value), Keys.Hex(m.Vertices[^1].Value))
            : null;

    /// <summary>The selection palette's case list: load cases, then combinations.</summary>
    public List<CaseInfo> CaseList()
    {
        // Cases come first, flagged false, then combinations, flagged true. Order within each
        // group follows the dictionary's enumeration.
        lock (_lock)
        {
            List<CaseInfo> list = Cases.Select(kv => new CaseInfo(kv.Key, kv.Value.Name, false)).ToList();
            list.AddRange(Combinations.Select(kv => new CaseInfo(kv.Key, kv.Value.Name, true)));
            return list;
        }
    }

    /// <summary>The selection palette's node list.</summary>
    public List<NodeInfo> NodeList()
    {
        lock (_lock)
        {
            // Each node's key is paired with its position converted by PositionM; for example
            // (2500, 0, -300) mm becomes (2.5, 0, -0.3) m.
            return Nodes.Select(kv => new NodeInfo(kv.Key, PositionM(kv.Value))).ToList();
        }
    }

    /// <summary>The generation builder's inputs for an owner: the member and
    /// surface dependents a §20.2 mass or framing owns, as model geometry.</summary>
    public (List<MemberSpec> members, List<SurfaceSpec> surfaces)? Generated(string ownerHex)
    {
        // Collects dependent ids first and builds specs second, so rows that cannot be resolved
        // are skipped without failing the whole owner.
        lock (_lock)
        {
            var memberIds = new List<string>();
            var surfaceIds = new List<string>();
            // A mass is checked before a framing, so an id found in both tables is treated as a
            // mass.
            if (Masses.TryGetValue(ownerHex, out Mass? mass))
            {
                memberIds.AddRange(mass.Columns.Select(c => Keys.Hex(c.Member.Value)));
                memberIds.AddRange(mass.Beams.Select(b => Keys.Hex(b.Member.Value)));
                // A framing the mass lists but that the mirror lacks adds no members.
                foreach (GeneratedFraming g in mass.Framings)
                {
                    if (Framings.TryGetValue(Keys.Hex(g.Framing.Value), out Framing? f))
                    {
                        memberIds.AddRange(f.Members.Select(m => Keys.Hex(m.Value)));
                    }
                }
                surfaceIds.AddRange(mass.Slabs.Select(s => Keys.Hex(s.Surface.Value)));
            }
            else if (Framings.TryGetValue(ownerHex, out Framing? framing))
            {
                memberIds.AddRange(framing.Members.Select(m => Keys.Hex(m.Value)));
            }
            else
            {
                // Null means the id is neither a mass nor a framing; an owner with no dependents
                // instead yields two empty lists.
                return null;
            }
            var members = new List<MemberSpec>();
            // Distinct keeps one spec per member, for example a member listed both as a beam and
            // inside one of the mass's framings.
            foreach (string id in memberIds.Distinct())
            {
                // A member is skipped when its row is missing, when it has fewer than two
                // vertices, or when either end node is missing. A three-vertex member A, B, C
                // becomes one spec from A to C.
                if (Members.TryGetValue(id, out LineMember? m) && Ends(m) is (string a, string b)
                    && NodePositionM(a) is Vec3d from && NodePositionM(b) is Vec3d to)
                {
                    // The minimum kind the model row implies (PROTOCOL.md §1.5).
                    members.Add(new MemberSpec("app:" + id, from, to, Wire.MemberKindOf(m.Type), null) { AppId = id });
                }
            }
            // Surface specs use every vertex as a corner, not just the ends.
            var surfaces = new List<SurfaceSpec>();
            foreach (string id in surfaceIds.Distinct())
            {
                if (!Surfaces.TryGetValue(id, out SurfaceMember? s))
                {
                    continue;
                }
                List<Vec3d?> corners = s.Vertices.Select(v => NodePositionM(Keys.Hex(v.Value))).ToList();
                // One missing corner node drops the whole surface, so the outline never has gaps.
                if (corners.Any(c => c == null))
                {
                    continue;
                }
                // Opening outlines come straight from the row's own points in millimetres, not
                // from nodes, and each point is divided by 1000 the same way PositionM does it.
                var openings = s.Openings.Select(o =>
                    (IReadOnlyList<Vec3d>)o.Outline.Select(p => new Vec3d(p.X / 1000d, p.Y / 1000d, p.Z / 1000d)).ToList()).ToList();
                // The kind the model row implies (PROTOCOL.md §1.8, §1.9).
                SurfaceKind kind = Wire.SurfaceKindOf(s.Type);
                // PROTOCOL.md §1.7's outline style and opening shapes, wire-
                // named as §1.11.1 keys them.
                surfaces.Add(new SurfaceSpec(
                    "app:" + id,
                    corners.Select(c => c!.Value).ToList(),
                    kind,
                    null,
                    openings)
                {
                    AppId = id,
                    Ellipse = Wire.IsEllipse(s.OutlineStyle),
                    EllipseOpenings = Wire.EllipseOpenings(s.Openings),
                });
            }
            // Both lists keep the first-seen order of the distinct ids.
            return (members, surfaces);
        }
    }

    /// <summary>A combination's name, for the apply cursor's text.</summary>
    public string? CombinationName(string hex)
    {
        lock (_lock)
        {
            // Returns null when the id is not a combination, including when it is a plain load
            // case.
            return Combinations.TryGetValue(hex, out LoadCombination? c) ? c.Name : null;
        }
    }
}
