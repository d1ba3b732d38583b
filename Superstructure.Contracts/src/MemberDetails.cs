namespace Superstructure.Contracts;

/// <summary>What a member already knows about itself.</summary>
/// <param name="Type">The stated type, or null where the member answered `Type Auto`.</param>
/// <param name="RotationRad">Rotation about its own axis.</param>
/// <param name="OffsetM">Where the member sits relative to its reference.</param>
/// <param name="Label">Shown on the drawing and in the schedules.</param>
public sealed record MemberDetails(
    ElementType? Type = null,
    double RotationRad = 0,
    Contracts.Vec3d OffsetM = default,
    string? Label = null)
{
    /// <summary>What the member's kind resolves to, whether stated or not.</summary>
    public ElementType? Resolved { get; init; }
    /// <summary>
    /// Null when built from a surface, which has no reference point.
    /// </summary>
    public ReferencePointKind? ReferencePoint { get; init; }
    /// <summary>Metres on a slab, the job's default when absent.</summary>
    public double? MeshSizeM { get; init; }
    /// <summary>Triangles or quads, the job's default when absent.</summary>
    public MeshMethod? MeshMethod { get; init; }
    public StabilityChoice? Stability { get; init; }
    public SpanModeChoice? SpanMode { get; init; }
    public double? PrecamberM { get; init; }
    public SlabSpan? Span { get; init; }
    public double? SpanAngleRad { get; init; }

    /// <summary>
    /// Type stays null when the member is set to Type Auto, but Resolved is always filled from its
    /// kind, so a consumer can tell an automatic type from a stated one.
    /// </summary>
    public static MemberDetails Of(MemberSpec m) => new(
        m.TypeAuto ? null : MemberTypes.Of(m.Kind),
        LineGeometry.Rotation(m),
        m.OffsetM,
        m.Name)
    {
        Resolved = MemberTypes.Of(m.Kind),
        ReferencePoint = m.ReferencePoint,
        Stability = m.Stability,
        SpanMode = m.SpanMode,
        PrecamberM = m.PrecamberM,
    };
    /// <summary>
    /// A surface has no rotation and only a vertical offset, so its offset becomes (0, 0, OffsetM).
    /// </summary>
    public static MemberDetails Of(SurfaceSpec s) => new(
        s.TypeAuto ? null : MemberTypes.Of(s.Kind),
        0,
        new Vec3d(0, 0, s.OffsetM),
        s.Name)
    {
        Resolved = MemberTypes.Of(s.Kind),
        MeshSizeM = s.MeshSizeM,
        MeshMethod = s.MeshMethod,
        Stability = s.Stability,
        SpanMode = s.SpanMode,
        Span = s.Span,
        SpanAngleRad = s.SpanAngleRad,
    };

    /// <summary>
    /// Prefers the resolved type, so a member on Type Auto still shows its kind; "Auto" appears
    /// only when neither is set.
    /// </summary>
    public override string ToString() =>
        ((Resolved ?? Type) is { } t ? Texts.Sentence(MemberTypes.Name(t)) : "Auto")
        + (Label is null ? "" : $" \"{Label}\"");
}
