/*
 * Builds a coloured mesh and isolines for one member's result piece over a swept section face. The
 * constructor sweeps the section points along the member at each interval's stations. It writes
 * float positions scaled by 1/metresPerUnit, one value per vertex from Value, and a grid of quads
 * per interval, all packed into one MeshBlock; Outline later walks the same vertex layout to find
 * the rim of each band. Isolines finds the value range, picks levels at multiples of the spacing,
 * and hands each level to Rings or Plane, or to EnvelopeRings or EnvelopePlane when curves are
 * reduced, using the face-wide Plane forms only for a stress piece. The plane tracers cut pieces
 * per strip whose ends carry shared integer names, and Chains stitches pieces meeting at a name
 * into polylines that Flatten and Put scale back to output units.
 */
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// One member's result piece drawn over a face of its section: the section's points are swept along the
/// member, every point coloured by its value, and isolines are traced over the face.
///
///   point = start + along*t + side*y + up*z,   t at the piece's stations
/// </summary>
public sealed class LineFaceField : IIsolineSource
{
    /// <summary>
    /// Section points as given; these place vertices and isoline points on the face.
    /// </summary>
    private readonly (double Y, double Z)[] _points;
    /// <summary>
    /// The same points shifted by the offsets; the piece is always evaluated at these coordinates,
    /// never at _points.
    /// </summary>
    private readonly (double Y, double Z)[] _section;
    /// <summary>
    /// Passed to every Piece.At, CurveFibre and CurvePoly call so that values come out in the shown
    /// unit.
    /// </summary>
    private readonly double _scale;

    public LineFaceField(ResultReference reference, LineFrame frame, IReadOnlyList<(double Y, double Z)> points,
        double offsetY, double offsetZ, SpanPiece piece, ShownUnit shown, bool magnitude, double metresPerUnit,
        object source, EnvelopeReduction? reduce = null, IReadOnlyList<List<double>>? stations = null)
    {
        Reference = reference;
        Frame = frame;
        Piece = piece;
        Unit = shown.Unit;
        Magnitude = magnitude;
        MetresPerUnit = metresPerUnit;
        // With no reduction asked for, a piece with more than one curve is enveloped by Worst,
        // while a single-curve piece reads its only curve directly.
        Reduce = reduce ?? (piece.Curves > 1 ? EnvelopeReduction.Worst : null);
        // A value tuple compares component by component, so two fields built from the same source,
        // piece and settings give equal keys.
        IsolineKey = (source, piece, shown.Scale, magnitude, metresPerUnit, Reduce);
        _scale = shown.Scale;
        _points = points.ToArray();
        // Example: a point (0.3, 0.1) with offsets (0.1, 0.1) is evaluated at (0.2, 0).
        _section = _points.Select(p => (p.Y - offsetY, p.Z - offsetZ)).ToArray();

        var columns = _points.Length;
        var intervals = new IReadOnlyList<double>[piece.Intervals];
        var total = 0;
        var quadsLength = 0;
        _rows = new int[intervals.Length];
        for (var k = 0; k < intervals.Length; k++)
        {
            // Stations passed in win for each interval they cover; later intervals fall back to
            // LineFaces.Stations.
            intervals[k] = stations != null && k < stations.Count ? stations[k] : LineFaces.Stations(piece, k, 0);
            _rows[k] = intervals[k].Count;
            total += intervals[k].Count;
            // An interval with fewer than two stations, or a section with one point, adds vertices
            // but no quads.
            if (intervals[k].Count >= 2 && columns >= 2)
                quadsLength += (intervals[k].Count - 1) * (columns - 1);
        }
        // Vertices are laid out interval by interval, station by station, section point by section
        // point; each interval keeps its own copy of its stations, so no quad spans a seam.
        // Example: two intervals of 3 stations and 4 points give 24 vertices and 2*2*3 = 12 quads.
        var positions = new float[3 * total * columns];
        var values = new float[total * columns];
        var quads = new int[4 * quadsLength];

        var along = frame.Along;
        var side = frame.Side;
        // Only the up axis is normalised here; along and side are used as the frame holds them.
        var up = frame.Up.Unit;
        // Multiplying by this divides metres by metresPerUnit, matching Put.
        var scale = 1 / metresPerUnit;

