using System;

namespace Superstructure.Contracts;

/// <summary>
///     Settings: the unit each quantity is measured in, and the snap tolerance. The world
///     is metres and newtons; each of these is a scale over one quantity, and the combined
///     quantities are products, ratios and powers of them: no offset, and the solver never
///     changes.
/// </summary>
public sealed record SettingsSpec(
    string Length = "m",
    string Force = "kN",
    string Moment = "kN·m",
    string Stress = "MPa",
    string Displacement = "mm",
    string SectionLength = "mm",
    double ToleranceM = 0.001,
    bool ToleranceStated = false)
{
    /// <summary>
    /// One shared instance; records are immutable, so every "with" copies rather than changing it.
    /// </summary>
    public static readonly SettingsSpec Default = new();

    /// <summary>The unit name a quantity is set in.</summary>
    public string UnitOf(Quantity q) => q switch
    {
        Quantity.Length => Length,
        Quantity.Force => Force,
        Quantity.Moment => Moment,
        Quantity.Stress => Stress,
        Quantity.Displacement => Displacement,
        Quantity.SectionLength => SectionLength,
        Quantity.Angle => "rad",
        Quantity.Density => "kg/m³",
        Quantity.ForcePerLength => Force + "/" + Length,
        Quantity.Pressure => Force + "/" + Length + "²",
        Quantity.MomentPerLength => Moment + "/" + Length,
        Quantity.MomentPerAngle => Moment + "/rad",
        _ => ""
    };

    /// <summary>How many SI units one in <paramref name="q"/> here is, as a plain number.</summary>
    public double ToSi(Quantity q) => q switch
    {
        Quantity.None => 1,
        Quantity.ForcePerLength => ToSi(Quantity.Force) / ToSi(Quantity.Length),
        Quantity.Pressure => ToSi(Quantity.Force) / Math.Pow(ToSi(Quantity.Length), 2),
        Quantity.MomentPerLength => ToSi(Quantity.Moment) / ToSi(Quantity.Length),
        Quantity.MomentPerAngle => ToSi(Quantity.Moment),
        _ => UnitTable.ToSi(q, UnitOf(q))
    };

    /// <summary>
    ///     A settings from the app's dropdowns. A label that is not a unit of its quantity
    ///     falls back to the default; one that matches a menu entry is written as that entry.
    /// </summary>
    public static SettingsSpec FromApp(string length, string force, string moment, string stress, string displacement,
        string sectionLength)
    {
        // Each unparseable label falls back to its own quantity's default, independent of the
        // others.
        SettingsSpec defaults = Default;
        // Validation first asks the table for a scale; only labels it accepts are kept at all.
        string pick(Quantity q, string label, string fallback)
        {
            // A null label becomes empty, which the table is left to accept or reject.
            string token = (label ?? "").Trim();
            try { UnitTable.ToSi(q, token); }
            catch (FieldException) { return fallback; }
            // Matching by Plain lets a spelling variant of a menu entry be stored as that entry,
            // so the menu can show it as selected.
            foreach (string name in UnitTable.Names(q))
                if (UnitTable.Plain(name) == UnitTable.Plain(token)) return name;
            // A unit the table converts but no menu entry names is kept as typed.
            return token;
        }

        // The tolerance is always the default 1 mm in metres here, and ToleranceStated stays
        // false.
        return new SettingsSpec(pick(Quantity.Length, length, defaults.Length),
            pick(Quantity.Force, force, defaults.Force),
            pick(Quantity.Moment, moment, defaults.Moment),
            pick(Quantity.Stress, stress, defaults.Stress),
            pick(Quantity.Displacement, displacement, defaults.Displacement),
            pick(Quantity.SectionLength, sectionLength, defaults.SectionLength),
            defaults.ToleranceM);
    }

    /// <summary>Metres per Length, in one number: the tolerance shown without its own unit.</summary>
    public double MetresPerLength => UnitTable.ToSi(Quantity.Length, Length);

    /// <summary>
    /// The tolerance is shown in Length: 0.001 m with Length "mm" prints as 1 mm; up to four
    /// decimals.
    /// </summary>
    public override string ToString() =>
        $"{Length}, {Force}, {Moment}, {Stress}; displacements in {Displacement}, sections in {SectionLength}; tolerance {ToleranceM / MetresPerLength:0.####} {Length}";
}
