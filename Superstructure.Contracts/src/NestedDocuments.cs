namespace Superstructure.Contracts;

/// <summary>
/// Walking one document and the ones it holds, in one order.
/// <para>
/// Grasshopper holds a document inside an object two ways, a cluster holds one and a block does
/// not (see <c>Gh_NestedDocument</c>), and an object holds ids, objects, its own new-run parts,
/// and the results it holds for its sources, which are not objects of this document at all. Every
/// walk
/// that needs to find what is in a definition was open-coding those kinds in some order
/// and differing in which ones it covered. They belong in one order, and the two
/// things that reveal the order, matching an expiration by the id carried back from a
/// server and freezing a definition each evaluation will run, are the same walk from different
/// ends.
/// <para>
/// This class does not know what Grasshopper means by any of that, so the contracts layer
/// stays without the Rhino SDK. The caller states the two questions asked of an object,
/// which run before it, and whether a finished run is stepped across.
/// </para>
/// </para>
/// </summary>
public static class NestedDocuments
{
    /// <summary>
    /// A cluster inside a cluster this deep is not reported, so a definition that nests
    /// them by accident neither doubles the component's id space nor recurses without bound:
    /// this runs inside the solve.
    /// </summary>
    private const int Depth = 16;

    /// <summary>
    /// Every object in <paramref name="doc"/> and in the documents its objects hold, outermost
    /// first and each container before what it contains.
    /// </summary>
    public static IEnumerable<TObj> Objects<TDoc, TObj>(
        TDoc doc,
        Func<TDoc, IEnumerable<TObj>> objects,
        Func<TObj, TDoc?> inner)
        where TDoc : class
    {
        // Results are collected eagerly into a list, so callers see one finished snapshot rather
        // than a lazy walk.
        var result = new List<TObj>();
        Add(doc, 0);
        return result;

        // Each object is added before its nested document is walked, giving containers before
        // contents.
        void Add(TDoc d, int depth)
        {
            foreach (var obj in objects(d))
            {
                result.Add(obj);
                // Objects at the cap are still reported; only their nested documents are not
                // entered, so the walk stops at 17 levels.
                if (depth >= Depth) continue;
                // There is no check for revisits, so a document held twice is listed twice; only
                // the depth cap bounds a cycle.
                if (inner(obj) is { } nested) Add(nested, depth + 1);
            }
        }
    }
}
