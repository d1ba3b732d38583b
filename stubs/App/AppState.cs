// Stands in for the Superstructure app's model store: the working copy ("main"), one branch per
// Grasshopper option and one per retrieved version kept in memory, every tick by its hash, the saved
// versions and the .ssm file, opened from this machine or from the server's shared area.
using System.Security.Cryptography;
using Belnoto.Model.V1;
using Belnoto.Storage.V1;
using Belnoto.Sync.V1;
using Google.Protobuf;

namespace Superstructure.App;

public sealed class AppState
{
    public const uint LoopbackRevision = 6;
    public const string Main = "main";
    public const string NoServer = "this app works on local files only; it reaches no model server";

    public string Token { get; }
    public LaunchOptions Options { get; }
    public Tables Tables { get; }
    public readonly object Lock = new();

    /// <summary>Every state a tick hash names, on any branch.</summary>
    private readonly Dictionary<string, Tier1State> _states = new(StringComparer.Ordinal);
    private readonly Dictionary<string, Branch> _branches = new(StringComparer.Ordinal);
    public List<Saved> Revisions { get; } = new();
    /// <summary>The file the working copy was opened from; empty for a new model.</summary>
    public string SourcePath { get; private set; } = "";
    /// <summary>The server model the working copy was taken from; empty when it was not.</summary>
    public string SourceModel { get; private set; } = "";
    public ByteString PulledTick { get; private set; } = ByteString.Empty;
    private int _archived;

    public AppState(string token, LaunchOptions options, Tables tables)
    {
        Token = token; Options = options; Tables = tables;
        Open("");
    }

    public sealed record Saved(string Name, string Version, ByteString Tick, ulong TimeMs, string Author);

    public sealed class Version
    {
        public required ByteString Head;
        public required Tier1State State;
        public SequencedBatch? Batch;
    }

    public sealed class Branch
    {
        public string Name { get; }
        public string Parent { get; private set; }
        public ByteString ParentTick { get; private set; }
        /// <summary>The parent's state the branch stands on: its own changes are what its head holds beyond it.</summary>
        public Tier1State Base { get; private set; }
        public ByteString Uuid { get; } = ByteString.CopyFrom(Guid.NewGuid().ToByteArray());
        public List<Version> History { get; } = new();
        public Branch(string name, string parent, ByteString parentTick, Tier1State start, ByteString head)
        {
            Name = name; Parent = parent; ParentTick = parentTick; Base = start;
            History.Add(new Version { Head = head, State = start });
        }
        public Version Head => History[^1];

        /// <summary>The branch now stands on a parent's head.</summary>
        public void Rebase(string parent, Version on) { Parent = parent; ParentTick = on.Head; Base = on.State; }
    }

    public static string Hex(ByteString b) => Convert.ToHexString(b.ToByteArray()).ToLowerInvariant();
    public static string Hex(Uuid? u) => u == null ? "" : Hex(u.Value);

    public Branch? BranchOf(string name) => _branches.TryGetValue(name, out var b) ? b : null;
    public IEnumerable<Branch> OptionBranches => _branches.Values.Where(b => b.Name != Main);

    /// <summary>The state at a tick: the branch's head when the tick is empty.</summary>
    public Tier1State? StateAt(string branch, ByteString tick)
    {
        if (tick.IsEmpty) return BranchOf(branch)?.Head.State;
        return _states.TryGetValue(Hex(tick), out var s) ? s : null;
    }

    public EnsureResult Ensure(string name, string parent, bool fork, ByteString knownHead)
    {
        var swapped = false; var archived = "";
        if (_branches.TryGetValue(name, out var b) && fork && b.Parent != parent && name != Main)
        {
            // Built on another parent now: the old line stays, under a name of its own.
            archived = $"{name}~{++_archived}";
            _branches[archived] = b;
            _branches.Remove(name);
            swapped = true;
            b = null;
        }
        var from = parent.Length > 0 ? BranchOf(parent) : BranchOf(Main);
        if (b == null)
        {
            if (from == null) return new EnsureResult($"there is no branch \"{parent}\" to build on", null, null, swapped, archived);
            b = new Branch(name, parent, from.Head.Head, from.Head.State.Clone(), from.Head.Head);
            _branches[name] = b;
        }
        else if (!fork && name != Main && from != null
            && (b.Parent != parent || (parent.Length > 0 && from.Head.Head != b.ParentTick)))
        {
            // Following its parent: the branch's own changes go on top of the parent's head, and it is joined there.
            var next = Apply.Patch(from.Head.State, Apply.Diff(b.Base, b.Head.State));
            var diff = Apply.Diff(b.Head.State, next);
            b.Rebase(parent, from.Head);
            Land(b, next, Array.Empty<Command>(), "on " + (parent.Length > 0 ? parent : Main), diff);
            return new EnsureResult(null, b, null, swapped, archived);
        }
        var at = knownHead.IsEmpty ? -1 : b.History.FindIndex(v => v.Head == knownHead);
        return at < 0
            ? new EnsureResult(null, b, null, swapped, archived)
            : new EnsureResult(null, b, b.History.Skip(at + 1).Select(v => v.Batch!).ToList(), swapped, archived);
    }

    public sealed record EnsureResult(string? Error, Branch? Branch, List<SequencedBatch>? Batches, bool Swapped, string Archived);

