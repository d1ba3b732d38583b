namespace Superstructure.Contracts;

/// <summary>The kind of a field, which decides how its value is given.</summary>
public enum FieldKind
{
    /// <summary>
    /// Text is 0, the default of this enum.
    /// </summary>
    Text,
    Number,
    Integer,
    Boolean,
    Vector,
    Curve,
    Surface,
    Choice,
    Generic,
    Object,
    Angle,
    Point,
    Plane,
}