        var v = 0;
        var quad = 0;
        for (var k = 0; k < intervals.Length; k++)
        {
            var first = v;
            var stride = intervals[k].Count;
            for (var s = 0; s < stride; s++)
            {
                var t = intervals[k][s];
                // Outside a stress piece the value does not vary over the section, so it is taken
                // once per station at y = z = 0.
                var flat = piece.Stress ? 0f : (float)Value(k, 0, 0, t);

                for (var j = 0; j < columns; j++)
                {
                    // Position of section point j at station t, in output units.
                    var metres = (frame.Start + along * t + side * _points[j].Item1 + up * _points[j].Item2) * scale;

                    positions[3 * v] = (float)metres.X;
                    positions[3 * v + 1] = (float)metres.Y;
                    positions[3 * v + 2] = (float)metres.Z;

                    // A stress piece is evaluated at each section point's shifted coordinates.
                    values[v] = piece.Stress ? (float)Value(k, _section[j].Item1, _section[j].Item2, t) : flat;

                    v++;
                }
            }

            // Each quad joins point j and j+1 at station i to the same points at station i+1,
            // wound lo, lo+1, lo+columns+1, lo+columns.
            for (var i = 0; i + 1 < stride; i++)
                for (var j = 0; j + 1 < columns; j++)
                {
                    // Example: with 4 columns and the band starting at vertex 12, quad i = 1, j =
                    // 2 is 18, 19, 23, 22.
                    var lo = first + i * columns + j;
                    quads[quad++] = lo;
                    quads[quad++] = lo + 1;
                    quads[quad++] = lo + columns + 1;
                    quads[quad++] = lo + columns;
                }
        }

        Positions = positions;
        Values = values;

        // Every vertex belongs to the block, listed in order.
        var all = new int[values.Length];
        for (var i = 0; i < all.Length; i++) all[i] = i;
        Block = new MeshBlock(reference.MemberId, all, quads);
    }

    /// <summary>
    /// Filled on first read of Outline and then reused.
    /// </summary>
    private int[]? _outline;
    /// <summary>
    /// Station count of each interval, kept so that Rim can walk the same vertex layout as the
    /// constructor.
    /// </summary>
    private readonly int[] _rows;

    /// <summary>
    /// The rim of each band of the face, as pairs of vertex indices: each quad gives the sides on which
    /// it has no neighbour.
    /// </summary>
    public int[] Outline => _outline ??= Rim();

    /// <summary>
    /// Adds an edge for each side of a quad that lies on its band's first or last station, or its
    /// first or last section point, wound the same way as the quads.
    /// </summary>
    private int[] Rim()
    {
        var columns = _points.Length;

        var span = 0;
        foreach (var stride in _rows)
            if (stride >= 2 && columns >= 2) span += 2 * (stride - 1) + 2 * (columns - 1);
        var rim = new int[2 * span];

        var first = 0;
        var length = 0;
        foreach (var stride in _rows)
        {
            for (var i = 0; i + 1 < stride; i++)
                for (var j = 0; j + 1 < columns; j++)
                {
                    var lo = first + i * columns + j;
                    // A corner quad takes two of these branches, and a single-quad band takes all
                    // four.
                    if (i == 0)
                    {
                        rim[length++] = lo;
                        rim[length++] = lo + 1;
                    }
                    if (j == columns - 2)
                    {
                        rim[length++] = lo + 1;
                        rim[length++] = lo + columns + 1;
                    }
                    if (i == stride - 2)
                    {
                        rim[length++] = lo + columns + 1;
                        rim[length++] = lo + columns;
                    }
                    if (j == 0)
                    {
                        rim[length++] = lo + columns;
                        rim[length++] = lo;
                    }
                }
            // Advances past bands without quads too, since their vertices still sit in the layout.
            first += stride * columns;
        }
        return rim;
    }

    public ResultReference Reference { get; }
    public LineFrame Frame { get; }
    public SpanPiece Piece { get; }
    public string Unit { get; }
    public bool Magnitude { get; }
    public double MetresPerUnit { get; }
    public EnvelopeReduction? Reduce { get; }

    /// <summary>
    /// Whether readings are compared by size, either because magnitude was asked for or because
    /// Worst takes the largest absolute value.
    /// </summary>
    private bool Absolute => Magnitude || Reduce == EnvelopeReduction.Worst;

