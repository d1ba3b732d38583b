/*
 * Builds the Member details table, where each field reads one value off a MemberDetails record for
 * display and writes an edited value back as a new record made with a with expression. The Choice
 * helper turns an enum choice set into a field. That field shows the chosen value's name, or
 * nothing when unset, and parses text back, throwing a FieldException that lists the allowed names
 * when the text matches none. Only some setters check their input: Offset must be a vector, Mesh
 * size more than zero and Span angle finite. The rest take the number or text as given.
 */
using System.Collections.Generic;

namespace Superstructure.Contracts;

/// <summary>Member details: what a <see cref="MemberSpec"/> is, how it hangs, where its section sits, how its mesh and
/// its serviceability resolve.</summary>
public static class MemberDetailsObject
{
    /// <summary>A choice that may be left open.</summary>
    private static PassField<MemberDetails> Choice<TE>(string name, string nickname, string description,
        Choice<TE> choice, System.Func<MemberDetails, TE?> get, System.Func<MemberDetails, TE, MemberDetails> set)
        where TE : struct, System.Enum => new(name, nickname, description, FieldKind.Choice,
            d => get(d) is { } v ? choice.NameOf(v) : null,
            (d, v) => choice.Parse(FieldValues.Text(v)) is { } e
                ? set(d, e)
                : throw new FieldException($"\"{v}\" is not one of {choice.Describe()}."))
        { Choices = choice.Names };

    /// <summary>
    /// The fields in display order. Type differs from the choice fields: its getter shows Resolved
    /// ahead of Type, and its setter writes both together, so text that MemberTypes.Parse does not
    /// recognise sets both to null, meaning auto, instead of raising an error. Label is trimmed,
    /// and blank text stores null. Reference point, Stability member and SLS span mode read through
    /// GetValueOrDefault, so an unset value shows the enum default's name, while Mesh method and
    /// Span angle stay empty until set. Line-only and surface-only fields are stored for any
    /// member; LineMemberObject.Details decides what a line member keeps.
    /// </summary>
    public static readonly PassThrough<MemberDetails> Table = new(
        name: "Member details",
        nickname: Nicknames.Of("Member details"),
        description: "Create or edit a member's details: type, rotation, offset, label and the rest.",
        create: () => new(null, 0, default, null),
        fields:
        [
            new("Type", Nicknames.Of("Type"),
                "Member type. Auto goes by the angle from the horizontal: a line up to 30° is a beam, from 75° a column, else a brace; " +
                "a surface from 75° is a wall, else a slab. A rigid link ties its two end nodes together and has no forces of its own. Default: Auto",
                FieldKind.Choice,
                d => (d.Resolved ?? d.Type) is { } t ? Texts.Sentence(MemberTypes.Name(t)) : null,
                (d, v) => MemberTypes.Parse(v) is { } type
                    ? d with { Type = type, Resolved = type }
                    : d with { Type = null, Resolved = null })
            { Choices = MemberTypes.Choices },
            new("Rotation", Nicknames.Of("Rotation"),
                "Turn about the member's axis, right-hand rule from first vertex to second. Line members only. Default: 0",
                FieldKind.Angle,
                d => d.RotationRad,
                (d, v) => d with { RotationRad = FieldValues.Number(v) })
            { Unit = Quantity.Angle },
            new("Offset", Nicknames.Of("Offset"),
                "Offset of the section in local axes: y and z on a line member, z on a surface member. Default: 0",
                FieldKind.Vector,
                d => d.OffsetM,
                (d, v) => d with { OffsetM = v is Vec3d u ? u : throw new FieldException($"\"{v}\" is not a vector.") })
            { Unit = Quantity.SectionLength },
            new("Label", Nicknames.Of("Label"),
                "Name of the member, a label: two members may share one", FieldKind.Text,
                d => d.Label,
                (d, v) => { string? t = FieldValues.Text(v).Trim(); return d with { Label = t is { Length: > 0 } ? t : null }; }),
            Choice<ReferencePointKind>("Reference point", "Ref",
                "Where the section sits on the axis. Line members only; for drawing, not used by the solver. Default: Centroid",
                MemberChoices.ReferencePoints, d => d.ReferencePoint.GetValueOrDefault(),
                (d, v) => d with { ReferencePoint = v }),
            new("Mesh size", "Msz",
                "Largest mesh element. Surface members only. Default: the model's", FieldKind.Number,
                d => d.MeshSizeM,
                (d, v) => FieldValues.Number(v) is var s && s > 0 ? d with { MeshSizeM = s } : throw new FieldException("must be more than zero."))
            { Unit = Quantity.SectionLength },
            Choice<MeshMethod>("Mesh method", "Mth",
                "How the mesh is refined. Surface members only. Default: the model's", MemberChoices.MeshMethods,
                d => d.MeshMethod, (d, v) => d with { MeshMethod = v }),
            Choice<StabilityChoice>("Stability member", "Stab",
                "Part of the lateral-stability system, which EN 1990's equilibrium combinations are scoped to. Auto includes braces and walls. Default: Auto",
                MemberChoices.Stability, d => d.Stability.GetValueOrDefault(), (d, v) => d with { Stability = v }),
            Choice<SpanModeChoice>("SLS span mode", "Span",
                "How the serviceability deflection is measured. Auto: a cantilever if an end is free, else a span. " +
                "A surface member takes Auto or Not checked. Default: Auto",
                MemberChoices.SpanModes, d => d.SpanMode.GetValueOrDefault(), (d, v) => d with { SpanMode = v }),
            new("Precamber", "Pc",
                "Precamber w_c of EN 1990:2023 Figure A.1.1, positive against the deflection. Line members only. Default: 0",
                FieldKind.Number,
                d => d.PrecamberM,
                (d, v) => d with { PrecamberM = FieldValues.Number(v) })
            { Unit = Quantity.Displacement },
            Choice<SlabSpan>("Span", "Sp",
                "How a slab spans: Not set (what needs a span takes the shorter side), Two-way, or One-way along Span angle. " +
                "Surface members only. Default: Not set",
                MemberChoices.SlabSpans, d => d.Span, (d, v) => d with { Span = v }),
            new("Span angle", "SpA",
                "Direction of a one-way span, from the surface's local x, anticlockwise about its normal. Surface members only. Default: 0",
                FieldKind.Angle,
                d => d.SpanAngleRad,
                (d, v) => FieldValues.Number(v) is var a && double.IsFinite(a) ? d with { SpanAngleRad = a } : throw new FieldException("an angle is a finite number."))
            { Unit = Quantity.Angle },
        ]);
}
