using System.Globalization;

namespace Superstructure.Contracts;

/// <summary>
/// What one view is showing: any one load case or combination, or an envelope over an honest subset of them.
/// The one rule every show is built on: never stretch the envelope set over kinds the envelope does not cover
/// (SLS deflection, ULS design forces), and state which kind the envelope is taken over.
/// </summary>
public sealed record ResultSelection(CaseInfo? Case, bool Envelope, EnvelopeReduction Side, ResultKind? Kind = null,
                                     string? Warning = null)
{
    /// <summary>The one word for the envelope everywhere a selection is spelled, a choice, a case selector or a picker label.</summary>
    public const string All = "All";

    /// <summary>The one word for the envelope item in a picker list (contained in the display body's line when it is shown).</summary>
    public const string EnvelopeItem = "Envelope";

    // The one sentence for a model whose list is not in yet — the initial selection, before the first solve.
    private const string NotListed = "The list of load cases and combinations is not in yet; it comes with the next solve.";
    /// <summary>
    /// The one sentence for a model whose list is in but holds no combination; an envelope request
    /// then resolves to this warning with Envelope false.
    /// </summary>
    public const string NoCombinations = "The model has no combinations, so there is no envelope. Choose a load case.";

    /// <summary>The choosable cases of <paramref name="cases"/> of one kind — load cases first, then by number. Everything the choice… methods and the lists are built from.</summary>
    public static IReadOnlyList<CaseInfo> List(IReadOnlyList<CaseInfo> cases, ResultKind kind) => kind == ResultKind.Case
        ? cases.Where(c => c.Group == ResultGroup.Case || c.Group == ResultGroup.Unspecified && !c.IsCombination).OrderBy(c => c.Number).ToList()
        : [.. cases.Where(c => c.Group == GroupOf(kind)).OrderBy(c => c.Number),
           .. cases.Where(c => c.Group == ResultGroup.Other).OrderBy(c => c.Number)];

    /// <summary>The exact strings the choice… methods accept, for a host (MCP, a UI) that shows them: the <paramref name="kind"/>'s item names in its list order, then — for a combination kind — “Envelope”. Empty when the list is not in yet.</summary>
    public static IReadOnlyList<string> Names(IReadOnlyList<CaseInfo> cases, ResultKind kind)
    {
        // Before the first solve every case is Unspecified, so no name can be trusted yet and the
        // list is empty rather than guessed.
        if (!Listed(cases)) return [];
        var list = List(cases, kind);
        // The accidental list also carries the Other group, so without this check a model with no
        // accidental combination would still list Other cases and an envelope.
        if (kind == ResultKind.Accidental && !list.Any(c => c.Group == ResultGroup.Accidental)) return [];
        var names = list.Select(c => c.Name).ToList();
        // The load-case list ends with "All" only when it has a case; a combination list always
        // ends with "Envelope".
        if (kind == ResultKind.Case) { if (names.Count > 0) names.Add(All); }
        else names.Add(EnvelopeItem);
        return names;
    }

    /// <summary>What one case list's item means — the one grammar every host follows. <paramref name="kind"/> is the list; <paramref name="item"/> is the spelled item (null/empty = the default).</summary>
    public static SelectorPick Pick(IReadOnlyList<CaseInfo> cases, ResultKind kind, string? item, EnvelopeReduction side)
    {
        var none = Array.Empty<ResultCaseChoice>();
        // A null item and a blank one are the same default, so both trim to an empty string.
        var t = (item ?? "").Trim();
        const string empty = "The model has no accidental combination.";
        if (kind == ResultKind.Accidental && Listed(cases) && !cases.Any(c => c.Group == ResultGroup.Accidental))
            return new(none, [], empty, null);
        // The envelope answer is built up front and returned as is, for an empty item or for
        // "Envelope" on a combination list.
        var env = new SelectorPick(
            new[] { new ResultCaseChoice(kind, Side: side) },
            [KindName(kind) + " envelope, " + Sides.Plain(side)], null, null);
        // The load-case list: an empty item (and an old “all overlaid”) shows every case, an item names one.
        if (kind == ResultKind.Case && (t.Length == 0 || Is(t, All, "all overlaid")))
        {
            // The verdict goes out as a Note, not a Warning, so a host keeps the choice and
            // shows it again once the list arrives.
            if (!Listed(cases)) return new(none, [], null, NotListed);     // shown on the next host change — never a rejection
            var loadCases = List(cases, kind);
            if (loadCases.Count == 0) return new(none, [], "The model has no load case.", null);
            return new(
                loadCases.Select((_, i) => new ResultCaseChoice(kind, Number: i + 1, Side: EnvelopeReduction.Worst)).ToList(),
                loadCases.Select(c => c.Name).ToList(), null, null);
        }
        // On the load-case list "Envelope" is not caught here, so it falls through to a name
        // lookup.
        if (kind != ResultKind.Case && (t.Length == 0 || Is(t, EnvelopeItem))) return env;
        // One item: its number, or a case or combination by name.
        if (!Listed(cases)) return new(none, [], null, NotListed);     // not in yet; it is shown anyway
        var list = List(cases, kind);
        int index;
        // A number is accepted only when it is whole and fits an int: "2" and "2.0" both pick item
        // 2, "2.5" falls to the name lookup, and "1e12" is too large and is treated as a name.
        if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) && n == Math.Floor(n) && Math.Abs(n) < int.MaxValue)
        {
            var i = (int)n;
            // Items are numbered from 1, so 0, negatives and anything past the count are rejected
            // with the list's own range.
            if (i < 1 || i > list.Count)
                return new(none, [], list.Count == 0
                    ? "The model has no " + ListName(kind) + "."
                    : $"There is no {KindName(kind)} {i}: the list has {list.Count}, numbered 1 to {list.Count}.", null);
            index = i - 1;
        }
        else
        {
            // An exact name wins over a partial one, so "ULS 1" picks itself even when "ULS 10"
            // also contains it.
            index = IndexOf(list, c => string.Equals(c.Name, t, StringComparison.OrdinalIgnoreCase));
            // Otherwise the first case in list order whose name contains the text is taken.
            if (index < 0) index = IndexOf(list, c => c.Name.Contains(t, StringComparison.OrdinalIgnoreCase));
            if (index < 0) return new(none, [], $"No {ListName(kind, singular: true)} named \"{t}\". Known: {string.Join(", ", list.Select(c => c.Name))}.", null);
        }
        // A side other than Worst is kept as a Note, not a rejection, because one combination
        // has no two ends to pick from.
        string? note = side != EnvelopeReduction.Worst ? "Side applies to the envelope only; one combination has one value at each point." : null;
        return new(
            new[] { new ResultCaseChoice(kind, Number: index + 1) },
            [list[index].Name], null, note);
    }

    /// <summary>Resolve a selection item — a number, a name, or empty for the envelope. <paramref name="item"/> may name one load case or combination exactly, or spell an envelope — “Envelope”, “Envelope max”, “Envelope abs”. The same rules every host follows; a host that lists choices (MCP) shows <see cref="Names"/> and builds from <see cref="List"/>.</summary>
    public static ResultSelection Resolve(IReadOnlyList<CaseInfo> cases, string? item)
    {
        var t = (item ?? "").Trim();
        // An empty item is the Worst envelope over every combination, with no kind.
        if (t.Length == 0) return EnvelopeOf(cases, EnvelopeReduction.Worst, null); // one verdict, the same rule every host follows (the MCP's pick is used verbatim there)
        var parsed = ResultCaseChoice.Parse(t);
        // A parsed choice is used first only when the text holds '#', so a case named like a plain
        // number still wins by exact name before the number's list is tried.
        if (parsed is not null && t.Contains('#')) return Resolve(cases, parsed);
        var exact = cases.FirstOrDefault(c => string.Equals(c.Name, t, StringComparison.OrdinalIgnoreCase));
        if (exact is not null) return Of(exact);
        if (parsed is not null) return Resolve(cases, parsed);          // a bare number belongs to a kind's list
        var low = t.ToLowerInvariant();
        if (low is "envelope" || low.StartsWith("envelope "))
        {
            // "envelope" is eight letters and one space follows, so "envelope max" leaves "max";
            // an unknown side falls on to the partial-name search.
            var attach = low.Length > 8 ? low.Substring(9) : "";
            var side = attach.Length == 0 ? EnvelopeReduction.Worst : Sides.Parse(attach);
            if (side is { } s) return EnvelopeOf(cases, s, null);
        }
        // The partial match runs over the whole unordered case list, so the first case that
        // contains the text is taken.
        var sub = cases.FirstOrDefault(c => c.Name.Contains(t, StringComparison.OrdinalIgnoreCase));
        return sub is not null
            ? Of(sub)
            : new ResultSelection(null, false, EnvelopeReduction.Worst, null, $"No case or combination named \"{t}\". Known: {string.Join(", ", cases.Select(c => c.Name))}.");
    }

    /// <summary>Resolve a kind-qualified choice against a case list — the same rule every host follows. A choice without a number is the envelope.</summary>
    public static ResultSelection Resolve(IReadOnlyList<CaseInfo> cases, ResultCaseChoice choice)
    {
        // A choice with no number is the envelope, whatever its list.
        if (choice.Number is not { } n) return EnvelopeOf(cases, choice.Side, choice.Kind);
        if (!Listed(cases))    // the appeared case list is not in yet — an honest verdict, not a rejection
            return new ResultSelection(null, false, choice.Side, choice.Kind, NotListed);
        var list = List(cases, choice.Kind);
        // The kind of the list it was picked from overrides the case's own kind, so an Other case
        // picked from the SLS list reads as SLS.
        if (n >= 1 && n <= list.Count) return Of(list[n - 1]) with { Kind = choice.Kind };
        var warning = list.Count == 0
            ? "The model has no " + ListName(choice.Kind) + "."
            : $"There is no {KindName(choice.Kind)} {n}: the list has {list.Count}, numbered 1 to {list.Count}.";
        return new ResultSelection(null, false, choice.Side, choice.Kind, warning);
    }

    /// <summary>
    /// A single case takes its kind from its own group and is always read on the Worst side.
    /// </summary>
    private static ResultSelection Of(CaseInfo c) => new(c, false, EnvelopeReduction.Worst, KindOf(c));
    /// <summary>
    /// Before the first solve the envelope is granted without knowing whether any combination
    /// exists; once the list is in, it needs at least one.
    /// </summary>
    private static ResultSelection EnvelopeOf(IReadOnlyList<CaseInfo> cases, EnvelopeReduction side, ResultKind? kind)
        => !Listed(cases) || cases.Any(c => c.IsCombination)
            ? new ResultSelection(null, true, side, kind)
            : new ResultSelection(null, false, side, kind, NoCombinations);

    /// <summary>The ordering group a case belongs with — the one rule every listing, default and case judgement follows.</summary>
    public static ResultGroup GroupOf(ResultKind k) => k switch
    { ResultKind.Sls => ResultGroup.Sls, ResultKind.Uls => ResultGroup.Uls,
      ResultKind.Accidental => ResultGroup.Accidental, _ => ResultGroup.Case };

    /// <summary>The kind a case places it under, or null when it is nothing listed — an unspecified non-combination is a load case, a combination is never silently one of that kind.</summary>
    public static ResultKind? KindOf(CaseInfo c) => c.Group switch
    { ResultGroup.Case => ResultKind.Case, ResultGroup.Sls => ResultKind.Sls,
      ResultGroup.Uls => ResultKind.Uls, ResultGroup.Accidental => ResultKind.Accidental,
      ResultGroup.Unspecified when !c.IsCombination => ResultKind.Case, _ => null };

    private static string KindName(ResultKind k) => ResultCaseChoice.KindName(k);

    private static string ListName(ResultKind k, bool singular = false) => k switch
    { ResultKind.Case => singular ? "load case" : "load cases", ResultKind.Accidental => singular ? "accidental combination" : "accidental combinations", _ => KindName(k) + (singular ? " combination" : " combinations") };

    /// <summary>
    /// The list counts as in once any case has a group other than Unspecified.
    /// </summary>
    private static bool Listed(IReadOnlyList<CaseInfo> cases) => cases.Any(c => c.Group != ResultGroup.Unspecified);
    private static bool Is(string text, params string[] words) => words.Any(w => string.Equals(text, w, StringComparison.OrdinalIgnoreCase));
    private static int IndexOf(IReadOnlyList<CaseInfo> list, Func<CaseInfo, bool> match)
    { for (var i = 0; i < list.Count; i++) if (match(list[i])) return i; return -1; }

    // The one vocabulary a choice takes in every host — never guessed.
    public static readonly Choice<ResultKind> Kinds = new(
        ("case", ResultKind.Case, ["load case", "lc"]),
        ("SLS", ResultKind.Sls, []),
        ("ULS", ResultKind.Uls, []),
        ("Accidental", ResultKind.Accidental, ["ACC"]));

    /// <summary>The result kinds that have a combination list (Accidental included) — a load case is a value, not an envelope.</summary>
    public static readonly Choice<ResultKind> Combinations = new(
        ("SLS", ResultKind.Sls, []),
        ("ULS", ResultKind.Uls, []),
        ("Accidental", ResultKind.Accidental, ["ACC"]));

    /// <summary>
    /// "abs" and "magnitude" are spellings of Worst, so "Envelope abs" resolves to the greater
    /// magnitude.
    /// </summary>
    public static readonly Choice<EnvelopeReduction> Sides = new(
        ("worst", EnvelopeReduction.Worst, ["worst magnitude", "abs", "magnitude"]),
        ("max", EnvelopeReduction.Max, ["maximum"]),
        ("min", EnvelopeReduction.Min, ["minimum"]));
}
