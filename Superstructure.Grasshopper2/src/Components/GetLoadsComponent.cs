/*
 * Sorts a model's items into load cases, combinations and loads for the shared get-component base.
 * Table lists the outputs in order, and KindOf maps each item, with its metadata and units, to a
 * position in that table, or to -1 when no row fits.
 */
using System.Collections.Generic;
using GrasshopperIO;
using Grasshopper2.Data.Meta;
using Superstructure.Contracts;

using Superstructure.Grasshopper2.Spike;

namespace Superstructure.Grasshopper2.Components;

/// <summary>Reads a model's load cases, combinations and loads.</summary>
[IoId("2d7f8a41-c6e3-4b95-9d10-e3a54b6c8f72")]
public sealed class GetLoadsComponent : GetComponent
{
    /// <summary>
    /// Row order is what KindOf relies on: its returns of 0, 1 and 2 index these rows, so
    /// reordering them means changing those numbers too.
    /// </summary>
    private static readonly GetKind[] Table = new GetKind[]
    {
        new("Load cases", Nicknames.Of("Load case"),
            "Load cases."),
        new("Combinations", Nicknames.Of("Combination"),
            "Combinations, including those the app generated."),
        new("Loads", Nicknames.Of("Load"),
            "Point, line, member point and area loads, and " +
            "settlements.")
    };

    /// <summary>Constructs the component.</summary>
    public GetLoadsComponent()
      : base("Get loads",
          "Get the load cases, combinations and loads of a model.")
    {
    }

    /// <summary>Reconstructs the component from an archive.</summary>
    public GetLoadsComponent(GrasshopperIO.IReader reader)
      : base(reader)
    {
    }

    /// <inheritdoc/>
    protected override string GroupName => "Loads";

    /// <inheritdoc/>
    protected override string GroupNickname => "Ld";

    /// <inheritdoc/>
    protected override IReadOnlyList<GetKind> Kinds => Table;

    /// <inheritdoc/>
    protected override string IconName => "get_loads";

    /// <inheritdoc/>
    protected override int KindOf(object item, MetaData meta,
        Units units)
    {
        switch (item)
        {
            case LoadCaseSpec: return 0;
            case CombinationSpec: return 1;
        }

        // A load, or an item that carries loads, is read as loads.
        if (Loads.IsLoad(item) ||
            MemberLoads.CarriedBy(item, meta, out _) != LoadedKind.None)
            return 2;
        // An item that is neither one of the two specs, nor a load, nor a carrier of loads matches
        // no row.
        return -1;
    }
}
