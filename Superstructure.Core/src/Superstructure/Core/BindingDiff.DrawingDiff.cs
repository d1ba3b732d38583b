/*
 * Sets up the shared state for comparing a captured drawing against the cached model mirror. The
 * mirror is opened once, and every local function closes over it, the cache and the tolerance.
 * Collectors gather materials, sections, load cases, gridlines and grid series from the drawing
 * and filter out seeded defaults and skipped inherited entries. Lookups resolve endpoint
 * references such as "owner:a" or "owner:v2" to mirror node ids and compare positions within the
 * tolerance.
 */
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

internal static partial class BindingDiff
{
    public static DiffOutcome Diff(CapturedDrawing drawing, string unitSystem, double tolM, BindingCache cache)
    {
        var tol = tolM;
        // The comparison is inclusive, so two points exactly tol apart still count as the same
        // point.
        bool Near(Vec3d p, Vec3d q) => p.DistanceTo(q) <= tol;
        // Each key's hex is derived once and kept.
        var derived = new Dictionary<string, string>(StringComparer.Ordinal);
        // The assignment expression yields the stored value, so a key's first call both caches and
        // returns its hex.
        string Hex(string key) => derived.TryGetValue(key, out var h) ? h : derived[key] = Keys.DeriveHex(drawing.Namespace, key);
        // True means keep: the entry is kept when there is no inherited filter or the filter does
        // not skip it.
        bool Inherited(string key, object spec) => drawing.Inherited is null || !drawing.Inherited.Skip(key, spec);
        // A defaulted entry that still carries its default's own tables comes back as a catalogue
        // one, so the command and the write-back it schedules have to be skipped to match.
        var seedNamed = new Dictionary<string, bool>(StringComparer.Ordinal);
        // Only seed keys can match, and the answer is cached per key, so whichever spec and table
        // first reach a key decide it for every later call. A match also requires the key's hex to
        // be present in the given mirror table.
        bool InheritedSeed<T>(string key, object spec, Dictionary<string, T> table) => DefaultSections.IsSeed(key)
            && (seedNamed.TryGetValue(key, out var seed) ? seed : seedNamed[key] = DefaultSections.AsSeeded(key, spec) && table.ContainsKey(Hex(key)));
        var mirror = cache.Open();

        var materials = new Dictionary<string, MaterialSpec>(StringComparer.Ordinal);
        var sections = new Dictionary<string, SectionSpec>(StringComparer.Ordinal);
        var saidCases = new List<LoadCaseSpec>();
        var gridlines = new Dictionary<string, GridlineSpec>(StringComparer.Ordinal);
        var gridSeries = new Dictionary<string, GridSeriesSpec>(StringComparer.Ordinal);

        void AddMaterial(MaterialSpec m)
        {
            // TryAdd keeps the first spec for a key and silently ignores later duplicates.
            if (!InheritedSeed(m.Key, m, mirror.Materials) && Inherited(m.Key, m))
                materials.TryAdd(m.Key, m);
        }

        void AddSection(SectionSpec? s)
        {
            // A seeded default returns here, so its material is never collected through it either.
            if (s is null || InheritedSeed(s.Key, s, mirror.Sections)) return;
            if (Inherited(s.Key, s)) sections.TryAdd(s.Key, s);
            // The material is still collected when the inherited filter dropped the section
            // itself.
            if (s.Material is not null) AddMaterial(s.Material);
        }

        // Load cases are kept in arrival order, duplicates included.
        void AddCase(LoadCaseSpec c) => saidCases.Add(c);

        void AddGridline(GridlineSpec g)
        {
            gridlines.TryAdd(g.Key, g);
            // A series is recorded under its own key, and its first gridline wins.
            if (g.Series is not null) gridSeries.TryAdd(g.Series.Key, g.Series);
        }

        var generatedWarned = false;
        var o = new DiffOutcome();
        // The flag keeps the warning to one copy per call, however many generated members turn up.
        void WarnGenerated()
        {
            if (generatedWarned) return;
            generatedWarned = true;
            o.Warnings.Add("Generated members belong to the app: use them for loads and results, not in Members. They were left out. A moved or mirrored copy of one is a member of its own.");
        }

        var rows = new Dictionary<string, Row>(StringComparer.Ordinal);
        // && binds tighter than ||, so the mirror is only consulted for id-form keys.
        bool MemberSeen(MemberSpec member, string memberHex) =>
            rows.ContainsKey(memberHex) || EntityKey.IsId(member.Key) && mirror.Members.ContainsKey(memberHex);

        var onNode = new NodeSites(tol);
        void NoteOnNode(string node)
        {
            // Nodes with no known position are ignored.
            if (mirror.NodePositionM(node) is { } at) onNode.Add(at);
        }

        // The model's node positions, gathered on first use.
        var modelNodes = (NodeSites?)null;
        // The model's node set is built on the first call and reused afterwards.
        bool Stated(Vec3d p)
        {
            if (modelNodes is null)
            {
                modelNodes = new NodeSites(tol);
                foreach (var n in mirror.Nodes.Values)
                    modelNodes.Add(Mirror.PositionM(n));
            }
            return modelNodes.Has(p);
        }

        bool PointHome(PointLoadSpec l)
        {
            // Loads with extra parts, or with no single point, are never treated as standing on
            // their own.
            if (l.More is not null || l.Point is not { } p) return false;
            // The key is resolved in turn as a hex id, then as a part's base, then as a split
            // load's parent.
            var k = EntityKey.TryHex(l.Key, out var h) ? h
                : EntityKey.TryPart(l.Key, out var b, out _) ? b
                : LoadParts.TrySplitKey(l.Key, out var parent) ? parent : null;
            if (k is not null && mirror.FreePointLoads.ContainsKey(k)) return true;
            if (k is not null && mirror.NodeLoads.ContainsKey(k) && Stated(p)) return false;
            // Otherwise the load stands alone only if its point is not on a noted node.
            return !onNode.Has(p);
        }

        // The cached mapping is used only while its node still exists; "x:n" names node x itself;
        // anything else is resolved through its owner.
        string? NodeOf(Ep ep)
        {
            if (cache.EndpointNode.TryGetValue(ep.Ref, out var known) && mirror.Nodes.ContainsKey(known)) return known;
            if (ep.Ref.EndsWith(":n", StringComparison.Ordinal) && mirror.Nodes.ContainsKey(ep.Ref[..^2])) return ep.Ref[..^2];
            var found = NodeAt(ep.Ref);
            return found is not null && mirror.Nodes.ContainsKey(found) ? found : null;
        }

        string? NodeAt(string epRef)
        {
            // The split is at the last colon, so "m1:a" gives owner "m1" and part "a".
            var cut = epRef.LastIndexOf(':');
            var owner = epRef.Substring(0, cut);
            var part = epRef.Substring(cut + 1);
            switch (part)
            {
                case "a":
                case "b":
                    if (!mirror.Members.TryGetValue(owner, out var member) || Mirror.Ends(member) is not { } ends) return null;
                    return part == "a" ? ends.Item1 : ends.Item2;
                case "p":
                    if (mirror.Supports.TryGetValue(owner, out var support)) return NodeHex(support.Node);
                    // Supports take precedence over node loads, which take precedence over
                    // settlements, and the first node is used.
                    if (mirror.NodeLoads.TryGetValue(owner, out var load) && load.Nodes.Count > 0) return NodeHex(load.Nodes[0]);
                    if (mirror.Settlements.TryGetValue(owner, out var settlement) && settlement.Nodes.Count > 0) return NodeHex(settlement.Nodes[0]);
                    return null;
            }
            if (part.Length < 1) return null;
            if (part[0] == 'v')
            {
                if (!mirror.Surfaces.TryGetValue(owner, out var surface)) return null;
                var i = PartIndex(part);
                // Out-of-range vertex indices give null rather than throwing.
                return i >= 0 && i < surface.Vertices.Count ? NodeHex(surface.Vertices[i]) : null;
            }
            if (part[0] == 'c')
            {
                if (!mirror.Framings.TryGetValue(owner, out var framing)) return null;
                var i = PartIndex(part);
                return i >= 0 && i < framing.Corners.Count ? NodeHex(framing.Corners[i]) : null;
            }
            return null;
        }

        Vec3d? EndAt(string epRef, string n)
        {
            // Cached endpoint positions take precedence over cached node positions, which take
            // precedence over the mirror's own.
            if (cache.EndpointPos.TryGetValue(epRef, out var c)) return c.Pos;
            if (cache.Nodes.TryGetValue(n, out var nc)) return nc.Pos;
            return mirror.NodePositionM(n);
        }

        bool EndMatch(Ep ep, string n)
        {
            // A near-exact match is accepted first; otherwise the fallback compares in integer
            // millimetre form.
            if (EndAt(ep.Ref, n) is { } p && p.DistanceTo(ep.Pos) <= 1e-9) return true;
            // Structures work in metres and the workplane's own value is whatever last drifted
            // through the plane's millimetre frame, so a read-back position can sit
            // proportionally far from the drawing's own number: hold the documented 1 nm.
            if (mirror.Nodes.TryGetValue(n, out var node))
                return Wire.SameIntVec(node.Position, Wire.Mm(ep.Pos));
            return false;
        }

        var placeIds = new HashSet<string>(StringComparer.Ordinal);
        bool IsPlace(string node) => placeIds.Contains(node);

        var ownedLoadIds = new HashSet<string>(StringComparer.Ordinal);
        // An id counts as unowned only if neither this drawing's loads nor the last cached
        // entities claim it.
        bool Unowned(string id) => !ownedLoadIds.Contains(id) && !cache.LastEntities.ContainsKey(id);

        // The pairs match in either order, so (A,B) equals (B',A') when each point is within tol
        // of its partner.
        bool SameUnitMix((Vec3d, Vec3d) g, (Vec3d, Vec3d) h) =>
            Near(g.Item1, h.Item1) && Near(g.Item2, h.Item2) || Near(g.Item1, h.Item2) && Near(g.Item2, h.Item1);

        // The outcome is the one that WarnGenerated writes its warning into.
        return o;
    }
}