    /// <summary>
    /// Gives the plain or absolute value of curve 0 when unreduced; otherwise it folds every curve
    /// into one reduced value.
    /// </summary>
    private double Value(int k, double y, double z, double t)
    {
        if (Reduce == null) return Magnitude ? System.Math.Abs(Piece.At(k, 0, y, z, t, _scale)) : Piece.At(k, 0, y, z, t, _scale);

        var reduce = Reduce.Value;
        // Min starts at +infinity and the others at -infinity, so the first curve always replaces
        // the seed.
        var chosen = reduce == EnvelopeReduction.Min ? double.PositiveInfinity : double.NegativeInfinity;
        for (var c = 0; c < Piece.Curves; c++)
        {
            var value = Piece.At(k, c, y, z, t, _scale);
            // Worst compares absolute values even without Magnitude.
            if (Magnitude || reduce == EnvelopeReduction.Worst) value = System.Math.Abs(value);
            // Max and Worst both keep the largest value. Example: curves 3 and -5 give Max 3,
            // Worst 5, Min -5.
            chosen = reduce == EnvelopeReduction.Min ? System.Math.Min(chosen, value) : System.Math.Max(chosen, value);
        }
        return chosen;
    }

    public float[] Positions { get; }
    public MeshBlock Block { get; }
    public float[] Values { get; }
    public object IsolineKey { get; }

    public IsolineSet Isolines(double spacing, int cap)
    {
        // The negated test also turns away NaN spacing.
        if (!(spacing > 0) || double.IsInfinity(spacing))
            return new IsolineSet(System.Array.Empty<Isoline>(), "Spacing must be more than zero.");
        // A face needs two section points and a field before anything can be traced.
        if (_points.Length < 2 || !Piece.HasField) return IsolineSet.Empty;

        var low = double.PositiveInfinity;
        var high = double.NegativeInfinity;
        // The range covers every interval, section point and curve, with at least one curve read
        // even when Curves is zero.
        for (var k = 0; k < Piece.Intervals; k++)
        {
            var (t0, t1) = Piece.Interval(k);
            foreach (var (yp, zp) in _section)
                for (var c = 0; c < System.Math.Max(1, Piece.Curves); c++)
                {
                    double min, max;
                    // Order-4 pieces are bounded through their cubic fibres; others through the
                    // polynomial's own Range.
                    if (Piece.Order == 4)
                        (min, max) = Cubic.Range(Piece.CurveFibre(k, c, yp, zp, _scale), t0, t1);
                    else
                        (min, max) = Piece.CurvePoly(k, c, yp, zp, _scale).Range(t0, t1);
                    low = System.Math.Min(low, min);
                    high = System.Math.Max(high, max);
                }
        }
        if (Absolute)
        {
            // An absolute reading runs from zero when the range straddles zero, else from the
            // smaller size. Example: [-3, 5] becomes [0, 5], and [-5, -2] becomes [2, 5].
            var floor = low <= 0 && high >= 0 ? 0 : System.Math.Min(System.Math.Abs(low), System.Math.Abs(high));
            high = System.Math.Max(System.Math.Abs(low), System.Math.Abs(high));
            low = floor;
        }

        // Levels are the multiples of spacing inside the range. Example: range [0, 5] with spacing
        // 2 gives indices 0 to 2, so levels 0, 2 and 4.
        var lo = (long)System.Math.Ceiling(low / spacing);
        var hi = (long)System.Math.Floor(high / spacing);
        // When hi < lo the count is zero or less and no level is drawn.
        if (hi - lo + 1 > cap)
            return new IsolineSet(System.Array.Empty<Isoline>(),
                $"A spacing of {LegendText.Plain(spacing)} gives {hi - lo + 1} levels on this face, more than the {cap} the component draws; none are drawn. Use a larger spacing.");

        var lines = new List<Isoline>();
        for (var i = lo; i <= hi; i++)
        {
            var level = i * spacing;
            // Reduced pieces test the reduced value and fold both signs in themselves through
            // EnvelopeTargets.
            if (Reduce != null)
            {
                if (Piece.Stress) EnvelopePlane(level, lines); else
                    for (var k = 0; k < Piece.Intervals; k++) EnvelopeRings(k, level, lines);
            }
            else
                foreach (var target in Magnitude && level != 0 ? new[] { level, -level } : new[] { level })
                    if (Piece.Stress) Plane(target, level, lines); else
                        for (var k = 0; k < Piece.Intervals; k++) Rings(k, target, level, lines);
        }
        // One level can yield many lines, so the count is checked again after tracing.
        if (lines.Count > cap)
            return new IsolineSet(System.Array.Empty<Isoline>(),
                $"A spacing of {LegendText.Plain(spacing)} gives {lines.Count} lines on this face, more than the {cap} the component draws; none are drawn. Use a larger spacing.");
        return new IsolineSet(lines, null);
    }

