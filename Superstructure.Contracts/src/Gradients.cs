namespace Superstructure.Contracts;

/// <summary>The shared text of a plot's colours input.</summary>
public static class Gradients
{
    /// <summary>Description of the "Colours" input.</summary>
    public const string Text = "Gradient from a gradient component; other colours are spaced evenly, low to high. Default: the app's scheme.";
}
