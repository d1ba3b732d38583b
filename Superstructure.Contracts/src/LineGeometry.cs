using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>Pure geometry of a line member: its points, arc sampling,
/// local axes and analysis rows.</summary>
public static class LineGeometry
{
    /// <summary>Longest angular step an arc is cut into: 5°.</summary>
    public const double MaxArcStepRad = 5 * Math.PI / 180;

    public static string RowKey(string memberKey, int index) =>
        index == 0 ? memberKey : $"{memberKey}#{index}";

    /// <summary>Points the member walks, end to end — vertices for a
    /// straight line, a dense polyline for an arc.</summary>
    public static IReadOnlyList<Vec3d> Points(MemberSpec m) =>
        Points(m.Vertices, m.Shape);

    /// <summary>An arc of three points becomes a polyline on the circle
    /// through them, cut so no step exceeds <c>MaxArcStepRad</c>;
    /// anything else is returned as it is.</summary>
    public static IReadOnlyList<Vec3d> Points(IReadOnlyList<Vec3d> vertices, MemberShape shape)
    {
        if (shape != MemberShape.Arc || vertices.Count != 3)
            return vertices;
        // Coincident or collinear points have no circle: they are drawn
        // as the straight line they are.
        if (Arc(vertices[0], vertices[1], vertices[2]) is not
            (var centre, var u, var v, var radius, var span))
            return vertices;
        // At least two segments so an arc always gets a midpoint; the epsilon stops a span that is
        // an exact multiple of the step adding one. A 90° span gives 18 steps.
        var segments = Math.Max(2,
            (int)Math.Ceiling(span / MaxArcStepRad - 1e-9));
        var pts = new List<Vec3d>(segments + 1) { vertices[0] };
        // Interior points only: both ends are the caller's own vertices, so joints with other
        // members match exactly.
        for (var i = 1; i < segments; i++)
        {
            var angle = span * i / segments;
            pts.Add(centre + u * (radius * Math.Cos(angle)) + v * (radius * Math.Sin(angle)));
        }
        pts.Add(vertices[2]);
        return pts;
    }

    public static double Length(MemberSpec m)
    {
        var pts = Points(m);
        var len = 0.0;
        for (var i = 0; i + 1 < pts.Count; i++)
            len += pts[i].DistanceTo(pts[i + 1]);
        return len;
    }

