/*
 * Reads a marked solid item as a void cutter and writes its fields back. Of takes the carried
 * fields through Read and the item's identity, then tries the brep's connected pieces as a stack
 * of prisms, else reads the whole brep as one prism or one mesh solid. Write replaces the carried
 * colour, cuts and name, and Brep draws the prisms and mesh back out.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>The Grasshopper-carriage readings of a void cutter – a solid item read as a stack of prisms or,
/// failing that, as one prism or one mesh solid.</summary>
internal static class VoidCutterValues
{
    public static bool Carries(MetaData meta) => ModellingValues.Carries(meta, "VoidCutter");

    /// <summary>
    /// A cuts text that does not parse gives the choice's default value.
    /// </summary>
    public static VoidCutterSpec Read(MetaData meta) =>
        new(string.Empty)
        {
            Cuts = Superstructure.Contracts.VoidCutterObject.CutsChoice.Parse(ModellingValues.Text(meta, StructuralNames.VoidCutterCuts)).GetValueOrDefault(),
            Name = ModellingValues.Text(meta, StructuralNames.VoidCutterName),
        };

    public static MetaData Write(MetaData meta, VoidCutterSpec v)
    {
        var pairs = new List<(MetaName Name, MetaValue Value)>
        {
            ModellingValues.Colour(ModellingColours.VoidCutter),
            (StructuralNames.VoidCutterCuts, MemberValues.Value(Superstructure.Contracts.VoidCutterObject.CutsChoice.NameOf(v.Cuts))),
        };
        // A blank name is left out rather than carried empty.
        if (!string.IsNullOrWhiteSpace(v.Name))
            pairs.Add((StructuralNames.VoidCutterName, MemberValues.Value(v.Name.Trim())));
        return ModellingValues.Replace(meta, StructuralNames.VoidCutterWritten, pairs);
    }

    public static Brep Brep(VoidCutterSpec v, double scale) => SolidValues.Drawn(v.Prisms,
        v.Mesh is { } m ? [m] : null, v.PrismIds, scale);

    public static VoidCutterSpec Of(object item, MetaData meta, Units units)
    {
        if (!Carries(meta) || !SolidValues.IsSolid(item)) return null;
        var cutter = Read(meta) with { Key = ModelOutputs.Identity(item).Item1 };
        string _;
        // Pieces is null when any piece fails to read, so this path needs every piece read and
        // each a prism; with three prisms the first is the Solid, the other two the Stack, and ids
        // apply only when exactly three are carried.
        if (SolidValues.Pieces(item, "Solid", units.MetresPerUnit, units.ToleranceM, out _) is { Count: > 0 } solids
            && solids.All(p => p is Prism))
            return cutter with
            {
                Solid = (Prism)solids[0], Stack = solids.Skip(1).Cast<Prism>().ToList(),
                PrismIds = SolidValues.PrismIds(item) is { Count: var n } ids && n == solids.Count ? ids : null,
            };
        // Reached when the pieces fail to read or include a non-prism.
        return SolidValues.Whole(item, "Solid", units.MetresPerUnit, units.ToleranceM, out _) switch
        {
            Prism p => cutter with { Solid = p },
            SolidMesh m => cutter with { Mesh = m },
            _ => cutter, // carried fields only
        };
    }
}
#pragma warning restore MA0051
