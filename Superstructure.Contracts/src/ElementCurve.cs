using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>One polynomial piece of a <see cref="ElementCurve"/>, covering the parameter range <see cref="T0"/> to <see cref="T1"/></summary>
/// <param name="T0">This piece's starting parameter</param>
/// <param name="T1">This piece's ending parameter</param>
/// <param name="U">The displacement control points of this piece</param>
/// <param name="R">The rotation control points of this piece</param>
public sealed record ShapePiece(double T0, double T1, Vec3d[] U, Vec3d[] R)
{
    /// <summary>The polynomial degree of this piece</summary>
    public int Degree => Math.Max(1, Math.Max(U.Length - 1, R.Length - 1));
}

/// <summary>The deflected shape of one bar element, as polynomial pieces of displacement and rotation over its rest chord.</summary>
public sealed partial class ElementCurve
{
    /// <summary>
    /// Always holds at least one piece; Displacement, Rotation, Linear and Constant all read the
    /// first and last pieces without checking.
    /// </summary>
    readonly ShapePiece[] _pieces;
    bool? _straight;

    ElementCurve(Vec3d restA, Vec3d restB, ShapePiece[] pieces, ShapeSource source)
    {
        RestA = restA;
        RestB = restB;
        _pieces = pieces;
        Source = source;
    }

    /// <summary>The REST's starting point, a.k.a. this element's lower i point</summary>
    public Vec3d RestA { get; }

    /// <summary>The REST's ending point, a.k.a. this element's higher j point</summary>
    public Vec3d RestB { get; }

    /// <summary>Where the deflection shape came from</summary>
    public ShapeSource Source { get; }

    /// <summary>The rest length (length of the line segment from i to j).</summary>
    public double Length => RestA.DistanceTo(RestB);

    /// <summary>The curve's polynomial pieces, in the order of increasing parameter.</summary>
    public IReadOnlyList<ShapePiece> Pieces => _pieces;

    /// <summary>The first piece's translation control points (the piece of interest in the <see cref="ShapeSource.Chord"/> case).</summary>
    public IReadOnlyList<Vec3d> Displacement => _pieces[0].U;

    /// <summary>The first piece's rotation control points (a.k.a. slopes, the piece of interest in the <see cref="ShapeSource.Chord"/> case).</summary>
    public IReadOnlyList<Vec3d> Rotation => _pieces[0].R;

    /// <summary>True when the displacements vary linearly and the rotations are constant — the shape then adds no information to the displacements.</summary>
    public bool IsStraight
    {
        get
        {
            // Cached after the first read, which is fine because pieces are never replaced after
            // construction.
            bool value = _straight ?? (Linear(p => p.U) && Constant(p => p.R));
            return (bool)(_straight = value);
        }
    }

    bool Constant(Func<ShapePiece, Vec3d[]> of)
    {
        Vec3d first = of(_pieces[0])?.Length > 0 ? of(_pieces[0])[0] : Vec3d.Zero;
        double scale = 0, tolerance;
        foreach (ShapePiece piece in _pieces)
            foreach (Vec3d point in of(piece))
                scale = Math.Max(scale, point.Length);
        // The tolerance is relative to the largest control point, plus a tiny floor so that an
        // all-zero shape still compares as constant.
        tolerance = 1e-6 * scale + 1e-15;
        foreach (ShapePiece piece in _pieces)
            foreach (Vec3d point in of(piece))
                if ((point - first).Length > tolerance)
                    return false;
        return true;
    }

