using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// Geometry → contract conversions for the components below, with the input's name in
/// any note they leave.
/// </summary>
static internal class ModellingGeometry
{
    /// <summary>
    /// The prism of a solid, or null with a warning if the solid is not one.
    /// </summary>
    internal static Prism? Prism(Brep brep, string input, double scale, Notes notes)
    {
        // The scale turns model units into metres. A null prism always comes with a warning, so
        // the caller only needs to check for null.
        var prism = RhinoGeometry.PrismOf(brep, scale, MemberGeometry.ToleranceM, out var note);
        if (prism is null)
            notes.Add(GH_RuntimeMessageLevel.Warning, $"{input}: {note}. A solid is a polygon, circle or ellipse swept along a straight line.");
        return prism;
    }

    /// <summary>
    /// The corners of a ring curve, with a remark if the conversion has something to say.
    /// Null (a warning) if the curve has fewer than three corners.
    /// </summary>
    internal static IReadOnlyList<Vec3d>? Ring(Curve curve, string input, double scale, Notes notes)
    {
        // This catches both a failed conversion (null) and one with fewer than three corners.
        // Either way the curve is dropped with a warning, never passed on as a partial ring.
        if (RhinoGeometry.Corners(curve, scale, MemberGeometry.ToleranceM, out var note) is not { Count: >= 3 } ring)
        {
            // A failed conversion may give no note, so a fixed reason stands in for it and the
            // warning is never blank.
            notes.Add(GH_RuntimeMessageLevel.Warning, $"{input}: {note ?? "the curve has fewer than three corners"}.");
            return null;
        }
        // A usable ring can still carry a note. It is only a remark, so the value goes through.
        if (note is not null)
            notes.Add(GH_RuntimeMessageLevel.Remark, $"{input}: {note}.");

        // Every ring returned has at least three corners.
        return ring;
    }
}

/// <summary>
/// Grid series — its ring comes in from a curve or a rectangle and goes back out as a
/// curve through the corners.
/// </summary>
public sealed class GridSeriesComponent : PassThroughComponent<GridSeriesSpec>
{
    /// <summary>A grid series.</summary>
    public GridSeriesComponent() : base("Modelling") { }

    /// <summary>
    /// This is the shared field table that drives this component's inputs and outputs.
    /// </summary>
    internal override PassThrough<GridSeriesSpec> Table => GridSeriesObject.Table;

    /// <summary>
    /// Grasshopper finds the component in saved files by this id. Changing it orphans the instances
    /// already placed in documents.
    /// </summary>
    public override Guid ComponentGuid => new("3b6f0d72-51c8-4e2a-9a47-0f81c5d6e913");

    protected override Bitmap Icon => Icons.Get("grid");

    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new GridSeriesParam();

    /// <summary>
    /// This wraps a solved spec for the object output.
    /// </summary>
    protected override IGH_Goo Wrap(GridSeriesSpec value) => new GridSeriesGoo(value);

    // A curve comes in as its corners, a rectangle as its four corners in metres.
    private protected override object? In(PassField<GridSeriesSpec> f, object value, double scale, Notes notes) =>
        f switch
        {
            _ when value is Curve curve =>
                ModellingGeometry.Ring(curve, f.Name, scale, notes),

            _ when value is Rectangle3d rectangle =>
                Enumerable.Range(0, 4).Select(i => RhinoGeometry.ToMetres(rectangle.Corner(i), scale)).ToList(),

            _ => base.In(f, value, scale, notes),
        };

    /// <summary>The corners go back out as a curve through them.</summary>
    protected override object? Out(PassField<GridSeriesSpec> f, object? value, double scale) =>
        value is IReadOnlyList<Vec3d> ring ? MemberGeometry.RingCurve(ring, scale) : base.Out(f, value, scale);
}

/// <summary>
/// Gridline — a named analytical gridline.
/// </summary>
public sealed class GridlineComponent : PassThroughComponent<GridlineSpec>
{
    /// <summary>A gridline.</summary>
    public GridlineComponent() : base("Modelling") { }

    /// <summary>
    /// This is the shared field table for gridlines. Every field takes the base conversions, since
    /// none are overridden here.
    /// </summary>
    internal override PassThrough<GridlineSpec> Table => GridlineObject.Table;

    /// <summary>
    /// Saved documents find the component by this id, so it must stay fixed.
    /// </summary>
    public override Guid ComponentGuid => new("8a2e4c19-d6f3-47b0-b1e5-3c97f0a826d4");

    protected override Bitmap Icon => Icons.Get("gridline");

    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new GridlineParam();

    protected override IGH_Goo Wrap(GridlineSpec value) => new GridlineGoo(value);
}

/// <summary>
/// Framing — a member with its line section and framing details; its geometry comes in
/// from a node, a curve, a polyline or a rectangle.
/// </summary>
public sealed class FramingComponent : PassThroughComponent<FramingSpec>
{
    /// <summary>A framing (beam/column).</summary>
    public FramingComponent() : base("Modelling") { }

