using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Superstructure.Contracts;

/// <summary>One shown unit of a result kind: scale from wire unit (value × Scale) and label.</summary>
public sealed record ShownUnit(string Unit, double Scale, string Si = "")
{
    /// <summary>Wire scalar → shown scalar.</summary>
    public float Show(float wire) => (float)(wire * Scale);
}

/// <summary>
/// Result units the GUI shows: every response value arrives in SI wire units and is converted for display,
/// so the shell only ever displays the shown values. One authoritative table; never derived in the GUI.
/// </summary>
public sealed record ResultUnits(ShownUnit Displacement, ShownUnit Force, ShownUnit Moment, ShownUnit Stress)
{
    /// <summary>
    /// Each Scale multiplies the SI wire value: 0.0125 m × 1000 = 12.5 mm, and 2.5e7 Pa × 1e-6 = 25
    /// MPa.
    /// </summary>
    public static readonly ShownUnit Millimetre = new("mm", 1000.0, "m");
    /// <summary>
    /// 12 000 N × 1/1000 = 12 kN. Force, moment and the per-metre kinds all share this divide by
    /// 1000.
    /// </summary>
    public static readonly ShownUnit Kilonewton = new("kN", 1.0 / 1000.0, "N");
    public static readonly ShownUnit KilonewtonMetre = new("kN·m", 1.0 / 1000.0, "N·m");
    /// <summary>
    /// Angles keep scale 1 and are never converted, because the unit settings have no angle
    /// quantity.
    /// </summary>
    public static readonly ShownUnit Radian = new("rad", 1.0, "rad");
    public static readonly ShownUnit KilonewtonPerMetre = new("kN/m", 1.0 / 1000.0, "N/m");
    public static readonly ShownUnit KilonewtonMetrePerMetre = new("kN·m/m", 1.0 / 1000.0, "N·m/m");
    public static readonly ShownUnit Megapascal = new("MPa", 1.0 / 1_000_000.0, "Pa");

    /// <summary>The shell's display default: mm, kN, kN·m, MPa; rad shown as stated.</summary>
    public static readonly ResultUnits Default = new(Millimetre, Kilonewton, KilonewtonMetre, Megapascal);

    /// <summary>Derive the units from the client settings: each quantity's chosen unit label and its scale
    /// from SI.</summary>
    public static ResultUnits Of(SettingsSpec settings)
    {
        // Scale is the reciprocal of the settings' to-SI factor, so a unit whose ToSi is 0.001
        // (mm) gives Scale 1000, matching Millimetre. A zero factor gives an infinite scale.
        ShownUnit Shown(Quantity q, string si) => new(settings.UnitOf(q), 1.0 / settings.ToSi(q), si);
        return new ResultUnits(Shown(Quantity.Displacement, "m"), Shown(Quantity.Force, "N"),
            Shown(Quantity.Moment, "N·m"), Shown(Quantity.Stress, "Pa"));
    }

    /// <summary>Section line loads shown per metre: force (kN/m), moment (kN·m/m) — the magnitudes are
    /// reported as intensities per unit length.</summary>
    public ShownUnit ForcePerMetre => new(Force.Unit + "/m", Force.Scale, "N/m");
    /// <summary>
    /// Reuses the moment scale unchanged. The trailing "/m" is the same length on the wire and on
    /// screen, so N·m/m to kN·m/m is still divide by 1000.
    /// </summary>
    public ShownUnit MomentPerMetre => new(Moment.Unit + "/m", Moment.Scale, "N·m/m");

    /// <summary>Shown unit for a physics unit-kind.</summary>
    public ShownUnit Of(UnitKind kind) => kind switch
    {
        UnitKind.Displacement => Displacement,
        UnitKind.Force => Force,
        UnitKind.Moment => Moment,
        UnitKind.Stress => Stress,
        UnitKind.ForcePerMetre => ForcePerMetre,
        UnitKind.MomentPerMetre => MomentPerMetre,
        _ => Radian,                                   // UnitKind.Angle
    };

    /// <summary>The physics unit-kind a result value presents in, from its quantity name (`Qx`, `vonMises`,
    /// `ux`…); when the quantity is unmapped, from its wire unit (`m`, `N/m`, `Pa`…). Null = unmapped.</summary>
    public static UnitKind? KindOf(string quantity, string wireUnit)
    {
        // The quantity name decides first, so a mapped quantity keeps its kind even when its wire
        // unit says otherwise. Matching is case-insensitive, so "qx" also maps to ForcePerMetre.
        if (ByQuantity.TryGetValue(quantity, out var kind)) return kind;
        // The wire unit is trimmed but matched exactly by case, so "pa" or "n/m" finds no kind and
        // falls back to identity.
        if (ByWireUnit.TryGetValue(wireUnit.Trim(), out var unitKind)) return unitKind;
        return null;
    }

