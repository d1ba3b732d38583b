using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// The units a quantity's parameter names and the conversion from one of them to SI —
/// the units the engine holds.
/// </summary>
public static class UnitTable
{
    private static readonly object Gate = new();

    /// <summary>Every quantity as the application's table holds it.</summary>
    private static Dictionary<Quantity, UnitQuantity> _app = new();

    /// <summary>
    /// Takes the application's own unit tables for the quantities it indexes.
    /// </summary>
    /// <remarks>A quantity the tables leave out falls back to the stored table in
    /// <see cref="Of"/>.</remarks>
    public static void Use(IReadOnlyList<UnitQuantity> units)
    {
        var found = new Dictionary<Quantity, UnitQuantity>();
        foreach (var q in Enum.GetValues<Quantity>())
        {
            var index = AppUnits.For(q);
            if (index < 0) continue;
            if (units.FirstOrDefault(u => u.Index == index) is { } unit) found[q] = unit;
        }

        // The whole dictionary is swapped under the lock, so a reader sees either the old tables
        // or the new ones, never a mix.
        lock (Gate) _app = found;
    }

    private static UnitQuantity? Of(Quantity q)
    {
        // A quantity the application tables leave out falls back to the stored table; if neither
        // holds it, the result is null.
        lock (Gate) if (_app.TryGetValue(q, out var app)) return app;
        var index = AppUnits.For(q);
        return StoredUnits.Table.FirstOrDefault(u => u.Index == index);
    }

    /// <summary>The labels a quantity's units column can hold, in its own table's order —
    /// the picker's choices and what a unit is checked against. The application's table,
    /// else the stored one, else the single unit the default settings choose.</summary>
    public static IReadOnlyList<string> Names(Quantity q) =>
        Of(q) is { } unit
            ? unit.Options.Select(o => o.Label).ToList()
            : [SettingsSpec.Default.UnitOf(q)];

    /// <summary>From a quantity in one of its units, to the SI value the engine holds.</summary>
    public static double ToSi(Quantity q, string unit)
    {
        if (Of(q) is { } u && Option(u, unit) is { } option)
        {
            // Converts through the table's canonical unit; for example, with mm as canonical and
            // 1000 mm to a metre, m maps to 0.001/0.001 = 1.
            return CanonicalSi(u.Canonical) / option.FromCanonical;
        }

        // A label no table holds can still convert when it is an SI unit with a metric prefix.
        if (Metric(q, unit) is { } si) return si;
        throw new FieldException($"\"{unit}\" is not a unit of {q.ToString().ToLowerInvariant()}.");
    }

    /// <summary>A table's option for a label, matched exactly or else ignoring marks and
    /// spacing.</summary>
    private static UnitOption? Option(UnitQuantity u, string unit) =>
        u.Option(unit) ?? u.Options.FirstOrDefault(o => Plain(o.Label) == Plain(unit));

    /// <summary>
    /// Plain ignores the middle dot, spaces and asterisks, so "N·m", "N m" and "N*m" all compare as
    /// "Nm".
    /// </summary>
    internal static string Plain(string label) => label.Replace("·", "").Replace(" ", "").Replace("*", "");

    /// <summary>
    /// The SI factor of a table's canonical unit.
    /// </summary>
    private static double CanonicalSi(string canonical) => canonical switch
    {
        "mm" => 0.001,
        "mm²" => 1e-6,
        "mm³" => 1e-9,
        "mm⁴" => 1e-12,
        _ => 1d,
    };

    /// <summary>Units by name alone, as an SI unit with a metric prefix, for labels the
    /// tables lack.</summary>
    private static double? Metric(Quantity q, string unit)
    {
        var suffix = q switch
        {
            Quantity.Length or Quantity.Displacement or Quantity.SectionLength => "m",
            Quantity.Force => "N",
            Quantity.Moment => "Nm",
            Quantity.Stress => "Pa",
            Quantity.Angle => "rad",
            Quantity.Density => "kg/m³",
            _ => null,
        };
        var u = Plain(unit.Trim());
        // An ordinal comparison keeps the case, so "M" (mega) and "m" (milli) stay distinct.
        if (suffix is null || !u.EndsWith(suffix, StringComparison.Ordinal)) return null;

        // Angle and density take no prefix.
        if (q is Quantity.Angle or Quantity.Density)
        {
            return u == suffix ? 1d : null;
        }
        var prefix = u[..^suffix.Length];
        // The empty prefix lets a bare SI unit convert with a factor of 1.
        return Prefixes.FirstOrDefault(p => p.Prefix == prefix) is { Prefix: not null } hit ? hit.Factor : null;
    }

    private static readonly (string? Prefix, double Factor)[] Prefixes =
    [
        ("", 1),
        ("k", 1000),
        ("M", 1e6),
        ("G", 1e9),
        ("c", 0.01),
        ("m", 0.001),
    ];
}
