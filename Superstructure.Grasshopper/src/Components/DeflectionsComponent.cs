/*
 * Reads a model's serviceability results and outputs the deflection vectors in millimetres, the
 * matching node points in document units, and the largest deflection. SolveInstance first waits
 * for results through AskAndWait, then takes the chosen case or envelope side. It uses the mesh
 * reading from MeshDeflections.Read when that returns a list. Only when it returns null does it
 * fall back to per-node rows, taken from the envelope or from the case's Deflections entry.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// The deflection at each node of the analysis mesh, or of a case's results. The two output
/// lists line up: <c>V[i]</c> belongs to <c>N[i]</c>.
/// </summary>
public sealed class DeflectionsComponent : AskingComponent
{
    public DeflectionsComponent()
        : base("Deflections", "Deflections", "Get the deflection at every node of the analysis mesh, on line and surface members alike.", "Superstructure", Ribbon.Group("Results")) { }

    public override Guid ComponentGuid => new("ab01bf3a-c743-4523-bff8-534f6dd29b13");
    protected override System.Drawing.Bitmap? Icon => Superstructure.Grasshopper.Icons.Get("deflections");

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddParameter(ResultsInput.CaseParam(ResultKind.Sls));
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddVectorParameter(ResultsInput.WithUnit("Vectors", ResultUnits.Millimetre), "V", "Deflection at each mesh node.", GH_ParamAccess.list);
        p.AddPointParameter("Nodes", "N", "Mesh nodes, in the same order.", GH_ParamAccess.list);
        p.AddNumberParameter(ResultsInput.WithUnit("Max", ResultUnits.Millimetre), "Max", "Largest deflection.", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        ModelGoo? model = null;
        // Stops with no outputs when the model input is missing or holds no value.
        if (!da.GetData(0, ref model) || model?.Value is null) return;

        // The callback asks, for the chosen case, for both the plain deflection rows and the mesh
        // arrays named "displacements,umag"; a null result leaves every output unset.
        var results = AskAndWait(model.Value, da, 1, chosen =>
        {
            Want(model.Value, ResultWant.Deflections, chosen: chosen);
            Want(model.Value, ResultWant.MeshArrays, "displacements,umag", chosen: chosen);
        });
        if (results is null) return;

        // An empty Tick is taken to mean that no solve has delivered results yet.
        if (results.Tick.Length == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "No results yet.");
            return;
        }

        var choice = ResultsInput.Select(this, da, 1, results);
        if (choice is null) return;
        ResultsInput.Show(this, choice, ResultKind.Sls);

        var caseId = choice.Case?.Id;

        // A side is passed only for envelopes; for a single case it is null.
        var nodes = MeshDeflections.Read(results, caseId, choice.Envelope ? choice.Side : null);
        if (nodes is not null)
        {
            // Deflections in millimetres, node positions in the document's units.
            var units = RhinoGeometry.ActiveMetresPerUnit();
            Outputs.List(da, 0, nodes.Select(n => new GH_Vector(new Vector3d(n.U.X * 1000, n.U.Y * 1000, n.U.Z * 1000))));
            Outputs.List(da, 1, nodes.Select(n => new GH_Point(RhinoGeometry.ToPoint(n.At, units))));
            // An empty node list gives 0, since Max would throw on an empty sequence; a largest
            // magnitude of 0.0042 m gives 4.2.
            da.SetData(2, nodes.Count == 0 ? 0.0 : nodes.Max(n => n.Magnitude) * 1000);
            return;
        }

        var rows = new List<(string NodeId, Vec3d Translation, double Magnitude)>();
        if (choice.Envelope)
        {
            foreach (var row in results.EnvelopeNodes)
            {
                // The vector follows the chosen side, but the magnitude is always MaxMagnitudeM,
                // so Max reports the larger envelope magnitude on either side.
                var side = Envelopes.Side(row.Max, row.Min, choice.Side);
                rows.Add((row.NodeId, side, row.MaxMagnitudeM));
            }
            if (rows.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "The deflection envelope is not in yet; it comes with the next solve.");
                return;
            }
        }
        else if (results.Deflections.TryGetValue(choice.Case!.Id, out var rowsForCase))
        {
            rows.AddRange(rowsForCase.Select(d => (d.NodeId, d.TranslationM, d.TranslationM.Length)));
        }
        else
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "The deflections of this case are not in yet; they come with the next solve.");
            return;
        }

        var metres = RhinoGeometry.ActiveMetresPerUnit();
        // ToDictionary throws if two nodes share an Id.
        var positions = results.Nodes.ToDictionary(n => n.Id, n => n.PositionM);

        // Millimetres out: deflections are small in metres and that is not how a designer thinks.
        var vectors = new List<GH_Vector>();
        var points = new List<GH_Point>();
        var max = 0.0;
        foreach (var (nodeId, tr, magnitude) in rows)
        {
            // A row whose node has no position adds neither a vector nor a point, so V[i] still
            // belongs to N[i].
            if (!positions.TryGetValue(nodeId, out var at)) continue;
            // A translation of (0, 0, -0.003) m becomes (0, 0, -3) mm.
            var mm = tr * 1000;
            vectors?.Add(new GH_Vector(new Vector3d(mm.X, mm.Y, mm.Z)));
            points.Add(new GH_Point(RhinoGeometry.ToPoint(at, metres)));
            // Because max starts at 0, it also outputs 0 when no row has a known node.
            max = System.Math.Max(max, magnitude * 1000);
        }
        if (vectors is not null) Outputs.List(da, 0, vectors);
        Outputs.List(da, 1, points);
        da.SetData(2, max);
    }
}
