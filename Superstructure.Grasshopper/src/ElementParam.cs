/*
 * Holds elements of one kind wired in from components. When TakesGeometry is on, PreferredCast
 * also wraps plain geometry into a new element. Drawing goes through a PreviewBatch that is built
 * lazily from all volatile data and cached in _batch. Clearing data, collecting new data or
 * calling ExpirePreview drops the cache, so the next draw or clipping-box query rebuilds it.
 * Baking walks the same volatile data item by item.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Superstructure.Grasshopper;

/// <summary>
/// A persistent geometry parameter for one kind of element. It keeps whatever is wired, can take plain
/// geometry as an element, draws what it holds as one batch and bakes it.
/// </summary>
public abstract class ElementParam<TGoo> : GH_PersistentGeometryParam<TGoo>, IGH_PreviewObject, IGH_BakeAwareObject,
                                           IPreviewBatched, ITakesGeometry
    where TGoo : class, IGH_GeometricGoo
{
    protected ElementParam(string name, string nickname, string description,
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
    /// Cancelling both prompts leaves nothing to set from the viewport, and the two matching menu
    /// items are replaced by one disabled entry.
    /// </summary>
    protected override GH_GetterResult Prompt_Singular(ref TGoo value) => GH_GetterResult.cancel;
    protected override GH_GetterResult Prompt_Plural(ref List<TGoo> values) => GH_GetterResult.cancel;
    protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomSingleValueItem() => ParamMenus.NothingToPick();
    protected override System.Windows.Forms.ToolStripMenuItem Menu_CustomMultiValueItem() => ParamMenus.NothingToPick();

    /// <summary>Whether geometry wired in is held as an element of this kind.</summary>
    public bool TakesGeometry { get; set; }

    /// <summary>
    /// A fresh TGoo is made and asked to hold the geometry, and it is returned only if it is an
    /// IHoldsGeometry and accepts it. Goo that already draws in a batch is excluded, so existing
    /// elements are not wrapped again as plain geometry. Returning null leaves the value to the
    /// parameter's usual casting.
    /// </summary>
    protected override TGoo? PreferredCast(object? data)
    {
        if (TakesGeometry &&
            data is IGH_GeometricGoo geometry and not IBatchPreview &&
            InstantiateT() is IHoldsGeometry h && h.Hold(geometry))
            return (TGoo)h;
        return null;
    }

    #region preview

    public bool Hidden { get; set; }

    public bool IsPreviewCapable => true;
    private PreviewBatch? _batch;
    private PreviewBatch Batch => _batch ??= PreviewBatch.Of(VolatileData.AllData(true));
    /// <summary>
    /// Passed to the batch so that the preview can show selection. It is false when the parameter
    /// has no attributes yet.
    /// </summary>
    private bool Selected => Attributes?.GetTopLevel?.Selected == true;

    public override void ClearData()
    {
        base.ClearData();
        _batch = null;
    }

    /// <summary>Drops the cached preview, so that it is built again from the data.</summary>
    public void ExpirePreview() => _batch = null;

    protected override void OnVolatileDataCollected() { base.OnVolatileDataCollected(); _batch = null; }

    public BoundingBox ClippingBox => Batch.Box;
    public void DrawViewportWires(IGH_PreviewArgs args) => Batch.DrawWires(args, Selected);
    public void DrawViewportMeshes(IGH_PreviewArgs args) => Batch.DrawMeshes(args, Selected);

    #endregion

    #region bake

    public bool IsBakeCapable => !VolatileData.IsEmpty;

    public void BakeGeometry(global::Rhino.RhinoDoc doc, List<System.Guid> obj_ids)
        => BakeGeometry(doc, null, obj_ids);

    public void BakeGeometry(global::Rhino.RhinoDoc doc, global::Rhino.DocObjects.ObjectAttributes att,
                             List<System.Guid> obj_ids)
    {
        // Items that are not bake-aware, or whose bake fails, are skipped, so only the ids of
        // objects actually added are reported. The shorter overload calls this with null
        // attributes.
        foreach (var g in VolatileData.AllData(true))
            if (g is IGH_BakeAwareData b && b.BakeGeometry(doc, att, out var id))
                obj_ids.Add(id);
    }

    #endregion
}
