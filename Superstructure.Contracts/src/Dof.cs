using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>
/// A joint degree of freedom: on or off, or held by a spring of a given stiffness.
/// </summary>
/// <param name="On">Whether the degree is on; a spring is off with a stiffness.</param>
/// <param name="Stiffness">The spring's stiffness, 0 for none.</param>
public readonly record struct Dof(bool On, double Stiffness = 0)
{
    /// <summary>The degree off, without a spring.</summary>
    public static readonly Dof False = new(false);

    /// <summary>The degree on.</summary>
    public static readonly Dof True = new(true);

    /// <summary>Whether the degree is held by a spring.</summary>
    [JsonIgnore]
    public bool IsSpring => Stiffness > 0;

    /// <summary>The degree a value spells.</summary>
    /// <remarks>
    /// A bool is itself; a number is a spring's stiffness; anything else is read as text: "true" or "false",
    /// or a number for a spring's stiffness. A stiffness must be finite and above zero.
    /// </remarks>
    /// <exception cref="FieldException">The value is none of these.</exception>
    public static Dof From(object value)
    {
        // A bool is checked first; only the types listed after it count as numbers, so a decimal,
        // short or string is read as text.
        if (value is bool on)
        {
            return on ? True : False;
        }

        if (value is double or int or float or long)
        {
            // A number cannot mean "on"; even 1 is read as a spring of stiffness 1, and 0 throws.
            return Sprung(Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        string text = FieldValues.Text(value).Trim();
        // bool.TryParse ignores case, so "TRUE" and "False" are accepted.
        if (bool.TryParse(text, out bool freed))
        {
            return freed ? True : False;
        }

        // Since NumberStyles.Float is used without AllowThousands, a comma in the text makes the
        // parse fail.
        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double spring))
        {
            return Sprung(spring);
        }

        throw new FieldException($"\"{text}\" is not true, false or a spring's stiffness as a number.");
    }

    /// <summary>A spring of this stiffness, which must be finite and above zero.</summary>
    /// <exception cref="FieldException">Not a finite number above zero.</exception>
    private static Dof Sprung(double k)
    {
        // NaN fails both comparisons, so the IsFinite check is what rejects it along with the
        // infinities.
        if (k <= 0 || !double.IsFinite(k))
        {
            throw new FieldException("a spring's stiffness must be more than zero; give false for none.");
        }

        return Spring(k);
    }

    /// <summary>The degree held by a spring of this stiffness.</summary>
    public static Dof Spring(double stiffness) => new Dof(false, stiffness);

    /// <summary>The degree as a grid shows it: its stiffness for a spring, otherwise its bool.</summary>
    [JsonIgnore]
    public object Shown => IsSpring ? Stiffness : On;
}
