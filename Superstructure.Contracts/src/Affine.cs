using System;

namespace Superstructure.Contracts;

/// <summary>
/// An affine map of 3-space: a 3x3 linear part stored in full, so that no method assumes a
/// rigid motion, and a translation <see cref="T"/>.
/// </summary>
public readonly record struct Affine(
    double Xx, double Xy, double Xz,
    double Yx, double Yy, double Yz,
    double Zx, double Zy, double Zz,
    Vec3d T)
{
    public static readonly Affine Identity =
        new(1, 0, 0, 0, 1, 0, 0, 0, 1, Vec3d.Zero);

    /// <summary>
    /// The translation is added after the linear part, so a point maps as M·p + T while a direction
    /// ignores T.
    /// </summary>
    public Vec3d Point(Vec3d p) => Direction(p) + T;

    public Vec3d Direction(Vec3d v) => new(
        Xx * v.X + Xy * v.Y + Xz * v.Z,
        Yx * v.X + Yy * v.Y + Yz * v.Z,
        Zx * v.X + Zy * v.Y + Zz * v.Z);

    /// <summary>
    /// The determinant of the linear part: the factor by which volumes scale, negative when
    /// the map mirrors.
    /// </summary>
    public double Determinant =>
        Xx * (Yy * Zz - Yz * Zy) - Xy * (Yx * Zz - Yz * Zx) + Xz * (Yx * Zy - Yy * Zx);

    public static Affine Translation(Vec3d t)
    {
        // Starts from the identity linear part so only the translation moves points.
        var m = Identity;
        return m with { T = t };
    }

    /// <summary>
    /// Right handed rotation about a line through <paramref name="centre"/> along
    /// <paramref name="axis"/>, by <paramref name="radians"/>.
    /// The linear part is the Rodrigues matrix - it is orthogonal so its inverse transpose is
    /// itself. The axis is normalised so a caller need not.
    /// </summary>
    public static Affine Rotation(Vec3d centre, Vec3d axis, double radians)
    {
        // The matrix is a rotation only for a unit axis; a zero axis has no defined unit.
        var k = axis.Unit;
        double c = Math.Cos(radians), s = Math.Sin(radians), t = 1 - c;
        var m = new Affine(
            c + k.X * k.X * t, k.X * k.Y * t - k.Z * s, k.X * k.Z * t + k.Y * s,
            k.Y * k.X * t + k.Z * s, c + k.Y * k.Y * t, k.Y * k.Z * t - k.X * s,
            k.Z * k.X * t - k.Y * s, k.Z * k.Y * t + k.X * s, c + k.Z * k.Z * t,
            Vec3d.Zero);
        // Choosing T = centre − R·centre keeps the centre fixed. For example, a quarter turn about
        // Z through (1,0,0) gives T = (1,−1,0), and (1,0,0) maps to itself.
        return m with { T = centre - m.Direction(centre) };
    }

    /// <summary>
    /// Reflection across the plane through <paramref name="point"/> with normal
    /// <paramref name="normal"/>. Its own inverse, with determinant -1. The normal is
    /// normalised so a caller need not.
    /// </summary>
    public static Affine Mirror(Vec3d point, Vec3d normal)
    {
        var n = normal.Unit;
        var m = new Affine(
            1 - 2 * n.X * n.X, -2 * n.X * n.Y, -2 * n.X * n.Z,
            -2 * n.Y * n.X, 1 - 2 * n.Y * n.Y, -2 * n.Y * n.Z,
            -2 * n.Z * n.X, -2 * n.Z * n.Y, 1 - 2 * n.Z * n.Z,
            Vec3d.Zero);
        // A point p maps to p − 2((p − point)·n)n, which splits into R·p + 2(point·n)n. Any point
        // on the plane therefore stays put.
        return m with { T = n * (2 * point.Dot(n)) };
    }

    /// <summary>Uniform scale at <paramref name="factor"/> keeping <paramref name="centre"/> fixed.</summary>
    public static Affine Scale(Vec3d centre, double factor)
    {
        var m = new Affine(
            factor, 0, 0,
            0, factor, 0,
            0, 0, factor,
            Vec3d.Zero);
        // T = centre·(1 − factor) fixes the centre. For example, with centre (2,0,0) and factor 3,
        // 3·2 − 4 = 2.
        return m with { T = centre * (1 - factor) };
    }
}