    /// <summary>
    /// On one interval, where the value along the member meets the target: a ring across the whole
    /// section at each such station, and one at the interval's end when the next interval's value lies
    /// on the other side of the target.
    /// </summary>
    private void Rings(int k, double target, double level, List<Isoline> lines)
    {
        var (t0, t1) = Piece.Interval(k);
        // Outside a stress piece the value is the same across the section, so only the axis
        // polynomial of curve 0 is solved.
        var direct = Piece.CurvePoly(k, 0, 0, 0, _scale);
        var roots = direct.Roots(target, t0, t1);
        // A root exactly at the interval start is dropped when the previous interval already meets
        // the target at that station.
        if (k > 0 && roots.Count > 0 && roots[0] == t0 && Piece.At(k - 1, 0, 0, 0, t0, _scale) == target) roots.RemoveAt(0);
        // A value that jumps across the target at the seam rings the seam; an end that exactly
        // equals the target gives a zero product and adds nothing.
        if (k + 1 < Piece.Intervals && (direct.At(t1) - target) * (Piece.At(k + 1, 0, 0, 0, t1, _scale) - target) < 0)
            roots.Add(t1);

        foreach (var t in roots)
        {
            var points = new float[3 * _points.Length];

            for (var j = 0; j < _points.Length; j++)
            {
                var metres = Frame.Point(t, _points[j].Item1, _points[j].Item2);
                Put(points, j, metres);
            }

            // The ring follows the section points in order and is tagged with the level, not the
            // target, so a -L ring is drawn as L.
            lines.Add(new Isoline(level, points, false));
        }
    }

