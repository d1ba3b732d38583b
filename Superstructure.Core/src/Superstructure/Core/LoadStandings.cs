using System.Text.RegularExpressions;
using Belnoto.Loopback.V1;
using Belnoto.Sync.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

// What the server has told about load standing, in the two shapes it comes in: the standing told for a
// version, and the standing carried along with a result set. Each is kept per branch for the last few
// ticks. Waiters on a tick are released when that tick is told, or as not-told when another tick of the
// same branch is asked for or the table is cleared.
internal sealed class LoadStandings
{
    /// <summary>Shortens the 32-digit hex ids in text to their last eight digits.</summary>
    internal static string Labelled(string text) =>
        HexId.Replace(text, m => m.Value[^8..]);

    private static LoadNotice Decode(ResultNotice n) => new(
        n.Severity == ResultNoticeSeverity.Error ? NoticeSeverity.Error : NoticeSeverity.Warning,
        Labelled(n.Text),
        n.Load is { Value.Length: > 0 } ? Keys.Hex(n.Load.Value) : null);

    public void Told(VersionLoadStanding m)
    {
        string tick = Keys.Hex(m.TickHash);
        var ready = new List<TaskCompletionSource<bool>>();
        lock (_lock)
        {
            var v = new Version { Tick = tick };
            foreach (var c in m.Cases)
                v.Cases[c.LoadCase is not null ? Keys.Hex(c.LoadCase.Value) : ""]
                    = (c.Name, c.Notices.Select(Decode).ToList());
            Keep(_told, m.Branch, v);
            var won = _waiters.Where(w => w.Branch == m.Branch && w.Tick == tick).ToList();
            foreach (var w in won) _waiters.Remove(w);
            ready = won.Select(w => w.Task).ToList();
        }
        // Waiters are released outside the lock, so continuations never run while it is held.
        foreach (var t in ready) t.TrySetResult(true);
    }

    public void Carried(string branch, string tick, ResultSet set,
        IEnumerable<ResultNotice>? solveNotices = null)
    {
        lock (_lock)
        {
            // Result sets for one tick merge into one row, each set filling in its own load case.
            if (!At(_carried, branch, tick, out var v)) Keep(_carried, branch, v = new Version { Tick = tick });
            string id = set.LoadCase is not null ? Keys.Hex(set.LoadCase.Value) : "";
            // A carried case has no name, so Of names it by its short id unless the case list
            // gives one.
            v.Cases[id] = ("", set.Notices.Select(Decode).ToList());
            // A refusal counts only when the case is refused and its text is not empty.
            string? refusal = set.CaseStatus == ResultCaseStatus.Refused && set.Refusal.Length > 0
                ? Labelled(set.Refusal) : null;
            v.Solved[id] = (refusal, set.Caveats.Select(Labelled).ToList());
            // Solve notices are taken from the first result set carried for the tick; later sets
            // leave them as they are.
            v.SolveNotices ??= (solveNotices ?? []).Select(Decode).ToList();
        }
    }

    /// <summary>The solve's standing lines on this branch at this tick: errors first, then the rest.</summary>
    public IReadOnlyList<StandingLine> Solve(string branch, string tick,
        IReadOnlyCollection<string> shown, IReadOnlyList<CaseInfo> cases)
    {
        lock (_lock)
        {
            if (!At(_carried, branch, tick, out var v)) return [];
            var place = new Dictionary<string, int>(StringComparer.Ordinal);
            // TryAdd keeps the first place of an id listed twice.
            for (int i = 0; i < cases.Count; i++) place.TryAdd(cases[i].Id, i);
            string label(string id) => place.TryGetValue(id, out int i) ? cases[i].Name : Labelled(id);
            // Shown ids follow the order of the case list; ids not in it come after, in ordinal
            // order.
            var ids = shown.OrderBy(id => place.TryGetValue(id, out int i) ? i : int.MaxValue)
                                  .ThenBy(id => id, StringComparer.Ordinal).ToList();
            var lines = new List<StandingLine>();
            foreach (string id in ids)
                if (v.Solved.TryGetValue(id, out var s) && s.Refusal is { } r)
                    lines.Add(new StandingLine(NoticeSeverity.Error, label(id), r));
            foreach (var n in v.SolveNotices ?? Array.Empty<LoadNotice>())
                lines.Add(new StandingLine(n.Severity, "", n.Text));
            foreach (string id in ids)
                if (v.Solved.TryGetValue(id, out var s))
                    lines.AddRange(s.Caveats.Select(c => new StandingLine(NoticeSeverity.Warning, label(id), c)));
            // Errors move ahead with their order kept; Distinct drops repeated lines, such as one
            // caveat from two cases.
            return lines.Where(l => l.Severity == NoticeSeverity.Error)
                        .Concat(lines.Where(l => l.Severity != NoticeSeverity.Error)).Distinct().ToList();
        }
    }

