using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// The deflected shape drawn in the viewport: line members as curves through their displaced elements, surface members as their deformed patches, optionally with the swept cross-sections. Drawn for the chosen case, or for the combination that governs the envelope.
/// </summary>
[GrasshopperIO.IoId("26f35e92-1b12-4080-9645-5517b5faa48c")]
public sealed class DeformedShapeComponent : DrawingResultComponent
{
    private static readonly ComponentText T = ResultTexts.DeformedShape;

    public DeformedShapeComponent() : base(T, "Results") { }

    public DeformedShapeComponent(GrasshopperIO.IReader reader) : base(reader) { }

    protected override string IconName => "deformation";

    private const int ScaleIn = 2;
    private const int SectionsIn = 3;
    private const int ContoursIn = 4;
    private const int SectionsOut = 2;
    private const int SweepsKept = 4;

    /// <inheritdoc/>
    protected override void AddInputs(InputAdder inputs)
    {
        var p = T.Inputs;
        ResultComponent.AddModel(inputs);
        ResultComponent.AddCase(inputs, p[1]);
        inputs.AddNumber(p[ScaleIn].Name, p[ScaleIn].Nickname, p[ScaleIn].Text, Access.Item, Requirement.MayBeMissing);
        // On by default.
        inputs.AddBoolean(p[SectionsIn].Name, p[SectionsIn].Nickname, p[SectionsIn].Text, Access.Item, Requirement.MayBeMissing).Set(new[] { true });
        inputs.AddGeneric(p[ContoursIn].Name, p[ContoursIn].Nickname, p[ContoursIn].Text, Access.Twig, Requirement.MayBeMissing);
    }

    /// <inheritdoc/>
    protected override void AddOutputs(OutputAdder outputs)
    {
        var p = T.Outputs;
        outputs.AddCurve(p[0].Name, p[0].Nickname, p[0].Text, Access.Twig);
        outputs.AddGeneric(p[1].Name, p[1].Nickname, p[1].Text, Access.Twig);
        var sections = ResultTexts.DeformedSections;
        outputs.AddGeneric(sections.Name, sections.Nickname, sections.Text, Access.Twig);
    }

    protected override void SweepCaches() { }

    // The mesh the member chains were last built from.
    private ulong _meshFingerprint;
    private IReadOnlyDictionary<string, IReadOnlyList<int[]>>? _chains;

    // The most recent sweeps, keyed by what each was built from.
    private readonly List<((ulong, ulong, double, ulong, bool), MemberSweeps)> _sweeps = new();

    // The member rows, read once per model version.
    private ModelVersion? _rowsVersion;
    private Dictionary<string, MemberRow>? _rows;

    private readonly PlainMetas _metas = new(supports: false);