    bool Linear(Func<ShapePiece, Vec3d[]> of)
    {
        // The straight line is measured from the first piece's first point to the last piece's
        // last point, both taken in the global parameter.
        Vec3d first = of(_pieces[0])?.Length > 0 ? of(_pieces[0])[0] : Vec3d.Zero;
        Vec3d[] lastOf = of(_pieces[^1]);
        Vec3d last = lastOf.Length > 0 ? lastOf[^1] : first;
        double scale = 0, tolerance;
        foreach (ShapePiece piece in _pieces)
            foreach (Vec3d point in of(piece))
                scale = Math.Max(scale, point.Length);
        tolerance = 1e-6 * scale + 1e-15;
        foreach (ShapePiece piece in _pieces)
        {
            Vec3d[] points = of(piece);
            for (int k = 0, last1 = points.Length - 1; k <= last1; k++)
            {
                // A single-point piece is checked at its start parameter; otherwise control point
                // k sits at an equal step across the piece, e.g. for T0=0.5, T1=1 and four points,
                // k=2 sits at 0.8333.
                double local = last1 == 0 ? piece.T0 : piece.T0 + (piece.T1 - piece.T0) * k / last1;
                if ((points[k] - (first + (last - first) * local)).Length > tolerance)
                    return false;
            }
        }

        return true;
    }

    /// <summary>The rest centreline point at relative distance <paramref name="t"/> (0 at this element's lower i point, 1 at its higher j point).</summary>
    public Vec3d RestAt(double t) => RestA + (RestB - RestA) * t;

    /// <summary>The deflection shape's displacement vector at relative distance <paramref name="t"/> (0 at this element's lower i point, 1 at its higher j point).</summary>
    public Vec3d DisplacementAt(double t)
    {
        ShapePiece piece = PieceAt(t);
        // The global parameter is mapped into the piece's own 0..1 range before the Bernstein
        // evaluation.
        return Bezier(piece.U.AsSpan(), Local(piece, t));
    }

    /// <summary>The deflection shape's rotation at relative distance <paramref name="t"/> (0 at this element's lower i point, 1 at its higher j point).</summary>
    public Vec3d RotationAt(double t)
    {
        ShapePiece piece = PieceAt(t);
        return Bezier(piece.R.AsSpan(), Local(piece, t));
    }

    /// <summary>The absolute-unit point (with the rest and scaled displacement added) at parameter <paramref name="t"/>.</summary> 
    public Vec3d PointAt(double t, double scale) => RestAt(t) + DisplacementAt(t) * scale;

    /// <summary>dU/d(arc length), the local deflection slope at parameter <paramref name="t"/>, zero over a zero-length member.</summary>
    public Vec3d SlopeAt(double t)
    {
        double length = Length;
        ShapePiece piece = PieceAt(t);
        double span = piece.T1 - piece.T0;
        // A zero-length member, a zero-width piece or a constant polygon has no meaningful slope,
        // so zero is returned instead of dividing by zero.
        if (length <= 0 || span <= 0 || piece.U.Length < 2)
            return Vec3d.Zero;
        int last = piece.U.Length - 1;
        Vec3d[] differences = new Vec3d[last];
        for (int k = 0; k < last; k++)
            differences[k] = (piece.U[k + 1] - piece.U[k]) * last;
        // Dividing by the piece span converts d/dlocal to d/dt, and dividing by the length
        // converts d/dt to d/(arc length).
        return Bezier(differences.AsSpan(), Local(piece, t)) * (1 / (span * length));
    }

    /// <summary>This element's displacement polygon, elevated to <paramref name="degree"/> and scaled, in absolute coordinates</summary>
    public Vec3d[] ControlPoints(int k, double scale, int degree)
    {
        ShapePiece piece = _pieces[k];
        // Elevation keeps the same polynomial, so the rest points can be spread evenly at
        // k1/degree across the piece and added pointwise.
        Vec3d[] points = Elevate(piece.U, degree), absolute = new Vec3d[degree + 1];
        for (int k1 = 0; k1 <= degree; k1++)
            absolute[k1] = RestAt(piece.T0 + (piece.T1 - piece.T0) * k1 / degree) + points[k1] * scale;
        return absolute;
    }

    /// <summary>The first piece's displacement polygon, elevated to its highest degree and scaled.</summary>
    public Vec3d[] ControlPoints(double scale) => ControlPoints(0, scale, Math.Max(1, _pieces[0].U.Length - 1));

    /// <summary>The curve's highest degree among its pieces</summary>
    public int Degree => _pieces.Max(p => Math.Max(1, p.U.Length - 1));

