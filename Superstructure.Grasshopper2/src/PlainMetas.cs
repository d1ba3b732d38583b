/*
 * Caches one ContourDrawing.Plain result per instance and rebuilds it only when the document,
 * version handle or units change.
 */
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>
/// <see cref="ContourDrawing.Plain"/>'s result, kept for the last document, version and units.
/// </summary>
internal sealed class PlainMetas
{
    private bool _supports;
    private (ModelVersion Version, double Units, Document Document) _of;
    private Dictionary<string, MetaData> _metas;

    public PlainMetas(bool supports = false)
    {
        _supports = supports;
    }

    public Dictionary<string, MetaData> Of(Document document, ModelVersion handle, double units)
    {
        // Document and version are compared by reference and units exactly. A null cached result,
        // as Plain gives while rows are not ready, always forces a retry on the next call.
        if (_metas is not null && ReferenceEquals(_of.Version, handle) && _of.Units == units &&
            ReferenceEquals(_of.Document, document))
            return _metas;
        _metas = ContourDrawing.Plain(document, handle, units, _supports);
        _of = (handle, units, document);
        return _metas;
    }
}
