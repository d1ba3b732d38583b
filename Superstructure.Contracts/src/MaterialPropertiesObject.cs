namespace Superstructure.Contracts;

/// <summary>Making and judging a material's values.</summary>
public static class MaterialPropertiesObject
{
    static double Positive(object? v, string what)
    {
        // The value is checked as a number below, so a NaN fails both tests and is rejected.
        var x = FieldValues.Number(v);

        // The negated comparison also catches NaN, which a plain x <= 0 would let through.
        // Infinity is rejected too.
        if (!(x > 0) || !double.IsFinite(x))
            throw new FieldException($"{what} must be more than zero.");

        return x;
    }

    /// <summary>A Poisson's ratio sits strictly between −1 and ½.</summary>
    static double Ratio(double nu)
    {
        // The comparisons are written negated so that NaN is rejected: both -1 and 0.5 are
        // excluded, and so is NaN.
        if (!(nu > -1) || !(nu < 0.5))
            throw new FieldException(FormattableString.Invariant($"ν = {nu:0.###} is outside -1 to 0.5."));

        return nu;
    }

    public static double E(object? v) => Positive(v, "E");

    public static double Poisson(object? v) => Ratio(FieldValues.Number(v));

    public static double Density(object? v) => Positive(v, "the density");

    /// <summary>
    /// The values a new material starts from.
    /// </summary>
    public static readonly MaterialPropertiesSpec Default = new(
        EPa: 2.1e11,
        Nu: 0.3,
        DensityKgM3: 7850,
        StrengthPa: 355E6
    );
}
