using System.Collections.Concurrent;
using System.Diagnostics;
using System.Security.Cryptography;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Belnoto.Sync.V1;
using Superstructure.Contracts;
using Google.Protobuf;

namespace Superstructure.Core;

/// <summary>
/// One file's whole set of Model versions.
///
/// Any single recompute brings each option's Model to the definition as it stands now; the diff then gives just the commands for the part that changed.
///
/// Each version works on its own branch with its own parent, cache and tick. The engine matches its caches against the branch's own tick rather than against what it did last time, so a reset, a foreign change or a leftover on the branch is not glossed over.
/// </summary>

internal sealed class VersionEngine
{
    private readonly Guid _ns;
    private readonly IBranchTransport _transport;
    private readonly ISession _owner;
    private readonly Func<PropertyTables?>? _tables;

    private readonly object _lock = new();
    private readonly Dictionary<string, OptionState> _options = new(StringComparer.Ordinal);

    /// <summary>The definition's name, set by the component before it recomputes, so that every Model the file holds shares one metadata entry.</summary>
    public string DefinitionName { get; set; } = "";

    /// <summary>The latest recompute's timings, one row per version; read by the diagnostics, not used for anything else.</summary>
    public IReadOnlyList<RecomputeTiming> LastTimings { get; private set; } = Array.Empty<RecomputeTiming>();

    public VersionEngine(Guid ns, IBranchTransport transport, ISession owner,
        Func<PropertyTables?>? tables = null)
    {
        _ns = ns;
        _transport = transport;
        _owner = owner;
        _tables = tables;
    }

    /// <summary>Latched, never reset. An outer recompute that goes stale loses its computed versions and starts over, so its own completion alone cannot say whether anything was ever claimed; the component reads this to know whether it still owes a close.</summary>
    public bool BranchTaken => _branchTaken;
    private volatile bool _branchTaken;

    /// <summary>An op landed and the mirror took its tick — fired once the mirror holds the tick, so that whatever a read does after it is counted as new.</summary>
    public event Action<string, string, int>? Sequenced;

    // the versions the options currently hold, ordered by path
    public IReadOnlyList<ModelVersion> Versions
    {
        get
        {
            lock (_lock)
            {
                return _options.Values
                    .Where(o => o.Version != null)
                    .OrderBy(o => o.Path, StringComparer.Ordinal)
                    .Select(o => o.Version!)
                    .ToList();
            }
        }
    }

    // the mirror of the option that lives on the given branch
    public Mirror? MirrorOf(string branch)
    {
        lock (_lock)
        {
            return _options.Values.FirstOrDefault(o => o.Branch == branch)?.Mirror;
        }
    }

    private static readonly TimeSpan CallBound = Timeout.InfiniteTimeSpan;

    /// <summary>
    /// Removing the file from the app is part of the component being removed, and the plugin does not wait for it; so the bounds around a single recompute do not cover it, and a file that went away mid-removal would otherwise hold its branches until the session ends.
    /// </summary>
    private static readonly TimeSpan RemoveBound = Timeout.InfiniteTimeSpan;