    /// <summary>
    /// Where the value over the face meets the target: each strip between two neighbouring section points
    /// is cut between the roots of its two fibres, the crossing traced at nine stations, and the pieces are
    /// joined through the root or seam vertices their ends share.
    /// </summary>
    private void Plane(double target, double level, List<Isoline> lines)
    {
        // Key tags: 0 is a fibre root, 1 and 2 are seam crossings before and after a seam, and 3
        // is a section point on a seam. Names count up from zero.
        var names = new Dictionary<(int, int, int), long>();
        // Ends that join nothing get distinct negative ids, which never clash with names.
        long nextOpen = -1;
        // The first request for a key allocates the next name; later requests return the same
        // name.
        long Name((int, int, int) key) => names.TryGetValue(key, out var id) ? id : names[key] = names.Count;

        var fibres = Enumerable.Range(0, Piece.Intervals)
            .Select(k => _section.Select(s => Piece.Fibre(k, s.Item1, s.Item2, _scale)).ToArray()).ToArray();

        long Corner(int J, int j, int side)
        {
            // Start parameter of interval J, which is the seam shared with interval J-1.
            var edge = Piece.Interval(J).Item1;

            // The same corner is reached through the interval before the seam and the one after it, so it
            // is one vertex either way round.
            if (side == 1 && Sign(J - 1, j, edge)
                && Crossing(f(J - 1, j, edge), f(J - 1, j + 1, edge)) == Crossing(f(J, j, edge), f(J, j + 1, edge))) side = 0;

            // Example: seam 2, strip 1, before side gives key (1, 2, 1) and after side gives (2,
            // 2, 1).
            return Name((1 + side, J, j));
        }

        // Value of the section point j fibre less the target, read from interval k.
        double f(int k, int j, double t) => Cubic.At(fibres[k][j], t) - target;
        // Face point on the strip from section point j to j+1, at fraction along of the way
        // across.
        Vec3d Point(int j, double t, double along)
            => Frame.Point(t, _points[j].Item1 + (_points[j + 1].Item1 - _points[j].Item1) * along,
                _points[j].Item2 + (_points[j + 1].Item2 - _points[j].Item2) * along);

        // True only when the two ends of strip j are strictly on opposite sides of the target.
        bool Sign(int k, int j, double t) => System.Math.Sign(f(k, j, t)) * System.Math.Sign(f(k, j + 1, t)) < 0;

        var cut = new List<(long From, long To, List<Vec3d> Points)>();
        // Linear guess at where the value crosses zero between the strip's two ends. Example: 2
        // and -6 give 2/8 = 0.25 of the way from j.
        static double Crossing(double gj, double gn) => System.Math.Clamp(gj - gn == 0 ? 0.5 : gj / (gj - gn), 0, 1);

        for (var k = 0; k < Piece.Intervals; k++)
        {
            var (t0, t1) = Piece.Interval(k);
            // Roots of each fibre in interval k; the prefix counts in before give every root one
            // index across the interval, so strips j-1 and j name the root of fibre j alike.
            var roots = fibres[k].Select(fibre => Cubic.Roots(fibre, target, t0, t1)).ToArray();
            var before = new int[roots.Length + 1];
            for (var j = 0; j < roots.Length; j++) before[j + 1] = before[j] + roots[j].Count;

            for (var j = 0; j + 1 < _points.Length; j++)
            {
                long Vertex(double t)
                {
                    // Matches are exact, which holds because the stretch ends are taken from these
                    // same root lists.
                    var index = roots[j].IndexOf(t);
                    if (index >= 0) return Name((0, k, before[j] + index));
                    index = roots[j + 1].IndexOf(t);
                    if (index >= 0) return Name((0, k, before[j + 1] + index));
                    // Interval ends that are not roots join to seam crossings, named from the
                    // seam's point of view.
                    if (t == t0 && k > 0) return Corner(k, j, 1);
                    if (t == t1 && k + 1 < Piece.Intervals) return Corner(k + 1, j, 0);
                    return nextOpen--;
                }

                // Both end stations and every root of either fibre split the strip into stretches.
                var breaks = new SortedSet<double> { t0, t1 };
                foreach (var t in roots[j]) breaks.Add(t);
                foreach (var t in roots[j + 1]) breaks.Add(t);
                var times = breaks.ToList();

                // Between breakpoints neither fibre changes sign, so the signs at the middle hold for the
                // whole stretch.
                for (var i = 0; i + 1 < times.Count; i++)
                {
                    var start = times[i];
                    var end = times[i + 1];
                    var mid = 0.5 * (start + end);
                    var a = f(k, j, mid);
                    var b = f(k, j + 1, mid);
                    // Only a stretch whose fibres disagree in sign holds a crossing.
                    if (double.IsNaN(a) || double.IsNaN(b) || System.Math.Sign(a) * System.Math.Sign(b) >= 0) continue;

                    // Nine samples give eight pieces along the stretch.
                    var orthogonal = new List<Vec3d>();
                    for (var s = 0; s <= 8; s++)
                    {
                        // The last sample is set to end exactly rather than computed, so its point
                        // meets the next piece.
                        var t = s == 8 ? end : start + (end - start) * s / 8;
                        orthogonal.Add(Point(j, t, Crossing(f(k, j, t), f(k, j + 1, t))));
                    }
                    // The piece's ends are named so that Chains can join it to neighbours at roots
                    // and seams.
                    cut.Add((Vertex(start), Vertex(end), orthogonal));
                }
            }
        }

        // At each seam between intervals, the crossings either side of it are joined across the strip
        // wherever the values before and after the seam lie on opposite sides of the target.
        for (var k = 1; k < Piece.Intervals; k++)
        {
            // Each seam is walked strip by strip, comparing interval k-1 with interval k at the
            // same parameter.
            var edge = Piece.Interval(k).Item1;
            for (var j = 0; j + 1 < _points.Length; j++)
            {
                var before = f(k - 1, j, edge);
                var after = f(k - 1, j + 1, edge);
                var here = f(k, j, edge);
                var there = f(k, j + 1, edge);

                // The strip's two section points bound the seam segment and are shared with the
                // neighbouring strips.
                var crossings = new List<(double T, long Side)> { (0, Name((3, k, j))), (1, Name((3, k, j + 1))) };
                // Crossings on either side of the seam reuse the corner names that the stretch
                // ends used.
                if (Sign(k - 1, j, edge)) crossings.Add((Crossing(before, after), Corner(k, j, 0)));
                if (Sign(k, j, edge)) crossings.Add((Crossing(here, there), Corner(k, j, 1)));
                crossings.Sort((p, q) => p.T.CompareTo(q.T));

                for (var i = 0; i + 1 < crossings.Count; i++)
                {
                    var s = crossings[i];
                    var e = crossings[i + 1];
                    if (!(e.T > s.T)) continue;

                    var middle = 0.5 * (s.T + e.T);
                    // Example: before-side values 1 and -1 and after-side values 1 and 1 give
                    // crossings at 0, 0.5 and 1. At 0.25 both sides are positive, so that part is
                    // skipped; at 0.75 the before side is -0.5 and the after side is 1, so that
                    // stretch of seam is drawn.
                    if ((before + (after - before) * middle) * (here + (there - here) * middle) >= 0) continue;
                    cut.Add((s.Side, e.Side, new List<Vec3d> { Point(j, edge, s.T), Point(j, edge, e.T) }));
                }
            }
        }

        // Every piece ends up in exactly one chain.
        foreach (var chain in Chains(cut))
            lines.Add(new Isoline(level, Flatten(chain), false));
    }

