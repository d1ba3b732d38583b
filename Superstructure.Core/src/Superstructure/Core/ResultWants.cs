using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Superstructure.Contracts;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;

namespace Superstructure.Core;

/// <summary>The subscriptions each branch asks of the results stream, kept per
/// asker and branch on the shared connection, beside the session's own standing
/// subscriptions.</summary>
internal sealed class ResultWants
{
    // The install itself (the session) — not a shown branch.
    public static readonly Guid SessionAsker = Guid.Empty;
    /// <summary>Force actions asked for with a diagram.</summary>
    public static readonly string[] Actions = { "N", "Vy", "Vz", "T", "My", "Mz" };
    // per (asker, branch): entry role -> the standing Subscription it asks
    private readonly Dictionary<(Guid Asker, string Branch), SortedDictionary<string, Subscription>> _asks = new();
    // per asker: (branch, entry) entries asked since the asker's round began
    private readonly Dictionary<Guid, HashSet<(string Branch, string Entry)>> _rounds = new();

    /// <summary>
    /// Merges a want's subscription entries under the asker's (asker, branch) key.
    /// An entry already asked is replaced when it differs. Returns whether
    /// anything changed.
    /// </summary>
    public bool Ask(string branch, ResultWant want, Guid asker, string? quantity = null,
                      IReadOnlyList<string>? members = null, ResultCaseAsk? chosen = null)
    {
        var key = (asker, branch);
        if (!_asks.TryGetValue(key, out var asked))
            _asks[key] = asked = new SortedDictionary<string, Subscription>(StringComparer.Ordinal);
        bool changed = false;
        foreach (var (role, sub) in Entries(want, quantity, members, chosen))
        {
            // Entry names carry the asker, so two askers wanting the same role on one branch stay
            // distinct on the shared stream; End hands back names built the same way.
            sub.Entry = EntryName(asker, role);
            // Recorded even when the entry is unchanged, so End keeps it; an entry not re-asked in
            // an open round is dropped when the round closes.
            if (_rounds.TryGetValue(asker, out var annexed)) annexed.Add((branch, role));
            // Comparison runs after Entry is set, so the entry name is part of what counts as a
            // change.
            if (!asked.TryGetValue(role, out var prior) || !prior.Equals(sub))
            { asked[role] = sub; changed = true; }
        }
        return changed;
    }

    /// <summary>Opens the asker's round; entries asked from here on are recorded.</summary>
    public void Begin(Guid asker) => _rounds[asker] = new();

    /// <summary>
    /// Closes the asker's round; drops every entry of the asker not asked during
    /// the round and hands back the dropped (branch, entry name) pairs.
    /// </summary>
    public List<(string Branch, string Entry)> End(Guid asker)
    {
        var freed = new List<(string Branch, string Entry)>();
        // With no open round nothing is dropped and an empty list comes back, even if the asker
        // holds entries.
        if (!_rounds.Remove(asker, out var named)) return freed;
        // Keys are copied first because entries and keys are removed while walking them.
        foreach (var key in _asks.Keys.Where(k => k.Asker == asker).ToList())
        {
            var entries = _asks[key];
            foreach (var role in entries.Keys.Where(r => !named.Contains((key.Branch, r))).ToList())
            { entries.Remove(role); freed.Add((key.Branch, EntryName(asker, role))); }
            // Empty keys are removed so For and Signatures never report an asker with no entries.
            if (entries.Count == 0) _asks.Remove(key);
        }
        return freed;
    }

    /// <summary>Drops every want the asker holds; true iff it held any.</summary>
    public bool Release(Guid asker)
    {
        // Any open round ends without freeing anything; the caller gets only a flag, not the entry
        // names.
        _rounds.Remove(asker);
        var dropped = _asks.Keys.Where(k => k.Asker == asker).ToList();
        foreach (var k in dropped) _asks.Remove(k);
        return dropped.Any();
    }

    /// <summary>
    /// The standing Subscriptions for one branch — the session's own first, then
    /// every asker's (ordered by asker), as copies.
    /// </summary>
    public IReadOnlyList<Subscription> For(string branch)
    {
        var subs = new List<Subscription>(SessionEntries());
        // Ordering by asker keeps the list the same from call to call, whatever order askers
        // arrived in.
        foreach (var ((_, b), entries) in _asks.OrderBy(kv => kv.Key.Asker))
            if (b == branch) subs.AddRange(entries.Values.Select(s => s.Clone()));
        return subs;
    }

