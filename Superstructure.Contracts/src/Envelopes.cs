namespace Superstructure.Contracts;

/// <summary>
/// Envelopes of analysis results. Displacements are vectors, so a two-sided envelope cannot be taken
/// component by component without breaking the triangles and the ground. Two reductions are built
/// here, each honest at its point (IntegrityAndGovernance §Envelopes):
/// Worst is the point's value of greater magnitude over the two ends, at its sign — the reduction a design check reads a
/// combination over (EC0 §6.4.3.2: the unfavourable value), so the design view's continuous surface
/// never dips under the contour banding's own value at the same point;
/// Max is the two computed ends overlaid — the solver's own enclosure, so no value is invented and
/// every reported extreme is present (IntegrityAndGovernance §Envelopes).
/// </summary>
public static class Envelopes
{
    /// <summary>The value of greater magnitude of the two at each point, at its own sign. The arrays are taken at their common length, since two ends can carry differently many points. An empty input gives an empty envelope.</summary>
    public static float[] Worst(float[] max, float[] min)
    {
        // Two ends can carry differently many points; only the shared part is compared, so 5 and 3
        // values give 3.
        var count = Math.Min(max.Length, min.Length);
        var result = new float[count];
        // The sign is kept and a tie goes to max, so max 2 and min -5 give -5.
        for (var i = 0; i < count; i++) result[i] = Math.Abs(max[i]) >= Math.Abs(min[i]) ? max[i] : min[i];
        return result;
    }

    /// <summary>The three-vector reading of the same reduction: the whole vector of the end whose magnitude is greater at each node — the one unfavourable extreme combination per node, never the two ends averaged or summed (EC0 §6.4.3.2). A trailing partial triple (a malformed input whose length is not a multiple of 3) is dropped, never filled.</summary>
    public static float[] WorstVectors(float[] max, float[] min)
    {
        // The shorter length is rounded down to whole triples, so 7 and 9 floats give 6.
        var count = Math.Min(max.Length, min.Length) / 3 * 3;
        var result = new float[count];
        for (var i = 0; i < count; i += 3)
        {
            var lengthMax = max[i] * max[i] + max[i + 1] * max[i + 1] + max[i + 2] * max[i + 2];
            var lengthMin = min[i] * min[i] + min[i + 1] * min[i + 1] + min[i + 2] * min[i + 2];
            // Whole vectors are compared by squared length, so no square root is needed, and on a
            // tie the max end's vector is kept.
            var node = lengthMax >= lengthMin ? max : min;
            result[i] = node[i]; result[i + 1] = node[i + 1]; result[i + 2] = node[i + 2];
        }
        return result;
    }

    /// <summary>The Worst reading reduced each: the value of greater magnitude of the two, of every analysed item of a case total (reactions, equilibrium), as found in the items themselves.</summary>
    public static double[] WorstEach(IReadOnlyList<double> max, IReadOnlyList<double> min)
    {
        var count = Math.Min(max.Count, min.Count);
        var result = new double[count];
        // As in Worst, the sign is kept and a tie goes to max, so max 3 and min -3 give 3.
        for (var i = 0; i < count; i++) result[i] = Math.Abs(max[i]) >= Math.Abs(min[i]) ? max[i] : min[i];
        return result;
    }

    /// <summary>The Worst reading of two vectors component by component (a node's clearance): the value of greater magnitude of the two, per component, never a sum.</summary>
    public static Vec3d WorstEach(Vec3d max, Vec3d min)
    {
        static double W(double a, double b) => Math.Abs(a) >= Math.Abs(b) ? a : b;
        return new(W(max.X, min.X), W(max.Y, min.Y), W(max.Z, min.Z));
    }

    /// <summary>One result of an end pair, the side chosen: Worst the value of greater magnitude, Max the maximum end, Min the minimum end.</summary>
    public static double[] Side(IReadOnlyList<double> max, IReadOnlyList<double> min, EnvelopeReduction side) =>
        side switch { EnvelopeReduction.Max => [.. max], EnvelopeReduction.Min => [.. min], _ => WorstEach(max, min) };

    /// <summary>One result of an end pair, the side chosen (see the array form).</summary>
    public static Vec3d Side(Vec3d max, Vec3d min, EnvelopeReduction side) =>
        side switch { EnvelopeReduction.Max => max, EnvelopeReduction.Min => min, _ => WorstEach(max, min) };

    /// <summary>One scalar of an end pair, the side chosen.</summary>
    public static double Side(double max, double min, EnvelopeReduction side) =>
        side switch { EnvelopeReduction.Max => max, EnvelopeReduction.Min => min, _ => Math.Abs(max) >= Math.Abs(min) ? max : min };

