/*
 * Defines the editable table for a section's details, starting from an empty details record and
 * building a new record through one field setter at a time. Each getter reads one property, and
 * each setter returns a copy with that property changed. A category that doesn't parse and an
 * offset that isn't a vector throw a FieldException. Mark and label are trimmed, and blank text
 * clears them to null.
 */
using System;

namespace Superstructure.Contracts;

/// <summary>The Section details object: a section's category, offset, mark and label.</summary>
public static class SectionDetailsObject
{
    /// <summary>Section details: category, offset, mark and label, for a line or a surface section alike.</summary>
    public static readonly PassThrough<SectionDetailsSpec> Table = new(
        "Section details",
        Nicknames.Of("Section details"),
        "Create or edit a section's details: category, offset, mark and label.",
        () => SectionDetailsSpec.Empty,
        new PassField<SectionDetailsSpec>("Category", Nicknames.Of("Category"),
            "Category, which goes into the mark. Default: Beam on a line section, Slab on a surface section",
            FieldKind.Choice,
            d => d.Category is { } c ? Choices.SectionCategory.NameOf(c) : null,
            (d, v) => d with
            {
                Category = Choices.SectionCategory.Parse(FieldValues.Text(v))
                    ?? throw new FieldException($"\"{v}\" is not one of {Choices.SectionCategory.Describe()}.")
            })
        {
            // The choice list comes from the same category set whose Parse the setter uses, so the
            // offered names line up with what the getter writes back through NameOf.
            Choices = Choices.SectionCategory.Names
        },
        new PassField<SectionDetailsSpec>("Offset", Nicknames.Of("Offset"),
            "Offset in local axes: y and z on a line section, z on a surface section. Default: 0",
            FieldKind.Vector,
            d => d.OffsetM,
            (d, v) => d with { OffsetM = v is Vec3d o ? o : throw new FieldException($"\"{v}\" is not a vector.") })
        {
            // The offset vector carries the section-length quantity as its unit, the same one the
            // surface section's Thickness field uses.
            Unit = Quantity.SectionLength
        },
        new PassField<SectionDetailsSpec>("Mark", Nicknames.Of("Mark"),
            "Mark of the section, such as SB2. Default: generated",
            FieldKind.Text,
            d => d.Mark,
            (d, v) => { var m = FieldValues.Text(v).Trim(); return d with { Mark = m.Length > 0 ? m : null }; }),
        new PassField<SectionDetailsSpec>("Label", Nicknames.Of("Label"),
            "Name of the section",
            FieldKind.Text,
            d => d.Label,
            (d, v) => { var l = FieldValues.Text(v).Trim(); return d with { Label = l.Length > 0 ? l : null }; }));
}