    /// <summary>The branch's standing wants keyed by asker (session included),
    /// each asker's set joined into one string for comparison.</summary>
    public IReadOnlyDictionary<Guid, string> Signatures(string branch)
    {
        // The session is always present, so a branch nobody asks still yields one signature.
        var sig = new Dictionary<Guid, string>
        { [SessionAsker] = string.Join("|", SessionEntries().Select(s => s.ToString())) };
        foreach (var (key, entries) in _asks)
            if (key.Branch == branch)
                sig[key.Asker] = string.Join("|", entries.Values.Select(s => s.ToString()));
        return sig;
    }

    /// <summary>
    /// The named cases (hex) an asker's entries on a branch ask for — within an
    /// open round, only the entries asked during it.
    /// </summary>
    public IReadOnlySet<string> Shown(Guid asker, string branch)
    {
        var shown = new HashSet<string>(StringComparer.Ordinal);
        if (!_asks.TryGetValue((asker, branch), out var entries)) return shown;
        // A null round means no round is open, and then every entry counts.
        _rounds.TryGetValue(asker, out var named);
        foreach (var (role, sub) in entries)
            if (named == null || named.Contains((branch, role)))
                foreach (var c in sub.Cases) shown.Add(Keys.Hex(c.Value));
        return shown;
    }

    /// <summary>An asker's entry name for a role — unique per asker.</summary>
    public static string EntryName(Guid asker, string role) => asker.ToString("N") + "/" + role;
    /// <summary>The asker an entry names; the session's when none parses.</summary>
    public static Guid AskerOf(string entry) =>
        entry.Length >= 32 && Guid.TryParseExact(entry[..32], "N", out var a) ? a : SessionAsker;
    public static readonly string StandingEntry = EntryName(SessionAsker, "standing");
    private static readonly byte[] NoEntity = new byte[16];

    /// <summary>The session's own standing subscriptions: cases, the peak
    /// envelope, and reactions for the empty entity.</summary>
    private static IEnumerable<Subscription> SessionEntries()
    {
        yield return new Subscription { Family = ResultFamily.Cases, Entry = EntryName(SessionAsker, "cases") };
        yield return new Subscription { Family = ResultFamily.Envelope, Quantities = { "peak" },
            Entry = EntryName(SessionAsker, "peak") };
        yield return new Subscription { Family = ResultFamily.Reactions, Entities = { Keys.ToUuid(NoEntity) },
            Entry = StandingEntry };
    }

    private static Subscription Asked(ResultFamily family, ref AskArgs a)
    { var s = new Subscription { Family = family }; Choose(s, a.chosen, false); Filter(s, a.members); return s; }

    /// <summary>Member entities as wire uuids, distinct and in ordinal hex order;
    /// strings not 32 long are skipped.</summary>
    private static void Filter(Subscription s, IReadOnlyList<string>? members)
    {
        if (members == null) return;
        // Only exact-length strings pass; ordering and distinctness make equal member lists build
        // equal subscriptions, so Ask sees no change.
        s.Entities.Add(members.Where(m => m.Length == 32).Distinct(StringComparer.Ordinal)
            .OrderBy(m => m, StringComparer.Ordinal)
            .Select(m => new Uuid { Value = ByteString.CopyFrom(Keys.FromHex(m)) }));
    }

    /// <summary>An envelope entry for one part, or none when a named case was
    /// chosen.</summary>
    private static Subscription? EnvelopePart(string part, ref AskArgs a)
    {
        // A named case means no envelope part; no choice at all still yields one.
        if (a.chosen is { Envelope: false }) return null;
        var s = new Subscription { Family = ResultFamily.Envelope, Quantities = { part } };
        Filter(s, a.members);
        return s;
    }

    /// <summary>The cross-section subscription for the given members.</summary>
    private static Subscription Sections(IReadOnlyList<string>? members)
    {
        var s = new Subscription { Family = ResultFamily.CrossSections };
        Filter(s, members);
        return s;
    }

    /// <summary>No choice: combinations are included; an envelope choice asks no
    /// cases; otherwise the chosen case alone.</summary>
    private static void Choose(Subscription s, ResultCaseAsk? chosen, bool envelopeFlag)
    {
        // Only span and array entries pass true; others never set Envelope even when the envelope
        // is chosen.
        if (chosen == null) { s.IncludeCombinations = true; s.Envelope = envelopeFlag; }
        else if (chosen.Envelope) { s.NoCases = true; s.Envelope = envelopeFlag; }
        else s.Cases.Add(new Uuid { Value = ByteString.CopyFrom(Keys.FromHex(chosen.CaseId)) });
    }

