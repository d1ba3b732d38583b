namespace Superstructure.Contracts;


/// <summary>Where on each section the start offset is measured from. Left and Right are the section's own horizontal extents.</summary>
public enum ReferencePointKind
{
    /// <summary>
    /// Centroid is zero, so offsets are measured from the centroid by default.
    /// </summary>
    Centroid = 0,
    Top,
    Bottom,
    Left,
    Right,
}
