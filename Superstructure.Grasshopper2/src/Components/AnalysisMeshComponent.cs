/*
 * Turns a solved model's analysis mesh into three twig outputs: undeformed surface meshes,
 * line-element curves, and deformed meshes for the selected result case. Process asks for mesh
 * results of the model version and case and waits for them. It then builds the rest geometry, tags
 * each piece with contour metadata, and adds deformed meshes when displacements for the selection
 * exist. Both caches are swept in PostProcess after each solution.
 */
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

[IoId("7baa652c-69b9-41c3-bb22-18f9bdab3566")]
public sealed class AnalysisMeshComponent : ResultComponent
{
    private static readonly ComponentText T = ResultTexts.AnalysisMesh;

    /// <summary>
    /// Index of the amplification input, which AddInputs adds third, after the model and the case.
    /// </summary>
    private const int ScaleIn = 2;

    /// <summary>
    /// Keyed on mesh fingerprint and metres per unit, so the undeformed geometry is rebuilt only
    /// when the mesh or the unit scale changes.
    /// </summary>
    private readonly SolveCache<(ulong Fingerprint, double Scale), Rest> _rest = new();
    private readonly SolveCache<
        (ulong Fingerprint, double Scale, float[] Displacements, double Amplification),
        List<Mesh>> _moved = new();
    private readonly PlainMetas _metas = new(supports: false);

    private sealed record Rest(
        List<Mesh> Meshes, List<(string Line, PolylineCurve Curve)> Lines);

    public AnalysisMeshComponent() : base(T, "Results") { }
    public AnalysisMeshComponent(IReader reader) : base(reader) { }

    protected override string IconName => "mesh";

    protected override void AddInputs(InputAdder inputs)
    {
        IReadOnlyList<ParamText> texts = T.Inputs;
        AddModel(inputs);
        AddCase(inputs, texts[1]);
        Parameter<double> amplification = (Parameter<double>)inputs.AddNumber(
            texts[2].Name, texts[2].Nickname, texts[2].Text,
            Access.Item, Requirement.OptionalOrDefault);
        // Defaults to 1, the same value Process falls back to when the input is empty.
        amplification.Set(1);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
        IReadOnlyList<ParamText> texts = T.Outputs;
        outputs.AddMesh(texts[0].Name, texts[0].Nickname, texts[0].Text, Access.Twig);
        outputs.AddCurve(texts[1].Name, texts[1].Nickname, texts[1].Text, Access.Twig);
        outputs.AddMesh(texts[2].Name, texts[2].Nickname, texts[2].Text, Access.Twig);
    }

    /// <summary>Sweep every cache to this era's keys.</summary>
    protected override void PostProcess(Solution solution, FleetingCustomData customData)
    {
        _rest.Sweep();
        _moved.Sweep();
        base.PostProcess(solution, customData);
    }

    protected override void Process(IDataAccess access)
    {
        // Stops early when Handle yields no model version.
        if (Handle(access) is not ModelVersion version) { return; }
        string caseText = CaseText(access, CaseIn);
        // An amplification of 1 draws displacements at their computed size.
        double amplification = access.GetItem<double>(ScaleIn, out double a) ? a : 1;
        ResultsView? view = AskAndWait(
            access, version, caseText, c => Want(version, ResultWant.Mesh, chosen: c));
        if (view is null) { return; }
        // An empty Tick means no solve has delivered results yet.
        if (view.Tick.Length == 0)
        {
            access.AddRemark("No results", "No results yet.");
            return;
        }
        MeshView? mesh = view.Mesh;
        if (mesh is null)
        {
            access.AddRemark("Not in yet",
                "The mesh is not in yet; it comes with the next solve.");
            return;
        }
        double scale = PinnedUnits.Read(access, Document, this, version).MetresPerUnit;
        Dictionary<string, MetaData> metas = _metas.Of(Document, version, scale);
        Rest rest = _rest.Get((mesh.Fingerprint, scale), () => new Rest(
            AnalysisMeshes.Surfaces(mesh, scale),
            AnalysisMeshes.Lines(mesh, scale)
                .Select(l => (l.Tag, new PolylineCurve(l.Line))).ToList()));
        // The metadata for each mesh is taken from the owner at the same position in
        // mesh.Surfaces, so the surface meshes must line up one-to-one with that list.
        access.SetTwig(
            0, rest.Meshes.ToArray(),
            mesh.Surfaces.Select(b => ContourDrawing.Of(metas, b.Owner)).ToArray());
        access.SetTwig(
            1, rest.Lines.Select(l => l.Curve).ToArray(),
            rest.Lines.Select(l => ContourDrawing.Of(metas, l.Line)).ToArray());
        ResultSelection? selection = Select(access, view, caseText);
        if (selection is not null) { Show(access, selection, ResultKind.Sls); }
        // With no selection there is no key, so output 2 stays empty and no remark is added.
        string? key = selection is null ? null : ResultCaseInput.ArraysKey(selection);
        // A fingerprint match keeps displacements from an older mesh off the current nodes, and an
        // empty displacement array counts as missing.
        if (key is not null && view.Arrays.TryGetValue(key, out MeshArraysView? arrays)
            && arrays.Fingerprint == mesh.Fingerprint && arrays.DisplacementsM.Length > 0)
        {
            // Keyed on the displacements and the amplification as well, so changing either input
            // rebuilds the deformed meshes.
            List<Mesh> deformed = _moved.Get(
                (mesh.Fingerprint, scale, arrays.DisplacementsM, amplification),
                () => AnalysisMeshes.Surfaces(
                    mesh, scale, arrays.DisplacementsM, amplification));
            access.SetTwig(
                2, deformed.ToArray(),
                mesh.Surfaces.Select(b => ContourDrawing.Of(metas, b.Owner)).ToArray());
        }
        else if (key is not null)
        {
            // Reached when a case is selected but its arrays are absent, stale or empty.
            access.AddRemark("Not in yet",
                "The displacements at the mesh nodes are not in yet; " +
                "the deformed meshes come with the next solve.");
        }
    }
}
