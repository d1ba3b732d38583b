namespace Superstructure.Contracts;

using System.Runtime.CompilerServices;

/// <summary>
/// The functions along the line members: one formula per member, joined from the functions of its
/// pieces, together with the member's length.
/// </summary>
/// <param name="Formulas">one formula per member, null where a member has none</param>
/// <param name="Lengths">each member's length, in model length</param>
public sealed record MemberFormulaValues(IReadOnlyList<string> Formulas,
    IReadOnlyList<double> Lengths, ShownUnit Unit, IReadOnlyList<ResultNote> Notes)
{
    /// <summary>
    /// The names of the two outputs: the formulas with their unit, the lengths with the given
    /// length unit.
    /// </summary>
    public (string Formula, string End) OutputNames(string lengthUnit) =>
    (
        ResultCaseInput.WithUnit(ResultTexts.MemberFormulas.Outputs[0].Name, Unit),
        ResultTexts.MemberFormulas.Outputs[1].Name + " [" + lengthUnit + "]"
    );

    /// <summary>Records the asks the reading needs, in asking order; SpanFields last.</summary>
    public static void Ask(ResultAsker asker, ModelVersion handle, Guid id,
        QuantityInfo force, IReadOnlyList<string> ids, ResultCaseAsk chosen)
    {
        asker.Want(handle, id, ResultWant.CrossSections, null, ids);
        // SpanFields is recorded after CrossSections so that it comes last in the asking order, as
        // the summary requires.
        asker.Want(handle, id, ResultWant.SpanFields, force.Key, ids, chosen);
    }

    /// <summary>
    /// From the cross-section pieces and the span fields of the chosen case or envelope side: one
    /// formula per member, joined from the functions of its pieces, each piece offset by the length
    /// of the pieces before it in its member. The formulas are in the span fields' shown unit; the
    /// lengths in model length. Null, with the missing note, when the fields are not in yet or the
    /// model has no line members.
    /// </summary>
    public static MemberFormulaValues Read(ResultsView results, ResultSelection chosen,
        QuantityInfo force, ModelVersion handle, IReadOnlyList<MemberSpec> members,
        IReadOnlyList<string> ids, ResultUnits units, double metresPerLength,
        out ResultKind folded, out ResultNote missing)
    {
        missing = null;
        // Starts as the force's own kind, so the out value is set even when the method returns
        // early. It is refolded only once the span fields are found.
        folded = force.Own;
        // Span fields for an envelope are keyed "envelope", not by a case id.
        var chosenCase = chosen.Envelope ? "envelope" : chosen.Case.Id;
        if (!results.SpanFields.TryGetValue(chosenCase, out var byKey)
            || !byKey.TryGetValue(force.Key, out var span)
            || results.CrossSections is not { } sections)
        {
            missing = ResultNote.Remark("Not in yet",
                "The " + force.Name + " along the members is not in yet; it comes with the next solve.");
            return null;
        }
        // The kind is folded over the purpose of the span that was found, which may differ from
        // the force's own kind.
        folded = Envelopes.FoldedOver(span.Purpose, force.Own);
        // Surface pieces carry no line functions, so only non-surface pieces count as line
        // members.
        if (!sections.Pieces.Any(p => !p.Surface))
        {
            missing = ResultNote.Warning("No line members", "The model has no line members.");
            return null;
        }
        // The envelope side applies only to an envelope. Null asks for the single case's
        // functions.
        var side = chosen.Envelope ? (EnvelopeReduction?)chosen.Side : null;
        var unit = units.For(span.Quantity, span.Unit);
        var factor = unit.Scale;
        // With no ids given, every line member is taken once, in the order its first piece
        // appears.
        ids ??= [.. sections.Pieces.Where(p => !p.Surface).Select(p => p.MemberId).Distinct()];
        var chains = MemberForceTable.Order(handle, members, ids);
        var lengths = MemberFunctions.Lengths(sections.Pieces);
        // This shared empty list is the fallback for a piece with no lengths. Its sum is 0, so it
        // adds no offset.
        var none = new List<double>();
        var formulas = new List<string>(chains.Count);
        var breaks = new List<double>(chains.Count);
        int empty = 0;
        foreach (var pieces in chains)
        {
            var parts = new List<MemberFormula>();
            var taken = 0.0;
            foreach (var (hex, _, _) in pieces)
            {
                if (span.Members.TryGetValue(hex, out var cases))
                {
                    // Each piece's functions start at "taken", the length of the pieces before it,
                    // so the joined formula runs along the whole member.
                    parts.AddRange(MemberFunctions.Formulas(cases, lengths.GetValueOrDefault(hex, none),
                        side, taken).Select(f => f.In(factor, metresPerLength)));
                }
                // This advances even when the piece has no span field. Later pieces keep their
                // true offset, and a gap is left where that piece's function would be.
                taken += lengths.GetValueOrDefault(hex, none).Sum();
            }
            if (parts.Count == 0) empty++;
            // Null keeps Formulas aligned index by index with the chains and with Lengths.
            formulas.Add(parts.Count > 0 ? MemberFormula.Function(parts) : null);
            // Converts from metres to model length. For example, 6.0 m with 0.001 metres per
            // length gives 6000.
            breaks.Add(taken / metresPerLength);
        }
        var notes = new List<ResultNote>();
        // Members without a formula are counted and reported in one note, not one note each.
        if (empty > 0)
        {
            notes.Add(ResultNote.Remark("No formula", empty == 1
                ? "1 member has no forces along its length (a rigid link has none), so no formula."
                : $"{empty} members have no forces along their length (a rigid link has none), so no formulas."));
        }
        return new MemberFormulaValues(formulas, breaks, unit, notes);
    }
}
