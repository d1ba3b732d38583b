using System;
using System.Collections.Generic;

namespace Superstructure.Contracts;

/// <summary>A line member read off a curve: its vertices and shape, its section, its releases at the ends, and the details of
/// how it hangs and how its serviceability is read.</summary>
public static class LineMemberObject
{
    private const string NoSpan = "a span and its angle are for surface members only; left out.";

    /// <summary>
    /// A new member starts with no vertices, a straight beam and its type on auto, so it stays
    /// incomplete until a curve is wired on.
    /// </summary>
    public static readonly PassThrough<MemberSpec> Table = new(
        name: "Line member",
        nickname: Nicknames.Of("Line member"),
        description: "Create or edit a line member: a beam, column or brace from a line, polyline or arc.",
        create: () => new MemberSpec("", [], MemberShape.Straight, MemberKind.Beam, null) { TypeAuto = true },
        fields:
        [
            new("Curve", "C",
                "A polyline is one member with a node at each vertex; any other curve is approximated by a polyline",
                FieldKind.Curve,
                m => m.Vertices.Count < 2 ? null : new MemberPath(m.Vertices, m.Shape),
                (m, v) => v is MemberPath path
                    ? m with { Vertices = path.Vertices, Shape = path.Shape }
                    : throw new FieldException("not a line, polyline or arc."))
            { OnObject = true, MadeFrom = "Line, polyline or arc" },
            new("Line section", Nicknames.Of("Line section"),
                "Section of the member, from Line section, or a profile alone. " +
                "Default: HE 220 B in S355 steel, or Ø300 in C30/37 concrete for a column",
                FieldKind.Object,
                m => m.Section,
                (m, v) => v is SectionSpec s
                    ? s.IsSurface
                        ? throw new FieldException("a surface section is for a surface member; give a Line section.")
                        : m with { Section = s, SectionAuto = false }
                    : throw new FieldException($"\"{v}\" is not a Line section.")),
            ReleaseFields.Of<MemberSpec>(ReleaseFields.Start, ReleaseFields.StartNickname, "the member's start, its first vertex",
                m => m.ReleasesA, (m, r) => m with { ReleasesA = r }),
            ReleaseFields.Of<MemberSpec>(ReleaseFields.End, ReleaseFields.EndNickname, "the member's end, its last vertex",
                m => m.ReleasesB, (m, r) => m with { ReleasesB = r }),
            new("Member details", Nicknames.Of("Member details"),
                "Type, rotation, offset, label and the rest, from Member details. Default: auto type, no offset",
                FieldKind.Object,
                MemberDetails.Of,
                (m, v) => v is MemberDetails d
                    ? Details(m, d)
                    : throw new FieldException($"a {v.GetType().Name} is not Member details.")),
        ])
    {
        // Finish settles the section after the fields are read, Note reports an inferred material,
        // and Complete names what is still missing.
        Finish = Finish,
        Note = Note,
        Complete = Complete,
        KeyKind = "member",
        WithKey = (m, key) => m with { Key = key },
    };

    /// <summary>A note on a member whose section was picked automatically and whose material is the one its profile
    /// implies; <c>null</c> otherwise.</summary>
    private static string? Note(MemberSpec m) => m.Section is { } s
        && s.Key.StartsWith("auto:section:", StringComparison.Ordinal)
        && (s.Material is null || s.Material.Key == InferredMaterial.Of(s.Profile).Key)
            ? InferredMaterial.Note(s.Profile)
            : null;

    /// <summary>How a member is settled once it is read whole: with no section it takes the automatic one, a section given
    /// gets its profile's material if it has none.</summary>
    private static MemberSpec Finish(MemberSpec m, List<string> warnings)
    {
        // With no section the member takes the automatic one; a section given keeps itself and
        // only gets a material if it has none, while a section already marked auto is left for
        // Typed to replace.
        if (m.Section is null)
        {
            // No section given: it follows from the member's type.
            m = m with { SectionAuto = true };
        }
        else if (!m.SectionAuto)
        {
            // A section given: a material left out is the profile's.
            m = m with { Section = DefaultSections.WithMaterial(m.Section) };
        }
        // Typing comes last, so an auto section follows the kind just read off the geometry.
        return Typed(m);
    }

    /// <summary>A line member still deciding: its type read off the geometry while it is auto, and, from that, its section.
    /// What a member field keeps as it is changed, so the row does not have to be sent back for it.</summary>
    public static MemberSpec Typed(MemberSpec m)
    {
        // The kind is only worked out from two or more vertices; with fewer, the kind it had is
        // kept.
        if (m.TypeAuto && m.Vertices.Count >= 2)
            m = m with { Kind = MemberTypes.Line(m.Vertices) };
        // An auto section is replaced on every call, so a change of kind, beam to column, also
        // swaps HE 220 B for the round concrete column.
        return !m.SectionAuto ? m : m with { Section = DefaultSections.Of(m.Kind) };
    }

    /// <summary>The details applied to a line member: what is for surface members only, and an offset along the axis, is
    /// left out with a complaint that carries the rest.</summary>
    private static MemberSpec Details(MemberSpec m, MemberDetails d)
    {
        var spans = new List<string>();
        // The fixed fields are applied first: the local z is cleared so the rotation decides the
        // turn, and the offset's x is set to zero, since only y and z move a section.
        var requested = m with
        {
            LocalZ = null, AngleRad = d.RotationRad, OffsetM = d.OffsetM with { X = 0 },
            Name = d.Label,
        };
        // Settings left open are written as their defaults, and a missing precamber as 0.
        var kept = requested with
        {
            ReferencePoint = d.ReferencePoint.GetValueOrDefault(),
            Stability = d.Stability.GetValueOrDefault(),
            SpanMode = d.SpanMode.GetValueOrDefault(),
            PrecamberM = d.PrecamberM ?? 0,
        };
        // Each thing a line member cannot hold is collected instead of thrown at once, so a single
        // complaint lists them all.
        if (d.OffsetM.X != 0)
            spans.Add("an offset along the member moves nothing; its x is left out.");
        if (d.MeshSizeM is not null || d.MeshMethod is not null)
            spans.Add("a mesh size and method are for surface members only; left out.");
        if (d.Span.GetValueOrDefault() != default || (d.SpanAngleRad ?? 0) != 0)
            spans.Add(NoSpan);
        // Auto or an unset type leaves the geometry to decide; a surface type such as wall or slab
        // falls back to auto instead of failing the whole record.
        if (d.Type is not { } type)
        {
            // Auto: the geometry decides the type.
            kept = kept with { TypeAuto = true };
        }
        else if (MemberTypes.LineKind(type) is { } kind)
        {
            kept = kept with { TypeAuto = false, Kind = kind };
        }
        else
        {
            kept = kept with { TypeAuto = true };
            spans.Add($"a {MemberTypes.Name(type)} is a surface member's type; a line member is a beam, column, brace or rigid link, so its type is auto.");
        }
        // The complaint carries the record with everything that could be kept, so the allowed
        // parts still apply.
        if (spans.Count > 0)
            throw new FieldException(string.Join(" ", spans)) { Partial = kept };
        return kept;
    }

    /// <summary>What is still missing: a member needs a curve of at least two vertices.</summary>
    private static string? Complete(MemberSpec m) => m.Vertices.Count >= 2
        ? null
        : "A line member needs a line, a polyline or an arc: wire one into Line member.";
}
