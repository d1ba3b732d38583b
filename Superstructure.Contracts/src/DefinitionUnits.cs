using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
///     How a definition's length unit resolved: the settings used, where they came from,
///     and any warning.
/// </summary>
public sealed record DefinitionLength(SettingsSpec Settings, LengthFrom From, string Warning = null)
{
    /// <summary>
    ///     The Length unit when it came from a wired Settings; otherwise empty.
    /// </summary>
    public string Message => From != LengthFrom.Default ? Settings.Length : "";
}

/// <summary>
///     One definition's length unit: a document key, parsing, and the resolution over what is
///     wired into it.
/// </summary>
public static class DefinitionUnits
{
    /// <summary>
    ///     The document key the settings are stored under.
    /// </summary>
    public const string DocumentKey = "superstructure.settings";

    /// Parses a settings JSON, defaulting.
    public static SettingsSpec Read(string text)
    {
        // Null and empty text both give the default without parsing.
        if (string.IsNullOrEmpty(text)) return SettingsSpec.Default;
        // Any parse failure, or JSON that is some other spec type, gives the default rather than
        // an error.
        try { return SpecJson.Read(text) as SettingsSpec ?? SettingsSpec.Default; }
        catch (Exception) { return SettingsSpec.Default; }
    }

    /// The JSON sent.
    public static string Write(SettingsSpec settings) => SpecJson.Write(settings);

    /// <summary>
    ///     Resolves over the Settings wired in: none, the default in metres. Otherwise the
    ///     first is used, with a warning when they do not all agree.
    /// </summary>
    public static DefinitionLength Resolve(IReadOnlyList<SettingsSpec> wired)
    {
        // No wired Settings: metres and the other defaults, marked Default so Message is empty.
        if (wired.Count == 0) return new DefinitionLength(SettingsSpec.Default, LengthFrom.Default);
        // Distinct uses record value equality, so identical settings from several components raise
        // no warning; the first wired wins regardless.
        return new DefinitionLength(wired[0], LengthFrom.Settings,
            wired.Distinct().Count() > 1
                ? "Model components in this definition have different Settings. A definition has one set; the first is used."
                : null);
    }

    /// <summary>
    ///     Whether two settings share one metres-per-length scale, to within rounding.
    /// </summary>
    public static bool SendNow(SettingsSpec before, SettingsSpec after) =>
        Math.Abs(before.MetresPerLength - after.MetresPerLength) <=
        1e-12 * Math.Max(before.MetresPerLength, after.MetresPerLength);
}
