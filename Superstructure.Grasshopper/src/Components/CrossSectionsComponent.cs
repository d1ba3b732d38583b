using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

public sealed class CrossSectionsComponent : AskingComponent
{
    public const string MemberIdKey = "superstructure.member";
    public const string LayerRoot = "Superstructure cross-sections";

    public CrossSectionsComponent()
        : base("Cross-sections", "Sections", "Draw the members as solids, as the app does. Bakes as extrusions, one layer per section.",
            "Superstructure", Ribbon.Group("Display")) { }

    public override Guid ComponentGuid => Guid.Parse("4f6a2c8e-9d3b-4e71-a5c0-7b2e1d8f3a96");

    protected override System.Drawing.Bitmap Icon => Icons.Get("2dElements");

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddGenericParameter("Members", "Mem", "Only these line members and surface members, from the model or Filter. Default: all.", GH_ParamAccess.list);
        p[1].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddGeometryParameter("Solids", "S", "One solid per member piece; a double angle or double channel is two.", GH_ParamAccess.list);
        p.AddTextParameter("Sections", "Sec", "Section of each solid, by name.", GH_ParamAccess.list);
        p.AddTextParameter("Member ids", "Id", "Id of the member each solid belongs to.", GH_ParamAccess.list);
    }

    // --- The shared preview and its solves

    private (ulong Fingerprint, double MetresPerUnit, int Pick) _layout;
    private Mesh? _preview, _coarse;
    private double _fillet;
    // A view's decision is kept between frames rather than remade: on one near the limit, a decision
    // made afresh every frame would flip as the camera orbits, and flip the whole sheet with it.
    private bool _showFillets;
    private List<SolidPiece> _shown = new List<SolidPiece>();
    private double _scale = 1.0;
    // Captured at the layout, so that drawing a view makes no geometry.
    private Line[] _previewLines = Array.Empty<Line>();
    private Line[] _coarseLines = Array.Empty<Line>();
    private BoundingBox _box = BoundingBox.Empty;

    private List<SolidPiece> _layoutShown = new List<SolidPiece>();
    // How many solves of this solution laid out their pieces: with several models, each laid out its own.
    private int _laid;

    protected override void BeforeSolveInstance()
    {
        base.BeforeSolveInstance();
        _shown = new List<SolidPiece>();
        _laid = 0;
    }

    // What one solution shows and bakes is what all its solves made, laid out again as one preview.
    protected override void AfterSolveInstance()
    {
        base.AfterSolveInstance();
        if (_laid < 2) return;
        Lay(_shown);
        _layout = default;
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var views = ResultsInput.Handle(this, da, 0);
        if (views is null) return;

        var given = new List<IGH_Goo?>();
        da.GetDataList(1, given);
        Want(views, ResultWant.CrossSections, null, ResultsInput.MemberIds(this, da, 1, views), null);
        var computed = AppWait.Results(this, views);
        if (computed is null) return;
        // A null here means the cross-sections are not ready yet, not that there are none.
        var all = computed.CrossSections;
        if (all is null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "The cross-sections are not in yet; they come with the next solve.");
            return;
        }

        List<string>? names = null;
        if (given.Count > 0)
        {
            names = new List<string>();
            foreach (var one in given)
            {
                var key = ComponentKeys.Spec<MemberSpec>(one)?.Key ?? ComponentKeys.Spec<SurfaceSpec>(one)?.Key;
                // The key is turned into the same hex id the pieces carry, scoped by the session's
                // namespace, so it can be matched against MemberId.
                if (key is not null) { names.Add(Binding.DeriveHex(views.Session.Namespace, key)); continue; }
                // A null item is dropped without a warning.
                if (one is not null) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Members: a {one.TypeName} is not a line member or a surface member; left out.");
            }
        }
        IEnumerable<SolidPiece> chosen = all.Pieces;
        if (names is not null)
        {
            var byMember = all.Pieces.ToLookup(p => p.MemberId);
            // The output follows the order of the given members, and a member given twice yields
            // its pieces twice. Ids with no pieces add nothing.
            chosen = names.SelectMany(id => byMember[id]);
        }
        var shown = chosen.ToList();
        _scale = RhinoGeometry.ActiveMetresPerUnit();
        int pick = 0;
        // Any member filter gets a nonzero key because of the "| 1", so a filtered layout never
        // shares a key with the unfiltered one, which is 0. The hash follows the order of names,
        // so picking the same members in another order rebuilds the preview.
        if (names is not null) { var h = new HashCode(); foreach (var name in names) h.Add(name); pick = h.ToHashCode() | 1; }
        var layout = (all.Fingerprint, _scale, pick);
        // The meshes are rebuilt only when the results, the document's units or the chosen members
        // change. Otherwise a solve reuses the previous layout and its list of buildable pieces.
        if (_preview is null || _layout != layout)
        {
            Lay(shown);
            _layout = layout;
        }
        _shown.AddRange(_layoutShown);
        _laid++;
        // This difference is only meaningful when the layout was rebuilt from this same shown
        // list. A reused layout was filtered from an equal list.
        int lost = shown.Count - _layoutShown.Count;
        if (lost > 0) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{lost} pieces could not be built as extrusions.");

        da.SetDataList(0, _layoutShown.Select(p => new CrossSectionGoo(p, _scale)));
        da.SetDataList(1, _layoutShown.Select(p => p.Designation));
        da.SetDataList(2, _layoutShown.Select(p => p.MemberId));
    }

    // The meshes, wires and box of the pieces, and those of them that can be built.
    private void Lay(List<SolidPiece> shown)
    {
        // FilletSize is taken in metres and divided by metres per unit to give document units.
        // For example, 0.01 m in a millimetre document (0.001 m per unit) becomes 10.
        _fillet = SolidPlacement.FilletSize(shown) / _scale;
        var sweep = SectionSweep.Undeformed(shown, _scale, true, true);
        _preview = RhinoGeometry.BlockMesh(sweep.Rest, sweep.Faces, null, sweep.Normals);
        _previewLines = RhinoGeometry.Lines(sweep.Rest, sweep.Edges);
        // And the same pose without its fillets: what the view falls back to when the
        // fillet is too small to draw.
        _coarse = _preview; _coarseLines = _previewLines;
        if (_fillet > 0)
        {
            var faceted = SectionSweep.Undeformed(shown, _scale, false, true);
            _coarse = RhinoGeometry.BlockMesh(faceted.Rest, faceted.Faces, null, faceted.Normals);
            _coarseLines = RhinoGeometry.Lines(faceted.Rest, faceted.Edges);
        }
        _box = RhinoGeometry.Box(sweep.Rest);
        // Only pieces with a frame and an outline of at least three points go out and get
        // baked. The rest are counted below as lost.
        _layoutShown = shown.Where(p => SolidPlacement.Frame(p).HasValue && SolidPlacement.Outline(p.Outer, true).Item1.Count >= 3).ToList();
    }

    public override bool IsPreviewCapable => _preview is not null;

    public override BoundingBox ClippingBox => _box;

    public override void DrawViewportMeshes(IGH_PreviewArgs args)
    {
        if (Hidden || Locked || _preview is null) return;
        var shown = _preview;
        if (_coarse is not null && !ReferenceEquals(_coarse, _preview))
        {
            var vp = args.Viewport;
            // The scale is measured at the point of the model's box nearest the camera, so that
            // fillets are shown as soon as any part is close enough.
            var to = _box.ClosestPoint(vp.CameraLocation);
            // If the scale cannot be found, infinity is passed to FilletDetail.Show in place of a
            // measured value.
            var scale = vp.GetWorldToScreenScale(to, out var s) ? s : double.PositiveInfinity;
            // The previous decision is passed in so that Show can hold it near the limit.
            _showFillets = FilletDetail.Show(_fillet, scale, _showFillets);
            if (!_showFillets) shown = _coarse;
        }
        args.Display.DrawMeshShaded(shown, Attributes.Selected ? args.ShadeMaterial_Selected : args.ShadeMaterial);
    }

    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
        if (Hidden || Locked || _preview is null) return;
        // The wire is the pose the shading is, so its feature edges sit where the surface bends.
        var wires = _showFillets || ReferenceEquals(_coarse, _preview) ? _previewLines : _coarseLines;
        if (wires.Length > 0)
            args.Display.DrawLines(wires, Attributes.Selected ? args.WireColour_Selected : args.WireColour, 1);
    }

    // --- Baking: one extrusion per piece, on a layer per section; the member it came from lives on
    // the object, as User Text, so that taking one apart again is reading its ids back out.

    public override bool IsBakeCapable => _shown.Count > 0;

    public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids)
        => BakeGeometry(doc, doc.CreateDefaultAttributes(), obj_ids);

    public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
    {
        var solids = new Extrusion[_shown.Count];
        // The extrusions are built in parallel, each into its own slot. Adding them to the
        // document stays sequential and in piece order.
        System.Threading.Tasks.Parallel.For(0, _shown.Count, i => solids[i] = CrossSectionGeometry.Build(_shown[i], _scale));
        for (int i = 0; i < _shown.Count; i++)
            if (solids[i] is { } e && Bake(doc, att, _shown[i], e) is var id && id != Guid.Empty) obj_ids.Add(id);
    }

    internal static Guid Bake(RhinoDoc doc, ObjectAttributes? att, SolidPiece piece, Extrusion solid)
    {
        // The caller's attributes are copied, so setting the layer and user text never touches the
        // caller's object.
        var a = att?.Duplicate() ?? doc.CreateDefaultAttributes();
        var under = LayerIndex(doc, LayerRoot, Guid.Empty);
        var name = piece.Designation.Length > 0 ? piece.Designation : "(no designation)";
        // Each section gets a child layer under the shared root. The root is found or made again
        // on every bake.
        a.LayerIndex = LayerIndex(doc, name, doc.Layers[under].Id);
        a.SetUserString(MemberIdKey, piece.MemberId);
        return doc.Objects.AddExtrusion(solid, a);
    }

    private static int LayerIndex(RhinoDoc doc, string name, Guid parent)
    {
        // A Rhino layer's name cannot open with a space or hold the "::" that separates nested
        // layers, and a section name may, so it is kept in a form the document takes.
        var legal = name.Replace("::", " ").Trim();
        // A name that still fails validation after this cleanup is given the fixed name "section",
        // so unrelated sections can share that layer.
        if (!global::Rhino.DocObjects.ModelComponent.IsValidComponentName(legal)) legal = "section";
        // An existing, undeleted layer with the same parent and an exactly matching name is
        // reused, so repeated bakes do not pile up duplicate layers.
        foreach (var existing in doc.Layers)
            if (!existing.IsDeleted && existing.ParentLayerId == parent && string.Equals(existing.Name, legal, StringComparison.Ordinal))
                return existing.Index;
        var layer = new Layer { Name = legal, ParentLayerId = parent };
        return doc.Layers.Add(layer);
    }
}