    /// <summary>
    /// One recompute. Each version of the run brings its own branch to where it goes: the job's definition in front of the last one built, or the base if it has none. Each runs on its own branch from its own parent and its own cache.
    ///
    /// Versions compute top to bottom, so whatever a job looks like it does not depend on anything beneath it.
    /// </summary>
    public IReadOnlyList<OptionOutcome> Recompute(Guid component,
        IReadOnlyList<OptionRequest> options, RecomputeOptions settings,
        TimeSpan ackTimeout, bool blank = false)
    {
        // Branches that earlier calls could not remove are retried before any new work.
        SendRemovals(UnremovedBranches.Take(_ns));

        var outcomes = new List<OptionOutcome>();
        // equal lineages run once, however many values produced them; keyed by path, the only address in a definition that can pick two jobs out
        var asked = new HashSet<string>(StringComparer.Ordinal);
        var timings = new List<RecomputeTiming>();
        foreach (var request in options)
        {
            var path = OptionBranch.PathText(request.Path);
            // A duplicate path is skipped; only its first request runs and gives an outcome.
            if (!asked.Add(path)) continue;
            _timing = Timing.On ? new RecomputeTiming { Path = path } : null;
            outcomes.Add(RecomputeOne(component, path, request, settings, ackTimeout, blank));
            if (_timing != null) timings.Add(_timing);
        }
        _timing = null;
        LastTimings = timings;

        // A model that is no longer asked for is no longer on the canvas: its states leave, turned off before the branches do, so that only the ones still in use can stand for a version the user is looking at.
        List<OptionState> gone;
        List<string> branches;
        lock (_lock)
        {
            // Any option whose path was not asked this run is dropped, and its branch is removed
            // after the lock is released so the remote calls never hold _lock.
            gone = _options.Values.Where(o => !asked.Contains(o.Path)).ToList();
            foreach (var o in gone) _options.Remove(o.Path);
            branches = gone.Select(o => o.Branch).ToList();
        }

        SendRemovals(branches);

        return outcomes;
    }

    private OptionState Option(Guid component, string path)
    {
        lock (_lock)
        {
            if (_options.TryGetValue(path, out var o))
            {
                // The branch only covers a definition that is still in use; once the same job has come next to a different component it moves to where that component's own model goes.
                if (!OptionBranch.BelongsTo(o.Branch, component))
                    o.Branch = OptionBranch.For(DefinitionName, component, path);
                return o;
            }
            o = new OptionState(path, OptionBranch.For(DefinitionName, component, path), BindingCache.Empty(_ns));
            _options[path] = o;
            return o;
        }
    }

    /// <summary>
    /// The timing row for the recompute in flight, and the one the per-value steps add to; only set by Recompute itself, so that Recompute's direct caller stays the authority on "timings are collected now" and the rest of this class never has to pass the row around.
    /// </summary>
    private RecomputeTiming? _timing;

