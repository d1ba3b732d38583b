using System;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>One quantity's member (and support) diagram drawing. <see cref="Shown"/> is the labels' unit.</summary>
public sealed record DiagramDrawing(System.Collections.Generic.IReadOnlyList<DiagramPolyline> Polylines,
                                    ShownUnit Shown,
                                    double Peak,
                                    double MetresPerUnit,
                                    int Unfielded)
{
    public string Unit => Shown.Unit;

    /// <summary>Quiet level in shown units, derived from the raw peak's noise floor.</summary>
    public double LabelFloor { get; init; }
}

/// <summary>The diagram palette and the tick rules that the renderer draws by.</summary>
public static class DiagramStyle
{
    /// <summary>The fill band's translucency — the same for every hue.</summary>
    public const float FillOpacity = 0.12f;

    /// <summary>Ticks on a curve sit this far apart (m) at most.</summary>
    public const double TickSpacingM = 1;

    /// <summary>Draw ticks when the curve is at least this many pixels long…</summary>
    public const double TicksFromPx = 52;

    /// <summary>…and keep them until it drops below this shorter length — the hysteresis that keeps a curve
    /// hovering at the threshold from drawing and clearing its ticks frame by frame.</summary>
    public const double TicksUntilPx = 44;

    /// <summary>At most one tick per this many px of curve.</summary>
    public const double TickLeastPx = 10;

    /// <summary>Whether a curve <paramref name="px"/> long that <paramref name="had"/> ticks draws them now —
    /// at <see cref="TicksFromPx"/>, kept down to <see cref="TicksUntilPx"/>.</summary>
    public static bool Ticked (double px, bool had)
    {
        // A curve that had ticks keeps them down to 44 px; one without needs 52 px before it gets
        // them.
        return px >= (had ? TicksUntilPx : TicksFromPx);
    }

    /// <summary>A quantity's hue.</summary>
    public static Rgb Of (DiagramQuantity q) => q switch
    {
        DiagramQuantity.Reactions => new Rgb(0f, 0.68f, 0.62f),
        DiagramQuantity.N         => new Rgb(0.83f, 0.33f, 0.29f),
        DiagramQuantity.Vy        => new Rgb(0.27f, 0.73f, 0.47f),
        DiagramQuantity.Vz        => new Rgb(0.16f, 0.6f, 0.55f),
        DiagramQuantity.My        => new Rgb(0.91f, 0.45f, 0.33f),
        DiagramQuantity.Mz        => new Rgb(0.83f, 0.33f, 0.29f),
        _                         => new Rgb(0.81f, 0.63f, 0.27f),
    };

    /// <summary>Tension blue, for an axial force in tension.</summary>
    public static readonly Rgb Tension = new(0.27f, 0.55f, 0.88f);

    /// <summary>
    /// The hue of one drawn line. <c>N</c> is the one quantity its sign recolours: tension (<c>≥ 0</c>) takes
    /// <see cref="Tension"/>, compression keeps the <c>N</c> hue. Every other line keeps its single hue.
    /// </summary>
    public static Rgb Of (DiagramQuantity q, double value) =>
        q == DiagramQuantity.N && value >= 0 ? Tension : Of(q);
}

/// <summary>
/// The result diagrams' geometry: a quantity's value sampled along each span piece and offset from its chord,
/// and the support reactions as arrows.
/// </summary>
public static class ResultDiagrams
{
    /// <summary>How far the peak value is drawn from its axis, in metres, when no scale is given.</summary>
    public const double PeakOffsetM = 2;

    /// <summary>Below this the envelope is not drawn.</summary>
    public const double NoiseFloorSi = 1;

    /// <summary>Evenly spaced samples per interval, endpoint-inclusive.</summary>
    public const int SamplesPerInterval = 6;

    /// <summary>Shortest on-screen length of a reaction arrow, in px.</summary>
    public const double ReactionLeastPx = 18;

    /// <summary>On-screen size of a reaction arrow's head, in px.</summary>
    public const double ReactionHeadPx = 11;

    /// <summary>The offset direction a quantity's diagram is drawn in (see <see cref="OffsetDirection"/>).</summary>
    public static int DirKind (DiagramQuantity q) => q switch
    {
        DiagramQuantity.N  => 2,
        DiagramQuantity.Vy => 0,
        DiagramQuantity.Vz => 1,
        DiagramQuantity.T  => 3,
        DiagramQuantity.My => 1,
        DiagramQuantity.Mz => 0,
        _                  => 1,
    };

