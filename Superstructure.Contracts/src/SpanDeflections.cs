using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>The displacement fields for the viewport: per-member peaks of the displacement
/// magnitude, read off the span curves the solver writes.</summary>
public static class SpanDeflections
{
    /// <summary>The fields the displacement layer asks for; the magnitude is what gets
    /// displayed.</summary>
    public static readonly string[] Components = { "ux", "uy", "uz" };

    /// <summary>The one spelling of the magnitude quantity.</summary>
    public const string Magnitude = "umag";

    /// <summary>All displacement quantities, comma-separated.</summary>
    public const string Quantities = "ux,uy,uz,umag";

    /// <summary>The envelope's folded magnitude field; null for a single load case or when the
    /// envelope carries no magnitude.</summary>
    public static SpanFieldsView Folded(ResultsView results, ResultSelection chosen) =>
        chosen.Envelope && results.SpanFields.TryGetValue("envelope", out var env) &&
        env.TryGetValue(Magnitude, out var value)
            ? value
            : null;

    /// <summary>Per-member peaks of the displacement magnitude ("umag"). With the envelope the
    /// folded magnitude is swept as it is; for one load case the magnitude is the square root
    /// of the summed squares of the component curves, which must share their segment ranges.</summary>
    public static Dictionary<string, MemberPeak> Peaks(ResultsView results, ResultSelection chosen)
    {
        var dict = new Dictionary<string, MemberPeak>(StringComparer.Ordinal);
        var fieldKey = chosen.Envelope ? "envelope" : chosen.Case.Id;
        var cs = results.CrossSections;
        // Without cross sections there are no paths to place peaks on, so the result is empty
        // rather than partial.
        if (cs is null || !results.SpanFields.TryGetValue(fieldKey, out var byQuantity))
            return dict;

        // Surface pieces are left out of the paths, so only line members can get peaks.
        var paths = Paths(cs.Pieces);

        if (chosen.Envelope)
        {
            var folded = Folded(results, chosen);
            if (folded is null)
                return dict;
            foreach (var (member, pieces) in folded.Members)
                if (paths.TryGetValue(member, out var path) &&
                    Peak(member, pieces, path, (p, k) => (pieces[p].CurvePoly(k, 0, 0, 0, 1), pieces[p].Governor(k, 0)), v => v)
                        is { } peak)
                    dict[member] = peak;
            return dict;
        }

        // For one load case all three components must be present; if any is missing, no member
        // gets a peak.
        var comps = Components.Select(q => byQuantity.TryGetValue(q, out var f) ? f : null).ToArray();
        if (comps.Any(f => f is null))
            return dict;
        // Members are taken from the ux field; a member that only appears in uy or uz is never
        // reported.
        foreach (var member in comps[0].Members.Keys)
        {
            if (!paths.TryGetValue(member, out var path))
                continue;
            // The member's pieces in every component field.
            var own = comps.Select(f => f.Members.TryGetValue(member, out var p) ? p : null).ToArray();
            // Components whose pieces differ in count, segment ranges or curve count cannot be
            // squared and summed per segment, so such a member gets no peak rather than a wrong
            // one.
            if (own.Any(p => p is null) || !Aligned(own!))
            {
                // The components do not share their segment ranges: their squares cannot be
                // summed per segment, so the member gets no peak.
                continue;
            }
            // The squared components are summed as polynomials, so the peak search runs on
            // ux²+uy²+uz² and the root is taken only afterwards; Max(v, 0) keeps rounding just
            // below zero out of Sqrt. For example, 3 and 4 give a sum of 25 and a shown value of
            // 5.
            if (Peak(member, own![0], path, (p, k) => (own.Select(pieces => pieces![p].CurvePoly(k, 0, 0, 0, 1))
                    .Select(c => c.Times(c)).Aggregate((a, b) => a.Plus(b)), null), v => Math.Sqrt(Math.Max(v, 0)))
                    is { } mag)
                dict[member] = mag;
        }
        return dict;
    }

