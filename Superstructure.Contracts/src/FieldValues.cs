using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// Reading typed values out of a cell, with an error that says what the value was.
/// </summary>
public static class FieldValues
{
    /// <summary>
    /// Text is parsed with the invariant culture, so "1.5" reads the same under every locale, while
    /// "1,5" does not count as a number.
    /// </summary>
    public static double Number(object? value) => value switch
    {
        double d => d,
        float f => f,
        int i => i,
        long l => l,
        string s when double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) => d,
        _ => throw new FieldException($"\"{value}\" is not a number."),
    };

    /// <summary>
    /// Null becomes the empty string rather than an error.
    /// </summary>
    public static string Text(object? value) => value as string ?? value?.ToString() ?? "";
    public static bool Boolean(object? value) => value switch
    {
        bool b => b,
        string s when bool.TryParse(s.Trim(), out var b) => b,
        _ => throw new FieldException($"\"{value}\" is not true or false."),
    };

    /// The cell may hold the choice's index or its name. Names match ignoring case first,
    /// then by their plain form.
    public static string Pick(object? value, IReadOnlyList<string> names)
    {
        // Surrounding quotes are stripped so that a quoted name or index still matches.
        var text = Text(value).Trim().Trim('"');
        // An in-range integer is taken as an index before any name is matched, so a choice whose
        // name is a number cannot be picked by that name; a number out of range falls through to
        // name matching.
        if (int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var i)
            && i >= 0 && i < names.Count)
            return names[i];
        if (names.FirstOrDefault(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase)) is { } exact) return exact;
        if (names.FirstOrDefault(n => UnitTable.Plain(n) == UnitTable.Plain(text)) is { } plain) return plain;
        throw new FieldException($"\"{text}\" is not one of {string.Join(", ", names)}.");
    }
}
