using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// A numeric field's colour convention: the stops the mapping uses and the
/// scalar range it maps.
/// </summary>
public sealed class ColourMap
{
    /// <summary>
    /// The map keeps the caller's stop list by reference. Build maps through For.
    /// </summary>
    private ColourMap(
        ColourAxis axis,
        float lo,
        float hi,
        float limit,
        IReadOnlyList<PaletteStop> stops,
        ColourScheme? scheme)
    {
        Axis = axis;
        Lo = lo;
        Hi = hi;
        Limit = limit;
        Stops = stops;
        Scheme = scheme;
    }

    /// <summary>Which value-to-colour mapping the map applies.</summary>
    public ColourAxis Axis { get; }

    /// <summary>The low end of the mapped range.</summary>
    public float Lo { get; }

    /// <summary>The high end of the mapped range.</summary>
    public float Hi { get; }

    /// <summary>The utilisation limit.</summary>
    public float Limit { get; }

    /// <summary>The stops the colours are evaluated over.</summary>
    public IReadOnlyList<PaletteStop> Stops { get; }

    /// <summary>The recognised curated scheme, or null.</summary>
    public ColourScheme? Scheme { get; }

    /// <summary>
    /// Builds the map for the field on <paramref name="axis"/> over the
    /// observed range <paramref name="lo"/> to <paramref name="hi"/>.
    /// A utilisation map always starts at 0 and reaches at least
    /// <paramref name="limit"/>.
    /// </summary>
    /// <param name="gradient">The live theme's colour stops.</param>
    public static ColourMap For(
        IReadOnlyList<PaletteStop> gradient,
        float lo,
        float hi,
        ColourAxis axis,
        float limit = 1f)
    {
        // A null result means the gradient is not a curated scheme. The stops are then wrapped in
        // an unnamed scheme, and the map's Scheme stays null.
        var recognised = ColourSchemes.Recognise(gradient);
        var scheme = recognised ?? ColourScheme.OfStops(gradient);
        switch (axis)
        {
            case ColourAxis.Signed:
            {
                // The fraction of the range where zero falls. Signed maps pass true so the stops
                // can be centred on it.
                var zero = ColourSchemes.ZeroT(lo, hi);
                return new ColourMap(
                    axis, lo, hi, limit,
                    ColourSchemes.EffectiveStops(scheme, zero, true), recognised);
            }
            case ColourAxis.Utilisation:
            {
                // Utilisation always starts at 0, whatever the observed minimum is.
                lo = 0f;
                // A non-finite observed maximum falls back to the limit, so the range stays
                // finite. Otherwise the range is stretched up to the limit, so a lightly used
                // model still shows where 1.0 would sit.
                hi = float.IsFinite(hi) ? Math.Max(hi, limit) : limit;
                return new ColourMap(
                    axis, lo, hi, limit,
                    ColourSchemes.RescaleTopAnchored(scheme, 0.9f), recognised);
            }
            default:
            {
                var zero = ColourSchemes.ZeroT(lo, hi);
                return new ColourMap(
                    axis, lo, hi, limit,
                    ColourSchemes.EffectiveStops(scheme, zero, false), recognised);
            }
        }
    }

    /// <summary>
    /// The value's position t in [0,1] along the map: utilisation maps warp
    /// the ratio against the limit; other maps take (value − lo) / (hi − lo),
    /// clamped. NaN and a degenerate span sit at 0.5.
    /// </summary>
    public float Position(float value)
    {
        // Utilisation uses its own warp against the limit and Hi. Its NaN and range handling live
        // there, not in the clamp below.
        if (Axis == ColourAxis.Utilisation)
            return ColourSchemes.WarpUtil(value, Limit, Hi);
        if (float.IsNaN(value))
            return 0.5f;
        var span = Hi - Lo;
        // A span at or below 1e-30 (Lo equal to Hi, or reversed) would divide by zero or invert.
        // Every value sits at mid-colour instead.
        return span > 1e-30f
            ? Math.Clamp((value - Lo) / span, 0f, 1f)
            : 0.5f;
    }

