namespace Superstructure.Contracts;

using System.Text.Json;

/// <summary>
/// Where the objects in a model came from. Models are built from outputs of
/// other models; the origin records which one and which revision of it. The
/// model says what was computed, the origin says where the inputs stood.
/// </summary>
public static class Lineage
{
    /// <summary>Every version a model was built on. Usually one.</summary>
    public static IEnumerable<ModelVersion> Origins(Definition def)
    {
        // Versions are kept distinct by reference here, so two equal versions held as separate
        // objects both appear; Parent folds them by SameAs afterwards.
        var seen = new List<ModelVersion>();
        Walk(def, (_, v) =>
        {
            if (v != null && !seen.Any(s => ReferenceEquals(s, v))) seen.Add(v);
        });
        return seen;
    }

    /// <summary>
    /// Every element paired with the version it came from, whether it carries
    /// the version or records it by its id and where it stands. Walked once,
    /// on demand, because lineage is a question asked when working has stopped,
    /// not checked on every compose.
    /// </summary>
    private static void Walk(Definition def, Action<string, ModelVersion?> visit)
    {
        // The model's own BuiltOn is visited under an empty key, so it counts as an origin without
        // naming any element.
        if (def.BuiltOn != null) visit("", def.BuiltOn);
        foreach (var m in def.Members) VisitMember(m);
        foreach (var s in def.Surfaces) VisitSurface(s);
        foreach (var n in def.Nodes) { visit(n.Key, n.Origin); }
        foreach (var s in def.Supports) { visit(s.Key, s.Origin); }
        foreach (var s in def.EdgeSupports) { visit(s.Key, s.Origin); VisitSurface(s.Surface); }
        foreach (var f in def.ElasticFoundations) { visit(f.Key, f.Origin); VisitSurface(f.Surface); }
        foreach (var s in def.Sections) VisitSection(s);
        foreach (var m in def.Materials) VisitMaterial(m);
        foreach (var c in def.Cases) VisitCase(c);
        foreach (var c in def.Combinations) { visit(c.Key, c.Origin); foreach (var lc in c.Cases) VisitCase(lc); }
        foreach (var l in def.PointLoads) { visit(l.Key, l.Origin); VisitCase(l.Case); }
        foreach (var l in def.LineLoads) { visit(l.Key, l.Origin); VisitCase(l.Case); if (l.Member != null) VisitMember(l.Member); }
        foreach (var l in def.SurfaceLineLoads) { visit(l.Key, l.Origin); VisitCase(l.Case); }
        foreach (var l in def.MemberPointLoads) { visit(l.Key, l.Origin); VisitCase(l.Case); if (l.Member != null) VisitMember(l.Member); }
        foreach (var l in def.AreaLoads) { visit(l.Key, l.Origin); VisitCase(l.Case); }
        foreach (var l in def.SurfaceLoads) { visit(l.Key, l.Origin); VisitCase(l.Case); if (l.Surface != null) VisitSurface(l.Surface); }
        foreach (var l in def.Settlements) { visit(l.Key, l.Origin); VisitCase(l.Case); }
        foreach (var g in def.Gravity) { visit(g.Key, g.Origin); if (g.Case != null) VisitCase(g.Case); }
        // Blocks.Tree flattens nested blocks, so every block at any depth reports its own origin
        // as well as its line and surface members.
        foreach (var b in def.Blocks.SelectMany(Blocks.Tree))
        {
            visit(b.Key, b.Origin);
            foreach (var bm in b.Members)
            {
                if (bm.Line != null) VisitMember(bm.Line);
                if (bm.Surface != null) VisitSurface(bm.Surface);
            }
        }

        // Sections and members may carry no material or section; null is skipped, not reported as
        // a lost origin.
        void VisitMaterial(MaterialSpec? m) { if (m != null) visit(m.Key, m.Origin); }

        void VisitSection(SectionSpec? s)
        {
            if (s == null) return;
            visit(s.Key, s.Origin);
            VisitMaterial(s.Material);
        }

        void VisitMember(MemberSpec m) { visit(m.Key, m.Origin); VisitSection(m.Section); }

        void VisitSurface(SurfaceSpec s) { visit(s.Key, s.Origin); VisitSection(s.Section); }

        void VisitCase(LoadCaseSpec c) => visit(c.Key, c.Origin);
    }

