/*
 * Traces contour lines of a per-vertex scalar over a quad mesh at every multiple of a spacing.
 * March checks the spacing, counts the levels the finite values span against a cap, then splits
 * each quad into triangles and cuts each triangle at each level it covers into one segment.
 * Crossings are keyed by the mesh edge or vertex they lie on, so neighbouring triangles produce
 * identical keys, and Join chains segments per level through those keys. Line then turns each
 * chain into interpolated 3D coordinates.
 */
using Superstructure.Contracts;

namespace Superstructure.Contracts;

public static class Isolines
{
    public const int Cap = 300;
    public const int DefaultLines = 10;

    /// <summary>
    /// Picks a round step of 1, 2, 5 or 10 times a power of ten near the span over max(10,
    /// gradientStops), or null for an empty, reversed, NaN or infinite span. The cut-offs √2, √10
    /// and √50 sit geometrically midway between those steps. Example: lo 0, hi 37, 5 stops gives
    /// unit 3.7, magnitude 1, multiple 3.7, which is between √10 and √50, so 5.
    /// </summary>
    public static double? DefaultSpacing(double lo, double hi, int gradientStops)
    {
        double span = hi - lo;
        if (!(span > 0) || double.IsInfinity(span))
        {
            return null;
        }
        double unit = span / Math.Max(DefaultLines, (double)gradientStops);
        double magnitude = Math.Pow(10.0, Math.Floor(Math.Log10(unit)));
        double multiple = unit / magnitude;
        long factor = multiple < Math.Sqrt(2.0) ? 1 : multiple < Math.Sqrt(10.0) ? 2 : multiple < Math.Sqrt(50.0) ? 5 : DefaultLines;
        // Below 1 the step is divided by a rounded power of ten, so 0.01 becomes 2 / 100 = 0.02
        // rather than a product of an inexact magnitude.
        return magnitude >= 1.0 ? factor * magnitude : factor / Math.Round(1.0 / magnitude);
    }

    /// <summary>A missing spacing is answered with the automatic one; a spacing that is not a
    /// finite number above zero is refused and answered with the automatic one too. The flag
    /// tells the one from the other.</summary>
    public static double? Spacing(double? given, double? automatic, out bool refused)
    {
        // NaN fails value > 0, so it counts as refused like zero, negatives and infinities.
        refused = given is { } value && !(value > 0 && !double.IsInfinity(value));
        return given is null || refused ? automatic : given;
    }

    /// <summary>The first and the last level a range covers, as multiples of the spacing.</summary>
    public static (long First, long Last) LevelRange(float min, float max, double spacing)
    {
        // Levels are the integers k with k·spacing inside [min, max]: min 0.3, max 2.1, spacing
        // 0.5 gives 1 to 4; a range between two multiples gives First > Last.
        long first = (long)Math.Ceiling(min / spacing);
        return (first, (long)Math.Floor(max / spacing));
    }

    /// <summary>The lines of equal value over a mesh of quads, four indices each (a repeated
    /// last index makes a triangle), marched through the triangles one by one.</summary>
    public static IsolineSet March(float[] positions, int[] faces, float[] values, double spacing, int cap = Cap)
    {
        if (!(spacing > 0) || double.IsInfinity(spacing))
        {
            return new IsolineSet([], "Spacing must be more than zero.");
        }
        if (values.Length == 0 || faces.Length == 0)
        {
            return IsolineSet.Empty;
        }

        // Non-finite values are skipped; if none are finite lo stays above hi and the result is
        // empty.
        float lo = float.PositiveInfinity, hi = float.NegativeInfinity;
        foreach (float value in values)
        {
            if (float.IsFinite(value))
            {
                lo = Math.Min(lo, value);
                hi = Math.Max(hi, value);
            }
        }
        if (lo > hi)
        {
            return IsolineSet.Empty;
        }

        var (first, last) = LevelRange(lo, hi, spacing);
        long count = last - first + 1;
        // The level count is checked before any marching so an over-fine spacing costs no
        // per-triangle work.
        if (count > cap)
        {
            return new IsolineSet([], Refusal(count, cap, spacing, "levels"));
        }
        if (count <= 0)
        {
            return IsolineSet.Empty;
        }

        var segments = new List<(long Level, Point Start, Point End)>();
        void Triangle(int a, int t, int u)
        {
            float va = values[a], vt = values[t], vu = values[u];
            if (!float.IsFinite(va) || !float.IsFinite(vt) || !float.IsFinite(vu))
            {
                return;
            }
            // Each triangle loops only over the levels its own three values cover, not the whole
            // surface range.
            var (low, high) = LevelRange(Math.Min(va, Math.Min(vt, vu)), Math.Max(va, Math.Max(vt, vu)), spacing);
            for (long level = low; level <= high; level++)
            {
                double value = level * spacing;
                Point? first = null, second = null;
                void Edge(int from, bool under, int to, bool across)
                {
                    if (under == across)
                    {
                        return;
                    }
                    var crossing = Crossing(from, to, value);
                    if (first is null) first = crossing;
                    else second = crossing;
                }
                // A vertex counts as below only when strictly less than the level; when the three
                // flags are not all equal exactly two edges change side, giving two crossings.
                bool under = va < value, above = vt < value, topmost = vu < value;
                if (under != above || above != topmost)
                {
                    first = second = null;
                    Edge(a, under, t, above);
                    Edge(t, above, u, topmost);
                    Edge(u, topmost, a, under);
                    // Both crossings share a name when the level passes exactly through one
                    // vertex, and such a single point is dropped.
                    if (first is { } the && second is { } other && the.Name != other.Name)
                    {
                        segments.Add((level, the, other));
                    }
                }
            }
        }

        Point Crossing(int from, int to, double value)
        {
            // topmost is whichever end is not below the level; if it equals the level exactly the
            // crossing is that vertex, named -1 - index so it never clashes with the non-negative
            // edge names.
            int topmost = values[from] < value ? to : from;
            if (values[topmost] == value)
            {
                return new(-1 - topmost, topmost, topmost, 0);
            }
            // Ordering the ends by index gives the same name and the same t to an edge from either
            // triangle that shares it, which Join relies on.
            var (a, b) = from < to ? (from, to) : (to, from);
            double t = (value - values[a]) / ((double)values[b] - values[a]);
            // The name packs both vertex indices into one long, the lower in the high 32 bits.
            return new((long)a << 32 | (uint)b, a, b, t);
        }

        // A trailing group shorter than four indices is ignored.
        for (int o = 0; o + 3 < faces.Length; o += 4)
        {
            int a = faces[o], t = faces[o + 1], u = faces[o + 2], v = faces[o + 3];
            Triangle(a, t, u);
            if (v != u) Triangle(a, u, v);
        }

        var lines = Join(segments, positions, spacing);
        // The line count is capped again, since one level can yield many separate pieces.
        return lines.Count > cap
            ? new IsolineSet([], Refusal(lines.Count, cap, spacing, "lines"))
            : new IsolineSet(lines);
    }