    /// <summary>
    /// The targets a level is looked for at: the level itself, and for an absolute reading of a level
    /// other than zero its negative too.
    /// </summary>
    private double[] EnvelopeTargets(double level)
        => !Absolute || level == 0 ? new[] { level } : new[] { level, -level };

    /// <summary>
    /// The tolerance grows with the size of the level. Example: level 100 gives 1.01e-5.
    /// </summary>
    private static double Tolerance(double level) => 1e-7 * (1 + System.Math.Abs(level));

    /// <summary>
    /// On one interval, where any curve meets a target and the reduced value agrees with the level within
    /// tolerance: a ring across the whole section at each such station, close duplicates dropped.
    /// </summary>
    private void EnvelopeRings(int k, double level, List<Isoline> lines)
    {
        var (t0, t1) = Piece.Interval(k);
        var tolerance = Tolerance(level);

        var crossings = new List<double>();
        for (var c = 0; c < Piece.Curves; c++)
        {
            var direct = Piece.CurvePoly(k, c, 0, 0, _scale);
            foreach (var target in EnvelopeTargets(level))
                foreach (var t in direct.Roots(target, t0, t1))
                    if (System.Math.Abs(Value(k, 0, 0, t) - level) <= tolerance) crossings.Add(t);
        }
        // The seam test uses reduced values on both sides, not a single curve.
        if (k + 1 < Piece.Intervals && (Value(k, 0, 0, t1) - level) * (Value(k + 1, 0, 0, t1) - level) < 0)
            crossings.Add(t1);
        crossings.Sort();
        var distinct = new List<double>();
        // Roots found by several curves or targets differing by 1e-12 or less keep only the first.
        foreach (var t in crossings) if (distinct.Count == 0 || t - distinct[distinct.Count - 1] > 1e-12) distinct.Add(t);
        // As in Rings, a start root is left to the previous interval when that interval already
        // reads the level at t0.
        if (k > 0 && distinct.Count > 0 && distinct[0] == t0 && System.Math.Abs(Value(k - 1, 0, 0, t0) - level) <= tolerance) distinct.RemoveAt(0);

        foreach (var t in distinct)
        {
            var points = new float[3 * _points.Length];
            for (var j = 0; j < _points.Length; j++) Put(points, j, Frame.Point(t, _points[j].Item1, _points[j].Item2));
            lines.Add(new Isoline(level, points, false));
        }
    }

