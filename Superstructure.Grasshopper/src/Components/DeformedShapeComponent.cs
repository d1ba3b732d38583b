using System.Drawing;
using Grasshopper;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// The deformed shape, of a combination, or of the one governing the largest deflection in an
/// envelope. Line members bend along their elements, surface members are moved by the
/// displacements at their nodes.
/// </summary>
public sealed class DeformedShapeComponent : AskingComponent
{
    /// <summary>The mesh the member chains were built from.</summary>
    private ulong _meshFingerprint;

    private double _templateUnits;
    private IReadOnlyDictionary<string, IReadOnlyList<int[]>>? _chains;
    private MeshBlock? _surfaceTemplate;
    private readonly List<Line[]> _lineSets = [];
    private readonly List<Line[]> _sectionLineSets = [];
    private Line[] _lines = [];
    private readonly List<Mesh> _surfaces = [];
    private readonly List<Mesh> _sections = [];
    private Line[] _sectionLines = [];
    private readonly List<Mesh> _contours = [];
    private BoundingBox _box = BoundingBox.Empty;
    private readonly List<DeformedMember> _members = [];
    private readonly List<DeformedSurface> _surfaceItems = [];
    private readonly List<(DeformedModel Model, IReadOnlyList<SolidPiece> Pieces, double Scale, double Units)> _sectionBakes = [];

    /// <summary>Sweeps kept, so moving the scale between a few values does not sweep again.</summary>
    private const int SweepsKept = 4;

    private readonly List<((ulong Mesh, ulong Sweep, double Units, ulong Deformed, bool Exact) Key, Superstructure.Rhino.SweepMesh Mesh)> _sweeps = [];

    /// <summary>
    /// The version the members' rows were read at, so asking for several combinations reads
    /// them once.
    /// </summary>
    private ModelVersion? _rowsVersion;

    private Dictionary<string, MemberRow>? _rows;

    public DeformedShapeComponent()
        : base("Deformed shape", "Deformed", "Draw the deflected shape.",
            "Superstructure", Ribbon.Group("Results"))
    {
    }

    public override Guid ComponentGuid => new("26f35e92-1b12-4080-9645-5517b5faa48c");
    protected override Bitmap? Icon => Icons.Get("deformation");
    public override GH_Exposure Exposure => GH_Exposure.secondary;

    // ---- the scale slider --------------------------------------------------------------------

    /// <summary>The Scale input's index.</summary>
    private const int ScaleIn = 2;

    /// <summary>A file read, which restores the sliders' values: the placed slider is kept then.</summary>
    private bool _restored;

