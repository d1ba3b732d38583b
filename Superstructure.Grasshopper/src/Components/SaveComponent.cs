/*
 * Saves a model through its session whenever its branch, tick or destination changes, and reports
 * the last result as a message. One Saver per branch key holds the last report, the source and the
 * record of written changes, so these persist between solves. SolveInstance first resolves the
 * destination and asks Changes whether the key and edit mark need a write. It then saves and
 * records the result. It reports from the stored report even when no save happens on this run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// Saves the model being built, to where it was opened from or to a new file or server URL, on every change.
/// </summary>
public sealed class SaveComponent : GH_Component
{
    /// <summary>What each branch last saved, where it was opened from, and the changes already written.</summary>
    private sealed class Saver
    {
        public SaveReport? Last;
        public ModelTarget? Source;
        public readonly SaveChanges Changes = new();
    }

    /// <summary>
    /// Branch keys are compared exactly, character by character.
    /// </summary>
    private readonly Dictionary<string, Saver> _savers = new(StringComparer.Ordinal);

    public SaveComponent()
        : base("Save model", "Save",
               "Save a model back to where it was opened from, as this definition's own option, or to a "
                   + "new file. Saves on every change.",
               "Superstructure", Ribbon.Group("Model"))
    { }

    public override Guid ComponentGuid => new("b7d2a94e-1c35-4f68-8e0b-3a9f6c2d1e47");
    protected override System.Drawing.Bitmap Icon => Icons.Get("save");

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to save."));
        p.AddTextParameter("File", Nicknames.Of("File"), "New .ssm file or server URL to save to. Default: where the model was opened from.", GH_ParamAccess.item);
        p[1].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p) { }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var model = ResultsInput.Handle(this, da, 0);
        if (model is null) { return; }

        // A model without a branch is keyed by its iteration, for example "#0".
        var branch = model.Branch ?? $"#{da.Iteration}";
        if (!_savers.TryGetValue(branch, out var saver)) { _savers[branch] = saver = new Saver(); }
        var mark = OnPingDocument() is { } doc ? EditMarks.Of(doc) : (string?)null;
        var where = (string?)null;
        da.GetData(1, ref where);
        // A value pasted inside quotes, with spaces inside or outside them, still resolves; an
        // empty value means saving back to the source.
        var dest = where?.Trim().Trim('"').Trim() ?? "";
        var opened = (ModelTarget?)null;
        if (dest.Length == 0)
        {
            // The model's own Opened target is preferred, falling back to the session's source;
            // with neither, an error is raised and nothing is saved.
            opened = model.Opened ?? model.Session.State.Source;
            if (opened is null || opened.IsBlank)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The model was not opened from a file or the server. Give a File to save it.");
                return;
            }
        }
        // The key joins branch, tick and destination with newlines, so a change in any one of them
        // counts as a new change.
        var key = $"{model.Branch}\n{model.Tick}\n{dest}";
        if (saver.Changes.Write(key, mark))
        {
            // An empty destination saves in place; otherwise SaveAs writes to the given file or
            // URL.
            var saving = dest.Length == 0 ? model.Session.Save(model) : model.Session.SaveAs(model, dest);
            var report = AppWait.Value(this, saving, $"saving {model}", model.Session);
            // A null report returns before Done, leaving Last and Source as they were.
            if (report is null) { return; }
            // The change is marked done when the save succeeded or the error says there was
            // nothing to save; any other failure is recorded as not done.
            saver.Changes.Done(key, mark, report.Saved || NothingToSave(report));
            saver.Last = report;
            saver.Source = opened;
        }
        if (saver.Last is not { } last)
        {
            // Before any save has happened, the remark appears only while Changes reports no
            // change.
            if (saver.Changes.Unchanged)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                    "Saves on the next change; opening the definition saves nothing.");
            }
            return;
        }
        if (last.Error is null)
        {
            // With a source, the message names both it and where the model was saved; for a new
            // target, a URL is shown as given and a file as the report's place.
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                saver.Source is { } src ? ModelFile.SavedTo(src, last.Where) : ModelFile.SavedAs(ModelFile.IsUrl(dest) ? dest : last.Where));
        }
        else if (NothingToSave(last))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Nothing to save: the model is the same as where it was opened from.");
        }
        else
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Not saved: {last.Error}");
        }
    }

    /// <summary>
    /// The session's nothing-to-save error is recognised by its exact prefix; a null error gives
    /// false.
    /// </summary>
    private static bool NothingToSave(SaveReport r) =>
        r.Error?.StartsWith("nothing to save", StringComparison.Ordinal) == true;
}