// What one tube carries around: the piece it is, and the tube itself.
public sealed class CrossSectionGoo : GH_GeometricGoo<SolidPiece>, IGH_BakeAwareData, IGH_PreviewData
{
    private Extrusion? _solid;
    private bool _tried;
    private Brep? _shaded;
    /// <summary>
    /// This stays 1.0 for the parameterless constructor Grasshopper uses, until a value is set.
    /// </summary>
    private readonly double _scale = 1.0;

    public CrossSectionGoo() { }
    public CrossSectionGoo(SolidPiece piece, double metresPerUnit) : base(piece) { _scale = metresPerUnit; }

    public override bool IsValid => Value is not null;
    public override string TypeName => "Cross-section";
    public override string TypeDescription => "Solid of one member piece, as the app draws it";
    public override string ToString() => Value is null ? "null"
        : $"{(Value.Designation.Length > 0 ? Value.Designation : "(no designation)")}, member {Value.MemberId}";

    public override IGH_Goo Duplicate() => new CrossSectionGoo(Value, _scale);
    public override IGH_GeometricGoo DuplicateGeometry() => new CrossSectionGoo(Value, _scale);

    // The tube the goo bakes and draws: built once, on the first ask, and never per frame.
    public Extrusion? Solid
    {
        get
        {
            // _tried is set even when building fails, so a piece that cannot be built is not
            // retried on every request.
            if (!_tried && Value is not null) _solid = CrossSectionGeometry.Build(Value, _scale);
            _tried = true;
            return _solid;
        }
    }

