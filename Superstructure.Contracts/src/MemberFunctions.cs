using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// Evaluation of a result: its value where it sits, the governing surface behind it,
/// the chosen stations of its diagram, and the algebraic equation over its extent. One
/// definition each; every surface that can show a result asks these the same questions.
/// </summary>
public static class MemberFunctions
{
    private const double Same = 1e-9;
    private const double Rounding = 1e-9;

    /// <summary>
    /// The length of every segment of every non-surface member, taken from the pieces'
    /// swept path, in segment order.
    /// </summary>
    public static Dictionary<string, List<double>> Lengths(IEnumerable<SolidPiece> pieces)
    {
        var own = new Dictionary<string, SortedDictionary<int, double>>(StringComparer.Ordinal);
        foreach (var p in pieces)
        {
            // Surface pieces have no axis length and are left out entirely.
            if (p.Surface)
                continue;
            if (!own.TryGetValue(p.MemberId, out var length))
                own[p.MemberId] = length = new SortedDictionary<int, double>();
            // Only the first piece seen for a segment sets its length. The sorted dictionary
            // returns the lengths in segment order, whatever order the pieces arrive in.
            if (!length.ContainsKey(p.Segment))
                length[p.Segment] = p.PathStart.DistanceTo(p.PathEnd);
        }
        return own.ToDictionary(kv => kv.Key, kv => kv.Value.Values.ToList(), StringComparer.Ordinal);
    }

    /// <summary>Value of a result at a station; the chosen side of an envelope when one is
    /// given. Null for a station off the pieces or a piece without a field.</summary>
    public static double? At(IReadOnlyList<SpanPiece> pieces, MemberStation s,
        EnvelopeReduction? side)
    {
        if (s.Piece < 0 || s.Piece >= pieces.Count)
            return null;
        var piece = pieces[s.Piece];
        if (!piece.HasField)
            return null;
        return ResultDiagrams.Value(piece, Interval(piece, s), s.T, side, s.Right);
    }

    /// <summary>Name of the element governing the chosen envelope side at that station, or
    /// null where no side is chosen or the piece holds a single curve.
    /// Answered by the piece: <see cref="SpanPiece.Governor"/>.</summary>
    public static string? GovernorAt(IReadOnlyList<SpanPiece> pieces, MemberStation s,
        EnvelopeReduction? side)
    {
        if (side == null || s.Piece < 0 || s.Piece >= pieces.Count)
            return null;
        var piece = pieces[s.Piece];
        // A piece with a single curve has no envelope choice, so no governor is reported.
        if (!piece.HasField || piece.Curves < 2)
            return null;
        var i = Interval(piece, s);
        return piece.Governor(i, ResultDiagrams.SideCurve(piece, i, s.T, side, s.Right));
    }

    static int Interval(SpanPiece piece, MemberStation s)
    {
        var i = 0;
        // A parameter that sits on a seam, within Same, belongs to the next interval only when the
        // station is taken from the right.
        while (i + 1 < piece.Intervals && (s.Right
            ? s.T >= piece.Interval(i).To - Same
            : s.T > piece.Interval(i).To + Same))
            i++;
        return i;
    }

    /// <summary>The station at a member position ([0;1] along the axis): the piece holding
    /// it and the parameter within that piece. With <paramref name="right"/> set, a position
    /// on a boundary between pieces belongs to the following piece.</summary>
    public static MemberStation Locate(IReadOnlyList<double> lengths, double x, bool right = false)
    {
        var total = lengths.Sum();
        // With no usable lengths, the whole member is treated as piece 0 and the position itself
        // is used as its parameter.
        if (total <= 0 || lengths.Count == 0)
            return new MemberStation(x, 0, x, right);
        var global = Math.Clamp(x, 0.0, 1.0) * total;
        var start = 0.0;
        for (var k = 0; k < lengths.Count; k++)
        {
            var end = start + lengths[k];
            // With right set, a position exactly on a joint goes to the next piece; otherwise it
            // stays on the piece that ends there. For lengths [3, 1] and x = 0.75, the station is
            // piece 0 at t = 1, or piece 1 at t = 0 when right is set. The last piece takes
            // whatever is left.
            if (k == lengths.Count - 1 || (right ? global < end : global <= end))
                return new MemberStation(x, k, lengths[k] > 0
                    ? Math.Clamp((global - start) / lengths[k], 0.0, 1.0) : 0.0, right);
            start = end;
        }
        return new MemberStation(x, lengths.Count - 1, 1.0, right);
    }

