namespace Superstructure.Contracts;

/// <summary>A section query carrying whatever geometry drives it.</summary>
/// <param name="Profile">One catalogued profile, the selected one; null carries none.</param>
/// <param name="Catalogue">One catalogue size; null carries none.</param>
/// <param name="ThicknessMm">One rolled-plate thickness; zero carries none.</param>
public sealed record SectionQuery(ProfileSpec? Profile = null, CatalogueSize? Catalogue = null, double ThicknessMm = 0.0);
