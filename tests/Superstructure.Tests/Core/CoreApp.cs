using System.Collections;
using System.Security.Cryptography;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Belnoto.Storage.V1;
using Belnoto.Sync.V1;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Superstructure.Contracts;
using Superstructure.Core;
using LoadCaseKind = Superstructure.Contracts.LoadCaseKind;
using SectionCategory = Superstructure.Contracts.SectionCategory;

namespace Superstructure.Tests.Core;

/// <summary>
/// The app's side of a branch for the Core tests: branches held in memory, submitted commands applied
/// to a snapshot, a tick being the SHA-256 of the serialized TickObject.
/// </summary>
internal sealed class TestApp : IBranchTransport
{
    public static readonly DofConstraints6 PinnedSix = Six(rotationsFixed: false);
    public static readonly DofConstraints6 FixedSix = Six(rotationsFixed: true);

    private readonly Dictionary<string, (Tier1State State, ByteString Head, ulong Tick)> _branches = new();
    public int Submits { get; private set; }
    public TickObject? LastTick { get; private set; }

    /// <summary>The preset table the app tells in its welcome.</summary>
    public static void LearnPresets() => SupportPresets.Learn([
        new SupportPresetPattern { Preset = SupportPreset.Pinned, Constraints = PinnedSix },
        new SupportPresetPattern { Preset = SupportPreset.Fixed, Constraints = FixedSix }]);

    public EnsureBranchDone Ensure(string branch, string parentBranch, bool fork, ByteString knownHead, TimeSpan timeout)
    {
        var b = Branch(branch);
        return new EnsureBranchDone { Branch = branch, Head = b.Head, Join = new Welcome { Snapshot = b.State.Clone(), Head = b.Head } };
    }

    public SubmitToBranchDone Submit(string branch, ByteString baseTick, SubmitCommands submit, DefinitionRules rules, TimeSpan timeout)
    {
        var b = Branch(branch);
        if (b.Head != baseTick) return new SubmitToBranchDone { Branch = branch, Stale = true };
        Submits++;
        var (delta, placed) = Apply(b.State, submit.Commands, rules);
        var tick = new TickObject { ParentHash = b.Head, Tick = b.Tick + 1, IntentLabel = submit.IntentLabel };
        tick.Commands.AddRange(submit.Commands);
        var head = ByteString.CopyFrom(SHA256.HashData(tick.ToByteArray()));
        _branches[branch] = (b.State, head, b.Tick + 1);
        LastTick = tick;
        var done = new SubmitToBranchDone { Branch = branch, Batch = new SequencedBatch { Tick = tick, Delta = delta }, BranchCommitId = head };
        done.Placed.AddRange(placed);
        return done;
    }

    public FetchVersionDone Fetch(string branch, ByteString tick, TimeSpan timeout) =>
        new() { Branch = branch, State = new Welcome { Snapshot = Branch(branch).State.Clone() } };

    public RemoveBranchDone Remove(string branch, TimeSpan timeout) { _branches.Remove(branch); return new(); }

    private (Tier1State State, ByteString Head, ulong Tick) Branch(string name) =>
        _branches.TryGetValue(name, out var b) ? b : _branches[name] = (new Tier1State(), ByteString.Empty, 0);

    /// <summary>
    /// Applies one submission to a snapshot and gives the delta the app would send back: each place
    /// becomes a node (the model node it inherits, or a node with the place's id), and each Add, Update,
    /// Set or Remove command writes or drops the row of its kind, field by field.
    /// </summary>
    public static (Tier1Delta Delta, List<NodePlaced> Placed) Apply(Tier1State state, IEnumerable<Command> commands, DefinitionRules rules)
    {
        var delta = new Tier1Delta { Upserts = new Tier1State() };
        var placed = new List<NodePlaced>();
        var nodeOf = new Dictionary<string, Uuid>();
        foreach (var p in rules.Places)
        {
            var node = p.From ?? p.Id;
            nodeOf[Keys.Hex(p.Id.Value)] = node;
            Put(state, delta, new Node { Id = node, Position = p.Position });
            placed.Add(new NodePlaced { Place = p.Id, Node = node });
        }
        Uuid Map(Uuid u) => nodeOf.GetValueOrDefault(Keys.Hex(u.Value), u);
        foreach (var c in commands)
        {
            var payload = (IMessage)Command.Descriptor.FindFieldByNumber((int)c.PayloadCase).Accessor.GetValue(c);
            var name = payload.Descriptor.Name;
            var id = (Uuid)payload.Descriptor.FindFieldByName("id").Accessor.GetValue(payload);
            if (name.StartsWith("Remove"))
            {
                var table = Table(name["Remove".Length..]);
                Drop((IList)table.Accessor.GetValue(state), id);
                ((IList)Tier1Delta.Descriptor.FindFieldByNumber(table.FieldNumber).Accessor.GetValue(delta)).Add(id);
                continue;
            }
            var row = name.StartsWith("Set") ? Find(state, id)! : Row(state, Table(name[(name.StartsWith("Add") ? 3 : 6)..]), id);
            foreach (var pf in payload.Descriptor.Fields.InDeclarationOrder())
            {
                if (row.Descriptor.FindFieldByName(pf.Name) is not { } tf || tf.FieldType != pf.FieldType) continue;
                var value = pf.Accessor.GetValue(payload);
                if (pf.IsRepeated)
                {
                    var to = (IList)tf.Accessor.GetValue(row);
                    to.Clear();
                    foreach (var item in (IEnumerable)value)
                        to.Add(item is NodeRef r ? Map(r.Existing) : item is Uuid u ? Map(u) : item);
                }
                else if (pf.FieldType != FieldType.Message || pf.MessageType == tf.MessageType)
                    tf.Accessor.SetValue(row, value is Uuid u ? Map(u) : value);
            }
            Put(state, delta, row);
        }
        foreach (var preset in rules.SupportPresets)
            if (Find(state, preset.Support) is NodeSupport s)
                Put(state, delta, new NodeSupport(s) { Constraints = preset.Preset == SupportPreset.Fixed ? FixedSix : PinnedSix });
        return (delta, placed);
    }

