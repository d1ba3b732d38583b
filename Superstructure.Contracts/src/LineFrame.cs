namespace Superstructure.Contracts;

/// <summary>
/// A line from Start to End with a direction that is up for it: a point is placed as
/// Start + along·t + side·x + up·y in this one frame.
/// </summary>
public readonly record struct LineFrame(Vec3d Start, Vec3d End, Vec3d Up)
{
    public Vec3d Along => End - Start;

    /// <summary>
    /// The side is the unit up crossed with the unit along, so for a line along x with up along z
    /// it points along y.
    /// </summary>
    public Vec3d Side => Up.Unit.Cross(Along.Unit);

    /// <summary>t is the fraction of the way from Start to End; x and y are distances along the
    /// unit side and up directions.</summary>
    public Vec3d Point(double t, double x, double y) => Start + Along * t + Side * x + Up.Unit * y;
}