    /// <summary>The chord parameter (0 at the rest I-node, 1 at the rest J-node) of the closest point on this chord to <paramref name="p"/>, a degenerate zero-length chord clamps to 0.</summary>
    public double ParameterOf(Vec3d p)
    {
        Vec3d segment = RestB - RestA;
        double length = segment.Dot(segment);
        // The projection is clamped so that points beyond either end map onto the end of the
        // chord.
        return length > 0 ? Math.Clamp((p - RestA).Dot(segment) / length, 0, 1) : 0;
    }

    /// <summary>A local point carried by its chord like the shadow over a deforming stick, in absolute coordinates</summary>
    public Vec3d PointDrawn(Vec3d p, double scale)
    {
        double t = ParameterOf(p);
        Vec3d point = RestAt(t);
        // The offset from the chord is turned by the scaled rotation, so an attached point follows
        // both the deflection and the twist.
        return point + DisplacementAt(t) * scale + Turned(p - point, RotationAt(t) * scale);
    }

    /// <summary>Right-handed rotation of <paramref name="v"/> by the vector <paramref name="w"/>'s magnitude, about <paramref name="w"/>'s axis</summary>
    public static Vec3d Turned(Vec3d v, Vec3d w)
    {
        double angle = w.Length;
        // Below 1e-12 rad the axis cannot be normalised reliably, and the rotation is negligible
        // anyway.
        return angle < 1e-12 ? v : LineGeometry.Rotate(v, w * (1 / angle), angle);
    }

    /// <summary>The same shape walked from this element's higher j point to its lower i point</summary>
    public ElementCurve Reversed() => new(RestB, RestA, _pieces.Reverse().Select(p => new ShapePiece(1 - p.T1, 1 - p.T0, p.U.Reverse().ToArray(), p.R.Reverse().ToArray())).ToArray(), Source);

    /// <summary>The curve from the solve's deflection shape — knots in metres, positions along the local axes, rotations in radians; null when there are too few values or the length is zero</summary>
    public static ElementCurve FromShape(Vec3d restA, Vec3d restB, Vec3d ex, Vec3d ey, Vec3d ez,
        IReadOnlyList<float> knotsM, IReadOnlyList<float> positionM, IReadOnlyList<float> rotationRad)
    {
        // Each vector is three consecutive floats in local axes ex, ey, ez, mapped to world
        // coordinates.
        Vec3d World(IReadOnlyList<float> c, int at) => ex * c[at] + ey * c[at + 1] + ez * c[at + 2];
        int n = knotsM.Count - 1;
        // Each piece needs 6 quintic displacement points (18 floats) and 5 quartic rotation points
        // (15 floats).
        if (n < 1 || positionM.Count < 18 * n || rotationRad.Count < 15 * n)
            return null;
        // If the last knot is not positive, the rest chord length is used to normalise the knots
        // instead.
        double length = knotsM[^1] > 0 ? knotsM[^1] : restA.DistanceTo(restB);
        if (length <= 0)
            return null;
        ShapePiece[] pieces = new ShapePiece[n];
        for (int k = 0; k < n; k++)
        {
            Vec3d[] u = new Vec3d[6];
            for (int q = 0; q < 6; q++)
                u[q] = World(positionM, 18 * k + 3 * q);
            Vec3d[] r = new Vec3d[5];
            for (int q = 0; q < 5; q++)
                r[q] = World(rotationRad, 15 * k + 3 * q);
            // Knots are divided by the length so that the piece ranges fall within the 0..1 chord
            // parameter.
            pieces[k] = new ShapePiece(knotsM[k] / length, knotsM[k + 1] / length, u, r);
        }

        return new ElementCurve(restA, restB, pieces, ShapeSource.AppShape);
    }

    /// <summary>A linear shape between the end displacements <paramref name="uA"/> and <paramref name="uB"/>, with zero rotation</summary>
    public static ElementCurve Chord(Vec3d restA, Vec3d restB, Vec3d uA, Vec3d uB) =>
        new(restA, restB, new[] { new ShapePiece(0, 1, new[] { uA, uB }, new[] { Vec3d.Zero }) }, ShapeSource.Chord);