    /// <summary>Value of a result at a position along a member ([0;1] along the axis), with
    /// the same reachable-from-the-right convention as <see cref="Locate"/>. Null where the
    /// piece carries no field.</summary>
    public static double? At(IReadOnlyList<SpanPiece> pieces, IReadOnlyList<double> lengths,
        double x, EnvelopeReduction? side, bool right = false)
        => At(pieces, Locate(lengths, x, right), side);

    /// <summary>
    /// The stations a member's diagrams need: its two ends, every joint between pieces,
    /// and for each action the seams between its intervals and the stations its diagram
    /// draws. A second copy with <c>Right</c> set follows a position where the value
    /// jumps, or where the envelope side swaps.
    /// </summary>
    public static List<MemberStation> OwnStations(
        IReadOnlyList<IReadOnlyList<SpanPiece>> actions,
        IReadOnlyList<double> lengths, EnvelopeReduction? side)
    {
        double total = lengths.Sum();
        if (total <= 0 || lengths.Count == 0)
            return [new(0, 0, 0, true), new(1, 0, 1, false)];
        // Position along the whole member of parameter t on piece p.
        double Norm(int p, double t, double start)
            => (start + t * lengths[p]) / total;
        var start = 0.0;
        var output = new List<MemberStation>();
        // The first end is taken from the right, so its value is read from the start of piece 0.
        output.Add(new(0, 0, 0, Right: true));
        for (var p = 0; p < lengths.Count; p++)
        {
            var seams = new List<double>();
            var drawn = new List<(double T, bool Offside)>();
            // Whether any action's value differs between the two sides of a position.
            bool Jump(MemberStation left, MemberStation right)
                => actions.Any(a =>
                {
                    if (At(a, left, side) is { } x && At(a, right, side) is { } y)
                        return Math.Abs(x - y) > Same * Math.Max(1, Math.Max(Math.Abs(x), Math.Abs(y)));
                    return false;
                });
            foreach (var action in actions)
            {
                if (p >= action.Count || !action[p].HasField)
                    continue;
                var piece = action[p];
                for (var j = 0; j < piece.Intervals; j++)
                {
                    var end = piece.Interval(j).To;
                    if (j + 1 < piece.Intervals)
                        seams.Add(end);
                    var ends = ResultDiagrams.SideSwaps(piece, j, side);
                    foreach (var t in ResultDiagrams.Stations(piece, j, side))
                        drawn.Add((t, ends.Any(s => Math.Abs(s - t) < 1e-12)));
                }
            }
            var stations = new List<MemberStation>();
            foreach (var t in seams.OrderBy(t => t))
            {
                // Seams at either piece end are skipped because the joints and member ends are
                // added separately. A second seam within Same of one already kept adds nothing.
                if (t <= Same || t >= 1 - Same || stations.Any(s => Math.Abs(s.T - t) < Same))
                    continue;
                var left = new MemberStation(Norm(p, t, start), p, t);
                stations.Add(left);
                // The right-hand copy only where the value jumps.
                var right = left with { Right = true };
                if (Jump(left, right))
                    stations.Add(right);
            }
            foreach (var (t, offside) in drawn.OrderBy(i => i.T))
            {
                if (t <= Same || t >= 1 - Same || stations.Any(s => Math.Abs(s.T - t) < Same))
                    continue;
                stations.Add(new(Norm(p, t, start), p, t));
                if (offside)
                    stations.Add(new(Norm(p, t, start), p, t, true));
            }
            // Ordering by T and then Right puts the left copy of a double station before its right
            // copy.
            output.AddRange(stations.OrderBy(s => s.T).ThenBy(s => s.Right));
            var joint = Norm(p, 1.0, start);
            if (p + 1 < lengths.Count)
            {
                // Where the member's next piece starts: one position, two stations.
                var ahead = new MemberStation(joint, p, 1.0);
                var beyond = new MemberStation(joint, p + 1, 0.0, Right: true);
                output.Add(ahead);
                // The next piece's start is added only where some action's value differs across
                // the joint.
                if (Jump(ahead, beyond))
                    output.Add(beyond);
            }
            else
                output.Add(new(1.0, p, 1.0));
            start += lengths[p];
        }
        return output;
    }

