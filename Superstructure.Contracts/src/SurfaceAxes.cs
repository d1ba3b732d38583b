using System;
using System.Collections.Generic;

namespace Superstructure.Contracts;

/// <summary>
/// The local frame of a surface ring.
///
/// X is the ring's first edge put square to the ring's normal. Z is the ring's own normal.
/// Y completes the right handed frame.
/// </summary>
public static class SurfaceAxes
{
    /// <summary>
    /// Nil when the ring has fewer than three vertices, has no normal, or its first edge has
    /// (almost) nothing left once put square to the normal.
    /// </summary>
    public static (Vec3d X, Vec3d Y, Vec3d Z)? Of(IReadOnlyList<Vec3d> ring)
    {
        if (ring.Count < 3)
            return null;
        var normal = MemberTypes.Normal(ring);
        if (normal.Length == 0)
            return null;

        var through = ring[1] - ring[0];
        var onto = through - normal * through.Dot(normal);
        // The tolerance is relative to the edge length plus one, so tiny and huge rings are both
        // judged fairly. Written as !(>), it also rejects NaN.
        if (!(onto.Length > 1e-9 * (through.Length + 1)))
            return null;

        var x = onto.Unit;
        // normal × x gives the Y that makes (X, Y, Z) right handed.
        return (x, normal.Cross(x), normal);
    }

    /// <summary>
    /// The direction in the ring's plane at <paramref name="angle"/> from the ring's X axis,
    /// turned about its normal towards Y. Nil when the ring has no frame.
    /// </summary>
    public static Vec3d? Direction(IReadOnlyList<Vec3d> ring, double angle)
    {
        if (Of(ring) is not var (x, y, _))
            return null;
        // An angle of 0 gives X and π/2 gives Y.
        return x * Math.Cos(angle) + y * Math.Sin(angle);
    }

    /// <summary>
    /// The span direction of a surface element, or nil when it has a zero span angle and is
    /// not one-way spanning.
    /// </summary>
    public static Vec3d? SpanDirection(SurfaceSpec s)
    {
        // A one-way span with angle 0 still gets a direction, namely X.
        if (s.SpanAngleRad == 0 && s.Span != SlabSpan.OneWay)
            return null;
        return Direction(s.Vertices, s.SpanAngleRad);
    }

    /// <summary>
    /// The angle of a direction measured about a ring's normal from its X axis. Nil when the
    /// direction has (almost) no part in the ring's plane or when the ring has no frame.
    /// </summary>
    public static double? AngleOf(IReadOnlyList<Vec3d> ring, Vec3d direction)
    {
        if (Of(ring) is not var (x, y, _))
            return null;
        var dx = direction.Dot(x);
        var dy = direction.Dot(y);
        // A direction along the normal has no in-plane part, so Atan2 would give a meaningless
        // angle.
        if (Math.Sqrt(dx * dx + dy * dy) <= 1e-9 * (direction.Length + 1))
            return null;
        return Math.Atan2(dy, dx);
    }

    /// <summary>
    /// Chooses between two angles: <paramref name="given"/> when <paramref name="turned"/> is
    /// the same angle, its negation when <paramref name="turned"/> equals that, and otherwise
    /// <paramref name="turned"/>.
    /// </summary>
    public static double Settled(double given, double turned)
    {
        // Comparing cosine and sine treats angles 2π apart as equal. For example, given 0.1 and
        // turned 0.1 + 2π returns 0.1.
        bool Same(double a, double b) =>
            Math.Abs(Math.Cos(a) - Math.Cos(b)) <= 1e-9 &&
            Math.Abs(Math.Sin(a) - Math.Sin(b)) <= 1e-9;

        if (!Same(turned, given))
            return Same(turned, -given) ? -given : turned;
        return given;
    }
}
