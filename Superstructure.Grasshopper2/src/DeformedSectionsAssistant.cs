/*
 * Sets how deformed sections are named, drawn, boxed and turned into geometry. Drawing, boxes,
 * moves and morphs all work on the holder's own mesh, while geometry output uses exact breps
 * cached per holder instance in a weak table, so the cache lives only as long as the holder does.
 */
using System.Runtime.CompilerServices;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Types.Assistant;
using Rhino.Geometry;
using GeometryBase = Rhino.Geometry.GeometryBase;

namespace Superstructure.Grasshopper2;

/// <summary>
/// The type assistant for deformed sections: draws their mesh and outlines, and hands out
/// their exact breps as geometry.
/// </summary>
public sealed class DeformedSectionsAssistant : TypeAssistant<DeformedSections>
{
    /// <summary>
    /// Each holder's exact breps, kept.
    /// </summary>
    private static readonly ConditionalWeakTable<DeformedSections, List<Brep>> Exact = new();

    public DeformedSectionsAssistant() : base("deformed sections")
    {
        ValueNames.Name(typeof(DeformedSections), "deformed sections");
    }

    /// <summary>
    /// The holder's exact breps, made at most once.
    /// </summary>
    public static List<Brep> BrepsOf(DeformedSections s) => Exact.GetValue(s, x => x.ExactBreps());

    /// <summary>
    /// Returns the same instance, so every copy shares one holder and its cached breps.
    /// </summary>
    public override DeformedSections Copy(DeformedSections instance) => instance;

    public override string DescribePrimary(Pear<DeformedSections> pear) => pear.Item?.ToString() ?? "Deformed sections";

    public override void Draw(Pear<DeformedSections> pear, DisplayBag bag)
    {
        var s = pear.Item;
        if (s is null)
            return;
        // The mesh and every outline polyline are drawn with the pear's own display data, so they
        // share its colour and settings.
        bag.AddMesh(Pear<Mesh>.Create(s.Mesh, pear.Meta));
        bag.AddCurves(s.Outline.Select(l => Pear<Polyline>.Create(l, pear.Meta)));
    }

    /// <summary>
    /// The box comes from the mesh alone; the exact breps are never built for it. Passing false
    /// asks for a fast rather than an accurate box.
    /// </summary>
    public override BoundingBox BoundingBox(DeformedSections instance) => instance.Mesh.GetBoundingBox(false);

    public override BoundingBox TransformBox(DeformedSections instance, Transform transformation) =>
        instance.Mesh.GetBoundingBox(transformation);

    /// <summary>
    /// Each cached brep is duplicated, so callers editing the returned geometry cannot change what
    /// later calls get from the cache.
    /// </summary>
    public override IEnumerable<GeometryBase> ToGeometry(Pear<DeformedSections> pear) =>
        pear.Item is not { } s
            ? []
            : BrepsOf(s).Select(b => (GeometryBase)b.DuplicateBrep());

    /// <summary>
    /// The mesh is duplicated first so the holder's own mesh stays unmoved. The result is a plain
    /// mesh, not a deformed sections value.
    /// </summary>
    public override object Transform(DeformedSections instance, Transform matrix)
    {
        var mesh = instance.Mesh.DuplicateMesh();
        mesh.Transform(matrix);
        return mesh;
    }

    /// <summary>
    /// As with Transform, the copy is morphed and returned as a mesh, leaving the holder untouched.
    /// </summary>
    public override object Deform(DeformedSections instance, SpaceMorph morph)
    {
        var mesh = instance.Mesh.DuplicateMesh();
        morph.Morph(mesh);
        return mesh;
    }
}
