/*
 * Builds and edits surface members through a pass-through table: a blank spec with auto type, and
 * four fields (surface, section, openings, member details) whose setters check the value's kind
 * and throw a FieldException on a wrong one. Member details go through Details, which copies what
 * applies to a surface and gathers everything that does not. Finish then settles the kind and
 * section, and Complete reports a member that has no surface yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>Surface member: surface, section, member details.</summary>
public static class SurfaceMemberObject
{
    //- Pass plumbing --------------------

    /// <summary>A surface member's details: its name, type, section, offset, axis, reference point and mesh refinement, with the mistakes listed.</summary>
    private static SurfaceSpec Details(SurfaceSpec s, MemberDetails d)
    {
        // The problems are gathered rather than thrown one by one, so every inapplicable detail is
        // reported at once.
        var problems = new List<string>();
        // Only the offset's Z is kept, as the distance along the normal: an offset of (0.1, 0,
        // 0.05) keeps 0.05, and x is reported below.
        var result = s with { OffsetM = d.OffsetM.Z, Name = d.Label };
        if (d.OffsetM.X != 0.0 || d.OffsetM.Y != 0.0)
            problems.Add("a surface member's offset is along its normal only; x and y are left out.");
        if (d.RotationRad != 0.0)
            problems.Add("a surface member faces the way its surface is given and has no rotation; left out.");
        result = result with { MeshSizeM = d.MeshSizeM, MeshMethod = d.MeshMethod };
        // GetValueOrDefault turns an unset stability, span mode, span or span angle into its
        // type's default value, replacing what the surface held before.
        result = result with { Stability = d.Stability.GetValueOrDefault(),
            SpanMode = d.SpanMode.GetValueOrDefault(),
            Span = d.Span.GetValueOrDefault(),
            SpanAngleRad = d.SpanAngleRad.GetValueOrDefault() };
        // This checks the incoming detail, not result, because result already holds Cantilever
        // from the step above.
        if (d.SpanMode == SpanModeChoice.Cantilever)
        {
            // Auto replaces Cantilever here, so the partial result attached to the exception
            // already carries the usable span mode.
            result = result with { SpanMode = SpanModeChoice.Auto };
            problems.Add("a surface member has no cantilever span mode (its deflection is measured against its supported edges); auto is used.");
        }
        // A missing reference point or a centroid passes quietly; any other kind is reported.
        if (d.ReferencePoint is { } rp && rp != ReferencePointKind.Centroid)
            problems.Add("a reference point is for line members only; left out.");
        if (d.PrecamberM is { } pc && pc != 0) problems.Add("a precamber is for line members only; left out.");
        // A type that maps to a surface kind fixes that kind and turns auto off. A line type, or
        // no type at all, leaves the type auto, and Finish derives the kind from the shape.
        if (d.Type is { } t)
        {
            var kind = MemberTypes.SurfaceKindOf(t);
            if (kind is { } k) result = result with { TypeAuto = false, Kind = k };
            else
            {
                result = result with { TypeAuto = true };
                problems.Add($"a {MemberTypes.Name(t)} is a line member's type; a surface member is a slab, wall, plate or deep beam, so its type is auto.");
            }
        }
        else result = result with { TypeAuto = true };
        // The exception carries the result as Partial, so the fields that did apply are not lost
        // with the mistakes.
        if (problems.Count > 0)
            throw new FieldException(string.Join(" ", problems)) { Partial = result };
        return result;
    }

    /// <summary>Type auto: the type follows the surface; the default section must fit the kind after the edit.</summary>
    private static SurfaceSpec Finish(SurfaceSpec s, List<string> warnings)
    {
        // With fewer than three corners there is no shape to judge, so the kind stays as it was.
        if (s.TypeAuto && s.Vertices.Count >= 3) s = s with { Kind = MemberTypes.Surface(s.Vertices) };
        // Every finish passes the section through DefaultSections.ForSurface, whatever the type
        // and kind ended up as.
        return s with { Section = DefaultSections.ForSurface(s.Section) };
    }

    /// <summary>The fields, passed through.</summary>
    public static readonly PassThrough<SurfaceSpec> Table = new(
        "Surface member", Nicknames.Of("Surface member"),
        "Create or edit a surface member: a slab, wall, plate or deep beam from a planar surface.",
        () => new SurfaceSpec("", Array.Empty<Vec3d>(), SurfaceKind.Slab, null, Array.Empty<IReadOnlyList<Vec3d>>()) { TypeAuto = true },
        new[]
        {
            // the planar surface, its holes and its shape.
            new PassField<SurfaceSpec>("Surface", "S", "Holes become openings unless Openings is given. A circle or an ellipse stays round", FieldKind.Surface,
                s => s.Vertices.Count < 3 ? null : new SurfaceOutline(s.Vertices, s.Openings) { Ellipse = s.Ellipse, EllipseOpenings = s.EllipseOpenings },
                (s, v) => v is SurfaceOutline polygon
                    ? s with { Vertices = polygon.Vertices, Openings = polygon.Openings, Ellipse = polygon.Ellipse, EllipseOpenings = polygon.EllipseOpenings }
                    : throw new FieldException("not a planar surface.")) { OnObject = true, MadeFrom = "Planar surface or closed planar curve" },
            // the section, from Surface section.
            new PassField<SurfaceSpec>("Surface section", Nicknames.Of("Surface section"), "Section of the member, from Surface section. Default: a 200 mm plate in C30/37 concrete", FieldKind.Object,
                s => s.Section,
                (s, v) => v is SectionSpec part
                    ? part.IsSurface ? s with { Section = part } : throw new FieldException("a line section is for a line member; give a Surface section.") : throw new FieldException($"\"{v}\" is not a Surface section.")),
            // the surface's own holes instead, as closed curves in its plane.
            new PassField<SurfaceSpec>("Openings", "Op", "Closed curves in the surface's plane, used instead of the surface's own holes. A circle or an ellipse stays round", FieldKind.Curve,
                s => Outlines.Marked(s.Openings, s.EllipseOpenings),
                (s, v) => { var loops = ((IEnumerable<object?>)v!).Cast<IReadOnlyList<Vec3d>>().ToList(); return s with { Openings = loops, EllipseOpenings = Outlines.Ellipses(loops) }; }) { List = true },
            // the refinement details, from Member details.
            new PassField<SurfaceSpec>("Member details", Nicknames.Of("Member details"), "Type, rotation, offset, label and the rest, from Member details. Default: auto type, no offset", FieldKind.Object,
                MemberDetails.Of,
                (s, v) => v is MemberDetails d ? Details(s, d) : throw new FieldException($"a {v.GetType().Name} is not Member details.")),
        })
    {
        // Finish is the hook that runs the derivation above; Complete returns null only once at
        // least three corners are present, and otherwise gives its message.
        Finish = Finish,
        Complete = s => s.Vertices.Count >= 3 ? null : "A surface member needs a planar surface: wire one into Surface member.",
        KeyKind = "surface",
        WithKey = (s, key) => s with { Key = key },
    };
}
