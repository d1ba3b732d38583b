/*
 * Rebuilds a BindingCache for namespace ns from a loaded Definition and the Mirror read back from
 * the model, linking each namespaced key found in the mirror to the definition's own key. The
 * definition is first resolved through Arrivals.Resolve so its keys line up with the mirror.
 * Nodes, member rows, surfaces and framings are then walked to record which node each endpoint,
 * vertex or corner uses, and to cache node positions in first-seen order. Every other entity kind
 * is registered only when its namespaced key is present in the matching mirror table.
 */
using Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>
/// Rebuilds the binding cache from what is actually in a loaded model's mirror, so
/// re-opening a file carries objects' identity forward.
/// </summary>
internal static partial class BindingDiff
{
    /// <summary>
    /// Returns null when the payload case name does not start with "Remove", when the payload field
    /// cannot be found, or when the message has no "id"; otherwise it returns the id hex-encoded by
    /// Keys.Hex.
    /// </summary>
    private static string RemovedId(global::Belnoto.Model.V1.Command c)
    {
        // "Remove<Kind>" commands carry the removed object's id in the payload's "id" field.
        if (!c.PayloadCase.ToString().StartsWith("Remove", StringComparison.Ordinal)) return null;
        // In generated C# protobuf code the oneof case enum value equals the field number, so the
        // payload's field descriptor can be looked up from PayloadCase and read by reflection
        // without knowing the concrete command type.
        var msg = global::Belnoto.Model.V1.Command.Descriptor.FindFieldByNumber((int)c.PayloadCase)?.Accessor
            .GetValue(c) as Google.Protobuf.IMessage;
        var id = msg?.Descriptor.FindFieldByName("id")?.Accessor.GetValue(msg) as global::Belnoto.Model.V1.Uuid;
        return id == null ? null : Keys.Hex(id.Value);
    }

    /// <summary>
    /// Relative tolerance of one millionth of the larger magnitude: 1000 and 1000.0005 differ by
    /// 0.0005, which is within 0.001, so the result is true. Two zeros compare equal, but zero
    /// against any nonzero value is never equal because the tolerance collapses to 0.
    /// </summary>
    private static bool SameKs(double a, double b) => Math.Abs(a - b) <= 1e-6 * Math.Max(Math.Abs(a), Math.Abs(b));

    /// <summary>
    /// Returns null unless either offset exceeds 1e-9 in magnitude; otherwise both offsets are
    /// multiplied by 1000 into the Mm fields, so OffsetY 0.05 becomes YMm 50.
    /// </summary>
    private static global::Belnoto.Model.V1.LineSectionOffset LineOffset(BindingDiff.Row r) =>
        Math.Abs(r.OffsetY) > 1e-9 || Math.Abs(r.OffsetZ) > 1e-9
            ? new global::Belnoto.Model.V1.LineSectionOffset { YMm = r.OffsetY * 1000.0, ZMm = r.OffsetZ * 1000.0 }
            : null;

