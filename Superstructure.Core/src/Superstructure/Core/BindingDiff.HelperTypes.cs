/*
 * Helpers for a diff that turns spec entities into model commands and then records what landed.
 * They look up member ends from the cache or the mirror, and resolve spec keys against the
 * produced set and the mirror. They also queue removal commands for definitions, loads and
 * properties that were not produced this run. Land runs after a submit: it maps placeholder nodes
 * to placed nodes and fills the next cache with endpoints, member rows and kept entities,
 * collecting warnings along the way. The small classes hold captured state for predicates and
 * lookups. NodeSites is a grid index of node positions for tolerance checks.
 */
using Google.Protobuf;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

internal static partial class BindingDiff
{
    /// <summary>
    /// RemoveLoads compares a produced load's recorded family with the family of the table being
    /// scanned.
    /// </summary>
    private enum LoadFamily { Node, Member, MemberPoint, Surface, Area, SurfaceLine, Settlement, FreePoint, FreeLine }

    private sealed partial class so
    {
        /// <summary>
        /// Returns positions only when the member's last row and both of its end nodes are in the
        /// cache; any miss gives null.
        /// </summary>
        public (Vec3d, Vec3d)? CachedEnds(string v) => cache.LastRows.TryGetValue(v, out var r) && cache.Nodes.TryGetValue(r.A, out var a) && cache.Nodes.TryGetValue(r.B, out var b) ? (a.Pos, b.Pos) : null;

        /// <summary>
        /// Mirror.Ends must yield a pair, and both node positions must resolve; otherwise the
        /// result is null.
        /// </summary>
        public (Vec3d, Vec3d)? MirrorEnds(string v) => mirror.Members.TryGetValue(v, out var m) && Mirror.Ends(m) is (var a, var b)
            && mirror.NodePositionM(a) is { } pa && mirror.NodePositionM(b) is { } pb ? (pa, pb) : null;

        /// <summary>
        /// A member missing from the mirror counts as changed, so members that are new to the model
        /// always count as changed.
        /// </summary>
        public bool IsChanged(string u) => changed.Contains(u) || !mirror.Members.ContainsKey(u);
        public LoadCombinationTerm Term(CombinationTerm t) => new() { LoadCase = Wire.Id(caa(t.Case.Key)), Factor = t.Factor };
        public bool IsUnproducedSeedGrid(string u) => blank && Keys.IsSeedGrid(u) && !produced.Contains(u);
        /// <summary>
        /// Returns c with Z raised by tol; for example, Z 3.0 with tol 0.001 gives 3.001.
        /// </summary>
        public Vec3d Raised(Vec3d c) { var r = c; r.Z = c.Z + tol; return r; }
        public string GridKey(GridlineSpec l) => caa(l.Key);
        public string PrismProblem(Prism p) => Prisms.Problem(p, tol);
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a row is kept if it is in rows, or if the
        /// member key is an id and the mirror holds that row.
        /// </summary>
        public IReadOnlyList<string> MemberRows(MemberSpec m) => Superstructure.Contracts.LineGeometry.Rows(m).Select(r => caa(r.Key)).Where(h => rows.ContainsKey(h) || Superstructure.Contracts.EntityKey.IsId(m.Key) && mirror.Members.ContainsKey(h)).ToList();
        public string RowKey(MemberRow r) => caa(r.Key);
        /// <summary>
        /// Gives the key when the surface was built this run, or when the spec key is an id already
        /// in the mirror; otherwise null.
        /// </summary>
        public string? SurfaceKey(SurfaceSpec s) => surfaceNodes.ContainsKey(caa(s.Key)) || (Superstructure.Contracts.EntityKey.IsId(s.Key) && mirror.Surfaces.ContainsKey(caa(s.Key))) ? caa(s.Key) : null;
        public string? FramingKey(FramingSpec f) => produced.Contains(caa(f.Key)) || (Superstructure.Contracts.EntityKey.IsId(f.Key) && mirror.Framings.ContainsKey(caa(f.Key))) ? caa(f.Key) : null;

