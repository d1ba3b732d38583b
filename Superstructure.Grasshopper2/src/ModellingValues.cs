using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Types.Colour;
using Rhino.Geometry;
using Superstructure.Contracts;
using GeoMath = System.Math;
using GhColour = Grasshopper2.Types.Colour.Colour;

namespace Superstructure.Grasshopper2;

/// <summary>
/// What the metadata of the modelling components' geometry says — their shared structural
/// vocabulary, read and written.
/// </summary>
internal static class ModellingValues
{
    /// <summary>
    /// How far a plane's up axis may lean.
    /// </summary>
    public const double Tilt = 1e-6;

    /// <summary>
    /// True where a tie carries the modelling kind, or — <c>null</c> — any of them.
    /// </summary>
    public static bool Carries(MetaData meta, string kind = null) =>
        meta is not null && meta.Names().Any(n => n.Count > 2 && n[0] == "Structural" &&
            (kind is null ? StructuralNames.ModellingKinds.Contains(n[1]) : n[1] == kind));

    /// <summary>
    /// The written values replacing their stale twins, nothing else touched: <paramref name="meta"/>
    /// minus the names of <c>written</c> it keeps no longer, merged with what is carried —
    /// one call, so the stale names are settled before the carried ones are joined.
    /// </summary>
    public static MetaData Replace(MetaData meta,
        IReadOnlyList<MetaName> written, List<(MetaName Name, MetaValue Value)> entries)
    {
        // Fresh holds only the names this write carries.
        MetaData fresh = MemberValues.Bundle(entries);
        // With nothing already carried, fresh is the whole result and there is no stale name to
        // clear.
        if (meta.Count == 0) return fresh;
        HashSet<MetaName> now = new(fresh.Names());
        // Stale names are the ones this writer owns but no longer carries, such as bounds dropped
        // after a series becomes unbounded. Names it never writes are left in place.
        MetaName[] stale = meta.Names().Where(n => written.Contains(n) && !now.Contains(n)).ToArray();
        // Removal comes before the merge so a dropped value cannot survive beside the fresh ones.
        if (stale.Length != 0) meta = meta.Remove(stale);
        // OtherFirst lets the fresh values win wherever a name appears on both sides.
        return meta.Merge(fresh, MergeBehaviour.OtherFirst);
    }

    /// <summary>Millimetres from the metres geometry carries, rounded to nine decimals.</summary>
    public static double Mm(double metres) => GeoMath.Round(metres * 1000d, 9);

    /// <summary>What carries <paramref name="colour"/> — Grasshopper's own of that name.</summary>
    public static (MetaName, MetaValue) Colour(Rgb colour) =>
        (StandardNames.Display.Colour, MemberValues.Value(GhColour.FromRgb(colour.R, colour.G, colour.B, 1f)));

    /// <summary>A carried text, trimmed — <c>null</c> where absent or spaces.</summary>
    public static string Text(MetaData meta, MetaName name) =>
        meta is not null && MemberValues.Carried(meta, name, "a text", null, out string value)
        && !string.IsNullOrWhiteSpace(value) ? value.Trim() : null;

    /// <summary>A carried finite number, or <c>null</c>.</summary>
    public static double? Number(MetaData meta, MetaName name) =>
        meta is not null && MemberValues.Carried(meta, name, "a number", null, out double value)
        && double.IsFinite(value) ? value : null;

    /// <summary>A carried whole number, or <c>null</c> — scripts carry count-shaped numbers as doubles.</summary>
    public static int? Whole(MetaData meta, MetaName name) =>
        Number(meta, name) is { } value ? (int)GeoMath.Round(value) : null;

    /// <summary>A carried boolean, or <c>null</c>.</summary>
    public static bool? Boolean(MetaData meta, MetaName name) =>
        meta is not null && MemberValues.Carried(meta, name, "true or false", null, out bool value)
            ? value : null;
}