    /// <summary>
    /// The colour of the value: the stops evaluated at its position.
    /// </summary>
    public Rgb Colour(float value) => ColourSchemes.Eval(Stops, Position(value));

    /// <summary>
    /// The stops discretised to a 256-entry lookup table of packed colours.
    /// </summary>
    public int[] Lut()
    {
        var lut = new int[256];
        for (var i = 0; i < lut.Length; i++)
            lut[i] = ColourSchemes.Eval(Stops, i / 255f).ToArgb();
        return lut;
    }

    /// <summary>
    /// The lookup-table entry a value tones: its position scaled to 0—255.
    /// </summary>
    public int LutIndex(float value)
        => (int)MathF.Round(Position(value) * 255f);

    /// <summary>
    /// The legend's entries: the map's value range divided into
    /// <paramref name="count"/> equal bands, in descending value order, with
    /// any <paramref name="unit"/> appended. A utilisation legend runs from
    /// the limit down to 0, topped by the observed maximum where it exceeds
    /// the limit.
    /// </summary>
    public IReadOnlyList<LegendEntry> Legend(int count = 11, string unit = "")
    {
        // At least two entries, so the count − 1 divisor below is never zero.
        count = Math.Max(2, count);
        var values = new List<float>();
        if (Axis == ColourAxis.Utilisation)
        {
            // The small tolerance keeps a maximum that equals the limit up to float noise from
            // adding a duplicate top row.
            if (Hi > Limit * 1.000001f)
                values.Add(Hi);                                 // the overstressed top
            for (var i = count - 1; i >= 0; i--)
                values.Add(Limit * i / (count - 1));            // ratios, descending
            return values
                .Select(v => new LegendEntry(
                    v, Colour(v),
                    WithUnit(LegendText.Ratio(v), unit)))
                .ToList();
        }
        for (var i = count - 1; i >= 0; i--)
            values.Add(Lo + (Hi - Lo) * i / (count - 1));
        // A value within 1e-6 of the map's magnitude is shown as zero.
        var floor = Math.Max(Math.Max(Math.Abs((double)Lo), Math.Abs((double)Hi)) * 1e-6, 1e-6);
        return values
            .Select(v => new LegendEntry(
                v, Colour(v),
                WithUnit(LegendText.Plain(Math.Abs(v) <= floor ? 0 : v), unit)))
            .ToList();
    }

    /// <summary>
    /// A blank or whitespace unit adds nothing. Otherwise the unit is trimmed and separated by one
    /// space.
    /// </summary>
    private static string WithUnit(string number, string unit)
        => string.IsNullOrWhiteSpace(unit) ? number : number + " " + unit.Trim();
}