    /// <summary>
    /// A unit frame across the chord a→b: the normal is a reference axis (x for a near-vertical chord, else z)
    /// crossed with the chord, the binormal completes it. A degenerate chord gets y and z.
    /// </summary>
    public static (Vec3d Normal, Vec3d Binormal) ChordFrame (Vec3d a, Vec3d b)
    {
        var axis = b - a;
        // Chords of 1e-9 m or shorter have no direction to build a frame from.
        if (axis.Length <= 1e-9) return (new Vec3d(0, 1, 0), new Vec3d(0, 0, 1));
        var unit = axis.Unit;
        // Close to vertical, z would be nearly parallel to the chord and their cross product would
        // vanish, so x is used instead.
        var reference = Math.Abs(unit.Z) > 0.999 ? new Vec3d(1, 0, 0) : new Vec3d(0, 0, 1);
        var normal = reference.Cross(unit).Unit;
        return (normal, unit.Cross(normal));
    }

    /// <summary>
    /// The offset direction of a diagram: 0 the chord frame's normal, 1 its binormal, 2 their normalised sum
    /// and anything else their normalised difference.
    /// </summary>
    public static Vec3d OffsetDirection (Vec3d a, Vec3d b, int dirKind)
    {
        var (normal, binormal) = ChordFrame(a, b);
        return dirKind switch
        {
            0 => normal,
            1 => binormal,
            2 => (normal + binormal).Unit,
            _ => (binormal - normal).Unit,
        };
    }

    /// <summary>
    /// A span piece's samples: per interval the evenly spaced stations plus the curve's turning points and
    /// roots (<see cref="Stations"/>); where the Worst side swaps, the right-side value is sampled as well.
    /// </summary>
    public static System.Collections.Generic.List<(double T, double Value)> Sample (SpanPiece piece,
                                                                                    EnvelopeReduction? side)
    {
        var samples = new System.Collections.Generic.List<(double T, double Value)>();
        for (int k = 0; k < piece.Intervals; k++)
        {
            var (t0, t1) = piece.Interval(k);
            var ts = new System.Collections.Generic.List<double>();
            for (int i = 0; i <= SamplesPerInterval; i++) ts.Add(t0 + (t1 - t0) * i / SamplesPerInterval);
            ts.AddRange(Stations(piece, k, side));
            var swaps = SideSwaps(piece, k, side);
            // Stations are merged with the even samples and sorted, so T never decreases within an
            // interval; a swap point yields two samples at the same T, left limit first.
            foreach (double t in ts.Distinct().OrderBy(t => t))
            {
                samples.Add((t, Value(piece, k, t, side)));
                // A value that jumps here is sampled once more: the right-side limit.
                if (swaps.Any(s => Math.Abs(s - t) < 1e-12)) samples.Add((t, Value(piece, k, t, side, right: true)));
            }
        }
        return samples;
    }

    /// <summary>The interior stations a curve must carry: each read curve's turning points and roots, and under
    /// <c>Worst</c> the roots of the two curves' sum and difference.</summary>
    public static System.Collections.Generic.List<double> Stations (SpanPiece piece, int k, EnvelopeReduction? side)
    {
        var (t0, t1) = piece.Interval(k);
        var stations = new System.Collections.Generic.List<double>();
        // A second curve is read only when a side is given and the piece has at least two curves,
        // matching the curve SideCurve can pick.
        var curves = side is not null && piece.Curves >= 2 ? 2 : 1;
        var cells = System.Linq.Enumerable.Range(0, curves).Select(j => piece.CurveFibre(k, j, 0, 0, 1)).ToList();
        foreach (var cell in cells)
        {
            stations.AddRange(Cubic.TurningPoints(cell, t0, t1));
            stations.AddRange(Cubic.Roots(cell, 0, t0, t1));
        }
        if (curves == 2 && side is EnvelopeReduction.Worst)
        {
            var (a, b) = (cells[0], cells[1]);
            // Roots of a + b and a - b are where |a| = |b|, the points where the Worst pick can
            // change curve; carrying them as stations puts a sample exactly on each change.
            stations.AddRange(Cubic.Roots((a.Item1 + b.Item1, a.Item2 + b.Item2, a.Item3 + b.Item3, a.Item4 + b.Item4), 0, t0, t1));
            stations.AddRange(Cubic.Roots((a.Item1 - b.Item1, a.Item2 - b.Item2, a.Item3 - b.Item3, a.Item4 - b.Item4), 0, t0, t1));
        }
        // Only strictly interior stations are kept; the ends already come from the evenly spaced
        // samples, and Distinct in Sample drops exact repeats.
        return stations.Where(t => t > t0 && t < t1).ToList();
    }

