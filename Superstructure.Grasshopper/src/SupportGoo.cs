/*
 * Holds one of three support specs in an untyped value and dispatches on its runtime type. A point
 * support builds a point drawn as a glyph set on its plane's axes. An edge support builds the line
 * of one surface edge, passed with the surface centroid and a clamp mark. An elastic foundation
 * builds its surface's closed ring. Transforms and morphs move only point supports.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

/// <summary>
/// The joint conditions a user wires in: a support at a point, what an edge holds of its edge,
/// or what a foundation floor holds of the soil under its whole area.
/// </summary>
public sealed class SupportGoo : ElementGoo<object>
{
    public SupportGoo() { }
    public SupportGoo(SupportSpec v) : base(v) { }
    public SupportGoo(EdgeSupportSpec v) : base(v) { }
    public SupportGoo(ElasticFoundationSpec v) : base(v) { }
    private SupportGoo(object v) : base(v) { }

    public override string TypeName => "Support";

    /// <summary>
    /// Validity rests on the runtime type, since the base value is typed as object.
    /// </summary>
    public override bool IsValid =>
        Value is SupportSpec or EdgeSupportSpec or ElasticFoundationSpec;

    protected override ElementGoo<object> Wrap(object value) => new SupportGoo(value);
    /// <summary>
    /// Edge and foundation supports pass through transforms unchanged.
    /// </summary>
    protected override object Transformed(object value, Affine map) =>
        value is SupportSpec s ? SpecTransform.Apply(s, map) : value;
    protected override object Morphed(object value, Func<Vec3d, Vec3d> map) =>
        value is SupportSpec s ? SpecTransform.Morph(s, map) : value;
    protected override string NameOf(object value) => (value as SupportSpec)?.Name;

    public override void AddTo(PreviewBatch.Builder batch)
    {
        if (Value is EdgeSupportSpec edge
            && Geometry is LineCurve line
            && edge.Surface.Vertices.Count > 0)
        {
            // The centroid is the plain vertex average, so a square with corners (0,0,0), (4,0,0),
            // (4,4,0) and (0,4,0) gives (2,2,0).
            var centroid = Vec3d.Zero;
            foreach (var v in edge.Surface.Vertices) centroid = centroid + v;
            centroid = centroid * (1.0 / edge.Surface.Vertices.Count);
            batch.EdgeSupports.Add(new(line.PointAtStart, line.PointAtEnd,
                centroid.ToPoint(batch.Scale), SupportMark.EdgeClamped(edge.Fixity, edge.Restraint)));
            return;
        }
        // Foundations, and point supports without point geometry, fall back to the base preview.
        if (Value is not SupportSpec restraint || Geometry is not global::Rhino.Geometry.Point point)
        {
            base.AddTo(batch);
            return;
        }
        var (glyph, directions) = SupportMark.Of(restraint.Fixity, restraint.Restraint);
        var (alongLength, alongDepth, alongHeight) = SupportPlanes.Axes(restraint.Plane);
        static Vector3d V(Vec3d u) => new(u.X, u.Y, u.Z);
        batch.Supports.Add(new(point.Location, glyph, directions,
            V(alongLength), V(alongDepth), V(alongHeight),
            restraint.Plane is { } p && !p.IsWorld));
    }

    protected override GeometryBase Build(object value, double scale) => value switch
    {
        SupportSpec s => new global::Rhino.Geometry.Point(s.Point.ToPoint(scale)),
        EdgeSupportSpec e when e.Surface.Vertices.Count > e.EdgeIndex =>
            new LineCurve(e.Surface.Vertices[e.EdgeIndex].ToPoint(scale),
                          e.Surface.Vertices[(e.EdgeIndex + 1) % e.Surface.Vertices.Count].ToPoint(scale)),
        ElasticFoundationSpec f when f.Surface.Vertices.Count >= 3 =>
            Components.MemberGeometry.RingCurve(f.Surface.Vertices, scale),
        _ => null,
    };

    public override bool CastFrom(object? source)
    {
        // Tried in the order point, edge, foundation; the object? cast lets ?? chain across the
        // different spec types.
        object? cast = Casts.Spec<SupportSpec>(source)
            ?? (object?)Casts.Spec<EdgeSupportSpec>(source)
            ?? Casts.Spec<ElasticFoundationSpec>(source);
        if (cast is null) return false;
        Value = cast; return true;
    }
}
