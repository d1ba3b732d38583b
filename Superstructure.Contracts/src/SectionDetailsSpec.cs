namespace Superstructure.Contracts;

/// <summary>
/// What a section carries beyond its shape and what the solver takes (<see cref="SectionSpec"/>):
/// its category, offset, mark and label.
/// </summary>
public sealed record SectionDetailsSpec(
    SectionCategory? Category,
    Vec3d OffsetM,
    string? Mark,
    string? Label
)
{
    /// <summary>Details that say nothing.</summary>
    public static readonly SectionDetailsSpec Empty = new(null, Vec3d.Zero, null, null);

    /// <summary>
    /// What one of a model's sections carries beyond its shape, with the section's own category.
    /// </summary>
    public static SectionDetailsSpec Of(SectionSpec s) =>
        (s.Details ?? Empty) with { Category = s.Category };

    /// <summary>
    /// Null parts are skipped, so Empty prints as an empty string, with no stray commas. OffsetM is
    /// never printed.
    /// </summary>
    public override string ToString() => string.Join(
        ", ",
        new[] { Category?.ToString(), Mark, Label }.Where(s => s is not null)
    );
}
