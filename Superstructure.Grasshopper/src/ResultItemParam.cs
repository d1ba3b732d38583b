/*
 * Result parameters are plain item-access GH_Param types with no persistent data. They are hidden
 * from the palette, and each subclass supplies its own GUID and icon name under the Superstructure
 * Params group.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Superstructure.Grasshopper;

/// <summary>
/// One read-only result item, as data.
/// </summary>
public abstract class ResultItemParam<TGoo> : GH_Param<TGoo>
    where TGoo : class, IGH_Goo
{
    protected ResultItemParam(string name, string nickname, string description,
                              System.Guid guid, string icon)
        : base(new GH_InstanceDescription(name, nickname, description, "Superstructure",
                                          Contracts.Ribbon.Group("Params")), GH_ParamAccess.item)
    {
        _guid = guid; _icon = icon;
    }

    /// <summary>
    /// The subclass passes in its GUID, which must stay fixed so that saved definitions can find
    /// the parameter.
    /// </summary>
    public override System.Guid ComponentGuid => _guid;

    // Hidden from every tab and from search.
    public override GH_Exposure Exposure => GH_Exposure.hidden;

    private readonly System.Guid _guid;
    private readonly string _icon;
    protected override System.Drawing.Bitmap Icon => Icons.Parameter(_icon);
}