    /// <summary>Circle through three distinct points: centre, unit radial
    /// u toward p0, unit v = n × u, the radius, and the sweep from p0 to
    /// p2 in [0, 2π). Null when the points are coincident or collinear.</summary>
    public static (Vec3d Centre, Vec3d U, Vec3d V, double R, double Span)? Arc(
        Vec3d p0,
        Vec3d p1,
        Vec3d p2)
    {
        // Circumcentre.
        var a = p0 - p2;
        var b = p1 - p2;
        var axb = a.Cross(b);
        var axb2 = axb.Dot(axb);
        var size = Math.Max(a.Length, b.Length);
        // Scale-relative collinearity test: the cross product's magnitude is compared against size
        // squared, so the threshold holds for any unit system.
        if (size <= 1e-12 ||
            Math.Sqrt(axb2) <= 1e-9 * size * size)
            return null;
        // Standard circumcentre formula relative to p2; divides by 2|a×b|², which the check above
        // keeps away from zero.
        var centre = p2 + (b * a.Dot(a) - a * b.Dot(b)).Cross(axb) * (1 / (2 * axb2));

        // Sweep plane: the plane of the three points, turning from p0
        // through p1 to p2.
        var n = (p1 - p0).Cross(p2 - p0).Unit;
        var r = centre.DistanceTo(p0);
        var u = (p0 - centre).Unit;
        var v = n.Cross(u);
        double Angle(Vec3d p)
        {
            var d = p - centre;
            var angle = Math.Atan2(d.Dot(v), d.Dot(u));
            // Shifted into [0, 2π) so a sweep past half a turn keeps its full size rather than
            // wrapping negative.
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        return (centre, u, v, r, Angle(p2));
    }

    /// <summary>Default local-Z for an axis: global Z, or X when the axis
    /// is near vertical, projected off the axis.</summary>
    public static Vec3d DefaultLocalZ(Vec3d axis)
    {
        var u = axis.Unit;
        // Near-vertical axes would leave global Z almost parallel, so X is used to keep the
        // projection non-degenerate.
        Vec3d basis = Math.Abs(u.Z) > 0.999 ? new(1, 0, 0) : new(0, 0, 1);
        var projected = basis - u * basis.Dot(u);
        return projected.Unit;
    }

    /// <summary>Rodrigues rotation of <paramref name="v"/> about a unit
    /// axis (right-hand rule).</summary>
    public static Vec3d Rotate(Vec3d v, Vec3d axis, double radians)
    {
        var c = Math.Cos(radians);
        var s = Math.Sin(radians);
        return v * c + axis.Cross(v) * s + axis * (axis.Dot(v) * (1 - c));
    }

    /// <summary>Whether the member's stored local-Z is not parallel to its
    /// first axis; true when none is stored.</summary>
    public static bool LocalZUsable(MemberSpec m)
    {
        if (m.LocalZ is not { } a)
            return true;
        var axis = FirstAxis(Points(m));
        // Tests the perpendicular part of the unit vector, matching the 1e-6 threshold used in
        // StartLocalZ.
        return (a.Unit - axis * a.Unit.Dot(axis)).Length > 1e-6;
    }

    /// <summary>The stored local-Z projected off the member's first axis,
    /// or the default one when none was stored or it's ~parallel to the
    /// axis, turned by the member's angle.</summary>
    public static Vec3d StartLocalZ(MemberSpec m) =>
        StartLocalZ(m, FirstAxis(Points(m)));

    /// <summary>Right-hand screw angle from <see
    /// href="LineGeometry.DefaultLocalZ(Vec3d)"/> to the start
    /// local-Z, about the first axis; the member's own angle when it has
    /// fewer than two vertices.</summary>
    public static double Rotation(MemberSpec m)
    {
        if (m.Vertices.Count < 2)
            return m.AngleRad;
        var axis = FirstAxis(Points(m));
        var localZ = DefaultLocalZ(axis);
        var z = StartLocalZ(m, axis);
        // Signed angle about the axis: the sine part comes from the cross product, so the sign
        // follows the right-hand rule.
        return Math.Atan2(axis.Dot(localZ.Cross(z)), localZ.Dot(z));
    }

    private static Vec3d StartLocalZ(MemberSpec m, Vec3d axis)
    {
        var raw = m.LocalZ is { } z ? z.Unit : Vec3d.Zero;
        var projected = raw - axis * raw.Dot(axis);
        // A stored Z parallel to the axis projects to ~zero, so it falls back to the default
        // rather than normalising noise.
        var start = projected.Length > 1e-6 ? projected.Unit : DefaultLocalZ(axis);
        return m.AngleRad == 0 ? start : Rotate(start, axis, m.AngleRad).Unit;
    }

    private static Vec3d FirstAxis(IReadOnlyList<Vec3d> pts)
    {
        for (var i = 0; i + 1 < pts.Count; i++)
        {
            var d = pts[i + 1] - pts[i];
            if (d.Length > 1e-12)
                return d.Unit;
        }

        // Every segment is zero length: any unit axis will do, and X keeps results defined.
        return new(1, 0, 0);
    }

    /// <summary>The member's rows — one per analysis element, in point
    /// order. Local-Z starts from the start local-Z and is carried along
    /// the points, rotated by each turn of the tangent.</summary>
    public static List<MemberRow> Rows(MemberSpec m)
    {
        var pts = Points(m);
        // Zero or one point gives no rows.
        var rows = new List<MemberRow>(Math.Max(pts.Count - 1, 0));
        if (pts.Count < 2)
            return rows;
        var axis = FirstAxis(pts);

        // Start plane, then the strip around a moving tangent.
        var z = StartLocalZ(m, axis);
        for (var i = 0; i + 1 < pts.Count; i++)
        {
            var d = pts[i + 1] - pts[i];
            // Zero-length steps keep the previous axis and Z, yet still get a row so indices
            // follow point order.
            if (d.Length > 1e-12)
            {
                var next = d.Unit;
                var turn = axis.Cross(next);
                var angle = Math.Atan2(turn.Length, axis.Dot(next));
                // Parallel transport: Z turns with the tangent about their common normal, avoiding
                // a twist that a fresh default per segment would bring.
                if (turn.Length > 1e-12)
                    z = Rotate(z, turn.Unit, angle);
                var projected = z - next * z.Dot(next);
                // Re-projection removes drift from repeated rotations; an antiparallel step leaves
                // no usable turn, so the default is taken.
                z = projected.Length > 1e-6 ? projected.Unit : DefaultLocalZ(next);
                axis = next;
            }

            rows.Add(new(
                RowKey(m.Key, i),
                i,
                pts[i],
                pts[i + 1],
                z,
                i == 0 ? m.ReleasesA : Releases.None,
                i + 2 == pts.Count ? m.ReleasesB : Releases.None));
        }

        return rows;
    }

    /// <summary>Each row's [a, b] as fractions of the whole member's
    /// length. A zero-length member gives every row [0, 1].</summary>
    public static List<(string Key, double A, double B)> RowFractions(MemberSpec m)
    {
        var rows = Rows(m);
        var total = rows.Sum(r => r.LengthM);
        var list = new List<(string, double, double)>(rows.Count);
        var cum = 0.0;
        foreach (var row in rows)
        {
            var next = cum + row.LengthM;
            // Fractions come from cumulative chord lengths; rows of 3 and 1 give [0, 0.75] and
            // [0.75, 1].
            list.Add((row.Key, total > 0 ? cum / total : 0, total > 0 ? next / total : 1));
            cum = next;
        }

        return list;
    }
}
