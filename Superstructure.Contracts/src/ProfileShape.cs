/*
 * Names the section profile shapes; values count up from zero in the order listed, so an unset
 * value reads as Rectangle.
 */
namespace Superstructure.Contracts;


/// <summary>A section profile's shape.</summary>
public enum ProfileShape
{
    Rectangle = 0,
    Circle,
    Ellipse,
    IShape,
    CustomI,
    Tee,
    Channel,
    Angle,
    CShape,
    ZShape,
    Cruciform,
    Trapezoid,
    CircularHollow,
    RectangularHollow,
    EllipseHollow,
    RoundedRectangle,
    RoundedRectangularHollow,
    DoubleAngle,
    DoubleChannel,
    Perimeter,
    Catalogue,
}
