using System;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>A material family by the profile's shape: concrete for a wide section, else steel.</summary>
public static class InferredMaterial
{
    /// <summary>True for the wide shapes — a rectangle, a circle, a rounded rectangle, a trapezoid,
    /// an ellipse and a hollow ellipse — which are concrete; any other shape is steel.</summary>
    public static bool Concrete(ProfileSpec? profile) => profile?.Shape is
        ProfileShape.Rectangle or ProfileShape.Circle or ProfileShape.RoundedRectangle
        or ProfileShape.Trapezoid or ProfileShape.Ellipse or ProfileShape.EllipseHollow;

    /// <summary>The default material for a profile: C30/37 concrete for a wide shape, else S355 steel.</summary>
    public static MaterialSpec Of(ProfileSpec? profile) =>
        Concrete(profile) ? DefaultSections.Concrete : DefaultSections.Steel;

    /// <summary>The note an object sends when the profile sets the material: what it picked.</summary>
    public static string Note(ProfileSpec? profile) =>
        "Material inferred from the profile: " + (Concrete(profile) ? "C30/37 concrete" : "S355 steel") + ".";
}

/// <summary>
/// Sections: a line section and a surface section, which each set a material, a profile for a
/// line one, and a category, offset, mark and label.
/// </summary>
public static class SectionObjects
{
    /// <summary>The key of an automatic section made from a profile: the key's rest is the Json of the profile.</summary>
    public const string FromProfileKey = "auto:section:";

    /// <summary>The Material field, which a section sets itself.</summary>
    private static PassField<SectionSpec> MaterialField(string byDefault) => new("Material", Nicknames.Of("Material"),
        "Material of the section. Default: " + byDefault,
        FieldKind.Object,
        s => s.Material,
        (s, v) => s with { Material = v as MaterialSpec
            ?? throw new FieldException($"\"{v}\" is not a material; make one with Steel, Concrete, Timber or Material properties.") });

    /// <summary>The details field, which a section takes from the Section details object.</summary>
    private static PassField<SectionSpec> DetailsField() => new("Section details", Nicknames.Of("Section details"),
        "Category, offset, mark and label, from Section details",
        FieldKind.Object,
        SectionDetailsSpec.Of,
        (s, v) =>
        {
            // A whole section passed here gives up its details, so one section's category, offset,
            // mark and label can be copied onto another.
            var details = v as SectionDetailsSpec ?? (v as SectionSpec is { } from ? SectionDetailsSpec.Of(from) : null)
                ?? throw new FieldException($"\"{v}\" is not Section details.");
            // The details' category wins only when it is set; a null category keeps the section's
            // own, Beam or Slab by default.
            return s with
            {
                Details = details,
                Category = details.Category ?? s.Category
            };
        });

    /// <summary>A section's category by its plain name.</summary>
    private static string? CategoryName(SectionSpec s) => Choices.SectionCategory.Plain(s.Category);

    /// <summary>A line section from a profile: its material is not fixed, and is C30/37 concrete for a wide shape.</summary>
    public static SectionSpec FromProfile(ProfileSpec profile) =>
        new(FromProfileKey + SpecJson.Write(profile), null, profile, null);

    /// <summary>
    /// A section worked out from a size typed as text, for an object that carries a section to one
    /// it does not: its catalogue name, with or without its category, or its own name. Null when
    /// the text names no known section.
    /// </summary>
    public static SectionSpec? FromText(string text)
    {
        // The text may carry the beam category after the size, as the catalogue name shows it,
        // such as "IPE 300 (Beam)"; that ending is cut off before the lookup.
        var size = text.Trim();
        var ending = $" ({SectionCategory.Beam})";
        if (size.EndsWith(ending, StringComparison.Ordinal)) size = size[..^ending.Length].TrimEnd();
        // Empty text, or a bracket still left after the beam ending is cut, names no section this
        // can solve, so it returns null instead of failing in the solver.
        if (size.Length == 0 || size.Contains('(')) return null;
        // Only the Profile field gets the size and every other field stays null, so the material
        // is inferred from the profile and the details keep their defaults.
        return Line.Solve(null,
            [.. Line.Fields.Select(f => f.Name == "Profile" ? (string?)size : null)],
            null, "", default, null).Value;
    }

