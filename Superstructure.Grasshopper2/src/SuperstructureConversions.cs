/*
 * Declares Superstructure's conversions: specs and results to Rhino breps and meshes, text to load
 * cases, and model entities to points and planes. Each method is one conversion, tagged with a
 * merit and an explanation. It either sets its out target or throws a conversion error carrying
 * its own message, so no conversion hands back a null target. Conversions that build geometry from
 * specs read the viewport's metres per unit at the time of the call.
 */
using Grasshopper2.Types.Conversion;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Superstructure's conversions between its own types and Rhino's.
/// </summary>
public sealed class SuperstructureConversions : ConversionRepository
{
    /// <summary>
    /// The optional mesh is passed as a one-element list only when present, otherwise as null; a
    /// null result from SolidsBrep turns into the error.
    /// </summary>
    [global::Grasshopper2.Types.Conversion.Merit((Merit)1)]
    [Explanation("The void cutter's solid.")]
    public static void VoidCutterToBrep(VoidCutterSpec source, out Brep target) =>
        target = RhinoGeometry.SolidsBrep(source.Prisms, source.Mesh is { } m ? [m] : null, PinnedUnits.ViewportMetresPerUnit()) ??
            throw CustomError(typeof(VoidCutterSpec), typeof(Brep), "This void cutter has no solid.");

    [global::Grasshopper2.Types.Conversion.Merit((Merit)1)]
    [Explanation("The mass's solids, as one brep.")]
    public static void MassToBrep(MassSpec source, out Brep target) =>
        target = RhinoGeometry.SolidsBrep(source.Prisms, source.Solids, PinnedUnits.ViewportMetresPerUnit()) ??
            throw CustomError(typeof(MassSpec), typeof(Brep), "This mass has no solid.");

    [global::Grasshopper2.Types.Conversion.Merit((Merit)1)]
    [Explanation("The surface member's planar face, with its openings.")]
    public static void SurfaceMemberToBrep(SurfaceSpec source, out Brep target) =>
        target = RhinoGeometry.SurfaceBrep(source, PinnedUnits.ViewportMetresPerUnit()) ??
            throw CustomError(typeof(SurfaceSpec), typeof(Brep), "This surface member's outline makes no planar face.");

    /// <summary>
    /// Surface gives up after ten seconds of waiting for the version's rows, and that null becomes
    /// the error below. The brep is duplicated so the caller owns its copy.
    /// </summary>
    [global::Grasshopper2.Types.Conversion.Merit((Merit)2)]
    [Explanation("The surface result's surface: its surface member's, or its line member's face.")]
    public static void SurfaceResultToBrep(SurfaceResult source, out Brep target) =>
        target = SurfaceResultCasts.Surface(source)?.DuplicateBrep() ??
            throw CustomError(typeof(SurfaceResult), typeof(Brep),
                "This surface result has no surface: its version's rows are not at hand.");

    /// <summary>
    /// Blank or whitespace-only text is rejected outright; any other text goes to
    /// LoadCases.FromText.
    /// </summary>
    [global::Grasshopper2.Types.Conversion.Merit((Merit)1)]
    [Explanation("A load case of that name.")]
    public static void TextToLoadCase(string source, out LoadCaseSpec target) =>
        target = string.IsNullOrWhiteSpace(source)
            ? throw InvalidConversion(typeof(string), typeof(LoadCaseSpec))
            : LoadCases.FromText(source);

    /// <summary>
    /// Hands the entity's geometry to the conversion server, so any geometry convertible to a point
    /// works; otherwise it is reported as a missing conversion.
    /// </summary>
    [global::Grasshopper2.Types.Conversion.Merit((Merit)0)]
    [Explanation("The point it holds.")]
    public static void ModelEntityToPoint(ModelEntity source, out Point3d target) =>
        target = ConversionServer.Convert<Point3d>(source.Geometry, out var p)
            ? p
            : throw MissingConversion(typeof(ModelEntity), typeof(Point3d));

    [global::Grasshopper2.Types.Conversion.Merit((Merit)0)]
    [Explanation("The plane it holds.")]
    public static void ModelEntityToPlane(ModelEntity source, out Plane target) =>
        target = ConversionServer.Convert<Plane>(source.Geometry, out var p)
            ? p
            : throw MissingConversion(typeof(ModelEntity), typeof(Plane));

    [global::Grasshopper2.Types.Conversion.Merit((Merit)1)]
    [Explanation("The deformed surface member's analysis mesh, moved by its displacements.")]
    public static void DeformedSurfaceToMesh(DeformedSurface source, out Mesh target)
    {
        // Duplicates the cached preview mesh, so edits by the caller never reach the mesh that
        // drawing and bounding boxes share.
        target = DeformedSurfaceAssistant.MeshOf(source).DuplicateMesh();
    }

    [global::Grasshopper2.Types.Conversion.Merit((Merit)1)]
    [Explanation("The deformed surface member's own surface, bent by its displacements, its openings kept.")]
    public static void DeformedSurfaceToBrep(DeformedSurface source, out Brep target)
    {
        // BrepOf returns null both when ExactSurface made nothing and when rows were not ready
        // within ten seconds. Only the second case is left untried, so a later conversion can
        // still succeed.
        target = DeformedSurfaceAssistant.BrepOf(source)?.DuplicateBrep() ??
            throw CustomError(typeof(DeformedSurface), typeof(Brep),
                "This deformed surface member has no surface to bend: its version holds no surface member of that id, " +
                "or its rows are not at hand.");
    }

    [global::Grasshopper2.Types.Conversion.Merit((Merit)1)]
    [Explanation("The deformed sections' swept mesh.")]
    public static void DeformedSectionsToMesh(DeformedSections source, out Mesh target)
    {
        // Duplicated so the holder's mesh, used for drawing and boxes, stays unchanged.
        target = source.Mesh.DuplicateMesh();
    }

    [global::Grasshopper2.Types.Conversion.Merit((Merit)1)]
    [Explanation("The deformed sections' exact faces, every piece's as one brep.")]
    public static void DeformedSectionsToBrep(DeformedSections source, out Brep target)
    {
        // The breps come from the assistant's per-holder cache; an empty list means Rhino produced
        // no surface at all.
        var breps = DeformedSectionsAssistant.BrepsOf(source);
        if (breps.Count == 0)
            throw CustomError(typeof(DeformedSections), typeof(Brep), "Rhino made no surface of these sections.");
        // Only the first brep is duplicated, and the rest are appended into that copy. Three
        // pieces, for example, yield a single brep holding all three.
        target = breps[0].DuplicateBrep();
        for (var i = 1; i < breps.Count; i++)
            target.Append(breps[i]);
    }

    [global::Grasshopper2.Types.Conversion.Merit((Merit)1)]
    [Explanation("The surface result's coloured mesh.")]
    public static void SurfaceResultToMesh(SurfaceResult source, out Mesh target)
    {
        // The coloured mesh is built before AnyMesh is read; if it is still null afterwards, the
        // results are treated as gone.
        source.BuildColoured();
        target = source.AnyMesh?.DuplicateMesh() ??
            throw CustomError(typeof(SurfaceResult), typeof(Mesh), "This surface result's results are gone.");
    }
}
