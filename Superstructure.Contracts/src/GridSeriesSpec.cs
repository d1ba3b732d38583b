using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>
/// A series of the gridline spreadsheet: where a level or gridline carried no position of its
/// own, it took the next one along these axes. An ordinary series runs plan gridlines through
/// positions in x and y; a radial series runs grids through levels.
/// <para>A cheese grid's <b>even</b> series shift their x by half a module, so each names its
/// <see cref="Anchor"/> and <see cref="RotationDeg"/> and works in its own local axes. A radial
/// grid's axes go round, so its <see cref="Bounded"/> flag says where it stops.</para></summary>
public sealed record GridSeriesSpec(string Key)
{
    public string? Name { get; init; }

    /// <summary>Where this series's own axes start; local (0,0) lands here.</summary>
    public Vec3d Anchor { get; init; }

    /// <summary>How far this series's axes are turned from the project frame about Z (degrees).</summary>
    public double RotationDeg { get; init; }

    /// <summary>Which slot the patterns form: plan gridlines, or levels of a radial grid.</summary>
    public bool Radial { get; init; }

    /// <summary>
    /// Each bound is optional; Bounded needs all four, so leaving out any one makes the series
    /// unbounded.
    /// </summary>
    public double? MinX { get; init; }
    public double? MaxX { get; init; }
    public double? MinY { get; init; }
    public double? MaxY { get; init; }

    /// <summary>A bounded ordinary series carries all four bracketing pairs.</summary>
    [JsonIgnore]
    public bool Bounded => MinX is not null && MaxX is not null && MinY is not null && MaxY is not null;

    /// <summary>Repeat step along the series's local x, in millimetres, carried exactly.</summary>
    public int ModuleXMm { get; init; }
    /// <summary>
    /// Kept apart from ModuleXMm; neither value is checked here, so zero or negative passes through
    /// as given.
    /// </summary>
    public int SubdivisionsX { get; init; }

    /// <summary>Likewise along local y.</summary>
    public int ModuleYMm { get; init; }
    /// <summary>
    /// Like SubdivisionsX, unchecked.
    /// </summary>
    public int SubdivisionsY { get; init; }

    /// <summary>World coordinates to this series's local axes.</summary>
    public (double X, double Y) Local(Vec3d p)
    {
        // Degrees to radians, e.g. 90 gives pi/2. Local applies the inverse rotation and World the
        // forward one, so World(Local(p)) gives back p's X and Y.
        double th = RotationDeg * System.Math.PI / 180;
        double dx = p.X - Anchor.X, dy = p.Y - Anchor.Y;
        // Rotates the offset from Anchor by minus the rotation. With RotationDeg 90 and Anchor
        // (0,0), world (0,5) becomes local (5,0).
        return (System.Math.Cos(th) * dx + System.Math.Sin(th) * dy,
                -System.Math.Sin(th) * dx + System.Math.Cos(th) * dy);
    }

    /// <summary>Local axes back to world coordinates.</summary>
    public Vec3d World(double x, double y)
    {
        // World always returns Z 0, whatever the Z of Anchor or of a point passed to Local.
        double th = RotationDeg * System.Math.PI / 180;
        return new Vec3d(Anchor.X + System.Math.Cos(th) * x - System.Math.Sin(th) * y,
                         Anchor.Y + System.Math.Sin(th) * x + System.Math.Cos(th) * y, 0);
    }

    /// <summary>
    /// Reads "Radial grid series" or "Plan grid series", followed by the name when one is given.
    /// </summary>
    public override string ToString() => $"{(Radial ? "Radial" : "Plan")} grid series{(Name is null ? "" : " " + Name)}";
}

/// <summary>
/// One line of the gridline spreadsheet: a grid gridline or an EF Center Line level, in
/// whichever direction the spreadsheet sheet means. The position is either present or
/// defaulted - there is a pattern or an origin still to fill it. The position is truthful and
/// serialised truthfully: metres, radians or model units, per the line's <see cref="Axis"/>.
/// The app's degrees live on a side property.</summary>
public sealed record GridlineSpec(string Key)
{
    /// <summary>
    /// Picks the field that is read: AngleRad for Angle, PositionM for every other axis, including
    /// Level.
    /// </summary>
    public GridAxisKind Axis { get; init; }

    /// <summary>The position in metres, or defaulted - slot pattern or origin still to apply.</summary>
    public double? PositionM { get; init; }

    /// <summary>The position in radians when the line is angular.</summary>
    public double? AngleRad { get; init; }

    /// <summary>
    /// Only for display; ToString leaves it out when null.
    /// </summary>
    public string? Label { get; init; }

    /// <summary>Which patterns the unset position falls back on.</summary>
    public GridSeriesSpec? Series { get; init; }

    /// <summary>The position in the app's terms: metres, or degrees when angular.</summary>
    [JsonIgnore]
    public double? AppPosition => Axis != GridAxisKind.Angle
        ? PositionM
        : AngleRad * 180 / System.Math.PI;

    /// <summary>
    /// Angle lines print degrees from AppPosition, e.g. pi/2 rad gives 90°. All other axes print
    /// PositionM in metres; a null position prints an empty number.
    /// </summary>
    public override string ToString() =>
        $"{(Axis == GridAxisKind.Level ? "Level" : "Gridline in " + Axis.ToString().ToLowerInvariant())}{(Label is null ? "" : " " + Label)} at " +
        (Axis == GridAxisKind.Angle ? $"{AppPosition:0.###}°" : $"{PositionM:0.###} m");
}
