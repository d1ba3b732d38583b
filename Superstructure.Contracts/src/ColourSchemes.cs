using System.Runtime.CompilerServices;

namespace Superstructure.Contracts;

/// <summary>
/// The app's colour schemes, and the arithmetic behind them. An analysis result is painted with one,
/// which means each value is looked up on its stops.
///
/// This covers building a scheme's stops, finding where zero sits between two limits, blending a
/// gradient's stops, and turning a set of stops back into a named scheme. Turning that blend into
/// pixels stays in the client.
///
/// A scheme's names are bare; <see cref="SchemeGradients"/> holds the words a client shows for them.
/// </summary>
public static class ColourSchemes
{
    /// <summary>Where the oversized run ends and the normal run starts, as a 0-1 fraction of the range.</summary>
    public const float VerdictOversizedEnd = 0.35f;

    /// <summary>Where the heavy run starts.</summary>
    public const float VerdictNormalEnd = 0.6f;

    /// <summary>Where the fails run starts.</summary>
    public const float VerdictHeavyEnd = 0.9f;

    /// <summary>How much of its base colour a mono scheme keeps at its white low end.</summary>
    public const float MonoTint = 0.15f;

    /// <summary>Where on a mono scheme its own colour sits, between the pale and dark stops.</summary>
    public const float MonoBaseAt = 0.55f;

    /// <summary>How far a mono scheme darkens its base colour, at the high end.</summary>
    public const float MonoDark = 0.35f;

    /// <summary>The near-white a diverging scheme holds at its neutral point.</summary>
    public const float DivergingNeutral = 0.94f;

    /// <summary>The most, as a share of the range, a diverging scheme's flanking stops sit from its neutral stop.</summary>
    public const float DivergingFlank = 0.08f;

    /// <summary>How far a diverging scheme's flanking stops fade towards the neutral colour.</summary>
    public const float DivergingFade = 0.7f;

    /// <summary>Where on the utilisation ramp a value at its limit lands, as a share of the ramp.</summary>
    public const float UtilAxisLimitFrac = 0.9f;

    /// <summary>
    /// The number of colours a scheme is baked to for a lookup table.
    /// </summary>
    public const int LutSize = 256;

    /// <summary>The built-in scheme of this name, ignoring case; a scheme imported from a file is not known here.</summary>
    /// <remarks>The description lives in SchemeGradients, where the client reads it.</remarks>
    public static ColourScheme Named(string name) =>
        Builtin.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>Where value zero falls along a range's colour gradient, as 0 to 1, so that a diverging scheme can keep its neutral colour on zero.</summary>
    public static float ZeroT(float lo, float hi)
    {
        // A span of zero or less, as with lo equal to hi or the limits given the wrong way round,
        // puts zero in the middle. With lo = -2 and hi = 6 the span is 8 and zero lands at 2/8 =
        // 0.25; a range entirely above zero clamps to 0, one entirely below to 1.
        float span = hi - lo;
        return span > 1e-30f ? Math.Clamp((0f - lo) / span, 0f, 1f) : 0.5f;
    }

    /// <summary>The colour of these stops at t, blended linearly between the two that bracket it; clamped to the ends.</summary>
    public static Rgb Eval(IReadOnlyList<PaletteStop> stops, float t)
    {
        // With no stops there is nothing to blend, so a mid grey is returned.
        if (stops.Count == 0)
        {
            return new Rgb(0.5f, 0.5f, 0.5f);
        }

        t = Math.Clamp(t, 0f, 1f);
        // This also covers stops whose first position is above 0: everything below it takes the
        // first colour.
        if (t <= stops[0].T)
        {
            return Rgb.Of(stops[0]);
        }

        for (int i = 1; i < stops.Count; i++)
        {
            // The stops are assumed to be in ascending order of T; the first stop at or above t
            // closes the bracket.
            if (t > stops[i].T)
            {
                continue;
            }

            var a = stops[i - 1];
            var b = stops[i];
            float span = b.T - a.T;
            // Two stops at the same position, as FromGrips makes for a divider, give f = 1, so the
            // colour steps to the later stop. With a at 0.25 and b at 0.75, t = 0.5 gives f = 0.5.
            float f = span > 1e-6f ? (t - a.T) / span : 1f;
            return Rgb.Mix(Rgb.Of(a), Rgb.Of(b), f);
        }

        // This is reached only when the last stop sits below 1 and t is above it; the last colour
        // is held to the top.
        return Rgb.Of(stops[^1]);
    }

