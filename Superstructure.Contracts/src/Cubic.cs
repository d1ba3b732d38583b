namespace Superstructure.Contracts;

/// <summary>The cubic C0 + C1·t + C2·t² + C3·t³, and what is taken from it: its value, where
/// it crosses a level, where it turns, and the range it covers.</summary>
public static class Cubic
{
    public static double At((double C0, double C1, double C2, double C3) c, double t) =>
        c.C0 + t * (c.C1 + t * (c.C2 + t * c.C3));

    /// <summary>The turning points lying strictly between t0 and t1, ascending. The derivative
    /// is quadratic and is solved in closed form.</summary>
    public static List<double> TurningPoints((double C0, double C1, double C2, double C3) c, double t0, double t1)
    {
        var roots = new List<double>();
        // The derivative is a·t² + b·t + k; k stands for its constant term since c holds the
        // cubic.
        double a = 3 * c.C3, b = 2 * c.C2, k = c.C1;
        double scale = Math.Abs(a) + Math.Abs(b) + Math.Abs(k);
        if (scale == 0)
        {
            return roots;
        }
        // A leading term under 1e-12 of the others is taken as zero, since dividing by it would
        // give a huge root of no use.
        if (Math.Abs(a) <= 1e-12 * scale)
        {
            if (b != 0)
            {
                roots.Add(-k / b);
            }
        }
        else
        {
            // q = -(b + sign(b)·sqrt(b² − 4ac))/2 and the two roots q/a and c/q: the formula
            // whose large root is taken by a division rather than lost to a subtraction.
            double d = b * b - 4 * a * k;
            if (d == 0)
            {
                roots.Add(-b / (2 * a));
            }
            else if (d > 0)
            {
                double q = -0.5 * (b + Math.CopySign(Math.Sqrt(d), b));
                roots.Add(q / a);
                if (q != 0)
                {
                    // The second root is k/q, which is found by division; when q is zero both
                    // roots are zero and the first already holds it.
                    roots.Add(k / q);
                }
            }
        }
        // Only roots strictly inside the interval are kept, and a repeated root is kept once.
        return roots.Where(t => t > t0 && t < t1).Distinct().OrderBy(t => t).ToList();
    }

    /// <summary>The parameters in [t0, t1] where the cubic takes a level, ascending.</summary>
    public static List<double> Roots((double C0, double C1, double C2, double C3) c, double level, double t0, double t1)
    {
        return new Poly([c.C0, c.C1, c.C2, c.C3]).Roots(level, t0, t1);
    }

    /// <summary>The least and the greatest the cubic takes over [t0, t1]: at its ends and its
    /// turning points.</summary>
    public static (double Min, double Max) Range((double C0, double C1, double C2, double C3) c, double t0, double t1)
    {
        // A cubic takes its extremes at the ends or at the turning points, so these few values are
        // enough.
        double min = Math.Min(At(c, t0), At(c, t1)), max = Math.Max(At(c, t0), At(c, t1));
        foreach (var t in TurningPoints(c, t0, t1))
        {
            double value = At(c, t);
            min = Math.Min(min, value);
            max = Math.Max(max, value);
        }
        return (min, max);
    }
}