    /// <summary>The value at <paramref name="t"/> in interval <paramref name="k"/>, read from the curve
    /// <see cref="SideCurve"/> picks.</summary>
    /// <param name="right">Pick the curve just right of <paramref name="t"/> where the choice is a tie.</param>
    public static double Value (SpanPiece piece, int k, double t, EnvelopeReduction? side, bool right = false)
    {
        var cell = piece.CurveFibre(k, SideCurve(piece, k, t, side, right), 0, 0, 1);
        return Cubic.At(cell, t);
    }

    /// <summary>The curve a value is read from: 0 without a side or a second curve, 0 under <c>Max</c> and 1
    /// under the other fixed sides; under <c>Worst</c> the one with the larger magnitude, where a tie of opposite
    /// signs is settled just beside <paramref name="t"/>.</summary>
    public static int SideCurve (SpanPiece piece, int k, double t, EnvelopeReduction? side, bool right = false)
    {
        if (side is null || piece.Curves < 2) return 0;
        if (side is not EnvelopeReduction.Worst) return side is EnvelopeReduction.Max ? 0 : 1;
        var a = piece.CurveFibre(k, 0, 0, 0, 1);
        var b = piece.CurveFibre(k, 1, 0, 0, 1);
        double u = Cubic.At(a, t), v = Cubic.At(b, t);
        // A tie of equal magnitudes and opposite signs is where the Worst value jumps; reading a
        // hair to the left (or right when asked) picks the curve that wins on that side instead of
        // always curve 0.
        if (Math.Abs(Math.Abs(u) - Math.Abs(v)) <= 1e-12 * Math.Max(1, Math.Abs(u)) && Math.Sign(u) != Math.Sign(v))
        {
            var (start, end) = piece.Interval(k);
            // The step is 1e-7 of the interval width, with the width floored at 1e-9 so a
            // zero-width interval still moves off t; e.g. width 2 gives a step of 2e-7.
            double u2 = t + (right ? 1 : -1) * 1e-7 * Math.Max(end - start, 1e-9);
            return Math.Abs(Cubic.At(a, u2)) >= Math.Abs(Cubic.At(b, u2)) ? 0 : 1;
        }
        return Math.Abs(u) >= Math.Abs(v) ? 0 : 1;
    }

    /// <summary>Every interior t where the <c>Worst</c> value jumps: the roots of the two curves' sum where the
    /// first curve is not zero.</summary>
    public static System.Collections.Generic.List<double> SideSwaps (SpanPiece piece, int k, EnvelopeReduction? side)
    {
        if (side is not EnvelopeReduction.Worst || piece.Curves < 2) return new System.Collections.Generic.List<double>();
        var (t0, t1) = piece.Interval(k);
        var a = piece.CurveFibre(k, 0, 0, 0, 1);
        var b = piece.CurveFibre(k, 1, 0, 0, 1);
        // Where a + b = 0 and a is not zero the two values are equal in magnitude and opposite in
        // sign, so the larger-magnitude pick flips sign there; roots where a is zero are dropped
        // because both curves are zero and nothing jumps.
        var roots = Cubic.Roots((a.Item1 + b.Item1, a.Item2 + b.Item2, a.Item3 + b.Item3, a.Item4 + b.Item4), 0, t0, t1);
        return roots.Where(t => t > t0 && t < t1 && Math.Abs(Cubic.At(a, t)) > 0).ToList();
    }

