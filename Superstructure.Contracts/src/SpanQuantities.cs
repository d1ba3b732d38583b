namespace Superstructure.Contracts;

/// <summary>
/// Canonical spanwise quantity spellings. Every spelling matches ordinally
/// and case-insensitively; the canonical spelling is the one listed here.
/// </summary>
public static class SpanQuantities
{
    /// <summary>
    /// No two entries differ only by case, so lookup order never changes the result. Input is
    /// trimmed first, so " my " gives "My", while null gives null.
    /// </summary>
    public static readonly string[] Names =
        ["N", "Vy", "Vz", "T", "My", "Mz", "sigma", "vonMises", "ux", "uy", "uz", "umag"];

    /// <summary>
    /// The canonical spelling when <paramref name="name"/> names a spanwise
    /// quantity (in any case), otherwise <c>null</c>.
    /// </summary>
    public static string? Spelled(string? name) => Names.FirstOrDefault(
        n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
}