        /// <summary>
        /// Skips keys produced this run and keys Keys.IsOurs rejects. A remaining key with a name
        /// from the last run gets a remove command; one without a name is reported as unclaimed.
        /// </summary>
        public void RemoveDefinitions<T>(Dictionary<string, T> table, string kind, Func<string, Belnoto.Model.V1.Command> remove, List<Belnoto.Model.V1.Command> into)
        {
            foreach (var protocol in table.Keys)
            {
                if (produced.Contains(protocol) || !Keys.IsOurs(protocol))
                {
                    continue;
                }
                if (cache.LastEntities.TryGetValue(protocol, out var name))
                {
                    into.Add(remove(protocol));
                    // The same name fills both slots; Land reads Key back into LastEntities and
                    // Def into the kept warning.
                    removing[protocol] = (kind, name, name);
                    o.Removed++;
                }
                else
                {
                    o.Unclaimed.Add((kind, protocol));
                }
            }
        }

        /// <summary>
        /// Tries each distinct series in turn. An empty series uses global X and Y, and a series
        /// with no frame is skipped. The first series that has both a matching horizontal and
        /// non-horizontal line returns their texts.
        /// </summary>
        public (string, string)? PlanLabels(Vec3d p)
        {
            foreach (var series in planLines.Select(l => l.SeriesKey).Distinct())
            {
                double lx = p.X, ly = p.Y;
                if (series.Length > 0)
                {
                    if (!seriesFrames.TryGetValue(series, out var f)) { continue; }
                    (lx, ly) = f.Local(p);
                }
                // Within tol: with tol 0.01, lx 6.004 matches a line at 6.0. When nothing matches,
                // the default entry's Text is null, so the test below fails.
                var a = planLines.FirstOrDefault(l => l.SeriesKey == series && l.Horizontal && Math.Abs(l.At - lx) <= tol);
                var d = planLines.FirstOrDefault(l => l.SeriesKey == series && !l.Horizontal && Math.Abs(l.At - ly) <= tol);
                if (a.Text is { } x && d.Text is { } y) { return (x, y); }
            }
            return null;
        }

        /// <summary>
        /// A preset is added only when no explicit constraints were given.
        /// </summary>
        public void AddSupportPreset(string u, DofConstraints6? given, SupportFixity fixity)
        {
            if (given is null)
            {
                o.Rules.SupportPresets.Add(new() { Support = Wire.Id(u), Preset = Wire.Preset(fixity) });
            }
        }

        /// <summary>
        /// With an AppId, only the mirror is consulted, and a miss gives null. Otherwise nodes
        /// built this run come first, then the mirror when the key is an id.
        /// </summary>
        public (string, int)? SurfaceVertexCount(SurfaceSpec s) => s.AppId is { } app ? mirror.Surfaces.TryGetValue(app, out var b) ? (app, b.Vertices.Count) : null
            : surfaceNodes.TryGetValue(caa(s.Key), out var k)
            ? (caa(s.Key), k.Count) : Superstructure.Contracts.EntityKey.IsId(s.Key) && mirror.Surfaces.TryGetValue(caa(s.Key), out var h)
            ? (caa(s.Key), h.Vertices.Count) : null;

        /// <summary>
        /// The given node comes first. Then come nodes for refs u:p1 to u:pN, where N is the count
        /// of more, skipping missing refs and repeats; two extra points look up u:p1 and u:p2.
        /// </summary>
        public List<Belnoto.Model.V1.Uuid> NodeIds(string u, string node, IReadOnlyList<Vec3d>? more)
        {
            var nodes = new List<string> { node };
            for (var k = 0; k < (more?.Count ?? 0); k++)
            {
                if (refNode.TryGetValue($"{u}:p{k + 1}", out var n) && !nodes.Contains(n))
                {
                    nodes.Add(n);
                }
            }
            return nodes.Select(Wire.Id).ToList();
        }

        /// <summary>
        /// A produced load is in the table when no family was recorded or the family matches. A
        /// produced load recorded under another family is stale here and is removed even without a
        /// name from the last run. Moved loads are never removed.
        /// </summary>
        public void RemoveLoads<T>(Dictionary<string, T> table, LoadFamily tableFamily, string kind, Func<string, Belnoto.Model.V1.Command> remove)
        {
            foreach (var protocol in table.Keys)
            {
                bool inTable = produced.Contains(protocol) && (!producedIn.TryGetValue(protocol, out var f) || f == tableFamily),
                    byValue = produced.Contains(protocol) && !inTable;
                if (!inTable && (byValue || Keys.IsOurs(protocol)) && !movedLoads.Contains(protocol))
                {
                    if (byValue || cache.LastEntities.ContainsKey(protocol))
                    {
                        removeLoads.Add(remove(protocol));
                        o.Removed++;
                    }
                    else
                    {
                        o.Unclaimed.Add((kind, protocol));
                    }
                }
            }
        }

