using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Doc;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Drawing helpers for contoured members: their plain display data keyed by id, and the
/// shapes a solution leaves behind to draw.
/// </summary>
internal static class ContourDrawing
{
    /// <summary>
    /// Merged in by Coloured to switch off false colour shading.
    /// </summary>
    internal static readonly MetaData Unlit = MetaData.Empty.Add(StandardNames.Display.ShadeFalseColour, false);

    private static readonly MetaName[] TypeColour = [StandardNames.Display.Colour];

    /// <summary>
    /// The elements' display data keyed by id, with their colour taken out; null without a
    /// document, or while the version's rows are not ready or failed.
    /// </summary>
    public static Dictionary<string, MetaData> Plain(Document document, ModelVersion handle, double scale,
        bool supports = false)
    {
        var rows = handle.Rows;
        // Ready must be completed successfully; a faulted or cancelled task gives null just as an
        // unfinished one does.
        if (document is null || !rows.Ready.IsCompletedSuccessfully || rows.Elements.Error is not null)
            return null;
        var metas = supports ? ModelOutputs.SupportMeta(rows.Elements, scale) : ModelOutputs.MemberMeta(rows.Elements, scale);
        // The keys are copied with ToList because the loop writes back into the same dictionary.
        foreach (var id in metas.Keys.ToList())
            metas[id] = metas[id].Remove(TypeColour) ?? MetaData.Empty;
        return metas;
    }

    /// <summary>
    /// One member's plain display data out of <see cref="Plain"/>'s result, or none.
    /// </summary>
    public static MetaData Of(Dictionary<string, MetaData> metas, string memberId) =>
        metas is not null && metas.TryGetValue(memberId, out var m) ? m : MetaData.Empty;

    /// <summary>
    /// One member's plain display data, drawn without false colour shading.
    /// </summary>
    public static MetaData Coloured(Dictionary<string, MetaData> metas, string memberId) =>
        Of(metas, memberId).Merge(Unlit, (MergeBehaviour)1);

    /// <summary>
    /// Draws the shapes a solution left in its custom data, stopping once cancelled.
    /// </summary>
    public static void Show(SolutionData result, DisplayBag bag, CancellationToken token)
    {
        foreach (var box in result.CustomData.BagContents)
        {
            // The cancellation check comes after the type filter, so boxes that are not shapes are
            // skipped without checking.
            if (box is not ShapeToDraw { Shape: var shape } draw)
                continue;
            if (token.IsCancellationRequested)
                return;
            // Other shape types are passed over without being drawn.
            switch (shape)
            {
                case Mesh mesh:
                    bag.AddMesh(Pear<Mesh>.Create(mesh, draw.Meta));
                    break;
                case Curve curve:
                    bag.AddCurve(Pear<Curve>.Create(curve, draw.Meta));
                    break;
                case Polyline line:
                    bag.AddCurve(Pear<Polyline>.Create(line, draw.Meta));
                    break;
                case Line[] diagram:
                    bag.AddCurves(diagram.Select(l => Pear<Line>.Create(l, draw.Meta)));
                    break;
            }
        }
    }
}
