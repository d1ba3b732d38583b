using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// A catalogue profile from a family and a size, checked against the app's catalogue when its table has loaded.
/// </summary>
public static class CatalogueProfiles
{
    /// <summary>The catalogue size the label names; in the named family, when there is one. Forgiving only in how it matches a size.</summary>
    public static ProfileSpec? Make(string? family, string size, PropertyTables? tables, out string? error)
    {
        error = null;
        var label = (size ?? "").Trim();
        if (label.Length == 0) { error = "Size: a catalogue size is needed."; return null; }
        // A table that never loaded cannot say: the size goes through unchecked.
        if (tables is null || tables.Error is not null) return ProfileSpec.FromCatalogue(new CatalogueSize(label, 0, 0, 0));
        CatalogueFamily? named = string.IsNullOrWhiteSpace(family) ? null : tables.Family(family.Trim());
        if (!string.IsNullOrWhiteSpace(family) && named is null) { error = $"Family: \"{family.Trim()}\" is not a family of the app's catalogue."; return null; }
        List<CatalogueSize> sizes = named is not null
            ? [.. named.Sizes]
            : [.. tables.Catalogue.SelectMany(f => f.Sizes)];
        // Exact key first, then the family name prefixed to the label, so "200" can match "HEA
        // 200" within HEA.
        var found = sizes.FirstOrDefault(s => Catalogue.Key(s.Label) == Catalogue.Key(label))
            ?? (named is not null ? sizes.FirstOrDefault(s => Catalogue.Key(s.Label) == Catalogue.Key(named.Name + " " + label)) : null);
        // A bare number becomes a zero-based index into the family's sizes, but only after both
        // label matches fail and only with a family named.
        if (found is null && named is not null && int.TryParse(label, out int index) && index >= 0 && index < sizes.Count) found = sizes[index];
        if (found is null)
        {
            error = $"Size: \"{label}\" is not a size {(named is not null ? "of " + named.Name : "in the app's catalogue")}.";
            return null;
        }
        return ProfileSpec.FromCatalogue(found);
    }
}
