using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// The quantities each kind of result can show, kept in one place for every front-end. Each has a display
/// name, the key the solve writes it under, a group, the kind of check it belongs to, and any other names
/// it is asked by.
/// </summary>
public static class ResultQuantities
{
    // Shared empty alias list for rows that go by their name and key alone.
    static readonly string[] NoAliases = Array.Empty<string>();

    // -- what each kind of result holds, and what it is called --

    /// <summary>A surface result — one value at every point of the seam, in the order the panel lists
    /// them.</summary>
    public static readonly IReadOnlyDictionary<SurfaceQuantity, QuantityInfo> Surfaces =
        new Dictionary<SurfaceQuantity, QuantityInfo>
        {
            [SurfaceQuantity.UMag] = new("|U|", "umag", "Deformation", ResultKind.Sls, ["U"]),
            [SurfaceQuantity.Ux] = new("Ux", "ux", "Deformation", ResultKind.Sls, NoAliases),
            [SurfaceQuantity.Uy] = new("Uy", "uy", "Deformation", ResultKind.Sls, NoAliases),
            [SurfaceQuantity.Uz] = new("Uz", "uz", "Deformation", ResultKind.Sls, NoAliases),
            [SurfaceQuantity.RMag] = new("|R|", "rmag", "Deformation", ResultKind.Sls, ["R"]),
            [SurfaceQuantity.Rx] = new("Rx", "rx", "Deformation", ResultKind.Sls, NoAliases),
            [SurfaceQuantity.Ry] = new("Ry", "ry", "Deformation", ResultKind.Sls, NoAliases),
            [SurfaceQuantity.Rz] = new("Rz", "rz", "Deformation", ResultKind.Sls, NoAliases),
            [SurfaceQuantity.VonMisesTop] = new("von Mises top", "vonMisesTop", "von Mises", ResultKind.Uls, NoAliases),
            [SurfaceQuantity.VonMisesCentre] = new("von Mises centre", "vonMisesCentre", "von Mises", ResultKind.Uls, ["von Mises"]),
            [SurfaceQuantity.VonMisesBottom] = new("von Mises bottom", "vonMisesBot", "von Mises", ResultKind.Uls, ["von Mises bot"]),
            [SurfaceQuantity.Nxx] = new("nxx", "Nxx", "n", ResultKind.Uls, NoAliases),
            [SurfaceQuantity.Nyy] = new("nyy", "Nyy", "n", ResultKind.Uls, NoAliases),
            [SurfaceQuantity.Nxy] = new("nxy", "Nxy", "n", ResultKind.Uls, NoAliases),
            [SurfaceQuantity.Qx] = new("qx", "Qx", "q", ResultKind.Uls, NoAliases),
            [SurfaceQuantity.Qy] = new("qy", "Qy", "q", ResultKind.Uls, NoAliases),
            [SurfaceQuantity.MxStar] = new("mx*", "woodArmerX", "m", ResultKind.Uls, ["wx", "mx star"]),
            [SurfaceQuantity.MyStar] = new("my*", "woodArmerY", "m", ResultKind.Uls, ["wy", "my star"]),
            [SurfaceQuantity.Mxx] = new("mxx", "Mxx", "m", ResultKind.Uls, NoAliases),
            [SurfaceQuantity.Myy] = new("myy", "Myy", "m", ResultKind.Uls, NoAliases),
            [SurfaceQuantity.Mxy] = new("mxy", "Mxy", "m", ResultKind.Uls, NoAliases),
            [SurfaceQuantity.Sigma1Top] = new("σ1 top", "sigma1Top", "σ", ResultKind.Uls, ["sigma1 top"]),
            [SurfaceQuantity.Sigma2Top] = new("σ2 top", "sigma2Top", "σ", ResultKind.Uls, ["sigma2 top"]),
            [SurfaceQuantity.Sigma1Bottom] = new("σ1 bottom", "sigma1Bot", "σ", ResultKind.Uls, ["sigma1 bottom", "σ1 bot"]),
            [SurfaceQuantity.Sigma2Bottom] = new("σ2 bottom", "sigma2Bot", "σ", ResultKind.Uls, ["sigma2 bottom", "σ2 bot"]),
        };