    /// <summary>The stops a scheme is drawn with, with a diverging scheme's neutral colour anchored at zeroT.
    /// A mono scheme gets three, since it has no stops of its own; a diverging scheme gets up to five: its
    /// two end colours, two flanking stops faded towards the neutral colour by DivergingFade, and the neutral
    /// colour on zero.</summary>
    public static IReadOnlyList<PaletteStop> EffectiveStops(ColourScheme s, float zeroT, bool anchorMid = false)
    {
        List<PaletteStop> stops;

        switch (s.Kind)
        {
            case SchemeKind.Mono:
                // A mono scheme runs from its colour pulled towards white, through the colour itself at
                // MonoBaseAt, to the colour darkened.
                Rgb @base = s.ThemeMono ? ThemeMonoBase : s.Mono;
                // With MonoTint at 0.15 this keeps 15 % of the base colour and 85 % white,
                // assuming Mix returns the first colour at 0.
                Rgb shiny = Rgb.Mix(new Rgb(1f, 1f, 1f), @base, MonoTint);
                Rgb black = @base.Times(MonoDark);
                stops = new List<PaletteStop> { Stop(0f, shiny), Stop(MonoBaseAt, @base), Stop(1f, black) };
                break;
            case SchemeKind.Diverging:
                // A diverging scheme keeps a near-white neutral on zero itself, flanked by stops that fade
                // each side's colour towards it, with the full colours at the ends.
                Rgb neutral = new Rgb(DivergingNeutral, DivergingNeutral, DivergingNeutral);

                // With zero at or next to an end, the block on that side is left out.
                float z = Math.Clamp(zeroT, 0f, 1f);
                var divergingStops = new List<PaletteStop>();
                // The low block needs zero to sit clear of the bottom; within 0.001 of it, the set
                // starts at the neutral stop.
                if (z > 0.001f)
                {
                    divergingStops.Add(Stop(0, s.Neg));

                    // The flanking stop sits at most DivergingFlank from zero, and at most half way to the end.
                    float width = Math.Min(DivergingFlank, z * 0.5f);
                    divergingStops.Add(Stop(z - width, Rgb.Mix(s.Neg, neutral, DivergingFade)));
                }

                divergingStops.Add(Stop(z, neutral));
                if (z < 0.999f)
                {
                    float width = Math.Min(DivergingFlank, (1f - z) * 0.5f);
                    divergingStops.Add(Stop(z + width, Rgb.Mix(s.Pos, neutral, DivergingFade)));
                    divergingStops.Add(Stop(1, s.Pos));
                }

                // A range entirely on one side leaves no room for a block; the set still needs two stops.
                if (divergingStops.Count < 2)
                {
                    // Only the neutral stop is left when zero sits within 0.001 of the top, and a
                    // second stop closes the set. Checking z > 0.5 keeps an ascending order.
                    divergingStops.Add(Stop(1, z > 0.5f ? neutral : s.Pos));
                }

                // A diverging set is already anchored on zeroT, so anchorMid does not apply and it
                // returns here.
                return divergingStops;
            default:
                // The stops are copied so that anchorMid can move them without touching the shared
                // built-in list.
                stops = s.Stops.ToList();
                break;
        }

        if (anchorMid)
        {
            // Moves the scheme's middle onto zeroT: the lower half of the stops is squeezed below it and
            // the upper half above it.
            float mid = Math.Clamp(zeroT, 0.001f, 0.999f);
            for (int i = 0; i < stops.Count; i++)
            {
                float t = stops[i].T;
                // With mid = 0.25, t = 0.5 moves to 0.25 and t = 0.75 moves to 0.25 + 0.25 * 2 *
                // 0.75 = 0.625; 0 and 1 stay where they are.
                stops[i] = stops[i] with { T = t <= 0.5f ? t * 2f * mid : mid + ((t - 0.5f) * 2f * (1f - mid)) };
            }
        }

        return stops;
    }

