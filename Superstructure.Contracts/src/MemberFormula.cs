using System.Globalization;
using System.Text;

namespace Superstructure.Contracts;

/// <summary>One member of a piecewise formula over <c>[X0, X1]</c>: the cubic
/// <c>C0 + C1x + C2x² + C3x³</c> in the position <c>x</c>.</summary>
public readonly record struct MemberFormula(
    double X0,
    double X1,
    double C0,
    double C1,
    double C2,
    double C3)
{
    /// <summary>Its value at <paramref name="x"/>.</summary>
    public double At(double x) => C0 + (x * (C1 + (x * (C2 + (x * C3)))));

    /// <summary>The same member with its domain divided by <paramref name="metres"/> and
    /// each term scaled by <paramref name="value"/> and the matching power of
    /// <paramref name="metres"/>.</summary>
    public MemberFormula In(double value, double metres) => new(
        X0: X0 / metres,
        X1: X1 / metres,
        C0: C0 * value,
        C1: C1 * value * metres,
        C2: C2 * value * metres * metres,
        C3: C3 * value * metres * metres * metres);

    /// <summary>The body as a function of a reading <c>x</c>, written term by term.</summary>
    public override string ToString()
    {
        double[] terms = [C0, C1, C2, C3];

        // The reach is the member's largest position, so the pruning is scale-agnostic.
        double reach = Math.Max(Math.Abs(X0), Math.Abs(X1));

        // Each term is weighed at the member's reach. At reach 100, a C3 of 1e-6 weighs 1, against
        // C0 = 80 weighing 80.
        double[] sizes = terms
            .Select((term, power) => Math.Abs(term) * Math.Pow(reach, power))
            .ToArray();

        // An all-zero member gives atol 0, so every term is dropped and the text is "0".
        double atol = 1e-12 * sizes.Max();

        StringBuilder formula = new();

        for (int power = 0; power < 4; power++)
        {
            // A term negligible against the largest of the member's own terms over its
            // reach is float noise and left out.
            if (sizes[power] <= atol)
            {
                continue;
            }

            // The first kept term takes only a bare minus sign. Later terms take a spaced sign,
            // which Magnitude splits on.
            formula.Append(formula.Length == 0 ? (terms[power] < 0 ? "-" : "") :
                (terms[power] < 0 ? " - " : " + "));

            // The sign was already written, so the number is printed unsigned. A leading '-' then
            // only ever comes from the first term.
            formula.Append(Number(Math.Abs(terms[power])));

            if (power > 0)
            {
                formula.Append("*x");
            }

            if (power > 1)
            {
                formula.Append('^').Append(power);
            }
        }

        return formula.Length == 0 ? "0" : formula.ToString();
    }

    /// <summary>A value for a formula's text: invariant culture, ten significant digits,
    /// and the exponent spelled <c>*10^n</c> where .NET spells it <c>E+n</c>.</summary>
    public static string Number(double v)
    {
        // G10 switches to exponent form for very large or small values, e.g. 1.5E+20. That
        // mantissa becomes "1.5*10^20".
        string invariant = v.ToString("G10", CultureInfo.InvariantCulture);
        int exponent = invariant.IndexOf('E');

        return exponent < 0 ? invariant :
            invariant[..exponent] + "*10^" +
            int.Parse(invariant[(exponent + 1)..], CultureInfo.InvariantCulture);
    }

    /// <summary>One function of a reading <c>x</c> tracing <c>along</c> — each member's
    /// value while x stays at or under its end, nested: <c>If(x≤84.5, 80-0.31x,
    /// If(x≤95.87, -3103+92.89x-0.55x^2, 320.55-4.01x))</c>.</summary>
    public static string Function(IReadOnlyList<MemberFormula> along)
    {
        // Contiguous equal members are one member.
        List<MemberFormula> joined = Joined(along);

        if (joined.Count == 0)
        {
            return "";
        }

        StringBuilder formula = new();

        // Each member but the last opens an If on its own end. The last member is the final else,
        // with no bound.
        for (int i = 0; i + 1 < joined.Count; i++)
        {
            formula.Append("If(x≤").Append(Number(joined[i].X1)).Append(", ")
                .Append(joined[i]).Append(", ");
        }

        // One ')' closes each open If. Three members give "If(x≤a, A, If(x≤b, B, C))".
        formula.Append(joined.Last()).Append(')', joined.Count - 1);

        return formula.ToString();
    }

    /// <summary>The function's magnitude at a reading <c>x</c>: the sum of the absolute
    /// terms of the first body whose end x stays at or under, read at that end; past every
    /// seam, the last body read at <paramref name="end"/>. Text it cannot read gives NaN.</summary>
    public static double Magnitude(string function, double x, double end)
    {
        if (function.Length == 0)
        {
            return 0;
        }

        double Terms(string formula, double at)
        {
            double value = 0;

            // Turning " - " into " + " only loses signs, and Terms sums absolute values anyway. A
            // mantissa like "1.5*10^-3" has no spaces, so its sign survives.
            foreach (string term in formula.Replace(" - ", " + ").Split(" + "))
            {
                string text = term.StartsWith('-') ? term[1..] : term;

                // "*x^2" and "*x^3" do not end in "*x", so the order of checks cannot pick the
                // wrong degree.
                int degree = text.EndsWith("*x", StringComparison.Ordinal) ? 1 :
                    text.EndsWith("*x^2", StringComparison.Ordinal) ? 2 :
                        text.EndsWith("*x^3", StringComparison.Ordinal) ? 3 : 0;

                string number = degree switch
                {
                    0 => text,
                    1 => text[..^2],
                    _ => text[..^4],
                };

                // Terms are read at the seam or the end, not at x. The result bounds the body over
                // its domain rather than giving its value.
                value += Math.Abs(Read(number)) * Math.Pow(at, degree);
            }

            return value;
        }

        // A value written in Number's shape: plain decimal, or a mantissa and *10^n's
        // power of ten.
        double Read(string number)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            int tens = number.IndexOf("*10^", StringComparison.Ordinal);

            if (!double.TryParse(tens < 0 ? number : number[..tens],
                NumberStyles.Float, c, out double mantissa))
            {
                return double.NaN;
            }

            if (tens < 0)
            {
                return mantissa;
            }

            // The exponent is parsed from the 4 characters after "*10^". A leading minus is
            // allowed, e.g. "2.5*10^-7".
            return int.TryParse(number[(tens + 4)..], NumberStyles.AllowLeadingSign, c, out int power)
                ? mantissa * Math.Pow(10, power)
                : double.NaN;
        }

        // Dropping the closing parens leaves alternating "If(x≤seam" and body pieces, with the
        // final body last.
        string[] bodies = function.TrimEnd(')').Split(", ");
        int at_ = 0;

        while (true)
        {
            if (at_ == bodies.Length - 1)
            {
                return Terms(bodies[at_], end);
            }

            // An odd-length split, or a seam piece that does not start the If, means the text is
            // not in Function's shape.
            if (at_ + 1 >= bodies.Length || !bodies[at_].StartsWith("If(x≤", StringComparison.Ordinal))
            {
                return double.NaN;
            }

            double seam = Read(bodies[at_]["If(x≤".Length..]);

            if (double.IsNaN(seam))
            {
                return double.NaN;
            }

            if (x <= seam)
            {
                return Terms(bodies[at_ + 1], seam);
            }

            // Skips one seam and its body to reach the next If.
            at_ += 2;
        }
    }

    /// <summary>The same run member by member, joining each adjoining pair the function
    /// would — the comparison <see cref="Function"/> makes printing it.</summary>
    public static List<MemberFormula> Joined(IReadOnlyList<MemberFormula> along)
    {
        List<MemberFormula> joined = new();

        foreach (MemberFormula member in along)
        {
            // Merging needs both a shared boundary, within a relative 1e-9, and equal cubics under
            // Same.
            if (joined.Count > 0 &&
                Math.Abs(joined[^1].X1 - member.X0) < 1e-9 * Math.Max(1, Math.Abs(member.X0)) &&
                joined[^1].Same(member))
            {
                // The merged member keeps the first member's coefficients and takes the later end.
                joined[^1] = joined[^1] with { X1 = member.X1 };

                continue;
            }

            joined.Add(member);
        }

        return joined;
    }

    private bool Same(MemberFormula o)
    {
        // The reach covers the merged span, so a difference that grows far along the member still
        // counts.
        double reach = Math.Max(Math.Max(Math.Abs(X0), Math.Abs(X1)), Math.Abs(o.X1));
        double Size(MemberFormula f) => Math.Abs(f.C0) + reach * (Math.Abs(f.C1)
            + reach * (Math.Abs(f.C2) + reach * Math.Abs(f.C3)));

        // Two members match when their coefficient difference, weighed at the reach, is within
        // 1e-6 of the larger size.
        return Size(this with { X1 = o.X1, C0 = C0 - o.C0, C1 = C1 - o.C1,
            C2 = C2 - o.C2, C3 = C3 - o.C3 }) <= 1e-6 * Math.Max(Size(this), Size(o));
    }
}
