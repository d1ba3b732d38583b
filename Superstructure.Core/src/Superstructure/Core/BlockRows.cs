using Google.Protobuf;
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>
/// Block instances and definitions: read from the model into blocks and written back as rows.
/// A removed instance goes before the definitions are removed; new and renamed definitions go ahead
/// of the instances that take them.
/// </summary>
internal static class BlockRows
{
    /// <summary>A definition's blocks with their members laid out flat.</summary>
    public sealed record Resolved(
        List<BlockSpec> Instances, List<MemberSpec> Lines, List<SurfaceSpec> Surfaces,
        List<FramingSpec> Framings)
    {
        /// <summary>
        /// Loads on the blocks' members, keyed by the member's key and the load's own key, so
        /// a load always points at the member it was resolved with.
        /// </summary>
        public List<LineLoadSpec> LineLoads { get; } = new();
        public List<MemberPointLoadSpec> MemberPointLoads { get; } = new();
        public List<SurfaceLoadSpec> SurfaceLoads { get; } = new();
    }

    /// <summary>The rows of a regrouping, split where the order in the stream matters.</summary>
    public sealed class Commands
    {
        /// <summary>Instance removals, the definitions added or renamed, then the instances added or updated.</summary>
        public List<Command> Rows { get; } = new();

        /// <summary>The definitions to remove - sent after the instance rows.</summary>
        public List<Command> RemoveDefinitions { get; } = new();
    }

    /// <summary>
    /// The blocks with a key for every member: a member without a reference of its own takes the one
    /// of the single root member at the same place, else one derived from its block. Members the
    /// definition does not already carry directly are listed apart.
    /// </summary>
    public static Resolved Resolve(Definition def, List<string> warnings)
    {
        var r = new Resolved([], [], [], []);
        if (def.Blocks.Count == 0) return r;

        // The keys of the members the definition carries directly.
        var direct = new HashSet<string>(new[]
        {
            def.Members.Select(m => m.Key), def.Surfaces.Select(s => s.Key), def.Framings.Select(f => f.Key),
        }.SelectMany(k => k).Where(k => k.Length > 0), StringComparer.Ordinal);

        // Only members with no key and a known arrival place can serve as anchors; the place key
        // is what such a member is later resolved to.
        var linesByPlace = ByPlace(def.Members.Where(m => m.Key.Length == 0 && m.At is not null), m => m.Vertices, m => m.At!.Value.Key("member"));
        var surfacesByPlace = ByPlace(def.Surfaces.Where(s => s.Key.Length == 0 && s.At is not null), s => s.Vertices, s => s.At!.Value.Key("surface"));

        var seen = new HashSet<string>(StringComparer.Ordinal);
        BlockSpec Visit(BlockSpec u, string key)
        {
            // A member without a reference of its own is matched to a root member at the same place.
            // Two members at one place make no single claim; the block's own key is used.
            var rebuilt = new List<BlockMember>();
            for (var b = 0; b < u.Members.Count; b++)
            {
                switch (u.Members[b].Value)
                {
                    case MemberSpec m:
                    {
                        // Copies never match by place, since a copy would otherwise claim the root
                        // member standing where its source stands.
                        var key2 = m.AppId is null && !u.Copy && m.Key.Length == 0 ? OneAt(linesByPlace, m.Vertices) : null;
                        var refKey = m.AppId is null ? key2 ?? Blocks.MemberKey(key, u.Copy, m.Key, b) : m.Key;
                        var resolved = m with { Key = refKey, At = null };
                        // Loads carry the key of the member as resolved here.
                        if (m.AppId is null && key2 is null && !direct.Contains(refKey)) r.Lines.Add(resolved);
                        // Loads are taken only when the member keeps a derived key; an anchored
                        // member's loads stay with the root member.
                        if (key2 is null && u.Members[b].HasLoads) Loads(u.Members[b], resolved);
                        rebuilt.Add(new BlockMember(resolved, null, null, null));
                        break;
                    }
                    case SurfaceSpec s:
                    {
                        var anchored = s.AppId is null && !u.Copy && s.Key.Length == 0 ? OneAt(surfacesByPlace, s.Vertices) : null;
                        var refKey = s.AppId is null ? anchored ?? Blocks.MemberKey(key, u.Copy, s.Key, b) : s.Key;
                        var resolved = s with { Key = refKey, At = null };
                        if (s.AppId is null && anchored is null && !direct.Contains(refKey)) r.Surfaces.Add(resolved);
                        if (anchored is null && u.Members[b].HasLoads) Loads(u.Members[b], resolved);
                        rebuilt.Add(new BlockMember(null, resolved, null, null));
                        break;
                    }
                    case FramingSpec f:
                    {
                        var refKey = Blocks.MemberKey(key, u.Copy, f.Key, b);
                        // A framing has no anchor to match by: it always takes the key derived from its block.
                        var resolved = f with { Key = refKey, At = null };
                        if (!direct.Contains(refKey)) r.Framings.Add(resolved);
                        rebuilt.Add(new BlockMember(null, null, resolved, null));
                        break;
                    }
                    case BlockSpec inner:
                        var nested = Blocks.MemberKey(key, u.Copy, inner.Key, b);
                        // The nested key derives from the outer key and the member's position, so
                        // a nested block is left out when that same derived key was already
                        // visited.
                        if (!seen.Add(nested))
                            warnings.Add($"Block \"{Label(inner)}\" is in two blocks, and a block can be in one only. It is left out of the second.");
                        else
                            rebuilt.Add(new BlockMember(null, null, null, Visit(inner, nested)));
                        break;
                }
            }
            // The block is added after its members, so nested blocks come before the blocks that
            // hold them in Instances.
            var block = u with { Key = key, Members = rebuilt, At = null };
            r.Instances.Add(block);
            return block;
        }

        // A load has no anchor of its own: its key is the member's key and the load's own key.
        void Loads(BlockMember m, object member)
        {
            // The load's key joins the member key with "|", e.g. member "m1" and load "L2" give
            // "m1|L2".
            string KeyOf(string loadKey) => $"{SourceKey(member)}|{loadKey}";

            if (member is MemberSpec spec)
            {
                foreach (var l in m.LineLoads ?? []) r.LineLoads.Add(l with { Key = KeyOf(l.Key), Member = spec, At = null });
                foreach (var l in m.MemberPointLoads ?? []) r.MemberPointLoads.Add(l with { Key = KeyOf(l.Key), Member = spec, At = null });
            }
            else if (member is SurfaceSpec shell)
                foreach (var l in m.SurfaceLoads ?? []) r.SurfaceLoads.Add(l with { Key = KeyOf(l.Key), Surface = shell, At = null });
        }

        for (var n = 0; n < def.Blocks.Count; n++)
        {
            var block = def.Blocks[n];

            // One without a key is told by where it arrived, and where the same one arrives twice is one block.
            var key = block.Key;
            if (key.Length == 0)
                if (block.At is { } at) key = at.Key("block");
                else { warnings.Add($"A block (item {n}) has no key and did not say where it arrived; left out."); continue; }
            // A keyless block and a keyed block can share the seen set with nested keys, so any
            // key repeat is dropped with a warning.
            if (!seen.Add(key)) { warnings.Add($"The same block arrived twice (item {n}): used once."); continue; }
            Visit(block, key);
        }
        return r;
    }

