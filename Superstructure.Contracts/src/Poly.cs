namespace Superstructure.Contracts;

/// <summary>A polynomial in one variable, with its coefficients in powers of (t − Origin).</summary>
public readonly record struct Poly(double[] C, double Origin = 0)
{
    public double At(double t)
    {
        double x = t - Origin;
        double value = 0;
        for (int i = C.Length - 1; i >= 0; i--)
        {
            value = value * x + C[i];
        }
        return value;
    }

    public Poly Derivative()
    {
        // A constant has the zero polynomial for its derivative, kept as one coefficient and not
        // as an empty array.
        var c = new double[Math.Max(1, C.Length - 1)];
        for (int i = 1; i < C.Length; i++)
        {
            c[i - 1] = i * C[i];
        }
        return new Poly(c, Origin);
    }

    /// <summary>
    /// The two polynomials must share the origin and have at least as many coefficients as this
    /// one, or the indexing fails.
    /// </summary>
    public Poly Minus(Poly other) => new(C.Select((c, i) => c - other.C[i]).ToArray(), Origin);

    public Poly Plus(Poly other) => new(C.Select((c, i) => c + other.C[i]).ToArray(), Origin);

    public Poly Times(Poly other)
    {
        var c = new double[Math.Max(1, C.Length + other.C.Length - 1)];
        for (int i = 0; i < C.Length; i++)
        {
            for (int j = 0; j < other.C.Length; j++)
            {
                c[i + j] += C[i] * other.C[j];
            }
        }
        return new Poly(c, Origin);
    }

    /// <summary>The greatest value over [t0, t1] and where it is taken: at the ends or the
    /// turning points.</summary>
    public (double t, double Value) Peak(double t0, double t1)
    {
        // When several points tie for the top value, the earliest is kept, since only a strictly
        // greater value replaces it.
        double at = t0, best = At(t0);
        foreach (double t in TurningPoints(t0, t1).Append(t1))
        {
            double value = At(t);
            if (value > best)
            {
                (at, best) =
                    (t, value);
            }
        }
        return (at, best);
    }

    /// <summary>The turning points lying strictly between t0 and t1, ordered. Up to a cubic,
    /// solved in closed form about the origin; of a higher degree, the roots of the
    /// derivative.</summary>
    public List<double> TurningPoints(double t0, double t1)
    {
        if (C.Length <= 4)
        {
            // Solved about the origin, so the interval is moved by it and the roots moved back.
            var c = C;
            double origin = Origin;
            double Coefficient(int i) => i < c.Length ? c[i] : 0;
            return Cubic
                .TurningPoints(
                    (Coefficient(0), Coefficient(1), Coefficient(2), Coefficient(3)), t0 - origin, t1 - origin)
                .Select(t => t + origin)
                .ToList();
        }
        // Above a cubic, the turning points are the roots of the derivative, found with this same
        // method on a lower degree.
        return Derivative().Roots(0, t0, t1).Where(t => t > t0 && t < t1).ToList();
    }

    /// <summary>Every parameter in [t0, t1] where the polynomial takes the level, ascending. A
    /// polynomial that equals the level everywhere gives none.</summary>
    public List<double> Roots(double level, double t0, double t1)
    {
        var c = (double[])C.Clone();
        c[0] -= level;
        var at = new Poly(c, Origin);
        var roots = new List<double>();
        // A polynomial equal to the level everywhere has no single crossing, so none are reported.
        if (c.All(v => v == 0))
        {
            return roots;
        }
        // Between consecutive turning points the polynomial is monotone, so each piece holds
        // at most one crossing, found by bisection where its ends take opposite signs.
        var knots = new List<double> { t0 };
        knots.AddRange(TurningPoints(t0, t1));
        knots.Add(t1);
        for (int i = 0; i + 1 < knots.Count; i++)
        {
            double a = knots[i], b = knots[i + 1];
            double va = at.At(a), vb = at.At(b);
            if (double.IsNaN(va) || double.IsNaN(vb))
            {
                continue;
            }
            // A knot that takes the level exactly is a root, and the bisection is skipped for that
            // piece.
            if (va == 0)
            {
                Add(a);
            }
            else if (vb != 0 && Math.Sign(va) != Math.Sign(vb))
            {
                // The loop stops after 200 halvings, or sooner once the midpoint can no longer
                // move between the two doubles.
                for (int j = 0; j < 200; j++)
                {
                    double m = ((a + b) / 2);
                    if (m <= a || m >= b)
                    {
                        break;
                    }
                    double vm = at.At(m);
                    if (vm == 0)
                    {
                        a = b = m;
                        break;
                    }
                    if (Math.Sign(vm) == Math.Sign(va))
                    {
                        a = m;
                        va = vm;
                    }
                    else
                    {
                        b = m;
                    }
                }
                Add((a + b) / 2);
            }
        }
        // The last knot is checked on its own, since the loop only tests each piece's start for
        // zero.
        if (at.At(t1) == 0)
        {
            Add(t1);
        }
        return roots;

        void Add(double t)
        {
            // Roots found both as a piece end and as the next piece's start are kept once.
            if (roots.Count == 0 || roots[^1] != t)
            {
                roots.Add(t);
            }
        }
    }

    /// <summary>The least and the greatest this takes over [t0, t1]: at its ends and its
    /// turning points.</summary>
    public (double Min, double Max) Range(double t0, double t1)
    {
        double min = Math.Min(At(t0), At(t1)), max = Math.Max(At(t0), At(t1));
        foreach (var t in TurningPoints(t0, t1))
        {
            double value = At(t);
            min = Math.Min(min, value);
            max = Math.Max(max, value);
        }
        return (min, max);
    }
}