    private OptionOutcome RecomputeOne(Guid component, string path, OptionRequest request,
        RecomputeOptions settings, TimeSpan ackTimeout, bool blank)
    {
        var st = Option(component, path);

        // the model this definition's lineage output names, from whichever Model means it
        var parent = Lineage.Parent(request.Definition, out var lineageError);
        if (lineageError != null) return Refused(st, lineageError);
        var parentBranch = parent?.Branch ?? "";

        // Both may be empty, when there is no parent and no branch has been named yet.
        if (parentBranch == st.Branch)
            return Refused(st, "The objects come from this Model's own output; a model cannot be built on itself.");

        var notices = new List<string>();
        var staleRemoved = 0;
        var tEnsure = Stopwatch.GetTimestamp();
        // The Model's own branch, created or joined before this job reads what it consumes.
        var moved = Ensure(st, parentBranch, request.Fork, notices);
        if (moved != null) return NotSent(st, notices, "not sent: " + moved);
        if (_timing != null) _timing.EnsureMs += Timing.Since(tEnsure);

        var attempt = 0;
        while (true)
        {
            // What the producing job wrote, for the objects this Model will consume; none where there is no parent.
            Inheritance? parentCache = null;
            var tParent = Stopwatch.GetTimestamp();
            if (parent != null)
            {
                parentCache = Inheritance.Of(parent, st.Cache.Edited);
                if (parentCache.Error != null)
                    return NotSent(st, notices,
                        "not sent: the objects of " + parent.Branch + " could not be read: " + parentCache.Error);
            }
            if (_timing != null) _timing.ParentRowsMs += Timing.Since(tParent);

            var tDiff = Stopwatch.GetTimestamp();
            DiffOutcome outcome;
            ByteString tick;
            lock (st.Mirror.SyncRoot)
            {
                // Our own mirror alone learns what the branch holds, once, while this version's job has not changed
                if (!st.Recovered)
                {
                    // The cache is rebuilt from the mirror when it is empty or was saved at a tick
                    // other than the branch's head, as after a reset, a foreign write or an import
                    // from an older head; a cache saved at the current head is trusted as is.
                    if ((st.Cache.LastRows.Count == 0 && st.Cache.LastEntities.Count == 0) || st.CachedAt != st.Head)
                    {
                        // keeping the definition's own pinned objects, in case a default has been overridden
                        var g = st.Cache.Gravity;
                        st.Cache = Inheritance.Strip(
                            BindingDiff.Recover(_ns, request.Definition, st.Mirror));
                        st.Cache.Gravity = g;
                    }
                    // Set even when the cache was kept, so the check runs once per OptionState
                    // until Reset clears it.
                    st.Recovered = true;
                }

                outcome = BindingDiff.Run(_ns, request.Definition, st.Cache, st.Mirror,
                    parentCache, _tables, blank && parent == null);
                tick = st.Head;
            }
            if (_timing != null)
            {
                _timing.DiffMs += Timing.Since(tDiff);
                _timing.DiffSteps = DiffClock.Steps;
            }

            st.Last = outcome;
            outcome.Warnings.InsertRange(0, notices);

            if (outcome.Refusal != null)
                return new OptionOutcome(path, st.Branch,
                    new SubmitReport(false, outcome.Refusal, outcome.Warnings, 0, 0, 0, 0, 0, null, Array.Empty<string>()),
                    st.Version) { StaleRemoved = staleRemoved };

            // Ids the definition no longer gives any object: they are removed first, and the diff then runs again on what is left.
            if (outcome.Unclaimed.Count > 0)
            {
                var removed = RemoveStale(st, parent != null, outcome.Unclaimed, ackTimeout);
                // A removal that landed changes the branch, so the loop diffs again on the new
                // head; -1 means nothing was removed and the code falls through, which keeps the
                // loop from spinning on the same ids.
                if (removed >= 0) { staleRemoved += removed; continue; }
            }

            // Nothing to send: everything the app holds is accounted for already
            if (!outcome.Sends)
            {
                lock (st.Mirror.SyncRoot)
                {
                    outcome.Settle(null, st.Mirror);
                }
                // Cache and CachedAt move together so that the check at recovery can tell whether
                // this cache matches the head.
                st.Cache = outcome.Next;
                st.CachedAt = st.Head;
                return new OptionOutcome(path, st.Branch, SubmitReport.Nothing(outcome.Warnings),
                    Made(st, component, parent, request.Fork, request.Definition))
                    { Current = true, StaleRemoved = staleRemoved };
            }

            var ops = new SubmitCommands
            {
                SubmissionId = (ulong)(attempt + 1),
                IntentLabel = "Grasshopper: " + Describe(outcome),
                BaseTickHash = tick,
            };
            ops.Commands.AddRange(outcome.Commands);

            var sw = Stopwatch.StartNew();
            var done = _transport.Submit(st.Branch, tick, ops, outcome.Rules, ackTimeout);
            var ms = sw.Elapsed.TotalMilliseconds;

            if (_timing != null)
            {
                _timing.WriteMs += CallClock.WriteMs;
                // Ack time is the whole call minus the write time that CallClock recorded for it.
                _timing.AckMs += ms - CallClock.WriteMs;
                _timing.Bytes += CallClock.Bytes;
                _timing.Commands += outcome.Commands.Count;
            }

            // Only two stale retries are made; a third stale answer falls through and is reported
            // as an error or as whatever the transport returned.
            if (done.Stale && attempt < 2)
            {
                // the branch's tick has changed since it was joined; join it again and retry from there.
                var movedAgain = Ensure(st, parentBranch, request.Fork, notices);
                if (movedAgain != null) return NotSent(st, notices, "not sent: " + movedAgain);
                attempt++;
                continue;
            }

            var kinds = outcome.Commands.Select(c => c.PayloadCase.ToString()).ToList();
            if (done.Error.Length > 0 || done.Batch == null)
            {
                var why = done.Error.Length > 0 ? done.Error : "the app answered without confirming the change";
                return new OptionOutcome(path, st.Branch,
                    new SubmitReport(false, null, outcome.Warnings, outcome.Commands.Count, outcome.Added, outcome.Updated, outcome.Removed, ms, why, kinds),
                    st.Version) { StaleRemoved = staleRemoved };
            }

            var tLand = Stopwatch.GetTimestamp();
            Land(st, done.Batch);
            lock (st.Mirror.SyncRoot)
            {
                outcome.Settle(done, st.Mirror);
            }
            if (_timing != null) _timing.LandMs += Timing.Since(tLand);
            st.Cache = outcome.Next;
            st.CachedAt = st.Head;

            return new OptionOutcome(path, st.Branch,
                new SubmitReport(true, null, outcome.Warnings, outcome.Commands.Count, outcome.Added, outcome.Updated, outcome.Removed, ms, null, kinds),
                Made(st, component, parent, request.Fork, request.Definition))
                { Current = true, StaleRemoved = staleRemoved };
        }
    }

