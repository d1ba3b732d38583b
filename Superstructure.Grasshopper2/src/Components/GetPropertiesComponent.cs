/*
 * Splits a model's items into sections and materials by their spec type alone, with no fallback to
 * shape or metadata. Any item other than a SectionSpec or MaterialSpec therefore yields -1 and
 * reaches neither output of Table.
 */
using System.Collections.Generic;
using GrasshopperIO;
using Grasshopper2.Data.Meta;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>Reads a model's sections and materials.</summary>
[IoId("6a1d7e93-2b48-4c0f-9e57-d84b3c16a2f9")]
public sealed class GetPropertiesComponent : GetComponent
{
    /// <summary>
    /// The Sections nickname is the literal Sec rather than one from Nicknames.Of. Rows 0 and 1
    /// must keep the order that KindOf's switch returns.
    /// </summary>
    private static readonly GetKind[] Table = new GetKind[]
    {
        new("Sections", "Sec", "Line sections and surface sections."),
        new("Materials", Nicknames.Of("Material"),
            "Materials.")
    };

    /// <summary>Constructs the component.</summary>
    public GetPropertiesComponent()
      : base("Get properties",
          "Get the sections and materials of a model.")
    {
    }

    /// <summary>Reconstructs the component from an archive.</summary>
    public GetPropertiesComponent(GrasshopperIO.IReader reader)
      : base(reader)
    {
    }

    /// <inheritdoc/>
    protected override string GroupName => "Properties";

    /// <inheritdoc/>
    protected override string GroupNickname => "Ppt";

    /// <inheritdoc/>
    protected override IReadOnlyList<GetKind> Kinds => Table;

    /// <inheritdoc/>
    protected override string IconName => "get_properties";

    /// <inheritdoc/>
    protected override int KindOf(object item, MetaData meta, Units units)
        => item switch
        {
            SectionSpec => 0,
            MaterialSpec => 1,
            _ => -1
        };
}
