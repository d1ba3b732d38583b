/*
 * Wraps member, surface and node specs as Grasshopper values. Each class supplies the ElementGoo
 * hooks for rewrapping, affine and point-wise transforms, building Rhino geometry at a scale, and
 * naming. Line members draw their axis plus a swept section solid, surface members draw a
 * triangulated planar mesh with boundary wires, and nodes draw a point. Previews are built lazily
 * on first draw and cached per object. They are rebuilt when the active metres-per-unit scale
 * changes, and for line members also when the section outline changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

/// <summary>A member with a line axis, e.g. the outcome of LineMember.</summary>
public sealed class LineMemberGoo : ElementGoo<MemberSpec>
{
    public LineMemberGoo() { }
    public LineMemberGoo(MemberSpec v) : base(v) { }

    public override string TypeName => "Line member";

    protected override ElementGoo<MemberSpec> Wrap(MemberSpec value) => new LineMemberGoo(value);
    protected override MemberSpec Transformed(MemberSpec value, Affine map) => SpecTransform.Apply(value, map);
    protected override MemberSpec Morphed(MemberSpec value, Func<Vec3d, Vec3d> map) => SpecTransform.Morph(value, map);
    /// <summary>
    /// The member's geometry is only its axis curve at the given scale; the swept solid is built
    /// separately in OwnSolid.
    /// </summary>
    protected override GeometryBase Build(MemberSpec value, double scale) => value.MemberCurve(scale);
    protected override string NameOf(MemberSpec value) => value.Name;

    /// The section solid is cut from the outline that came with the section, not re-derived downstream.
    private List<SolidPiece>? Pieces(string id) =>
        Value is not null && SectionOutlines.Of(Value.Section) is { } outline
            ? SolidPlacement.MemberPieces(Value, outline, id) : null;

    /// <summary>
    /// Feeds the shared preview batch with the axis (when the built geometry is a curve), the end
    /// releases, and then the section pieces. The pieces are grouped under a look made of material
    /// kind (Unspecified when the section or material is missing) and section placement. They get
    /// their id from batch.NextSolid, while OwnSolid passes an empty one; no solid is added when
    /// the section has no outline.
    /// </summary>
    public override void AddTo(PreviewBatch.Builder batch)
    {
        if (Value is null) return;
        if (Geometry is Curve axis) batch.AddAxis(Value.Kind, axis);
        batch.AddReleases(Value);
        if (Pieces(batch.NextSolid(Value.Key)) is { } pieces)
            batch.SolidsOf(new PreviewBatch.Look(Value.Section?.Material?.Kind ?? MaterialKind.Unspecified,
                                                  PreviewBatch.SectionPlace(Value.Section))).AddRange(pieces);
    }

    /// <summary>
    /// One immutable snapshot holding the mesh and wires together with the scale and outline they
    /// were built for, so the cache check and the data it guards always come from the same build.
    /// </summary>
    private sealed record Solid(Mesh? Mesh, Line[] Lines, double Scale, SectionOutlineSpec? Outline);

    // Cached as one snapshot so a concurrent rebuild can't pair a mesh from one outline with
    // wires from another. Keyed on the exact outline record, not just the family, so a drawn
    // spec walking the catalogue rebuilds with it.
    private Solid? _solid;

    /// <summary>
    /// Returns the cached snapshot when both the scale and the outline instance match; otherwise it
    /// sweeps the undeformed pieces and publishes a new snapshot with a volatile write. Two threads
    /// may both rebuild, in which case the later write wins, but each caller still gets a
    /// consistent snapshot.
    /// </summary>
    private Solid OwnSolid()
    {
        double scale = RhinoGeometry.ActiveMetresPerUnit();
        var outline = SectionOutlines.Of(Value?.Section);
        if (Volatile.Read(ref _solid) is { } hit && hit.Scale == scale && ReferenceEquals(hit.Outline, outline))
            return hit;
        Mesh? mesh = null;
        Line[] lines = [];
        if (Pieces("") is { } pieces)
        {
            var sweep = SectionSweep.Undeformed(pieces, scale);
            // A sweep with no faces, or no pieces at all, leaves a null mesh and no lines. That
            // empty result is still cached, so it is not retried until the scale or outline
            // changes.
            if (sweep.Faces.Length > 0)
            {
                mesh = RhinoGeometry.BlockMesh(sweep.Rest, sweep.Faces, normals: sweep.Normals);
                lines = RhinoGeometry.Lines(sweep.Rest, sweep.Edges);
            }
        }
        var solid = new Solid(mesh, lines, scale, outline);
        Volatile.Write(ref _solid, solid);
        return solid;
    }

    public override void DrawViewportWires(GH_PreviewWireArgs args)
    {
        // The base wires come first, then the section edges are drawn over them.
        base.DrawViewportWires(args);
        var (_, lines, _, _) = OwnSolid();
        if (lines.Length > 0) args.Pipeline.DrawLines(lines, args.Color, args.Thickness);
    }

    public override void DrawViewportMeshes(GH_PreviewMeshArgs args)
    {
        if (OwnSolid().Mesh is { } mesh) args.Pipeline.DrawMeshShaded(mesh, args.Material);
    }

    public override bool CastFrom(object? source)
    {
        // A ready spec is taken as is; otherwise the source goes through the line-member
        // conversion, whose out value is ignored.
        if (Casts.Spec<MemberSpec>(source) is { } spec) { Value = spec; return true; }
        if (Casts.ToLineMember(source, out _) is not { } member) return false;
        Value = member; return true;
    }
}

/// <summary>A member with an area axis, e.g. the outcome of SurfaceMember.</summary>
public sealed class SurfaceMemberGoo : ElementGoo<SurfaceSpec>
{
    public SurfaceMemberGoo() { }
    public SurfaceMemberGoo(SurfaceSpec v) : base(v) { }

    public override string TypeName => "Surface member";

    protected override ElementGoo<SurfaceSpec> Wrap(SurfaceSpec value) => new SurfaceMemberGoo(value);
    protected override SurfaceSpec Transformed(SurfaceSpec value, Affine map) => SpecTransform.Apply(value, map);
    protected override SurfaceSpec Morphed(SurfaceSpec value, Func<Vec3d, Vec3d> map) => SpecTransform.Morph(value, map);
    protected override GeometryBase Build(SurfaceSpec value, double scale) => value.SurfaceBrep(scale);
    protected override string NameOf(SurfaceSpec value) => value.Name;

    private Mesh? _preview;
    private double _previewScale;
    private Line[] _edges = [];

    /// <summary>
    /// Builds the planar mesh and the ring edges together on a cache miss. Both fields are written
    /// here, so _edges only holds current data after this has run. The cache check compares the
    /// scale alone.
    /// </summary>
    private Mesh? Preview()
    {
        if (Value is null) return null;
        double scale = RhinoGeometry.ActiveMetresPerUnit();
        if (_preview is not null && _previewScale == scale) return _preview;
        var outer = Outlines.Drawn(Value.Vertices, Value.Ellipse);
        // An opening is drawn as an ellipse when its index appears in EllipseOpenings.
        var holes = Value.Openings.Select((o, i) => Outlines.Drawn(o, Value.EllipseOpenings.Contains(i))).ToList();
        // Triangulates the outline with its holes into local points, flat triangle indices and one
        // normal for the whole plane.
        var (local, triangles, normal) = Polygons.Planar(outer, holes);
        var verts = new float[3 * local.Length];
        var normals = new float[verts.Length];
        for (int i = 0; i < local.Length; i++)
        {
            // Each coordinate is divided by the scale, so with a scale of 0.001 a value of 2.5
            // becomes 2500. The single plane normal is repeated for every vertex.
            verts[3 * i] = (float)(local[i].X / scale);
            verts[3 * i + 1] = (float)(local[i].Y / scale);
            verts[3 * i + 2] = (float)(local[i].Z / scale);
            normals[3 * i] = (float)normal.X;
            normals[3 * i + 1] = (float)normal.Y;
            normals[3 * i + 2] = (float)normal.Z;
        }
        // Rows of four with the last index repeated, so each item is a quad and not a second
        // triangle drawn over the first one.
        var sevenWide = new int[triangles.Length / 3 * 4];
        // Triangles [0,1,2, 2,3,0] become [0,1,2,2, 2,3,0,0]; the i + 2 bound skips any incomplete
        // trailing triple.
        for (int i = 0, j = 0; i + 2 < triangles.Length; i += 3, j += 4)
        {
            sevenWide[j] = triangles[i]; sevenWide[j + 1] = triangles[i + 1];
            sevenWide[j + 2] = sevenWide[j + 3] = triangles[i + 2];
        }
        _preview = RhinoGeometry.BlockMesh(verts, sevenWide, normals: normals);
        // Each point joins the next with wrap-around, so a ring of n points yields n segments,
        // including the closing one.
        static IEnumerable<Line> Edges(IReadOnlyList<Vec3d> ring, double scale) =>
            ring.Select((p, i) => new Line(RhinoGeometry.ToPoint(p, scale),
                                           RhinoGeometry.ToPoint(ring[(i + 1) % ring.Count], scale)));
        // The outer ring's edges come first, then each hole's edges in opening order.
        _edges = [.. new[] { outer }.Concat(holes).SelectMany(ring => Edges(ring, scale))];
        _previewScale = scale;
        return _preview;
    }

    /// <summary>
    /// Taken from the outer vertices only, at the scale active when read, without touching the
    /// preview cache.
    /// </summary>
    public override BoundingBox Boundingbox =>
        Value is null
            ? BoundingBox.Empty
            : new BoundingBox(Value.Vertices.Select(p => p.ToPoint(RhinoGeometry.ActiveMetresPerUnit())));

    public override void DrawViewportMeshes(GH_PreviewMeshArgs args)
    {
        if (Preview() is { } mesh) args.Pipeline.DrawMeshShaded(mesh, args.Material);
    }

    public override void DrawViewportWires(GH_PreviewWireArgs args)
    {
        // Calling Preview first fills _edges for the current scale before they are drawn.
        if (Preview() is not null && _edges.Length > 0) args.Pipeline.DrawLines(_edges, args.Color, args.Thickness);
    }

    public override void AddTo(PreviewBatch.Builder batch)
    {
        // Preview must run before _edges is read below; it returns null when there is no value.
        if (Value is null || Preview() is not { } mesh) return;
        batch.AddSurface(Value.Kind, mesh, _edges);
    }

    public override bool CastFrom(object? source)
    {
        if (Casts.Spec<SurfaceSpec>(source) is { } spec) { Value = spec; return true; }
        if (Casts.ToSurfaceMember(source, out _) is not { } member) return false;
        Value = member; return true;
    }
}

/// <summary>A named point in the structure, the value of a Node parameter.</summary>
public sealed class NodeGoo : ElementGoo<NodeSpec>
{
    public NodeGoo() { }
    public NodeGoo(NodeSpec v) : base(v) { }

    public override string TypeName => "Node";

    protected override ElementGoo<NodeSpec> Wrap(NodeSpec value) => new NodeGoo(value);
    protected override NodeSpec Transformed(NodeSpec value, Affine map) => SpecTransform.Apply(value, map);
    protected override NodeSpec Morphed(NodeSpec value, Func<Vec3d, Vec3d> map) => SpecTransform.Morph(value, map);
    protected override GeometryBase Build(NodeSpec value, double scale) => new global::Rhino.Geometry.Point(value.Point.ToPoint(scale));
    protected override string NameOf(NodeSpec value) => value.Name;

    public override void AddTo(PreviewBatch.Builder batch)
    {
        // Only built point geometry contributes; nothing is added when there is none.
        if (Geometry is global::Rhino.Geometry.Point point) batch.Nodes.Add(point.Location);
    }

    public override bool CastFrom(object? source)
    {
        if (Casts.Spec<NodeSpec>(source) is { } spec) { Value = spec; return true; }
        // A support is accepted as an unnamed node at its point, dropping its fixity, restraint
        // and plane.
        if (Casts.Spec<SupportSpec>(source) is { } restraint) { Value = new NodeSpec("", restraint.Point); return true; }
        if (Casts.ToNode(source) is not { } node) return false;
        Value = node; return true;
    }
}
