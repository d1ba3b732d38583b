using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>
/// A row of the stacking spreadsheet. A cutter is a solid used to cut holes and openings in
/// other bodies (Dynamo's <c>Solid.ByVoid</c>): where it passes through a mass, does it leave a
/// hole in that mass's planar surfaces, or a parcel?
/// <para>A blank cutter (no <see cref="Solid"/> and no stack) lets <see cref="VoidCuts.Masses"/>
/// cut a through hole clean to the axis line they share: whatever the cutter crosses, and
/// whatever else is in the assembly. A <c>VoidCut</c> edge from a spreadsheet acts the same.
/// <see cref="VoidCuts.Surfaces"/> rearranges the surfaces only; the parcels are computed from
/// every surface first and rearranged once.</para></summary>
public sealed record VoidCutterSpec(string Key)
{
    /// <summary>The cutter by upstream key. Null when the cutter is a stack or nothing at all.</summary>
    public string? Key { get; init; } = Key;

    /// <summary>The cutter as a prism or a stack (solid, or profile plus path). If neither the
    /// prism nor the mesh is given the cutter is blank.</summary>
    public Prism? Solid { get; init; }

    /// <summary>What the cut falls on: masses or surfaces.</summary>
    public VoidCuts Cuts { get; init; }

    /// <summary>
    /// Free label; it only shows up quoted in ToString, and is left out of the sentence when null.
    /// </summary>
    public string? Name { get; init; }

    /// <summary>The cutter stack, in order, when <see cref="Solid"/> is absent.</summary>
    public IReadOnlyList<Prism> Stack { get; init; } = [];

    /// <summary>The stack's prisms by id, for edges that carry ids; aligned with the topology's
    /// <c>StackEntry.PrismId</c>.</summary>
    public IReadOnlyList<string>? PrismIds { get; init; }

    /// <summary>The cutting solid as boundary faces (and what the prism model inlines at compose).</summary>
    public SolidMesh? Mesh { get; init; }

    /// <summary>When the cutter arrived via a surveyed edge; null when the assembly supplied it,
    /// and for cutters carried by an assembly rather than a <c>VoidCut</c> reference.</summary>
    public Arrival? At { get; init; }

    /// <summary>Everything in <see cref="Solid"/> plus <see cref="Stack"/>, in order.</summary>
    [JsonIgnore]
    public IReadOnlyList<Prism> Prisms => Solid is null ? Stack : [Solid, .. Stack];

    /// <summary>
    /// True when either the prism or the mesh is given; a cutter with only a Stack still reports
    /// false here, although Prisms lists the stack.
    /// </summary>
    [JsonIgnore]
    public bool HasSolid => Solid is not null || Mesh is not null;

    /// <summary>
    /// The two sentences differ only in "masses" or "surfaces"; any VoidCuts value other than
    /// Masses reads as surfaces.
    /// </summary>
    public override string ToString() =>
        Cuts == VoidCuts.Masses ? "Void cutter through masses" + (Name is null ? "" : $" \"{Name}\"")
                                : "Void cutter through surfaces" + (Name is null ? "" : $" \"{Name}\"");
}
