/*
 * Checks colour maps built from a named scheme's gradient stops, and the JSON round trip of specs.
 * A signed axis pins the neutral colour to zero and clamps past the ends. A plain axis spreads the
 * stops over the data range, and a utilisation axis fixes the range at 0 to 1. SpecJson writes a
 * type tag next to the spec and reads malformed, unknown or untagged text as null.
 */
using Superstructure.Contracts;

namespace Superstructure.Tests.Contracts;

/// <summary>A colour scheme's colour at a value, and a spec's JSON round trip.</summary>
public class ColourAndSpecTests
{
    /// <summary>
    /// Looks up a scheme by name and returns its gradient stops.
    /// </summary>
    private static IReadOnlyList<PaletteStop> Stops(string scheme) => ColourSchemes.GradientStops(ColourSchemes.Named(scheme));

    [Fact]
    public void A_signed_map_puts_the_neutral_colour_on_zero()
    {
        // The −10 to 30 range is lopsided, yet the signed axis still puts the neutral colour on 0.
        // Values above 30 take the end colour.
        var map = ColourMap.For(Stops("Blue-red"), -10, 30, ColourAxis.Signed);

        Assert.Equal(new Rgb(0.94f, 0.94f, 0.94f), map.Colour(0));
        Assert.Equal(new Rgb(0.830f, 0.13f, 0.12f), map.Colour(30));
        Assert.Equal(map.Colour(30), map.Colour(100));
    }

    [Fact]
    public void A_plain_map_spreads_the_stops_over_the_range()
    {
        var map = ColourMap.For(Stops("Viridis"), 0, 10, ColourAxis.Plain);

        Assert.Equal(new Rgb(0.267f, 0.005f, 0.329f), map.Colour(0));
        Assert.Equal(new Rgb(0.128f, 0.567f, 0.551f), map.Colour(5));
        // NaN maps to the middle of the scale, position 0.5.
        Assert.Equal(0.5f, map.Position(float.NaN));
    }

    [Fact]
    public void A_utilisation_map_starts_at_zero_and_reaches_the_limit()
    {
        // Utilisation ignores the 0.4–0.7 data: Lo is 0 and Hi is 1.
        var map = ColourMap.For(Stops("Viridis"), 0.4f, 0.7f, ColourAxis.Utilisation);

        Assert.Equal(0f, map.Lo);
        Assert.Equal(1f, map.Hi);
    }

    /// <summary>
    /// Builds a new spec on each access, so the round trip compares values and never one shared
    /// instance.
    /// </summary>
    private static MaterialSpec Oak => new("k1", MaterialKind.Timber, "", new MaterialPropertiesSpec(1.1e10, 0.35, 690, 3e7)) { Name = "Oak" };

    [Fact]
    public void A_spec_reads_back_as_it_was_written()
    {
        var text = SpecJson.Write(Oak);
        var back = Assert.IsType<MaterialSpec>(SpecJson.Read(text));

        // The text carries the Type tag and writes the enum by its name.
        Assert.Contains("\"Type\":\"MaterialSpec\"", text);
        Assert.Contains("\"Timber\"", text);
        Assert.Equal(Oak.Properties, back.Properties);
        Assert.Equal("Oak", back.Name);
        Assert.True(SpecJson.Same(Oak, back));
    }

    /// <summary>
    /// Empty text, non-JSON, an unknown type, a missing type and a missing spec each read as null
    /// instead of throwing.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("not json")]
    [InlineData("{\"Type\":\"Unknown\",\"Spec\":{}}")]
    [InlineData("{\"Spec\":{}}")]
    [InlineData("{\"Type\":\"MaterialSpec\"}")]
    public void Text_that_is_no_spec_reads_as_nothing(string text)
    {
        Assert.Null(SpecJson.Read(text));
    }

    [Fact]
    public void Only_superstructure_objects_are_written()
    {
        Assert.Throws<ArgumentException>(() => SpecJson.Write(new Uri("http://example.com")));
    }
}
