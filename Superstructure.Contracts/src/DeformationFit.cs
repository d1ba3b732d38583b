namespace Superstructure.Contracts;

/// <summary>
/// The exaggeration that makes a deformed shape readable: the peak displacement
/// is drawn at a fixed share of the body's bounding-box diagonal.
/// </summary>
public static class DeformationFit
{
	/// <summary>Share of the bounding-box diagonal the peak displacement is drawn at.</summary>
	public const float FitFraction = 0.02f;

	/// <summary>Upper bound of a fitted scale.</summary>
	public const float MaxScale = 1000f;

	/// <summary>null when nothing moves or the body has no extent.</summary>
	public static double? Scale(float[] restM, float[] displacementsM)
	{
		double peak = 0;
		// The loop condition ignores a trailing partial triple.
		for (int i = 0; i + 2 < displacementsM.Length; i += 3)
		{
			double dx = displacementsM[i], dy = displacementsM[i + 1], dz = displacementsM[i + 2];
			peak = Math.Max(peak, Math.Sqrt(dx * dx + dy * dy + dz * dz));
		}
		// The peak is the length of the largest single displacement vector.
		return Scale(restM, peak);
	}

	/// <summary>
	/// A slider for <paramref name="scale"/>: the value rounded to about three significant
	/// figures, a 1-2-5 maximum of at least twice it, and the decimals to show.
	/// </summary>
	public static (double, double, int) Slider(double scale)
	{
		// Zero, negative, NaN or infinite scales get a default slider.
		if (!(scale > 0) || double.IsInfinity(scale))
			return (1, 10, 2);
		double exponent = Math.Floor(Math.Log10(scale));
		// Three significant figures: a scale of 37.4 has exponent 1 and gets 1 decimal; the count
		// stays between 0 and 6.
		int decimals = (int)Math.Clamp(2 - exponent, 0, 6);
		double value = Math.Round(scale, decimals);
		// A value that rounds to zero is raised to the smallest step the decimals can show.
		if (!(value > 0))
			value = Math.Pow(10, -decimals);
		double decade = Math.Pow(10, Math.Floor(Math.Log10(2 * value)));
		// For a value of 37.4, twice it is 74.8, the decade is 10, and the first of 10, 20, 50,
		// 100 at least 74.8 is 100.
		double maximum = new[] { 1d, 2d, 5d, 10d }.Select(k => k * decade).First(m => m >= 2 * value);
		return (value, maximum, decimals);
	}

	/// <summary>null when <paramref name="peakM"/> is negligible or the body has no extent.</summary>
	public static double? Scale(float[] restM, double peakM)
	{
		if (!(peakM > 1e-9) || restM.Length < 3)
			return null;
		double x0 = restM[0], y0 = restM[1], z0 = restM[2];
		double x1 = x0, y1 = y0, z1 = z0;
		for (int i = 3; i + 2 < restM.Length; i += 3)
		{
			x0 = Math.Min(x0, restM[i]);
			x1 = Math.Max(x1, restM[i]);
			y0 = Math.Min(y0, restM[i + 1]);
			y1 = Math.Max(y1, restM[i + 1]);
			z0 = Math.Min(z0, restM[i + 2]);
			z1 = Math.Max(z1, restM[i + 2]);
		}
		double diagonal = Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0) + (z1 - z0) * (z1 - z0));
		if (diagonal <= 1e-6)
			return null;
		// For a 10 m diagonal and a 1 mm peak the scale is 0.02 × 10 / 0.001 = 200.
		return Math.Min(FitFraction * diagonal / peakM, MaxScale);
	}
}