    /// <summary>Members told by where they are: several at one place are left out of the match.</summary>
    private static Dictionary<string, List<string>> ByPlace<T>(IEnumerable<T> items,
        Func<T, IReadOnlyList<Vec3d>> vertices, Func<T, string> key)
    {
        var m = new Dictionary<string, List<string>>(StringComparer.Ordinal);
        foreach (var item in items)
        {
            // Places are matched on exact vertices, so members one rounding step apart do not
            // match.
            var pos = Vec3d.Exact(vertices(item));
            if (!m.TryGetValue(pos, out var keys)) m[pos] = keys = [];
            keys.Add(key(item));
        }
        return m;
    }

    private static string? OneAt(Dictionary<string, List<string>> byPlace, IReadOnlyList<Vec3d> vertices) =>
        byPlace.TryGetValue(Vec3d.Exact(vertices), out var keys) && keys.Count == 1 ? keys[0] : null;

    private static string Label(BlockSpec b) => b.Name ?? "block";

    /// <summary>The commands, split where order matters - see <see cref="Commands"/>.</summary>
    public static Commands Diff(IReadOnlyList<BlockSpec> blocks, Mirror mirror, BindingCache cache, BindingCache next,
        DiffOutcome o, Func<string, string> U,
        Func<MemberSpec, IReadOnlyList<string>> lineIds, Func<SurfaceSpec, string?> surfaceId, Func<FramingSpec, string?> framingId)
    {
        var cmds = new Commands();

        // Reshaped copies are taken back into their source's definition or, where that definition
        // is still used by other linked blocks, detached (see Reshaped).
        blocks = Reshaped(blocks, mirror, cache, U);

        // The model's own name of each definition is what a rename is written against;
        // the wire has one name for all of a definition's instances, so two that
        // disagree make no single claim: the first one's name is used, said once.
        var names = Names(blocks, U, o.Warnings);

        // Rows are built before any command is written, because the definitions and removals
        // depend on which blocks survive.
        var built = new List<(string Hex, BlockInstance Row)>();
        var inStream = new HashSet<string>(StringComparer.Ordinal);

        var detachedSeen = new HashSet<string>(StringComparer.Ordinal);
        foreach (var block in blocks)
        {
            var hex = U(block.Key);
            var defHex = U(Blocks.DefinitionKey(block));
            var defName = names[defHex] ?? block.Key;

            // Said once per name.
            if (block.ByTransform && detachedSeen.Add(defName))
                o.Warnings.Add($"Block \"{defName}\": a scaled or deformed copy becomes a detached block; the app links moved, rotated and mirrored copies only.");

            var row = new BlockInstance
            {
                Id = Wire.Id(hex),
                Definition = Wire.Id(U(Blocks.DefinitionKey(block))),
                Anchor = Wire.Mm(block.AnchorM),
                Detached = block.Detached,
                Orientation = Wire.Orientation(block.Orientation),
            };

            // Members that did not reach the model are counted; the block keeps the rest.
            var lost = 0;
            foreach (var member in block.Members)
            {
                switch (member.Value)
                {
                // A member written as several lines has every one of them in the block.
                case MemberSpec spec:
                    // A member with an AppId is taken as is if the model still has it; otherwise
                    // its line ids come from lineIds, and an empty result counts the member as
                    // lost.
                    var ids = spec.AppId is not null ? (mirror.Members.ContainsKey(spec.AppId) ? [spec.AppId] : (IReadOnlyList<string>)[]) : lineIds(spec);
                    if (ids.Count == 0) lost++;
                    foreach (var sid in ids) Add(AnyMemberRef.Types.Kind.Line, sid);
                    break;
                case SurfaceSpec ss:
                    var sid2 = ss.AppId is not null ? (mirror.Surfaces.ContainsKey(ss.AppId) ? ss.AppId : null) : surfaceId(ss);
                    if (sid2 is null) { lost++; break; }
                    Add(AnyMemberRef.Types.Kind.Surface, sid2);
                    break;
                case FramingSpec fr:
                    var fid = framingId(fr);
                    if (fid is not null) Add(AnyMemberRef.Types.Kind.Framing, fid);
                    else lost++;
                    break;
                case BlockSpec inner:
                    // An inner block is referenced only once it is in the stream itself.
                    var innerHex = U(inner.Key);
                    // Blocks are visited in list order, so an inner block must come earlier in the
                    // list than the block holding it; otherwise it counts as lost here.
                    if (inStream.Contains(innerHex)) Add(AnyMemberRef.Types.Kind.BlockInstance, innerHex);
                    else lost++;
                    break;
                }
            }
            if (lost > 0)
                o.Warnings.Add($"Block \"{defName}\": {lost} of its members did not reach the model (see the warnings above): left out of it.");
            if (row.Members.Count == 0)
                o.Warnings.Add($"Block \"{defName}\" has no member in the model; left out.");
            else
            {
                // Only a block with at least one member enters inStream and the cache, so an
                // enclosing block later in the list counts an empty inner block as lost.
                inStream.Add(hex);
                next.LastEntities[hex] = block.Key;
                built.Add((hex, row));
            }

            void Add(AnyMemberRef.Types.Kind kind, string id) => row.Members.Add(new AnyMemberRef { Kind = kind, Id = Wire.Id(id) });
        }

        // A definition is added or renamed once, for the first block that uses it.
        var claimed = new HashSet<string>(built.Select(x => Keys.Hex(x.Row.Definition.Value)), StringComparer.Ordinal);
        var liveDefs = new List<Command>();
        foreach (var block in blocks)
        {
            var defHex = U(Blocks.DefinitionKey(block));
            // Remove on the set of definitions the built rows use means each definition is handled
            // for its first block only, and a definition whose every instance was left out (no
            // member in the model) is never added or renamed.
            if (!claimed.Remove(defHex)) continue;
            next.LastEntities[defHex] = Blocks.DefinitionKey(block);
            var defName = names[defHex];
            if (!mirror.BlockDefinitions.TryGetValue(defHex, out var existing))
            {
                liveDefs.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddBlockDefinition = new AddBlockDefinition { Id = Wire.Id(defHex), Name = defName ?? "" } });
                o.Added++;
            }
            else if (defName is not null && existing.Name != defName)
            {
                liveDefs.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateBlockDefinition = new UpdateBlockDefinition { Id = Wire.Id(defHex), Name = defName } });
                o.Updated++;
            }
        }

        // Instances the stream no longer holds are removed first; ones it never wrote are reported.
        var removedInstances = new HashSet<string>(StringComparer.Ordinal);
        // Only instances whose keys pass Keys.IsOurs are considered; an instance of ours that the
        // previous cache never recorded is reported as unclaimed rather than removed.
        foreach (var hex in mirror.BlockInstances.Keys)
            if (!inStream.Contains(hex) && Keys.IsOurs(hex))
                if (!cache.LastEntities.ContainsKey(hex)) o.Unclaimed.Add(("block", hex));
                else
                {
                    cmds.Rows.Add(new Command { Id = Wire.Id(Keys.Uuid7()), RemoveBlockInstance = new RemoveBlockInstance { Id = Wire.Id(hex) } });
                    removedInstances.Add(hex);
                    o.Removed++;
                }

        // The definitions go ahead of the instances that take them.
        cmds.Rows.AddRange(liveDefs);

        foreach (var (hex, row) in built)
            if (!mirror.BlockInstances.TryGetValue(hex, out var before) || !Same(before, row))
            {
                if (before is null)
                {
                    var add = new AddBlockInstance { Id = row.Id, Definition = row.Definition, Anchor = row.Anchor, Detached = row.Detached, Orientation = row.Orientation };
                    add.Members.AddRange(row.Members);
                    cmds.Rows.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddBlockInstance = add });
                    o.Added++;
                }
                else
                {
                    // An update always carries an orientation: a row read back without one is
                    // written as the identity turn.
                    var update = new UpdateBlockInstance { Id = row.Id, Definition = row.Definition, Anchor = row.Anchor, Detached = row.Detached, Orientation = row.Orientation ?? Wire.Turn(BlockAxes.Identity) };
                    update.Members.AddRange(row.Members);
                    cmds.Rows.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateBlockInstance = update });
                    o.Updated++;
                }
            }

        var builtDefs = new HashSet<string>(built.Select(x => Keys.Hex(x.Row.Definition.Value)), StringComparer.Ordinal);
        // A definition is kept while any built instance still takes it; one of ours that no built
        // row takes is removed only if the previous cache knew it, and is recorded in Removing
        // with its model name and last source key.
        foreach (var (hex, def) in mirror.BlockDefinitions)
            if (!builtDefs.Contains(hex) && Keys.IsOurs(hex))
                if (!cache.LastEntities.TryGetValue(hex, out var lastKey)) o.Unclaimed.Add(("block definition", hex));
                else
                {
                    // These go to RemoveDefinitions, not Rows, so the caller can send them after
                    // every instance removal and update that stops taking the definition.
                    cmds.RemoveDefinitions.Add(new Command { Id = Wire.Id(Keys.Uuid7()), RemoveBlockDefinition = new RemoveBlockDefinition { Id = Wire.Id(hex) } });
                    o.Removing[hex] = ("block definition", def.Name, lastKey);
                    o.Removed++;
                }
        return cmds;
    }

    /// <summary>
    /// The one name a definition is written under: its instances' names; two disagreeing make
    /// no single claim, the first is used and said once.
    /// </summary>
    private static Dictionary<string, string?> Names(IReadOnlyList<BlockSpec> blocks, Func<string, string> U, List<string>? warnings)
    {
        var names = new Dictionary<string, string?>(StringComparer.Ordinal);
        foreach (var b in blocks)
        {
            var defHex = U(Blocks.DefinitionKey(b));
            // The first block of a definition sets its name; a later name only fills in where the
            // earlier ones were null, and a differing non-null name only warns.
            if (!names.TryGetValue(defHex, out var chosen)) { names[defHex] = b.Name; continue; }
            if (chosen is null) { names[defHex] = b.Name; continue; }
            if (b.Name is not null && b.Name != chosen)
                warnings?.Add($"Blocks of one definition are named \"{chosen}\" and \"{b.Name}\": \"{chosen}\" is used.");
        }
        return names;
    }

    /// <summary>
    /// Blocks that arrived as reshaped copies of another definition. Where that definition is
    /// still used by a linked block of the batch, or by a linked instance in the model that this
    /// stream did not write, the copy is detached under its own name; otherwise it is taken back
    /// into that definition.
    /// </summary>
    private static IReadOnlyList<BlockSpec> Reshaped(IReadOnlyList<BlockSpec> blocks, Mirror mirror, BindingCache cache, Func<string, string> U)
    {
        if (!blocks.Any(b => b.ReshapedFrom is not null)) return blocks;

        // The model's instances that are in this batch are judged by the batch, not by the model.
        var inBatch = new HashSet<string>(blocks.Select(b => U(b.Key)), StringComparer.Ordinal);
        // Names are taken as if every linked copy were already back in its source definition, so a
        // detached copy can fall back on the name its source has in the batch.
        var before = Names(blocks.Select(b => b.ReshapedFrom is null || b.Detached ? b : b with { DefinitionKey = b.ReshapedFrom }).ToList(), U, null);
        var decided = new Dictionary<string, bool>(StringComparer.Ordinal);
        bool Reshaped(string from)            // the definition's source instance
        {
            var hex = U(from);
            // Another linked block of the batch still uses the definition.
            if (blocks.Any(b => b.ReshapedFrom is null && !b.Detached && U(Blocks.DefinitionKey(b)) == hex)) return true;
            // Or a linked instance of it in the model, outside the batch, that this stream did not write.
            return mirror.BlockInstances.Any(kv => !inBatch.Contains(kv.Key) && !kv.Value.Detached &&
                Keys.Hex(kv.Value.Definition?.Value ?? ByteString.Empty) == hex &&
                (!Keys.IsOurs(kv.Key) || !cache.LastEntities.ContainsKey(kv.Key)));
        }
        return blocks.Select(b =>
        {
            var from = b.ReshapedFrom;
            if (from is null || b.Detached) return b; // never different from what arrived

            // The decision is cached per source, so every copy of one source is either taken back
            // or detached together.
            if (!decided.TryGetValue(from, out var gone)) decided[from] = gone = Reshaped(from);
            // Nothing else still uses the source definition linked, so the copy rejoins it.
            if (!gone) return b with { DefinitionKey = from };
            // A detached copy keeps its own name, else the definition's name in the batch, else the model's.
            var name = b.Name ?? before[U(from)] ?? mirror.BlockDefinitions.GetValueOrDefault(U(from))?.Name;
            // A copy with no name of its own, in the batch or in the model, stays without a name.
            return b with { Detached = true, Name = name is not null ? Blocks.DetachedName(name) : null };
        }).ToList();
    }

    private static bool Same(BlockInstance have, BlockInstance want)
    {
        if (!Wire.SameUuid(have.Definition, want.Definition) || have.Detached != want.Detached
            || !Wire.SameIntVec(have.Anchor, want.Anchor) || !Wire.SameOrientation(have.Orientation, want.Orientation)
            || have.Members.Count != want.Members.Count) return false;
        // Members are compared in order: the same members in another order count as a change and
        // bring an update.
        return have.Members.Zip(want.Members).All(p => p.First.Kind == p.Second.Kind && Wire.SameUuid(p.First.Id, p.Second.Id));
    }

    /// <summary>Superstructure instances the block source no longer names.</summary>
    public static IEnumerable<Command> PurgeInstances(IReadOnlyList<(string Kind, string Key)> rows, Mirror mirror) =>
        rows.Where(o => o.Kind == "block" && mirror.BlockInstances.ContainsKey(o.Key))
            .Select(o => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveBlockInstance = new RemoveBlockInstance { Id = Wire.Id(o.Key) } })
            .ToList();

    /// <summary>Superstructure definitions the source no longer names.</summary>
    public static List<Command> PurgeDefinitions(IReadOnlyList<(string Kind, string Key)> rows, Mirror mirror) =>
        rows.Where(o => o.Kind == "block definition" && mirror.BlockDefinitions.ContainsKey(o.Key))
            .Select(o => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveBlockDefinition = new RemoveBlockDefinition { Id = Wire.Id(o.Key) } })
            .ToList();

    /// <summary>Restore the block bindings a loaded file's embedded stream proves.</summary>
    public static void Recover(BindingCache cache, IEnumerable<BlockSpec> blocks, Mirror mirror, Func<string, string> U)
    {
        foreach (var b in blocks)
        {
            // A binding is restored only where the model still holds the row, so a recovered cache
            // never claims what the model lacks.
            if (mirror.BlockInstances.ContainsKey(U(b.Key))) cache.LastEntities[U(b.Key)] = b.Key;
            foreach (var k in new[] { Blocks.DefinitionKey(b), b.ReshapedFrom }.OfType<string>())
                if (mirror.BlockDefinitions.ContainsKey(U(k))) cache.LastEntities[U(k)] = k;
        }
    }

    /// <summary>The block instances the model holds, read back as blocks.</summary>
    public static List<BlockSpec> Read(Mirror m, IReadOnlyDictionary<string, MemberSpec> lines,
        IReadOnlyDictionary<string, SurfaceSpec> surfaces, IReadOnlyDictionary<string, FramingSpec> framings, ModelVersion origin,
        Dictionary<string, List<BlockSpec>>? floorsOfMass = null)
    {
        // What is already told: an instance inside another comes in with it, and what a mass owns is
        // told as that mass - so a root-level generated floor block would come in twice.
        var owned = new HashSet<string>(StringComparer.Ordinal);
        foreach (var instance in m.BlockInstances.Values)
            foreach (var mr in instance.Members)
                if (mr.Kind == AnyMemberRef.Types.Kind.BlockInstance) owned.Add(Keys.Hex(mr.Id.Value));
        foreach (var mass in m.Masses.Values)
            foreach (var f in mass.FloorBlocks)
                if (f.Instance is not null) owned.Add(Keys.Hex(f.Instance.Value));

        // Instances in other instances: each is built once and reused where it is named.
        var built = new Dictionary<string, BlockSpec>(StringComparer.Ordinal);
        var walking = new HashSet<string>(StringComparer.Ordinal);
        // Each instance is built once and shared, so a block named inside two others is the same
        // object in both.
        BlockSpec? Build(string hex)
        {
            if (built.TryGetValue(hex, out var ready)) return ready;
            if (!m.BlockInstances.TryGetValue(hex, out var row)) return null;
            // Returning null on a revisit leaves the member out rather than recursing forever.
            if (!walking.Add(hex)) return null; // a cycle, which the model already refuses
            var members = new List<BlockMember>();
            foreach (var mr in row.Members)
            {
                var id = Keys.Hex(mr.Id.Value);
                BlockMember? child = mr.Kind switch
                {
                    AnyMemberRef.Types.Kind.Line when lines.TryGetValue(id, out var l) => new BlockMember(l, null, null, null),
                    AnyMemberRef.Types.Kind.Surface when surfaces.TryGetValue(id, out var s) => new BlockMember(null, s, null, null),
                    AnyMemberRef.Types.Kind.Framing when framings.TryGetValue(id, out var f) => new BlockMember(null, null, f, null),
                    AnyMemberRef.Types.Kind.BlockInstance => Build(id) is { } b ? new BlockMember(null, null, null, b) : null,
                    _ => null, // what that member is, is not (yet) in the load
                };
                if (child is not null) members.Add(child);
            }
            // A row without a definition gets the hex of an empty byte string as its definition
            // key.
            var def = Keys.Hex(row.Definition?.Value ?? ByteString.Empty);
            var block = new BlockSpec(EntityKey.Of(hex), members)
            {
                DefinitionKey = EntityKey.Of(def),
                Name = m.BlockDefinitions.TryGetValue(def, out var dfn) && dfn.Name.Length > 0 ? dfn.Name : null,
                AnchorM = Wire.M(row.Anchor ?? new()),
                Orientation = Wire.AxesOf(row.Orientation),
                Detached = row.Detached,
                Origin = origin,
            };
            walking.Remove(hex);
            return built[hex] = block;
        }

        var blocks = new List<BlockSpec>();
        foreach (var id in m.BlockInstances.Keys.OrderBy(k => k, StringComparer.Ordinal))
            if (!owned.Contains(id) && Build(id) is { Members.Count: > 0 } b) blocks.Add(b);

        // A mass's generated floor blocks are reported per mass and marked as generated, so
        // they and their structure stay out of the stream.
        if (floorsOfMass is not null)
            foreach (var (hex, s) in m.Masses)
                floorsOfMass[hex] = s.FloorBlocks.Select(f => f.Instance is null ? null : Build(Keys.Hex(f.Instance.Value)))
                    .OfType<BlockSpec>().Select(b => b with { Generated = true }).ToList();
        return blocks;
    }

    /// <summary>The source key of a member the core reads - loads follow it.</summary>
    internal static string SourceKey(object member) => member is MemberSpec m ? m.Key : ((SurfaceSpec)member).Key;
}