    /// <summary>Lands a new state on a branch as one tick carrying its commands.</summary>
    public Version Land(Branch b, Tier1State next, IEnumerable<Command> commands, string label, Tier1Delta delta)
    {
        var tick = new TickObject
        {
            ParentHash = b.Head.Head,
            BranchUuid = b.Uuid,
            Tick = (ulong)b.History.Count,
            AuthorId = ByteString.CopyFromUtf8(Environment.UserName),
            IntentLabel = label,
        };
        tick.Commands.AddRange(commands);
        var head = ByteString.CopyFrom(SHA256.HashData(tick.ToByteArray()));
        var v = new Version { Head = head, State = next, Batch = new SequencedBatch { Tick = tick, Delta = delta } };
        b.History.Add(v);
        _states[Hex(head)] = next;
        return v;
    }

    public bool Remove(string name) => name != Main && _branches.Remove(name);

    /// <summary>A retrieved version as a branch of its own whose head it is, so a Model built on it starts there.</summary>
    public Branch Retrieved(Branch from, ByteString tick)
    {
        var name = $"{from.Name}@{Hex(tick)[..8]}";
        if (BranchOf(name) is { } b) return b;
        _branches[name] = b = new Branch(name, from.Name, tick, _states[Hex(tick)].Clone(), tick);
        // The source's changes before it come along, so it steps back as the source does.
        b.History.InsertRange(0, from.History.TakeWhile(v => v.Head != tick));
        return b;
    }

    // ---- the working copy's file -------------------------------------------------------------

    /// <summary>Opens a .ssm file (a stored Snapshot), or a new model when no file is named; a file that is not there is refused.</summary>
    public string? Open(string path)
    {
        var state = new Tier1State();
        if (path.Length > 0 && !File.Exists(path)) return $"there is no file \"{path}\"";
        if (path.Length > 0)
        {
            try { state = Snapshot.Parser.ParseFrom(File.ReadAllBytes(path)).State ?? new Tier1State(); }
            catch (Exception e) { return $"\"{path}\" is not a model file: {e.Message}"; }
        }
        foreach (var o in OptionBranches.Select(b => b.Name).ToList()) _branches.Remove(o);
        _branches[Main] = new Branch(Main, "", ByteString.Empty, new Tier1State(), ByteString.Empty);
        Revisions.Clear();
        SourcePath = path.Length > 0 ? Path.GetFullPath(path) : "";
        SourceModel = "";
        var main = _branches[Main];
        var v = Land(main, state, Array.Empty<Command>(), path.Length > 0 ? "opened " + Path.GetFileName(path) : "new model",
            Apply.Diff(new Tier1State(), state));
        PulledTick = v.Head;
        return null;
    }

    /// <summary>The server's file of a model: the server's default model when none is named.</summary>
    public static string? ServerFile(string model) => LaunchOptions.ServerModels is { } folder
        ? Path.Combine(folder, (model.Length > 0 ? model : "default") + ".ssm") : null;

    /// <summary>Takes a working copy of a model in the server's shared area.</summary>
    public string? OpenShared(string model)
    {
        if (ServerFile(model) is not { } path) return NoServer;
        if (!File.Exists(path)) return $"the server has no model \"{model}\"";
        var error = Open(path);
        if (error == null) SourceModel = Path.GetFileNameWithoutExtension(path);
        return error;
    }

    /// <summary>Reads the source file again into the working copy; whether it changed.</summary>
    public (string? Error, bool Changed) Pull()
    {
        if (SourcePath.Length == 0) return ("the model was opened from no file; there is nothing to pull", false);
        Tier1State state;
        try { state = Snapshot.Parser.ParseFrom(File.ReadAllBytes(SourcePath)).State ?? new Tier1State(); }
        catch (Exception e) { return ($"\"{SourcePath}\" could not be read: {e.Message}", false); }
        var main = _branches[Main];
        if (state.Equals(main.Head.State)) return (null, false);
        PulledTick = Land(main, state, Array.Empty<Command>(), "pulled " + Path.GetFileName(SourcePath),
            Apply.Diff(main.Head.State, state)).Head;
        return (null, true);
    }

    public static void Write(string path, Tier1State state, ByteString tick)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllBytes(path, new Snapshot { TickHash = tick, State = state }.ToByteArray());
    }

    /// <summary>A branch's version becomes the working copy's next version and is written to its file.</summary>
    public (string? Error, uint Commands) Save(string branch, ByteString tick, string name)
    {
        if (SourcePath.Length == 0) return ("the model has no file to save to; save it as a file first", 0);
        var b = BranchOf(branch);
        if (b == null) return ($"there is no branch \"{branch}\"", 0);
        var at = tick.IsEmpty ? b.History.Count - 1 : b.History.FindIndex(v => v.Head == tick);
        if (at < 0) return ($"branch \"{branch}\" has no version {Hex(tick)}", 0);
        var commands = b.History.Take(at + 1).Where(v => v.Batch != null).SelectMany(v => v.Batch!.Tick.Commands).ToList();
        var state = b.History[at].State;
        var main = _branches[Main];
        var number = Revisions.Count + 1;
        var label = name.Length > 0 ? name : $"Version {number}";
        var v = Land(main, state.Clone(), commands, "saved " + label, Apply.Diff(main.Head.State, state));
        try { Write(SourcePath, state, v.Head); }
        catch (Exception e) { return ($"\"{SourcePath}\" could not be written: {e.Message}", 0); }
        Revisions.Add(new Saved(label, "v" + number, v.Head, (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Environment.UserName));
        PulledTick = v.Head;
        return (null, (uint)commands.Count);
    }
}