    // The box is the section's outline at each end, spanned over the whole run.
    public override BoundingBox Boundingbox
    {
        get
        {
            // A piece with no frame has an empty box, the same as one with no value.
            if (Value is null || SolidPlacement.Frame(Value) is not (var a, var b, _)) return BoundingBox.Empty;
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (var e in Value.Outer)
            {
                if (e.StartX < minX) minX = e.StartX; if (e.StartX > maxX) maxX = e.StartX;
                if (e.StartY < minY) minY = e.StartY; if (e.StartY > maxY) maxY = e.StartY;
                // An arc's whole ellipse is counted, not just its swept part. This can make the
                // box larger than the solid, but never smaller.
                if (e.Arc)
                {
                    if (e.CentreX - e.Rx < minX) minX = e.CentreX - e.Rx;
                    if (e.CentreX + e.Rx > maxX) maxX = e.CentreX + e.Rx;
                    if (e.CentreY - e.Ry < minY) minY = e.CentreY - e.Ry;
                    if (e.CentreY + e.Ry > maxY) maxY = e.CentreY + e.Ry;
                }
            }
            // The placement is in metres; what is drawn is in document units.
            var box = BoundingBox.Empty;
            foreach (var loc in new[] { Value.PathStart, Value.PathEnd })
                foreach (var (sx, sy) in new[] { (minX, minY), (maxX, minY), (maxX, maxY), (minX, maxY) })
                    box.Union(RhinoGeometry.ToPoint(loc + a * sx + b * sy, _scale));
            return box;
        }
    }

