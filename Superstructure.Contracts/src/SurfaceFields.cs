using System.Globalization;

namespace Superstructure.Contracts;

/// <summary>Reads the scalar fields of a surface result as plot sources and
/// builds their colour maps.</summary>
public static class SurfaceFields
{
    /// <summary>The key of every surface quantity, in the order of the
    /// quantity enum.</summary>
    public static readonly string[] Quantities =
        Enum.GetValues<SurfaceQuantity>()
            .Select(q => ResultQuantities.Surfaces[q].Key)
            .ToArray();

    /// <summary>The message for a known quantity this case does not carry yet.</summary>
    private const string NotInYet = "{0} is not in yet; it comes with the next solve.";

    /// <summary>One field as a plot source, in the chosen unit, or the message
    /// that says why not. Matching the quantity ignores case.</summary>
    public static PlotSource? Read(
        ResultsView results, string arraysKey, string quantity, ResultUnits units,
        out PlotMissing? missing)
    {
        missing = null;
        var mesh = results.Mesh;
        if (mesh == null)
        {
            missing = new PlotMissing(
                "The mesh is not in yet; it comes with the next solve.", false);
            return null;
        }

        // Arrays whose fingerprint differs from the mesh's belong to another mesh. They are
        // treated as not yet solved rather than plotted on the wrong nodes.
        if (!results.Arrays.TryGetValue(arraysKey, out var arrays) ||
            arrays.Fingerprint != mesh.Fingerprint)
        {
            missing = new PlotMissing(
                "The values at the mesh nodes for this case are not in yet; " +
                    "they come with the next solve.", false);
            return null;
        }

        // Surrounding spaces are dropped before matching, so the messages quote the trimmed name.
        var wanted = quantity.Trim();
        var key = arrays.Scalars.Keys.FirstOrDefault(
            k => string.Equals(k, wanted, StringComparison.OrdinalIgnoreCase));
        if (key is null)
        {
            // A name that matches a known quantity but is absent from this case is still expected,
            // so the result is not a warning. Any other name is a warning.
            var coming = Quantities.FirstOrDefault(
                q => string.Equals(q, wanted, StringComparison.OrdinalIgnoreCase));
            if (coming is not null)
            {
                // Replace rather than string.Format, so braces in a quantity key cannot break the
                // message.
                missing = new PlotMissing(NotInYet.Replace("{0}", coming), false);
                return null;
            }
        }

        // Reached only when the name matches no known quantity either.
        if (key is null)
        {
            missing = new PlotMissing(
                $"No field \"{wanted}\" on this case. Known: {string.Join(", ", Quantities)}.", true);
            return null;
        }

        var field = arrays.Scalars[key];
        // The stored key keeps its own casing, so the unit is looked up under the field's key, not
        // the requested spelling.
        return new PlotSource(mesh, arrays, field, units.For(field.Key, field.Unit));
    }

    /// <summary>The colour axis of a field: utilisation where its name holds
    /// "util", plain otherwise.</summary>
    public static ColourAxis Axis(string quantity)
        => quantity.Contains("util", StringComparison.OrdinalIgnoreCase)
            ? ColourAxis.Utilisation
            : ColourAxis.Plain;

    /// <summary>The colour map of a source over <paramref name="range"/>, or over
    /// the field's shown minimum and maximum: the given gradient, else the
    /// field's own palette, or the arrays' palette where a range is given or the
    /// field has none.</summary>
    public static ColourMap Colours(
        PlotSource source, IReadOnlyList<PaletteStop>? gradient = null, (float Lo, float Hi)? range = null)
    {
        var field = source.Field;
        // A given range is used as it stands. Otherwise the field's minimum and maximum are
        // converted to the shown unit, so both ends are in the same unit as the plotted values.
        var (lo, hi) = range ?? (source.Unit.Show(field.Min), source.Unit.Show(field.Max));
        var axis = Axis(field.Key);
        // Palette stops are sorted by T before use. The field's own palette is used only without a
        // range, so a fixed range always uses the shared palette of the arrays.
        return gradient is not null
            ? ColourMap.For(gradient, lo, hi, axis, 1)
            : ColourMap.For([.. (!range.HasValue && field.Palette.Count > 0 ? field.Palette : source.Arrays.Palette).OrderBy(s => s.T)], lo, hi, axis, 1);
    }

    /// <summary>One block of one field as a `SurfaceField`, every value in the
    /// shown unit.</summary>
    public static SurfaceField Field(
        ResultReference reference, MeshView mesh, MeshBlock block, ScalarField field,
        ShownUnit shown, double metresPerUnit)
        => new(
            reference,
            mesh,
            block,
            MeshBlocks.Positions(mesh, block, metresPerUnit),
            metresPerUnit,
            ResultUnits.Show(MeshBlocks.Values(block, field.Values), shown),
            shown.Unit,
            MeshBlocks.Boundary(block))
        ;

    /// <summary>A colour map's identity as text, with round-trip numbers.</summary>
    public static string ColourKey(ColourMap map)
    {
        var sb = new System.Text.StringBuilder();
        // Round-trip numbers in the invariant culture make equal maps give equal keys under any
        // culture, and maps differing in the last bit give different keys.
        sb.Append(map.Axis).Append('|').Append(map.Lo.ToString("R", CultureInfo.InvariantCulture)).Append('|')
            .Append(map.Hi.ToString("R", CultureInfo.InvariantCulture)).Append('|')
            .Append(map.Limit.ToString("R", CultureInfo.InvariantCulture));
        // Stops go in their stored order, so the same stops in another order give a different key.
        foreach (var s in map.Stops)
            sb.Append('|').Append(s.T.ToString("R", CultureInfo.InvariantCulture)).Append(',')
                .Append(s.R.ToString("R", CultureInfo.InvariantCulture)).Append(',')
                .Append(s.G.ToString("R", CultureInfo.InvariantCulture)).Append(',')
                .Append(s.B.ToString("R", CultureInfo.InvariantCulture));
        return sb.ToString();
    }
}