    ShapePiece PieceAt(double t)
    {
        // Pieces are searched in order; the last piece also takes t ≥ 1 and any t past every T1.
        for (int k = 0; k + 1 < _pieces.Length; k++)
            if (t < _pieces[k].T1)
                return _pieces[k];
        return _pieces[^1];
    }

    /// <summary>
    /// A degenerate piece evaluates at its start; out-of-range t is clamped to the piece ends.
    /// </summary>
    static double Local(ShapePiece p, double t) => p.T1 > p.T0 ? Math.Clamp((t - p.T0) / (p.T1 - p.T0), 0, 1) : 0;

    /// <summary>The cubic displacement and quadratic rotation curve of a uniform beam element from its end displacements and rotations, optionally with shear flexibility. A zero-length element keeps its end values, the mid rotation being their average.</summary>
    public static ElementCurve Build(Vec3d restA, Vec3d restB, Vec3d uA, Vec3d rotA, Vec3d uB, Vec3d rotB, ShearFlexibility? shear = null, ShapeSource source = ShapeSource.NodeRotations)
    {
        void Plane(double v0, double v1, double m0, double m1, double phi, double at, double[] by, double[] ch)
        {
            // With phi = 0 these reduce to the Hermite cubic in power basis; phi adds the
            // shear-flexible (Timoshenko-style) correction.
            double inv = 1 / (1 + phi);
            by[0] = v0;
            by[1] = inv * (-phi * v0 + at * (1 + 0.5 * phi) * m0 + phi * v1 - at * 0.5 * phi * m1);
            by[2] = inv * (-3 * v0 - at * (2 + 0.5 * phi) * m0 + 3 * v1 - at * (1 - 0.5 * phi) * m1);
            by[3] = inv * (2 * v0 + at * m0 - 2 * v1 + at * m1);
            // ch holds the power coefficients of the rotation, a quadratic whose value at 0 is m0.
            ch[0] = m0;
            ch[1] = inv * (-6 / at * v0 - (4 + phi) * m0 + 6 / at * v1 - (2 - phi) * m1);
            ch[2] = inv * (6 / at * v0 + 3 * m0 - 6 / at * v1 + 3 * m1);
        }

        Vec3d chord = restB - restA;
        double length = chord.Length;
        // For a zero-length element no local frame exists, so end values are repeated into a cubic
        // and a quadratic polygon.
        if (length <= 1e-12)
            return new ElementCurve(restA, restB, new[] { new ShapePiece(0, 1, new[] { uA, uA, uB, uB }, new[] { rotA, (rotA + rotB) * 0.5, rotB }) }, source);
        // ey starts as ex only as the axis passed to PerpendicularZ; the true local Y is ey2 on
        // the next line.
        Vec3d ex = chord * (1 / length), ey = ex, ez = PerpendicularZ(ey, shear?.LocalZ);
        Vec3d ey2 = ez.Cross(ex);
        Vec3d Local(Vec3d v) => new(v.Dot(ex), v.Dot(ey2), v.Dot(ez));
        Vec3d a = Local(uA), b = Local(uB), ra = Local(rotA), rb = Local(rotB);
        double[] p1 = new double[4], c1 = new double[3], p3 = new double[4], c3 = new double[3];
        Plane(a.Y, b.Y, ra.Z, rb.Z, shear?.PhiZ ?? 0, length, p1, c1);
        // In the X-Z plane a positive rotation about Y tilts w negatively, hence the signs flipped
        // on the way in and back out.
        Plane(a.Z, b.Z, -ra.Y, -rb.Y, shear?.PhiY ?? 0, length, p3, c3);
        // Axial displacement and twist vary linearly, so their higher power coefficients are zero.
        double[] xa = new[] { a.X, b.X - a.X, 0d, 0d }, cx = new[] { ra.X, rb.X - ra.X, 0d }, px = CubicBezier(xa), pl = CubicBezier(p1), pn = CubicBezier(p3);
        double[] cr = QuadraticBezier(cx), cn = QuadraticBezier(new[] { -c3[0], -c3[1], -c3[2] }), cl = QuadraticBezier(c1);
        Vec3d[] u = new Vec3d[4], r = new Vec3d[3];
        for (int k = 0; k < 4; k++)
            u[k] = ex * px[k] + ey2 * pl[k] + ez * pn[k];
        for (int k = 0; k < 3; k++)
            r[k] = ex * cr[k] + ey2 * cn[k] + ez * cl[k];
        return new ElementCurve(restA, restB, new[] { new ShapePiece(0, 1, u, r) }, source);
    }