    /// <summary>
    /// This box is taken from the built solid, unlike Boundingbox, which works from the outline
    /// without building it.
    /// </summary>
    public override BoundingBox GetBoundingBox(Transform xform) => Solid?.GetBoundingBox(xform) ?? BoundingBox.Empty;
    public BoundingBox ClippingBox => Boundingbox;

    // The painted part of the picture.
    public void DrawViewportWires(GH_PreviewWireArgs args)
    { if (Solid is { } e) args.Pipeline.DrawExtrusionWires(e, args.Color, args.Thickness); }
    public void DrawViewportMeshes(GH_PreviewMeshArgs args)
    { _shaded ??= Solid?.ToBrep(); if (_shaded is not null) args.Pipeline.DrawBrepShaded(_shaded, args.Material); }

    // Transformed or morphed, the solid becomes a plain brep.
    public override IGH_GeometricGoo? Transform(Transform xform)
    { var b = Solid?.ToBrep(); if (b is null) return null; b.Transform(xform); return new GH_Brep(b); }
    public override IGH_GeometricGoo? Morph(SpaceMorph xmorph)
    { var b = Solid?.ToBrep(); if (b is null) return null; xmorph.Morph(b); return new GH_Brep(b); }

    public override bool CastTo<Q>(ref Q target)
    {
        object? answer = null;
        if (Solid is { } e)
        {
            // A copy is handed out, so whoever receives it cannot change the cached solid.
            if (typeof(Q) == typeof(Extrusion) || typeof(Q) == typeof(GeometryBase)) answer = e.Duplicate();
            else if (typeof(Q) == typeof(Brep)) answer = e.ToBrep();
            else if (typeof(Q) == typeof(GH_Brep)) answer = new GH_Brep(e.ToBrep());
            else if (typeof(Q) == typeof(GH_Mesh) || typeof(Q) == typeof(Mesh))
            {
                var pieces = Mesh.CreateFromBrep(e.ToBrep(), MeshingParameters.Default);
                if (pieces is not null && pieces.Length > 0)
                {
                    var mesh = new Mesh();
                    // The meshes of the separate brep faces are joined into one mesh.
                    mesh.Append(pieces);
                    answer = typeof(Q) == typeof(GH_Mesh) ? new GH_Mesh(mesh) : mesh;
                }
            }
        }
        // If the solid cannot be built or the type is not listed here, the base class decides the
        // cast.
        if (answer is null) return base.CastTo(ref target);
        target = (Q)answer;
        return true;
    }

    public bool BakeGeometry(RhinoDoc doc, ObjectAttributes? att, out Guid obj_guid)
    {
        obj_guid = Guid.Empty;
        if (doc is null || Value is null || Solid is null) return false;
        obj_guid = CrossSectionsComponent.Bake(doc, att, Value, Solid);
        return obj_guid != Guid.Empty;
    }
}