    /// <summary>A member's end forces at both ends, as (station, six doubles). Per load case
    /// when no envelope side is chosen; the chosen side of the envelope at its first and last
    /// station when one is. Null where no rows carry the forces.</summary>
    public static List<(double Station, double[])>? EndForces(ResultsView r, string member,
        string? caseId, EnvelopeReduction? side)
    {
        if (side is EnvelopeReduction reduction)
        {
            if (!r.EnvelopeStations.TryGetValue(member, out var all) || all.Count == 0)
                return null;
            // Missing entries in Max or Min read as 0, and every row gives exactly six values.
            double[] Row(EnvelopeStationRow row) => [.. Enumerable.Range(0, 6)
                .Select(k => Envelopes.Side(row.Max.ElementAtOrDefault(k),
                    row.Min.ElementAtOrDefault(k), reduction))];
            // Only the envelope stations with the lowest and highest position are used as the two
            // ends.
            var rows = all.OrderBy(x => x.Position).ToList();
            return [(0.0, Row(rows[0])), (1.0, Row(rows[^1]))];
        }
        if (caseId == null || !r.MemberForces.TryGetValue(caseId, out var forces))
            return null;
        // N Vy Vz T My Mz.
        static double[] Of(MemberForceRow f) => [f.N, f.Vy, f.Vz, f.T, f.My, f.Mz];
        // Rows are ordered by position, so the first and last rows stand for the member's two
        // ends. A single row serves both ends.
        var ours = forces.Where(f => f.MemberId == member).OrderBy(f => f.Position).ToList();
        return ours.Count == 0 ? null : [(0.0, Of(ours[0])), (1.0, Of(ours[^1]))];
    }

    /// <summary>
    /// <paramref name="n"/> equally spaced stations from end to end, the first one taken
    /// from the right; a single station sits at the middle.
    /// </summary>
    public static List<MemberStation> Equidistant(int n, IReadOnlyList<double> lengths)
        => n > 1
            ? [.. Enumerable.Range(0, n).Select(i => ((double)i / (n - 1), i == 0))
                .Select(p => Locate(lengths, p.Item1, p.Item2))]
            : [Locate(lengths, 0.5)];

    /// <summary>
    /// The stations values are shown at: equally spaced at the given spacing for
    /// <see cref="ValueShow.Interval"/>; every own station for <see cref="ValueShow.All"/>;
    /// otherwise the own stations thinned to each action's maximum and minimum, or to its
    /// turning points plus the ends and both copies of every double station.
    /// </summary>
    public static List<MemberStation> Stations(ValueShow show, double spacingM,
        IReadOnlyList<IReadOnlyList<SpanPiece>> actions, IReadOnlyList<double> lengths,
        EnvelopeReduction? side)
    {
        if (show == ValueShow.Interval)
        {
            // Spacing of at least 0.05 along the whole member.
            var step = Math.Max(0.05, spacingM);
            // For a total length of 5 and a spacing of 0.5 this gives 11 stations, counting both
            // ends. There are never fewer than 2.
            var count = Math.Max(1, (int)Math.Round(lengths.Sum() / step,
                MidpointRounding.AwayFromZero)) + 1;
            return Equidistant(count, lengths);
        }
        var stations = OwnStations(actions, lengths, side);
        if (show == ValueShow.All || stations.Count <= 2)
            return stations;
        var keep = new bool[stations.Count];
        foreach (var action in actions)
        {
            // Values at every station; a piece without a field counts as zero.
            var value = stations.Select(s => At(action, s, side) ?? 0).ToArray();
            if (show == ValueShow.Peaks)
            {
                int hi = 0, lo = 0;
                for (var i = 1; i < value.Length; i++)
                {
                    if (value[i] > value[hi]) hi = i;
                    if (value[i] < value[lo]) lo = i;
                }
                // An action that is constant within the tolerance marks no stations. If no action
                // marks any, only the ends are kept.
                if (value[hi] - value[lo] > Rounding * Math.Max(1, Math.Max(Math.Abs(value[hi]), Math.Abs(value[lo]))))
                    keep[hi] = keep[lo] = true;
            }
            else
                for (var i = 1; i + 1 < value.Length; i++)
                {
                    var d1 = value[i] - value[i - 1];
                    var d2 = value[i + 1] - value[i];
                    // Only a strict change of slope sign counts as a turn, so a flat run between
                    // stations marks nothing.
                    if (d1 > 0 && d2 < 0 || d1 < 0 && d2 > 0)
                        keep[i] = true;
                }
        }
        if (show == ValueShow.Turns)
        {
            keep[0] = keep[^1] = true;
            // Both copies wherever a position holds two stations.
            for (var i = 1; i < stations.Count; i++)
                if (stations[i].X == stations[i - 1].X)
                    keep[i] = keep[i - 1] = true;
        }
        else if (!keep.Any(k => k))
            keep[0] = keep[^1] = true;
        return [.. stations.Where((_, k) => keep[k])];
    }

