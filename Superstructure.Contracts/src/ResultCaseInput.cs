namespace Superstructure.Contracts;

/// <summary>
/// The result case input: which result a component draws.
/// </summary>
public static class ResultCaseInput
{
    /// <summary>
    /// The input's shown name.
    /// </summary>
    public const string Name = "Result case";

    /// <summary>
    /// What a case input accepts: a result case or combination, or a load
    /// case or combination by name.
    /// </summary>
    private const string WithSelectors =
        "Result case from Case or Result combination, or a load case or combination by name.";

    // The name form, for reads that resolve names only.
    private const string NameOnly =
        "Result case: a load case or combination by name.";

    /// <summary>
    /// What a component says when no case is set.
    /// </summary>
    public const string ContourDefault =
        "the SLS envelope for a deflection, the ULS envelope for the rest, worst magnitude";

    public const string NoResults = "No results yet.";
    public const string NoSurfaces = "The model has no surface members.";
    public const string NoLines = "The model has no line members.";

    /// <summary>
    /// What a reaction read says when its case has none yet.
    /// </summary>
    public const string NoReactions = "The reactions of this case are not in yet; they come with the next solve.";

    /// <summary>
    /// The input's description, with its default.
    /// </summary>
    public static string Text(string own)
        => $"{WithSelectors} Default: {own}.";

    /// <summary>
    /// For example, Text(ResultKind.Uls) gives the selector sentence, then "Default: the ULS
    /// envelope, worst magnitude.", assuming KindName returns "ULS".
    /// </summary>
    public static string Text(ResultKind own) => Text($"the {ResultCaseChoice.KindName(own)} envelope, worst magnitude");

    /// <summary>
    /// The input as a read that resolves names only describes it.
    /// </summary>
    public static ParamText ByName(ParamText t) => t with { Text = t.Text.Replace(WithSelectors, NameOnly) };

    /// <summary>
    /// One preset per name a run knows: each load case, each combination, and
    /// the envelopes over each kind of combination. A kind the cases hold none
    /// of gives none.
    /// </summary>
    public static IReadOnlyList<(string Name, string Description, string Value)> Presets(
        IReadOnlyList<CaseInfo> cases)
    {
        // The seen set ignores case, so the first of two names differing only in case wins. Load
        // cases go first and so take precedence over combinations.
        var presets = new List<(string Name, string Description, string Value)>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        void Add(string name, string description)
        {
            // Each preset's value is its own name.
            if (seen.Add(name)) presets.Add((name, description, name));
        }
        var all = ResultSelection.Names(cases, ResultKind.Case);
        // With no load cases, this returns no presets at all, not even envelopes.
        if (all.Count == 0) return presets;

        // "All" is left out of the load case presets.
        foreach (var name in all.Where(n => n != "All"))
            Add(name, "Load case.");

        foreach (var kind in new[] { ResultKind.Sls, ResultKind.Uls, ResultKind.Accidental })
        {
            var names = ResultSelection.Names(cases, kind);
            if (names.Count == 0) continue;
            // "Envelope" is left out here, since the envelopes are added below, one for each
            // reduction.
            foreach (var combo in names.Where(n => n != "Envelope"))
                Add(combo, $"{ResultCaseChoice.KindName(kind)} combination.");
            foreach (var reduction in new[] { EnvelopeReduction.Worst, EnvelopeReduction.Max, EnvelopeReduction.Min })
            {
                // A null case with a reduction stands for the envelope of this kind, and its Text
                // is the preset name.
                var envCase = new ResultCaseChoice(kind, null, reduction);
                Add(envCase.Text,
                    $"Envelope of the {ResultCaseChoice.KindName(kind)} combinations, {ResultSelection.Sides.Plain(reduction)}.");
            }
        }
        return presets;
    }

    /// <summary>
    /// A name with its unit between brackets.
    /// </summary>
    public static string WithUnit(string name, ShownUnit unit) => name + " [" + unit.Unit + "]";

    /// <summary>
    /// The selection a case input's text names, with its warning; null where
    /// it names neither a case nor an envelope.
    /// </summary>
    public static ResultSelection Select(ResultsView results, string item, out string warning)
    {
        // The warning is passed on even when the selection is returned as null.
        var selection = ResultSelection.Resolve(results.Cases, item);
        warning = selection.Warning;
        // A selection that names neither a case nor an envelope is returned as null.
        return selection.Case is null && !selection.Envelope ? null : selection;
    }

    /// <summary>
    /// What tells two selections apart, for what is derived from one.
    /// </summary>
    public static string ArraysKey(ResultSelection s) => !s.Envelope
        ? s.Case.Id
        : "envelope:" + s.Side switch
        {
            EnvelopeReduction.Max => "max",
            EnvelopeReduction.Min => "min",
            _ => "worst",
        };

    /// <summary>
    /// The envelope's side, empty where the selection is not one.
    /// </summary>
    public static string Side(ResultSelection s) => !s.Envelope ? "" : s.Side switch
    {
        EnvelopeReduction.Max => "max",
        EnvelopeReduction.Min => "min",
        _ => "worst",
    };

    /// <summary>
    /// The case an envelope cell grew from: by id where one matches, by name
    /// else. Null where neither is on the run's list.
    /// </summary>
    public static CaseInfo Governor(ResultsView r) =>
        r.Cases.FirstOrDefault(c => c.Id == r.EnvelopeGovernorId)
        ?? r.Cases.FirstOrDefault(c => c.Name == r.EnvelopeGovernor);

    /// <summary>
    /// The note on what an envelope folds in. Null where nothing folds.
    /// </summary>
    public static ResultNote FoldNote(ResultSelection s, ResultKind folded)
    {
        // Returns null when Envelopes.FoldNote returns no text. Otherwise the text becomes a
        // Remark titled "Envelope".
        var text = Envelopes.FoldNote(s, folded);
        return text is null ? null : ResultNote.Remark("Envelope", text);
    }
}
