using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>The AISC section shape of each beam element in a selected design case. Per-element, so a
/// compound's solids are not unioned and a taper (two different sections across one length) renders.
/// SELECT pulls it on the case's current output snapshot; nothing is committed. Value-equal: the
/// viewport keys its mesh cache on this view, so SELECT's fresh snapshot view re-deposits only where
/// the shape actually changed. This is display geometry, not the design record, so nothing here enters
/// the hashes, the acceptance tolerances, or the input ModelVersion.</summary>
/// <param name="Case">The case these shapes were snapshotted for.</param>
/// <param name="Members">Per member id, that member's elements' shapes in nested-interior order
/// (planes→positions→z), one per element. A line member is one element; a surface or block member is
/// many (a flat wall, a whole frame), so there is no stable member→element map and the consumer indexes
/// the element's own edge id instead.</param>
public sealed record BeamShapesView(
    string Case,
    IReadOnlyDictionary<string, IReadOnlyList<ElementShapeView>> Members)
{
    /// <summary>Edge id → its shape, across every member (nested element order per member, no overwrites;
    /// an edge id is unique within a member but not across a multi-member deliverable). The structure
    /// view's face mesh is built per nested element, so its Edge-tagged face vertices index straight
    /// into this.</summary>
    private Dictionary<int, ElementShapeView>? _byEdge;
    /// <summary>
    /// Built once on first read and cached. Edge ids can repeat across members, so GroupBy keeps
    /// the first element in member enumeration order, and later duplicates never overwrite it. A
    /// member list that is empty adds no keys.
    /// </summary>
    public IReadOnlyDictionary<int, ElementShapeView> ByEdge =>
        _byEdge ??= Members.Values.SelectMany(m => m).GroupBy(e => e.Edge).ToDictionary(g => g.Key, g => g.First());

    /// <summary>Equality over the case and its members only; the lazily built edge index is a cache and
    /// must not change a view's identity once it has been read.</summary>
    public bool Equals(BeamShapesView? other) =>
        ReferenceEquals(this, other)
        || (other is not null
            && EqualityComparer<string>.Default.Equals(Case, other.Case)
            && EqualityComparer<IReadOnlyDictionary<string, IReadOnlyList<ElementShapeView>>>.Default.Equals(Members, other.Members));

    /// <summary>
    /// This must agree with Equals, so it hashes only Case and Members and leaves out the lazy edge
    /// cache. The default comparer compares the dictionary by reference, so two separately built
    /// dictionaries with the same contents are unequal.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Case, Members);
}

/// <summary>One member id's payload: exactly one of the four kinds the HostView acceptance accepts
/// (each kind's own contract). The discriminated mirror of the acceptance's retained-materialization
/// payload.</summary>
/// <param name="Line">A line member.</param>
/// <param name="Surface">A surface member.</param>
/// <param name="Framing">A framing: its generated children each carry their own Member.</param>
/// <param name="Block">A block: one Member per block definition's member order.</param>
public sealed record BlockMember(
    MemberSpec? Line = null,
    SurfaceSpec? Surface = null,
    FramingSpec? Framing = null,
    BlockSpec? Block = null)
{
    /// <summary>The one non-null value.</summary>
    [System.Text.Json.Serialization.JsonIgnore] public object Value => (object?)Line ?? Surface ?? (object?)Framing ?? Block!;

    /// <summary>Distributed / co-linear / concentrated loads, one per load kind. Host-produced — the
    /// highest-authority source — so each participates in the resolution hierarchy. The subtype (line /
    /// point / surface) is the kind: a line load applies to a line member (including a framing child), a
    /// point load to a member, a surface load to a wall/deck/scene element — so no separate
    /// applicability field.</summary>
    public IReadOnlyList<LineLoadSpec>? LineLoads { get; init; }
    /// <summary>
    /// A null list and an empty list both count as "no loads" for HasLoads.
    /// </summary>
    public IReadOnlyList<MemberPointLoadSpec>? MemberPointLoads { get; init; }
    public IReadOnlyList<SurfaceLoadSpec>? SurfaceLoads { get; init; }

    /// <summary>True when this member carries any loads.</summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public bool HasLoads => (LineLoads is { Count: > 0 }) || (MemberPointLoads is { Count: > 0 })
        || (SurfaceLoads is { Count: > 0 });

    /// <summary>Wraps a value of any of the four kinds as a member (an existing member is returned as
    /// is); null for anything else.</summary>
    public static BlockMember? Of(object value) => value switch
    {
        BlockMember m => m,
        MemberSpec s => new BlockMember(Line: s),
        SurfaceSpec s => new BlockMember(Surface: s),
        FramingSpec f => new BlockMember(Framing: f),
        BlockSpec b => new BlockMember(Block: b),
        _ => null,
    };
}

