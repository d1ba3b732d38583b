/*
 * Wraps one line member's displaced axis for Grasshopper. The record holds the per-element curves,
 * the display scale and the metres-per-unit factor. The goo builds two forms from them on first
 * use and caches both: line segments for viewport wires and the clipping box, and a single NURBS
 * curve for transformed bounds, transforms, morphs, casts and baking. Transform and Morph return a
 * plain GH_Curve copy rather than another deformed member, and baking tags the curve with the
 * member id as a user string.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

public sealed record DeformedMember(
    string MemberId,
    IReadOnlyList<ElementCurve> Elements,
    double Scale,
    double MetresPerUnit)
{
    /// <summary>
    /// How many elements took an inferred end slope.
    /// </summary>
    public int Inferred => Elements.Count(e => e.Source == ShapeSource.Inferred);

    /// <summary>
    /// For example, three elements with one inferred give "Deformed line member, 3 elements, 1 with
    /// an inferred end slope".
    /// </summary>
    public override string ToString()
        => $"Deformed line member, {Elements.Count} element{(Elements.Count == 1 ? "" : "s")}"
            + (Inferred > 0 ? $", {Inferred} with an inferred end slope" : "");
}

/// <summary>
/// The displaced axis of one line member: drawn as lines, baked as one curve.
/// </summary>
public sealed class DeformedMemberGoo : GH_GeometricGoo<DeformedMember>, IGH_PreviewData, IGH_BakeAwareData
{
    /// <summary>
    /// Both caches are filled on first read and never reset.
    /// </summary>
    private Line[]? _lines;
    private NurbsCurve? _curve;
    /// <summary>
    /// Stays Unset when there are no lines, so Boundingbox retries on every call.
    /// </summary>
    private BoundingBox _box = BoundingBox.Unset;

    /// <summary>
    /// Leaves Value null, so IsValid is false, Lines is empty and Curve is null.
    /// </summary>
    public DeformedMemberGoo()
    {
    }

    public DeformedMemberGoo(DeformedMember value)
        : base(value)
    {
    }

    public override bool IsValid => Value is not null && Value.Elements.Count > 0;

    public override string TypeName => "Deformed line member";

    public override string TypeDescription
        => "Deflected axis of a line member: a curve, the exact cubic per element on bake";

    public override string ToString() => Value?.ToString() ?? "null";

    /// <summary>
    /// The copy shares the same record but builds its own caches.
    /// </summary>
    public override IGH_Goo Duplicate() => new DeformedMemberGoo(Value!);

    public override IGH_GeometricGoo DuplicateGeometry() => new DeformedMemberGoo(Value!);

    /// <summary>
    /// A null value caches an empty array, so nothing is drawn.
    /// </summary>
    private Line[] Lines => _lines ??= Value is null
        ? []
        : DeformedGeometry.Lines(Value.Elements, Value.Scale, Value.MetresPerUnit, 8);

    /// <summary>
    /// The displaced axis as one curve.
    /// </summary>
    public NurbsCurve? Curve => _curve ??= Value is null
        ? null
        : DeformedGeometry.MemberCurveOf(Value.Elements, Value.Scale, Value.MetresPerUnit);

    public override BoundingBox Boundingbox
    {
        get
        {
            // Built from the line endpoints, while GetBoundingBox uses the curve, so the two boxes
            // can differ slightly.
            if (!_box.IsValid && Lines.Length > 0)
            {
                _box = new BoundingBox(Lines.SelectMany(l => new[] { l.From, l.To }));
            }

            return _box;
        }
    }

    public override BoundingBox GetBoundingBox(Transform xform)
        => Curve?.GetBoundingBox(xform) ?? BoundingBox.Empty;

    public override IGH_GeometricGoo? Transform(Transform xform)
    {
        // Works on a duplicate so the cached curve stays unchanged for drawing and baking.
        Curve? curve = Curve?.DuplicateCurve();
        if (curve is null)
        {
            return null;
        }

        curve.Transform(xform);
        return new GH_Curve(curve);
    }

    public override IGH_GeometricGoo? Morph(SpaceMorph xmorph)
    {
        Curve? curve = Curve?.DuplicateCurve();
        if (curve is null)
        {
            return null;
        }

        xmorph.Morph(curve);
        return new GH_Curve(curve);
    }

    public BoundingBox ClippingBox => Boundingbox;

    public void DrawViewportWires(GH_PreviewWireArgs args)
    {
        if (Lines.Length > 0)
        {
            args.Pipeline.DrawLines(Lines, args.Color, args.Thickness);
        }
    }

    /// <summary>
    /// Only wires are drawn; this goo has no shaded preview.
    /// </summary>
    public void DrawViewportMeshes(GH_PreviewMeshArgs args)
    {
    }

    public bool BakeGeometry(RhinoDoc doc, ObjectAttributes? att, out Guid obj_guid)
    {
        obj_guid = Guid.Empty;
        if (doc is null || Curve is null || Value is null)
        {
            return false;
        }

        // Duplicating keeps SetUserString from altering the caller's attributes.
        ObjectAttributes attributes = att?.Duplicate() ?? doc.CreateDefaultAttributes();
        attributes.SetUserString("superstructure.member", Value.MemberId);
        // A copy is added, so the document never holds the cached curve. Success is judged by a
        // non-empty id.
        obj_guid = doc.Objects.AddCurve(Curve.DuplicateCurve(), attributes);
        return obj_guid != Guid.Empty;
    }

    /// <summary>
    /// Types are compared exactly, so a NurbsCurve target or any other type falls through to the
    /// base cast.
    /// </summary>
    public override bool CastTo<Q>(ref Q target)
    {
        object? cast = null;
        if (typeof(Q) == typeof(GH_Curve) && Curve is not null)
        {
            cast = new GH_Curve(Curve.DuplicateCurve());
        }
        else if (typeof(Q) == typeof(Curve) && Curve is not null)
        {
            cast = Curve.DuplicateCurve();
        }

        if (cast is null)
        {
            return base.CastTo(ref target);
        }

        target = (Q)cast;
        return true;
    }
}
