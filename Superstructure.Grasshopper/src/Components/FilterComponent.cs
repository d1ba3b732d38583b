/*
 * Gathers objects from the first input and expands any model into its members and nodes, adding
 * its gridlines and loads for the filter to use. It then reads each criterion input and passes the
 * plain values to Filters.Run. The run's Selected flags line up by index with the gathered goos,
 * so the goos themselves are split into kept and rejected lists. Notes from the run become
 * remarks, and the component message shows how many were kept.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>The Filter component: objects that meet every criterion, and the rest.</summary>
public sealed class FilterComponent : GH_Component
{
    /// <inheritdoc/>
    public FilterComponent() : base("Filter", "Filter", "Select objects by kind, section, material, type, level and load case. Criteria combine as \"and\", a list within one as \"or\".",
        "Superstructure", Ribbon.Group("Display")) { }

    /// <inheritdoc/>
    public override Guid ComponentGuid => new("479551d0-1476-4f34-8b6b-caa8e1dc0f79");
    /// <inheritdoc/>
    protected override System.Drawing.Bitmap Icon => Icons.Get("funnel");
    /// <inheritdoc/>
    public override GH_Exposure Exposure => GH_Exposure.primary;

    /// <inheritdoc/>
    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        // Inputs follow the order of Filters.Inputs, and SolveInstance reads them by the same
        // indices 0 to 6, so changing the order here means changing those reads too.
        var inputs = Filters.Inputs;
        p.AddGenericParameter(inputs[0].Name, inputs[0].Nickname, "Objects to select from, or a model for all its members and nodes.", GH_ParamAccess.list);
        p.AddParameter(DisplayInput.ChoiceList(inputs[1].Name, inputs[1].Nickname, "Objects of any of these kinds", Filters.Kinds));
        p.AddGenericParameter(inputs[2].Name, inputs[2].Nickname, "Members on any of these sections: a section, its mark or its name. Default: any.", GH_ParamAccess.list);
        p.AddGenericParameter(inputs[3].Name, inputs[3].Nickname, "Members of any of these materials: a material, its name or its grade. Default: any.", GH_ParamAccess.list);
        p.AddParameter(DisplayInput.ChoiceList(inputs[4].Name, inputs[4].Nickname, "Members of any of these types", Filters.Types));
        p.AddGenericParameter(inputs[5].Name, inputs[5].Nickname, "Objects on any of these levels: a level or its label. An object is on every level its height crosses. Default: any.", GH_ParamAccess.list);
        p.AddGenericParameter(inputs[6].Name, inputs[6].Nickname, "Objects loaded by any of these load cases, and the loads themselves: a load case or its name. Default: any.", GH_ParamAccess.list);
        // Starting at 1 leaves only the objects input required; the descriptions give "any" as the
        // default for every criterion.
        for (var i = 1; i < p.ParamCount; i++) p[i].Optional = true;
    }

    /// <inheritdoc/>
    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddGenericParameter(Filters.Outputs[0].Name, Filters.Outputs[0].Nickname, "Objects that meet every criterion, in their order.", GH_ParamAccess.list);
        p.AddGenericParameter(Filters.Outputs[1].Name, Filters.Outputs[1].Nickname, "Other objects, in their order.", GH_ParamAccess.list);
    }

    /// <inheritdoc/>
    protected override void SolveInstance(IGH_DataAccess da)
    {
        var objects = new List<IGH_Goo>();
        // With no objects, the solve stops before any output is set.
        if (!da.GetDataList(0, objects)) return;
        var scale = RhinoGeometry.ActiveMetresPerUnit();
        var goos = new List<IGH_Goo>();
        var gridlines = new List<GridlineSpec>();
        var loads = new List<object>();
        // The tolerance starts from the definition settings. Each model input replaces it with its
        // own, so with several models the last one's tolerance is used.
        var tolerance = DefinitionSettings.Of(OnPingDocument()).ToleranceM;
        foreach (var goo in objects)
        {
            if (goo is ModelGoo model && model.Value is { } m)
            {
                var rows = DisplayInput.Rows(this, m);
                // If a model's rows can't be read, the whole solve ends with no outputs.
                if (rows is null) return;
                goos.AddRange(DisplayInput.MembersAndNodes(rows));
                gridlines.AddRange(rows.Gridlines);
                loads.AddRange(rows.Loads);
                tolerance = m.Settings.ToleranceM;
                continue;
            }
            // Null goos are dropped here, so output order follows the gathered goos, not the raw
            // input list.
            if (goo is not null) goos.Add(goo);
        }
        var criteria = new FilterCriteria
        {
            Kinds = DisplayInput.Choices(this, da, 1, Filters.Kinds),
            Sections = DisplayInput.ObjectsOrNames<SectionSpec>(da, 2),
            Materials = DisplayInput.ObjectsOrNames<MaterialSpec>(da, 3),
            Types = DisplayInput.Choices(this, da, 4, Filters.Types),
            Levels = DisplayInput.ObjectsOrNames<GridlineSpec>(da, 5),
            Cases = DisplayInput.ObjectsOrNames<LoadCaseSpec>(da, 6),
        };
        // A null plain value becomes a bare object, so the list keeps exactly one entry per goo
        // and Selected[i] still refers to goos[i].
        var result = Filters.Run(goos.Select(goo => DisplayInput.Plain(goo, scale) ?? new object()).ToList(), criteria,
            new FilterModel(gridlines, loads, tolerance));
        foreach (var note in result.Notes) AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, note);
        var kept = new List<IGH_Goo>();
        var rejected = new List<IGH_Goo>();
        // For example, with three goos and Selected of [true, false, true], the first and third
        // are kept and the second is rejected.
        for (var i = 0; i < goos.Count; i++) (result.Selected[i] ? kept : rejected).Add(goos[i]);
        Outputs.List(da, 0, kept);
        Outputs.List(da, 1, rejected);
        // Reads like "2 of 3".
        Message = $"{kept.Count} of {goos.Count}";
    }
}