    /// <summary>
    /// The single version a model was built on, or null when it was built on
    /// none (all seed) or when its sources disagree. Disagreement is an error
    /// to report: the model is one calculation, on one version.
    /// </summary>
    public static ModelVersion? Parent(Definition def, out string? error)
    {
        error = null;
        var all = Origins(def).ToList();
        var distinct = new List<ModelVersion>();
        foreach (var o in all)
            if (!distinct.Any(d => d.SameAs(o))) distinct.Add(o);
        // Two or more distinct versions is an error even when one of them covers almost every
        // element; there is no majority rule.
        if (distinct.Count > 1)
        {
            error = $"These elements come from {distinct.Count} different versions " +
                    $"({string.Join(", ", distinct.Select(d => d.Branch + " at " + Short(d.Tick)))}); " +
                    "a model is built on one version. Take the objects of one model, or edit them " +
                    "before they meet.";
            return null;
        }
        // A lost origin is only reported when no element has one; once any version is found,
        // elements without an origin are not checked.
        if (distinct.Count == 0 && HasIdWithoutOrigin(def))
        {
            error = "Some objects have lost the version they came from, perhaps by being internalised. " +
                    "Wire them from Model's output again.";
            return null;
        }
        // Zero distinct versions with no orphaned ids means an all-seed model, which returns null
        // with no error.
        return distinct.Count == 1 ? distinct[0] : null;
    }

    private static bool HasIdWithoutOrigin(Definition def)
    {
        var found = false;
        Walk(def, (key, origin) =>
            found |= origin == null && !DefaultSections.IsSeed(key) &&
                     (EntityKey.IsId(key) || EntityKey.TryPart(key, out _, out _)));
        return found;
    }

    /// <summary>
    /// Ticks shorter than eight characters are shown whole, so the slice never runs past the end.
    /// </summary>
    private static string Short(string tick) => tick.Length < 8 ? tick : tick[..8];

    /// <summary>
    /// A fork is not a parent: it leaves its branch without recording a tick on
    /// it, so its existence is itself information. Forking twice from one
    /// commit is the same overwrite of a child leaf the catalogue refuses.
    /// </summary>
    public static bool IsFork(string parent, string branch, IEnumerable<(string Branch, string Parent)> claims)
    {
        // Only the first claim on the parent branch decides; later claims for the same parent are
        // never looked at. A fork is a second one exactly when that claim names a different child
        // branch, so re-staging the same branch is not a fork.
        foreach (var (b, p) in claims)
            if (b == parent) return p != branch;
        return false;
    }

    /// <summary>
    /// The claim-preview everyone renders: for each fork option in order, does
    /// its parent fork again, considering both what the file says and the
    /// options ahead in the stage? A second fork folds onto its parent.
    /// </summary>
    public static (IReadOnlyList<bool> SecondClaim, List<(string Branch, string Parent)> Staged) ClaimLines(
        IReadOnlyList<(string Branch, string? Parent)> options,
        IEnumerable<(string Branch, string Parent)> others,
        IEnumerable<(string Branch, string Parent)> mine)
    {
        var have = others.Concat(mine).ToList();
        var staged = new List<(string Branch, string Parent)>();
        var second = new List<bool>();
        foreach (var (branch, parent) in options)
        {
            bool claimed = false;
            if (parent != null)
            {
                // Claims staged by earlier options in this same list count, so two options forking
                // one parent show the second as a repeat.
                claimed = IsFork(parent, branch, have.Concat(staged));
                // The first unclaimed fork records a claim with the parent as key and this
                // option's branch as value, which is the opposite order to the option tuple.
                if (!claimed && !staged.Any(c => c.Branch == parent))
                    staged.Add((parent, branch));
            }
            second.Add(claimed);
        }
        return (second, staged);
    }

    public static string WriteClaims(IEnumerable<(string Branch, string Parent)> claims) =>
        JsonSerializer.Serialize(claims.Select(c => new[] { c.Branch, c.Parent }).ToList());

    public static List<(string Branch, string Parent)> ReadClaims(string text)
    {
        // Empty or whitespace text means no claims rather than a parse error.
        if (string.IsNullOrWhiteSpace(text)) return new List<(string, string)>();
        try
        {
            // Entries that are null, not exactly two strings, or hold a null are dropped one by
            // one instead of failing the whole list.
            return (JsonSerializer.Deserialize<List<string[]>>(text) ?? new List<string[]>())
                .Where(c => c != null && c.Length == 2 && c[0] != null && c[1] != null)
                .Select(c => (Branch: c[0], Parent: c[1])).ToList();
        }
        catch (JsonException) { return new List<(string, string)>(); }
    }
}