    /// <summary>
    /// Removes the ids the app holds that this version no longer gives an element; returns how many were removed, -1 if nothing could be removed.
    ///
    /// Without a parent version, ids that the branch this one is based on still holds are left alone.
    /// </summary>
    private int RemoveStale(OptionState st, bool onVersion,
        IReadOnlyList<(string Kind, string Id)> unclaimed, TimeSpan ackTimeout)
    {
        // Ids the app already refused once are left out, so the same purge is never resent.
        var gone = unclaimed.Where(u => !st.KeptStale.Contains(u.Id)).ToList();
        if (gone.Count == 0) return -1;

        if (!onVersion)
        {
            // Without a parent version the branch sits on another branch; ids that branch still
            // holds come from it and are not this version's to remove.
            var held = ParentRows(st);
            if (held == null) return -1;
            // Returning -1 when the parent rows can't be read keeps anything from being removed on
            // a guess.
            gone.RemoveAll(u => held.Contains(u.Id));
            if (gone.Count == 0) return -1;
        }

        ByteString tick;
        List<Command> commands;
        lock (st.Mirror.SyncRoot)
        {
            commands = BindingDiff.Purge(gone, st.Mirror);
            tick = st.Head;
        }
        if (commands.Count == 0) return -1;

        var ops = new SubmitCommands
        {
            SubmissionId = 1,
            IntentLabel = $"Grasshopper: remove {gone.Count} objects the definition no longer gives",
            BaseTickHash = tick,
        };
        ops.Commands.AddRange(commands);
        var done = _transport.Submit(st.Branch, tick, ops,
            // Removal is exact to the end: nothing snaps, and the app's own tolerance is disabled where an element had none.
            new DefinitionRules { SnapToleranceMm = -1 }, ackTimeout);
        if (done.Error.Length > 0 || done.Batch == null) return -1;
        Land(st, done.Batch);

        // An id leaves the mirror only once the app has taken it away; where the app refused it the mirror keeps it
        var kept = 0;
        lock (st.Mirror.SyncRoot)
        {
            var held = st.Mirror.RowIds();
            // what the app refused is remembered here, and never asked for again, because a retry would only ever come back the same way
            foreach (var (_, id) in gone)
                if (held.Contains(id) && st.KeptStale.Add(id)) kept += 1;
        }
        return gone.Count - kept;
    }

    /// <summary>
    /// The ids the branch this version was built on holds, read once per tick rather than once per job.
    /// </summary>
    private HashSet<string>? ParentRows(OptionState st)
    {
        // The cached set stays good while the parent's tick is unchanged; a parent that has moved
        // is read again.
        if (st.ParentRows != null && st.ParentRowsAt == st.ParentTick) return st.ParentRows;
        if (st.ParentTick.Length == 0) return null;
        var done = _transport.Fetch(st.ParentName.Length > 0 ? st.ParentName : st.Parent, st.ParentTick, CallBound);
        if (done.Error.Length > 0) return null;
        var m = new Mirror();
        m.Reset(done.State?.Snapshot ?? new Tier1State());
        st.ParentRows = m.RowIds();
        st.ParentRowsAt = st.ParentTick;
        return st.ParentRows;
    }

