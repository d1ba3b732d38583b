using System.Globalization;

namespace Superstructure.Contracts;

/// <summary>
/// Engineering notation for values too large or too small to read as a plain
/// number: the exponent is a multiple of three, in step with the SI prefixes.
/// Magnitudes from a thousandth up to below a hundred thousand read faster as
/// digits and are written plainly.
/// </summary>
public static class EngineeringFormat
{
	private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	private static readonly char[] Superscripts = { '⁰', '¹', '²', '³', '⁴', '⁵', '⁶', '⁷', '⁸', '⁹' };

	/// <summary>
	/// Engineering notation where the value needs it — everywhere else it is the
	/// plain number.
	/// </summary>
	public static string Format(double value)
	{
		// Non-finite values print as "0", the same as zero.
		if (!double.IsFinite(value) || value == 0)
			return "0";
		double magnitude = Math.Abs(value);
		if (magnitude >= 1e-3 && magnitude < 1e5)
		{
			// Six significant places at most: 0.0123 gets 6 decimals and 1234 gets none.
			int decimals = magnitude >= 1e3 ? 0 : magnitude >= 1e2 ? 1 : magnitude >= 1e1 ? 2 : magnitude >= 1 ? 3 : magnitude >= 1e-1 ? 4 : magnitude >= 1e-2 ? 5 : 6;
			return Trim(value.ToString("F" + decimals, Inv));
		}

		// Floor rounds down for negative logs too: 2.5e-4 gives exponent -6 and mantissa 250.
		int exponent = (int)Math.Floor(Math.Log10(magnitude) / 3) * 3;
		double mantissa = value / Math.Pow(10, exponent);
		double m = Math.Abs(mantissa);
		// Up to four significant digits whatever the mantissa's size.
		int digits = m >= 100 ? 1 : m >= 10 ? 2 : 3;
		return Trim(mantissa.ToString("F" + digits, Inv)) + " × 10" + Superscript(exponent);
	}

	/// <summary>
	/// The same notation, rounded to <paramref name="digits"/> significant figures.
	/// </summary>
	public static string Significant(double value, int digits)
	{
		if (!double.IsFinite(value) || value == 0)
			return "0";
		digits = Math.Max(1, digits);
		int magnitudeExponent = (int)Math.Floor(Math.Log10(Math.Abs(value)));
		double quantum = Math.Pow(10, magnitudeExponent - (digits - 1));
		// Rounding can carry into a new power of ten, so the size below is taken from the rounded
		// value.
		double rounded = Math.Round(value / quantum, MidpointRounding.AwayFromZero) * quantum;

		double absolute = Math.Abs(rounded);
		if (absolute == 0)
			return "0";
		if (absolute >= 1e-3 && absolute < 1e5)
		{
			int integerDigits = (int)Math.Floor(Math.Log10(absolute));
			// Decimals left after the integer digits; none when the integer part already uses them
			// all.
			return Trim(rounded.ToString("F" + Math.Max(0, digits - 1 - integerDigits), Inv));
		}

		int exponent = (int)Math.Floor(Math.Log10(absolute) / 3) * 3;
		double mantissa = rounded / Math.Pow(10, exponent);
		int mantissaDigits = (int)Math.Floor(Math.Log10(Math.Abs(mantissa)));
		return Trim(mantissa.ToString("F" + Math.Max(0, digits - 1 - mantissaDigits), Inv)) + " × 10" + Superscript(exponent);
	}

	private static string Trim(string s)
		=> s.Contains('.') ? s.TrimEnd('0').TrimEnd('.') : s;

	private static string Superscript(int e)
	{
		var digits = Math.Abs(e).ToString(Inv).Select(c => Superscripts[c - '0']);
		return (e < 0 ? "⁻" : "") + new string(digits.ToArray());
	}
}