    /// <summary>
    /// This is the shared field table for framings.
    /// </summary>
    internal override PassThrough<FramingSpec> Table => FramingObject.Table;

    /// <summary>
    /// Saved documents find the component by this id, so it must stay fixed.
    /// </summary>
    public override Guid ComponentGuid => new("e71b3a05-9f24-4d6c-8b12-a5c0d93e4f71");

    protected override Bitmap Icon => Icons.Get("framing");

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override IGH_Param ObjectParam() => new FramingParam();

    protected override IGH_Goo Wrap(FramingSpec value) => new FramingGoo(value);

    /// <summary>
    /// These names must match the field names in the table exactly. A field whose name does not
    /// match falls back to the base parameter.
    /// </summary>
    protected override IGH_Param? FieldParam(PassField<FramingSpec> f) =>
        f.Name switch
        {
            "Line section"    => new SectionParam(),
            "Framing details" => new FramingDetailsParam(),
            _                 => base.FieldParam(f),
        };

    // A node comes in as its point, a curve or polyline as its corners, a rectangle as its
    // four corners in metres.
    private protected override object? In(PassField<FramingSpec> f, object value, double scale, Notes notes) =>
        f switch
        {
            _ when value is NodeSpec node                   => node.Point,
            _ when value is Curve curve                    => ModellingGeometry.Ring(curve, f.Name, scale, notes),
            _ when value is Polyline polyline              => ModellingGeometry.Ring(polyline.ToPolylineCurve()!, f.Name, scale, notes),
            _ when value is Rectangle3d rectangle          => Enumerable.Range(0, 4).Select(i => RhinoGeometry.ToMetres(rectangle.Corner(i), scale)).ToList(),
            _                                              => base.In(f, value, scale, notes),
        };

    /// <summary>The corners go back out as a closed polyline.</summary>
    protected override object? Out(PassField<FramingSpec> f, object? value, double scale) =>
        value is IReadOnlyList<Vec3d> ring ? RhinoGeometry.ClosedPolyline(ring, scale) : base.Out(f, value, scale);
}

/// <summary>
/// Framing details — the releases at a framing's start and end.
/// </summary>
public sealed class FramingDetailsComponent : PassThroughComponent<FramingDetails>
{
    /// <summary>Framing details.</summary>
    public FramingDetailsComponent() : base("Modelling") { }

    /// <summary>
    /// This is the shared field table for framing details.
    /// </summary>
    internal override PassThrough<FramingDetails> Table => FramingDetailsObject.Table;

    /// <summary>
    /// Saved documents find the component by this id, so it must stay fixed.
    /// </summary>
    public override Guid ComponentGuid => new("1f8d62a4-3b07-4e95-a2c8-6d4e19b07c53");

    protected override Bitmap Icon => Icons.Get("framing_details");

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new FramingDetailsParam();

    protected override IGH_Goo Wrap(FramingDetails value) => new FramingDetailsGoo(value);

    /// <summary>
    /// Both release fields take the same named list of releases.
    /// </summary>
    protected override IGH_Param? FieldParam(PassField<FramingDetails> f) =>
        f.Name switch
        {
            "Release Start" or "Release End"
                => new RestraintReleaseParam { Names = Releases.Names },
            _ => base.FieldParam(f),
        };

    // Framing details are taken by the goo's own cast, which may find them in a framing or a mass.
    protected override FramingDetails? Unwrap(IGH_Goo goo, out string? why)
    {
        // The out value must be set on every path, including success.
        why = null;
        // A fresh goo does the cast, so the casting rules stay in one place with the goo type.
        var as_framing_details = new FramingDetailsGoo();
        if (as_framing_details.CastFrom(goo)) return as_framing_details.Value;

        // The reason names the type that was given, so the user sees what was wired in.
        why = $"Framing details: a {goo.TypeName} is neither Framing details, a framing nor a mass.";
        return null;
    }
}

/// <summary>
/// Mass — a prism with its slab and column sections, primary and secondary beams, framings,
/// blocks and details.
/// </summary>
public sealed class MassComponent : PassThroughComponent<MassSpec>
{
    /// <summary>A mass (building of levels).</summary>
    public MassComponent() : base("Modelling") { }

    /// <summary>
    /// This is the shared field table for masses.
    /// </summary>
    internal override PassThrough<MassSpec> Table => MassObject.Table;

    /// <summary>
    /// Saved documents find the component by this id, so it must stay fixed.
    /// </summary>
    public override Guid ComponentGuid => new("4c93e8b1-0a5d-4f27-96e3-b8d2174f5a06");

    protected override Bitmap Icon => Icons.Get("massing");

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override IGH_Param ObjectParam() => new MassParam();

    protected override IGH_Goo Wrap(MassSpec value) => new MassGoo(value);

