using System.Collections.Generic;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>The Grasshopper-carriage readings of a mass – a solid item that may be several solids.</summary>
internal static class MassValues
{
    public static bool Carries(MetaData meta) => ModellingValues.Carries(meta, "Mass");

    /// <summary>The spec a solid object's carried fields describe, minus the solids themselves (the reader
    /// adds them). No identity is minted here.</summary>
    public static MassSpec Read(MetaData meta)
    {
        // Name is carried separately from the packed details and overrides whatever the packed
        // copy holds.
        var details = (SolidValues.Packed<MassDetails>(meta, StructuralNames.MassDetails) ?? MassDetails.Default) with
        {
            Name = ModellingValues.Text(meta, StructuralNames.MassName),
        };
        // The prisms start empty; Of adds the solids and the identity.
        return new MassSpec(string.Empty, global::System.Array.Empty<Prism>())
        {
            SlabSection = SolidValues.Packed<SectionSpec>(meta, StructuralNames.MassSlabSection),
            ColumnSection = SolidValues.Packed<SectionSpec>(meta, StructuralNames.MassColumnSection),
            BeamSection = SolidValues.Packed<SectionSpec>(meta, StructuralNames.MassPrimaryBeams),
            SecondarySection = SolidValues.Packed<SectionSpec>(meta, StructuralNames.MassSecondaryBeams),
            Framing = SolidValues.Packed<FramingDetails>(meta, StructuralNames.MassFraming) ?? FramingDetails.Default,
            Details = details,
        };
    }

    /// <summary>The solid's Grasshopper carriage – its colour, packed details, name and sections, so it is
    /// readable again next run.</summary>
    public static MetaData Write(MetaData meta, MassSpec m)
    {
        var pairs = new List<(MetaName Name, MetaValue Value)>
        {
            // The name is cleared in the packed details because it is written as its own text
            // field.
            ModellingValues.Colour(ModellingColours.Mass),
            (StructuralNames.MassDetails, MemberValues.Value(m.Details with { Name = null })),
            (StructuralNames.MassFraming, MemberValues.Value(m.Framing)),
        };
        // A blank name is omitted; a name that is present is trimmed.
        if (!string.IsNullOrWhiteSpace(m.Details.Name))
            pairs.Add((StructuralNames.MassName, MemberValues.Value(m.Details.Name!.Trim())));
        foreach (var (name, section) in new (MetaName Name, SectionSpec Section)[]
        {
            (StructuralNames.MassSlabSection, m.SlabSection),
            (StructuralNames.MassColumnSection, m.ColumnSection),
            (StructuralNames.MassPrimaryBeams, m.BeamSection),
            (StructuralNames.MassSecondaryBeams, m.SecondarySection)
        })
        {
            // Only non-null sections that pack are written; the others are dropped without notice.
            if (section != null && MetaValue.TryCreate(section, out var p, out _)) pairs.Add((name, p));
        }
        return ModellingValues.Replace(meta, StructuralNames.MassWritten, pairs);
    }

    /// <summary>The mass drawn back out as one brep of its prisms and solids, with its prism ids.</summary>
    public static Brep Brep(MassSpec m, double scale) =>
        SolidValues.Drawn(m.Prisms, m.Solids, m.PrismIds, scale);

    /// <summary>
    /// The solid item's whole result: its solids, its identity and its carried fields. A brep the reader
    /// refuses gives a mass without solids.
    /// </summary>
    public static MassSpec Of(object item, MetaData meta, Units units)
    {
        // Both the "Mass" mark and solid geometry are required.
        if (!Carries(meta) || !SolidValues.IsSolid(item)) return null;
        // A refused solid leaves an empty list, giving a mass with fields but no solids.
        var solids = SolidValues.Pieces(item, "Solid", units.MetresPerUnit, units.ToleranceM, out _) ?? new List<object>();
        // The identity comes from the item, so the same drawn geometry maps to the same key.
        var mass = Superstructure.Contracts.MassObject.WithSolids(Read(meta), solids) with { Key = ModelOutputs.Identity(item).Item1 };
        // The carried prism ids apply when they match the prisms one to one and there are no other solids.
        return SolidValues.PrismIds(item) is { Count: var n } ids && n == mass.Prisms.Count && mass.Solids is null
            ? mass with { PrismIds = ids } : mass;
    }
}
#pragma warning restore MA0051
