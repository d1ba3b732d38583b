/*
 * Sorts a model's modelling items into grid series, gridlines, framings, masses, void cutters and
 * blocks. KindOf returns a position in Table. Spec types are matched first, then other items are
 * tested in a fixed order by their geometry and by which values their metadata carries.
 */
using System.Collections.Generic;
using GrasshopperIO;
using Plane = Rhino.Geometry.Plane;
using Grasshopper2.Data.Meta;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>Reads a model's modelling entities.</summary>
[IoId("e4f09b3c-7a62-4d18-8c95-1b2e6d0f7a34")]
public sealed class GetModellingComponent : GetComponent
{
    /// <summary>
    /// The order of these rows fixes the numbers 0 to 5 that KindOf returns. Blocks are reached
    /// only through BlockSpec, since no fallback test returns 5.
    /// </summary>
    private static readonly GetKind[] Table = new GetKind[]
    {
        new("Grid series", Nicknames.Of("Grid series"),
            "Grid series."),
        new("Gridlines", Nicknames.Of("Gridline"),
            "Gridlines and levels."),
        new("Framings", Nicknames.Of("Framing"), "Framings."),
        new("Masses", Nicknames.Of("Mass"), "Masses."),
        new("Void cutters", Nicknames.Of("Void cutter"),
            "Void cutters."),
        new("Blocks", Nicknames.Of("Block"), "Blocks."),
    };

    /// <summary>Constructs the component.</summary>
    public GetModellingComponent()
      : base("Get modelling",
          "Get the grid series, gridlines, framings, masses, " +
          "void cutters and blocks of a model.")
    {
    }

    /// <summary>Reconstructs the component from an archive.</summary>
    public GetModellingComponent(GrasshopperIO.IReader reader)
      : base(reader)
    {
    }

    /// <inheritdoc/>
    protected override string GroupName => "Modelling";

    /// <inheritdoc/>
    protected override string GroupNickname => "Mod";

    /// <inheritdoc/>
    protected override IReadOnlyList<GetKind> Kinds => Table;

    /// <inheritdoc/>
    protected override string IconName => "get_modelling";

    /// <inheritdoc/>
    protected override int KindOf(object item, MetaData meta,
        Units units)
    {
        // A spec's own type decides first; any other item is judged by
        // its shape and the values its metadata carries.
        switch (item)
        {
            case GridSeriesSpec:
                return 0;
            case GridlineSpec:
                return 1;
            case FramingSpec:
                return 2;
            case MassSpec:
                return 3;
            case VoidCutterSpec:
                return 4;
            case BlockSpec:
                return 5;
            default:
                break;
        }

        // The item passes through ModelEntity.Plain before the Plane type test. It counts as a
        // grid series only if its metadata also carries grid series values.
        if (ModelEntity.Plain(item) is Plane && GridSeriesValues.Carries(meta))
            return 0;
        if (GridlineValues.IsShape(item, meta))
            return 1;
        if (FramingValues.Carries(meta) &&
            FramingValues.IsOutline(item))
            return 2;
        // Masses are tested before void cutters, so a solid whose metadata carries both mass and
        // void cutter values comes out as a mass, at 3 rather than 4.
        if (MassValues.Carries(meta) && SolidValues.IsSolid(item))
            return 3;
        if (VoidCutterValues.Carries(meta) &&
            SolidValues.IsSolid(item))
            return 4;
        return -1;
    }
}