    /// <summary>
    /// Creates the branch if it doesn't exist, and joins it if it does; a joined branch passes its current tick so that only what came after it has to be applied.
    /// </summary>
    /// <returns>a refusal that stopped this job, or null</returns>
    private string? Ensure(OptionState st, string parentBranch, bool fork, List<string> warnings)
    {
        // A branch already joined passes its head so that only later batches come back; an empty
        // head asks for a full snapshot.
        var done = _transport.Ensure(st.Branch, parentBranch, fork, st.Joined ? st.Head : ByteString.Empty, CallBound);
        if (done.Error.Length > 0) return done.Error;

        lock (st.Mirror.SyncRoot)
        {
            // A join replaces the mirror outright; otherwise the returned batches are applied in
            // order on top of what the mirror holds.
            if (done.Join != null)
            {
                st.Mirror.Reset(done.Join.Snapshot ?? new Tier1State());
                // The reply's own head is preferred, and the snapshot's head is used when the
                // reply carries none.
                st.Head = done.Head.Length > 0 ? done.Head : done.Join.Head;
            }
            else
            {
                foreach (var b in done.Batches) Land(st, b);
                if (done.Head.Length > 0) st.Head = done.Head;
            }
            st.Joined = true;
            st.ParentTick = done.ParentTick;
            // Keyed by name as well as by tick: the same tick means different things for different parents.
            st.ParentName = done.ParentBranch;
        }

        if (done.Swapped)
        {
            var archived = done.Archived;
            warnings.Add($"Now built on {(parentBranch.Length > 0 ? parentBranch : "the base")}; the versions before stay in the app as {archived}.");
        }

        st.Parent = parentBranch;
        // Latched on the first successful Ensure and never cleared.
        _branchTaken = true;

        return null;
    }

    private void Land(OptionState st, SequencedBatch batch)
    {
        lock (st.Mirror.SyncRoot)
        {
            st.Mirror.Apply(batch.Delta ?? new Tier1Delta());
            // A batch without a tick still applies its delta, but the mirror can no longer name
            // its position; clearing Joined makes the next Ensure send an empty tick and take a
            // full snapshot.
            if (batch.Tick == null) { st.Joined = false; return; }
            // The head is the SHA-256 of the tick's serialized bytes, so the same landed tick
            // always gives the same head, and every check against st.Head or CachedAt compares
            // these hashes.
            st.Head = ByteString.CopyFrom(SHA256.HashData(batch.Tick.ToByteArray()));
            st.Joined = true;
        }
        // Raised outside the mirror lock and only after Head has moved, so a handler that reads
        // the mirror already sees the new tick.
        Sequenced?.Invoke(st.Branch, batch.Tick?.IntentLabel ?? "", batch.Tick?.Commands.Count ?? 0);
    }

    /// <summary>
    /// Each member a definition draws a line for: its key, with the id each piece of it will carry — derived here, since the app has never seen them, and the same definition gives the same ones. Members without a key are left out.
    /// </summary>
    private IReadOnlyList<DrawnMember> Drawn(Definition def)
    {
        return def.Members
            .Select(m => (Spec: m, Key: m.Key.Length > 0 ? m.Key : def.LinesByArrival ? m.At?.Key("member") ?? "" : ""))
            .Where(x => x.Key.Length > 0)
            .Select(x =>
            {
                var appId = x.Spec.AppId;
                var pieces = appId != null
                    ? new[] { new DrawnPiece(appId, 0, 1) }
                    : LineGeometry.RowFractions(x.Spec with { Key = x.Key }).Select(f =>
                        new DrawnPiece(Binding.DeriveHex(_ns, f.Key), f.A, f.B)).ToArray();
                return new DrawnMember(x.Key, pieces);
            })
            .ToList();
    }

