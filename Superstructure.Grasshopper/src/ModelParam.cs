using System.Collections.Generic;
using Grasshopper.Kernel;

namespace Superstructure.Grasshopper;

/// <summary>
/// A model: one option of a model from Model, or a file path or server URL as text for a model to open.
/// </summary>
public sealed class ModelParam : GH_PersistentParam<ModelGoo>
{
    public ModelParam()
        : base(new GH_InstanceDescription(
            "Superstructure Model",
            "SSM",
            "One option of a model, from Model. A file path (.ssm, .gwa, .gwb or .xlsx) or server URL as text is a model to open.",
            "Superstructure",
            Contracts.Ribbon.Group("Params"))) { }

    /// <summary>
    /// A new Guid per call from a constant string, so the identity never changes.
    /// </summary>
    public override System.Guid ComponentGuid => new("8e3f5a1c-2b7d-4c96-a0e4-6d9f1b3c7a52");
    public override GH_Exposure Exposure => ParamTiers.Of(this);
    protected override System.Drawing.Bitmap Icon => Icons.Parameter("superstructure");

    /// <summary>
    /// Like SpecParam, it refuses both viewport prompts and shows one disabled menu entry instead.
    /// </summary>
    protected override GH_GetterResult Prompt_Singular(ref ModelGoo value) => GH_GetterResult.cancel;
    protected override GH_GetterResult Prompt_Plural(ref List<ModelGoo> values) => GH_GetterResult.cancel;
    protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomSingleValueItem() => ParamMenus.NothingToPick();
    protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomMultiValueItem() => ParamMenus.NothingToPick();

    /// <summary>One item parameter with the given description.</summary>
    public static ModelParam Named(string description)
        => new() { Description = description, Access = GH_ParamAccess.item };
}