    /// <summary>Mesh-array quantities as canonical words — ordinal-sorted and
    /// distinct; a token no array supports passes verbatim. None = displacements.</summary>
    public static IReadOnlyList<string> ArrayQuantities(string quantity)
    {
        // A null or blank quantity, such as " , ", leaves no tokens and falls back to
        // displacements alone; "b, a,a" gives a and b.
        var wants = (quantity ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        return wants.Length == 0 ? new[] { Displacements }
            : wants.Select(q => SurfaceFields.Quantities.FirstOrDefault(
                k => string.Equals(k, q, StringComparison.OrdinalIgnoreCase)) ?? q)
              .Distinct(StringComparer.Ordinal).OrderBy(q => q, StringComparer.Ordinal).ToList();
    }

    public const string Displacements = "displacements";

    private static IEnumerable<(string, Subscription)> Entries(ResultWant want, string? quantity,
                                                               IReadOnlyList<string>? members, ResultCaseAsk? chosen)
    {
        var a = new AskArgs { chosen = chosen, members = members };
        switch (want)
        {
            case ResultWant.Mesh:
                yield return ("mesh", new Subscription { Family = ResultFamily.Mesh });
                break;
            case ResultWant.MeshArrays:
            case ResultWant.SurfaceArrays:
                // Only SurfaceArrays is per member and filtered; MeshArrays asks the whole mesh.
                bool perMember = want == ResultWant.SurfaceArrays;
                var m = new Subscription { Family = ResultFamily.Mesh, PerMember = perMember };
                if (perMember) Filter(m, members);
                yield return ("mesh", m);
                var arrays = new Subscription { Family = ResultFamily.MeshArrays, PerMember = perMember };
                Choose(arrays, chosen, true);
                if (perMember) Filter(arrays, members);
                arrays.Quantities.AddRange(ArrayQuantities(quantity));
                yield return ("arrays", arrays);
                break;
            case ResultWant.BeamShapes:
                yield return ("shapes", Asked(ResultFamily.BeamShapes, ref a));
                break;
            case ResultWant.MemberForces:
                var d = new Subscription { Family = ResultFamily.SpanFields };
                Choose(d, chosen, true); Filter(d, members);
                d.Quantities.AddRange(Actions);
                yield return ("forces", d);
                yield return ("sections", Sections(a.members));
                break;
            case ResultWant.MemberEnds:
                // With the envelope chosen the per-case entry is skipped and only the envelope
                // part is asked; with a named case only the per-case entry is asked.
                if (chosen?.Envelope != true) yield return ("ends", Asked(ResultFamily.MemberForces, ref a));
                if (EnvelopePart("members", ref a) is { } e) yield return ("envelope.members", e);
                break;
            case ResultWant.Reactions:
                if (chosen?.Envelope != true) yield return ("reactions", Asked(ResultFamily.Reactions, ref a));
                if (EnvelopePart("reactions", ref a) is { } r) yield return ("envelope.reactions", r);
                break;
            case ResultWant.Deflections:
                if (chosen?.Envelope != true) yield return ("deflections", Asked(ResultFamily.Deflections, ref a));
                if (EnvelopePart("nodes", ref a) is { } n) yield return ("envelope.nodes", n);
                break;
            case ResultWant.CrossSections:
                yield return ("sections", Sections(a.members));
                break;
            case ResultWant.SpanFields:
            case ResultWant.SpanEnvelope:          // always asks the envelope
                var spans = new Subscription { Family = ResultFamily.SpanFields };
                // SpanEnvelope ignores the caller's choice and always asks the envelope with no cases.
                Choose(spans, want == ResultWant.SpanEnvelope ? new ResultCaseAsk(null, true) : chosen, true);
                Filter(spans, members);
                // Unlike ArrayQuantities, unknown spellings are dropped, not passed on, and
                // first-seen order is kept.
                foreach (var q in (quantity ?? "").Split(','))
                {
                    var k = SpanQuantities.Spelled(q);
                    if (k != null && !spans.Quantities.Contains(k)) spans.Quantities.Add(k);
                }
                yield return ("spans", spans);
                break;
        }
    }

    // The chosen case and member filter one request's entries share.
    private readonly record struct AskArgs(ResultCaseAsk? chosen, IReadOnlyList<string>? members);
}
