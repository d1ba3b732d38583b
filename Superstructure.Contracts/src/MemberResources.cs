using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// The fields of <see cref="FramingDetails"/>, thin wrappers around the details themselves.
/// </summary>
public static class FramingDetailsObject
{
    public static readonly PassThrough<FramingDetails> Table = new(
        "Framing details", Nicknames.Of("Framing details"),
        "Create or edit framing details: how secondary beams are laid in a framing or a mass.",
        () => FramingDetails.Default,
        new PassField<FramingDetails>(
            "Count", "Cnt",
            "Number of beams in the bay. Wins over Max spacing; 0 goes back to the spacing. Default: none",
            FieldKind.Integer,
            d => d.Count,
            (d, v) =>
            {
                // Zero is not refused. It clears the count, so Max spacing applies again, which is
                // why reading the field can give no value.
                int n = ModellingFields.Whole(v);
                return n < 0
                    ? throw new FieldException("a count cannot be negative.")
                    : d with { Count = n == 0 ? null : n };
            }),
        new PassField<FramingDetails>(
            "Max spacing", "Sp",
            "Largest gap between beams, used when no Count is given. Default: 2 m",
            FieldKind.Number,
            d => d.MaxSpacingM,
            (d, v) =>
            {
                double gap = FieldValues.Number(v);
                // Zero, negative numbers, NaN and infinity are all refused, so a spacing that is
                // set always gives a finite number of beams.
                return gap > 0 && double.IsFinite(gap)
                    ? d with { MaxSpacingM = gap }
                    : throw new FieldException("a spacing must be more than zero.");
            }) { Unit = Quantity.Length },
        new PassField<FramingDetails>(
            "Flip", "Fl",
            "True swaps the spacing and span directions: beams step along c0 to c3 and span c0 to c1. Default: false",
            FieldKind.Boolean,
            d => d.Flip, (d, v) => d with { Flip = FieldValues.Boolean(v) }),
        new PassField<FramingDetails>(
            "Edge beams", "E",
            "True also lays a beam on each side the beams run along. Framing only. Default: false",
            FieldKind.Boolean,
            d => d.EdgeBeams, (d, v) => d with { EdgeBeams = FieldValues.Boolean(v) }),
        new PassField<FramingDetails>(
            "Type", Nicknames.Of("Type"),
            "Type of the beams. Framing only. Default: Beam",
            FieldKind.Choice,
            d => Choices.MemberType.NameOf(d.Type),
            (d, v) => Choices.MemberType.Parse(FieldValues.Text(v)) is { } kind
                ? d with { Type = kind }
                : throw new FieldException($"\"{v}\" is not one of {Choices.MemberType.Describe()}."))
        { Choices = Choices.MemberType.Names },
        // A framing lays its beams fixed, so it refuses releases other than fixed.
        ReleaseFields.Of<FramingDetails>("Release Start", "ReS", "the start of each secondary beam",
            d => d.Releases.A, (d, r) => d with { Releases = d.Releases with { A = r } }),
        ReleaseFields.Of<FramingDetails>("Release End", "ReE", "the end of each secondary beam",
            d => d.Releases.B, (d, r) => d with { Releases = d.Releases with { B = r } }))
    {
        // Count wins over Max spacing; saying so when both are given saves a surprise.
        Remark = given => given[0] != null && given[1] != null
            ? "Count and Max spacing both given: the count is used."
            : null,
    };
}

/// <summary>
/// Bays are four-sided, so every outline is reduced to exactly four corners or refused.
/// </summary>
public static class FramingObject
{
    /// <summary>
    /// The largest fraction of the bay's area that straightening an outline to four corners may cut off.
    /// </summary>
    public const double BayChangeLimit = 0.1;

    /// <summary>
    /// Why an outline cannot be straightened to four corners, in plain words.
    /// </summary>
    public const string TooMuchChange = "straightening it to four would change the bay by more than a tenth";

    /// <summary>
    /// The four corners from the outline given: one polyline, or a list of points.
    /// </summary>
    private static IReadOnlyList<Vec3d> Quad(object? v)
    {
        var items = ModellingFields.Items(v).ToList();
        // A single polyline item is checked first. Otherwise every item must be a point, and a mix
        // of the two ends with the last refusal.
        if (items.Count == 1 && items[0] is IReadOnlyList<Vec3d> ring)
        {
            var corners = FourCorners(ring, out bool tooFew);
            return corners ?? throw new FieldException(tooFew
                ? $"the polyline has {ring.Count} corners; a framing takes four."
                : $"the polyline has {ring.Count} corners, and {TooMuchChange}; a framing takes four.");
        }
        // An empty input passes this check and then fails as too few points.
        if (items.All(i => i is Vec3d))
        {
            var corners = FourCorners(items.Cast<Vec3d>().ToList(), out bool tooFew);
            return corners ?? throw new FieldException(tooFew
                ? $"{items.Count} points; a framing takes four corners."
                : $"{items.Count} points, and {TooMuchChange.Replace("it", "them")}; a framing takes four corners.");
        }
        // Reached when the items are neither one polyline nor all points.
        throw new FieldException("four corner points, or one closed polyline.");
    }