        /// <summary>
        /// Like RemoveDefinitions, but the removing entry pairs the body's current name with the
        /// name from the last run.
        /// </summary>
        public void RemoveProps<T>(Dictionary<string, T> table, string kind, Func<T, string> name, Func<string, Belnoto.Model.V1.Command> remove)
        {
            foreach ((var protocol, var body) in table)
            {
                if (produced.Contains(protocol) || !Keys.IsOurs(protocol))
                {
                    continue;
                }
                if (!cache.LastEntities.TryGetValue(protocol, out var prev))
                {
                    o.Unclaimed.Add((kind, protocol));
                    continue;
                }
                removeProps.Add(remove(protocol));
                removing[protocol] = (kind, name(body), prev);
                o.Removed++;
            }
        }
        public bool IsResolved(string v) => !caq(v);

        public bool SkipRemoval(Belnoto.Model.V1.Command c) => RemovesKept(c);
        /// <summary>
        /// True for removals of ids that an earlier landing recorded as kept, which lets
        /// SkipRemoval drop them.
        /// </summary>
        public bool RemovesKept(Belnoto.Model.V1.Command c)
        {
            var p = BindingDiff.RemovedId(c);
            return p is not null && cache.Kept.Contains(p);
        }

        public void Land(SubmitToBranchDone? done, Mirror landed)
        {
            // Hex place id to hex node id; empty when done is null, so every placeholder then
            // resolves to null.
            var placed = new Dictionary<string, string>(StringComparer.Ordinal);
            if (done is { } d)
            {
                foreach (var p in d.Placed)
                {
                    placed[Keys.Hex(p.Place.Value)] = Keys.Hex(p.Node.Value);
                }
            }
            foreach (var ep in eps)
            {
                // Ids for which caq holds go through placed, and others pass unchanged; an
                // unplaced id gives null and the endpoint is skipped.
                string on(string n) => caq(n) ? placed.GetValueOrDefault(n) : n;
                var node = on(refNode[ep.Ref]);
                // Only endpoints whose node exists in the landed mirror are recorded.
                if (node is not null && landed.Nodes.ContainsKey(node))
                {
                    next.EndpointNode[ep.Ref] = node;
                    if (!next.Nodes.TryGetValue(node, out var n))
                    {
                        // The first endpoint on a node sets its entry. A node not in the cache
                        // gets the next order number. A known node at the same position is reused,
                        // and a moved one keeps its old order.
                        next.Nodes[node] = n = !cache.Nodes.TryGetValue(node, out var known)
                            ? new CachedNode { Pos = ep.Pos, Order = next.OrderSeq++ }
                            : known.Pos == ep.Pos ? known : new CachedNode { Pos = ep.Pos, Order = known.Order };
                    }
                    // A later endpoint on the same node at another position stores its own
                    // position, reusing the cached entry when that position is unchanged.
                    if (n.Pos != ep.Pos)
                    {
                        next.EndpointPos[ep.Ref] = cache.EndpointPos.TryGetValue(ep.Ref, out var p) && p.Pos == ep.Pos ? p : new CachedNode { Pos = ep.Pos };
                    }
                }
            }
            // Keeps the order counter at least at the previous cache's value, so earlier orders
            // are not handed out again.
            if (next.OrderSeq < cache.OrderSeq) { next.OrderSeq = cache.OrderSeq; }
            // A member whose ends came to one node is left out.
            var left = done is not null ? done.LeftOut.Select(id => Keys.Hex(id.Value)).ToHashSet(StringComparer.Ordinal) : [];
            // A left-out row gets a warning and no LastRows entry. Any other row whose landed
            // member has ends is recorded, with an empty section hex when the member has none.
            foreach ((var u, var r) in rows)
            {
                if (left.Contains(u))
                {
                    o.Warnings.Add($"Member {r.Key}: its two ends came to one node (within the model's snap tolerance), so the app left it out. If it was in the model, it is removed with its loads.");
                }
                else if (landed.Members.TryGetValue(u, out var m) && Mirror.Ends(m) is (var a, var e))
                {
                    next.LastRows[u] = new CachedMember { Key = r.Key, A = a, B = e, Section = Keys.Hex(m.Section?.Value ?? ByteString.Empty) };
                }
            }
            // Left-out ids that are not member rows lose their name. A warning is given only when
            // a name existed, and its wording depends on which refs table holds the id.
            foreach (var u in left)
            {
                if (!rows.ContainsKey(u) && next.LastEntities.Remove(u, out var name))
                {
                    o.Warnings.Add(surfaceRefs.ContainsKey(u)
                        ? $"Surface \"{name}\": two of its corners came to one node, so the app left it out. If it was in the model, it is removed with its loads and edge supports."
                        : framingRefs.ContainsKey(u)
                        ? $"Framing \"{name}\": two of its corners came to one node, so the app left it out. If it was in the model, it is removed."
                        : $"\"{name}\" is on an object the app left out; left out with it.");
                }
            }
            if (done is not null)
            {
                // A kept id that was queued for removal gets its old name back, joins Kept, and is
                // stamped with the landed version.
                foreach (var k in done.Kept)
                {
                    var u = Keys.Hex(k.Value);
                    if (removing.TryGetValue(u, out var prev))
                    {
                        next.LastEntities[u] = prev.Key;
                        next.Kept.Add(u);
                        next.KeptAt = landed.Version;
                        o.Warnings.Add($"The {prev.Kind} \"{prev.Def}\" left the definition, but the model still uses it: kept.");
                    }
                }
            }
            if (done is not null)
            {
                o.Warnings.AddRange(done.Notes);
            }
            // Keys use the ordered endpoint pair, so (n2,n1) and (n1,n2) both become (n1,n2). The
            // first member holds the slot, and each later twin warns against it.
            var byGeom = new Dictionary<(string, string), string>();
            foreach (var m in next.LastRows.Values)
            {
                var key = string.CompareOrdinal(m.A, m.B) <= 0 ? (m.A, m.B) : (m.B, m.A);
                if (byGeom.TryGetValue(key, out var twin))
                {
                    o.Warnings.Add($"Members {twin} and {m.Key} have the same geometry: two overlapping members.");
                }
                else
                {
                    byGeom[key] = m.Key;
                }
            }
            var supported = landed.Supports.Values.Select(s => Keys.Hex(s.Node.Value)).ToHashSet(StringComparer.Ordinal);
            foreach ((var u, var g) in settlementRefs)
            {
                // Only the first settlement node is checked; settlements with no nodes are
                // skipped.
                if (landed.Settlements.TryGetValue(u, out var c) && c.Nodes.Count > 0 && !supported.Contains(Keys.Hex(c.Nodes[0].Value)))
                {
                    o.Warnings.Add($"Settlement \"{g.Key}\" is at a node with no support; the app applies a settlement only where a support fixes that freedom.");
                }
            }
            // When inherited is set, Inheritance.Strip runs on the next cache last, after every
            // entry above is written.
            if (inherited is not null)
            {
                Inheritance.Strip(next);
            }
        }