    /// <inheritdoc/>
    protected override void Process(IDataAccess access)
    {
        if (Handle(access) is not { } handle)
        {
            return;
        }
        var name = CaseText(access, CaseIn);
        // GetItem returning false means no scale was wired; the scale is then fitted further down
        // and 1 is only a placeholder until then.
        var fit = !access.GetItem(ScaleIn, out double scale);
        if (fit)
        {
            scale = 1;
        }
        // A missing boolean counts as on, matching the default set on the input.
        var showSections = !access.GetItem(SectionsIn, out bool on) || on;
        var contours = Contours(access);
        if (AskAndWait(access, handle, view =>
        {
            // The ask returns null when there are no cases or no governing combination yet, so
            // nothing is requested for this solve.
            if (view.Cases.Count == 0)
            {
                return null;
            }
            var chosen = ResultSelection.Resolve(view.Cases, name);
            // For the envelope the requested case is the governing combination, the same one drawn
            // below.
            var id = chosen.Envelope ? ResultCaseInput.Governor(view)?.Id : chosen.Case?.Id;
            return id is null ? null : new ResultCaseAsk(id, false);
        }, chosen =>
        {
            // What the drawing needs of the chosen case, and the cross-sections when they are shown.
            Want(handle, ResultWant.Deflections, null, null, chosen);
            Want(handle, ResultWant.MeshArrays, "displacements,rotations", null, chosen);
            Want(handle, ResultWant.BeamShapes, null, null, chosen);
            Want(handle, ResultWant.CrossSections, null, null, chosen);
            if (showSections)
            {
                // The cross-section pieces belong to the model, not a case, so no case is passed.
                Want(handle, ResultWant.CrossSections, null, null, null);
            }
        }) is not { } view)
        {
            return;
        }
        // An empty tick means no solve has produced results yet.
        if (view.Tick.Length == 0)
        {
            access.AddRemark("No results", "No results yet.");
            return;
        }
        if (view.Mesh is not { } mesh)
        {
            access.AddRemark("Not in yet", "The mesh is not in yet; it comes with the next solve.");
            return;
        }
        if (ResultComponent.Select(access, view, name) is not { } selection)
        {
            return;
        }
        var chosenCase = selection.Case;
        if (selection.Envelope)
        {
            chosenCase = ResultCaseInput.Governor(view);
            if (chosenCase is null)
            {
                access.AddRemark("Not in yet", "The combination governing the largest deflection is not in yet; it comes with the next solve.");
                return;
            }
            // The drawn combination is named on the component itself.
            Label = chosenCase.Name;
            access.AddRemark("Envelope", DrawnResultTexts.Governing(chosenCase.Name));
            if (ResultCaseInput.FoldNote(selection, ResultKind.Sls) is { } foldedNote)
            {
                access.AddRemark(foldedNote.Title, foldedNote.Text);
            }
        }
        else
        {
            Show(access, selection, ResultKind.Sls);
        }
        // A non-envelope selection can still have no case; nothing is drawn then.
        if (chosenCase is null)
        {
            return;
        }
        if (!view.Deflections.TryGetValue(chosenCase.Id, out var deflections))
        {
            access.AddRemark("Not in yet", "The deflections of this case are not in yet; they come with the next solve.");
            return;
        }
        float[]? displacements = null;
        float[]? rotations = null;
        // The node arrays are used only when they were computed on this mesh and hold three values
        // per vertex; rotations are taken only when they also hold three per vertex, else they
        // stay null while displacements are still used.
        if (view.Arrays.TryGetValue(chosenCase.Id, out var arrays) && arrays.Fingerprint == mesh.Fingerprint && arrays.DisplacementsM.Length == 3 * mesh.VertexCount)
        {
            displacements = arrays.DisplacementsM;
            if (arrays.RotationsRad.Length == 3 * mesh.VertexCount)
            {
                rotations = arrays.RotationsRad;
            }
        }
        else
        {
            access.AddRemark("Not in yet", "The displacements at the mesh nodes are not in yet. Line members are drawn node to node; surface members are not drawn.");
        }
        // Without a given scale one is fitted to the mesh, from the node displacements when they arrived, else from the largest deflection.
        if (fit)
        {
            // Without node displacements the fit uses the largest deflection translation, 0 when
            // there are none; when the fit gives no scale, 1 is used.
            scale = (displacements is not null
                ? DeformationFit.Scale(mesh.PositionsM, displacements)
                : DeformationFit.Scale(mesh.PositionsM, deflections.Count == 0 ? 0 : deflections.Max(d => d.TranslationM.Length))) ?? 1;
        }
        var units = PinnedUnits.Read(access, Document, this, handle).MetresPerUnit;
        // The chains are built again only when the mesh changes.
        if (_chains is null || _meshFingerprint != mesh.Fingerprint)
        {
            _chains = MemberChains.Of(mesh);
            _meshFingerprint = mesh.Fingerprint;
        }
        view.BeamShapes.TryGetValue(chosenCase.Id, out var beams);
        // A false return means the rows are still being read and nothing is drawn this time; a
        // failed read returns true with null rows and the drawing goes on.
        if (!MemberRows(access, handle, out var rows))
        {
            return;
        }
        var model = DeformedModel.Build(mesh, deflections, displacements, rows, _chains, rotations, beams);
        // Inferred counts the elements whose end slopes were inferred rather than taken from
        // results.
        if (model.Inferred > 0)
        {
            access.AddRemark("End slopes", DrawnResultTexts.Inferred(model.Inferred, model.Elements));
        }
        var metas = _metas.Of(Document, handle, units);
        var members = new List<Curve>();
        var memberMeta = new List<MetaData>();
        foreach (var (owner, runs) in model.Members)
        {
            foreach (var run in runs)
            {
                if (DeformedGeometry.MemberCurveOf(run.Elements, scale, units) is { } curve)
                {
                    members.Add(curve);
                    memberMeta.Add(ContourDrawing.Of(metas, owner));
                }
            }
        }
        var surfaces = new List<DeformedSurface>();
        var surfaceMeta = new List<MetaData>();
        // Surface members need the node displacements; without them none are output.
        if (displacements is not null)
        {
            foreach (var block in mesh.Surfaces)
            {
                surfaces.Add(new DeformedSurface(block.Owner, mesh, displacements, scale, units, handle));
                surfaceMeta.Add(ContourDrawing.Of(metas, block.Owner));
            }
        }
        // The swept sections, one mesh per member part, unless a contour already draws a line face.
        var into = new List<DeformedSections>();
        var memberInto = new List<MetaData>();
        if (showSections)
        {
            // A contour on a line face would hide inside the sweep, so the sweep is left out while
            // any contour draws one.
            if (!contours.Any(c => c.LineFace is not null))
            {
                if (view.CrossSections is not { } full)
                {
                    access.AddRemark("Not in yet", "The cross-sections are not in yet; they come with the next solve.");
                }
                else
                {
                    Sections(Sweep(mesh, full, model, scale, units), full.Pieces, model, scale, units, metas, into, memberInto);
                }
            }
        }
        var thickened = Contours(access, contours, mesh, model, displacements, scale, metas);
        // The non-short-circuit & evaluates both sides; Contours above has already run and added
        // its meshes, so this only decides whether the surface solids are added as well. Solids
        // need the node displacements, no contour drawn on a thickened shell, and sections shown.
        if ((displacements is not null && !thickened) & showSections)
        {
            var pieces = view.CrossSections?.Pieces;
            if (pieces is not null)
            {
                foreach (var block in mesh.Surfaces)
                {
                    var (positions, indices, _) = DeformedGeometry.SurfaceSolid(mesh, block, pieces, units, displacements, scale);
                    var solidMesh = RhinoGeometry.BlockMesh(positions, indices);
                    solidMesh.Normals.ComputeNormals();
                    access.CustomData.Add(new ShapeToDraw(solidMesh, ContourDrawing.Of(metas, block.Owner)));
                }
            }
        }
        access.SetTwig(0, members.ToArray(), memberMeta.ToArray());
        access.SetTwig(1, surfaces.Cast<object>().ToArray(), surfaceMeta.ToArray());
        access.SetTwig(SectionsOut, into.Cast<object>().ToArray(), memberInto.ToArray());
    }

