namespace Superstructure.Contracts;

/// <summary>The marks a support is drawn as, in glyph units.</summary>
public static class SupportMark
{
    public const double Hatch = 0.2916666666666667;
    public const double Wheel = 0.3333333333333333;
    public const double RailGap = 0.4583333333333333;
    public const double Square = 0.5;
    public const double Bar = 0.125;
    public const double EdgeTick = 0.4166666666666667;
    public const double EdgePitchPinned = 0.5833333333333334;
    public const double EdgePitchClamped = 0.75;
    public const int EdgeMostPlaces = 256;
    public const double GlyphCap = 0.018;
    public const double LeastScale = 0.3;
    public const double FarFromPx = 300;
    public const double FarUntilPx = 330;
    public const double DotPx = 3;

    /// <summary>A triangle's corners for its height: the x of its base either side of the apex, and the base's y.</summary>
    public static (double A, double B, double Height) Corners(double height)
    {
        // An equilateral triangle: half its base is height over root three, so height 1 gives a
        // base from -0.577 to 0.577.
        double a = height / Math.Sqrt(3.0);
        return (-a, a, -height);
    }

    /// <summary>The mark one node's support is drawn as: which shape, and, for a roller, which axis it rolls
    /// along. A fixity the switch does not name is read from the release, or drawn as the plain mark when there
    /// is none.</summary>
    public static (SupportGlyph Glyph, int WheelAxis) Of(SupportFixity fixity, RestraintRelease six)
    {
        switch (fixity)
        {
            case SupportFixity.Pinned: return (SupportGlyph.Pinned, -1);
            case SupportFixity.Fixed: return (SupportGlyph.Fixed, -1);
            case SupportFixity.RollerX: return (SupportGlyph.Roller, 0);
            case SupportFixity.RollerY: return (SupportGlyph.Roller, 1);
            case SupportFixity.RollerZ: return (SupportGlyph.Roller, 2);
            default:
                return six is null ? (SupportGlyph.Other, -1) : Of(six);
        }
    }

    /// <summary>The same, from the raw release: fixed when every freedom is held, pinned when every translation
    /// is held and every rotation free, a roller when exactly one translation is free, else the plain mark.</summary>
    public static (SupportGlyph Glyph, int WheelAxis) Of(RestraintRelease six)
    {
        // A spring freedom counts as neither held nor free, so a spring support never reads as
        // pinned or as a roller.
        static bool Held(Dof dof) => dof.On;
        static bool Free(Dof dof) => !dof.On && !dof.IsSpring;

        Dof[] moves = [six.Ux, six.Uy, six.Uz];
        Dof[] turns = [six.Rx, six.Ry, six.Rz];
        if (moves.All(Held) && turns.All(Held)) return (SupportGlyph.Fixed, -1);
        if (moves.All(Held) && turns.All(Free)) return (SupportGlyph.Pinned, -1);
        for (int axis = 0; axis < 3; axis++)
        {
            // A roller needs the other two translations held; two free translations fall through
            // to the plain mark.
            if (Free(moves[axis]) && Held(moves[(axis + 1) % 3]) && Held(moves[(axis + 2) % 3]))
                return (SupportGlyph.Roller, axis);
        }
        return (SupportGlyph.Other, -1);
    }

    /// <summary>How many strokes <c>Strokes</c> gives for a glyph.</summary>
    public static int StrokeCount(SupportGlyph glyph) => glyph is SupportGlyph.Pinned or SupportGlyph.Fixed ? 7 : 4;

    /// <summary>A glyph's strokes: the hatch for a roller, the box for the plain mark, the hatched triangle
    /// otherwise.</summary>
    public static IReadOnlyList<(double X1, double Y1, double X2, double Y2)> Strokes(SupportGlyph glyph) => glyph switch
    {
        SupportGlyph.Roller => Hatched,
        SupportGlyph.Other => Boxed,
        _ => Triangle,
    };

    /// <summary>The wall mark: the wall, the bar behind it, and four backing strokes.</summary>
    public static IReadOnlyList<(double X1, double Y1, double X2, double Y2)> Wall => Walled;

    /// <summary>Whether a plane edge's support is drawn as clamped: a fixed one, or a custom one that holds any
    /// rotation.</summary>
    public static bool EdgeClamped(SupportFixity fixity, RestraintRelease six)
        => fixity == SupportFixity.Fixed || (fixity == SupportFixity.Custom && six != null && (six.Rx.On || six.Ry.On || six.Rz.On));