    public static BindingCache Recover(Guid ns, Definition def, Mirror mirror)
    {
        var cache = BindingCache.Empty(ns);
        def = Arrivals.Resolve(def, new List<string>()); // mirror keys are post-rewrite
        CutterMasses(def, mirror, CachedKey);

        foreach (var node in def.Nodes)
        {
            // Nodes with no position in the mirror are skipped entirely; a present node's ":n"
            // endpoint maps to itself.
            var nk = CachedKey(node.Key);
            var p = mirror.NodePositionM(nk);
            if (p == null) continue;
            cache.EndpointNode[nk + ":n"] = nk;
            cache.Nodes.TryAdd(nk, new CachedNode { Pos = p.Value, Order = cache.OrderSeq++ });
        }
        foreach (var line in def.Members.SelectMany(Superstructure.Contracts.LineGeometry.Rows))
        {
            var mk = CachedKey(line.Key);
            // Rows whose member is absent from the mirror, or whose ends cannot be resolved, leave
            // no cache entries.
            if (!mirror.Members.TryGetValue(mk, out var m) || Mirror.Ends(m) is not { } ends) continue;
            // Endpoint keys take the form "<member key>:a" and "<member key>:b". A node is cached
            // only once, when it is first seen with a known position, so Order reflects discovery
            // order across nodes, members, surfaces and framings.
            foreach (var (w, nk) in new[] { ("a", ends.a), ("b", ends.b) })
            {
                cache.EndpointNode[mk + ":" + w] = nk;
                var p = mirror.NodePositionM(nk);
                if (p != null && !cache.Nodes.ContainsKey(nk))
                    cache.Nodes[nk] = new CachedNode { Pos = p.Value, Order = cache.OrderSeq++ };
            }
            cache.LastRows[mk] = new CachedMember
            {
                Key = line.Key,
                A = ends.a,
                B = ends.b,
                Section = Keys.Hex(m.Section?.Value ?? Google.Protobuf.ByteString.Empty),
            };
        }
        foreach (var surface in def.Surfaces)
        {
            var sk = CachedKey(surface.Key);
            if (!mirror.Surfaces.TryGetValue(sk, out var s)) continue;
            for (var vi = 0; vi < s.Vertices.Count; vi++)
            {
                // Vertex keys are indexed by position, "<surface key>:v0", ":v1" and so on, so
                // vertex order in the mirror matters.
                var nk = Keys.Hex(s.Vertices[vi].Value);
                cache.EndpointNode[$"{sk}:v{vi}"] = nk;
                var p = mirror.NodePositionM(nk);
                if (p != null && !cache.Nodes.ContainsKey(nk))
                    cache.Nodes[nk] = new CachedNode { Pos = p.Value, Order = cache.OrderSeq++ };
            }
            cache.LastEntities[sk] = surface.Key;
        }

        // Duplicate keys are harmless here: they rewrite LastEntities with the same value.
        CacheMirror(mirror.Supports, def.Supports.Select(s => s.Key));
        CacheMirror(mirror.NodeLoads, def.PointLoads.Select(l => l.Key));
        CacheMirror(mirror.MemberLoads,
            def.LineLoads.Where(l => l.Member != null)
                .SelectMany(l => Superstructure.Contracts.LineGeometry.Rows(l.Member).Select(r => Superstructure.Contracts.LineGeometry.RowKey(l.Key, r.Index))));
        CacheMirror(mirror.MemberPointLoads, def.MemberPointLoads.Select(l => l.Key));
        CacheMirror(mirror.Settlements, def.Settlements.Select(l => l.Key));
        CacheMirror(mirror.Sections,
            def.Sections.Select(s => s.Key).Concat(
                def.Members.Where(m => m.Section != null).Select(m => m.Section.Key)));
        CacheMirror(mirror.Materials, def.Materials.Select(m => m.Key));
        // Cases are gathered from every load kind and combination that references one, so a case
        // is registered even if it is missing from def.Cases. A gravity entry with no case falls
        // back to the self-weight case key.
        CacheMirror(mirror.Cases, def.Cases.Select(c => c.Key)
            .Concat(def.PointLoads.Select(l => l.Case.Key)).Concat(def.LineLoads.Select(l => l.Case.Key))
            .Concat(def.AreaLoads.Select(l => l.Case.Key)).Concat(def.SurfaceLoads.Select(l => l.Case.Key))
            .Concat(def.Combinations.SelectMany(c => c.Cases.Select(t => t.Key)))
            .Concat(def.MemberPointLoads.Select(l => l.Case.Key)).Concat(def.Settlements.Select(l => l.Case.Key))
            .Concat(def.SurfaceLineLoads.Select(l => l.Case.Key))
            .Concat(def.Gravity.Select(g => g.Case?.Key ?? Superstructure.Contracts.LoadCases.SelfWeightByName("Self weight").Key)));
        CacheMirror(mirror.Combinations, def.Combinations.Select(c => c.Key));
        CacheMirror(mirror.EdgeSupports, def.EdgeSupports.Select(e => e.Key));
        CacheMirror(mirror.SurfaceLoads, def.SurfaceLoads.Select(l => l.Key));
        CacheMirror(mirror.AreaLoads, def.AreaLoads.Select(l => l.Key));
        CacheMirror(mirror.SurfaceLineLoads, def.SurfaceLineLoads.Select(l => l.Key));
        CacheMirror(mirror.FreeLineLoads, def.SurfaceLineLoads.Select(l => l.Key));
        CacheMirror(mirror.FreePointLoads, def.PointLoads.Select(l => l.Key));
        CacheMirror(mirror.Sections, def.Surfaces.Where(s => s.Section != null).Select(s => s.Section.Key));
        CacheMirror(mirror.Risers, def.VoidCutters.Select(v => v.Key));
        CacheMirror(mirror.Masses, def.Masses.Select(m => m.Key));
        CacheMirror(mirror.Sections, def.Masses
            .SelectMany(m => new[] { m.SlabSection, m.ColumnSection, m.BeamSection, m.SecondarySection })
            .Concat(def.Framings.Select(f => f.Section))
            .Where(s => s != null).Select(s => s.Key));
        CacheMirror(mirror.Gridlines,
            def.Gridlines.Concat(def.Masses.SelectMany(m => m.Details.ExcludedLevels)).Select(g => g.Key));
        CacheMirror(mirror.GridSeries,
            def.GridSeries
                .Concat(def.Gridlines.Where(g => g.Series != null).Select(g => g.Series))
                .Concat(def.Masses.SelectMany(m => m.Details.UnsupportedGrids).Where(s => s != null)
                    .Select(s => s))
                .Select(s => s.Key));
        // Blocks are recovered by BlockRows using the same namespacing function.
        BlockRows.Recover(cache, def.Blocks, mirror, CachedKey);
        foreach (var fr in def.Framings)
        {
            var fk = CachedKey(fr.Key);
            if (!mirror.Framings.TryGetValue(fk, out var f)) continue;
            cache.LastEntities[fk] = fr.Key;
            for (var ci = 0; ci < f.Corners.Count; ci++)
            {
                var nk = Keys.Hex(f.Corners[ci].Value);
                // Corner keys follow the vertex scheme, "<framing key>:c0", ":c1", in mirror
                // order.
                cache.EndpointNode[$"{fk}:c{ci}"] = nk;
                var p = mirror.NodePositionM(nk);
                if (p != null && !cache.Nodes.ContainsKey(nk))
                    cache.Nodes[nk] = new CachedNode { Pos = p.Value, Order = cache.OrderSeq++ };
            }
        }
        return cache;

        // Every mirror table and cache dictionary is keyed by this namespaced form, never by the
        // raw definition key.
        string CachedKey(string key) => Keys.Key(ns, key);

        // Maps each namespaced key found in the table back to its plain definition key in
        // LastEntities; keys missing from the table are ignored.
        void CacheMirror<T>(Dictionary<string, T> table, IEnumerable<string> keys)
        {
            foreach (var k in keys)
                if (table.ContainsKey(CachedKey(k))) cache.LastEntities[CachedKey(k)] = k;
        }
    }
}