    /// <summary>
    /// The enveloped face: for each curve and target, each strip between neighbouring section points is
    /// cut between the roots of its two fibres, and only the stretches where the reduced value stays within
    /// tolerance of the level are kept, their ends bisected to where it stops doing so.
    /// </summary>
    private void EnvelopePlane(double level, List<Isoline> lines)
    {
        var tol = Tolerance(level);
        // Only fibre roots are named here, keyed by interval, curve, target and root index, so
        // pieces do not join across seams or between curves.
        var names = new Dictionary<(int, int, int, int), long>();
        long nextOpen = -1;
        long Name((int, int, int, int) key) => names.TryGetValue(key, out var id) ? id : names[key] = names.Count;

        var cut = new List<(long From, long To, List<Vec3d> Points)>();
        var targets = EnvelopeTargets(level);
        for (var k = 0; k < Piece.Intervals; k++)
        {
            var (t0, t1) = Piece.Interval(k);
            for (var c = 0; c < Piece.Curves; c++)
            {
                // Fibres of curve c at every shifted section point, in interval k.
                var fibres = _section.Select(s => Piece.CurveFibre(k, c, s.Item1, s.Item2, _scale)).ToArray();
                for (var ti = 0; ti < targets.Length; ti++)
                {
                    var target = targets[ti];
                    var roots = fibres.Select(fibre => Cubic.Roots(fibre, target, t0, t1)).ToArray();
                    var before = new int[roots.Length + 1];
                    for (var j = 0; j < roots.Length; j++) before[j + 1] = before[j] + roots[j].Count;

                    double F(int j, double t) => Cubic.At(fibres[j], t) - target;

                    for (var j = 0; j + 1 < _points.Length; j++)
                    {
                        (Vec3d Point, bool Level) Sample(double t)
                        {
                            var f = F(j, t);
                            var g = F(j + 1, t);
                            // The same crossing fraction as Crossing in Plane: 0.5 when the ends
                            // are equal, clamped to [0, 1].
                            var a = System.Math.Clamp(f - g == 0 ? 0.5 : f / (f - g), 0, 1);
                            var ys = _section[j].Item1 + (_section[j + 1].Item1 - _section[j].Item1) * a;
                            var zs = _section[j].Item2 + (_section[j + 1].Item2 - _section[j].Item2) * a;
                            // The fraction places the point among _points, while the shifted
                            // coordinates above feed Value.
                            var y = _points[j].Item1 + (_points[j + 1].Item1 - _points[j].Item1) * a;
                            var z = _points[j].Item2 + (_points[j + 1].Item2 - _points[j].Item2) * a;
                            var v = Value(k, ys, zs, t);
                            // A sample counts as on the level when the reduced value there lies
                            // within tolerance of it.
                            return (Frame.Point(t, y, z), System.Math.Abs(v - level) <= tol);
                        }

                        long Vertex(double t)
                        {
                            var index = roots[j].IndexOf(t);
                            if (index >= 0) return Name((k, c, ti, before[j] + index));
                            index = roots[j + 1].IndexOf(t);
                            // A stretch end that is not a root joins nothing.
                            if (index < 0) return nextOpen--;
                            return Name((k, c, ti, before[j + 1] + index));
                        }

                        bool Level(double t) => Sample(t).Level;
                        Vec3d Point(double t) => Sample(t).Point;

                        // Bisects from a station at the level towards one beyond it, keeping the last point
                        // still at the level.
                        double Outside(double inside, double outside)
                        {
                            // Forty halvings narrow the gap to 2^-40 of its start, about 9.1e-13
                            // of the sample spacing.
                            for (var step = 0; step < 40; step++)
                            {
                                var middle = 0.5 * (inside + outside);
                                if (Level(middle)) inside = middle; else outside = middle;
                            }
                            return inside;
                        }

                        var crossings = new SortedSet<double> { t0, t1 };
                        foreach (var t in roots[j]) crossings.Add(t);
                        foreach (var t in roots[j + 1]) crossings.Add(t);
                        var times = crossings.ToList();

                        for (var r = 0; r + 1 < times.Count; r++)
                        {
                            var start = times[r];
                            var end = times[r + 1];
                            var mid = 0.5 * (start + end);
                            var f = F(j, mid);
                            var g = F(j + 1, mid);
                            if (double.IsNaN(f) || double.IsNaN(g) || System.Math.Sign(f) * System.Math.Sign(g) >= 0) continue;

                            // Nine stations split the stretch into eighths; the last is exactly
                            // end.
                            var rows = Enumerable.Range(0, 9).Select(s => s == 8 ? end : start + (end - start) * s / 8.0).ToList();
                            // The level test decides which samples lie where this curve governs
                            // the envelope.
                            var kept = rows.Select(Level).ToList();
                            for (var i = 0; i < rows.Count;)
                            {
                                if (!kept[i]) { i++; continue; }
                                var last = i;
                                while (last + 1 < rows.Count && kept[last + 1]) last++;

                                // Where the run starts after a rejected sample, the start is
                                // bisected towards that sample; a run starting at the stretch
                                // start keeps it.
                                var cutStart = i > 0 ? Outside(rows[i], rows[i - 1]) : rows[i];
                                var cutEnd = last + 1 < rows.Count ? Outside(rows[last], rows[last + 1]) : rows[last];
                                var points = new List<double> { cutStart };
                                // Only samples strictly inside the bisected ends are added, so no
                                // station appears twice.
                                for (var row = i; row <= last; row++) if (rows[row] > cutStart && rows[row] < cutEnd) points.Add(rows[row]);
                                // The end is added only when it lies past the start.
                                if (cutEnd > cutStart) points.Add(cutEnd);

                                // Example: a lone kept sample whose bisections move neither end
                                // gives one point, so no piece is added.
                                if (points.Count >= 2)
                                {
                                    // Only an end lying on the stretch's own start or end can be a
                                    // root; bisected ends stay open.
                                    var from = i != 0 ? nextOpen-- : Vertex(start);
                                    var to = last != rows.Count - 1 ? nextOpen-- : Vertex(end);
                                    cut.Add((from, to, points.Select(Point).ToList()));
                                }
                                i = last + 1;
                            }
                        }
                    }
                }
            }
        }

        foreach (var chain in Chains(cut))
            lines.Add(new Isoline(level, Flatten(chain), false));
    }