    /// <summary>Per-quantity maxima as drawn: over the members the drawn span crosses, with the
    /// exact member at the drawn point.</summary>
    public static List<MemberPeak> AsDrawn(ResultsView results, ResultSelection chosen,
        IReadOnlyList<DrawnMember> drawn)
    {
        var byMember = Peaks(results, chosen);
        var shown = new List<MemberPeak>();
        // Each group is the set of members one drawn span crosses; only the largest of their peaks
        // is shown, and a span whose members have no peak adds no row.
        foreach (var spans in MemberForceTable.AsDrawn(drawn, byMember.Keys))
        {
            MemberPeak top = null;
            foreach (var (member, _, _) in spans)
                if (byMember.TryGetValue(member, out var peak) && (top is null || peak.ValueM > top.ValueM))
                    top = peak;
            if (top is not null)
                shown.Add(top);
        }
        return shown;
    }

    /// <summary>One curve of a member is carried by several component fields; one max is only
    /// true if they all share their segment ranges.</summary>
    private static bool Aligned(IReadOnlyList<IReadOnlyList<SpanPiece>> own)
    {
        for (var c = 1; c < own.Count; c++)
        {
            if (own[c].Count != own[0].Count)
                return false;
            for (var p = 0; p < own[0].Count; p++)
                if (own[c][p].Intervals != own[0][p].Intervals ||
                    own[c][p].Curves != own[0][p].Curves ||
                    !own[c][p].TEnd.SequenceEqual(own[0][p].TEnd))
                    return false;
        }
        return true;
    }

    /// <summary>The maximum along one member: the pieces and the member's straight path, and
    /// the curve of piece i segment k together with the ID of its governing load case (null
    /// for one load case).</summary>
    private static MemberPeak Peak(string member, IReadOnlyList<SpanPiece> pieces,
        IReadOnlyList<(Vec3d Start, Vec3d End)> path,
        Func<int, int, (Poly Curve, string Governor)> curve, Func<double, double> value)
    {
        MemberPeak peak = null;
        // Pieces beyond the member's path count are skipped, so a member with fewer drawn segments
        // than result pieces only reports peaks on the segments it can place.
        for (var p = 0; p < pieces.Count && p < path.Count; p++)
            if (pieces[p].HasField)
                for (var k = 0; k < pieces[p].Intervals; k++)
                {
                    var (t0, t1) = pieces[p].Interval(k);
                    // Empty or reversed intervals have no range to search and are skipped.
                    if (t1 > t0)
                    {
                        var (curve_, governor) = curve(p, k);
                        var (t, v) = curve_.Peak(t0, t1);
                        var shown = value(v);
                        // A strict greater-than keeps the first of several equal maxima.
                        if (peak is null || shown > peak.ValueM)
                        {
                            var (start, end) = path[p];
                            // The peak is placed by linear interpolation along the piece's
                            // straight path: t = 0.25 on a path from 0 to 8 m puts it at 2 m.
                            peak = new MemberPeak(member, shown, start + (end - start) * t, governor);
                        }
                    }
                }
        return peak;
    }

    /// <summary>The straight path of every member, one entry per segment in segment order; the
    /// first piece seen for a segment supplies its endpoints.</summary>
    private static Dictionary<string, IReadOnlyList<(Vec3d Start, Vec3d End)>> Paths(IEnumerable<SolidPiece> pieces) =>
        pieces.Where(p => !p.Surface)
            .GroupBy(p => p.MemberId, StringComparer.Ordinal)
            .ToDictionary(
                g => g.Key,
                g => (IReadOnlyList<(Vec3d Start, Vec3d End)>)g.GroupBy(p => p.Segment)
                    .OrderBy(s => s.Key)
                    .Select(s => (s.First().PathStart, s.First().PathEnd))
                    .ToList(),
                StringComparer.Ordinal);
}