    /// <summary>
    /// The four corners of an outline. Repeated points, and a last point repeating the first, are
    /// dropped; more than four corners are straightened to four, unless that would cut off more than
    /// <see cref="BayChangeLimit"/> of the area. <paramref name="tooFew"/> tells whether fewer than
    /// four corners were left.
    /// </summary>
    public static IReadOnlyList<Vec3d>? FourCorners(IReadOnlyList<Vec3d> outline, out bool tooFew)
    {
        // Repeated points, and a last point that repeats the first, are dropped.
        var pts = new List<Vec3d>(outline.Count);
        // Points within 1e-9 of the previous kept point are dropped, so a point held several times
        // in a row counts once.
        foreach (var p in outline)
            if (pts.Count == 0 || pts[^1].DistanceTo(p) > 1e-9) pts.Add(p);
        while (pts.Count > 1 && pts[0].DistanceTo(pts[^1]) <= 1e-9) pts.RemoveAt(pts.Count - 1);
        // Fewer than four distinct corners is reported apart from too much change, so the caller
        // can give each case its own message.
        tooFew = pts.Count < 4;
        if (tooFew) return null;
        if (pts.Count == 4) return pts;

        // Straightening drops the corner whose edges turn least, and on a tie the one cutting off the
        // least area, until four corners are left.
        var ring = new List<Vec3d>(pts);
        // The shoelace |2A| = |Σ aᵢ×bᵢ|, the area both ways round, without assuming which.
        var signedDouble = Vec3d.Zero;
        // The cross products are summed as vectors before the length is taken, so a ring going
        // either way gives the same positive value. For a unit square at the origin the sum is (0,
        // 0, 2).
        for (int i = 0; i < ring.Count; i++) signedDouble += ring[i].Cross(ring[(i + 1) % ring.Count]);
        double twiceArea = signedDouble.Length;
        double removed = 0;
        while (ring.Count > 4)
        {
            // Each pass drops the corner with the smallest turn. A corner on a straight edge turns
            // 0 and cuts off no area, so it is removed for free.
            int drop = 0;
            double least = double.PositiveInfinity, leastArea2 = double.PositiveInfinity;
            for (int i = 0; i < ring.Count; i++)
            {
                var into = ring[i] - ring[(i + ring.Count - 1) % ring.Count];
                var onward = ring[(i + 1) % ring.Count] - ring[i];
                double area2 = into.Cross(onward).Length; // |2A| of this corner and its neighbours.
                // Atan2 of the cross length and the dot gives the turn in 0..π. Ties within 1e-12
                // go to the smaller triangle.
                double angle = Math.Atan2(area2, into.Dot(onward));
                if (angle < least - 1e-12 || (Math.Abs(angle - least) <= 1e-12 && area2 / 2 < leastArea2))
                {
                    least = angle; leastArea2 = area2 / 2; drop = i;
                }
            }
            // The area cut off by each dropped corner adds up.
            removed += leastArea2;
            // Dropping one corner at a time means each turn is measured against the neighbours
            // still left in the ring.
            ring.RemoveAt(drop);
        }

        // Refused when the dropped corners cut off more than BayChangeLimit of the area.
        return removed > BayChangeLimit * (twiceArea / 2) ? null : ring;
    }

    /// <summary>
    /// Replaces the details, after holding the releases to the one value they can have.
    /// </summary>
    private static FramingSpec Details(FramingSpec f, FramingDetails d)
        => d.Releases == MemberReleases.Fixed ? f with { Details = d }
            : throw new FieldException("a framing lays its beams fixed, so the releases are left out. Set releases on the beams themselves.")
                { Partial = f with { Details = d with { Releases = MemberReleases.Fixed } } };

    /// <summary>
    /// The default framing has no corners, so it stays incomplete until an Outline is set.
    /// </summary>
    public static readonly PassThrough<FramingSpec> Table = new(
        "Framing", Nicknames.Of("Framing"),
        "Create or edit a framing: secondary beams across a four-sided bay.",
        () => new FramingSpec("", Array.Empty<Vec3d>()),
        new PassField<FramingSpec>(
            "Outline", "O",
            "Four corner points or a closed polyline, c0 to c3; more corners are straightened to four. Beams step along c0 to c1 and span c0 to c3. Required",
            FieldKind.Generic,
            f => f.Corners.Count == 4 ? new object[] { f.Corners } : null,
            (f, v) => f with { Corners = Quad(v) }) { List = true },
        new PassField<FramingSpec>(
            "Line section", Nicknames.Of("Line section"),
            "Section of the beams, from Line section. Default: the model's",
            FieldKind.Object,
            f => f.Section,
            (f, v) => f with { Section = ModellingFields.LineSection(v) }),
        new PassField<FramingSpec>(
            "Framing details", Nicknames.Of("Framing details"),
            "Count or spacing, flip, edge beams and type, from Framing details. Default: at most 2 m apart",
            FieldKind.Object,
            f => f.Details,
            (f, v) => v is FramingDetails d ? Details(f, d)
                : throw new FieldException($"a {v.GetType().Name} is not Framing details.")))
    {
        // The corners are required: without them there is no bay to frame.
        Complete = f => f.Corners.Count == 4 ? null
            : "A framing needs an Outline: four corner points or a closed polyline.",
        KeyKind = "framing", WithKey = (f, key) => f with { Key = key },
    };
}