    /// <summary>Offered once, not on every solve after.</summary>
    private bool _sliderOffered;

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
        // This marks that the document is being read, so sliders saved with the file are kept and
        // no second one is offered.
        _restored = true;
        return base.Read(reader);
    }

    /// <summary>
    /// The automatic Scale draws the largest displacement at 2 % of the model. The number a user
    /// can move is a slider, offered once where the Scale input is not wired.
    /// </summary>
    private void OfferScaleSlider(double scale)
    {
        // This checks index 2, which is the Scale input (ScaleIn). Wiring it yourself, loading a
        // file, or switching the setting off all stop the offer.
        if (_restored || _sliderOffered || Params.Input[ScaleIn].SourceCount > 0
            || !ValueListPlacement.SettingOn)
        {
            return;
        }
        // No canvas means nowhere to place a slider, so headless runs never get one.
        if (Instances.RunningHeadless || RhinoApp.IsRunningHeadless)
        {
            return;
        }

        var doc = OnPingDocument();
        // The slider is added only to the document shown on the active canvas, so a document open
        // in the background is left alone.
        if (doc is null || !ReferenceEquals(Instances.ActiveCanvas?.Document, doc))
        {
            return;
        }

        // This is set before the scheduled callback runs, so solves in the meantime do not queue a
        // second slider.
        _sliderOffered = true;
        doc.ScheduleSolution(1, d =>
        {
            var input = Params.Input[ScaleIn];
            // The document may have changed, or the user may have wired Scale, in the millisecond
            // before this callback. Either way the offer is dropped, but _sliderOffered stays
            // true.
            if (!ReferenceEquals(OnPingDocument(), d) || input.SourceCount > 0)
            {
                return;
            }

            var (value, maximum, decimals) = DeformationFit.Slider(scale);
            var slider = new GH_NumberSlider();
            slider.CreateAttributes();
            slider.NickName = input.Name;
            slider.Slider.Minimum = 0;
            slider.Slider.Maximum = (decimal)maximum;
            slider.Slider.DecimalPlaces = decimals;
            slider.Slider.Type = decimals == 0 ? GH_SliderAccuracy.Integer : GH_SliderAccuracy.Float;
            slider.SetSliderValue((decimal)value);

            // Layout runs before Bounds is read, so the width and height used for placement are
            // the slider's real size.
            slider.Attributes.ExpireLayout();
            slider.Attributes.PerformLayout();
            var bounds = slider.Attributes.Bounds;
            Attributes.ExpireLayout();
            Attributes.PerformLayout();
            var grip = input.Attributes.InputGrip;
            var (dx, dy) = ValueLists.Corner(grip.X, grip.Y, bounds.Width, bounds.Height);
            // The pivot moves by the gap between the wanted corner and the bounds' corner. This
            // allows for the pivot not being at the top-left of the bounds.
            slider.Attributes.Pivot = new PointF(
                slider.Attributes.Pivot.X + dx - bounds.X,
                slider.Attributes.Pivot.Y + dy - bounds.Y);
            slider.Attributes.ExpireLayout();

            var undo = new GH_UndoRecord("Add scale slider");
            // The slider is added and wired inside one undo record, so a single undo removes both.
            d.AddObject(slider, false, int.MaxValue);
            undo.AddAction(new GH_AddObjectAction(slider));
            undo.AddAction(new GH_WireAction(input));
            input.AddSource(slider);
            d.UndoServer.PushUndoRecord(undo);
            // Adding a source does not re-solve this component, so the solution is expired here to
            // pick up the slider's value.
            ExpireSolution(false);
        });
    }

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddParameter(ResultsInput.CaseParam("the combination governing the largest deflection in the SLS envelope"));
        p.AddNumberParameter("Scale", "S",
            "Scale of the displacements. Default: automatic, the largest drawn at 2 % of the model's size.",
            GH_ParamAccess.item);
        p.AddBooleanParameter("Sections", "Sec",
            "True draws the members' cross-sections on the deformed shape. Default: true.",
            GH_ParamAccess.item, true);
        p.AddParameter(new ResultParam(), "Results", "Res",
            "Results from Contour or Line contour, drawn in their colours on the deformed shape.",
            GH_ParamAccess.list);
        p[2].Optional = true;
        p[4].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddParameter(new DeformedMemberParam(), "Line members", "L",
            "Deflected axis of each line member, a curve. Bakes as the exact curve.",
            GH_ParamAccess.list);
        p.AddParameter(new DeformedSurfaceParam(), "Surface members",
            Nicknames.Of("Surface member"),
            "Each surface member moved by its displacements, a mesh. Bakes as its own surface, bent.",
            GH_ParamAccess.list);
    }

    protected override void BeforeSolveInstance()
    {
        _lineSets.Clear();
        _sectionLineSets.Clear();
        // The joined arrays are reset here as well as the sets. If a solve adds nothing, the old
        // lines are not drawn.
        _lines = [];
        _sectionLines = [];
        _surfaces.Clear();
        _sections.Clear();
        _contours.Clear();
        _box = BoundingBox.Empty;
        _members.Clear();
        _surfaceItems.Clear();
        _sectionBakes.Clear();
        base.BeforeSolveInstance();
    }

    /// <summary>The cases' sets joined in order, the common case left as the tool's own array.</summary>
    private static Line[] Joined(List<Line[]> sets) => sets.Count switch
    {
        0 => [],
        1 => sets[0],
        _ => [.. sets.SelectMany(l => l)],
    };

    protected override void AfterSolveInstance()
    {
        // The cases' sets are joined once after all iterations, so drawing makes no copies. With
        // one case the array is shared, not copied.
        _lines = Joined(_lineSets);
        _sectionLines = Joined(_sectionLineSets);
        base.AfterSolveInstance();
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var handle = ResultsInput.Handle(this, da, 0);
        if (handle is null)
        {
            return;
        }

        double scale = 1;
        // GetData returns false when Scale has no value, and that turns on the automatic scale.
        // The 1 is only a placeholder until it is replaced.
        bool automatic = !da.GetData(ScaleIn, ref scale);
        bool showSections = false;
        da.GetData(3, ref showSections);
        var contours = ResultParam.Contours(this, da, 4);

        string? chosen = null;
        da.GetData(1, ref chosen);
        var clock = SolveClock.Start();
        var view = AskAndWait(handle,
            view =>
            {
                if (view.Cases.Count == 0)
                {
                    // With no cases at all, nothing is asked. The view's Tick check below then
                    // reports the warning.
                    return null;     // answer without asking: nothing to ask with
                }
                var selection = ResultSelection.Resolve(view.Cases, chosen);
                var name = selection.Envelope ? ResultsInput.Governor(view)?.Id : selection.Case?.Id;
                return name is null ? null : new ResultCaseAsk(name, false);
            },
            chosen =>
            {
                Want(handle, ResultWant.Deflections, "displacements,rotations", null, chosen);
                Want(handle, ResultWant.MeshArrays, null, null, chosen);
                Want(handle, ResultWant.SpanEnvelope, null, null, chosen);    // the envelope's governing case, by name
                if (showSections)
                {
                    Want(handle, ResultWant.CrossSections);
                }
            });
        if (view is null)
        {
            return;
        }
        clock?.Mark("the app's answer");

        // An empty Tick means the app has computed nothing yet.
        if (view.Tick.Length == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No results yet.");
            return;
        }
        var mesh = view.Mesh;
        if (mesh is null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "The mesh is not in yet; it comes with the next solve.");
            return;
        }

        var selected = ResultsInput.Select(this, da, 1, view);
        if (selected is null)
        {
            return;
        }
        CaseInfo? governor = selected.Case;
        if (selected.Envelope)
        {
            governor = ResultsInput.Governor(view);
            if (governor is null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "The combination governing the largest deflection is not in yet; "
                    + "it comes with the next solve.");
                return;
            }
            Message = governor.Name;

            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                $"An envelope has no one deformed shape; this is {governor.Name}, "
                + "the combination governing the largest deflection.");
            string? foldNote = Envelopes.FoldNote(selected, ResultKind.Sls);
            if (foldNote is not null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, foldNote);
            }
        }
        else
        {
            ResultsInput.Show(this, selected, ResultKind.Sls);
        }
        if (governor is null)
        {
            return;
        }
        if (!view.Deflections.TryGetValue(governor.Id, out var nodes))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "The deflections of this case are not in yet; they come with the next solve.");
            return;
        }
        float[]? displacements = null, rotations = null;
        // Arrays are used only when they belong to this very mesh and have three components per
        // vertex. Otherwise line members are drawn node to node and surfaces are skipped.
        if (view.Arrays.TryGetValue(governor.Id, out var arrays)
            && arrays.Fingerprint == mesh.Fingerprint && arrays.DisplacementsM.Length == 3 * mesh.VertexCount)
        {
            displacements = arrays.DisplacementsM;
            // Rotations are optional; if their length is wrong, only the rotations are left out.
            if (arrays.RotationsRad.Length == 3 * mesh.VertexCount)
            {
                rotations = arrays.RotationsRad;
            }
        }
        else
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "The displacements at the mesh nodes are not in yet. Line members are drawn node "
                + "to node; surface members are not drawn.");
        }

        // Automatic Scale is 2 % of the model, so a stiff model - whose displacements are a few
        // millimetres - barely moves (*Assumptions, display*). The default is the scale that
        // puts the largest displacement there: from the field where there is one, so every
        // member moves together.
        if (automatic)
        {
            // With the field available the fit uses every vertex; without it, only the largest
            // nodal translation. If no fit is possible (null), the scale falls back to 1.
            scale = (displacements is not null
                    ? DeformationFit.Scale(mesh.PositionsM, displacements)
                    : DeformationFit.Scale(mesh.PositionsM, nodes.Count == 0 ? 0
                        : nodes.Max(n => n.TranslationM.Length)))
                ?? 1.0;
            OfferScaleSlider(scale);
        }

        double units = RhinoGeometry.ActiveMetresPerUnit();
        // Member chains depend only on the mesh. They are rebuilt when its fingerprint changes,
        // and the surface template is dropped with them.
        if (_chains is null || _meshFingerprint != mesh.Fingerprint)
        {
            _chains = MemberChains.Of(mesh);
            _surfaceTemplate = null;
            _meshFingerprint = mesh.Fingerprint;
        }

        view.BeamShapes.TryGetValue(governor.Id, out var beamShapes);
        var rows = MemberRows(handle);
        // If the rows wait is still pending, return now; the next solve picks up the rows.
        if (AppWait.Unanswered(this))
        {
            return;
        }
        clock?.Mark("the members' rows");
        var model = DeformedModel.Build(
            mesh, nodes, displacements, rows, _chains, rotations, beamShapes);
        clock?.Mark("the deformed model");

        var members = new List<DeformedMember>();
        var items = new List<DeformedSurface>();

        var lines = DeformedGeometry.Lines(model, scale, units);
        if (lines.Length > 0)
        {
            _lineSets.Add(lines);
            _box.Union(new BoundingBox(lines.SelectMany(l => new[] { l.From, l.To })));
        }
        foreach (var (memberId, runs) in model.Members)
        {
            foreach (var run in runs)
            {
                members.Add(new DeformedMember(memberId, run.Elements, scale, units));
            }
        }
        if (model.Inferred > 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                $"{model.Inferred} of {model.Elements} elements have an end slope inferred from "
                + "their neighbours (an interior analysis node, or a hinge). Exact where no load "
                + "acts along the member; a close interpolation where one does.");
        }
        clock?.Mark("the line members");

        // Which quads and triangles belong to surface members, in a fixed order so the chosen
        // Surface member lands on the same block every solve.
        var surfaces = mesh.QuadOwners.Keys
            .Union(mesh.TriangleOwners.Keys, StringComparer.Ordinal)
            .OrderBy(k => k, StringComparer.Ordinal)
            .ToList();
        Mesh? drawn = null;
        if (displacements is not null && surfaces.Count > 0)
        {
            // The joined template is keyed by the units as well, because a change of document
            // units rebuilds it.
            if (_surfaceTemplate is null || _templateUnits != units)
            {
                _surfaceTemplate = MeshBlocks.Join(mesh.Surfaces);
                _templateUnits = units;
            }
            drawn = RhinoGeometry.BlockMesh(
                MeshBlocks.Positions(mesh, _surfaceTemplate, units, displacements, scale),
                _surfaceTemplate.Faces);
            // The saved vertices carry no normals, so the mesh is shaded flat without them.
            drawn.Normals.ComputeNormals();
            foreach (var item in surfaces)
            {
                items.Add(new DeformedSurface(item, mesh, displacements, scale, units, handle));
            }
        }
        if (showSections)
        {
            // Line-member contours stand in for the sections, so the sections are drawn only when
            // no contour carries a LineFace.
            if (!contours.Any(g => g?.Value?.LineFace is not null))
            {
                var xs = view.CrossSections;
                if (xs is null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        "The cross-sections are not in yet; they come with the next solve.");
                }
                else
                {
                    // Cached by what was actually swept - the mesh, the sections, the units and
                    // the deformed model's shape - so sliding the scale between values does not
                    // rebuild the sections.
                    bool undeformed = scale == 0;
                    // The key holds what the sweep depends on and leaves the scale out, because
                    // the sweep is moved to the current scale afterwards. A Scale of zero keys on
                    // straightness 0 and the undeformed flag, so every zero-scale solve shares one
                    // entry, whatever the deflections.
                    var key = (mesh.Fingerprint, xs.Fingerprint, units,
                        undeformed ? 0 : SectionSweep.Straightness(model), undeformed);
                    var found = _sweeps.FindIndex(s => s.Key == key);
                    SweepMesh swept;
                    if (found >= 0)
                    {
                        swept = _sweeps[found].Mesh;
                    }
                    else
                    {
                        // A Scale of zero is the undeformed shape, swept with the undeformed
                        // sections.
                        swept = new(undeformed
                            ? SectionSweep.Undeformed(xs.Pieces, units, true)
                            : SectionSweep.Build(xs.Pieces,
                                mesh, _chains, units, model: model));
                        // Only a newly built sweep is added, so a hit does not change the order. A
                        // sweep used often can still be dropped once four newer ones are added
                        // after it.
                        _sweeps.Add((key, swept));
                        if (_sweeps.Count > SweepsKept)
                        {
                            // The oldest entry is dropped first, so the cache holds at most
                            // SweepsKept (4) sweeps. Sliding across five distinct deformed shapes
                            // sweeps the first one again.
                            _sweeps.RemoveAt(0);
                        }
                    }
                    // The section bake is recorded even when the sweep is empty. SectionBrep then
                    // decides what can be baked.
                    _sectionBakes.Add((model, xs.Pieces, scale, units));
                    if (swept.Sweep.VertexCount > 0)
                    {
                        var moved = swept.Moved(model, scale, units);
                        _sections.Add(moved);
                        _sectionLineSets.Add(swept.Lines);
                        _box.Union(moved.GetBoundingBox(false));
                    }
                }
            }
        }
        clock?.Mark("the sections");

        // The contours are drawn on the combination being shown: its deflections come from the
        // same case, so the colours sit on the shape being drawn.
        var onSurfaces = false;
        // onSurfaces is true only when at least one surface-field contour was drawn.
        var plotted = Contours(contours, mesh, model, displacements, scale, out onSurfaces);
        if (plotted is not null)
        {
            _contours.Add(plotted);
            _box.Union(plotted.GetBoundingBox(false));
        }

        // Where contours are drawn on the surfaces they stand in for them. With cross-sections
        // shown, the surfaces are thickened along their own normals to their bodies' depths,
        // scaled as the members are.
        if (drawn is not null && !onSurfaces)
        {
            if (showSections && view.CrossSections is { } shapes
                && Thick(mesh, shapes.Pieces, units, displacements, scale) is { } thickened)
            {
                drawn = thickened;
            }
            _surfaces.Add(drawn);
            _box.Union(drawn.GetBoundingBox(false));
        }

        _members.AddRange(members);
        _surfaceItems.AddRange(items);

        da.SetDataTree(0, Tree(members.Select(m => new DeformedMemberGoo(m)), da.ParameterTargetPath(0)));
        da.SetDataTree(1, Tree(items.Select(s => new DeformedSurfaceGoo(s)), da.ParameterTargetPath(1)));
        clock?.Mark("the outputs");
        clock?.Say(this);
    }

    private static GH_Structure<IGH_Goo> Tree(IEnumerable<IGH_Goo> items, GH_Path path)
    {
        var tree = new GH_Structure<IGH_Goo>();
        tree.AppendRange(items, path);
        return tree;
    }

    /// <summary>
    /// The line members' rows, keyed by member id, read once per model version; or <c>null</c>
    /// where they could not be read.
    /// </summary>
    private Dictionary<string, MemberRow>? MemberRows(ModelVersion handle)
    {
        // The cache is kept by reference to the handle, not by value, so a new ModelVersion object
        // for the same model reads the rows again. Several combinations asked within one version
        // read them only once.
        if (_rowsVersion is not null && ReferenceEquals(_rowsVersion, handle))
        {
            return _rows;
        }
        // When the wait gives up, _rowsVersion is left unchanged, so the next solve tries again
        // instead of caching the failure.
        if (!AppWait.For(this, handle.Rows.Ready, $"reading {handle}", handle.Session))
        {
            return null;
        }

        _rowsVersion = handle;
        // _rows is set to null before the read, so an error caches null for this version. The
        // warning is then raised once per version, and later solves at that version get null
        // silently.
        _rows = null;
        var elements = handle.Rows.Elements;
        if (elements.Error is not null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "The members' releases could not be read (" + elements.Error
                + "); hinges are drawn as rigid joints.");
            return null;
        }

        var rows = new Dictionary<string, MemberRow>();
        foreach (var member in elements.LineMembers)
        {
            // Keys that are not hex ids are skipped, so a malformed key drops only that member's
            // row.
            if (!EntityKey.TryHex(member.Key, out var id))
            {
                continue;
            }
            // More than one run has no one row for the member; the model takes the per-element rows.
            var split = LineGeometry.Rows(member);
            if (split.Count == 1)
            {
                rows[id] = split[0];
            }
        }
        return _rows = rows;
    }

    /// <summary>
    /// The mesh's quads and triangles, each block thickened <c>displacement + [begin, end] × axis</c>
    /// along its own normal (<see cref="MeshBlocks.Thick"/>), so a surface member shows its body,
    /// scaled as the members are; or <c>null</c>, where no block was thickened.
    /// </summary>
    private static Mesh? Thick(MeshView mesh, IReadOnlyList<SolidPiece> pieces,
        double units, float[]? displacements, double scale)
    {
        var result = new Mesh();
        bool any = false;
        foreach (var block in mesh.Surfaces)
        {
            float[] positions = MeshBlocks.Positions(mesh, block, units, displacements, scale);
            int[] faces = block.Faces;
            var piece = pieces.FirstOrDefault(p => p.Surface && p.MemberId == block.Owner);
            if (piece is not null && block.VertexCount > 0)
            {
                var line = piece.PathEnd - piece.PathStart;
                var rest = MeshBlocks.Positions(mesh, block, units);
                // t0 is the block's first rest vertex in metres. a and b are the piece's path ends
                // projected onto its axis, in document units.
                var t0 = new Vec3d(rest[0], rest[1], rest[2]) * units;
                double a = (piece.PathStart - t0).Dot(line.Unit) / units;
                double b = (piece.PathEnd - t0).Dot(line.Unit) / units;
                // With a zero-length path there is no axis, so the block is appended unthickened.
                if (line.Length > 1e-9)
                {
                    (positions, faces) = MeshBlocks.Thick(
                        positions, block.Faces, MeshBlocks.Boundary(block), a, b, line.Unit);
                    any = true;
                }
            }
            result.Append(RhinoGeometry.BlockMesh(positions, faces));
        }
        if (!any)
        {
            return null;
        }
        result.Normals.ComputeNormals();
        return result;
    }

    /// <summary>
    /// The block the surfaces' deflections were read off, when the mesh being drawn is that mesh;
    /// else the block of the same member with the same shape, or <c>null</c>.
    /// </summary>
    private static MeshBlock? Own(MeshView mesh, SurfaceField field)
    {
        if (field.Mesh.Fingerprint == mesh.Fingerprint)
        {
            return field.Block;
        }
        var block = mesh.Surfaces.FirstOrDefault(b => b.Owner == field.Block.Owner);
        // If the vertex or face counts differ, the same owner is a different meshing, and the
        // contour is not drawn on it.
        if (block is null || block.VertexCount != field.Block.VertexCount
            || block.Faces.Length != field.Block.Faces.Length)
        {
            return null;
        }
        // Same member of another model opened here: the same nodes, worth drawing if they are.
        var positions = MeshBlocks.Positions(mesh, block, field.MetresPerUnit);
        for (int k = 0; k < positions.Length; k++)
        {
            // Positions are compared with a relative tolerance of 1e-4, with an absolute floor
            // near zero. For example, at 250 units the allowed gap is 0.025.
            if (Math.Abs(positions[k] - field.RestPositions[k]) > 1e-4f * Math.Max(1f, Math.Abs(positions[k])))
            {
                return null;
            }
        }
        return block;
    }

    /// <summary>
    /// The contours that fit this mesh, joined into one coloured mesh on the deformed shape, the
    /// rest counted in a warning.
    /// </summary>
    private Mesh? Contours(List<SurfaceResultGoo> contours, MeshView mesh, DeformedModel model,
        float[]? displacements, double scale, out bool onSurfaces)
    {
        onSurfaces = false;
        var values = new List<float>();
        var faces = new List<int>();
        var colours = new List<int>();
        int skipped = 0;
        foreach (var goo in contours)
        {
            var value = goo?.Value;
            if (value?.Colours is null)      // a contour without colours is not drawn
            {
                ++skipped;
                continue;
            }
            float[] source;
            int[] sourceFaces;
            if (value.Field is { } field)
            {
                // The contour has to be of this mesh's surface, with displacements, so it is
                // drawn with that shape.
                if (displacements is null || Own(mesh, field) is not { } block)
                {
                    ++skipped;
                    continue;
                }
                source = MeshBlocks.Positions(mesh, block, field.MetresPerUnit, displacements, scale);
                sourceFaces = block.Faces;
                onSurfaces = true;
            }
            else if (value.LineFace is { } line)
            {
                // Its shape follows from the member's own deflected elements.
                source = new float[line.Positions.Length];
                if (!model.DisplaceAlongMember(value.Reference.MemberId, line.Positions, scale,
                    line.MetresPerUnit, source))
                {
                    ++skipped;
                    continue;
                }
                sourceFaces = line.Block.Faces;
            }
            else
            {
                ++skipped;
                continue;
            }
            // Each source's faces are offset by the number of vertices already added. A second
            // block after 100 vertices starts at index 100.
            int offset = values.Count / 3;
            values.AddRange(source);
            foreach (int f in sourceFaces)
            {
                faces.Add(f + offset);
            }
            // One colour per vertex is assumed, so colours are appended in the same order as the
            // positions.
            colours.AddRange(value.Colours);
        }
        if (skipped > 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                $"{skipped} contours are not drawn: they are from another mesh, or their results are gone.");
        }
        return values.Count == 0 ? null
            : RhinoGeometry.BlockMesh(values.ToArray(), faces.ToArray(), colours.ToArray());
    }

    // ---- viewport ----

    public override bool IsPreviewCapable => _lines.Length > 0 || _surfaces.Count > 0
                                             || _sections.Count > 0 || _contours.Count > 0;
    public override BoundingBox ClippingBox => _box;

    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
        if (Hidden || Locked)
        {
            return;
        }
        var colour = Attributes.Selected ? args.WireColour_Selected : args.WireColour;
        if (_lines.Length > 0)
        {
            args.Display.DrawLines(_lines, colour, args.DefaultCurveThickness);
        }
        if (_sectionLines.Length > 0)
        {
            // Thinner than the members.
            args.Display.DrawLines(_sectionLines, colour, 1);
        }
    }

    public override void DrawViewportMeshes(IGH_PreviewArgs args)
    {
        if (Hidden || Locked)
        {
            return;
        }
        var material = Attributes.Selected ? args.ShadeMaterial_Selected : args.ShadeMaterial;
        for (int i = 0; i < _contours.Count; i++)
        {
            args.Display.DrawMeshFalseColors(_contours[i]);
        }
        for (int i = 0; i < _surfaces.Count; i++)
        {
            args.Display.DrawMeshShaded(_surfaces[i], material);
        }
        for (int i = 0; i < _sections.Count; i++)
        {
            args.Display.DrawMeshShaded(_sections[i], material);
        }
    }

    public override bool IsBakeCapable => _members.Count > 0 || _surfaceItems.Count > 0;

    public override void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids)
        => BakeGeometry(doc, doc.CreateDefaultAttributes(), obj_ids);

    /// <summary>
    /// Bakes each deformed member as a curve, each deformed surface as a mesh, and the line
    /// members' cross-sections as surfaces.
    /// </summary>
    public override void BakeGeometry(RhinoDoc doc, ObjectAttributes? att, List<Guid> obj_ids)
    {
        var attributes = att ?? doc.CreateDefaultAttributes();
        foreach (var item in _members)
        {
            if (new DeformedMemberGoo(item).BakeGeometry(doc, attributes, out var id))
            {
                obj_ids.Add(id);
            }
        }
        foreach (var item in _surfaceItems)
        {
            if (new DeformedSurfaceGoo(item).BakeGeometry(doc, attributes, out var id))
            {
                obj_ids.Add(id);
            }
        }
        foreach (var (model, pieces, scale, units) in _sectionBakes)
        {
            foreach (var piece in pieces)
            {
                // Surface members are baked with the surfaces above.
                if (piece.Surface)
                {
                    continue;
                }
                var set = SectionSurfaces.Of(piece, model, scale);
                var surface = Superstructure.Rhino.DeformedGeometry.SectionBrep(set, units);
                if (surface is null)
                {
                    continue;
                }
                // Each section gets its own copy of the attributes, so the member tag does not
                // leak onto other baked objects.
                var sectionAttributes = attributes.Duplicate();
                sectionAttributes.SetUserString("superstructure.member", piece.MemberId);
                var id = doc.Objects.AddBrep(surface, sectionAttributes);
                // A failed add returns Guid.Empty, and that id is not reported.
                if (id != Guid.Empty)
                {
                    obj_ids.Add(id);
                }
            }
        }
    }
}