    /// <summary>The line section: material, profile, and details.</summary>
    public static readonly PassThrough<SectionSpec> Line = new(
        "Line section",
        Nicknames.Of("Line section"),
        "Create or edit a line section: material, profile and details.",
        () => new SectionSpec("", null, null, null),
        MaterialField("S355 steel, or C30/37 concrete for a rectangle, circle, rounded rectangle, trapezoid, ellipse or ellipse hollow"),
        new PassField<SectionSpec>("Profile", Nicknames.Of("Profile"),
            "Profile, or a catalogue size such as \"IPE 300\". Required",
            FieldKind.Object,
            s => (object?)s.Profile ?? s.Designation,
            (s, v) => v switch
            {
                ProfileSpec p => s with { Profile = p, Designation = null },
                string g when g.Trim().Length > 0 => s with { Profile = null, Designation = g.Trim() },
                _ => throw new FieldException($"\"{v}\" is not a profile or a catalogue size.")
            }),
        DetailsField())
    {
        // A surface category, slab, wall or plate, set through the details makes the line section
        // invalid rather than silently becoming a surface.
        Invalid = s => s.IsSurface
            ? "Section details: " + CategoryName(s) + " is a surface category; a line section is a beam, column or brace."
            : null,
        Complete = s => s.Profile is null && s.Designation is null ? "A line section needs a Profile." : null,
        Note = s => s.Material is not null ? null : InferredMaterial.Note(s.Profile),
        Finish = (s, warnings) =>
        {
            // The offset's x lies along the member, so only y and z are kept; a non-zero x is
            // reported, not applied.
            if (s.Details is { OffsetM.X: not 0 }) warnings.Add(
                "Section details: a line section is offset in y and z; the offset's x runs along the member and is left out.");
            // The section passes through unchanged; the finish step only adds warnings.
            return s;
        },
        KeyKind = "section",
        Label = s => s.Details?.Label,
        WithKey = (s, key) => s with { Key = key },
        Copy = DefaultSections.Copied
    };

    /// <summary>The surface section: material, thickness, and details.</summary>
    public static readonly PassThrough<SectionSpec> Surface = new(
        "Surface section",
        Nicknames.Of("Surface section"),
        "Create or edit a surface section: material, thickness and details.",
        () => new SectionSpec("", null, null, null, SectionCategory.Slab),
        MaterialField("S355 steel"),
        new PassField<SectionSpec>("Thickness", "t",
            "Thickness of the section. Required",
            FieldKind.Number,
            s => s.ThicknessMm > 0 ? s.ThicknessMm / 1000 : null,
            (s, v) =>
            {
                // The field gives the thickness in metres and the record holds millimetres; 0.2 is
                // stored as 200.
                var m = FieldValues.Number(v);
                // The negated test also rejects NaN, which fails every comparison; infinity is
                // rejected separately.
                if (!(m > 0) || !double.IsFinite(m)) throw new FieldException("must be more than zero.");
                return s with { ThicknessMm = m * 1000 };
            })
        {
            // The thickness uses the same length unit as the offset, so both read in the unit the
            // user set for sections.
            Unit = Quantity.SectionLength
        },
        DetailsField())
    {
        // The default category is Slab, so a new surface section is valid until the details set a
        // line category.
        Invalid = s => s.IsSurface ? null : "Section details: " + CategoryName(s) + " is a line category; a surface section is a slab, wall or plate.",
        Complete = s => s.ThicknessMm > 0 ? null : "A surface section needs a Thickness.",
        Finish = (s, warnings) =>
        {
            // A surface is offset only along its normal, so any x or y in the offset is reported
            // and left out.
            if (s.Details is { OffsetM: var o } && (o.X != 0 || o.Y != 0)) warnings.Add(
                "Section details: a surface section is offset only along its normal (z); the offset's x and y are left out.");
            return s;
        },
        KeyKind = "section",
        Label = s => s.Details?.Label,
        WithKey = (s, key) => s with { Key = key },
        Copy = DefaultSections.Copied
    };
}
