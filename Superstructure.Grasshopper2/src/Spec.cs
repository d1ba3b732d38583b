/*
 * Registers Grasshopper assistants for Superstructure spec types. The combination and load
 * assistants only pass a display name to SpecAssistant. Mass and void cutter share
 * PrismsAssistant. It builds a brep from a spec's prisms and optional meshes at the current
 * viewport scale and caches it per spec instance. Drawing, geometry output and bounding boxes all
 * read that cached brep. Subclasses supply the prisms, the meshes and the transformed or morphed
 * copies, and the base turns Rhino matrices and space morphs into maps for them.
 */
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Types.Assistant;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using Geo = Rhino.Geometry.Transform;

namespace Superstructure.Grasshopper2;

public sealed class CombinationAssistant : SpecAssistant<CombinationSpec>
{
    public CombinationAssistant() : base("combination") {}
}

public sealed class PointLoadAssistant : SpecAssistant<PointLoadSpec>
{
    public PointLoadAssistant() : base("point load") {}
}

public sealed class LineLoadAssistant : SpecAssistant<LineLoadSpec>
{
    public LineLoadAssistant() : base("line load") {}
}

public sealed class SurfaceLoadAssistant : SpecAssistant<SurfaceLoadSpec>
{
    public SurfaceLoadAssistant() : base("surface load") {}
}

public sealed class SurfaceLineLoadAssistant : SpecAssistant<SurfaceLineLoadSpec>
{
    public SurfaceLineLoadAssistant() : base("free line load") {}
}

public sealed class AreaLoadAssistant : SpecAssistant<AreaLoadSpec>
{
    public AreaLoadAssistant() : base("area load") {}
}

/// <summary>The prism types share the prisms-to-brep machinery: one drawing, one geometry, one deform/transform, rebuilt only when the prisms change or the doc's units do.</summary>
public abstract class PrismsAssistant<T> : SpecAssistant<T> where T : class
{
    /// <summary>A weak table keeps a built brep only for a spec still in use.</summary>
    static readonly System.Runtime.CompilerServices.ConditionalWeakTable<T, Built> Breps = new();

    protected abstract IReadOnlyList<Prism> Prisms(T value);
    /// <summary>
    /// The default of null means no meshes are added to the brep.
    /// </summary>
    protected virtual IEnumerable<SolidMesh>? Meshes(T value) => null;

    protected abstract T Transformed(T value, Affine map);
    protected abstract T Morphed(T value, Func<Vec3d, Vec3d> map);

    protected PrismsAssistant(string name) : base(name) {}

    /// <summary>A mass is a solid to look at; a void cutter is pure geometry, drawn as wires.</summary>
    protected virtual bool Shaded => true;

    /// <summary>
    /// The scale is stored with the brep so a change of viewport units can be detected.
    /// </summary>
    sealed record Built(double Scale, Brep? Brep, Curve[] Edges);

    private Built Of(T value)
    {
        double scale = PinnedUnits.ViewportMetresPerUnit();
        // ConditionalWeakTable compares keys by reference, so an equal but distinct spec builds
        // its own brep. A cached entry is reused only when its scale matches exactly; otherwise it
        // is rebuilt, and AddOrUpdate replaces it.
        if (Breps.TryGetValue(value, out Built? built) && built.Scale == scale)
        {
            return built;
        }
        Brep? brep = RhinoGeometry.SolidsBrep(Prisms(value), Meshes(value), scale);
        // Edges are extracted only for unshaded types; shaded ones, or a null brep, get an empty
        // array. Null edges and failed duplicates are dropped by OfType.
        Curve[] edges = Shaded || brep is null ? [] : brep.Edges.Select(e => (Curve?)e?.DuplicateCurve()).OfType<Curve>().ToArray();
        built = new Built(scale, brep, edges);
        Breps.AddOrUpdate(value, built);
        return built;
    }

    public Brep? Brep(T value) => Of(value).Brep;

    public override void Draw(Pear<T> pear, DisplayBag bag)
    {
        T? value = pear.Item;
        // Nothing is drawn for a null item or when no brep could be built.
        if (value is null || Of(value) is not { Brep: { } brep } built)
        {
            return;
        }
        if (Shaded)
        {
            bag.AddBrep(Pear<Brep>.Create(brep, pear.Meta));
        }
        else
        {
            foreach (Curve edge in built.Edges)
            {
                bag.AddCurve(Pear<Curve>.Create(edge, pear.Meta));
            }
        }
    }

    /// <summary>
    /// A duplicate is returned so callers cannot alter the cached brep.
    /// </summary>
    public override IEnumerable<GeometryBase> ToGeometry(Pear<T> pear) =>
        pear.Item is { } value && Brep(value) is { } brep ? [brep.DuplicateBrep()] : [];

    /// <summary>
    /// With no brep the box is Unset.
    /// </summary>
    public override BoundingBox BoundingBox(T instance) => Brep(instance)?.GetBoundingBox(true) ?? global::Rhino.Geometry.BoundingBox.Unset;

    public override BoundingBox TransformBox(T instance, Geo transformation) =>
        Brep(instance)?.GetBoundingBox(transformation) ?? global::Rhino.Geometry.BoundingBox.Unset;

    public override object Transform(T instance, Geo matrix) => Transformed(instance, matrix.ToAffine(PinnedUnits.ViewportMetresPerUnit()));

    public override object Deform(T instance, SpaceMorph morph)
    {
        double scale = PinnedUnits.ViewportMetresPerUnit();
        return Morphed(instance, p => RhinoGeometry.ToMetres(morph.MorphPoint(RhinoGeometry.ToPoint(p, scale)), scale));
    }
}

public sealed class VoidCutterAssistant : PrismsAssistant<VoidCutterSpec>
{
    public VoidCutterAssistant() : base("void cutter") {}

    /// <summary>
    /// Void cutters draw as wire edges rather than a shaded solid.
    /// </summary>
    protected override bool Shaded => false;
    protected override IReadOnlyList<Prism> Prisms(VoidCutterSpec value) => value.Prisms;
    /// <summary>
    /// The single optional mesh is wrapped in a one-item array, or null when absent.
    /// </summary>
    protected override IEnumerable<SolidMesh>? Meshes(VoidCutterSpec value) => value.Mesh is { } mesh ? [mesh] : null;
    protected override VoidCutterSpec Transformed(VoidCutterSpec value, Affine map) => SpecTransform.Apply(value, map);
    protected override VoidCutterSpec Morphed(VoidCutterSpec value, Func<Vec3d, Vec3d> map) => SpecTransform.Morph(value, map);
}

public sealed class MassAssistant : PrismsAssistant<MassSpec>
{
    public MassAssistant() : base("mass") {}

    protected override IReadOnlyList<Prism> Prisms(MassSpec value) => value.Prisms;
    protected override IEnumerable<SolidMesh>? Meshes(MassSpec value) => value.Solids;
    protected override MassSpec Transformed(MassSpec value, Affine map) => SpecTransform.Apply(value, map);
    protected override MassSpec Morphed(MassSpec value, Func<Vec3d, Vec3d> map) => SpecTransform.Morph(value, map);
}
