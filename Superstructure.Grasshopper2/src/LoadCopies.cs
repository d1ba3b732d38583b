using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Collects copied loads as they arrive and later puts them into their definitions, once per distinct form
/// under each key.
/// </summary>
/// <remarks>
/// Copies are buffered rather than applied as they arrive, so that all the copies under one key can be
/// compared with each other and with what the definition already holds under that key.
/// </remarks>
internal sealed class LoadCopies
{
    private readonly List<(Definition Def, string Key, object Load)> _arrived = new();
    private readonly Dictionary<ModelVersion, Dictionary<string, object>> _held = new();

    public void Add(Definition def, string key, object load)
    {
        _arrived.Add((def, key, load));
    }

    /// <summary>
    /// Puts every buffered copy into its definition, grouped by definition and key, with repeats dropped.
    /// </summary>
    public void Put(OwnRows own)
    {
        // Grouping on the definition and key pair means equal keys in different definitions are
        // deduplicated separately.
        foreach (var bucket in _arrived.GroupBy(c => (c.Def, c.Key)))
        {
            var distinct = new List<object>();
            foreach (var (_, _, load) in bucket)
            {
                // Repeats are found with SpecJson.Same rather than reference equality, so separate
                // copies of the same form collapse to one; the first arrival of each form is kept,
                // in arrival order.
                if (!distinct.Any(c => SpecJson.Same(c, load)))
                {
                    distinct.Add(load);
                }
            }

            // With two or more forms under one key, the forms that match what the model already holds under
            // that key are dropped; when every form matches, the first one stays.
            if (distinct.Count > 1 && HeldBy(distinct[0], bucket.Key.Key, own) is { } held)
            {
                // The held form is taken from the version the first distinct form came from.
                var changed = distinct.Where(c => !SpecJson.Same(c, held)).ToList();
                // When every form matches what is held, the first is still given, so the key never
                // ends up with no load.
                distinct = changed.Count > 0 ? changed : distinct.Take(1).ToList();
            }

            foreach (var load in distinct)
            {
                Give(bucket.Key.Def, load);
            }
        }

        // Clearing afterwards means a second Put gives nothing again; the held cache is kept.
        _arrived.Clear();
    }

    internal static void Give(Definition def, object load)
    {
        // A load of any other type is ignored without error.
        switch (load)
        {
            case LineLoadSpec line: def.LineLoads.Add(line); break;
            case SurfaceLineLoadSpec line: def.SurfaceLineLoads.Add(line); break;
            case MemberPointLoadSpec point: def.MemberPointLoads.Add(point); break;
            case PointLoadSpec point: def.PointLoads.Add(point); break;
            case SettlementSpec settlement: def.Settlements.Add(settlement); break;
            case AreaLoadSpec area: def.AreaLoads.Add(area); break;
            case SurfaceLoadSpec surface: def.SurfaceLoads.Add(surface); break;
        }
    }

    /// <summary>
    /// The load already held under <paramref name="key"/> in the version <paramref name="load"/> came from,
    /// if there is one.
    /// </summary>
    /// <remarks>
    /// The held loads are read once per version and remembered, keyed by their non-empty keys; the first load
    /// under a key wins.
    /// </remarks>
    private object? HeldBy(object load, string key, OwnRows own)
    {
        // A load with no origin version has nothing to compare against, so no forms are dropped
        // for it.
        if (OriginOf(load) is not { } version)
        {
            return null;
        }

        if (!_held.TryGetValue(version, out var held))
        {
            // The empty dictionary is stored before reading rows, so a version whose rows carry an
            // error is not read again and simply holds nothing.
            _held[version] = held = new Dictionary<string, object>(StringComparer.Ordinal);
            if (own.Rows(version) is { Error: null } rows)
            {
                foreach (var element in rows.Loads)
                {
                    var name = KeyOf(element);
                    if (name is { Length: > 0 })
                    {
                        // TryAdd keeps the first load under a repeated key.
                        held.TryAdd(name, element);
                    }
                }
            }
        }

        return held.GetValueOrDefault(key);
    }

    private static ModelVersion? OriginOf(object load) => load switch
    {
        LineLoadSpec load_ => load_.Origin,
        SurfaceLineLoadSpec load_ => load_.Origin,
        MemberPointLoadSpec load_ => load_.Origin,
        PointLoadSpec load_ => load_.Origin,
        SettlementSpec load_ => load_.Origin,
        AreaLoadSpec load_ => load_.Origin,
        SurfaceLoadSpec load_ => load_.Origin,
        _ => null,
    };

    private static string KeyOf(object load) => load switch
    {
        LineLoadSpec load_ => load_.Key,
        SurfaceLineLoadSpec load_ => load_.Key,
        MemberPointLoadSpec load_ => load_.Key,
        PointLoadSpec load_ => load_.Key,
        SettlementSpec load_ => load_.Key,
        AreaLoadSpec load_ => load_.Key,
        SurfaceLoadSpec load_ => load_.Key,
        _ => "",
    };
}