/// <summary>One referenced block definition (MAKE, the block library): an ordered list of independently
/// typed members, plus the definition's anchor, orientation and membership traits. Mirrors the
/// deliverable's section shape. A block member's Of binds to its Block; its payload's DefinitionKey is
/// this block's Key.</summary>
/// <param name="Key">This block's definition key.</param>
/// <param name="Members">Every member of the block, in definition order (an array property is read back
/// as a single value in SELECT, so no deliverable property is declared array-typed).</param>
public sealed record BlockSpec(
    string Key,
    IReadOnlyList<BlockMember> Members)
{
    /// <summary>The block's display name.</summary>
    public string? Name { get; init; }

    /// <summary>The library definition the block was instantiated from.</summary>
    public string? DefinitionKey { get; init; }

    /// <summary>The block anchor on the aligned datum, in model metres.</summary>
    public Vec3d AnchorM { get; init; }

    /// <summary>The row axes of the block's member rotation matrix.</summary>
    public BlockAxes? Orientation { get; init; }

    /// <summary>Whether the block is detached from its framing.</summary>
    public bool Detached { get; init; }

    /// <summary>Whether it was placed by transform (a copy).</summary>
    public bool ByTransform { get; init; }

    /// <summary>Whether it is an auto-generated target.</summary>
    public bool Generated { get; init; }

    /// <summary>Whether it is a copy of another block.</summary>
    public bool Copy { get; init; }

    /// <summary>The block definition key it was reshaped from, if any.</summary>
    public string? ReshapedFrom { get; init; }

    /// <summary>The extraction target — where the block sits — when its extraction site is known
    /// from the build plan; absent otherwise. Spatial provenance, like a member's At.</summary>
    public Arrival? At { get; init; }

    /// <summary>The source-identity witness — the revision this value was taken from inside the build.
    /// It never crosses the wire: the host converts each acceptance payload to the canonical vocabulary
    /// the consumer actually types, so origin stays unknown downstream.</summary>
    [System.Text.Json.Serialization.JsonIgnore] public ModelVersion Origin { get; init; }

    /// <summary>Short display form: the name (or "Block"), the member count, and whether the block is
    /// detached.</summary>
    public override string ToString()
    {
        // This pluralises only for a count other than one, so 0 gives "0 members" and 1 gives "1
        // member".
        string shape = $"{Name ?? "Block"}, {Members.Count} member{(Members.Count == 1 ? "" : "s")}";
        // The suffix appears only when Detached is set. The other flags never show in the display
        // form.
        return Detached ? shape + ", detached" : shape;
    }
}

/// <summary>The 3×3 member rotation of a block as its three row vectors: X, Y, Z are where the block's
/// X, Y, Z unit directions land, in model space, each a unit direction.</summary>
public sealed record BlockAxes(Vec3d X, Vec3d Y, Vec3d Z)
{
    /// <summary>
    /// The rows are the standard basis, so every block axis maps onto the same model axis.
    /// </summary>
    public static readonly BlockAxes Identity = new(new(1, 0, 0), new(0, 1, 0), new(0, 0, 1));

    /// <summary>
    /// This is a tolerance check and not exact equality. Each component must sit within 1e-9 of the
    /// identity row, so an orientation that has passed through a rotation round-trip and picked up
    /// float noise still counts as identity.
    /// </summary>
    public bool IsIdentity
    {
        get
        {
            // The check is per component and absolute, with no normalisation. A row scaled to
            // length 2 is therefore never near identity.
            static bool Near(Vec3d a, Vec3d b) =>
                Math.Abs(a.X - b.X) <= 1e-9 && Math.Abs(a.Y - b.Y) <= 1e-9 && Math.Abs(a.Z - b.Z) <= 1e-9;
            return Near(X, Identity.X) && Near(Y, Identity.Y) && Near(Z, Identity.Z);
        }
    }

    /// <summary>
    /// This is the sign of the scalar triple product (X×Y)·Z. For a right-handed frame such as
    /// Identity, X×Y = (0,0,1), and dotting with Z gives +1. Flipping any one axis, for example Z =
    /// (0,0,−1), gives −1, which marks a reflection. A result of exactly zero means the axes are
    /// degenerate, and that is not counted as mirrored.
    /// </summary>
    public bool Mirrored => X.Cross(Y).Dot(Z) < 0.0;
}