    /// <summary>The surface results wired to the contours input, those that carry values.</summary>
    private static List<SurfaceResult> Contours(IDataAccess access)
    {
        // A missing, null or empty twig gives an empty list; results flagged as without values are
        // dropped.
        if (!access.GetTwig<object>(ContoursIn, out var twig) || twig is null || twig.ItemCount <= 0)
        {
            return new List<SurfaceResult>();
        }
        return twig.Items.OfType<SurfaceResult>().Where(r => !r.NoValues).ToList();
    }

    /// <summary>The sweep of the cross-sections along the members, undeformed when the scale is zero; the most recent ones are kept, keyed by the mesh, the cross-sections, the units and the straightness of the model.</summary>
    private MemberSweeps Sweep(MeshView mesh, CrossSectionsView view, DeformedModel model, double scale, double units)
    {
        // The key carries the straightness only for a deformed sweep; at scale zero it is fixed at
        // 0 and the flag is true, so every undeformed sweep of the same mesh, cross-sections and
        // units shares one entry whatever the model.
        var key = (mesh.Fingerprint, view.Fingerprint, units, scale == 0 ? 0ul : SectionSweep.Straightness(model), scale == 0);
        // Tuples compare field by field, so units must match exactly as doubles; a tiny change in
        // units builds a new sweep.
        var found = _sweeps.FindIndex(s => s.Item1 == key);
        if (found >= 0)
        {
            return _sweeps[found].Item2;
        }
        var sweep = new MemberSweeps(scale == 0
            ? SectionSweep.Undeformed(view.Pieces, units)
            : SectionSweep.Build(view.Pieces, mesh, _chains!, units, 4, model));
        _sweeps.Add((key, sweep));
        // At most SweepsKept entries are held; the oldest added is dropped first, and a hit does
        // not move an entry to the back.
        if (_sweeps.Count > SweepsKept)
        {
            _sweeps.RemoveAt(0);
        }
        return sweep;
    }