/// <summary>
/// The legend's numeric notation: plain decimal notation, never scientific.
/// </summary>
public static class LegendText
{
    /// <summary>
    /// Plain decimal notation with trailing zeros trimmed; NaN and the
    /// infinities read as symbols.
    /// </summary>
    public static string Plain(double v)
    {
        if (double.IsNaN(v))
            return "NaN";
        if (double.IsInfinity(v))
            return v > 0 ? "∞" : "-∞";
        if (v == 0)
            return "0";
        // The power of ten of |v|: 1234 gives 3, 0.05 gives -2. Zero is excluded above because
        // Log10(0) is negative infinity.
        var exponent = (int)Math.Floor(Math.Log10(Math.Abs(v)));
        // Keeps about four significant digits: 1234 gets 0 decimals, 0.05 gets 5 ("0.05000",
        // trimmed to "0.05"). The clamp stops huge values from asking for negative decimals and
        // tiny ones from going past 15.
        var decimals = Math.Clamp(3 - exponent, 0, 15);
        return Trim(v.ToString(
            "F" + decimals.ToString(System.Globalization.CultureInfo.InvariantCulture),
            System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The utilisation ratios' own form: two decimals, trailing zeros
    /// trimmed; a non-finite ratio reads "∞".
    /// </summary>
    public static string Ratio(double v)
        => !double.IsFinite(v) ? "∞"
         : v == 0 ? "0"
         : Trim(v.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));

    private static string Trim(string s)
    {
        // Only trims when there is a decimal point, so integer output such as "1200" keeps its
        // zeros.
        if (s.Contains('.'))
            s = s.TrimEnd('0').TrimEnd('.');
        // Rounding a small negative value can print "-0.000", which trims to "-0". That case, and
        // an empty result, both read "0".
        return s is "-0" or "" ? "0" : s;
    }
}

/// <summary>
/// One row of the colour key: the boundary value, a swatch colour, and the
/// text printed beside it.
/// </summary>
public sealed record LegendEntry(float Value, Rgb Colour, string Label);

/// <summary>
/// A colour as 0—1 red, green and blue channels.
/// </summary>
/// <param name="R">The red channel, 0—1.</param>
/// <param name="G">The green channel, 0—1.</param>
/// <param name="B">The blue channel, 0—1.</param>
public readonly record struct Rgb(float R, float G, float B)
{
    /// <summary>
    /// Two colours mixed: (1 − a)·x + a·y per channel.
    /// </summary>
    public static Rgb Mix(Rgb x, Rgb y, float a)
        => new(x.R * (1 - a) + y.R * a,
               x.G * (1 - a) + y.G * a,
               x.B * (1 - a) + y.B * a);

    /// <summary>
    /// The colour at brightness k — every channel scaled.
    /// </summary>
    public Rgb Times(float k) => new(R * k, G * k, B * k);

    /// <summary>
    /// The channel value as one 0—255 byte, clamped and rounded.
    /// </summary>
    public static int Channel(float v)
        => (int)Math.Round(Math.Clamp(v, 0f, 1f) * 255);

    /// <summary>
    /// The colour as a packed 0xFFRRGGBB int.
    /// </summary>
    public int ToArgb()
        => unchecked((int)0xFF000000) | (Channel(R) << 16) | (Channel(G) << 8) | Channel(B);

    /// <summary>
    /// A packed 0xRRGGBB colour as a Rgb; any alpha byte is ignored.
    /// </summary>
    public static Rgb FromArgb(int argb)
        => new(((argb >> 16) & 0xFF) / 255f,
               ((argb >> 8) & 0xFF) / 255f,
               (argb & 0xFF) / 255f);

    /// <summary>A palette stop's own colour.</summary>
    public static Rgb Of(PaletteStop s) => new(s.R, s.G, s.B);
}

/// <summary>
/// One colour scheme: its name, kind, stops ordered by position, and the
/// identifier of the component it was registered under.
/// </summary>
/// <param name="Name">The scheme's name.</param>
/// <param name="Kind">How the stops are read.</param>
/// <param name="Stops">The stops in ascending position.</param>
/// <param name="Component">The registered component's identifier; empty for
/// schemes built from bare stops.</param>
public sealed record ColourScheme(
    string Name,
    SchemeKind Kind,
    IReadOnlyList<PaletteStop> Stops,
    Guid Component)
{
    /// <summary>The scheme's gray colour.</summary>
    public Rgb Mono { get; init; }

    /// <summary>The colour for the negative limb.</summary>
    public Rgb Neg { get; init; }

    /// <summary>The colour for the positive limb.</summary>
    public Rgb Pos { get; init; }

    /// <summary>Whether the theme's monochrome form applies.</summary>
    public bool ThemeMono { get; init; }

    /// <summary>
    /// An unnamed stops scheme built from the given stops, ordered by position.
    /// </summary>
    public static ColourScheme OfStops(IEnumerable<PaletteStop> stops)
        => new("", SchemeKind.Stops,
            stops.OrderBy(s => s.T).ToList(),
            Guid.Empty);
}