    /// <summary>
    /// The scheme's stops squeezed into 0 to <paramref name="pos"/>, with the last colour held from there up
    /// to the top. A pos of 1 or more, or a scheme without stops, gives the stops unchanged.
    /// </summary>
    public static IReadOnlyList<PaletteStop> RescaleTopAnchored(ColourScheme s, float pos)
    {
        // A zeroT of 0 matters only for a diverging scheme; here it puts the neutral colour at the
        // bottom.
        IReadOnlyList<PaletteStop> baked = EffectiveStops(s, 0f);
        if (pos >= 1f || baked.Count == 0)
        {
            return baked;
        }

        // With pos = 0.5, a stop at 1 moves to 0.5. A pos at or below 0 stacks every stop at 0.
        List<PaletteStop> anchored = baked.Select(st => st with { T = Math.Clamp(st.T * pos, 0f, 1f) }).ToList();
        // The last colour is repeated at 1 so the band from pos to the top holds it.
        anchored.Add(baked[^1] with { T = 1f });
        return anchored;
    }

    /// <summary>Where a utilisation eta falls on the utilisation ramp, as 0 to 1: linear from zero up to the
    /// limit, which lands at UtilAxisLimitFrac, then linear over the headroom from the limit to displayMax
    /// across the rest of the ramp, clamped at its top. A value that is not finite reads as the top.</summary>
    public static float WarpUtil(float eta, float limit, float displayMax)
    {
        // A missing or zero limit makes any value above zero run into the headroom.
        if (!float.IsFinite(eta))
        {
            return 1f;
        }

        // With limit 1, displayMax 2 and eta 1.5, the result is 0.9 + 0.5 * 0.1 = 0.95; an eta of
        // 0.5 gives 0.45. A negative eta gives a negative result, which this method does not
        // clamp.
        float D = limit > 0f ? limit : 1e-6f;
        // The floor keeps a displayMax at or below the limit from giving a zero or negative
        // divisor.
        float headroom = Math.Max(displayMax - D, 1e-6f);
        return eta <= D ? eta / D * UtilAxisLimitFrac : UtilAxisLimitFrac + (Math.Min((eta - D) / headroom, 1f) * (1f - UtilAxisLimitFrac));
    }

    /// <summary>The gradient a scheme shows: its own stops for a scheme of stops, otherwise its effective stops
    /// with zero in the middle.</summary>
    public static IReadOnlyList<PaletteStop> GradientStops(ColourScheme s) =>
        s.Kind == SchemeKind.Stops ? s.Stops : EffectiveStops(s, 0.5f);

    /// <summary>The built-in scheme these stops are the gradient of, or null if they are not one of ours.</summary>
    /// <remarks>Positions match within 1e-4 and colours by channel.</remarks>
    public static ColourScheme? Recognise(IReadOnlyList<PaletteStop> stops)
    {
        foreach (ColourScheme scheme in Builtin)
        {
            IReadOnlyList<PaletteStop> ours = GradientStops(scheme);
            // The stops are compared in order, so two sets with the same stops in a different
            // order do not match.
            if (ours.Count != stops.Count)
            {
                continue;
            }

            bool same = true;
            for (int i = 0; i < ours.Count && same; i++)
            {
                // Colours are compared as quantised channels, so a gradient that went through a
                // channel-based format can still be recognised.
                same = Math.Abs(ours[i].T - stops[i].T) <= 1e-4f
                    && Rgb.Channel(ours[i].R) == Rgb.Channel(stops[i].R)
                    && Rgb.Channel(ours[i].G) == Rgb.Channel(stops[i].G)
                    && Rgb.Channel(ours[i].B) == Rgb.Channel(stops[i].B);
            }

            if (same)
            {
                return scheme;
            }
        }

        return null;
    }

