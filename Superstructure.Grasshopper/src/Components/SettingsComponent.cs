/*
 * Passes settings through the shared pass-through base, taking a wired Settings value, or anything
 * that converts to one, and rewrapping it. Before each solve it refreshes the choice lists once
 * the app tables are available. After each solve it renames the last input and output after the
 * tolerance of the first output settings, or of the defaults.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// The model's settings: the solver's halting rules and tolerances, the search bounds, whether gravity
/// is applied, and the units of the values. A copy wired in overrides them.
/// </summary>
public sealed class SettingsComponent : PassThroughComponent<SettingsSpec>
{
    public SettingsComponent() : base("Model") { }

    internal override PassThrough<SettingsSpec> Table => SettingsObject.Table;

    public override Guid ComponentGuid => new("9a0f00ae-7668-48f2-bfbb-1e4ffa7be0f1");
    protected override System.Drawing.Bitmap Icon => Icons.Get("settings");

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new SettingsParam();
    protected override IGH_Goo Wrap(SettingsSpec value) => new SettingsGoo(value);

    protected override SettingsSpec Unwrap(IGH_Goo goo, out string? why)
    {
        why = null;
        var ssm = new SettingsGoo();
        // A wrapped value is returned as it is; otherwise a fresh goo tries CastFrom.
        if (goo is SettingsGoo g && g.Value is not null) { return g.Value; }
        if (ssm.CastFrom(goo)) { return ssm.Value; }
        // Input that cannot be converted returns null, with the reason in why.
        why = $"Settings: a {goo.TypeName} is neither Settings nor a Superstructure Model.";
        return null;
    }

    protected override void BeforeSolveInstance()
    {
        base.BeforeSolveInstance();
        // Without the tables, the choice lists are left as they were.
        if (AppData.Tables(this, out _) is null) { return; }
        foreach (var box in Params.Input.OfType<ChoiceParam>()) { box.RefreshLists(); }
    }

    protected override void AfterSolveInstance()
    {
        base.AfterSolveInstance();
        var name = SettingsObject.ToleranceName(
            (Params.Output[0].VolatileData.AllData(true).FirstOrDefault() as SettingsGoo)?.Value
            ?? SettingsSpec.Default);
        // The last input and the output at the same index are both renamed.
        var i = Params.Input.Count - 1;
        ParamNames.Rename(Params.Input[i], name);
        ParamNames.Rename(Params.Output[i], name);
    }
}