    private static string Refusal(long count, int cap, double spacing, string what) =>
        $"A spacing of {LegendText.Plain(spacing)} gives {count} {what} on this surface, more than the {cap} the component draws; none are drawn. Use a larger spacing.";

    /// <summary>
    /// Name identifies where a crossing lies; A, B and T place it at positions A + (B − A)·T, with
    /// A = B and T = 0 for a vertex.
    /// </summary>
    private readonly record struct Point(long Name, int A, int B, double T);

    /// <summary>Links the segments of each level into lines through the points they share.</summary>
    private static List<Isoline> Join(
        List<(long Level, Point Start, Point End)> segments, float[] positions, double spacing)
    {
        var lines = new List<Isoline>();
        foreach (var group in segments.GroupBy(s => s.Level).OrderBy(g => g.Key))
        {
            long level = group.First().Level;
            var list = group.ToList();
            // at maps each point name to the indices of the segments touching it; a point touched
            // an odd number of times ends an open line.
            var at = new Dictionary<long, List<int>>();
            var points = new Dictionary<long, Point>();
            for (int i = 0; i < list.Count; i++)
            {
                foreach (var p in new[] { list[i].Start, list[i].End })
                {
                    if (!at.TryGetValue(p.Name, out var s))
                    {
                        at[p.Name] = s = [];
                    }
                    s.Add(i);
                    points[p.Name] = p;
                }
            }
            var used = new bool[list.Count];
            // Open lines are walked first, from their ends, so each is traced whole; what is
            // left after them are closed loops.
            foreach (var (name, chain) in at.OrderBy(kv => kv.Key))
            {
                // A start is skipped once all its segments were consumed by a walk that began at
                // the other end of the same line.
                if (chain.Count % 2 == 1 && chain.Any(s => !used[s]))
                {
                    lines.Add(Line(level * spacing, Walk(name), points, positions));
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (!used[i])
                {
                    // Any segment still unused lies on a closed loop, which is walked from its
                    // start until it returns.
                    lines.Add(Line(level * spacing, Walk(list[i].Start.Name), points, positions));
                }
            }

            // Walk repeatedly takes the first unused segment at the current point, marks it used
            // and steps to that segment's other end, stopping when none is left.
            List<long> Walk(long start)
            {
                var chain = new List<long> { start };
                for (long point = start; ;)
                {
                    int next = -1;
                    foreach (int candidate in at[point])
                    {
                        if (!used[candidate])
                        {
                            next = candidate;
                            break;
                        }
                    }
                    if (next < 0)
                    {
                        break;
                    }
                    used[next] = true;
                    point = list[next].Start.Name == point ? list[next].End.Name : list[next].Start.Name;
                    chain.Add(point);
                }
                return chain;
            }
        }
        return lines;
    }

    private static Isoline Line(double level, List<long> chain, Dictionary<long, Point> points, float[] positions)
    {
        // A chain that returns to its first name is closed; more than two names are required so a
        // segment walked back onto itself is not counted.
        bool closed = chain.Count > 2 && chain[0] == chain[^1];
        var coordinates = new float[3 * chain.Count];
        for (int i = 0; i < chain.Count; i++)
        {
            var p = points[chain[i]];
            for (int axis = 0; axis < 3; axis++)
            {
                double from = positions[3 * p.A + axis], to = positions[3 * p.B + axis];
                // The interpolation runs in double and the result is stored as float, one x, y, z
                // triple per chain point.
                coordinates[3 * i + axis] = (float)(from + (to - from) * p.T);
            }
        }
        return new Isoline(level, coordinates, closed);
    }
}
