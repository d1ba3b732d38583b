namespace Superstructure.Core;

/// <summary>
/// The hub's gate on results: a wait on a branch's round at a tick is answered once the branch
/// published that tick with the write its question lines were last asked at acknowledged, or with
/// the reason it cannot be: a newer version of the option was made, the round was rejected, or the
/// session ended.
///
/// Asks are kept per branch and per asker (<see cref="Wait"/>), so one asker's slow line never
/// holds back another's. Every write of the hub goes through <see cref="Written"/>, which returns
/// the write number; <see cref="Acked"/> records how far writes were acknowledged, and
/// <see cref="Published"/> records a branch's round and frees the waits it settles.
/// </summary>
internal sealed class ResultWaits
{
    private static long Since(
        (string First, Dictionary<Guid, (string Question, long Answered)> Asked) asked, Guid? asker)
    {
        // Without an asker the wait needs every line asked of the branch, so it takes the latest
        // stamp of all of them. For example, lines answered at writes 3, 5 and 7 give a need of 7.
        if (asker is not { } guid)
            return asked.Asked.Count is 0 ? 0 : asked.Asked.Values.Max(x => x.Answered);
        // An asker needs both the session-wide line and its own, so it takes the later of the two.
        // For example, a shared line at 3 and its own at 5 give 5. With neither present the need
        // is 0.
        var own = asked.Asked.TryGetValue(ResultWants.SessionAsker, out var shared) ? shared.Answered : 0;

        return asked.Asked.TryGetValue(guid, out var these) is false
            ? own
            : Math.Max(own, these.Answered);
    }

    private readonly Dictionary<string, (
        string First, Dictionary<Guid, (string Question, long Answered)> Asked)> _asked =
        new(StringComparer.Ordinal);

    private readonly Dictionary<string, (string Tick, long Acked, long Written)
    > _published = new(StringComparer.Ordinal);

    private readonly Dictionary<string, (string Tick, string Reason)> _failed = new(StringComparer.Ordinal);
    private readonly List<Waiter> _waiters = [];
    private sealed class Waiter
    {
        public required string Branch;
        public required string Tick;
        public Guid? Asker;
        public long Need;
        public bool Nudged;
        public readonly TaskCompletionSource<string?> Done = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    private long _written;
    private long _acked;

    private readonly object _lock = new();

    /// <summary>
    /// The hub wrote a pass; `branches` maps each branch to the first tick it was made with and
    /// the question line asked of it per asker. A changed line is stamped with this write; a branch
    /// made anew or with changed lines drops its rejection; waits on a version no longer current
    /// are answered with the reason, and the others are raised to the write they now need.
    /// Returns the number of this write.
    /// </summary>
    public long Written(IReadOnlyDictionary<string, (string First, IReadOnlyDictionary<Guid, string> Asked)> branches)
    {
        List<(Waiter Waiter, string Reason)> stranded = [];
        long gen;

        lock (_lock)
        {
            gen = ++_written;
            foreach ((var branch, (var first, var asks)) in branches)
            {
                // A new first tick means a new version of the option. All old lines are dropped
                // and every current line is stamped with this write.
                var made = !_asked.TryGetValue(branch, out var prior) || prior.First != first;
                var known = made ? new Dictionary<Guid, (string Question, long Answered)>() : prior.Asked;
                var changed = made;
                foreach ((var asker, var question) in asks)
                {
                    if (known.TryGetValue(asker, out var seen) && seen.Question == question)
                        continue;

                    known[asker] = (question, gen);
                    changed = true;
                }

                // Askers that no longer ask of the branch are dropped. Their old stamps then no
                // longer raise anyone's need.
                foreach (var gone in known.Keys.Where(k => !asks.ContainsKey(k)).ToList())
                    known.Remove(gone);

                _asked[branch] = (first, known);

                // A rejection stands only until the branch is made anew or its questions change.
                // After that the next round may settle the waits.
                if (changed)
                    _failed.Remove(branch);
            }

            // Branches not written in this pass are forgotten. Their waiters are stranded just
            // below.
            foreach (var gone in _asked.Keys.Where(b => !branches.ContainsKey(b)).ToList())
                _asked.Remove(gone);

            foreach (var waiter in _waiters)
                if (_asked.TryGetValue(waiter.Branch, out var asked) is false || asked.First != waiter.Tick)
                    stranded.Add((waiter, "a newer version of this option was made; this one is not solved"));
                else
                {
                    // A nudged waiter was seen in Acked behind a round built after its need was
                    // written but before that need was acknowledged. Publishing that tick again
                    // cannot free it, so it now needs this newer write. Otherwise the need only
                    // grows, so a re-asked line never lowers it.
                    waiter.Need = waiter.Nudged
                        ? gen
                        : Math.Max(waiter.Need, Since(asked, waiter.Asker));

                    // A nudge counts for one write only. Later writes raise the need by the usual
                    // rule.
                    waiter.Nudged = false;
                }

            foreach ((var waiter, _) in stranded)
                _waiters.Remove(waiter);
        }

        // Tasks are completed outside the lock. Done runs continuations asynchronously, so no
        // awaiting code runs while the lock is held or inline with the caller.
        foreach ((var waiter, var reason) in stranded)
            waiter.Done.TrySetResult(reason);

        return gen;
    }

