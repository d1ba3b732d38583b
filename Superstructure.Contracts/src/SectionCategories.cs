namespace Superstructure.Contracts;

/// <summary>
/// Which section categories are surfaces.
/// </summary>
public static class SectionCategories
{
    /// <summary>
    /// Whether <paramref name="c"/> is one of the surface categories.
    /// </summary>
    public static bool IsSurface(SectionCategory c) => c is SectionCategory.Plate
        or SectionCategory.Slab
        or SectionCategory.Wall;

    /// <summary>
    /// Whether a section is a surface: of a surface category, or of an unspecified one with a
    /// thickness and no profile.
    /// </summary>
    public static bool IsSurface(SectionCategory c, bool profile, double thicknessMm) =>
        IsSurface(c) || (c == SectionCategory.Unspecified && !profile && thicknessMm > 0);
}