    /// <summary>
    /// Build a quantity's member diagram: one polyline per fielded span piece of <paramref name="pieces"/>, its
    /// samples reduced by <paramref name="side"/> and offset from the piece's path. A piece whose span has no
    /// field is counted, not drawn.
    /// </summary>
    public static DiagramDrawing? Actions (System.Collections.Generic.IReadOnlyList<SolidPiece> pieces,
                                           SpanFieldsView spans,
                                           DiagramQuantity quantity,
                                           EnvelopeReduction? side,
                                           double metresPerUnit,
                                           ResultUnits units)
    {
        var shown = units.For(spans.Quantity, spans.Unit);
        var seen = new System.Collections.Generic.List<(string Id, Vec3d A, Vec3d B, int Segment, System.Collections.Generic.List<(double T, double Value)> Samples)>();
        int unfielded = 0;
        double peak = 0;
        var read = new System.Collections.Generic.HashSet<(string MemberId, int Segment)>();
        foreach (var piece in pieces)
        {
            // Surface pieces are skipped, and a member segment seen before is read once, so
            // several solid pieces of one segment give one polyline.
            if (piece.Surface || !read.Add((piece.MemberId, piece.Segment))) continue;
            // A missing member, a segment index past the member's list or a span without a field
            // counts as unfielded rather than failing.
            if (!spans.Members.TryGetValue(piece.MemberId, out var member) || piece.Segment >= member.Count || !member[piece.Segment].HasField)
            {
                unfielded++;
                continue;
            }
            var samples = Sample(member[piece.Segment], side);
            foreach (var (_, value) in samples) peak = Math.Max(peak, Math.Abs(value));
            seen.Add((piece.MemberId, piece.PathStart, piece.PathEnd, piece.Segment, samples));
        }
        // The floor tests the raw envelope, not the shown series.
        if (peak < NoiseFloorSi || seen.Count == 0) return null;
        // One scale for every piece.
        double peakShown = peak * shown.Scale;
        // With no positive scale given, the peak is drawn PeakOffsetM from the axis: a shown peak
        // of 50 gives 2 / 50 = 0.04 m per unit. The noise-floor return above keeps peakShown from
        // being zero unless shown.Scale is.
        double scale = metresPerUnit > 0 ? metresPerUnit : PeakOffsetM / peakShown;
        int direction = DirKind(quantity);
        var lines = new System.Collections.Generic.List<DiagramPolyline>(seen.Count);
        foreach (var (id, a, b, segment, samples) in seen)
        {
            var dir = OffsetDirection(a, b, direction);
            var points = new float[3 * samples.Count];
            var valuesShown = new float[samples.Count];
            var alongs = new float[samples.Count];
            double length = a.DistanceTo(b);
            for (int i = 0; i < samples.Count; i++)
            {
                var (t, raw) = samples[i];
                double value = raw * shown.Scale;
                // The offset is value times scale along the piece's offset direction, so negative
                // values fall on the opposite side of the axis.
                var p = a + (b - a) * t + dir * (value * scale);
                points[3 * i] = (float)p.X; points[3 * i + 1] = (float)p.Y; points[3 * i + 2] = (float)p.Z;
                valuesShown[i] = (float)value; alongs[i] = (float)(length * t);
            }
            // The field is looked up again here so the Exact closure keeps its own span piece.
            var piece = spans.Members[id][segment];
            // Captured for Exact, so the drawn curve and its label come from one evaluation.
            var (pa, pb, pdir, pshown, pscale) = (a, b, dir, shown.Scale, scale);
            lines.Add(new DiagramPolyline(points, valuesShown)
            {
                Member = id,
                Segment = segment,
                ArcM = alongs,
                LengthM = length,
                Axis = (b - a).Unit,
                Start = a,
                // x(t) and the displayed value come from ONE evaluation.
                Exact = t =>
                {
                    int q = 0;
                    while (q + 1 < piece.Intervals && t > piece.Interval(q).Item2) q++;
                    double value = Value(piece, q, t, side) * pshown;
                    return ((pa + (pb - pa) * t) + pdir * (value * pscale), value);
                },
            });
        }
        return new DiagramDrawing(lines, shown, peak * shown.Scale, scale, unfielded)
        {
            LabelFloor = ResultValues.NoiseFloor(peak, NoiseFloorSi) * shown.Scale,
        };
    }

    /// <summary>A polyline's ticks, evenly spaced from end to end at most <paramref name="spacingM"/> apart and
    /// capped at one per <see cref="DiagramStyle.TickLeastPx"/> px: each a base on the axis, a tip on the curve
    /// and its value.</summary>
    public static System.Collections.Generic.IReadOnlyList<(Vec3d Base, Vec3d Tip, double Value)> Ticks (DiagramPolyline line, double px = double.PositiveInfinity, double spacingM = DiagramStyle.TickSpacingM)
    {
        var ticks = new System.Collections.Generic.List<(Vec3d, Vec3d, double)>();
        Ticks(ticks, line, px, spacingM);
        return ticks;
    }