    /// <summary>
    /// Writes up to `gen` were acknowledged: `true` when some wait needing no more than them is on
    /// a branch whose current round was published after its need was written but before that need
    /// was acknowledged; such waits are nudged to need the next write.
    /// </summary>
    public bool Acked(long gen)
    {
        lock (_lock)
        {
            _acked = Math.Max(_acked, gen);

            var behind = false;
            foreach (var waiter in _waiters)
                if (waiter is {
                        Need    : var need,
                        Branch  : var branch,
                        Tick    : var tick
                    } && need <= gen)
                    if (_published.TryGetValue(branch, out var at) && at.Tick == tick && at is
                        {
                            Acked  : var acked,
                            Written: var written
                        } && acked < need && written >= need)
                    {
                        waiter.Nudged = true;
                        behind = true;
                    }

            return behind;
        }
    }

    /// <summary>
    /// `branch` published its round at `tick`, covering the writes acknowledged so far, or the one
    /// numbered `builtFor` when given; frees every wait on that round it settles.
    /// </summary>
    public void Published(string branch, string tick, long builtFor = 0)
    {
        List<Waiter> freed;

        lock (_lock)
        {
            (var acked, var written) = builtFor <= 0
                ? (_acked, _written)
                : (builtFor, builtFor);

            _published[branch] = (tick, acked, written);

            // Only a rejection of this same tick is cleared. A rejection of another tick stays.
            if (_failed.TryGetValue(branch, out var old) && old.Tick == tick)
                _failed.Remove(branch);

            freed =
            [
                .. _waiters.Where(w
                    => w.Branch == branch
                    && w.Tick == tick
                    && acked >= w.Need)
            ];

            foreach (var waiter in freed)
                _waiters.Remove(waiter);
        }

        foreach (var waiter in freed)
            waiter.Done.TrySetResult(null);
    }

    /// <summary>
    /// Waits on <paramref name="branch"/>'s round at <paramref name="tick"/> as asked by
    /// <paramref name="asker"/>: <c>null</c> once that round is published covering the write the
    /// asker's line was last asked at; otherwise the reason it cannot be, e.g. a newer version,
    /// a rejection (<see cref="Failed"/>) or the session's end (<see cref="Ended"/>).
    /// </summary>
    public Task<string?> Wait(string branch, string tick, Guid? asker = null)
    {
        lock (_lock)
        {
            _published.TryGetValue(branch, out var published);
            // For a branch never published, the default entry has a null Tick, so current is
            // false.
            var current = published.Tick == tick;

            // A published round with no matching asks answers at once, because nothing remains to
            // wait for. Otherwise the reply depends on whether the branch exists in another
            // version.
            if (_asked.TryGetValue(branch, out var asked) is false || asked.First != tick)
                return Task.FromResult(
                    current
                        ? null
                        : _asked.ContainsKey(branch)
                            ? "a newer version of this option was made; this one is not solved"
                            : "this model has no results of its own: results are for the models that Model outputs");

            var need = Since(asked, asker);

            if (current && published.Acked >= need)
                return Task.FromResult<string?>(null);

            // A stored rejection of this tick answers a late wait immediately, without queueing
            // it.
            if (_failed.TryGetValue(branch, out var failed) && failed.Tick == tick)
                return Task.FromResult(failed.Reason);

            var waiter = new Waiter
            {
                Branch = branch,
                Tick   = tick,
                Need   = need,
                Asker  = asker,
            };

            _waiters.Add(waiter);

            return waiter.Done.Task;
        }
    }

    /// <summary>A round of <paramref name="branch"/> was rejected: its waits are answered with the reason.</summary>
    public void Failed(string branch, string tick, string reason)
    {
        List<Waiter> failed;

        lock (_lock)
        {
            // The reason is kept so that waits arriving afterwards on this tick get it too.
            _failed[branch] = (tick, reason);

            failed =
            [
                .. _waiters
                    .Where(w => w.Branch == branch && w.Tick == tick)
            ];

            foreach (var waiter in failed)
                _waiters.Remove(waiter);
        }

        foreach (var waiter in failed)
            waiter.Done.TrySetResult(reason);
    }

    /// <summary>The session went away before every ask was answered.</summary>
    public void Ended(string why)
    {
        List<Waiter> waiters;

        lock (_lock)
        {
            // The waiters are copied before clearing, so they can be answered outside the lock.
            // All state resets, and the next write starts fresh while the write count carries on.
            waiters = [..
                _waiters
            ];

            _waiters.Clear();
            _asked.Clear();
            _published.Clear();
            _failed.Clear();
        }

        foreach (var waiter in waiters)
            waiter.Done.TrySetResult(why);
    }
}