    /// <summary>The colours of <paramref name="colours"/>, spaced evenly from 0 to 1, as a gradient's stops.</summary>
    /// <remarks>One colour makes the same colour at both ends, and none makes no stops.</remarks>
    public static IReadOnlyList<PaletteStop> EvenlySpaced(IReadOnlyList<Rgb> colours) =>
        colours.Count switch
        {
            0 => Array.Empty<PaletteStop>(),
            1 => [Stop(0f, colours[0]), Stop(1f, colours[0])],
            _ => colours.Select((c, i) => Stop((float)i / (colours.Count - 1), c)).ToList(),
        };

    /// <summary>The gradient's stops from the track's grips: one stop at a grip's position for its colour, a second
    /// at the same position for its divider when the two differ, so the gradient steps there.</summary>
    public static IReadOnlyList<PaletteStop> FromGrips(IEnumerable<(double Pos, Rgb Body, Rgb Divider)> grips)
    {
        var stops = new List<PaletteStop>();
        foreach (var g in grips.OrderBy(g => g.Pos))
        {
            // Positions are sorted before clamping, so positions outside 0 to 1 keep their
            // relative order but stack at the ends.
            float t = (float)Math.Clamp(g.Pos, 0d, 1d);
            stops.Add(Stop(t, g.Body));
            // A divider equal to the body adds no stop, so there is no zero-width step.
            if (g.Divider != g.Body)
            {
                stops.Add(Stop(t, g.Divider));
            }
        }

        return stops;
    }

    /// <summary>A stop at this position from a colour, for building a scheme from colours.</summary>
    public static PaletteStop Stop(float t, Rgb c) => new(t, c.R, c.G, c.B);

    /// <summary>A scheme of these stops, for the built-in list.</summary>
    private static ColourScheme Stops(string name, string component, params (float, float, float, float)[] stops) =>
        new(name, SchemeKind.Stops, stops.Select(s => new PaletteStop(s.Item1, s.Item2, s.Item3, s.Item4)).ToList(), Guid.Parse(component));