    public Task<bool> Told(string branch, string tick)
    {
        List<TaskCompletionSource<bool>> stale;
        Task<bool> t;
        lock (_lock)
        {
            if (At(_told, branch, tick, out _)) return Task.FromResult(true);
            // Asking for a new tick releases every waiter of the branch on another tick as
            // not-told.
            var passed = _waiters.Where(w => w.Branch == branch && w.Tick != tick).ToList();
            foreach (var w in passed) _waiters.Remove(w);
            stale = passed.Select(w => w.Task).ToList();
            // A tick has at most one waiter entry; a second ask for it shares the same task.
            var pending = _waiters.FirstOrDefault(w => w.Branch == branch && w.Tick == tick).Task;
            if (pending is null)
            {
                // Continuations run asynchronously, so a waiter's code never runs inside
                // TrySetResult on the releasing thread.
                pending = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                _waiters.Add((branch, tick, pending));
            }
            t = pending.Task;
        }
        foreach (var s in stale) s.TrySetResult(false);              // released for a tick that will not be told
        return t;
    }

    /// <summary>
    /// What a read at this tick waits on. Null: the tick is told. Else whatever the session asker's
    /// wait for results at that tick gives, should that come first or the tick be released as not-told.
    /// </summary>
    public Task<string?> Ready(ResultWaits waits, string branch, string tick)
    {
        var told = Told(branch, tick);
        // Only a tick already told skips the results wait; a stale or cleared release still waits
        // on results.
        return told.IsCompletedSuccessfully && told.Result
            ? Task.FromResult<string?>(null)
            : FirstOf(told, waits.Wait(branch, tick, ResultWants.SessionAsker));
    }

    private static async Task<string?> FirstOf(Task<bool> told, Task<string> results)
    {
        // Whichever finishes first, a told tick gives null without waiting on the results.
        await Task.WhenAny(told, results).ConfigureAwait(false);
        // not-told (cleared, or a stale tick) falls through to the results
        return told is { IsCompletedSuccessfully: true, Result: true } ? null : await results.ConfigureAwait(false);
    }

    /// <summary>
    /// The standing for the tick, as the view takes it: one line per given case that was told or carried,
    /// in their order, then every other case kept for the tick, named by its told name or its short id.
    /// Unknown unless the tick was told or carried.
    /// </summary>
    public LoadStanding Of(string branch, string tick, IReadOnlyList<CaseInfo> cases)
    {
        lock (_lock)
        {
            // A told row wins over a carried row for the same tick.
            if (!At(_told, branch, tick, out var v) && !At(_carried, branch, tick, out v))
                return LoadStanding.Unknown;
            var lines = new List<CaseStanding>();
            var named = new HashSet<string>(StringComparer.Ordinal);
            foreach (var c in cases)
                if (v.Cases.TryGetValue(c.Id, out var sc) && named.Add(c.Id))
                    lines.Add(new(c.Id, c.Name, sc.Notices));
            // Cases not in the given list follow in the dictionary's own order.
            foreach (var (k, sc) in v.Cases)
                if (named.Add(k)) lines.Add(new(k, sc.Name.Length > 0 ? sc.Name : Labelled(k), sc.Notices));
            return new(tick, lines);
        }
    }

    public void Clear()
    {
        List<TaskCompletionSource<bool>> waiting;
        // Every waiter is released as not-told, outside the lock.
        lock (_lock) { _told.Clear(); _carried.Clear(); waiting = _waiters.Select(w => w.Task).ToList(); _waiters.Clear(); }
        foreach (var w in waiting) w.TrySetResult(false);
    }

    private static bool At(Dictionary<string, List<Version>> table, string branch, string tick, out Version v)
    {
        v = null!;
        if (!table.TryGetValue(branch, out var rows)) return false;
        // Keep allows one row per tick, so FindLast finds at most one.
        var hit = rows.FindLast(x => x.Tick == tick);               // the row kept for this tick, if any
        if (hit is null) return false;
        v = hit;
        return true;
    }

    private static void Keep(Dictionary<string, List<Version>> table, string branch, Version v)
    {
        if (!table.TryGetValue(branch, out var rows)) table[branch] = rows = [];
        // A tick told again replaces its old row and moves to the newest place.
        rows.RemoveAll(x => x.Tick == v.Tick);
        rows.Add(v);
        // Only the newest four ticks per branch are kept; the oldest row drops first.
        if (rows.Count > KeptPerBranch) rows.RemoveAt(0);
    }

    private const int KeptPerBranch = 4;
    /// <summary>
    /// Only lowercase hex of exactly 32 digits matches; uppercase ids stay as they are.
    /// </summary>
    private static readonly Regex HexId = new(@"\b[0-9a-f]{32}\b", RegexOptions.Compiled);
    private readonly object _lock = new();

    private sealed class Version
    {
        // what was kept for one tick: the per-case notices, and the solve's refusals, caveats and notices
        public required string Tick;
        public IReadOnlyList<LoadNotice>? SolveNotices;
        public readonly Dictionary<string, (string Name, IReadOnlyList<LoadNotice> Notices)> Cases = new(StringComparer.Ordinal);
        public readonly Dictionary<string, (string? Refusal, IReadOnlyList<string> Caveats)> Solved = new(StringComparer.Ordinal);
    }

    private readonly Dictionary<string, List<Version>> _told = new(StringComparer.Ordinal);
    private readonly Dictionary<string, List<Version>> _carried = new(StringComparer.Ordinal);
    private readonly List<(string Branch, string Tick, TaskCompletionSource<bool> Task)> _waiters = [];
}
