using System.Collections.Generic;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>What the solid-object values share: the recognition of a solid item and the reading, drawing and
/// packed carriage they have in common.</summary>
#pragma warning disable MA0051 // Large families
internal static class SolidValues
{
    /// <summary>Whether an item is solid geometry – a brep, an extrusion or a box.</summary>
    public static bool IsSolid(object item) => item is Brep || item is Extrusion || item is Box;

    /// <summary>
    /// The closed solids an item reads as, one per connected piece of the brep; all pieces or none of the item.
    /// Null when it is not a closed solid.
    /// </summary>
    public static List<object> Pieces(object item, string input, double scale, double toleranceM, out string warning)
    {
        // Any brep reading fails the whole item: a single refused piece returns null, even after
        // earlier pieces were read.
        warning = null;
        if (Components.Geometry.Brep(item) is not { } brep) return null;
        var pieces = new List<object>();
        var components = brep.GetConnectedComponents();
        // With no connected components reported, the brep is read as one piece.
        foreach (var piece in components is { Length: > 0 } ? components : new[] { brep })
        {
            if (ShapeReading.Solid(piece, input, scale, toleranceM, out warning) is not { } p) return null;
            pieces.Add(p);
        }
        return pieces;
    }

    /// <summary>A single-solid item's answer – the item's brep read as one solid – or the reader's refusal.</summary>
    public static object Whole(object item, string input, double scale, double toleranceM, out string warning)
    {
        // Unlike Pieces, this reads the brep as a single solid without splitting it.
        warning = null;
        return Components.Geometry.Brep(item) is not { } brep ? null :
            ShapeReading.Solid(brep, input, scale, toleranceM, out warning);
    }

    /// <summary>A drawn item's prism ids: one id per prism, in order, stored as comma-separated user text on the
    /// geometry. Null when nothing is carried.</summary>
    public static IReadOnlyList<string> PrismIds(object item) =>
        item is GeometryBase g && g.GetUserString(PrismIdsKey) is { Length: > 0 } text
            ? text.Split(',') : null;

    /// <summary>
    /// This key is shared by the writer and the reader of prism ids; a rename loses ids already
    /// stored on drawn geometry.
    /// </summary>
    internal const string PrismIdsKey = "Structural.Prisms";

    /// <summary>A drawn solid item: the prisms and meshes as one brep, with the prism ids as user text when
    /// there are any.</summary>
    public static Brep Drawn(IReadOnlyList<Prism> prisms, IEnumerable<SolidMesh> meshes,
        IReadOnlyList<string> prismIds, double scale)
    {
        var brep = Superstructure.Rhino.RhinoGeometry.SolidsBrep(prisms, meshes, scale);
        // Ids are attached only when the brep was produced and there is at least one id.
        if (brep is not null && prismIds is { Count: > 0 })
            brep.SetUserString(PrismIdsKey, string.Join(",", prismIds));
        return brep;
    }

    /// <summary>One carried entry when its intended data is one of the packed value class, else null.</summary>
    public static T Packed<T>(MetaData meta, MetaName name) where T : class =>
        meta?[name]?.IntendedData is IPear pear && pear.Item is T value ? value : null;
}
#pragma warning restore MA0051
