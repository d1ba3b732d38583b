/*
 * Gives spec parameters a fixed Superstructure category and Params subcategory, while each
 * subclass supplies its name, GUID and icon. The palette tier is looked up in ParamTiers, so a new
 * subclass must be added there or it falls to senary. Values come only from components or from
 * stored data.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Superstructure.Grasshopper;

/// <summary>A persistent parameter holding specs a component builds, with nothing to pick from the viewport.</summary>
public abstract class SpecParam<TGoo> : GH_PersistentParam<TGoo>
    where TGoo : class, IGH_Goo
{
    protected SpecParam(string name, string nickname, string description,
                        System.Guid guid, string icon)
        : base(new GH_InstanceDescription(name, nickname, description, "Superstructure",
                                          Contracts.Ribbon.Group("Params")))
    {
        _guid = guid; _icon = icon;
    }

    public override System.Guid ComponentGuid => _guid;
    public override GH_Exposure Exposure => ParamTiers.Of(this);

    private readonly System.Guid _guid;
    private readonly string _icon;
    protected override System.Drawing.Bitmap Icon => Icons.Parameter(_icon);

    /// <summary>
    /// Cancelling both prompts means the set-one and set-multiple actions pick nothing, and the
    /// custom menu items become one disabled entry.
    /// </summary>
    protected override GH_GetterResult Prompt_Singular(ref TGoo value) => GH_GetterResult.cancel;
    protected override GH_GetterResult Prompt_Plural(ref List<TGoo> values) => GH_GetterResult.cancel;
    protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomSingleValueItem() => ParamMenus.NothingToPick();
    protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomMultiValueItem() => ParamMenus.NothingToPick();
}
