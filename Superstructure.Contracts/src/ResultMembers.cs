using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

// Addresses of a result request that names selection members together with
// surfaces: a line's members by their ids or their fractions of the line, a
// surface by its name. A malformed item is left where it is, for the request to
// reject with its own message.
public static class ResultMembers
{
    // Ids of a spec addressed through its derived member ids; a line by its
    // fractions as well, in request and record order.
    public static IEnumerable<string> Ids(MemberSpec m, Guid ns) =>
        m.AppId is { } id
            ? [id]
            : LineGeometry.RowFractions(m).Select(f => Binding.DeriveHex(ns, f.Key));

    /// <summary>
    /// An explicit app id wins; otherwise the id is derived from the namespace and the surface key,
    /// so the same key and namespace always give the same id.
    /// </summary>
    public static string Id(SurfaceSpec s, Guid ns) => s.AppId ?? Binding.DeriveHex(ns, s.Key);

    // Every id those specs name, plus the items that are neither, for the caller
    // to decide about.
    public static List<string> Ids(IEnumerable<object> items, Guid ns, out List<object> others)
    {
        var ids = new List<string>();
        others = [];
        foreach (var it in items)
        {
            if (it is MemberSpec m) { ids.AddRange(Ids(m, ns)); continue; }
            if (it is SurfaceSpec s) { ids.Add(Id(s, ns)); continue; }
            // Null items are dropped silently; anything else unrecognised goes back through
            // others.
            if (it is not null) others.Add(it);
        }
        return ids;
    }

    // Id → fractions along the spec, a whole member's single row spanning it.
    public static List<(string Id, double T0, double T1)> Rows(MemberSpec m, Guid ns) =>
        m.AppId is { } id ? [(id, 0.0, 1.0)]
        : LineGeometry.RowFractions(m).Select(f => (Binding.DeriveHex(ns, f.Key), f.A, f.B)).ToList();
}