        /// <summary>
        /// Same resolution as on in Land, but it reads the map from a Placement.
        /// </summary>
        public string Resolve(string n, ref Placement a) => caq(n) ? a.placed.GetValueOrDefault(n) : n;
    }

    private struct Placement { public Dictionary<string, string> placed; }

    private struct RowCommands { public IReadOnlyList<(string, string)> rows; public List<Belnoto.Model.V1.Command> cmds; }

    private sealed class MemberLoadFilter
    {
        public string member;
        public so owner;
        /// <summary>
        /// Matches loads on this member whose key owner.cav accepts.
        /// </summary>
        public bool Matches(KeyValuePair<string, Belnoto.Model.V1.MemberLoad> kv) => Keys.Hex(kv.Value.Member.Value) == member && owner.cav(kv.Key);
    }

    private sealed class SurfaceCorners
    {
        public string u;
        public SurfaceSpec s;
        public so owner;
        /// <summary>
        /// The refNode indexer throws when the corner ref u:vk is absent.
        /// </summary>
        public string CornerNode(int k) => owner.refNode[$"{u}:v{k}"];
    }

    private sealed class SurfaceOpenings
    {
        public Belnoto.Model.V1.SurfaceMember? haveOffset;
        public SurfaceCorners corners;
        /// <summary>
        /// Opening k is elliptical when its index is listed in EllipseOpenings, and it draws on
        /// haveOffset's openings when that is present.
        /// </summary>
        public Belnoto.Model.V1.Opening OpeningAt(IReadOnlyList<Vec3d> ring, int k) => Wire.Opening(ring, corners.s.EllipseOpenings.Contains(k), haveOffset?.Openings);
    }

