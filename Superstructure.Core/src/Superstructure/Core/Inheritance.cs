using System;
using System.Collections.Generic;
using System.Linq;
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

// Tracks the elements an edited session's version inherits from its parent, so that a
// definition carries only what changed or was edited this session.
internal sealed class Inheritance
{
    private readonly Mirror? _parentRows;
    private readonly HashSet<string> _edited;
    /// <summary>
    /// The first spec recorded under a hex wins, because Add uses TryAdd; a section seen again
    /// under a member keeps its earlier entry.
    /// </summary>
    private readonly Dictionary<string, object> _originals = new(StringComparer.Ordinal);
    private readonly HashSet<string> _restated = new(StringComparer.Ordinal);
    private readonly HashSet<string> _changed = new(StringComparer.Ordinal);

    private Inheritance(VersionElements parent, Mirror? parentRows, IEnumerable<string> edited)
    {
        Error = parent.Error;
        _parentRows = parentRows;
        _edited = new(edited, StringComparer.Ordinal);
        foreach (var m in parent.Materials) Add(m.Key, m);
        foreach (var s in parent.Sections) AddSection(s);
        foreach (var m in parent.LineMembers) { Add(m.Key, m); AddSection(m.Section); }
        foreach (var s in parent.SurfaceMembers) { Add(s.Key, s); AddSection(s.Section); }
        foreach (var n in parent.Nodes) Add(n.Key, n);
        foreach (var s in parent.Supports) Add(s.Key, s);
        foreach (var e in parent.EdgeSupports) Add(e.Key, e);
        foreach (var load in parent.Loads)
            switch (load)
            {
                // A split point load compares against its whole load when it has one, so every
                // part maps to the same inherited spec.
                case PointLoadSpec p: Add((p.Whole ?? p).Key, p.Whole ?? p); Add(p.Case.Key, p.Case); break;
                case LineLoadSpec l: Add(l.Key, l); Add(l.Case.Key, l.Case); break;
                case SurfaceLineLoadSpec sl: Add(sl.Key, sl); Add(sl.Case.Key, sl.Case); break;
                case MemberPointLoadSpec mp: Add(mp.Key, mp); Add(mp.Case.Key, mp.Case); break;
                case AreaLoadSpec a: Add(a.Key, a); Add(a.Case.Key, a.Case); break;
                case SurfaceLoadSpec a: Add(a.Key, a); Add(a.Case.Key, a.Case); break;
                // Settlements follow the same rule as point loads: the whole spec stands for its
                // parts.
                case SettlementSpec st: Add((st.Whole ?? st).Key, st.Whole ?? st); Add(st.Case.Key, st.Case); break;
            }
        foreach (var c in parent.Cases) Add(c.Key, c);
    }

    // The parent's rows mirror when it has one; without it, membership falls back to the
    // inherited specs.
    public static Inheritance Of(ModelVersion parent, IEnumerable<string> edited) =>
        parent.Rows is VersionRows rows
            ? new(rows.Elements, rows.Snapshot, edited)
            : new(parent.Rows.Elements, null, edited);

    public string? Error { get; }

    // False when the spec is kept: it has no hex key, is a seeded default section, is new to
    // this version, differs from the inherited spec, or was edited this session. True otherwise.
    public bool Skip(string key, object spec)
    {
        // Keys without a hex form cannot be matched to the parent, so they are always sent in
        // full.
        if (!EntityKey.TryHex(key, out var hex) || DefaultSections.AsSeeded(key, spec)) return false;
        // A hex the parent never held is new to this version, so it is kept; of the inherited
        // elements only changed or edited ones pass.
        if (!_originals.TryGetValue(hex, out var original)) return false;
        if (!Same(spec, original))
        {
            // A changed element is both recorded for the next version's edit list and marked
            // restated, so Pins leaves its node alone.
            _changed.Add(hex);
            _restated.Add(hex);
            return false;
        }
        // An unchanged element is still sent when the session edited it, and counts as restated,
        // not changed.
        if (!_edited.Contains(hex)) return true;
        _restated.Add(hex);
        return false;
    }

    // Whether the inherited version holds the element: by its rows when there are any,
    // otherwise by its specs.
    public bool InParent(string hex) => _parentRows?.Holds(hex) ?? _originals.ContainsKey(hex);

    // The inherited load case under this key, if any.
    public LoadCaseSpec? Case(string hex) =>
        _originals.TryGetValue(hex, out var spec) ? spec as LoadCaseSpec : null;

