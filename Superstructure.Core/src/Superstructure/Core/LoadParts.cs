using Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>
/// A load a <see cref="ModelLoad.Plan"/>, a <see cref="DrawingLoad.Plan"/> or a
/// <see cref="GradeModelLoad.Plan"/> is about to report as one whole may in fact be a split of a wire the
/// save used <see cref="MaximumLoads"/> among. This regroups such loads after the plan is otherwise
/// finished, because every one of its places is equally a place the rule has to be undone in and a place
/// untouched by it would have diverged in.
/// </summary>
internal static class LoadParts
{
    /// <summary>
    /// Joint placement is a round trip through typed millimetres, which carries it by less than thousandths
    /// of a millimetre and nothing like a whole beam segment. A thousandth of a millimetre of allowance
    /// separates those two.
    /// </summary>
    private const double SamePointM = 0.000001;

    /// <summary>Rejoin the point loads and the settlements of <paramref name="def"/> that were split into parts.</summary>
    public static void Regroup(Definition def, List<string> warnings)
    {
        // Point loads match on force, moment and case; settlements on displacement, rotation and
        // case, so a part changed in any of these is no longer treated as the whole.
        Regroup(def.PointLoads, "point load", warnings,
            l => l.Key, l => l.Whole, l => l.Point, l => l.More,
            (a, b) => a.Force == b.Force && a.Moment == b.Moment && a.Case.Key == b.Case.Key,
            (load, key, point, more) => load with { Key = key, Point = point, More = more, Whole = null });
        Regroup(def.Settlements, "settlement", warnings,
            l => l.Key, l => l.Whole, l => l.Point, l => l.More,
            (a, b) => a.DisplacementM == b.DisplacementM && a.RotationRad == b.RotationRad && a.Case.Key == b.Case.Key,
            (load, key, point, more) => load with { Key = key, Point = point, More = more, Whole = null });
    }

