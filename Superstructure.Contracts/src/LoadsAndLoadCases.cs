using System.Globalization;
using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>
/// Gravity on the model, scaled by a factor, in the case it names.
/// </summary>
public sealed record GravitySpec(string Key, LoadCaseSpec? Case, double Factor)
{
    /// <summary>
    /// Origin is not serialized, so it is lost when a spec is saved and read back.
    /// </summary>
    [JsonIgnore]
    public ModelVersion? Origin { get; init; }

    /// <summary>
    /// The factor prints in invariant culture with at most three decimals, so 1.5 reads "1.5" in
    /// any locale. With no case, the text names the self weight case.
    /// </summary>
    public override string ToString() =>
        $"Gravity × {Factor.ToString("0.###", CultureInfo.InvariantCulture)}, {Case?.Name ?? "the model's Self weight case"}";
}

/// <summary>
/// One load: who it names, and how it points - <c>ForceEnd</c> against the
/// direction it bears on, <see cref="Axes"/> against the element's, and
/// <c>PlainMoment</c> for a bare moment, which ANSYS will otherwise distribute
/// over two elements. A moment is two vectors: <c>Moment</c> on the whole, or
/// <c>Moment</c> and <c>MomentEnd</c> ramping from one end to the other.
/// <c>metresPerLength</c> is how many metres one unit of the file's members
/// measure in - for scaling the force (and a moment), so that a length lesson
/// gives the same answer in millimetres as in metres. A reading sets the factor
/// once, from the file's own <c>LENGTH</c> line. 1, the default, means the
/// presented length is already in metres.
/// </summary>
public sealed record LoadDetails
{
    public Vec3d? ForceEnd { get; init; }

    public double? Start { get; init; }

    public double? End { get; init; }

    public LoadAxes? Axes { get; init; }

    public Vec3d? Moment { get; init; }

    public Vec3d? MomentEnd { get; init; }

    /// <summary>
    /// Where the figure is measured from, in the load's element's own axes -
    /// <see cref="LoadAxes.Global"/> reads on the global, <see cref="LoadAxes.Local"/>
    /// on the element's own. Not in metres: use <see cref="MetresPerLength"/>.
    /// </summary>
    public Vec3d? OffsetM { get; init; }

    public SurfacePattern? Pattern { get; init; }

    public Vec3d? InPlane { get; init; }

    /// <summary>
    /// At 1 the lengths are already metres. A millimetre file would set 0.001.
    /// </summary>
    public double MetresPerLength { get; init; } = 1d;

    /// <summary>
    /// Of sets this only for member point loads.
    /// </summary>
    public bool PlainMoment { get; init; }

    /// <summary>Null for anything that is not a load.</summary>
    public static LoadDetails? From(object? value) =>
        value switch
        {
            LoadDetails details => details,
            not null when Loads.IsLoad(value) => Of(value),
            _ => null,
        };

    /// <summary>
    /// Case order matters. A line load laid on surfaces must be matched before the general
    /// LineLoadSpec case, or its own fields would be read instead of those of the free line load it
    /// holds.
    /// </summary>
    public static LoadDetails Of(object load) =>
        load switch
        {
            LineLoadSpec { InSurfaces: not null and var surface } => Of(surface),

            SurfaceLineLoadSpec { ForceEnd: var end, Axes: var axes } =>
                new LoadDetails { ForceEnd = end, Axes = axes },

            LineLoadSpec { Start: var start, End: var end, ForceEnd: var forceEnd, Axes: var axes, Moment: var moment, MomentEnd: var momentEnd, OffsetM: var offset } =>
                new LoadDetails
                {
                    Start = start, End = end, ForceEnd = forceEnd, Axes = axes,
                    Moment = moment, MomentEnd = momentEnd, OffsetM = offset,
                },

            MemberPointLoadSpec { Moment: var moment, OffsetM: var offset } =>
                new LoadDetails { Moment = moment, OffsetM = offset, PlainMoment = true },

            SurfaceLoadSpec { Pattern: var pattern, InPlane: var inPlane, OffsetM: var gap } =>
                new LoadDetails
                {
                    Pattern = pattern, InPlane = inPlane,
                    OffsetM = new Vec3d(0, 0, gap),
                },

            _ => new LoadDetails(),
        };

