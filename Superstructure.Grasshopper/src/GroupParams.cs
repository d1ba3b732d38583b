/*
 * Group parameters carry mixed goos on one wire and draw them all through a PreviewBatch cached in
 * _batch. The batch is built from all volatile data on first use and dropped when data is cleared,
 * when new data is collected or when ExpirePreview is called. The four sealed subclasses differ
 * only in name, description, icon and fixed GUID. ParamTiers places each parameter type in a
 * palette tier by matching on its type.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Superstructure.Grasshopper;

/// <summary>
/// A parameter holding generic goos a component produces together, so that one wire carries a whole
/// group of a model's contents, drawn as one batch.
/// </summary>
public abstract class GroupParam : Param_GenericObject, IGH_PreviewObject, IPreviewBatched
{
    /// <summary>
    /// Param_GenericObject is built through its parameterless constructor, so name, category and
    /// subcategory are set here instead of through an instance description.
    /// </summary>
    protected GroupParam(string name, string nickname, string description, string icon)
    {
        Name = name; NickName = nickname; Description = description; Category = "Superstructure";
        SubCategory = Contracts.Ribbon.Group("Params");
        _icon = icon;
    }

    public override GH_Exposure Exposure => ParamTiers.Of(this);

    private readonly string _icon;
    protected override System.Drawing.Bitmap Icon => Icons.Parameter(_icon);

    private PreviewBatch? _batch;
    private PreviewBatch Batch => _batch ??= PreviewBatch.Of(VolatileData.AllData(true));
    private bool Selected => Attributes?.GetTopLevel?.Selected == true;

    public override void ClearData()
    {
        base.ClearData();
        _batch = null;
    }

    protected override void OnVolatileDataCollected()
    {
        base.OnVolatileDataCollected();
        _batch = null;
    }

    public void ExpirePreview() => _batch = null;

    /// <summary>
    /// These members are implemented explicitly, so they are reached only through
    /// IGH_PreviewObject. The batch is built the first time any of them runs.
    /// </summary>
    BoundingBox IGH_PreviewObject.ClippingBox => Batch.Box;
    void IGH_PreviewObject.DrawViewportWires(IGH_PreviewArgs args) => Batch.DrawWires(args, Selected);
    void IGH_PreviewObject.DrawViewportMeshes(IGH_PreviewArgs args) => Batch.DrawMeshes(args, Selected);
}

public sealed class PropertiesParam : GroupParam
{
    public PropertiesParam()
        : base("Properties", "Ppt",
               "Sections and materials of a model.",
               "properties") { }

    /// <summary>
    /// The GUID identifies this parameter in saved definitions, so it must stay the same.
    /// </summary>
    public override System.Guid ComponentGuid => new("3f0e6f0b-52a4-4c57-8b1e-0d2c9a61f7e3");
}

public sealed class ModellingParam : GroupParam
{
    public ModellingParam()
        : base("Modelling", "Mod",
               "Grid series, gridlines, framings, masses, void cutters and blocks of a model.",
               "massing") { }

    public override System.Guid ComponentGuid => new("a9c1d4e7-6b38-4f20-9d5a-71e8c3b04f16");
}

public sealed class MembersParam : GroupParam
{
    public MembersParam()
        : base("Members", "Mem",
               "Line members, surface members, nodes and supports of a model. A line, polyline or arc becomes a line member, a planar surface a surface member, a point a node.",
               "members") { }

    public override System.Guid ComponentGuid => new("675ac8ff-3228-4afb-a64f-f161e3365304");
}

public sealed class LoadsParam : GroupParam
{
    public LoadsParam()
        : base("Loads", "Ld",
               "Load cases, combinations and loads of a model.",
               "loading") { }

    public override System.Guid ComponentGuid => new("c47b9e25-1d06-4a83-b6f9-5e3a08d2c1b7");
}

/// <summary>
/// The palette tier of each parameter.
/// </summary>
internal static class ParamTiers
{
    /// <summary>
    /// Arms are tried in order and the first type match wins. GroupParam covers all four group
    /// parameters, so each of them sits in the primary tier. For example, a SupportParam lands in
    /// quarternary, and any parameter type not listed falls to senary.
    /// </summary>
    public static GH_Exposure Of(IGH_Param p) => p switch
    {
        ModelParam or SettingsParam or GroupParam => GH_Exposure.primary,
        MaterialParam or SectionParam or SectionDetailsParam or ProfileParam =>
            GH_Exposure.secondary,
        GridSeriesParam or GridlineParam or FramingParam or FramingDetailsParam
            or MassParam or MassDetailsParam or VoidCutterParam or BlockParam => GH_Exposure.tertiary,
        LineMemberParam or SurfaceMemberParam or NodeParam or SupportParam
            or RestraintReleaseParam or MemberDetailsParam => GH_Exposure.quarternary,
        LoadCaseParam or CombinationParam or LoadParam or LoadDetailsParam =>
            GH_Exposure.quinary,
        _ => GH_Exposure.senary,
    };
}