    /// <summary>
    /// The version a run of this branch is reported as. While the branch has not moved and the settings did not change it is the same object as before, so that blocks downstream of the Model can tell a new version from the one they already had without reading anything.
    /// </summary>
    private ModelVersion Made(OptionState st, Guid component, ModelVersion? parent, bool fork, Definition def)
    {
        var settings = def.Settings;
        var tick = Keys.Hex(st.Head);
        var made = st.Version;
        // The previous object is returned only when tick, fork, settings, scale and parent all
        // match, so reference equality downstream means nothing changed.
        if (made != null && made.Tick == tick && made.Fork == fork && made.Settings == settings
            && made.MetresPerUnit == def.MetresPerUnit
            && (parent == null ? made.Parent == null : parent.SameAs(made.Parent)))
            return made;

        var head = st.Head;
        // The head is captured now, so the rows always describe this version's tick even after the
        // branch moves on.
        var rows = new VersionRows(() => SnapshotAt(st, head), () => AtHand(st, head), _tables);
        var version = new ModelVersion(_owner, st.Branch, tick, parent, component, st.Path, fork, rows)
        {
            Settings = settings,
            MetresPerUnit = def.MetresPerUnit,
            Lines = Drawn(def),
        };
        rows.Version = version;
        // Written under _lock because Versions reads Version from another thread.
        lock (_lock) st.Version = version;
        return version;
    }

    /// <summary>What the branch holds right now, if the mirror is free and still at that tick: a copy of the mirror's internal state.</summary>
    private static Mirror? AtHand(OptionState st, ByteString tick)
    {
        // TryEnter never blocks; while a recompute holds the mirror this gives null and the caller
        // falls back to fetching.
        if (!Monitor.TryEnter(st.Mirror.SyncRoot)) return null;
        try { return st.Joined && st.Head == tick ? st.Mirror.Clone() : null; }
        finally { Monitor.Exit(st.Mirror.SyncRoot); }
    }

    /// <summary>
    /// The state of the branch at a tick: a copy of the mirror while it is still at that tick, otherwise read from the app.
    /// </summary>
    private (Mirror? Mirror, string? Error) SnapshotAt(OptionState st, ByteString tick)
    {
        // A copy of the mirror is taken only while it is still at the wanted tick; otherwise the
        // state at that tick is fetched, without holding the lock.
        lock (st.Mirror.SyncRoot)
            if (st.Joined && st.Head == tick) return (st.Mirror.Clone(), null);

        var done = _transport.Fetch(st.Branch, tick, CallBound);
        if (done.Error.Length > 0) return (null, done.Error);
        var m = new Mirror();
        m.Reset(done.State?.Snapshot ?? new Tier1State());
        return (m, null);
    }

    private OptionOutcome Refused(OptionState st, string why) =>
        new(st.Path, st.Branch, new SubmitReport(false, why, Array.Empty<string>(), 0, 0, 0, 0, 0, null, Array.Empty<string>()), null);

    private static OptionOutcome NotSent(OptionState st, List<string> warnings, string why) =>
        new(st.Path, st.Branch, SubmitReport.Nothing(warnings.Append(why).ToList()), st.Version);

    private static string Describe(DiffOutcome o)
    {
        var parts = new List<string>();
        if (o.Added > 0) parts.Add($"{o.Added} added");
        if (o.Updated > 0) parts.Add($"{o.Updated} changed");
        if (o.Removed > 0) parts.Add($"{o.Removed} removed");
        return parts.Count > 0 ? string.Join(", ", parts) : $"{o.Commands.Count} commands";
    }

    private void SendRemovals(IReadOnlyList<string> branches)
    {
        var pending = branches.Where(b => b.Length > 0).ToList();
        for (var i = 0; i < pending.Count; i++)
        {
            if (_transport.Remove(pending[i], RemoveBound).Error.Length != 0)
            { UnremovedBranches.Add(_ns, pending.Skip(i)); return; }
        }
    }

    public IReadOnlyList<string> Branches
    {
        get { lock (_lock) return _options.Values.Select(o => o.Branch).Where(b => b.Length > 0).ToList(); }
    }

