using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>One component for the model's nodes, supports, line members
/// and surface members.</summary>
public sealed class MembersComponent : GetComponent
{
    /// <summary>
    /// The name and description appear on the canvas; the nodes, supports and members come from the
    /// kinds below, not from here.
    /// </summary>
    public MembersComponent() : base("Get members", "Mem", "Get the nodes, supports, line members and surface members of a model.")
    { }

    protected override GroupParam Group => new MembersParam();

    /// <summary>The value as one of the types in the contract, if it is
    /// geometry that is not previewed in a batch; otherwise null.</summary>
    private static T Cast<T>(IGH_Goo item) where T : class =>
        item is IGH_GeometricGoo g and not IBatchPreview && Casts.ToElement(item, out _) is T t ? t : null;

    /// <summary>
    /// Nodes, line members and surface members take either their own goo or geometry, which is
    /// turned into that goo. Supports take only a SupportGoo. An item that fits neither gives null
    /// for that kind.
    /// </summary>
    protected override IReadOnlyList<GetKind> Kinds => new[]
    {
        new GetKind(() => new NodeParam(), "Nodes", Nicknames.Of("Node"), "Nodes.", g => GetComponent.Is<NodeGoo>(g)
            ?? (Cast<NodeSpec>(g) is { } n ? new NodeGoo(n) : null)),
        new GetKind(() => new SupportParam(), "Supports", Nicknames.Of("Support"), "Point supports, edge supports and elastic foundations.", GetComponent.Is<SupportGoo>),
        new GetKind(() => new LineMemberParam(), "Line members", Nicknames.Of("Line member"), "Line members, one per straight member.", g => GetComponent.Is<LineMemberGoo>(g)
            ?? (Cast<MemberSpec>(g) is { } m ? new LineMemberGoo(m) : null)),
        new GetKind(() => new SurfaceMemberParam(), "Surface members", Nicknames.Of("Surface member"), "Surface members.", g => GetComponent.Is<SurfaceMemberGoo>(g)
            ?? (Cast<SurfaceSpec>(g) is { } s ? new SurfaceMemberGoo(s) : null))
    };

    /// <summary>
    /// Grasshopper finds this component in saved documents by this id, so it must stay fixed.
    /// </summary>
    public override System.Guid ComponentGuid => new("93b5c2d8-4e71-4f0a-a6c3-58e1f7d92b06");
    protected override System.Drawing.Bitmap Icon => Icons.Get("get_members");
}