    private sealed class ExcludedFilter
    {
        public HashSet<string> excluded;
        /// <summary>
        /// Keeps entries whose tag is not in excluded.
        /// </summary>
        public bool Keeps((string T, double Z) l) => !excluded.Contains(l.T);
    }

    private sealed class SamePrism
    {
        public Belnoto.Model.V1.VolumePrism prism;
        public bool Matches(Belnoto.Model.V1.VolumePrism p) => Wire.SameUuid(p.Id, prism.Id);
    }

    private sealed class FramingCorners
    {
        public string u;
        public so owner;
        public string CornerNode(int k) => owner.refNode[$"{u}:c{k}"];
    }

    /// <summary>
    /// Derive builds a hex id from ns and a key.
    /// </summary>
    private sealed class DerivedKeys
    {
        public Guid ns;
        public BindingCache cache;
        public string Derive(string key) => Keys.DeriveHex(ns, key);
        /// <summary>
        /// Each key whose derived id already exists in the table is recorded in LastEntities under
        /// that key. This lets later removal passes treat it as claimed rather than unclaimed.
        /// </summary>
        public void Claim<T>(Dictionary<string, T> table, IEnumerable<string> keys)
        {
            foreach (var k in keys)
            {
                var guess = Derive(k);
                if (table.ContainsKey(guess))
                {
                    cache.LastEntities[guess] = k;
                }
            }
        }
    }

    private sealed class MemberRowFilter
    {
        public MemberSpec m;
        public BindingDiff.so owner;
        /// <summary>
        /// Same predicate as MemberRows, with the same precedence.
        /// </summary>
        public bool Keeps(string h) => owner.rows.ContainsKey(h) || Superstructure.Contracts.EntityKey.IsId(m.Key) && owner.mirror.Members.ContainsKey(h);
    }
}

/// <summary>The nodes already in a model, indexed in cells.</summary>
internal sealed class NodeSites
{
    /// <summary>
    /// The cell is at least 1e-6, so a zero tol does not divide by zero.
    /// </summary>
    private readonly double _tol, _cell;
    private readonly Dictionary<(long, long, long), List<Vec3d>> _cells = [];

    public NodeSites(double tol) { _tol = tol; _cell = Math.Max(tol, 1e-6); }

    /// <summary>
    /// Floor, not truncation: with a cell of 0.01, x 0.025 goes to 2 and x -0.005 goes to -1.
    /// </summary>
    private (long, long, long) Cell(Vec3d p) => ((long)Math.Floor(p.X / _cell), (long)Math.Floor(p.Y / _cell), (long)Math.Floor(p.Z / _cell));

    public void Add(Vec3d p)
    {
        if (!_cells.TryGetValue(Cell(p), out var list)) { _cells[Cell(p)] = list = []; }
        list.Add(p);
    }

    /// <summary>
    /// Scans the 27 surrounding cells. Since the cell is at least tol, any point within tol differs
    /// by at most one cell index on each axis.
    /// </summary>
    public bool Has(Vec3d p)
    {
        (long cx, long cy, long cz) = Cell(p);
        for (long x = -1; x <= 1; x++)
            for (long y = -1; y <= 1; y++)
                for (long z = -1; z <= 1; z++)
                    if (_cells.TryGetValue((cx + x, cy + y, cz + z), out var list))
                        foreach (var q in list)
                        {
                            if (q.DistanceTo(p) <= _tol) { return true; }
                        }
        return false;
    }
}