    public override string ToString()
    {
        // Parts are listed in a fixed order, so equal details always read the same.
        var parts = new List<string>();

        if (ForceEnd is not null)
        {
            parts.Add("end force");
        }

        // Start 0 and End 1 (the defaults when unset) span the whole member and are not mentioned.
        // Start 0.25 with no End reads "0.25 to 1".
        if ((Start ?? 0d) != 0d || (End ?? 1d) != 1d)
        {
            parts.Add(FormattableString.Invariant($"{Start ?? 0:0.###} to {End ?? 1:0.###}"));
        }

        // Local axes are taken as the default, so only other axes are named.
        if (Axes is { } axes and not LoadAxes.Local)
        {
            parts.Add(Choices.Axes.Plain(axes));
        }

        if (Moment is not null || MomentEnd is not null)
        {
            parts.Add("moment");
        }

        // A zero-length offset counts as no offset.
        if (OffsetM is { Length: > 0d })
        {
            parts.Add("offset");
        }

        if (Pattern is SurfacePattern.Hydrostatic)
        {
            parts.Add("hydrostatic");
        }

        if (InPlane is { Length: > 0d })
        {
            parts.Add("in-plane");
        }

        // With nothing set, only the bare title is returned.
        return parts.Count == 0 ? "Load details" : $"Load details: {string.Join(", ", parts)}";
    }
}

/// <summary>
/// The case that an imposed load belongs to. A bare name, the same in every case
/// file it appears in: two files that each say "Live" share that load case.
/// </summary>
public static class LoadCases
{
    public const string DefaultName = "Imposed";

    public const string SelfWeightName = "Self weight";

    /// <summary>
    /// Trimming keeps " Live " and "Live" as one case: both get the key "case:Live".
    /// </summary>
    public static LoadCaseSpec ByName(string name) =>
        new($"case:{name.Trim()}", name.Trim(), LoadCaseKind.Imposed);

    /// <summary>Unsaid, a load is imposed - the case the name "Imposed" always was.</summary>
    public static LoadCaseSpec Default => ByName(DefaultName);

    /// <summary>
    /// The factor a kind carries unsaid: a self-weight case carries the structure's
    /// own weight, and any other case has to switch it on. The one place this is
    /// decided - the save, the load-in and the ANSYS writer all ask here.
    /// </summary>
    public static double DefaultSelfWeight(LoadCaseKind k) =>
        k switch
        {
            LoadCaseKind.SelfWeight => 1d,
            _ => 0d,
        };

    /// <summary>
    /// The key is the same as the imposed case of that name. Only Kind tells the two apart.
    /// </summary>
    public static LoadCaseSpec SelfWeightByName(string name) =>
        ByName(name) with { Kind = LoadCaseKind.SelfWeight };

    /// <summary>
    /// A load case by value or by name - and the one thing a command's or a
    /// load's case may be made of, so that they all read the same way. Anything
    /// else names nothing.
    /// </summary>
    public static LoadCaseSpec Of(object? value) =>
        value is LoadCaseSpec caseSpec
            ? caseSpec
            : FieldValues.Text(value).Trim() is { Length: > 0 } text
                ? FromText(text)
                : throw new FieldException("a case is a Load case, or a case's name.");

    /// <summary>
    /// Reads a case off what it is written as: a name, and a kind after it in
    /// brackets like <c>Wind (x80%)</c> when that is not an imposed case - which
    /// is how a case already loaded in is matched again, whatever it is.
    /// </summary>
    public static LoadCaseSpec FromText(string text)
    {
        var trimmed = text.Trim();

        // The last " (" is taken, so a name that itself holds brackets keeps them. "open > 0"
        // means a kind with no name before it is never split off.
        var open = trimmed.LastIndexOf(" (", StringComparison.Ordinal);

        // If the bracketed text matches no kind's plain wording, the loop finds nothing and the
        // whole text, brackets included, becomes an imposed case's name.
        if (open > 0 && trimmed.EndsWith(')'))
        {
            // This is the text between " (" and the closing ")". For "Live (K)" it is "K".
            var kind = trimmed[(open + 2)..^1];

            foreach (var k in Enum.GetValues<LoadCaseKind>())
            {
                if (Choices.LoadCaseKind.Plain(k) == kind)
                {
                    // The name is cut before the space, so "Live (K)" yields the name "Live" with
                    // that kind.
                    return ByName(trimmed[..open]) with { Kind = k };
                }
            }
        }

        return ByName(trimmed);
    }
}

/// <summary>
/// The loads that act on a structure - and saying which a value is. One place, so
/// that putting a load where it does not belong names it once.
/// </summary>
public static class Loads
{
    /// <summary>Whether a value is a load, of whatever kind.</summary>
    public static bool IsLoad(object? value) =>
        value is PointLoadSpec or LineLoadSpec or SurfaceLineLoadSpec or MemberPointLoadSpec or AreaLoadSpec or SurfaceLoadSpec or SettlementSpec or GravitySpec;