    /// <summary>The built-in colour schemes: eight gradients, then Primary on the app's primary colour, Signed,
    /// and the two verdict schemes for utilisation and concrete design.</summary>
    public static readonly IReadOnlyList<ColourScheme> Builtin =
    [
        Stops("Viridis", "d678f124-5789-4fcd-acc6-e8cd1215df8f",
            (0.00f, 0.267f, 0.005f, 0.329f), (0.50f, 0.128f, 0.567f, 0.551f), (1.00f, 0.993f, 0.906f, 0.144f)),
        Stops("Blue-red", "147819a7-a199-423d-a216-1472c9c52d85",
            (0.00f, 0.120f, 0.280f, 0.820f), (0.50f, 0.94f, 0.94f, 0.94f), (1.00f, 0.830f, 0.13f, 0.12f)),
        Stops("Rainbow", "913182bd-2d48-4e45-a669-92a27bd80635",
            (0.00f, 0.0f, 0.0f, 0.85f), (0.25f, 0.0f, 0.75f, 0.9f), (0.50f, 0.0f, 0.75f, 0.15f),
             (0.75f, 0.98f, 0.87f, 0.0f), (1.00f, 0.87f, 0.05f, 0.05f)),
        Stops("Thermal", "0249cbdb-9d9a-4e81-95a3-f5e650e7c1c6",
            (0.00f, 0.05f, 0.03f, 0.10f), (0.40f, 0.75f, 0.12f, 0.07f), (0.75f, 0.98f, 0.68f, 0.08f),
             (1.00f, 0.99f, 0.98f, 0.85f)),
        Stops("Vivid", "f49a9675-26ec-4fec-9c6c-3030023bffe6",
            (0.00f, 0.71f, 0.63f, 0.16f), (0.167f, 0.72f, 0.48f, 0.05f), (0.333f, 0.04f, 0.59f, 0.28f),
             (0.50f, 0.04f, 0.49f, 0.59f), (0.667f, 0.16f, 0.39f, 0.78f), (0.833f, 0.59f, 0.20f, 0.59f),
             (1.00f, 0.78f, 0.12f, 0.12f)),
        Stops("Muted", "2ae13ba1-484c-495f-a065-814b179e1e55",
            (0.00f, 0.85f, 0.42f, 0.42f), (0.333f, 0.95f, 0.63f, 0.60f), (0.667f, 0.72f, 0.82f, 0.72f), (1.00f, 0.29f, 0.56f, 0.63f)),
        Stops("Terrain", "17f21157-f7e8-4c1f-babe-26bfff2e19a0",
            (0.00f, 0.10f, 0.42f, 0.21f), (0.167f, 0.18f, 0.62f, 0.32f), (0.333f, 0.33f, 0.78f, 0.43f),
             (0.50f, 0.98f, 0.88f, 0.56f), (0.667f, 0.98f, 0.69f, 0.24f), (0.833f, 0.94f, 0.50f, 0.16f),
             (1.00f, 0.85f, 0.37f, 0.10f)),
        Stops("Ocean", "44b153dc-b5e6-4f58-a38a-0bc2b8a84301",
            (0.00f, 0.80f, 0.97f, 0.95f), (0.167f, 0.45f, 0.90f, 0.85f), (0.333f, 0.05f, 0.75f, 0.72f),
             (0.50f, 0.03f, 0.55f, 0.58f), (0.667f, 0.15f, 0.38f, 0.60f), (0.833f, 0.38f, 0.18f, 0.50f),
             (1.00f, 0.28f, 0.05f, 0.38f)),

        // Primary is a mono scheme on the app's primary colour, ThemeMonoBase.
        new(Name: "Primary", Kind: SchemeKind.Mono, Stops: Array.Empty<PaletteStop>(),
            Component: Guid.Parse("6e935090-bd8a-4d81-8694-926e576de09c")) { ThemeMono = true },

        // Signed: orange below zero, the app's blue above, neutral on zero.
        new("Signed", SchemeKind.Diverging, Array.Empty<PaletteStop>(), Guid.Parse("abea8a80-4b8c-4208-bfd5-0e3430ef0749"))
        {
            Neg = new Rgb(0.91f, 0.573f, 0.227f), Pos = new Rgb(0.153f, 0.373f, 0.671f),
        },
        Stops("Utilisation", "89d54acc-ef12-4cfc-9874-532f14f4b1da",
            (0.000f, 0.97f, 0.82f, 0.15f), (0.75f, 0.93f, 0.53f, 0.13f), (0.90f, 0.22f, 0.70f, 0.32f),
             (0.99f, 0.22f, 0.70f, 0.32f), (1.00f, 0.85f, 0.15f, 0.13f)),
        Stops("Concrete design", "f87fecde-ae5a-44e9-92e6-bd1b9a2cc8c0",
            (0.000f, 0.97f, 0.82f, 0.15f), (0.29999998f, 0.97f, 0.82f, 0.15f), (0.400f, 0.22f, 0.70f, 0.32f),
             (0.550f, 0.22f, 0.70f, 0.32f), (0.65000004f, 0.93f, 0.53f, 0.13f),
             (0.900f, 0.90f, 0.35f, 0.13f), (1.00f, 0.85f, 0.15f, 0.13f)),
    ];

    /// <summary>The app's primary blue, the base colour of a mono scheme that follows the theme.</summary>
    public static readonly Rgb ThemeMonoBase = new(0.153f, 0.373f, 0.671f);
}