    /// <summary>A plane edge's support, as line work from <c>a</c> to <c>b</c>: the edge itself, a bar beside it
    /// on the side away from <c>interior</c>, and ticks along the bar, crossed where the edge is clamped.</summary>
    /// <param name="toViewer">From the member towards the eye, unit.</param>
    /// <param name="size">A support glyph's size, in model units.</param>
    public static void EdgeStrokes(List<(Vec3d From, Vec3d To)> into,
        Vec3d a, Vec3d b, Vec3d interior, bool clamped, Vec3d right, Vec3d up, Vec3d toViewer, double size)
    {
        Vec3d axis = b - a;
        // Drops the part of the edge along the line of sight, so span is its length as seen; an
        // edge pointing at the eye draws nothing.
        Vec3d cross = axis - toViewer * axis.Dot(toViewer);
        double span = cross.Length;
        if (span < 1e-9 || size <= 0) return;

        Vec3d along = cross * (1.0 / span);
        // The side the strokes stand on: away from the interior, as seen by the viewer.
        Vec3d toward = (a + b) * 0.5 - interior;
        toward -= toViewer * toward.Dot(toViewer);
        toward -= along * toward.Dot(along);
        if (toward.Length > 1e-6) toward = toward.Unit;
        else
        {
            // No side: across the edge on the picture, pointing down, or right when that is level.
            toward = along.Cross(toViewer);
            double lift = -toward.Dot(up);
            // Flips toward so it points down on screen; when it is nearly level it is made to
            // point right instead.
            if (Math.Abs(lift) > 1e-4 ? lift < 0 : toward.Dot(right) < 0) toward = -toward;
        }
        Vec3d normal = toward * (Bar * size);

        into.Add((a, b));
        into.Add((a + normal, b + normal));

        double tick = EdgeTick * size;
        double pitch = (clamped ? EdgePitchClamped : EdgePitchPinned) * size;
        // One tick per pitch of seen length, at least one and at most EdgeMostPlaces; a 3.0 span
        // at size 1 pinned gives 3.0 / 0.5833, so 5 ticks.
        int count = (int)Math.Clamp(span / pitch, 1, EdgeMostPlaces);
        Vec3d lean = along * (tick / 2.0);
        Vec3d side = toward * tick;
        for (int k = 0; k < count; k++)
        {
            // Ticks sit at the middle of equal parts of the edge, offset onto the bar, so none
            // lands on an end.
            Vec3d at = a + axis * ((k + 0.5) / count) + normal;
            into.Add((at + lean, at - lean + side));
            if (clamped)
                into.Add((at - lean, at + lean + side));
        }
    }

    /// <summary>The scale a glyph is drawn at for the model's size on screen in pixels; 1 where that is unknown.</summary>
    public static double Scale(double modelPx)
        => modelPx > 0 ? Math.Clamp(GlyphCap * modelPx / 18.0, LeastScale, 1.0) : 1.0;

    /// <summary>Whether the model is small enough on screen to be drawn from far; once it is, it stays so up to a
    /// higher size.</summary>
    public static bool Far(double modelPx, bool was)
        => modelPx > 0 && modelPx < (was ? FarUntilPx : FarFromPx);

    /// <summary>
    /// Half the base of the unit-height triangle, about 0.577, shared by the hatch, triangle and
    /// wall so their widths match.
    /// </summary>
    private static readonly double Half = Corners(1.0).B;

    /// <summary>Four backing strokes below a base at one unit.</summary>
    private static readonly (double, double, double, double)[] Hatched = Enumerable
        .Range(1, 4).Select(k => (-Half + Hatch * k - Hatch, 1.0 + Hatch, -Half + Hatch * k, 1.0)).ToArray();

    /// <summary>A triangle with its apex at the node and its base one unit below, over the hatch.</summary>
    private static readonly (double, double, double, double)[] Triangle = Enumerable.Concat<(double, double, double, double)>(
    [
        (0, 0, -Half, 1), (-Half, 1, Half, 1), (Half, 1, 0, 0),
    ], Hatched).ToArray();

    /// <summary>The wall's bar as a closed outline.</summary>
    public static IReadOnlyList<(double Sx, double Sy)> WallBar { get; } =
        [(-Half, 0), (Half, 0), (Half, Bar), (-Half, Bar)];

    private static readonly (double, double, double, double)[] Walled = Enumerable.Concat(
        new[]
        {
            (-Half, 0.0, Half, 0.0),
            (-Half, Bar, Half, Bar),
        }, Enumerable.Range(1, 4).Select(k =>
            (-Half + Hatch * k - Hatch, Bar + Hatch, -Half + Hatch * k, Bar))).ToArray();

    /// <summary>A unit square below the node.</summary>
    private static readonly (double, double, double, double)[] Boxed =
    [
        (-0.5, 0, +0.5, 0), (+0.5, 0, +0.5, 1), (+0.5, 1, -0.5, 1), (-0.5, 1, -0.5, 0),
    ];
}
