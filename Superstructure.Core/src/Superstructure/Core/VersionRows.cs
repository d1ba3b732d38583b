using System;
using System.Threading.Tasks;
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

// A version's rows mirror, read once and lazily, and projected into version elements.
internal sealed class VersionRows(Func<(Mirror? Mirror, string? Error)> read, Func<Mirror?>? atHand = null, Func<PropertyTables>? tables = null) : IVersionRows
{
    private readonly object _lock = new();
    private Mirror? _snapshot;
    private string? _error;
    private bool _haveRead;
    private Task? _reading;
    private VersionElements? _elements;

    public ModelVersion? Version { get; set; }

    // A read that produced no mirror is forgotten, so the next wait reads again.
    public Task Ready
    {
        get
        {
            lock (_lock)
                if (_haveRead && _snapshot is null)
                {
                    // Clearing the cached projection too makes the next read project afresh, not
                    // return the earlier failure.
                    _haveRead = false; _reading = null; _error = null; _elements = null;
                }
            return Current;
        }
    }

    // The mirror at hand when there is one; otherwise a single read on a background task.
    private Task Current
    {
        get
        {
            lock (_lock)
            {
                if (_haveRead) return Task.CompletedTask;
                if (_reading is null)
                {
                    // A mirror at hand is checked only while no read is running, so an in-flight
                    // read is never bypassed.
                    var held = atHand?.Invoke();
                    if (held is not null)
                    {
                        _snapshot = held;
                        _haveRead = true;
                        return Task.CompletedTask;
                    }
                }
                return _reading ??= Task.Run(() =>
                {
                    Mirror? mirror;
                    string? error;
                    try { (mirror, error) = read(); }
                    catch (Exception e) { error = e.Message; mirror = null; }
                    // The result is published under the same lock the getters use, so _haveRead is
                    // never seen true before the snapshot and error are set.
                    lock (_lock)
                    {
                        _snapshot = mirror;
                        _error = error;
                        _haveRead = true;
                    }
                });
            }
        }
    }

    /// <summary>
    /// Blocks the caller until the read finishes.
    /// </summary>
    public Mirror? Snapshot { get { Current.Wait(); lock (_lock) return _snapshot; } }

    // Projected once; the property tables are fetched only when the rows name catalogue sizes.
    public VersionElements? Elements
    {
        get
        {
            var rows = Snapshot;
            lock (_lock)
                if (_elements is not null) return _elements;
            // Tables are fetched outside the lock so a slow fetch does not hold up other readers;
            // two threads may both fetch, but the recheck keeps only the first projection.
            var named = rows is not null && VersionElementsOf.NamesCatalogueSizes(rows) ? Tables() : null;
            lock (_lock)
            {
                if (_elements is not null) return _elements;
                // A missing mirror yields a failed element set carrying the read error, or a fixed
                // message when there is none.
                _elements = rows is null ? VersionElements.Failed(_error ?? "the objects could not be read") : VersionElementsOf.From(rows, Version, named);
                return _elements;
            }
        }
    }

    // The property tables, or null when none are given, they report an error, or the fetch throws.
    private PropertyTables? Tables()
    {
        try
        {
            var met = tables?.Invoke();
            return met is not null && met.Error is null ? met : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public GeneratedView? Generated(string ownerHex)
    {
        var g = Snapshot?.Generated(ownerHex);
        return g is null ? null : new(g.Value.Item1, g.Value.Item2);
    }
}