    private static List<List<Vec3d>> Chains(List<(long From, long To, List<Vec3d> Points)> pieces)
    {
        // Maps each end name to the pieces touching it.
        var at = new Dictionary<long, List<int>>();
        for (var i = 0; i < pieces.Count; i++)
            foreach (var name in new[] { pieces[i].From, pieces[i].To })
            {
                if (!at.TryGetValue(name, out var list)) at[name] = list = new List<int>();
                list.Add(i);
            }

        var used = new bool[pieces.Count];
        var chains = new List<List<Vec3d>>();

        void From(int start, long from)
        {
            var chain = new List<Vec3d>();
            var index = start;
            var reached = from;
            while (true)
            {
                used[index] = true;
                var (a, b, p) = pieces[index];
                // A piece is walked forwards when its From is the name just reached, else its
                // points are reversed.
                var forward = a == reached;
                var points = forward ? p : p.AsEnumerable().Reverse().ToList();
                // After the first piece, the first point is skipped because it repeats the shared
                // end.
                chain.AddRange(chain.Count == 0 ? points : points.Skip(1));

                var next = forward ? b : a;
                // The walk continues with the first unused piece at the far end and stops when
                // none is left.
                var onward = at.TryGetValue(next, out var list) ? list.FirstOrDefault(e => !used[e], -1) : -1;
                if (onward < 0) break;

                index = onward;
                reached = next;
            }
            chains.Add(chain);
        }

        // Chains start first at From ends that touch one piece, then at such To ends, so open ends
        // begin chains. Negative open ids always touch one piece.
        for (var start = 0; start < pieces.Count; start++)
            if (!used[start] && at[pieces[start].From].Count == 1) From(start, pieces[start].From);
        for (var start = 0; start < pieces.Count; start++)
            if (!used[start] && at[pieces[start].To].Count == 1) From(start, pieces[start].To);
        // What is left has every end shared, so it forms loops that start at any piece, and the
        // walk stops when it comes back to the start.
        for (var start = 0; start < pieces.Count; start++)
            if (!used[start]) From(start, pieces[start].From);
        return chains;
    }

    private float[] Flatten(List<Vec3d> chain)
    {
        var points = new float[3 * chain.Count];
        for (var i = 0; i < chain.Count; i++) Put(points, i, chain[i]);
        return points;
    }

    private void Put(float[] pts, int i, Vec3d metres)
    {
        // Metres are divided by MetresPerUnit, the same units as the mesh positions.
        pts[3 * i] = (float)(metres.X / MetresPerUnit);
        pts[3 * i + 1] = (float)(metres.Y / MetresPerUnit);
        pts[3 * i + 2] = (float)(metres.Z / MetresPerUnit);
    }
}
