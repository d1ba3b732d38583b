namespace Superstructure.Contracts;

/// <summary>
/// What a section's properties come back as.
///
/// Lengths in mm, areas in mm², inertias in mm⁴. Iy is about the profile's Y
/// axis, Iz about Z, and the two shear areas are along Y and Z. Thickness is
/// the uniform wall of the section, or 0 where there is none.
/// </summary>
public sealed record SectionPropertiesResult(
    double AreaMm2,
    double IyMm4,
    double IzMm4,
    double JMm4,
    double AsyMm2,
    double AszMm2,
    double ThicknessMm,
    string Error)
{
    /// <summary>
    /// A failed result has every property at 0 and no Outline, so callers should check Error rather
    /// than test the numbers.
    /// </summary>
    public static SectionPropertiesResult Failed(string error) =>
        new(0, 0, 0, 0, 0, 0, 0, error);

    /// <summary>
    /// The exact outline, where there is one.
    /// </summary>
    public SectionOutlineSpec? Outline { get; init; }
}