    /// <summary>
    /// A member's result along its axis as cubic polynomials in the distance from
    /// <paramref name="startM"/>, one row per interval of each piece, split where the
    /// envelope side swaps. Each curve's coefficients in its piece's own parameter are
    /// rounded to single precision before they are mapped onto the member axis.
    /// </summary>
    public static List<MemberFormula> Formulas(IReadOnlyList<SpanPiece> pieces,
        IReadOnlyList<double> lengths, EnvelopeReduction? side, double startM = 0)
    {
        // A coefficient rounded to single precision.
        static double Clean(double fromFloat)
            => double.Parse(((float)fromFloat)
                .ToString(CultureInfo.InvariantCulture),
                CultureInfo.InvariantCulture);
        var formulas = new List<MemberFormula>();
        var start = startM;
        for (var p = 0; p < lengths.Count; p++)
        {
            var length = lengths[p];
            // Pieces without a field, and zero-length pieces, still advance start. This keeps
            // every later formula in member coordinates.
            if (p >= pieces.Count || !pieces[p].HasField || length <= 0)
            {
                start += length;
                continue;
            }
            var piece = pieces[p];
            var inv = 1 / length;
            var a0 = -start / length;
            for (var j = 0; j < piece.Intervals; j++)
            {
                var (u0, u1) = piece.Interval(j);
                // An interval the side swaps inside reads two curves; the rows are
                // where each of them lies, one formula apiece.
                var cuts = new List<double> { u0 };
                cuts.AddRange(ResultDiagrams.SideSwaps(piece, j, side).OrderBy(t => t));
                cuts.Add(u1);
                for (var k = 0; k + 1 < cuts.Count; k++)
                {
                    // Cuts closer together than Same would give empty rows, so they are skipped.
                    if (cuts[k + 1] - cuts[k] <= Same)
                        continue;
                    var (d, e, f, g) = piece.CurveFibre(j, ResultDiagrams.SideCurve(piece, j,
                        (cuts[k] + cuts[k + 1]) / 2, side, false), 0, 0, 1);
                    var d0 = Clean(d);
                    var e0 = Clean(e);
                    var f0 = Clean(f);
                    var g0 = Clean(g);
                    // Coefficients whose absolute values add up to less than 1e-9 are set to
                    // exactly zero, so a curve that is only rounding noise yields a plain zero
                    // row.
                    if (Math.Abs(d0) + Math.Abs(e0) + Math.Abs(f0) + Math.Abs(g0) < 1e-9)
                        d0 = e0 = f0 = g0 = 0;
                    // The curve is d + e·u + f·u² + g·u³ in the piece parameter u = inv·x + a0,
                    // expanded here into powers of x. For start 2 and length 4, inv is 0.25 and a0
                    // is −0.5, so x = 2 gives u = 0 and x = 6 gives u = 1.
                    formulas.Add(new MemberFormula(start + cuts[k] * length,
                        start + cuts[k + 1] * length, d0 + a0 * (e0 + a0 * (f0 + a0 * g0)),
                        inv * (e0 + a0 * (2 * f0 + 3 * g0 * a0)),
                        inv * inv * (f0 + 3 * g0 * a0), inv * inv * inv * g0));
                }
            }
            start += length;
        }
        return formulas;
    }
}