    internal static Vec3d PerpendicularZ(Vec3d ex, Vec3d? given)
    {
        if (given is Vec3d g)
        {
            // The component of the given vector along the axis is removed; a near-parallel vector
            // falls back to the default frame.
            Vec3d z = g - ex * g.Dot(ex);
            if (z.Length > 1e-9)
                return z.Unit;
        }

        return LineGeometry.DefaultLocalZ(ex);
    }

    /// <summary>The Bernstein control values of the cubic with power-basis coefficients <paramref name="a"/>.</summary>
    internal static double[] CubicBezier(double[] a) => [a[0], a[0] + a[1] / 3, a[0] + 2 * a[1] / 3 + a[2] / 3, a[0] + a[1] + a[2] + a[3]];

    /// <summary>
    /// Converts the quadratic's power coefficients to Bernstein control values: b0, b0 + b1/2, b0 +
    /// b1 + b2.
    /// </summary>
    internal static double[] QuadraticBezier(double[] b) => [b[0], b[0] + b[1] / 2, b[0] + b[1] + b[2]];

    /// <summary>Evaluates a Bernstein polynomial (a Bézier curve, or one-dimensional control values) over control points <paramref name="p"/> at parameter <paramref name="t"/></summary>
    public static Vec3d Bezier(IReadOnlyList<Vec3d> p, double t) => p is Vec3d[] one ? Bezier(one.AsSpan(), t) : Bezier(p.ToArray().AsSpan(), t);

    /// <summary>The same evaluation by de Casteljau's steps; an empty polygon gives zero</summary>
    public static Vec3d Bezier(ReadOnlySpan<Vec3d> p, double t)
    {
        if (p.Length == 0) return Vec3d.Zero;
        Vec3d[] w = p.ToArray();
        for (int n = w.Length - 1; n > 0; n--)
            for (int k = 0; k < n; k++)
                w[k] = w[k] * (1 - t) + w[k + 1] * t;
        return w[0];
    }

    /// <summary>The same polynomial raised to <paramref name="degree"/>; an empty polygon gives zero control points</summary>
    public static Vec3d[] Elevate(IReadOnlyList<Vec3d> p, int degree)
    {
        Vec3d[] points = p.ToArray();
        // An empty polygon is treated as the zero polynomial.
        if (points.Length == 0)
            return new Vec3d[degree + 1];
        while (points.Length - 1 < degree)
        {
            int n = points.Length - 1;
            Vec3d[] raised = new Vec3d[n + 2];
            raised[0] = points[0];
            raised[n + 1] = points[n];
            for (int k = 1; k <= n; k++)
            {
                double a = k / (double)(n + 1);
                // Each step raises the degree by one: the new point k is a blend of old points k−1
                // and k with weight k/(n+1).
                raised[k] = points[k - 1] * a + points[k] * (1 - a);
            }
            points = raised;
        }

        return points;
    }

    /// <summary>A cubic Bézier — four control points, parameter <paramref name="t"/> in 0..1</summary>
    public static Vec3d Bezier3(IReadOnlyList<Vec3d> p, double t)
    {
        double omt = 1 - t;
        return p[0] * (omt * omt * omt) + p[1] * (3 * omt * omt * t) + p[2] * (3 * omt * t * t) + p[3] * (t * t * t);
    }

    /// <summary>A quadratic Bézier — three control points, parameter <paramref name="t"/> in 0..1</summary>
    public static Vec3d Bezier2(IReadOnlyList<Vec3d> p, double t)
    {
        double omt = 1 - t;
        return p[0] * (omt * omt) + p[1] * (2 * omt * t) + p[2] * (t * t);
    }
}