    /// <summary>The shown unit for a series' quantity + its loaded wire unit: the shown clause of the conversion
    /// contract, ONE place. The quantity names the physics kind; when the quantity is unmapped the loaded wire unit
    /// names the kind itself (so a new series whose quantity this table has not met still converts and labels
    /// consistently). No kind at all → identity-unit fallback (shown = wire, label = the wire unit verbatim).</summary>
    public ShownUnit For(string quantity, string wireUnit)
        => KindOf(quantity, wireUnit) is { } kind ? Of(kind) : new ShownUnit(wireUnit, 1.0, wireUnit);

    /// <summary>Wire → shown over the grid: zero cost and the wire array itself at scale 1.</summary>
    public static float[] Show(float[] wire, ShownUnit unit)
    {
        // At scale 1 the caller gets the wire array itself, not a copy, so writing into the result
        // also changes the wire data.
        if (unit.Scale == 1.0) return wire;
        // Otherwise a new array is allocated so the wire values stay untouched. An empty input
        // gives an empty result.
        var shown = new float[wire.Length];
        // The multiplication runs in double and is cast back to float, as ShownUnit.Show does, so
        // the grid and single values round the same way.
        for (var i = 0; i < wire.Length; i++) shown[i] = (float)(wire[i] * unit.Scale);
        return shown;
    }

    /// <summary>Result presentation per quantity family — the single mapping the settings, placement and mesh
    /// paint all derive from.</summary>
    private static readonly Dictionary<string, UnitKind> ByQuantity = new(StringComparer.OrdinalIgnoreCase)
    {
        ["uz"] = UnitKind.Displacement, ["umag"] = UnitKind.Displacement,
        ["Mxx"] = UnitKind.MomentPerMetre, ["Myy"] = UnitKind.MomentPerMetre, ["Mxy"] = UnitKind.MomentPerMetre,
        ["Nxx"] = UnitKind.ForcePerMetre, ["Nyy"] = UnitKind.ForcePerMetre, ["Nxy"] = UnitKind.ForcePerMetre,
        ["Qx"] = UnitKind.ForcePerMetre, ["Qy"] = UnitKind.ForcePerMetre,
        ["vonMisesTop"] = UnitKind.Stress, ["vonMisesBot"] = UnitKind.Stress,
        ["ux"] = UnitKind.Displacement, ["uy"] = UnitKind.Displacement,
        ["rmag"] = UnitKind.Angle, ["rx"] = UnitKind.Angle, ["ry"] = UnitKind.Angle, ["rz"] = UnitKind.Angle,
        ["vonMisesCentre"] = UnitKind.Stress,
        ["woodArmerX"] = UnitKind.MomentPerMetre, ["woodArmerY"] = UnitKind.MomentPerMetre,
        // Principal stresses at both faces.
        ["sigma1Top"] = UnitKind.Stress, ["sigma2Top"] = UnitKind.Stress,
        ["sigma1Bot"] = UnitKind.Stress, ["sigma2Bot"] = UnitKind.Stress,
        // Beam stations — the element-force column names; classifies the physics unit-kind only.
        ["N"] = UnitKind.Force, ["Vy"] = UnitKind.Force, ["Vz"] = UnitKind.Force,
        ["T"] = UnitKind.Moment, ["My"] = UnitKind.Moment, ["Mz"] = UnitKind.Moment,
        ["sigma"] = UnitKind.Stress, ["vonMises"] = UnitKind.Stress,
    };

    /// <summary>Physics unit-kind by SI wire unit, for quantities the table above has not met.</summary>
    private static readonly Dictionary<string, UnitKind> ByWireUnit = new(StringComparer.Ordinal)
    {
        ["m"] = UnitKind.Displacement, ["rad"] = UnitKind.Angle,
        ["N/m"] = UnitKind.ForcePerMetre,
        ["N·m/m"] = UnitKind.MomentPerMetre, ["N*m/m"] = UnitKind.MomentPerMetre, ["Nm/m"] = UnitKind.MomentPerMetre,
        ["N"] = UnitKind.Force,
        ["Nm"] = UnitKind.Moment, ["N·m"] = UnitKind.Moment,
        ["Pa"] = UnitKind.Stress, ["N/m²"] = UnitKind.Stress,
    };

}
