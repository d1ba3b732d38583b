using System.Collections.Generic;

namespace Superstructure.Contracts;

/// <summary>
/// The words a client shows for a colour scheme: its name, nickname and description. Kept apart from
/// the schemes' data, which carry colours and their identity only, so every client reads the same
/// words from here instead of repeating them.
/// </summary>
public static class SchemeGradients
{
    /// <summary>
    /// Every built-in scheme's name needs an entry here, because Description reads it with the
    /// indexer and throws KeyNotFoundException for a name that is missing. The keys are matched
    /// case-sensitively.
    /// </summary>
    private static readonly Dictionary<string, string> About = new()
    {
        ["Viridis"] = "Dark purple through teal to yellow; the app's default for displacements and stresses.",
        ["Blue-red"] = "Blue through near-white to red.",
        ["Rainbow"] = "Classic finite element rainbow.",
        ["Thermal"] = "Black body, dark to pale; for magnitudes.",
        ["Vivid"] = "Seven saturated hues.",
        ["Muted"] = "Four dusty tones.",
        ["Terrain"] = "Greens through pale yellow to ochre.",
        ["Ocean"] = "Pale cyan to deep purple.",
        ["Primary"] = "One colour, light to dark, on the app's primary blue.",
        ["Signed"] = "Orange below zero, blue above, neutral at zero.",
        ["Utilisation"] = "Yellow, orange, green to 99 %, red from 100 %.",
        ["Concrete design"] = "Concrete verdict bands: oversized, normal, heavy, fails.",
    };

    /// <summary>Its display name: the colour scheme's name followed by " gradient".</summary>
    public static string Name(ColourScheme scheme) => $"{scheme.Name} gradient";

    /// <summary>Its short name, for a combobox: the colour scheme's name.</summary>
    public static string Nickname(ColourScheme scheme) => scheme.Name;

    /// <summary>Its tooltip: the colour scheme's name, then its description.</summary>
    public static string Description(ColourScheme scheme) =>
        scheme.Name + " colour scheme of the app, as a gradient. " + About[scheme.Name];
}
