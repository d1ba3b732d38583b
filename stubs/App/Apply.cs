// Stands in for the Superstructure app's command engine: model commands applied to a Tier-1 snapshot
// (Add/Set upserts a row, Update overwrites the fields it carries, Remove drops the row), node places
// settled into nodes, and the delta between two snapshots.
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Belnoto.Sync.V1;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using static Superstructure.App.AppState;

namespace Superstructure.App;

public static class Apply
{
    public sealed record Outcome(Tier1State State, List<(Uuid Place, Uuid Node)> Placed, List<Uuid> LeftOut, List<string> Notes);

    static DofConstraint D(bool fix) => new() { Kind = fix ? DofConstraint.Types.Kind.Fixed : DofConstraint.Types.Kind.Free };
    static DofConstraints6 Six(bool u, bool v, bool w, bool rx, bool ry, bool rz) => new() { U = D(u), V = D(v), W = D(w), Rx = D(rx), Ry = D(ry), Rz = D(rz) };

    /// <summary>The app's named supports and the six directions each holds.</summary>
    public static readonly IReadOnlyList<(SupportPreset Preset, DofConstraints6 Six)> Presets =
    [
        (SupportPreset.Fixed, Six(true, true, true, true, true, true)),
        (SupportPreset.Pinned, Six(true, true, true, false, false, false)),
        (SupportPreset.RollerX, Six(false, true, true, false, false, false)),
        (SupportPreset.RollerY, Six(true, false, true, false, false, false)),
        (SupportPreset.RollerZ, Six(true, true, false, false, false, false)),
    ];

    /// <summary>The repeated tables of rows a state holds.</summary>
    static readonly FieldDescriptor[] Tables = Tier1State.Descriptor.Fields.InFieldNumberOrder()
        .Where(f => f.IsRepeated && f.FieldType == FieldType.Message).ToArray();

    /// <summary>The repeated table of a state whose rows are of a message type.</summary>
    static FieldDescriptor? TableOf(string typeName) => Tables.FirstOrDefault(f => f.MessageType.Name == typeName);

    static IList<IMessage> Rows(Tier1State s, FieldDescriptor table)
        => ((System.Collections.IList)table.Accessor.GetValue(s)).Cast<IMessage>().ToList();

    static System.Collections.IList List(IMessage m, FieldDescriptor f) => (System.Collections.IList)f.Accessor.GetValue(m);

    static string IdOf(IMessage row) => row.Descriptor.FindFieldByName("id") is { } f ? Hex(f.Accessor.GetValue(row) as Uuid) : "";

    public static Outcome Run(Tier1State before, IEnumerable<Command> commands, DefinitionRules? rules)
    {
        var s = before.Clone();
        var notes = new List<string>();
        var placed = new List<(Uuid, Uuid)>();
        var map = new Dictionary<string, Uuid>(StringComparer.Ordinal);
        foreach (var place in rules?.Places ?? new Google.Protobuf.Collections.RepeatedField<NodePlace>())
        {
            var node = Place(s, place, rules!);
            map[Hex(place.Id)] = node;
            placed.Add((place.Id.Clone(), node.Clone()));
        }
        var touchedMembers = new HashSet<string>(StringComparer.Ordinal);
        foreach (var c in commands)
        {
            if (c.PayloadCase == Command.PayloadOneofCase.None) continue;
            var payload = (IMessage)Command.Descriptor.FindFieldByNumber((int)c.PayloadCase).Accessor.GetValue(c);
            payload = payload.Descriptor.Parser.ParseFrom(payload.ToByteString());
            Remap(payload, map);
            var why = One(s, payload);
            if (why != null) notes.Add(why);
            if (payload is AddLineMember or UpdateLineMember) touchedMembers.Add(IdOf(payload));
        }
        // A support sent by its preset name holds that preset's six directions.
        foreach (var ps in rules?.SupportPresets ?? new Google.Protobuf.Collections.RepeatedField<PresetSupport>())
        {
            var six = Presets.FirstOrDefault(x => x.Preset == ps.Preset).Six ?? Presets[1].Six;
            foreach (var row in s.NodeSupports.Where(x => Hex(x.Id) == Hex(ps.Support))) row.Constraints = six.Clone();
            foreach (var row in s.SurfaceEdgeSupports.Where(x => Hex(x.Id) == Hex(ps.Support))) row.Constraints = six.Clone();
        }
        // A member whose ends came to one node is left out.
        var leftOut = new List<Uuid>();
        foreach (var m in s.LineMembers.Where(m => touchedMembers.Contains(Hex(m.Id))
            && m.Vertices.Count >= 2 && m.Vertices.Select(Hex).Distinct().Count() < 2).ToList())
        {
            s.LineMembers.Remove(m);
            leftOut.Add(m.Id);
        }
        return new Outcome(s, placed, leftOut, notes);
    }

