using System;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>A material's stiffness, Poisson's ratio, density and, when known, strength, in SI units.</summary>
public sealed record MaterialPropertiesSpec(double EPa, double Nu, double DensityKgM3, double? StrengthPa = null)
{
    public override string ToString()
        => FormattableString.Invariant($"E {EPa / 1e6:0.#} MPa, ν {Nu:0.###}, ρ {DensityKgM3:0.#} kg/m³");

    /// <summary>
    /// A strength of zero or less is read as unknown and left null rather than zero pascals.
    /// </summary>
    public static MaterialPropertiesSpec Of(GradeProperties g)
        => new(g.YoungModulusMPa * 1e6, g.PoissonRatio, g.DensityKgM3,
            g.StrengthMPa > 0 ? g.StrengthMPa * 1e6 : (double?)null);
}

/// <summary>
/// A grade's properties, from the app's tables when they hold it.
/// </summary>
public static class Grades
{
    public static MaterialPropertiesSpec? Of(PropertyTables? tables, MaterialKind kind, string grade)
        => tables?.Grades(kind)?.Grade(grade) is { } g ? MaterialPropertiesSpec.Of(g.Properties) : null;
}

/// <summary>
/// A material grade, looked up in the app's table when it has loaded; otherwise the grade travels
/// by name with no properties.
/// </summary>
public static class GradeMaterials
{
    public static MaterialSpec? Make(string key, MaterialKind kind, string text, PropertyTables? tables, out string? error)
    {
        error = null;
        var grade = (text ?? "").Trim();
        if (tables is not null && tables.Error is null && tables.Grades(kind) is { } table)
        {
            // The text is replaced by the table's own name for the grade, so the lookup below
            // finds it; no match ends with the picker's message as the error.
            try { grade = FieldValues.Pick(grade, [.. table.Grades.Select(g => g.Name)]); }
            catch (FieldException e) { error = e.Message; return null; }
            return new(key, kind, grade, MaterialPropertiesSpec.Of(table.Grade(grade).Properties));
        }
        // With no usable table, or none for this kind, the trimmed text is kept unchecked and
        // without properties.
        return new(key, kind, grade, null);
    }

    public static string NoPropertiesYet(string? why)
        => why is null
            ? "Reading the app's grade table; the grade's properties come from it."
            : "The app's grade table could not be read (" + why + "); the grade's properties come from the app when the model is built.";
}
