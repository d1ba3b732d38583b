/*
 * Builds a new Definition from a plan in a fixed order. Block rows are expanded first, and their
 * output is appended after the plan's own items. Members, nodes, surfaces and supports then pass
 * through ResolveKeyed, which assigns keys and drops repeats. The keyless members and surfaces are
 * indexed so that FindMember and FindSurface can re-point the loads and links that follow. Those
 * lookups only work because members and surfaces are resolved first. Every problem is appended to
 * the shared warnings list rather than thrown, and the offending item is left out.
 */
using Superstructure.Contracts;

namespace Superstructure.Core;

// Resolve what a plan arrived with. Every element with no key takes the key its arrival
// gives for its kind. Loads, edge supports and elastic foundations that point at a member
// or surface with no key are re-pointed at the element that arrived in its place.
internal static class Arrivals
{
    internal static string NotArrived(string what) => "is on a " + what + " that did not reach Model's Members; left out.";
    /// <summary>
    /// Used when two or more keyless elements arrived at the same vertex place. For example, count
    /// 2 yields "one of 2 line members".
    /// </summary>
    internal static string Ambiguous(string what, int count) => "is on one of " + count + " " + what + "s that reached Model's Members at the same place; wire it through the same transform as its " + what + ". Left out.";

    public static Definition Resolve(Definition def, List<string> warnings)
    {
        var resolved = new Definition { Settings = def.Settings };

        // The block instances and the lines, surfaces, loads and framings they produce are
        // concatenated after the plan's own lists. When keys collide, the plan's own item is the
        // one kept.
        var blocks = BlockRows.Resolve(def, warnings);
        foreach (var block in blocks.Instances)
            resolved.Blocks.Add(block);

        // These hold only pairs whose original had an empty key, because the keep callbacks filter
        // on that. Keyed references never need a lookup.
        var arrivedMembers = new List<(MemberSpec From, MemberSpec To)>();
        var arrivedSurfaces = new List<(SurfaceSpec From, SurfaceSpec To)>();
        resolved.Members.AddRange(ResolveKeyed(def.Members.Concat(blocks.Lines), "member", "line member", m => m.Key, m => m.At,
            (m, k) => m with { Key = k },
            (from, to) => { if (from.Key.Length == 0) arrivedMembers.Add((from, to)); }));
        resolved.Nodes.AddRange(ResolveKeyed(def.Nodes, "node", "node", n => n.Key, n => n.At, (n, k) => n with { Key = k }));
        resolved.Surfaces.AddRange(ResolveKeyed(def.Surfaces.Concat(blocks.Surfaces), "surface", "surface member", s => s.Key, s => s.At,
            (s, k) => s with { Key = k },
            (from, to) => { if (from.Key.Length == 0) arrivedSurfaces.Add((from, to)); }));
        resolved.Supports.AddRange(ResolveKeyed(def.Supports, "support", "support", s => s.Key, s => s.At, (s, k) => s with { Key = k }));

        var membersByRecord = new Dictionary<MemberSpec, MemberSpec>();
        var membersByPlace = new Dictionary<string, List<MemberSpec>>(StringComparer.Ordinal);
        foreach (var (from, to) in arrivedMembers)
        {
            // The record key clears At, so a load that references the member as it appeared before
            // arrival still matches. TryAdd keeps the first pairing when two records are equal.
            membersByRecord.TryAdd(@from with { At = null }, to);
            // Every keyless arrival at one place is collected, so a lookup by place can tell a
            // unique match from an ambiguous one.
            var place = Place(from.Vertices);
            if (!membersByPlace.TryGetValue(place, out var placed)) membersByPlace[place] = placed = [];
            placed.Add(to);
        }
        var surfacesByRecord = new Dictionary<SurfaceSpec, SurfaceSpec>();
        var surfacesByPlace = new Dictionary<string, List<SurfaceSpec>>(StringComparer.Ordinal);
        foreach (var (from, to) in arrivedSurfaces)
        {
            surfacesByRecord.TryAdd(@from with { At = null }, to);
            var place = Place(from.Vertices);
            if (!surfacesByPlace.TryGetValue(place, out var placed)) surfacesByPlace[place] = placed = [];
            placed.Add(to);
        }

        foreach (var load in ResolveLoads(def.LineLoads.Concat(blocks.LineLoads), "lineload", "line load", l => l.Key,
                                l => l.At, (l, k) => l with { Key = k }))
        {
            // This default message survives when load.Member is null, because the &&
            // short-circuits and FindMember is never called to replace it.
            var why = NotArrived("line member");
            if (load.Member is { } at && FindMember(at, out why) is { } to) resolved.LineLoads.Add(load with { Member = to });
            else warnings.Add("Line load \"" + load.Key + "\" " + why);
        }
        foreach (var load in ResolveLoads(def.MemberPointLoads.Concat(blocks.MemberPointLoads), "memberpointload",
                                "member point load", l => l.Key, l => l.At, (l, k) => l with { Key = k }))
        {
            var why = NotArrived("line member");
            if (load.Member is { } at && FindMember(at, out why) is { } to) resolved.MemberPointLoads.Add(load with { Member = to });
            else warnings.Add("Member point load \"" + load.Key + "\" " + why);
        }

        foreach (var link in ResolveKeyed(def.EdgeSupports, "edgesupport", "edge support", e => e.Key, e => e.At,
                                 (e, k) => e with { Key = k }))
        {
            // Edge supports are keyed and deduplicated before their surface is looked up, so a
            // dropped duplicate never produces a second warning.
            if (FindSurface(link.Surface, out var why) is { } target) resolved.EdgeSupports.Add(link with { Surface = target });
            else warnings.Add("Edge support \"" + link.Key + "\" " + why);
        }
        // Elastic foundations have no key resolution or duplicate check, which is why their
        // warning names no key.
        foreach (var found in def.ElasticFoundations)
        {
            if (FindSurface(found.Surface, out var why) is { } target) resolved.ElasticFoundations.Add(found with { Surface = target });
            else warnings.Add("An elastic foundation " + why);
        }
        foreach (var load in ResolveLoads(def.SurfaceLoads.Concat(blocks.SurfaceLoads), "surfaceload", "area load on a surface member", l => l.Key, l => l.At, (l, k) => l with { Key = k }))
        {
            var why = NotArrived("surface member");
            if (load.Surface is { } at && FindSurface(at, out why) is { } to) resolved.SurfaceLoads.Add(load with { Surface = to });
            else warnings.Add("Area load \"" + load.Key + "\" " + why);
        }

        // These collections carry over unchanged; none of them has an arrival key to resolve.
        resolved.Sections.AddRange(def.Sections);
        resolved.Materials.AddRange(def.Materials);
        resolved.Cases.AddRange(def.Cases);
        resolved.Combinations.AddRange(def.Combinations);
        // These loads get keys but point at nothing to re-point. Because they use ResolveLoads,
        // repeated keys are not dropped here.
        resolved.PointLoads.AddRange(ResolveLoads(def.PointLoads, "pointload", "point load", l => l.Key, l => l.At, (l, k) => l with { Key = k }));
        resolved.AreaLoads.AddRange(ResolveLoads(def.AreaLoads, "areaload", "area load", l => l.Key, l => l.At, (l, k) => l with { Key = k }));
        resolved.SurfaceLineLoads.AddRange(ResolveLoads(def.SurfaceLineLoads, "surfacelineload", "free line load", l => l.Key, l => l.At, (l, k) => l with { Key = k }));
        resolved.Settlements.AddRange(ResolveLoads(def.Settlements, "settlement", "settlement", l => l.Key, l => l.At, (l, k) => l with { Key = k }));
        resolved.Gravity.AddRange(def.Gravity);
        resolved.VoidCutters.AddRange(ResolveKeyed(def.VoidCutters, "voidcutter", "void cutter", v => v.Key, v => v.At, (v, k) => v with { Key = k }));
        resolved.Masses.AddRange(ResolveKeyed(def.Masses, "mass", "mass", m => m.Key, m => m.At, (m, k) => m with { Key = k }));
        resolved.Framings.AddRange(ResolveKeyed(def.Framings.Concat(blocks.Framings), "framing", "framing", f => f.Key, f => f.At, (f, k) => f with { Key = k }));
        resolved.GridSeries.AddRange(def.GridSeries);
        resolved.Gridlines.AddRange(def.Gridlines);
        return resolved;

        // Lookup order: a keyed reference is returned as given; then an exact record match with At
        // ignored; then the exact vertex place. Zero candidates at the place gives NotArrived, and
        // more than one gives Ambiguous. For example, if two keyless members arrived on the same
        // vertices and the reference differs from both records, the result is null with "one of 2
        // line members".
        MemberSpec? FindMember(MemberSpec m, out string why)
        {
            why = "";
            if (m.Key.Length > 0) return m;
            if (membersByRecord.TryGetValue(m with { At = null }, out var paired)) return paired;
            if (!membersByPlace.TryGetValue(Place(m.Vertices), out var placed)) { why = NotArrived("line member"); return null; }
            if (placed.Count > 1) { why = Ambiguous("line member", placed.Count); return null; }
            return placed[0];
        }

        // Same order as FindMember, applied to the surface indexes.
        SurfaceSpec? FindSurface(SurfaceSpec s, out string why)
        {
            why = "";
            if (s.Key.Length > 0) return s;
            if (surfacesByRecord.TryGetValue(s with { At = null }, out var paired)) return paired;
            if (!surfacesByPlace.TryGetValue(Place(s.Vertices), out var placed)) { why = NotArrived("surface member"); return null; }
            if (placed.Count > 1) { why = Ambiguous("surface member", placed.Count); return null; }
            return placed[0];
        }

        // index counts every input item, including the ones dropped, so the "item N" in a warning
        // is the position in the combined input. The first item with a given key wins under
        // ordinal comparison.
        List<T> ResolveKeyed<T>(System.Collections.Generic.IEnumerable<T> items, string kind, string what,
            Func<T, string> key, Func<T, Arrival?> at, Func<T, string, T> withKey, Action<T, T>? keep = null) where T : class
        {
            var seen = new HashSet<string>(StringComparer.Ordinal);
            var resolvedItems = new List<T>();
            int index = 0;
            foreach (var item in items)
            {
                var k = key(item);
                var self = item;
                if (k.Length == 0)
                {
                    if (at(item) is not { } arrival)
                    {
                        // The article depends only on the lowercase first letter of what, so what
                        // must not be empty.
                        warnings.Add(("aeiou".Contains(what[0]) ? "An" : "A") + " " + what + " (item " + index + ") has no key and did not say where it arrived; left out.");
                        index++;
                        continue;
                    }
                    k = arrival.Key(kind);
                    self = withKey(item, k);
                }
                if (!seen.Add(k))
                {
                    warnings.Add("The same " + what + " arrived twice (item " + index + "): used once.");
                    index++;
                    continue;
                }
                // keep receives the original keyless item, not the keyed copy, so the record index
                // is built from the form that loads still reference.
                keep?.Invoke(item, self);
                resolvedItems.Add(self);
                index++;
            }
            return resolvedItems;
        }

        // This is a lazy iterator, so its warnings appear only while it is enumerated; every
        // caller enumerates it at once. Unlike ResolveKeyed, it never checks for repeated keys.
        System.Collections.Generic.IEnumerable<T> ResolveLoads<T>(System.Collections.Generic.IEnumerable<T> loads, string kind, string what,
            Func<T, string> key, Func<T, Arrival?> at, Func<T, string, T> withKey) where T : class
        {
            int index = 0;
            foreach (var load in loads)
            {
                if (key(load).Length > 0) yield return load;
                else if (at(load) is { } arrival) yield return withKey(load, arrival.Key(kind));
                else warnings.Add(("aeiou".Contains(what[0]) ? "An" : "A") + " " + what + " (item " + index + ") has no key and did not say where it arrived; left out.");
                index++;
            }
        }
    }

    /// <summary>
    /// Vertices must match exactly under Vec3d.Exact to share a place; the resulting string is
    /// compared ordinally.
    /// </summary>
    static string Place(System.Collections.Generic.IReadOnlyList<Vec3d> vertices) => Vec3d.Exact(vertices);
}
