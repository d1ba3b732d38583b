/*
 * Sorts a model's items into nodes, supports, line members and surface members. KindOf first
 * matches spec types. For any other item it falls back to the shape MemberShapes reads from the
 * item, its metadata, the unit scale in metres and the tolerance. It returns the position of the
 * matching row of Table, or -1.
 */
using System.Collections.Generic;
using GrasshopperIO;
using Grasshopper2.Data.Meta;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>Reads a model's members and supports.</summary>
[IoId("93b5c2d8-4e71-4f0a-a6c3-58e1f7d92b06")]
public sealed class GetMembersComponent : GetComponent
{
    // The indices of the outputs.
    private const int Nodes = 0;
    private const int Supports = 1;
    private const int Lines = 2;
    private const int Surfaces = 3;

    /// <summary>Constructs the component.</summary>
    public GetMembersComponent()
      : base("Get members",
          "Get the nodes, supports, line members and surface " +
          "members of a model.")
    {
    }

    /// <summary>Reconstructs the component from an archive.</summary>
    public GetMembersComponent(GrasshopperIO.IReader reader)
      : base(reader)
    {
    }

    /// <inheritdoc/>
    protected override string GroupName => "Members";

    /// <inheritdoc/>
    protected override string GroupNickname => "Mem";

    /// <summary>
    /// Rows must stay in the order of the Nodes, Supports, Lines and Surfaces constants, since
    /// KindOf returns those constants as positions in this table.
    /// </summary>
    private static readonly GetKind[] Table = new GetKind[]
    {
        new("Nodes", Nicknames.Of("Node"), "Nodes."),
        new("Supports", Nicknames.Of("Support"),
            "Point supports, edge supports and elastic foundations."),
        new("Line members", Nicknames.Of("Line member"),
            "Line members, one per straight member."),
        new("Surface members", Nicknames.Of("Surface member"),
            "Surface members."),
    };

    /// <inheritdoc/>
    protected override IReadOnlyList<GetKind> Kinds => Table;

    /// <inheritdoc/>
    protected override string IconName => "get_members";

    /// <inheritdoc/>
    protected override int KindOf(object item, MetaData meta,
        Units units)
    {
        switch (item)
        {
            case NodeSpec: return Nodes;
            // Three spec types share the Supports output, in line with that row's description of
            // point supports, edge supports and elastic foundations.
            case SupportSpec:
            case EdgeSupportSpec:
            case ElasticFoundationSpec: return Supports;
            case MemberSpec: return Lines;
            case SurfaceSpec: return Surfaces;
        }

        // Any other item is judged by its shape, as a wire would read it.
        ItemShape shape = MemberShapes.Of(item, meta,
            units.MetresPerUnit, units.ToleranceM);
        // A shape with no spec is rejected whatever its Kind says, so an item that MemberShapes
        // cannot turn into a spec never reaches an output.
        if (shape.Spec == null)
            return -1;
        switch (shape.Kind)
        {
            case ShapeKind.Node: return Nodes;
            case ShapeKind.Support: return Supports;
            case ShapeKind.LineMember: return Lines;
            case ShapeKind.SurfaceMember: return Surfaces;
            // Any shape kind without a row here yields -1.
            default: return -1;
        }
    }
}
