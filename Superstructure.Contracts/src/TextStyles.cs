namespace Superstructure.Contracts;

/// <summary>
/// Sizes and choices for the ways to put a number on the plot.
///
/// 3d text is <see cref="Text3dHeightM"/> divided by a model's metres-per-length
/// factor, so one style works for a millimetre model and a metre one equally.
/// </summary>
public static class TextStyles
{
	/// <summary>3d text height, in metres.</summary>
	public const double Text3dHeightM = 0.1;

	/// <summary>A dot, in points of plot.</summary>
	public const double DotPoints = 12;

	/// <summary>Default size: points for a dot, model length for 3d text.</summary>
	public static double DefaultSize(TextStyle style, double metresPerLength)
		=> style == TextStyle.Dot ? DotPoints : Text3dHeightM / metresPerLength;

	// A leading line break pushes the text down one line.
	public static string Hanging(string text) => "\n" + text;

	private static readonly string[] None = Array.Empty<string>();

	public static readonly Choice<TextStyle> Style = new(new[]
	{
		("3D text", TextStyle.Text3d, new[] { "3d", "text", "text 3d" }),
		("dot", TextStyle.Dot, new[] { "text dot", "dots" }),
	});
}