    /// <summary>
    /// Taking this file out of Grasshopper has to leave nothing behind on the branch app. When not connected nothing is removed and every branch is returned as still pending.
    /// </summary>
    public IReadOnlyList<string> RemoveBranches(IReadOnlyList<string> branches, bool connected)
    {
        // The options leave locally even when removal fails or there is no connection; the caller
        // gets the unremoved branches back.
        lock (_lock)
            foreach (var o in _options.Values.Where(o => branches.Contains(o.Branch)).ToList())
                _options.Remove(o.Path);

        var pending = branches.Where(b => b.Length > 0).ToList();
        if (!connected) return pending;

        for (var i = 0; i < pending.Count; i++)
            if (_transport.Remove(pending[i], RemoveBound).Error.Length > 0)
                return pending.Skip(i).ToList();
        return Array.Empty<string>();
    }

    /// <summary>
    /// After a new connection the new app knows nothing about any of these branches; each option rejoins on its next send, with its cache recovered from the new app's state.
    /// </summary>
    public void Reset()
    {
        lock (_lock)
            foreach (var o in _options.Values)
            {
                // Joined and Head are reset together under the mirror lock, so the next Ensure
                // asks for a full snapshot.
                lock (o.Mirror.SyncRoot) { o.Joined = false; o.Head = ByteString.Empty; }
                o.Recovered = false;
            }
    }

    /// <summary>
    /// What the instance has been written to the file with: one record per option.
    /// </summary>
    private sealed class CacheFile
    {
        public int Format { get; set; }
        public string Namespace { get; set; } = "";
        public Dictionary<string, OptionCache> Options { get; set; } = new();
    }

    private sealed class OptionCache
    {
        public string Branch { get; set; } = "";
        public BindingCache Cache { get; set; } = new();
        public string Head { get; set; } = "";
    }

    private const int CacheFormat = 3;

    public string ExportCache()
    {
        var file = new CacheFile { Namespace = _ns.ToString("D"), Format = CacheFormat };
        lock (_lock)
        {
            foreach (var (path, o) in _options)
                file.Options[path] = new OptionCache { Branch = o.Branch, Cache = o.Cache, Head = Keys.Hex(o.CachedAt) };
        }
        return System.Text.Json.JsonSerializer.Serialize(file);
    }

    public void ImportCache(string? blob)
    {
        if (string.IsNullOrWhiteSpace(blob)) return;
        CacheFile? file = null;
        try
        {
            file = System.Text.Json.JsonSerializer.Deserialize<CacheFile>(blob);
        }
        catch (System.Text.Json.JsonException) { /* falls through to the old format below */ }

        lock (_lock)
        {
            if (file != null && file.Format == CacheFormat)
            {
                // A cache written for another namespace is ignored entirely.
                if (!string.Equals(file.Namespace, _ns.ToString("D"), StringComparison.OrdinalIgnoreCase)) return;
                foreach (var (path, o) in file.Options)
                    if (o.Cache != null && o.Branch.Length > 0)
                    { _options[path] = new OptionState(path, o.Branch, o.Cache) { CachedAt = HeadOf(o.Head) }; _branchTaken = true; }
            }
            else
            {
                // Written by a build before each option kept its own cache: it is read as one option of its own, with no branch yet.
                var cache = BindingCache.FromJson(blob);
                if (cache == null || !string.Equals(cache.Namespace, _ns.ToString("D"), StringComparison.OrdinalIgnoreCase)) return;
                // The older single-cache format is loaded as the option at path "0".
                _options["0"] = new OptionState("0", "", cache);
            }
        }
    }

    private static ByteString HeadOf(string? hex)
    {
        // An odd-length or malformed hex head gives an empty head, which never equals a real head,
        // so the cache is recovered again.
        if (string.IsNullOrEmpty(hex) || hex.Length % 2 != 0) return ByteString.Empty;
        try { return ByteString.CopyFrom(Convert.FromHexString(hex)); }
        catch (FormatException) { return ByteString.Empty; }
    }
}