    /// <summary>A line result — one value along a member's own span.</summary>
    public static readonly IReadOnlyDictionary<LineQuantity, QuantityInfo> Lines = new Dictionary<LineQuantity, QuantityInfo>
    {
        // The deflection rows come first in the panel's order.
        [LineQuantity.UMag] = new("|U|", "umag", "Deformation", ResultKind.Sls, ["U"]),
        [LineQuantity.Ux] = new("Ux", "ux", "Deformation", ResultKind.Sls, NoAliases),
        [LineQuantity.Uy] = new("Uy", "uy", "Deformation", ResultKind.Sls, NoAliases),
        [LineQuantity.Uz] = new("Uz", "uz", "Deformation", ResultKind.Sls, NoAliases),
        [LineQuantity.VonMises] = new("von Mises", "vonMises", "von Mises", ResultKind.Uls, NoAliases),
        [LineQuantity.Sigma] = new("σx", "sigma", "σx", ResultKind.Uls, ["sigma", "sigma x"]),
        [LineQuantity.N] = new("N", "N", "N", ResultKind.Uls, ["axial"]),
        [LineQuantity.Vy] = new("Vy", "Vy", "V", ResultKind.Uls, NoAliases),
        [LineQuantity.Vz] = new("Vz", "Vz", "V", ResultKind.Uls, NoAliases),
        [LineQuantity.My] = new("My", "My", "M", ResultKind.Uls, NoAliases),
        [LineQuantity.Mz] = new("Mz", "Mz", "M", ResultKind.Uls, NoAliases),
        [LineQuantity.T] = new("T", "T", "M", ResultKind.Uls, ["torsion"]),
    };

    /// <summary>A diagram — the reactions, or one force or moment along a member.</summary>
    public static readonly IReadOnlyDictionary<DiagramQuantity, QuantityInfo> Diagrams =
        new Dictionary<DiagramQuantity, QuantityInfo>
        {
            [DiagramQuantity.Reactions] = new("Reactions", "", "Reactions", ResultKind.Uls, ["R", "reaction"]),
            [DiagramQuantity.N] = new("N", "N", "Axial", ResultKind.Uls, ["axial", "axial N"]),
            [DiagramQuantity.Vy] = new("Vy", "Vy", "Shear", ResultKind.Uls, ["shear Vy"]),
            [DiagramQuantity.Vz] = new("Vz", "Vz", "Shear", ResultKind.Uls, ["shear Vz"]),
            [DiagramQuantity.My] = new("My", "My", "Moment", ResultKind.Uls, ["moment My"]),
            [DiagramQuantity.Mz] = new("Mz", "Mz", "Moment", ResultKind.Uls, ["moment Mz"]),
            [DiagramQuantity.T] = new("T", "T", "Torsion", ResultKind.Uls, ["torsion", "torsion T"]),
        };

    // What each kind of result shows when nothing is said about which quantity.
    public const SurfaceQuantity SurfaceDefault = SurfaceQuantity.UMag;
    /// <summary>
    /// A member's line result opens on its moment about y rather than the deflection that heads the
    /// list, so the row order and the default differ on purpose.
    /// </summary>
    public const LineQuantity LineDefault = LineQuantity.My;
    public const DiagramQuantity DiagramDefault = DiagramQuantity.My;

    /// <summary>The choice for one kind of result — its rows as the panel shows them, each with its
    /// aliases and its key as further names it may be asked by.</summary>
    static Choice<T> ChoiceOf<T>(IReadOnlyDictionary<T, QuantityInfo> table, Func<T, bool>? only = null)
        where T : struct, Enum =>
        new(
            Enum.GetValues<T>()
                .Where(v => only?.Invoke(v) ?? true)
                .Select(v => (table[v].Name, v, table[v].Aliases.Append(table[v].Key).Where(a => a.Length > 0).ToArray()))
                .ToArray())
        { AsWritten = true };

    /// <summary>The display name a key has been written to; the key itself when no surface or line
    /// quantity goes by that key.</summary>
    public static string NameOf(string key) =>
        Surfaces.Values.Concat(Lines.Values).FirstOrDefault(q => string.Equals(q.Key, key, StringComparison.OrdinalIgnoreCase))
            ?.Name ?? key;

    /// <summary>The choices for each kind of result.</summary>
    public static readonly Choice<SurfaceQuantity> SurfaceChoice = ChoiceOf(Surfaces);

    /// <summary>
    /// ChoiceOf reads each table by every value of its enum, so a value added to SurfaceQuantity,
    /// LineQuantity or DiagramQuantity without a row here throws when this class is first touched,
    /// not when the row is asked for.
    /// </summary>
    public static readonly Choice<LineQuantity> LineChoice = ChoiceOf(Lines);
    /// <summary>
    /// «Reactions» has an empty key, and ChoiceOf drops empty names, so it is asked for only by its
    /// display name and its aliases «R» and «reaction». «R» is also an alias of the surface «|R|»,
    /// so the two choices must stay apart.
    /// </summary>
    public static readonly Choice<DiagramQuantity> DiagramChoice = ChoiceOf(Diagrams);

    /// <summary>The diagram panel, which never lists «Reactions» (it has no member value to draw).</summary>
    public static readonly Choice<DiagramQuantity> ForceChoice =
        ChoiceOf(Diagrams, q => q != DiagramQuantity.Reactions);
}
