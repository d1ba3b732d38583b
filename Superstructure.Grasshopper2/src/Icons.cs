using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;

using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Our icons, drawn from SVG resources embedded in this assembly and cached by name.
/// </summary>
internal static class Icons
{
    private static readonly Dictionary<string, IIcon?> Cache = new();

    public static IIcon? Logo()
        => Logo(global::Grasshopper2.Settings.DarkMode.Value);

    /// <summary>
    /// The mark for a dark or a light background, as the caller asks.
    /// </summary>
    public static IIcon? Logo(bool dark)
        => Get(dark ? "superstructure_dark" : "superstructure");

    public static IIcon? Get(string name)
    {
        // One lock guards both lookup and load, so an icon is loaded at most once per name even
        // under concurrent calls.
        lock (Cache)
        {
            if (Cache.TryGetValue(name, out var cached))
            {
                return cached;
            }

            IIcon? icon = null;
            try
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                var resource = $"icons.{name}.svg";
                // Checking the resource first avoids a load attempt for names with no embedded
                // SVG.
                if (assembly.GetManifestResourceInfo(resource) != null)
                {
                    icon = SvgIcon.FromResource(assembly, resource);
                }
            }
            catch
            {
                // A failed load is cached as null like a missing resource, so it is not retried on
                // each call.
                icon = null;
            }

            Cache[name] = icon;
            return icon;
        }
    }

    public static IIcon? Swatch(ColourScheme scheme)
    {
        lock (Cache)
        {
            // The "swatch:" prefix keeps swatch keys apart from icon names in the shared cache.
            var key = $"swatch:{scheme.Name}";
            if (Cache.TryGetValue(key, out var cached))
            {
                return cached;
            }

            IIcon? icon;
            try
            {
                icon = SvgIcon.FromXml(SwatchSvg(scheme));
            }
            catch
            {
                icon = null;
            }

            Cache[key] = icon;
            return icon;
        }
    }

    /// <summary>
    /// Drawn from the scheme's palette, framed in the theme's foreground colour, so the swatch names the scheme
    /// it stands for.
    /// </summary>
    /// <remarks>
    /// One rect per column rather than a gradient element, each running to the right edge.
    /// </remarks>
    public static string SwatchSvg(ColourScheme scheme)
    {
        var stops = ColourSchemes.GradientStops(scheme);
        var svg = new System.Text.StringBuilder(
            "<svg width=\"24\" height=\"24\" viewBox=\"0 0 24 24\" xmlns=\"http://www.w3.org/2000/svg\">\n");

        // Twenty columns, x from 2 to 21, sample the gradient from 0 to 1: x of 2 gives 0, x of 21
        // gives 19/19, which is 1.
        for (var i = 2; i < 22; i++)
        {
            var colour = ColourSchemes.Eval(stops, (i - 2f) / 19f);
            // Masking to the low 24 bits drops alpha, leaving the six hex digits an SVG fill
            // needs.
            var argb = colour.ToArgb() & 0xFFFFFF;
            // Each rect runs to x 24 and is painted over by the next, so the seams between columns
            // never show a gap.
            svg.Append($"<rect x=\"{i}\" y=\"4\" width=\"{22 - i}\" height=\"15\" fill=\"#{argb:X6}\"/>\n");
        }

        // The half-pixel offsets centre a one-unit stroke on pixel edges so the frame draws
        // crisply around the 2 to 22 by 4 to 19 fill.
        svg.Append("<rect x=\"1.5\" y=\"3.5\" width=\"21\" height=\"16\" fill=\"none\" stroke=\"gh:ForegroundFirm\"/>\n</svg>\n");
        return svg.ToString();
    }
}