    /// <summary>
    /// Rejoin every run of part loads, of whatever <typeparamref name="T"/> the plan reports, into the one
    /// load it went in as, with what is left of it filling the run's place and the allowance undone, and
    /// warn once for a part that has lost the place it saw its load from. Called after whatever the plan
    /// filtered itself, so a part left outside the bounds keeps its own load rather than drawing the whole
    /// in two colours; <paramref name="key"/> is what this works the grouping from, and
    /// <paramref name="with"/> rebuilds a load with a new key, point and further points.
    /// </summary>
    private static void Regroup<T>(List<T> loads, string what, List<string> warnings,
        Func<T, string> key, Func<T, T> whole, Func<T, Vec3d?> point, Func<T, IReadOnlyList<Vec3d>?> more,
        Func<T, T, bool> sameValues, Func<T, string, Vec3d?, IReadOnlyList<Vec3d>?, T> with) where T : class
    {
        // Which parts each whole load has, and where each puts its load: part 0's position is the whole's.
        var wholes = new Dictionary<string, List<(int at, int part)>>(StringComparer.Ordinal);
        for (var at = 0; at < loads.Count; at++)
        {
            // Only keys that parse as parts are gathered; every other load passes through
            // untouched at its index.
            if (EntityKey.TryPart(key(loads[at]), out var hex, out var part))
            {
                if (!wholes.TryGetValue(hex, out var run)) wholes[hex] = run = [];
                run.Add((at, part));
            }
        }
        if (wholes.Count == 0) return;
        // The place each load is to return to, and what is lost of the wholes whose hosts let it go.
        var emit = new Dictionary<int, List<T>>();
        foreach (var (hex, run) in wholes)
        {
            // Every part's slot is emptied, and all survivors are written into the first part's
            // slot, so the run collapses to one place in the list.
            foreach (var (at, _) in run) emit[at] = [];
            var keep = run[0].at;
            // Any part may carry the whole; the first that does is used.
            var held = run.Select(r => whole(loads[r.at])).FirstOrDefault(w => w is not null);
            var placed = held is null ? null : point(held);
            if (held is null || placed is null)
            {
                // The host lost its control members, which is how the record knows about a load at all, so
                // the run has nothing left to go by.
                warnings.Add($"A {what} has lost the load it is a part of, perhaps by being internalised; left out. Wire it from Model's output again.");
                continue;
            }
            var points = new List<Vec3d> { placed.Value };
            var rest = more(held);
            if (rest is not null) points.AddRange(rest);
            var arrived = new SortedDictionary<int, T>();
            foreach (var (at, part) in run)
                if (part < points.Count) arrived.TryAdd(part, loads[at]);
            // The parts no longer where the whole puts them, or no longer carrying its values.
            bool Found(KeyValuePair<int, T> a) => !At(a.Key, a.Value);
            bool At(int i, T part) => point(part) is Vec3d w && (w - points[i]).Length <= SamePointM && sameValues(part, held);
            var pinned = arrived.Where(Found).ToList();
            // With every surviving part where the whole puts it and carrying its values, the whole
            // is restored unchanged.
            if (pinned.Count == 0) { emit[keep].Add(held); continue; }
            // The wire's two ends may themselves have left: the whole is reported once, as part 0 where it
            // still is and else from its lowest surviving part.
            var span = Enumerable.Range(0, points.Count).Where(i => !arrived.TryGetValue(i, out var part) || At(i, part)).ToList();
            var rest2 = pinned;
            if (span.Count > 0)
            {
                var added = span.Skip(1).Select(i => points[i]).ToList();
                emit[keep].Add(with(held, key(held), points[span[0]], added.Count > 0 ? added : null));
            }
            else
            {
                // A surviving part is then as good a place for the whole as any, so it is split afresh:
                // the pinned parts that are all one load are it still, and the rest are separate loads.
                var lead = pinned[0].Value;
                // Only parts sharing the lead's values and still having a point join the new
                // whole; the others keep separate keys.
                var alike = pinned.Where(c => sameValues(c.Value, lead) && point(c.Value).HasValue).ToList();
                var added = alike.Skip(1).Select(c => point(c.Value)!.Value).ToList();
                emit[keep].Add(with(lead, key(held), point(lead), added.Count > 0 ? added : null));
                rest2 = pinned.Where(c => !alike.Contains(c)).ToList();
            }
            // Every part that has carried on, to the place it now is.
            foreach (var (i, part) in rest2)
            {
                // A part that moved keeps a part key with its own index, so a later regroup still
                // recognises which wire it came from.
                emit[keep].Add(with(part, SplitKey(hex, i), point(part), null));
            }
        }
        // Laid back out, so the record writes them as it reported them and a rerun of it finds them rejoin
        // the same wholes.
        var @out = new List<T>(loads.Count);
        // Loads are rebuilt in original order, so untouched loads keep their positions relative to
        // the regrouped ones.
        for (var at = 0; at < loads.Count; at++)
            if (emit.TryGetValue(at, out var parts)) @out.AddRange(parts);
            else @out.Add(loads[at]);
        loads.Clear();
        loads.AddRange(@out);
    }

    public static string SplitKey(string hex, int index) =>
        $"part:{hex}/{index}";

    /// <summary>
    /// The wire a part key names, if it names one at all: which is how a part that is to be moved, named a
    /// second load, or whose report is to be replaced is recognised, whether it has since left the run it
    /// is split off from.
    /// </summary>
    public static bool TrySplitKey(string key, out string hex)
    {
        hex = "";
        if (!key.StartsWith("part:", StringComparison.Ordinal)) return false;
        // The search starts at 5, the length of "part:", so a slash inside the prefix cannot end
        // the hex early; an empty hex is still accepted.
        var slash = key.IndexOf('/', 5);
        if (slash < 0) return false;
        hex = key[5..slash];
        return true;
    }
}