    /// <summary>One mesh per swept member part, moved by the deformation at its scale, with the member's line pieces and the member's drawing metadata.</summary>
    private static void Sections(MemberSweeps sweep, IReadOnlyList<SolidPiece> pieces, DeformedModel model, double scale, double units, Dictionary<string, MetaData> metas, List<DeformedSections> into, List<MetaData> metasInto)
    {
        // An empty sweep gives no outputs, leaving both lists unchanged.
        if (sweep.Sweep.VertexCount == 0)
        {
            return;
        }
        var (positions, normals) = sweep.Moved(model, scale, units);
        // Only line pieces are matched to parts; member ids are compared ordinally, and a part
        // with no pieces gets an empty list.
        var byMember = pieces.Where(p => !p.Surface).ToLookup(p => p.MemberId, StringComparer.Ordinal);
        foreach (var part in sweep.Parts)
        {
            into.Add(new DeformedSections(part.MemberId, MemberSweeps.Mesh(part, positions, normals), MemberSweeps.Edges(part, positions), byMember[part.MemberId].ToList(), model, scale, units));
            metasInto.Add(ContourDrawing.Of(metas, part.MemberId));
        }
    }

    /// <summary>The surface contours moved with the deformation and drawn as one coloured mesh per member; contours that cannot be built are left out and counted in a remark.</summary>
    /// <returns>True when any contour that was drawn came back flagged as on a thickened shell.</returns>
    private static bool Contours(IDataAccess access, List<SurfaceResult> contours, MeshView mesh, DeformedModel model, float[]? displacements, double scale, Dictionary<string, MetaData> metas)
    {
        bool thickened = false;
        var skipped = 0;
        var groups = new Dictionary<string, (List<float> Positions, List<int> Indices, List<int> Colours)>(StringComparer.Ordinal);
        foreach (var contour in contours)
        {
            if (DeformedGeometry.Contour(contour, mesh, model, displacements, scale) is not { } result)
            {
                skipped++;
                continue;
            }
            var (positions, indices, onShell) = result;
            // Flags accumulate, so one contour on a thickened shell sets the result for all.
            thickened |= onShell;
            var bucket = contour.Reference.MemberId;
            if (!groups.TryGetValue(bucket, out var current))
            {
                groups[bucket] = current = (new List<float>(), new List<int>(), new List<int>());
            }
            // Indices of each contour are offset by the vertices already in its member's bucket,
            // three floats per vertex, so contours of one member join into one mesh. For example,
            // after a contour of 10 vertices the next contour's index 0 becomes 10.
            var at = current.Positions.Count / 3;
            current.Positions.AddRange(positions);
            foreach (var index in indices)
            {
                current.Indices.Add(index + at);
            }
            // Colours are appended per contour in the same order as positions, so they stay one
            // per vertex only if each contour gives one colour per vertex.
            current.Colours.AddRange(contour.Colours);
        }
        if (skipped > 0)
        {
            access.AddRemark("Contours", DrawnResultTexts.ContoursLeftOut(skipped));
        }
        foreach (var (owner, group) in groups)
        {
            access.CustomData.Add(new ShapeToDraw(RhinoGeometry.BlockMesh(group.Positions.ToArray(), group.Indices.ToArray(), group.Colours.ToArray()), ContourDrawing.Coloured(metas, owner)));
        }
        return thickened;
    }

    /// <summary>The member rows of the model version, read once per version; a rows file that failed to read is said in a remark and gives no rows.</summary>
    private bool MemberRows(IDataAccess access, ModelVersion handle, out Dictionary<string, MemberRow>? rows)
    {
        // rows is set to the cached rows before the version check so a hit returns them; on a hit
        // after a failed read this is null and true is still returned.
        rows = _rows;
        if (_rowsVersion == handle)
        {
            return true;
        }
        rows = null;
        // When the wait does not finish, the version is not recorded, so the next solve tries the
        // read again.
        if (!AppWait.For(access, handle.Rows.Ready, $"reading {handle}", handle.Session))
        {
            return false;
        }
        // The version is recorded before the error check, so a rows file that failed is reported
        // once per version and not read again until the version changes.
        _rowsVersion = handle;
        _rows = null;
        var elements = handle.Rows.Elements;
        if (elements.Error is { } error)
        {
            access.AddRemark("Releases", DrawnResultTexts.NoReleases(error));
        }
        else
        {
            rows = _rows = DeformedModel.Rows(elements.LineMembers);
        }
        return true;
    }
}