    private static FieldDescriptor Table(string kind) =>
        Tier1State.Descriptor.Fields.InDeclarationOrder().First(f => f.IsRepeated && f.MessageType.Name == kind);

    private static IMessage Row(Tier1State state, FieldDescriptor table, Uuid id) =>
        ((IEnumerable)table.Accessor.GetValue(state)).Cast<IMessage>().FirstOrDefault(m => Same(m, id)) is { } found ? Copy(found)
        : (IMessage)Activator.CreateInstance(table.MessageType.ClrType)!;

    private static IMessage? Find(Tier1State state, Uuid id) =>
        Tier1State.Descriptor.Fields.InDeclarationOrder().Where(f => f.IsRepeated)
            .SelectMany(f => ((IEnumerable)f.Accessor.GetValue(state)).Cast<IMessage>()).FirstOrDefault(m => Same(m, id)) is { } found ? Copy(found) : null;

    private static IMessage Copy(IMessage m)
    {
        var copy = (IMessage)Activator.CreateInstance(m.GetType())!;
        copy.MergeFrom(m.ToByteString());
        return copy;
    }

    private static bool Same(IMessage m, Uuid id) => Equals(m.Descriptor.FindFieldByName("id")?.Accessor.GetValue(m), id);

    private static void Drop(IList rows, Uuid id)
    {
        for (var i = rows.Count - 1; i >= 0; i--)
            if (Same((IMessage)rows[i]!, id)) rows.RemoveAt(i);
    }

    private static void Put(Tier1State state, Tier1Delta delta, IMessage row)
    {
        var table = Table(row.Descriptor.Name);
        var id = (Uuid)row.Descriptor.FindFieldByName("id").Accessor.GetValue(row);
        foreach (var into in new[] { (IList)table.Accessor.GetValue(state), (IList)table.Accessor.GetValue(delta.Upserts) })
        {
            Drop(into, id);
            into.Add(Copy(row));
        }
    }

    private static DofConstraints6 Six(bool rotationsFixed)
    {
        DofConstraint Fixed() => new() { Kind = DofConstraint.Types.Kind.Fixed };
        DofConstraint Rot() => new() { Kind = rotationsFixed ? DofConstraint.Types.Kind.Fixed : DofConstraint.Types.Kind.Free };
        return new DofConstraints6 { U = Fixed(), V = Fixed(), W = Fixed(), Rx = Rot(), Ry = Rot(), Rz = Rot() };
    }
}

/// <summary>The small definition the Core tests push.</summary>
internal static class TwoSpans
{
    public static readonly SectionSpec Section =
        new("rect 200x400", null, ProfileSpec.Of(ProfileShape.Rectangle, 200, 400), DefaultSections.Steel, SectionCategory.Beam);

    /// <summary>
    /// Two line members sharing the node at (5, 0, 0), a pinned support at each free end, and a
    /// load case with a line load on the first member. <paramref name="end"/> is where the second
    /// member ends.
    /// </summary>
    public static Definition Of(Vec3d? end = null)
    {
        var def = new Definition();
        var a = new MemberSpec("m1", new Vec3d(0, 0, 0), new Vec3d(5, 0, 0), MemberKind.Beam, Section);
        def.Members.Add(a);
        def.Members.Add(new MemberSpec("m2", new Vec3d(5, 0, 0), end ?? new Vec3d(10, 0, 0), MemberKind.Beam, Section));
        def.Supports.Add(new SupportSpec("s1", new Vec3d(0, 0, 0), SupportFixity.Pinned));
        def.Supports.Add(new SupportSpec("s2", new Vec3d(10, 0, 0), SupportFixity.Pinned));
        var dead = new LoadCaseSpec("dead", "Dead", LoadCaseKind.Permanent);
        def.Cases.Add(dead);
        def.LineLoads.Add(new LineLoadSpec("q1", a, dead, new Vec3d(0, 0, -2000)));
        return def;
    }
}
