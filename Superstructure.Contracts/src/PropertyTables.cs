using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>One catalogue family read from a profile family's CSV.</summary>
public sealed record CatalogueFamily(string Name, string Source, IReadOnlyList<CatalogueSize> Sizes)
{
    public override string ToString() => Name;
}

/// <summary>A unit a quantity can be shown and entered in.</summary>
public sealed record UnitOption(string Label, double FromCanonical)
{
    public override string ToString() => Label;
}

/// <summary>One quantity in the palette, with the units it can be shown in.</summary>
public sealed record UnitQuantity(
    int Index, string Name, string Canonical, string DefaultLabel, IReadOnlyList<UnitOption> Options)
{
    public UnitOption? Option(string label)
        => Options.FirstOrDefault(o => string.Equals(o.Label, label, StringComparison.Ordinal));
}

/// <summary>The slot each named quantity sits at in the palette.</summary>
public static class AppUnits
{
    /// <summary>
    /// These are indexes into the palette, not positions in the list. Slots that are not named here
    /// can still appear in the units set.
    /// </summary>
    public const int Length = 0, SectionLength = 1, Displacement = 2, Force = 9, Moment = 12, Stress = 14;

    /// <summary>The palette slot of a quantity; a quantity the units set does not carry has none.</summary>
    public static int For(Quantity q) => q switch
    {
        Quantity.Length => Length,
        Quantity.SectionLength => SectionLength,
        Quantity.Displacement => Displacement,
        Quantity.Force => Force,
        Quantity.Moment => Moment,
        Quantity.Stress => Stress,
        _ => -1
    };
}

/// <summary>The tables the workbench works from: the material grades, the catalogue families and the units.</summary>
public sealed record PropertyTables(
    IReadOnlyList<MaterialGradeTable> Materials,
    IReadOnlyList<CatalogueFamily> Catalogue,
    IReadOnlyList<UnitQuantity> Units,
    string? Error)
{
    /// <summary>
    /// A failed set has empty lists, so every lookup on it returns null or an empty list instead of
    /// throwing.
    /// </summary>
    public static PropertyTables Failed(string error) =>
        new(Array.Empty<MaterialGradeTable>(), Array.Empty<CatalogueFamily>(), Array.Empty<UnitQuantity>(), error);

    /// <summary>The grade table of one material.</summary>
    public MaterialGradeTable? Grades(MaterialKind kind) => Materials.FirstOrDefault(m => m.Kind == kind);

    /// <summary>The grade names of one material, in table order.</summary>
    public IReadOnlyList<string> GradeNames(MaterialKind kind)
        => Grades(kind)?.Grades.Select(g => g.Name).ToList() ?? (IReadOnlyList<string>)Array.Empty<string>();

    /// <summary>A quantity's place in the palette.</summary>
    public UnitQuantity? Unit(Quantity q)
    {
        // A quantity with no palette slot gets -1, and no unit sits at that index, so this returns
        // null.
        var index = AppUnits.For(q);
        return Units.FirstOrDefault(u => u.Index == index);
    }

    /// <summary>The catalogue family of one profile kind, matched on its name; several orientations read as one family.</summary>
    public CatalogueFamily? Family(string name)
    {
        // Several catalogue entries can share one name, such as one profile kind read from more
        // than one source. In that case they merge into a new family that takes the first entry's
        // name, joins all the sources with ", " and holds every size in catalogue order.
        var matches = Catalogue.Where(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)).ToList();
        return matches.Count switch
        {
            0 => null,
            1 => matches[0],
            _ => new CatalogueFamily(matches[0].Name,
                string.Join(", ", matches.Select(f => f.Source)),
                matches.SelectMany(f => f.Sizes).ToList())
        };
    }

    /// <summary>The catalogue size of one label, in any family.</summary>
    public CatalogueSize? Size(string label)
        => Catalogue.SelectMany(f => f.Sizes).FirstOrDefault(s => string.Equals(s.Label, label, StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// The loaded tables, kept per namespace together with the set loaded last.
/// </summary>
public static class KeptTables
{
    private static readonly object Gate = new();
    private static readonly Dictionary<Guid, PropertyTables> Read = new();
    private static PropertyTables? _latest;

    /// <summary>The tables of one namespace.</summary>
    public static PropertyTables? Of(Guid ns)
    {
        lock (Gate) return Read.TryGetValue(ns, out var t) ? t : null;
    }

    /// <summary>The tables kept last, whatever namespace they belong to.</summary>
    public static PropertyTables? Latest()
    {
        lock (Gate) return _latest;
    }

    /// <summary>Keep the tables of one namespace; a failed table set is never kept over one that did load.</summary>
    public static bool Keep(Guid ns, PropertyTables tables)
    {
        // A failed set is turned away before the lock, so it never replaces the kept set or the
        // latest one, and the unit table stays as it was.
        if (tables.Error is not null) return false;
        lock (Gate)
        {
            Read[ns] = tables;
            _latest = tables;
        }
        // This runs outside the lock, so another thread can see the new tables before the unit
        // table has switched to them.
        UnitTable.Use(tables.Units);
        return true;
    }
}
