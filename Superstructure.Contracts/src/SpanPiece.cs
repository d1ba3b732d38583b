using System;

namespace Superstructure.Contracts;

// A span's field as piecewise polynomials on the member's parameter.
//
// Coefficients are stored lowest power first within an interval, with the member
// path's [0, 1] coordinate.
public sealed record SpanPiece(float[] TEnd, float[] A, float[] B, float[] C) : System.IEquatable<SpanPiece>
{
    /// <summary>The right endpoint of each interval, except the last - always 1 - in
    /// the member's parameter.</summary>
    public float[] TEnd { init; get; } = TEnd;
    /// <summary>The field's constant terms.</summary>
    public float[] A { init; get; } = A;
    /// <summary>...and its coefficients on the local y: empty when the field does
    /// not vary across the section.</summary>
    public float[] B { init; get; } = B;
    /// <summary>...and on the local z.</summary>
    public float[] C { init; get; } = C;

    /// Curves per interval: `A[(interval * Curves + curve) * Order + k]` is that
    /// curve's `k`-th coefficient.
    public int Curves { init; get; } = 1;

    /// Coefficients per curve, lowest first: the cubic's four.
    public int Order { init; get; } = 4;

    /// Coefficients per curve as the fields are laid out: the recorded order,
    /// at least one.
    int Width => Math.Max(1, Order);

    /// <summary>
    /// For example 24 coefficients with Order 4 and Curves 2 give 3 intervals.
    /// </summary>
    public int Intervals => A.Length / (Width * Math.Max(1, Curves));

    public bool HasField => Intervals > 0;

    /// Each interval's governing check, indexed by interval and curve like the
    /// fields; it may be shorter, and `Governor` answers either way.
    public IReadOnlyList<string> Governors { init; get; } = System.Array.Empty<string>();

    /// <summary>The governing check of one interval's curve, or null when none is
    /// recorded.</summary>
    public string? Governor(int k, int curve)
    {
        int i = k * Math.Max(1, Curves) + curve;
        return i < Governors.Count ? Governors[i] : null;
    }

    /// <summary>Whether the field varies across the section: B holds coefficients
    /// for every interval and curve.</summary>
    public bool Stress => B.Length >= Width * Intervals * Math.Max(1, Curves) && B.Length != 0;

    // The interval's range in the member's parameter.
    public (double From, double To) Interval(int k) => (k == 0 ? 0 : Math.Clamp(TEnd[k - 1], 0f, 1f), k == Intervals - 1 ? 1 : Math.Clamp(TEnd[k], 0f, 1f));

    /// The first curve's cubic coefficients at interval k.
    public (double N, double My, double Mz, double U) Fibre(int k, double y, double z, double scale = 1)
        => CurveFibre(k, 0, y, z, scale);

    /// <summary>One curve's cubic coefficients at the fibre (y, z), scaled.
    /// Indexed as `interval * Curves + curve`.</summary>
    public (double N, double My, double Mz, double U) CurveFibre(int k, int curve, double y, double z, double scale = 1)
    {
        if (Order != 4)
            throw new InvalidOperationException($"This piece's curves have {Order} coefficients, not a cubic's four; read it with CurvePoly.");
        int at = Width * (k * Math.Max(1, Curves) + curve);
        bool biaxial = Stress;
        // Missing coefficients read as zero.
        double Coef(int i) => ((Of(A, at + i)
            + (biaxial ? Of(B, at + i) * y + Of(C, at + i) * z : 0)) * scale);
        return (Coef(0), Coef(1), Coef(2), Coef(3));
    }

    /// <summary>One curve as a polynomial about its interval's origin, so
    /// `Poly.Eval` is the whole method.</summary>
    public Poly CurvePoly(int k, int curve, double y, double z, double scale = 1)
    {
        int at = Width * (k * Math.Max(1, Curves) + curve);
        bool biaxial = Stress;
        var c = new double[Width];
        for (int i = 0; i < c.Length; i++)
            c[i] = (Of(A, at + i) + (biaxial ? Of(B, at + i) * y + Of(C, at + i) * z : 0)) * scale;
        return new Poly(c, Origin(k));
    }

    /// <summary>One field's curve as a polynomial on the same origin `CurvePoly`
    /// recenters on, so the two can be weighted pointwise.</summary>
    public Poly Part(float[] f, int k, int curve)
    {
        int at = Width * (k * Math.Max(1, Curves) + curve);
        var c = new double[Width];
        for (int i = 0; i < c.Length; i++) c[i] = Of(f, at + i);
        return new Poly(c, Origin(k));
    }

    public double At(int k, int curve, double y, double z, double t, double scale = 1)
    {
        int at = Width * (k * Math.Max(1, Curves) + curve);
        bool biaxial = Stress;
        double q = t - Origin(k);
        double v = 0;
        for (int i = Width - 1; i >= 0; i--)
            v = v * q + (Of(A, at + i) + (biaxial ? Of(B, at + i) * y + Of(C, at + i) * z : 0)) * scale;
        return v;
    }

    /// <summary>
    /// Cubics are in the member's parameter; other orders are centred on their interval's start.
    /// </summary>
    double Origin(int k) => Order == 4 ? 0 : Interval(k).From;

    static double Of(float[] f, int i) => f.Length > i ? f[i] : 0;
}
