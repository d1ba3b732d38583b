using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

// One selector choice in machine form: `<kind> <number>`, `<kind> envelope`, or
// `<kind> envelope <side>`. Everything between the tools and the settings shows
// and takes the choice through this one type, so the wire, the dropdown, and the
// chat report share one spelling.
public sealed record ResultCaseChoice(ResultKind Kind, int? Number = null, EnvelopeReduction Side = EnvelopeReduction.Worst)
{
    // "<kind> #2", "<kind> envelope", "<kind> envelope <side>".
    public string Text => Number is { } n
        ? $"{KindName(Kind)} #{n}"
        : KindName(Kind) + " envelope" + (Side == EnvelopeReduction.Worst ? "" : " " + ResultSelection.Sides.Plain(Side));

    public override string ToString() => Text;

    // The result kind's own term, as the result selection spells it.
    public static string KindName(ResultKind k) => ResultSelection.Kinds.Plain(k);

    // "<kind> <number>" | "<kind> envelope" | "<kind> envelope <side>"; a kind
    // given as a number is rejected.
    public static ResultCaseChoice Parse(string text)
    {
        // Treating "#" as a space lets "kind #2", "kind#2" and "kind 2" parse alike.
        var w = (text ?? "").Trim().ToLowerInvariant().Replace("#", " ")
            .Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A first word that is a number is refused before the kind lookup, so a numeric kind code
        // never counts as a kind.
        if (w.Length < 2 || int.TryParse(w[0], out _) || ResultSelection.Kinds.Parse(w[0]) is not { } kind) return null;
        // NumberStyles.None refuses signs and separators, and n > 0 refuses zero, so "kind 0" or
        // "kind -1" falls through and yields null.
        if (w.Length == 2 && int.TryParse(w[1], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var n) && n > 0)
            return new(kind, n, EnvelopeReduction.Worst);
        if (w[1] != "envelope") return null;
        if (w.Length == 2) return new(kind, null, EnvelopeReduction.Worst);
        var side = ResultSelection.Sides.Parse(string.Join(' ', w.Skip(2)));
        // Every word after "envelope" forms the side; a number there is refused even if the side
        // parser would take it.
        return side is { } s && !int.TryParse(w[2], out _) ? new(kind, null, s) : null;
    }
}

// The choices a selector resolved to, with their names and any warning or note
// to pass on.
public sealed record SelectorPick(IReadOnlyList<ResultCaseChoice> Choices,
    IReadOnlyList<string> Names, string? Warning, string? Note);