    /// <summary>
    /// These names must match the table's field names exactly. The four section fields share one
    /// section parameter.
    /// </summary>
    protected override IGH_Param? FieldParam(PassField<MassSpec> f) =>
        f.Name switch
        {
            "Slab section"                                           or
            "Column section"                                         or
            "Primary beams"                                          or
            "Secondary beams"                                        => new SectionParam(),
            "Framings"                                               => new FramingParam(),
            "Blocks"                                                 => new BlockParam(),
            "Framing details"                                        => new FramingDetailsParam(),
            "Mass details"                                           => new MassDetailsParam(),
            _                                                        => base.FieldParam(f),
        };

    /// <summary>
    /// A solid becomes a prism in metres, or null with a warning. Anything else keeps the base
    /// handling.
    /// </summary>
    private protected override object? In(PassField<MassSpec> f, object value, double scale, Notes notes) =>
        f switch
        {
            _ when value is Brep brep => ModellingGeometry.Prism(brep, f.Name, scale, notes),
            _ => base.In(f, value, scale, notes),
        };

    /// <summary>
    /// Framings and blocks are wrapped in their goo types so they keep their types on the outputs.
    /// A prism goes back out as a solid in model units.
    /// </summary>
    protected override object? Out(PassField<MassSpec> f, object? value, double scale) =>
        value switch
        {
            Prism prism               => RhinoGeometry.PrismBrep(prism, scale),
            FramingSpec framing       => new FramingGoo(framing),
            BlockSpec block           => new BlockGoo(block),
            _                         => base.Out(f, value, scale),
        };
}

/// <summary>
/// Mass details — the levels excluded from a mass, and the releases of its columns and beams.
/// </summary>
public sealed class MassDetailsComponent : PassThroughComponent<MassDetails>
{
    /// <summary>Mass details.</summary>
    public MassDetailsComponent() : base("Modelling") { }

    /// <summary>
    /// This is the shared field table for mass details.
    /// </summary>
    internal override PassThrough<MassDetails> Table => MassDetailsObject.Table;

    /// <summary>
    /// Saved documents find the component by this id, so it must stay fixed.
    /// </summary>
    public override Guid ComponentGuid => new("b5e07a3d-62f1-4c89-8d24-07a9e3c1b6f8");

    protected override Bitmap Icon => Icons.Get("mass_details");

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new MassDetailsParam();

    protected override IGH_Goo Wrap(MassDetails value) => new MassDetailsGoo(value);

    /// <summary>
    /// Excluded levels are taken as gridlines. All four release fields share one named list of
    /// releases.
    /// </summary>
    protected override IGH_Param? FieldParam(PassField<MassDetails> f) =>
        f.Name switch
        {
            "Excluded levels"                              => new GridlineParam(),
            "Column Release Start" or
            "Column Release End" or
            "Beam Release Start" or
            "Beam Release End"                             => new RestraintReleaseParam { Names = Releases.Names },
            _                                              => base.FieldParam(f),
        };

    // Mass details are taken by the goo's own cast, which may find them in a mass.
    protected override MassDetails? Unwrap(IGH_Goo goo, out string? why)
    {
        // The out value must be set on every path, including success.
        why = null;
        var as_details = new MassDetailsGoo();
        // The goo's own cast decides what counts as mass details.
        if (as_details.CastFrom(goo)) return as_details.Value;

        // The reason names the type that was given.
        why = $"Mass details: a {goo.TypeName} is neither Mass details nor a mass.";
        return null;
    }
}

/// <summary>
/// Void cutter — a prism that takes its material out of the elements it overlaps.
/// </summary>
public sealed class VoidCutterComponent : PassThroughComponent<VoidCutterSpec>
{
    /// <summary>A void cutter.</summary>
    public VoidCutterComponent() : base("Modelling") { }

    /// <summary>
    /// This is the shared field table for void cutters.
    /// </summary>
    internal override PassThrough<VoidCutterSpec> Table => VoidCutterObject.Table;

    /// <summary>
    /// Saved documents find the component by this id, so it must stay fixed.
    /// </summary>
    public override Guid ComponentGuid => new("d2c61f84-7e39-4a05-b3d1-9f68e20c4a17");

    protected override Bitmap Icon => Icons.Get("void");

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override IGH_Param ObjectParam() => new VoidCutterParam();

    protected override IGH_Goo Wrap(VoidCutterSpec value) => new VoidCutterGoo(value);

    // A prism (polygon, circle or ellipse swept along a straight line) is what the cutting
    // is done on; whatever is given otherwise keeps the parameter's own handling.
    private protected override object? In(PassField<VoidCutterSpec> f, object value, double scale, Notes notes) =>
        f switch
        {
            _ when value is Brep brep => ModellingGeometry.Prism(brep, f.Name, scale, notes),
            _ => base.In(f, value, scale, notes),
        };

    /// <summary>A prism goes back out as a solid.</summary>
    protected override object? Out(PassField<VoidCutterSpec> f, object? value, double scale) =>
        value is Prism prism ? RhinoGeometry.PrismBrep(prism, scale) : base.Out(f, value, scale);
}
