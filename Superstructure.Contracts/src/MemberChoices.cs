namespace Superstructure.Contracts;

/// <summary>The choice sets of the member details: each pairs a name shown with a value, and a few words read back.</summary>
public static class MemberChoices
{
    /// <summary>
    /// One shared empty list for the choices that take no other spelling; the last item of each
    /// entry is the extra words read back as that value.
    /// </summary>
    private static readonly string[] None = [];

    /// <summary>Where the section sits on the axis: the points a member is drawn at.</summary>
    public static readonly Choice<ReferencePointKind> ReferencePoints = new(
        ("centroid", ReferencePointKind.Centroid, None),
        ("top", ReferencePointKind.Top, None),
        ("bottom", ReferencePointKind.Bottom, None),
        ("left", ReferencePointKind.Left, None),
        ("right", ReferencePointKind.Right, None));

    /// <summary>How a surface member is meshed.</summary>
    public static readonly Choice<MeshMethod> MeshMethods = new(
        ("uniform", MeshMethod.Uniform, None),
        ("adaptive", MeshMethod.Adaptive, None));

    /// <summary>Whether a member joins the lateral-stability portal, which EN 1990's equilibrium combinations are scoped to.</summary>
    public static readonly Choice<StabilityChoice> Stability = new(
        ("auto", StabilityChoice.Auto, None),
        ("included", StabilityChoice.Included, None),
        ("excluded", StabilityChoice.Excluded, None));

    /// <summary>How a member's span resolves into the deflection limit.</summary>
    public static readonly Choice<SpanModeChoice> SpanModes = new(
        ("auto", SpanModeChoice.Auto, None),
        ("cantilever", SpanModeChoice.Cantilever, None),
        ("not checked", SpanModeChoice.NotChecked, ["unchecked"]));

    /// <summary>How a slab spans.</summary>
    public static readonly Choice<SlabSpan> SlabSpans = new(
        ("not set", SlabSpan.NotSet, None),
        ("two-way", SlabSpan.TwoWay, ["two way"]),
        ("one-way", SlabSpan.OneWay, ["one way"]));
}
