namespace Superstructure.Contracts;

/// <summary>
/// The app's steel catalogue as the session reports it.
/// </summary>
public static class Catalogue
{
    /// <summary>The size a label stands for in the app's catalogue, or <c>null</c>.</summary>
    public static CatalogueSize? Size(PropertyTables? tables, string label) =>
        tables?.Size(label) is { } exact ? exact : tables?.Catalogue
            .SelectMany(f => f.Sizes)
            .FirstOrDefault(s => Key(s.Label) == Key(label));

    /// <summary>
    /// The form a designation is matched against: trimmed and upper-case, without spaces or
    /// hyphens, with <c>×</c> written as <c>X</c>.
    /// </summary>
    public static string Key(string label)
    {
        // Spaces, hyphens and case are dropped, so "ipe-300", "IPE 300" and "IPE300" share one
        // key.
        var key = label.Trim().ToUpperInvariant().Replace(" ", "").Replace("-", "").Replace('×', 'X');

        // An HE designation is keyed with its size before its series letters, so HEA200 and HE200A match.
        if (key.StartsWith("HE", StringComparison.Ordinal)
            && key.Length > 3 && !char.IsDigit(key[2]))
        {
            // Letters after "HE" are the series. The key[2] test above makes sure there is at
            // least one.
            var familyEnd = 2;

            while (familyEnd < key.Length && char.IsLetter(key[familyEnd]))
                familyEnd++;

            var size = key[familyEnd..];

            // The series is moved only when all the rest is digits: HEA200 becomes HE200A, while
            // HEA200X is left as it is.
            if (size.Length > 0 && size.All(char.IsDigit))
                key = "HE" + size + key[2..familyEnd];
        }

        return key;
    }
}
