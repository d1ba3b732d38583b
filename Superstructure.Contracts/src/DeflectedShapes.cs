using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// The deflected shapes of bars from their node translations and rotations, honouring the rotations released at the bar ends.
/// </summary>
public static class DeflectedShapes
{
    /// <summary>
    /// Deflected shape of one bar, one curve per segment between consecutive stations in <paramref name="rest"/>. <paramref name="translation"/> holds each station's displacement, <paramref name="rotation"/> its rotation, null where unknown. <paramref name="localZ"/> fixes the bar's local Z axis. <paramref name="releasesA"/> and <paramref name="releasesB"/> release rotations at the first and last station. Unknown or released bending slopes follow a smooth spline, unknown twists are interpolated linearly.
    /// </summary>
    public static ElementCurve[] Member(IReadOnlyList<Vec3d> rest, IReadOnlyList<Vec3d> translation, IReadOnlyList<Vec3d?> rotation,
        Vec3d? localZ = null, Releases releasesA = null, Releases releasesB = null)
    {
        int n = rest.Count - 1;
        // Returns an empty array, not null, when there are fewer than two stations or the lists
        // differ in length.
        if (n < 1 || translation.Count != rest.Count || rotation.Count != rest.Count)
            return [];

        Releases relA = releasesA ?? Releases.None, relB = releasesB ?? Releases.None;
        // A released end rotation counts as unknown, so the spline decides the slope there.
        bool Known(int i, bool releasedAtA, bool releasedAtB) => rotation[i].HasValue && !(i == 0 && releasedAtA) && !(i == n && releasedAtB);
        Vec3d ex = (rest[n] - rest[0]).Unit;
        // For coincident end stations, global X is used as the axis so that a frame still exists.
        if (ex.Length == 0)
            ex = new Vec3d(1, 0, 0);
        Vec3d ez = ElementCurve.PerpendicularZ(ex, localZ), ey = ez.Cross(ex);
        double[] s = new double[n + 1];
        for (int k = 0; k < n; k++)
            s[k + 1] = s[k] + rest[k].DistanceTo(rest[k + 1]);
        // Bending about Z sets the slope of v (along ey); bending about Y sets the slope of w with
        // the opposite sign.
        double[] mv = Slopes(s, i => translation[i].Dot(ey), i => Known(i, relA.ZZ, relB.ZZ) ? rotation[i].Value.Dot(ez) : null);
        double[] mw = Slopes(s, i => translation[i].Dot(ez), i => Known(i, relA.YY, relB.YY) ? -rotation[i].Value.Dot(ey) : null);
        double[] twist = Linear(s, i => Known(i, relA.XX, relB.XX) ? rotation[i].Value.Dot(ex) : null);
        bool[] lateral = new bool[n + 1];
        for (int k = 0; k <= n; k++)
            lateral[k] = !Known(k, relA.ZZ, relB.ZZ) || !Known(k, relA.YY, relB.YY);
        ElementCurve[] curves = new ElementCurve[n];
        for (int k = 0; k < n; k++)
        {
            // The Chord source is used only when both ends have both bending rotations known, i.e.
            // nothing was inferred.
            ShapeSource source = lateral[k] || lateral[k + 1] ? ShapeSource.NodeRotations : ShapeSource.Chord;
            curves[k] = ElementCurve.Build(rest[k], rest[k + 1], translation[k], Twist(k), translation[k + 1], Twist(k + 1),
                source: source);
        }
        return curves;

        // Converts local slopes back to a rotation vector: v′ is about ez, and w′ is the negated
        // rotation about ey.
        Vec3d Twist(int i) => ex * twist[i] + ey * -mw[i] + ez * mv[i];
    }

    /// <summary>The slopes of the cubic spline which passes its sampled values in <paramref name="displacement"/> with continuous curvature at every interior node and free ends; <paramref name="knownSlope"/> fixes a node's slope when it's not null</summary>
    internal static double[] Slopes(double[] x, Func<int, double> displacement, Func<int, double?> knownSlope)
    {
        int last = x.Length - 1;
        double[] sub = new double[last + 1], dia = new double[last + 1], sup = new double[last + 1], load = new double[last + 1];
        for (int k = 0; k <= last; k++)
        {
            double? known = knownSlope(k);
            if (known is double value)
            {
                // A known slope becomes an identity row, and that unknown is fixed.
                dia[k] = 1;
                load[k] = value;
            }
            else if (k == 0)
            {
                double h = x[1] - x[0];
                // A free end uses the natural-spline condition 2m0 + m1 = 3Δ/h.
                dia[k] = 2;
                sup[k] = 1;
                load[k] = h > 0 ? 3 * (displacement(1) - displacement(0)) / h : 0;
            }
            else if (k == last)
            {
                double h = x[last] - x[last - 1];
                sub[k] = 1;
                dia[k] = 2;
                load[k] = h > 0 ? 3 * (displacement(last) - displacement(last - 1)) / h : 0;
            }
            else
            {
                double left = x[k] - x[k - 1], right = x[k + 1] - x[k];
                if (left <= 0 || right <= 0) // coincident stations: the slope is set to zero
                {
                    dia[k] = 1;
                    load[k] = 0;
                    continue;
                }
                sub[k] = 1 / left;
                dia[k] = 2 * (1 / left + 1 / right);
                sup[k] = 1 / right;
                // This gives curvature continuity at an interior node, written in slopes with
                // weights 1/h and 3Δ/h².
                load[k] = 3 * ((displacement(k) - displacement(k - 1)) / (left * left) + (displacement(k + 1) - displacement(k)) / (right * right));
            }
        }

        // Thomas forward elimination without pivoting; all diagonals are at least 1 and rows
        // dominate, so none become zero.
        for (int k = 1; k <= last; k++)
        {
            double f = sub[k] / dia[k - 1];
            dia[k] -= f * sup[k - 1];
            load[k] -= f * load[k - 1];
        }

        double[] slopes = new double[last + 1];
        slopes[last] = load[last] / dia[last];
        for (int k = last - 1; k >= 0; k--)
            slopes[k] = (load[k] - sup[k] * slopes[k + 1]) / dia[k];
        return slopes;
    }

    /// <summary>A piecewise linear curve through its sampled values in <paramref name="known"/>; unknown values are interpolated between the known stations around them and held at the first or last known value beyond them.</summary>
    internal static double[] Linear(double[] x, Func<int, double?> known)
    {
        int n = x.Length;
        double[] values = new double[n];
        List<int> kept = [];
        for (int k = 0; k < n; k++)
        {
            if (known(k) is double value)
            {
                values[k] = value;
                kept.Add(k);
            }
        }

        if (kept.Count == 0)
            return values;
        for (int k = 0; k < n; k++)
        {
            if (known(k) is not null)
                continue;
            int next = kept.FindIndex(j => j > k);
            // Stations past the last known one hold that value; stations before the first known
            // one hold the first value.
            if (next < 0)
                values[k] = values[kept[^1]];
            else if (next == 0)
                values[k] = values[kept[0]];
            else
            {
                int i = kept[next - 1], j = kept[next];
                // Coincident known stations take the left value instead of dividing by zero.
                double local = x[j] > x[i] ? (x[k] - x[i]) / (x[j] - x[i]) : 0;
                values[k] = values[i] + (values[j] - values[i]) * local;
            }
        }

        return values;
    }

}