    /// <summary>Same ticks, written into the caller's buffer.</summary>
    public static void Ticks (System.Collections.Generic.List<(Vec3d Base, Vec3d Tip, double Value)> into, DiagramPolyline line, double px, double spacingM = DiagramStyle.TickSpacingM)
    {
        // A polyline without Exact, such as a reaction arrow, gets no ticks; the negated test also
        // turns away a NaN length.
        if (line.Exact is null || !(line.LengthM > 0)) return;
        // Tick count is the length over the spacing, rounded, but no more than one per TickLeastPx
        // px, and at least 1; e.g. 7.4 m at 1 m spacing over 50 px gives min(7, 5) = 5 intervals,
        // so 6 ticks including both ends.
        int ticks = (int)Math.Min(Math.Max(1, Math.Round(line.LengthM / spacingM)), Math.Max(1, Math.Floor(px / DiagramStyle.TickLeastPx)));
        for (int i = 0; i <= ticks; i++)
        {
            double along = (double)i / ticks;
            var (tip, value) = line.Exact(along);
            into.Add((line.Start + line.Axis * (line.LengthM * along), tip, value));
        }
    }

    /// <summary>
    /// Support reactions: one arrow per reaction component, from its tail to the node, pointing along the
    /// component's sign. A component below the noise floor is omitted; a row whose node is unknown is counted.
    /// </summary>
    public static DiagramDrawing? Reactions (System.Collections.Generic.IReadOnlyList<NodeInfo> nodes,
                                             System.Collections.Generic.IEnumerable<(string Node, Vec3d Value)> rows,
                                             double metresPerUnit,
                                             ResultUnits units)
    {
        var shown = units.Force;
        double scale = shown.Scale;
        int unplaced = 0;
        var positions = new System.Collections.Generic.Dictionary<string, Vec3d>();
        foreach (var node in nodes) positions[node.Id] = node.PositionM;
        var pending = new System.Collections.Generic.List<(Vec3d At, int Axis, double Shown, string Node)>();
        double peak = 0;
        foreach (var (node, raw) in rows)
        {
            // Rows for nodes not in the node list are counted as unplaced and drawn nowhere.
            if (!positions.TryGetValue(node, out var at)) { unplaced++; continue; }
            var v = new[] { raw.X * scale, raw.Y * scale, raw.Z * scale };
            var si = new[] { raw.X, raw.Y, raw.Z };
            for (int a = 0; a < 3; a++)
            {
                // The floor tests the raw SI component, while the arrow is sized from the shown
                // value.
                if (Math.Abs(si[a]) < NoiseFloorSi) continue;
                pending.Add((at, a, v[a], node));
                peak = Math.Max(peak, Math.Abs(v[a]));
            }
        }
        if (pending.Count == 0) return null;
        // The largest shown component is drawn PeakOffsetM long when no scale is given; pending
        // being non-empty keeps peak above zero unless the force scale is zero.
        double s = metresPerUnit > 0 ? metresPerUnit : PeakOffsetM / peak;
        var lines = new System.Collections.Generic.List<DiagramPolyline>(pending.Count);
        foreach (var (at, axis, value, node) in pending)
        {
            var direction = axis switch { 0 => new Vec3d(1, 0, 0), 1 => new Vec3d(0, 1, 0), _ => new Vec3d(0, 0, 1) };
            // The arrow points along the component's sign and ends at the node, with the tail
            // placed on the side the force comes from.
            var tip = direction * Math.Sign(value);
            // The barbs spread across x for a vertical arrow and across z otherwise, so they never
            // lie along the shaft.
            var offset = axis == 2 ? new Vec3d(1, 0, 0) : new Vec3d(0, 0, 1);
            double length = Math.Abs(value) * s;
            var tail = at - tip * length;
            // The head is a quarter of the arrow, at least PeakOffsetM / 12 m and never longer
            // than the arrow itself; e.g. a 0.4 m arrow gets max(0.1, 0.1667) = 0.1667 m.
            double head = Math.Min(length, Math.Max(length / 4, PeakOffsetM / 12));
            // Shaft to the node, then the two barbs of the head and back to the node.
            var vertices = new[] { tail, at, at - tip * head + offset * (head / 3), at - tip * head - offset * (head / 3), at };
            var points = new float[3 * vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                points[3 * i] = (float)vertices[i].X; points[3 * i + 1] = (float)vertices[i].Y; points[3 * i + 2] = (float)vertices[i].Z;
            }
            // The value rides on every vertex.
            var samples = Enumerable.Repeat((float)value, vertices.Length).ToArray();
            lines.Add(new DiagramPolyline(points, samples) { Member = node, Arrow = true, LengthM = length, Axis = tip });
        }
        return new DiagramDrawing(lines, shown, peak, s, unplaced);
    }
}