    /// <summary>
    /// What a value is, for naming it in the words the skill uses. This is only
    /// asked of things already known to be a load. Anything unknown says its
    /// own type.
    /// </summary>
    public static string Describe(object? load) =>
        load switch
        {
            PointLoadSpec => "a point load",
            LineLoadSpec => "a line load",
            SurfaceLineLoadSpec => "a free line load",
            MemberPointLoadSpec => "a member point load",
            AreaLoadSpec => "an area load",
            SurfaceLoadSpec => "an area load on a surface member",
            SettlementSpec => "a settlement",
            GravitySpec => "gravity",
            _ => $"a {load!.GetType().Name}",
        };

    /// <summary>
    /// Why something is not a load on its own, when it is another kind of load -
    /// and the whole of it whenever a command asks to build one, so that every
    /// one of them answers alike. A command names an argument the way a model
    /// does: in its own <c>values</c> key.
    /// </summary>
    public static string NotThisLoad(string name, string component, object? value, string typeName) =>
        IsLoad(value)
            ? $"{name}: {Describe(value)} is edited on its own component, not on {component}."
            : $"{name}: a {typeName} is not a load.";

    /// <summary>
    /// The case a load acts in - every kind of load has one, which is what lets
    /// the summary tally a case's weight whatever it holds. Null for something
    /// that is not a load, and for a gravity spec that names no case.
    /// </summary>
    public static LoadCaseSpec? CaseOf(object load) =>
        load switch
        {
            PointLoadSpec l => l.Case,
            LineLoadSpec l => l.Case,
            SurfaceLineLoadSpec l => l.Case,
            MemberPointLoadSpec l => l.Case,
            AreaLoadSpec l => l.Case,
            SurfaceLoadSpec l => l.Case,
            SettlementSpec l => l.Case,
            GravitySpec l => l.Case,
            _ => null,
        };

    /// <summary>
    /// Adds a load to the definition's list for its kind, with its arrival set
    /// to the one given - or, unset, the load's own. A line load laid on
    /// surfaces goes in as the free line load it holds. False for something
    /// that is not a load.
    /// </summary>
    public static bool AddTo(Definition d, object load, Arrival? at = null)
    {
        switch (load)
        {
            case PointLoadSpec l:
                d.PointLoads.Add(l with { At = at ?? l.At });
                return true;

            // This must stay above the plain LineLoadSpec case. Otherwise a line load on surfaces
            // would be added to LineLoads instead of as the free line load it holds.
            case LineLoadSpec { InSurfaces: { } surface } l:
                d.SurfaceLineLoads.Add(surface with { At = at ?? surface.At });
                return true;

            case LineLoadSpec l:
                d.LineLoads.Add(l with { At = at ?? l.At });
                return true;

            case SurfaceLineLoadSpec l:
                d.SurfaceLineLoads.Add(l with { At = at ?? l.At });
                return true;

            case MemberPointLoadSpec l:
                d.MemberPointLoads.Add(l with { At = at ?? l.At });
                return true;

            case AreaLoadSpec l:
                d.AreaLoads.Add(l with { At = at ?? l.At });
                return true;

            case SurfaceLoadSpec l:
                d.SurfaceLoads.Add(l with { At = at ?? l.At });
                return true;

            case SettlementSpec l:
                d.Settlements.Add(l with { At = at ?? l.At });
                return true;

            // Gravity takes no arrival, so any given "at" is dropped here and the spec is added as
            // it stands.
            case GravitySpec l:
                d.Gravity.Add(l);
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Every place a load acts at, whatever shape it is given in - for the places
    /// that only ever need to know where a load is: naming the nodes it touches,
    /// and the bank a width analysis measures to.
    /// </summary>
    public static IEnumerable<Vec3d> Places(object load) =>
        load switch
        {
            PointLoadSpec point => (point.Point is { } one ? [one] : Array.Empty<Vec3d>()).Concat(point.More ?? Array.Empty<Vec3d>()),
            SettlementSpec settlement => (settlement.Point is { } one ? [one] : Array.Empty<Vec3d>()).Concat(settlement.More ?? Array.Empty<Vec3d>()),
            LineLoadSpec { Polyline: { } placed } => placed,
            LineLoadSpec line => line.Member?.Vertices ?? Array.Empty<Vec3d>(),
            SurfaceLineLoadSpec line => line.Polyline,
            MemberPointLoadSpec point => point.Member?.Vertices ?? Array.Empty<Vec3d>(),
            AreaLoadSpec { Surface: { } bank } => bank.Vertices,
            AreaLoadSpec area => area.Polygon,
            SurfaceLoadSpec surfaceLoad => surfaceLoad.Surface?.Vertices ?? Array.Empty<Vec3d>(),
            _ => Array.Empty<Vec3d>(),
        };

    /// <summary>
    /// This converts SI to kilo-units with up to two decimals, so 12500 gives "12.5".
    /// </summary>
    internal static string Kilo(double si) => (si / 1000).ToString("0.##", CultureInfo.InvariantCulture);
}