    public Definition Filter(Definition def)
    {
        // Settings are carried over as they stand and are never filtered.
        var filtered = new Definition { Settings = def.Settings };
        filtered.Members.AddRange(def.Members.Where(m => !Skip(m.Key, m)));
        filtered.Nodes.AddRange(def.Nodes.Where(n => !Skip(n.Key, n)));
        filtered.Surfaces.AddRange(def.Surfaces.Where(s => !Skip(s.Key, s)));
        filtered.Supports.AddRange(def.Supports.Where(s => !Skip(s.Key, s)));
        filtered.EdgeSupports.AddRange(def.EdgeSupports.Where(e => !Skip(e.Key, e)));
        // Foundations, combinations, gravity, cutters, grids, masses, framings and blocks are
        // copied whole, with no key comparison.
        filtered.ElasticFoundations.AddRange(def.ElasticFoundations);
        filtered.Sections.AddRange(def.Sections.Where(s => !Skip(s.Key, s)));
        filtered.Materials.AddRange(def.Materials.Where(m => !Skip(m.Key, m)));
        filtered.Cases.AddRange(def.Cases.Where(c => !Skip(c.Key, c)));
        filtered.Combinations.AddRange(def.Combinations);
        filtered.PointLoads.AddRange(def.PointLoads.Where(l => !Skip(l.Key, l)));
        filtered.LineLoads.AddRange(def.LineLoads.Where(l => !Skip(l.Key, l)));
        filtered.SurfaceLineLoads.AddRange(def.SurfaceLineLoads.Where(l => !Skip(l.Key, l)));
        filtered.MemberPointLoads.AddRange(def.MemberPointLoads.Where(l => !Skip(l.Key, l)));
        filtered.AreaLoads.AddRange(def.AreaLoads.Where(l => !Skip(l.Key, l)));
        filtered.SurfaceLoads.AddRange(def.SurfaceLoads.Where(l => !Skip(l.Key, l)));
        filtered.Settlements.AddRange(def.Settlements.Where(l => !Skip(l.Key, l)));
        filtered.Gravity.AddRange(def.Gravity);
        filtered.VoidCutters.AddRange(def.VoidCutters);
        filtered.GridSeries.AddRange(def.GridSeries);
        filtered.Gridlines.AddRange(def.Gridlines);
        filtered.Masses.AddRange(def.Masses);
        filtered.Framings.AddRange(def.Framings);
        filtered.Blocks.AddRange(def.Blocks);
        return filtered;
    }

    // The branch's nodes the inherited version holds and this session did not restate,
    // in key order, with their positions.
    public IEnumerable<(string Hex, Vec3d Mm)> Pins(Mirror branch) =>
        branch.Nodes
            .Where(kv => InParent(kv.Key) && !_restated.Contains(kv.Key))
            .OrderBy(kv => kv.Key, StringComparer.Ordinal)
            .Select(kv => (kv.Key, Mirror.PositionM(kv.Value)))
            .ToList();

    // Drops the unclaimed entries the inherited version holds and records the changed keys
    // on the next version.
    public void Settle(DiffOutcome o)
    {
        // Unclaimed entries whose key the parent holds are inherited, not lost, so they leave the
        // list.
        o.Unclaimed.RemoveAll(x => InParent(x.Item2));
        // Sorted ordinally so the recorded edit list does not depend on hash set order.
        o.Next.Edited = [.. _changed.OrderBy(x => x, StringComparer.Ordinal)];
    }

    // Removes the cached rows and entities whose keys are object ids.
    public static BindingCache Strip(BindingCache c)
    {
        // The keys are collected into a list first because a dictionary cannot be changed while it
        // is being enumerated.
        foreach (var hex in c.LastRows.Where(kv => EntityKey.IsId(kv.Value.Key)).Select(kv => kv.Key).ToList())
            c.LastRows.Remove(hex);
        foreach (var hex in c.LastEntities.Where(kv => EntityKey.IsId(kv.Value)).Select(kv => kv.Key).ToList())
            c.LastEntities.Remove(hex);
        return c;
    }

    /// <summary>
    /// Arrival data is cleared on copies so a spec that only moved in from elsewhere still compares
    /// as the same.
    /// </summary>
    private static object Bare(object spec) => spec switch
    {
        MemberSpec m => m with { At = null },
        SurfaceSpec s => s with { At = null },
        NodeSpec n => n with { At = null },
        SupportSpec s => s with { At = null },
        EdgeSupportSpec e => e with { At = null },
        _ => spec
    };

    // Compares the specs without their arrival information.
    private static bool Same(object spec, object original) => SpecJson.Same(Bare(spec), Bare(original));

    private void Add(string key, object spec)
    {
        if (EntityKey.TryHex(key, out var hex)) _originals.TryAdd(hex, spec);
    }

    // Records a section and its material; a missing section adds nothing.
    private void AddSection(SectionSpec? s)
    {
        if (s is null) return;
        Add(s.Key, s);
        if (s.Material is not null) Add(s.Material.Key, s.Material);
    }
}
