using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Superstructure.Contracts;

/// <summary>The section and the material a new member gets when none is wired on, and how a change to one is carried.</summary>
public static class DefaultSections
{
    /// <summary>Each default's key behind its record, and which are there.</summary>
    private static string Seed(byte tag) => EntityKey.Of($"55{tag:x2}{new string('0', 28)}");

    /// <summary>Whether a key is one of the defaults.</summary>
    public static bool IsSeed(string key) => key is not null && Seeded.ContainsKey(key);

    /// <summary>Whether a record is the default the key stands for, field for field.</summary>
    public static bool AsSeeded(string key, object record) => Seeded.TryGetValue(key, out var seed) && SpecJson.Same(record, seed);

    /// <summary>The default for a kind of line member: a column's is a concrete column, the rest steel HE 220 B beams.</summary>
    public static SectionSpec Of(MemberKind kind) => kind == MemberKind.Column ? Column : Beam;

    /// <summary>The section a surface member gets: its own, or a concrete plate 200 mm thick.</summary>
    public static SectionSpec ForSurface(SectionSpec? given) => given is null ? Plate : WithMaterial(given);

    /// <summary>A section left without a material gets the one its profile implies.</summary>
    internal static SectionSpec WithMaterial(SectionSpec s) => s.Material is not null ? s : s with { Material = InferredMaterial.Of(s.Profile) };

    /// <summary>What an edited default has to become once it is a section of its own: the edited record, without the
    /// default's label if it still carries it. <c>null</c> when the section is no unchanged default.</summary>
    public static SectionSpec? Copied(SectionSpec current, SectionSpec edited) =>
        current.Origin is null && IsSeed(current.Key) && !SpecJson.Same(edited, current)
            ? edited.Details is { } d && d.Label == current.Details?.Label
                ? edited with { Details = d with { Label = null } }
                : edited
            : null;

    /// <summary>The default concrete.</summary>
    public static readonly MaterialSpec Concrete = new(Seed(0x21), MaterialKind.Concrete, "C30/37");

    /// <summary>The default steel.</summary>
    public static readonly MaterialSpec Steel = new(Seed(0x22), MaterialKind.Steel, "S355", MaterialPropertiesObject.Default);

    /// <summary>The default section of a beam or brace: an HE 220 B in S355 steel.</summary>
    public static readonly SectionSpec Beam = new(Seed(0x32), "HE 220 B", null, Steel, SectionCategory.Beam, 0)
    {
        Details = new(SectionCategory.Beam, Vec3d.Zero, null, "HE-B 220 (default)"),
    };

    /// <summary>The default section of a column: a concrete column, 300 mm round.</summary>
    public static readonly SectionSpec Column = new(Seed(0x34), null, ProfileSpec.Of(ProfileShape.Circle, 300), Concrete, SectionCategory.Column, 0)
    {
        Details = new(SectionCategory.Column, Vec3d.Zero, null, "Ø300 (default)"),
    };

    /// <summary>The default section of a surface member: a concrete plate, 200 mm thick.</summary>
    public static readonly SectionSpec Plate = new(Seed(0x33), null, null, Concrete, SectionCategory.Slab, 200)
    {
        Details = new(SectionCategory.Slab, Vec3d.Zero, null, "Plate 200 mm (default)"),
    };

    /// <summary>What each key stands for: the record itself, so an edited copy, which is a record of its own, is none of them.</summary>
    private static readonly Dictionary<string, object> Seeded = new object[] { Concrete, Steel, Beam, Column, Plate }
        .ToDictionary(r => r is SectionSpec s ? s.Key : ((MaterialSpec)r).Key, StringComparer.Ordinal);

    // The outlines drawn for the default sections, in metres: the HE 220 B with its root fillets, and the column's circle.
    public static readonly IReadOnlyList<(SectionSpec Section, SectionOutlineSpec Outline)> Outlines =
    [
        (Beam, new([
            new(-0.11, -0.11, false),
            new(0.11, -0.11, false),
            new(0.11, -0.094, false),
            new(0.02275, -0.094, true, 0.02275, -0.076, 0.018, 0.018, -1.5707963267948966, -3.141592653589793),
            new(0.00475, -0.076, false),
            new(0.00475, 0.076, true, 0.02275, 0.076, 0.018, 0.018, 3.141592653589793, 1.5707963267948966),
            new(0.02275, 0.094, false),
            new(0.11, 0.094, false),
            new(0.11, 0.11, false),
            new(-0.11, 0.11, false),
            new(-0.11, 0.094, false),
            new(-0.02275, 0.094, true, -0.02275, 0.076, 0.018, 0.018, 1.5707963267948966, 0),
            new(-0.00475, 0.076, false),
            new(-0.00475, -0.076, true, -0.02275, -0.076, 0.018, 0.018, 0, -1.5707963267948966),
            new(-0.02275, -0.094, false),
            new(-0.11, -0.094, false),
        ], [])),
        // The circle: one arc from 0 to 2π about the origin.
        (Column, new([new(0.15, 0, true, 0, 0, 0.15, 0.15, 0, 6.283185307179586)], [])),
    ];
}