    /// <summary>A place takes the node it inherits (moved to the place), a node already there
    /// within the snap tolerance, or a new node with the place's own id.</summary>
    static Uuid Place(Tier1State s, NodePlace place, DefinitionRules rules)
    {
        if (place.From is { } from && s.Nodes.FirstOrDefault(n => Hex(n.Id) == Hex(from)) is { } inherited)
        {
            inherited.Position = place.Position.Clone();
            return inherited.Id;
        }
        var tol = rules.SnapToleranceMm >= 0 ? rules.SnapToleranceMm : 0;
        var p = place.Position;
        var near = s.Nodes.Where(n => Hex(n.Id) != Hex(place.Id)).Select(n => (n, d: Math.Sqrt(
                Math.Pow(n.Position.X - p.X, 2) + Math.Pow(n.Position.Y - p.Y, 2) + Math.Pow(n.Position.Z - p.Z, 2))))
            .Where(x => x.d <= tol).OrderBy(x => x.d).Select(x => x.n).FirstOrDefault();
        if (near != null) return near.Id;
        var own = s.Nodes.FirstOrDefault(n => Hex(n.Id) == Hex(place.Id));
        if (own != null) own.Position = p.Clone();
        else s.Nodes.Add(new Node { Id = place.Id.Clone(), Position = p.Clone() });
        return place.Id;
    }

    /// <summary>Every uuid that names a place is turned into the node the place settled on.</summary>
    static void Remap(IMessage m, Dictionary<string, Uuid> map)
    {
        if (map.Count == 0) return;
        foreach (var f in m.Descriptor.Fields.InFieldNumberOrder())
        {
            if (f.FieldType != FieldType.Message || f.IsMap) continue;
            var value = f.Accessor.GetValue(m);
            foreach (var item in f.IsRepeated ? ((System.Collections.IEnumerable)value).Cast<object>() : value is null ? [] : [value])
            {
                if (item is Uuid u) { if (map.TryGetValue(Hex(u), out var node)) u.Value = node.Value; }
                else Remap((IMessage)item, map);
            }
        }
    }

    static string? One(Tier1State s, IMessage payload)
    {
        var name = payload.Descriptor.Name;
        var verb = new[] { "Add", "Update", "Remove", "Set" }.FirstOrDefault(v => name.StartsWith(v, StringComparison.Ordinal));
        if (verb == null) return $"{name} is not something this app applies; left out";
        var noun = name[verb.Length..];
        var id = IdOf(payload);
        if (name == nameof(SetModelSettings))
        {
            s.ModelSettings ??= new ModelSettings();
            Copy(payload, s.ModelSettings, s);
            return null;
        }
        var table = TableOf(noun);
        if (table == null)
        {
            // Set commands that change part of a row name the row by its id, in whichever table.
            if (verb != "Set" || id.Length == 0) return $"{name} is not something this app applies; left out";
            foreach (var t in Tables)
                if (Rows(s, t).FirstOrDefault(r => IdOf(r) == id) is { } hit) { Copy(payload, hit, s); return null; }
            return $"{name}: there is no row {id}";
        }
        var rows = List(s, table);
        var row = rows.Cast<IMessage>().FirstOrDefault(r => IdOf(r) == id);
        switch (verb)
        {
            case "Remove":
                if (row != null) rows.Remove(row);
                return null;
            case "Update" when row == null:
                return $"{name}: there is no row {id} to update";
            default:
                if (row == null) { row = (IMessage)Activator.CreateInstance(table.MessageType.ClrType)!; rows.Add(row); }
                Copy(payload, row, s);
                return null;
        }
    }

