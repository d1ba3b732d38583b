using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// One grade's named properties: Young's and shear moduli and strength in MPa, Poisson's ratio,
/// and density in kg/m³.
/// </summary>
public sealed record GradeProperties(
    double YoungModulusMPa,
    double ShearModulusMPa,
    double PoissonRatio,
    double DensityKgM3,
    double StrengthMPa);

/// <summary>One grade of a standard: its name and its properties.</summary>
public sealed record MaterialGrade(
    string Name,
    GradeProperties Properties)
{
    /// <summary>
    /// A grade shows as its bare name, so a grade list reads as names alone.
    /// </summary>
    public override string ToString() => Name;
}

/// <summary>
/// The grade table of one family of standard materials: its named grades, and the family's
/// default properties, for a material the table does not know, or asked for without a standard.
/// </summary>
public sealed record MaterialGradeTable(
    MaterialKind Kind,
    string Name,
    string Strength,
    IReadOnlyList<MaterialGrade> Grades,
    GradeProperties FamilyDefault)
{
    /// <summary>The grade with this name; names match case-insensitively.</summary>
    public MaterialGrade? Grade(string name) => Grades.FirstOrDefault(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// One size in a section catalogue: its label, and the catalogue, variant and version it comes from.
/// </summary>
public sealed record CatalogueSize(
    string Label,
    uint Catalog,
    uint Variant,
    uint Version)
{
    /// <summary>
    /// A catalogue size shows as its label, as typed for a profile such as "IPE 300"; the
    /// catalogue, variant and version numbers stay hidden.
    /// </summary>
    public override string ToString() => Label;
}
