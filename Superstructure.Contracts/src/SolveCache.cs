namespace Superstructure.Contracts;

/**
 * Results the user has seen, kept across edits: dragging a bay width changes every
 * fingerprint, but toggling a load back recomputes nothing.
 *
 * The rule is two generations. Get awards every request to the fresh one, and
 * {@link Sweep} throws away only what the last pass never asked for — so at rest it
 * holds exactly the settled results, while mid-drag it keeps both sides of a
 * back-and-forth and drops only the genuinely unvisited.
 */
public sealed class SolveCache<TKey, TValue> where TKey : notnull
{
    private Dictionary<TKey, TValue> _kept = new();

    private Dictionary<TKey, TValue> _used = new();

    /** The result for <c>key</c>, taken from the kept side if it waited there, otherwise made. */
    public TValue Get(TKey key, Func<TValue> make)
    {
        // A second request in the same pass returns the same value without calling make.
        if (_used.TryGetValue(key, out var hit)) return hit;
        // Taking the entry out of the kept side moves it to the fresh one, so no key sits in both
        // and Count counts it once.
        if (!_kept.Remove(key, out hit)) hit = make();
        _used[key] = hit;
        return hit;
    }

    /** Entries across both generations — what the status line reports. */
    public int Count => _used.Count + _kept.Count;

    /** End of a pass: what this pass used waits one more pass; the rest goes. */
    public void Sweep()
    {
        // The old kept side, holding what this pass did not ask for, is dropped here.
        _kept = _used;
        _used = new();
    }
}
