using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>A member's exact deflected axis: a curve, which bakes as the exact curve.</summary>
public sealed class DeformedMemberParam : ResultItemParam<DeformedMemberGoo>
{
    /// <summary>
    /// Nickname L pairs with S for the surface result.
    /// </summary>
    public DeformedMemberParam()
        : base("Deformed line member", "L",
               "Deflected axis of a line member, a curve. Bakes as the exact curve.",
               new System.Guid("b3a94d17-52c6-4e0f-8d21-6f7c09e3a5b4"), "line_member") { }
}

/// <summary>A surface member moved by its displacements: a mesh, which bakes as the surface it is.</summary>
public sealed class DeformedSurfaceParam : ResultItemParam<DeformedSurfaceGoo>
{
    public DeformedSurfaceParam()
        : base("Deformed surface member", "S",
               "Surface member moved by its displacements, a mesh. Bakes as its own surface, bent.",
               new System.Guid("6c0e2f85-9d4b-4a37-b1f6-28e5c7d403a9"), "slab") { }
}
