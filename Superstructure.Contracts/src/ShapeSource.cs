namespace Superstructure.Contracts;


/// <summary>Where an arc's shape came from.</summary>
public enum ShapeSource
{
    /// <summary>
    /// NodeRotations is zero, so a ShapeSource that was never set takes this value.
    /// </summary>
    NodeRotations = 0,
    Inferred,
    AppShape,
    Chord,
}
