using System.Collections.Generic;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

#pragma warning disable MA0051 // Large families
/// <summary>The Grasshopper-carriage readings of a framing outline – a closed curve or a surface.</summary>
internal static class FramingValues
{
    /// <summary>
    /// Framing is recognised only through the "Framing" mark in the meta.
    /// </summary>
    public static bool Carries(MetaData meta) => ModellingValues.Carries(meta, "Framing");

    /// <summary>
    /// Whether an item can be a framing outline – a surface or a closed curve. Open curves are not outlines.
    /// </summary>
    public static bool IsOutline(object item)
    {
        // Surfaces are accepted before curves; any surface is taken as an outline.
        if (SurfaceMembers.IsSurface(item)) return true;
        var curve = Components.Geometry.Curve(item);
        // Null and open curves both fail this pattern.
        return curve is { IsClosed: true };
    }

    /// <summary>The outline of a curve or a surface's first face as corners in model metres, or null when
    /// the item is neither.</summary>
    public static IReadOnlyList<Vec3d> Corners(object item, string input, double scale, double toleranceM,
        out string warning, out string remark)
    {
        warning = remark = null;
        // A curve is preferred; a brep falls back to the outer loop of its first face, and other
        // faces are ignored.
        var curve = Components.Geometry.Curve(item)
            ?? (Components.Geometry.Brep(item) is { Faces: { Count: > 0 } faces } ? faces[0].OuterLoop?.To3dCurve() : null);
        // The warning and remark stay null unless the ring reader sets them.
        return curve is null ? null : ShapeReading.Ring(curve, input, scale, toleranceM, out warning, out remark);
    }

    /// <summary>The spec a framing object's carried fields describe, around the given corners.</summary>
    public static FramingSpec Read(MetaData meta, IReadOnlyList<Vec3d> corners)
    {
        // More than four corners are reduced to four where they can be.
        if (corners.Count > 4 && Superstructure.Contracts.FramingObject.FourCorners(corners, out _) is { } four)
            corners = four;
        // Carried fields override the defaults only when valid: count and spacing must be
        // positive. The spacing is carried in mm and converted to m, e.g. 1500 becomes 1.5, with
        // 2.0 m when it is absent.
        var d = FramingDetails.Default with
        {
            Count = ModellingValues.Whole(meta, StructuralNames.FramingCount) is > 0 and var n ? n : null,
            MaxSpacingM = ModellingValues.Number(meta, StructuralNames.FramingMaxSpacing) is > 0 and var s ? s / 1000d : 2.0,
            Flip = ModellingValues.Boolean(meta, StructuralNames.FramingFlip) ?? false,
            EdgeBeams = ModellingValues.Boolean(meta, StructuralNames.FramingEdgeBeams) ?? false,
            Type = Choices.MemberType.Parse(ModellingValues.Text(meta, StructuralNames.FramingType)) ?? default(MemberKind),
        };
        // The section is kept only when it is packed as a SectionSpec; otherwise it is null.
        var section = meta?[StructuralNames.FramingSection]?.IntendedData is IPear pear ? pear.Item as SectionSpec : null;
        return new FramingSpec(string.Empty, corners) { Section = section, Details = d };
    }

    /// <summary>The outline's Grasshopper carriage – its colour plus the carried framing fields.</summary>
    public static MetaData Write(MetaData meta, FramingSpec f)
    {
        var d = f.Details;
        var pairs = new List<(MetaName Name, MetaValue Value)>
        {
            // The spacing is written back in mm so the reader's /1000 recovers the metres.
            ModellingValues.Colour(ModellingColours.Framing),
            (StructuralNames.FramingMaxSpacing, MemberValues.Value(ModellingValues.Mm(d.MaxSpacingM))),
            (StructuralNames.FramingFlip, MemberValues.Value(d.Flip)),
            (StructuralNames.FramingEdgeBeams, MemberValues.Value(d.EdgeBeams)),
            (StructuralNames.FramingType, MemberValues.Value(Superstructure.Contracts.Choices.MemberType.NameOf(d.Type))),
        };
        // A missing count is left out rather than written, so a reread keeps the null count.
        if (d.Count is { } count)
            pairs.Add((StructuralNames.FramingCount, MemberValues.Value((double)count)));
        // A section that fails to pack is dropped without an error.
        if (f.Section is { } section && MetaValue.TryCreate(section, out var packed, out _))
            pairs.Add((StructuralNames.FramingSection, packed));
        // A framing object may carry no section.
        return ModellingValues.Replace(meta, StructuralNames.FramingWritten, pairs);
    }

    /// <summary>The closed outline drawn back out, readable again next run.</summary>
    public static Curve Outline(FramingSpec f, double scale) =>
        RhinoGeometry.ClosedPolyline(f.Corners, scale);

    /// <summary>
    /// The outline item's whole result: its corners and its identity. A marked curve or surface whose corners
    /// fail to read gets no corners.
    /// </summary>
    public static FramingSpec Of(object item, MetaData meta, Units units)
    {
        // An unmarked item or one that is not an outline gives null, not an empty spec.
        if (!Carries(meta) || !IsOutline(item)) return null;
        // Unreadable corners become an empty list, so the framing still keeps its identity and
        // fields.
        var corners = Corners(item, "Outline", units.MetresPerUnit, units.ToleranceM, out _, out _)
            ?? global::System.Array.Empty<Vec3d>();
        return Read(meta, corners) with { Key = ModelOutputs.Identity(item).Item1 };
    }
}
#pragma warning restore MA0051
