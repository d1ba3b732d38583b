using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>The parameter a value of each field is, from the table that owns it.</summary>
internal static class LoadParams
{
    /// <summary>
    /// Fields not named here return null, so the caller falls back to its own parameter choice.
    /// </summary>
    public static IGH_Param? For(string field) => field switch
    {
        "Case" or "Cases" => new LoadCaseParam(),
        "Line member" => new LineMemberParam(),
        "Surface member" => new SurfaceMemberParam(),
        "Load details" => new LoadDetailsParam(),
        _ => null
    };

    /// <summary>A curve as an area load's own polygon, or a brep as its outline's vertices; anything else is kept as it is.</summary>
    public static object? Area(object? value, double scale, Notes notes)
    {
        var curve = value as Curve;
        // A brep or surface is kept off the curve conversion so it reaches the brep path and is
        // read as an outline instead of a curve.
        if (curve is null && value is not Brep and not global::Rhino.Geometry.Surface)
            GH_Convert.ToCurve(value, ref curve, GH_Conversion.Secondary);
        if (curve is not null)
            return Polygon(curve, scale, notes);

        Brep? brep = null;
        // Whatever converts to neither a curve nor a brep is returned unchanged for the base
        // handling to judge.
        return GH_Convert.ToBrep(value, ref brep, GH_Conversion.Secondary) && brep is not null
            ? Surface(brep, scale, notes)
            : value;
    }

    /// <summary>A curve read as an area load's own planar polygon.</summary>
    public static object? Polygon(Curve curve, double scale, Notes notes)
    {
        var corners = RhinoGeometry.Corners(curve, scale, MemberGeometry.ToleranceM, out var why);
        // A reason with no corners is a warning; a reason alongside a usable result is only a
        // remark.
        if (why is not null)
            notes.Add(corners is null ? GH_RuntimeMessageLevel.Warning : GH_RuntimeMessageLevel.Remark, $"Surface: {why}");

        // Fewer than three corners cannot enclose an area, so null is returned even when corners
        // were found.
        return corners is { Count: >= 3 } ? corners : null;
    }

    /// <summary>A brep read as its outline's polygon; an area load has no openings, so any are left out.</summary>
    public static object? Surface(Brep brep, double scale, Notes notes)
    {
        var outline = RhinoGeometry.Outline(brep, scale, MemberGeometry.ToleranceM, out var why);
        if (why is not null)
            notes.Add(outline is null ? GH_RuntimeMessageLevel.Warning : GH_RuntimeMessageLevel.Remark, $"Surface: {why}");

        // Openings are reported and then dropped, since only the outline's vertices are returned.
        if (outline?.Openings is { Count: > 0 })
            notes.Add(GH_RuntimeMessageLevel.Remark, "Surface: an area load has no openings; they are left out.");

        // An outline with fewer than three vertices is treated as no area at all.
        return outline is not null && outline.Vertices.Count >= 3 ? outline.Vertices : null;
    }
}