    /// <summary>Fields of the same name and kind are copied from a command to its row; node refs
    /// become node ids, creating the nodes they ask for.</summary>
    static void Copy(IMessage from, IMessage to, Tier1State s)
    {
        foreach (var f in from.Descriptor.Fields.InFieldNumberOrder())
        {
            var t = to.Descriptor.FindFieldByName(f.Name);
            if (t == null || t.IsRepeated != f.IsRepeated) continue;
            if (f.HasPresence && !f.IsRepeated && f.FieldType != FieldType.Message && !f.Accessor.HasValue(from)) continue;
            if (f.FieldType == FieldType.Message && f.MessageType == NodeRef.Descriptor && t.MessageType == Uuid.Descriptor)
            {
                var ids = List(to, t); ids.Clear();
                foreach (NodeRef r in List(from, f)) ids.Add(NodeOf(r, s));
                continue;
            }
            if (t.FieldType != f.FieldType || (f.FieldType == FieldType.Message && t.MessageType != f.MessageType)
                || (f.FieldType == FieldType.Enum && t.EnumType != f.EnumType)) continue;
            if (f.IsRepeated)
            {
                var dst = List(to, t); dst.Clear();
                foreach (var v in List(from, f)) dst.Add(v is IMessage m ? m.Descriptor.Parser.ParseFrom(m.ToByteString()) : v);
            }
            else
            {
                var v = f.Accessor.GetValue(from);
                t.Accessor.SetValue(to, v is IMessage m ? m.Descriptor.Parser.ParseFrom(m.ToByteString()) : v);
            }
        }
    }

    static Uuid NodeOf(NodeRef r, Tier1State s)
    {
        if (r.KindCase == NodeRef.KindOneofCase.Existing) return r.Existing.Clone();
        var c = r.Create;
        if (!s.Nodes.Any(n => Hex(n.Id) == Hex(c.Id)))
            s.Nodes.Add(new Node { Id = c.Id.Clone(), Position = c.Coord?.Clone() ?? new IntVec3() });
        return c.Id.Clone();
    }

    /// <summary>A delta laid on a state: its rows take the place of the rows of the same id, and its removed ids go.</summary>
    public static Tier1State Patch(Tier1State state, Tier1Delta delta)
    {
        var s = state.Clone();
        if (delta.Upserts.ModelSettings != null) s.ModelSettings = delta.Upserts.ModelSettings.Clone();
        foreach (var table in Tables)
        {
            var rows = List(s, table);
            foreach (IMessage r in List(delta.Upserts, table))
            {
                var copy = r.Descriptor.Parser.ParseFrom(r.ToByteString());
                var at = rows.Cast<IMessage>().ToList().FindIndex(x => IdOf(x) == IdOf(r));
                if (at >= 0) rows[at] = copy; else rows.Add(copy);
            }
            var removed = Tier1Delta.Descriptor.FindFieldByName("removed_" + table.Name);
            if (removed == null) continue;
            var gone = List(delta, removed).Cast<Uuid>().Select(Hex).ToHashSet(StringComparer.Ordinal);
            foreach (var r in rows.Cast<IMessage>().Where(r => gone.Contains(IdOf(r))).ToList()) rows.Remove(r);
        }
        return s;
    }

    /// <summary>The rows added or changed, and the ids removed, from one state to the next.</summary>
    public static Tier1Delta Diff(Tier1State before, Tier1State after)
    {
        var delta = new Tier1Delta { Upserts = new Tier1State() };
        if (after.ModelSettings != null && !after.ModelSettings.Equals(before.ModelSettings))
            delta.Upserts.ModelSettings = after.ModelSettings.Clone();
        foreach (var table in Tables)
        {
            var old = Rows(before, table).GroupBy(IdOf).ToDictionary(g => g.Key, g => g.Last(), StringComparer.Ordinal);
            var now = Rows(after, table);
            var up = List(delta.Upserts, table);
            foreach (var r in now)
                if (!old.TryGetValue(IdOf(r), out var was) || !was.Equals(r)) up.Add(r.Descriptor.Parser.ParseFrom(r.ToByteString()));
            var gone = old.Keys.Except(now.Select(IdOf), StringComparer.Ordinal).ToList();
            if (gone.Count == 0) continue;
            var removed = Tier1Delta.Descriptor.FindFieldByName("removed_" + table.Name);
            if (removed == null) continue;
            var ids = List(delta, removed);
            foreach (var g in gone) ids.Add(((Uuid)old[g].Descriptor.FindFieldByName("id").Accessor.GetValue(old[g])).Clone());
        }
        return delta;
    }
}
