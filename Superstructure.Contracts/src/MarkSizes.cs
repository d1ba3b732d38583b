namespace Superstructure.Contracts;

/// <summary>Steel-mark geometry sizes in world units: head, floor,
/// spacing and outline.</summary>
public readonly record struct MarkSizes(
    double Head,
    double Floor,
    double Spacing,
    double Outline)
{
    /// <summary>Sizes from the world size of one pixel:
    /// head = 9 px, floor = 18 px, spacing = 40 px, outline = 5 px.</summary>
    public static MarkSizes Pixels(double px) =>
        new(9 * px, 18 * px, 40 * px, 5 * px);

    /// <summary>Fallback sizes as fixed fractions of the longest
    /// length.</summary>
    public static MarkSizes Of(double longest)
    {
        // Same proportions as Pixels with 60 px as the longest: 9/60, 18/60, 40/60, 5/60.
        return new(0.15 * longest, 0.3 * longest, 2.0 / 3.0 * longest, 1.0 / 12.0 * longest);
    }
}
