/*
 * Reads a model's version info through its session and puts out three text lists: revisions,
 * options and collaborators. An error from the app ends the run with the message cleared.
 * Otherwise, anything left unread and a model with no source are raised as remarks before the
 * lists are set.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>The revisions, the options and the collaborators of the model —
/// and whether the plugin could report all of them.</summary>
public sealed class VersionInfoComponent : VersionsComponent
{
    public VersionInfoComponent() : base("Version info", "Get the revisions, options and collaborators of a model.") { }
    public override Guid ComponentGuid => new("5c2e8f41-9a7b-4d63-b1e0-7f3a9c6d2e18");
    protected override System.Drawing.Bitmap Icon => Icons.Get("version_info");
    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;

    protected override void RegisterInputParams(GH_InputParamManager p)
        => p.AddParameter(ModelParam.Named("Model to read."));

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddTextParameter(
            "Revisions",
            Nicknames.Of("Revision(s)"),
            "Milestones and baselines, newest first, each as its revision number and name, such as \"v2.3 Stage 3 issue\".",
            GH_ParamAccess.list);
        p.AddTextParameter(
            "Options",
            Nicknames.Of("Option(s)"),
            "Options (branches), main first.",
            GH_ParamAccess.list);
        p.AddTextParameter(
            "Collaborators",
            Nicknames.Of("Collaborators"),
            "Everyone who has worked on the model, with their number of changes, most first.",
            GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        // A null view means there is no model to read, so the solution ends with every output
        // unset.
        var view = ResultsInput.Handle(this, da, 0);
        if (view is null) return;

        var report = AppWait.Value(this, view.Session.VersionInfo(), "reading the model's revisions", view.Session);
        if (report is null) return;

        // The message is cleared so that a revision count from an earlier run does not stay on the
        // component beside the error.
        if (report.Error is { } error)
        {
            AppWait.NoAnswer(this, error);
            Message = "";
            return;
        }

        // Levels that were not read only raise remarks; the outputs are still set from whatever
        // was read.
        foreach (var level in report.Unread)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Not read, so missing here: {level}");
        if (report.Source.Length == 0)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "The model was not opened from a file or the server; these are its own revisions.");

        // For example, 1 gives "1 revision" and 3 gives "3 revisions".
        Message = Describe("revision", report.Revisions.Count);
        // The output indexes follow the order of registration: 0 revisions, 1 options, 2
        // collaborators.
        da.SetDataList(0, report.Revisions.Select(r => r.ToString()));
        da.SetDataList(1, report.Options);
        da.SetDataList(2, report.Collaborators.Select(c => c.ToString()));
    }
}