    /// <summary>
    /// The two solved ends of one scope's results: the ends as solved (Max, then Min), or the envelope over them by the chosen
    /// <paramref name="side"/> (<see cref="EnvelopeReduction.Worst"/>, the unfavourable extreme). Null when the two are not
    /// the same shape and fingerprint, so an envelope is never invented. DRY: serving, the service layer, and any client
    /// compute the worst envelope this one way — never its own copy.
    /// </summary>
    public static MeshArraysView? Arrays(MeshArraysView max, MeshArraysView min, EnvelopeReduction side)
    {
        // The Max and Min sides return an end as solved before the null and fingerprint checks, so
        // only Worst needs the two ends to match.
        if (side == EnvelopeReduction.Max) return max;
        if (side == EnvelopeReduction.Min) return min;
        if (max is null || min is null || max.Fingerprint != min.Fingerprint) return null;    // never invent an envelope

        var scalars = new Dictionary<string, ScalarField>();
        foreach (var (name, a) in max.Scalars)
        {
            // A scalar present in only one end is dropped, never filled from the other.
            if (!min.Scalars.TryGetValue(name, out var b)) continue;
            var values = Worst(a.Values, b.Values);
            var lowest = float.PositiveInfinity;
            var highest = float.NegativeInfinity;
            foreach (var v in values) { lowest = Math.Min(lowest, v); highest = Math.Max(highest, v); }
            // An empty field gets a 0 to 0 range rather than the infinite starting values.
            if (values.Length == 0) lowest = highest = 0f;
            scalars[name] = new ScalarField(name, a.Unit, values, lowest, highest) { Palette = a.Palette, EnvelopePurpose = a.EnvelopePurpose };
        }

        // The fingerprint, the palette and each field's unit and palette come from the max end,
        // since both ends are known to share the fingerprint.
        return new MeshArraysView(max.Fingerprint, WorstVectors(max.DisplacementsM, min.DisplacementsM), scalars, max.Palette)
        {
            RotationsRad = WorstVectors(max.RotationsRad, min.RotationsRad),
            EnvelopePurpose = max.EnvelopePurpose
        };
    }

    /// <summary>The solve a reported result's combinations are solved by (IntegrityAndGovernance §Envelopes): deflection over the SLS combinations, member design and reactions over the ULS. <paramref name="reported"/> is the one a load case or a combined result of the view is reported with; the result's own kind (<paramref name="own"/>) holds for everything else. One place decides it, so the display and an export never disagree.</summary>
    public static ResultKind FoldedOver(ResultPurpose reported, ResultKind own) => reported switch
    { ResultPurpose.Deflection => ResultKind.Sls, ResultPurpose.MemberDesign or ResultPurpose.Reactions => ResultKind.Uls, _ => own };

    /// <summary>
    /// The names the governor attribution reports (IntegrityAndGovernance §Envelopes) resolve by: every combination of the
    /// provider's cases, then every typed clearance path's corner mapping — the same dictionary each host builds, in one place.
    /// </summary>
    public static Dictionary<string, string> GovernorNames(IEnumerable<CaseInfo> cases,
        params IReadOnlyDictionary<string, string>?[] corners)
    {
        var names = new Dictionary<string, string>(StringComparer.Ordinal);
        // Case ids come first, so a corner mapping with the same id replaces the case's name; a
        // null mapping adds nothing.
        foreach (var c in cases) names[c.Id] = c.Name;
        foreach (var map in corners)
            foreach (var (id, name) in map ?? new Dictionary<string, string>()) names[id] = name;
        return names;
    }

    /// <summary>
    /// The legend title a result is drawn under and an export records (Standards §Hard Rule 16, Hard Rule 7): the case's name,
    /// or the derived envelope's reduction spelled over the <paramref name="folded"/> kind — "SLS envelope, max", "ULS envelope,
    /// worst" — what the value is over, never "combination". "" for nothing, so every host shows the same verdict (U7).
    /// </summary>
    public static string Label(ResultSelection s, ResultKind folded) =>
        s.Case?.Name ??
        (s.Envelope ? ResultCaseChoice.KindName(folded) + " envelope, " + ResultSelection.Sides.Plain(s.Side) : "");

    /// <summary>A result purpose spoken as the combinations the solve folds over (IntegrityAndGovernance §Envelopes).</summary>
    public static string PurposeText(ResultPurpose p) => p switch
    {
        ResultPurpose.Deflection => "the combinations used for deflection (SLS)",
        ResultPurpose.MemberDesign => "the combinations used for member design (ULS)",
        ResultPurpose.Reactions => "the combinations used for reactions",
        ResultPurpose.Stability => "the combinations used for stability",
        ResultPurpose.Accidental => "the accidental combinations",
        ResultPurpose.Fire => "the fire combinations",
        _ => "the app's envelope set",
    };

    /// <summary>The note the enumerating host states in the envelope it reduces (null where its combinations already are its result's kind) — one observed wording for every host, never copied.</summary>
    public static string? FoldNote(ResultSelection s, ResultKind folded) =>
        s.Envelope && s.Kind is { } k && k != folded
            ? $"The envelope of this result is always over the {ResultCaseChoice.KindName(folded)} combinations, whichever list it is picked from."
            : null;
}
