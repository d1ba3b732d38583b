/*
 * Builds the field tables for grid series and gridlines, each a PassThrough over an immutable spec
 * record that every setter edits with `with` and returns as a new value. Each field pairs a
 * getter, where null stands for the default, with a setter that checks the raw value and throws
 * FieldException when it cannot be used. Each table's Finish hook drops values that do not apply
 * to the chosen kind and records a warning for each one. The gridline table also checks that a
 * line's axis suits its series, and that an Angle line has an angle and every other line a
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// The fields of <see cref="GridSeriesSpec"/>.
/// </summary>
public static class GridSeriesObject
{
    /// <summary>A horizontal unit vector at an angle from X, anticlockwise, in degrees.</summary>
    private static Vec3d Direction(double deg)
    {
        // Converts degrees to radians; for example, 90 gives π/2 and the vector (≈0, 1, 0).
        double a = deg * Math.PI / 180.0;
        return new Vec3d(Math.Cos(a), Math.Sin(a), 0);
    }

    /// <summary>Puts the series on a plan: its origin is the plane's and its local x runs along its x axis.</summary>
    private static GridSeriesSpec Place(GridSeriesSpec s, Frame f)
    {
        // A horizontal plane's unit normal has Z of ±1, so planes facing up or down both pass, and
        // anything tilted so that |Z| is below 0.999999 is refused with Fault set.
        if (Math.Abs(f.Normal.Unit.Z) < 1.0 - 1e-6)
            throw new FieldException("a grid series lies in plan, so its plane must be horizontal; this one is tilted.")
                { Fault = true };

        // The anchor keeps only the plane origin's X and Y, and the rotation is read from the x
        // axis's plan direction; for example, an x axis of (0, 1, 0) gives Atan2(1, 0) = 90°.
        var placed = s with
        {
            Anchor = new Vec3d(f.Origin.X, f.Origin.Y, 0),
            RotationDeg = SupportPlanes.Normalise(Math.Atan2(f.XAxis.Y, f.XAxis.X) * 180.0 / Math.PI),
        };
        // A plane facing down still places the series; the placed series is handed on with the refusal.
        if (f.Normal.Unit.Z < 0)
            throw new FieldException("the plane faces down; the series' local y is a quarter turn anticlockwise from its x, seen from above.")
                { Partial = placed };
        // Reached only when the normal faces up.
        return placed;
    }

    /// <summary>Sets the bounds so the series covers a plan: the outline's bounding rectangle in its local frame.</summary>
    private static GridSeriesSpec Bound(GridSeriesSpec s, System.Collections.Generic.IReadOnlyList<Vec3d> ring)
    {
        // Local maps each world point into the series' frame, so the bounds depend on the Anchor
        // and RotationDeg the spec holds when this runs.
        var points = ring.Select(s.Local).ToList();
        // The bounds are the outline's extreme local coordinates; for example, local points (0,0),
        // (10,0) and (10,5) give x from 0 to 10 and y from 0 to 5.
        return s with
        {
            MinX = points.Min(p => p.Item1), MaxX = points.Max(p => p.Item1),
            MinY = points.Min(p => p.Item2), MaxY = points.Max(p => p.Item2),
        };
    }

    /// <summary>
    /// Modules are stored in whole millimetres and shown in metres, so 1200 reads as 1.2; a stored
    /// 0 reads as null, meaning the model's default.
    /// </summary>
    private static PassField<GridSeriesSpec> Module(string name, string nickname, string axis,
        Func<GridSeriesSpec, int> get, Func<GridSeriesSpec, int, GridSeriesSpec> set)
        => new(name, nickname,
            $"Minor-line module along local {axis}. Subdivisions win over it. Default: the model's",
            FieldKind.Number,
            s => get(s) > 0 ? get(s) / 1000.0 : null,
            (s, v) =>
            {
                double metres = FieldValues.Number(v);
                // Written as a negated comparison so that NaN also fails; zero is accepted and
                // puts the module back to the default.
                if (!(metres >= 0)) throw new FieldException("a module cannot be negative.");
                // Rounds to the nearest millimetre; for example, 1.2004 m becomes 1200.
                return set(s, (int)Math.Round(metres * 1000.0));
            }) { Unit = Quantity.Length };

    /// <summary>
    /// A stored 0 reads as null (the model's default); any other count is stored and shown
    /// unchanged.
    /// </summary>
    private static PassField<GridSeriesSpec> Subdivisions(string name, string nickname, string what,
        Func<GridSeriesSpec, int> get, Func<GridSeriesSpec, int, GridSeriesSpec> set)
        => new(name, nickname,
            $"Minor lines per bay along {what}. Wins over the module. Default: the model's",
            FieldKind.Integer,
            s => get(s) > 0 ? get(s) : null,
            (s, v) =>
            {
                int n = ModellingFields.Whole(v);
                // Zero is allowed and puts the count back to the default.
                if (n < 0) throw new FieldException("a number of subdivisions cannot be negative.");
                return set(s, n);
            });

    /// <summary>
    /// A radial series takes its extent from its own circles and rays, and its rays by count only,
    /// so bounds and a y module given to it are left out with a warning.
    /// </summary>
    private static GridSeriesSpec Finish(GridSeriesSpec s, List<string> warnings)
    {
        // Setting any one of the four bounds is enough to clear all four.
        if (s.Radial && (s.MinX != null || s.MaxX != null || s.MinY != null || s.MaxY != null))
        {
            warnings.Add("Bounds: a radial series takes its extent from its own circles and rays; the bounds are left out.");
            s = s with { MinX = null, MaxX = null, MinY = null, MaxY = null };
        }
        // Only the y module is dropped; the x module and both subdivision counts stay.
        if (s.Radial && s.ModuleYMm != 0)
        {
            warnings.Add("Module y: a radial series' rays take a count only (Subdivisions y); the module is left out.");
            s = s with { ModuleYMm = 0 };
        }
        return s;
    }

    /// <summary>
    /// The Plane getter rebuilds a frame from Anchor and RotationDeg with a world-up normal, so a
    /// plane accepted facing down reads back facing up. Bounds reads back as four corners
    /// anticlockwise in local terms only when Bounded, and its setter needs at least three points.
    /// </summary>
    public static readonly PassThrough<GridSeriesSpec> Table = new(
        "Grid series", Nicknames.Of("Grid series"),
        "Create or edit a grid series: a local frame for gridlines, in plan or radial.",
        () => new GridSeriesSpec(""),
        new PassField<GridSeriesSpec>(
            "Plane", "P",
            "Origin and x axis of the series, in plan. Must be horizontal. Default: world XY",
            FieldKind.Plane,
            s => new Frame(s.Anchor, Direction(s.RotationDeg), new Vec3d(0, 0, 1)),
            (s, v) => v is Frame f ? Place(s, f) : throw new FieldException($"\"{v}\" is not a plane.")),
        new PassField<GridSeriesSpec>(
            "Radial", "Rad",
            "True for circles by radius and rays by angle; false for lines along local x and y. Default: false",
            FieldKind.Boolean,
            s => s.Radial, (s, v) => s with { Radial = FieldValues.Boolean(v) }),
        new PassField<GridSeriesSpec>(
            "Bounds", "B",
            "Extent of a plan series: a rectangle in its own frame. Not used by a radial series. Default: unbounded",
            FieldKind.Curve,
            s => s.Bounded ? new[]
            {
                s.World(s.MinX!.Value, s.MinY!.Value), s.World(s.MaxX!.Value, s.MinY!.Value),
                s.World(s.MaxX!.Value, s.MaxY!.Value), s.World(s.MinX!.Value, s.MaxY!.Value),
            } : null,
            (s, v) => v is System.Collections.Generic.IReadOnlyList<Vec3d> ring && ring.Count >= 3
                ? Bound(s, ring)
                : throw new FieldException("not a closed curve in plan.")),
        Module("Module x", "Mx", "x", s => s.ModuleXMm, (s, mm) => s with { ModuleXMm = mm }),
        Subdivisions("Subdivisions x", "Sx", "local x (circles, on a radial series)", s => s.SubdivisionsX,
            (s, n) => s with { SubdivisionsX = n }),
        Module("Module y", "My", "y", s => s.ModuleYMm, (s, mm) => s with { ModuleYMm = mm }),
        Subdivisions("Subdivisions y", "Sy", "local y (rays, on a radial series)", s => s.SubdivisionsY,
            (s, n) => s with { SubdivisionsY = n }),
        ModellingFields.Name<GridSeriesSpec>("Name of the series. Default: \"Grid n\"", s => s.Name, (s, n) => s with { Name = n }))
    {
        // WithKey stamps a key on a spec without changing any other value.
        Finish = Finish,
        KeyKind = "gridseries", WithKey = (s, key) => s with { Key = key },
    };
}

/// <summary>
/// Field table for gridlines and levels, whose Finish, Invalid and Complete hooks hold positions,
/// angles and series to the line's axis.
/// </summary>
public static class GridlineObject
{
    /// <summary>
    /// An Angle line is set by its angle and every other line by its position, and a level belongs to
    /// no grid series, so each drops the values that do not apply.
    /// </summary>
    private static GridlineSpec Finish(GridlineSpec g, List<string> warnings)
    {
        // An Angle line is fixed by direction alone, so a position given with it is dropped.
        if (g.Axis == GridAxisKind.Angle && g.PositionM != null)
        {
            warnings.Add("Position: an Angle line is set by its Angle; the position is left out.");
            g = g with { PositionM = null };
        }
        // This covers Level as well as X, Y and Radius; for example, a Y line given an angle warns
        // "Angle: a Y line is set by its Position".
        if (g.Axis != GridAxisKind.Angle && g.AngleRad != null)
        {
            warnings.Add($"Angle: {Line(g.Axis)} is set by its Position; the angle is left out.");
            g = g with { AngleRad = null };
        }
        // A level is not an Angle line, so any angle has already been dropped above; here it also
        // loses its series.
        if (g.Axis == GridAxisKind.Level && g.Series != null)
        {
            warnings.Add("Grid series: a level belongs to no grid series; left out.");
            g = g with { Series = null };
        }
        return g;
    }

    /// <summary>What is wrong with this line's series, such as an X line in a radial series.</summary>
    private static string? Invalid(GridlineSpec g) => g.Axis switch
    {
        GridAxisKind.X or GridAxisKind.Y when g.Series is { Radial: true } =>
            $"{Capital(Line(g.Axis))} is set out in the world grid or a plan grid series; {g.Series.Name ?? "this series"} is radial. Use Radius or Angle there.",
        GridAxisKind.Radius or GridAxisKind.Angle when g.Series is not { Radial: true } =>
            $"{Capital(Line(g.Axis))} needs a radial grid series; {(g.Series == null ? "the world grid is plan" : (g.Series.Name ?? "this series") + " is plan")}.",
        _ => null,
    };

    /// <summary>
    /// Any axis not listed, which here is Angle, falls to the last phrase.
    /// </summary>
    private static string Line(GridAxisKind axis) => axis switch
    {
        GridAxisKind.X => "an X line",
        GridAxisKind.Y => "a Y line",
        GridAxisKind.Level => "a level",
        GridAxisKind.Radius => "a Radius line",
        _ => "an Angle line",
    };

    /// <summary>
    /// Expects at least one character; every phrase from Line has one, so "an X line" becomes "An X
    /// line".
    /// </summary>
    private static string Capital(string s) => char.ToUpperInvariant(s[0]) + s[1..];

    /// <summary>
    /// The Grid series getter shows "Main grid" when there is no series, except on a level, which
    /// reads null. The setter takes either a series spec or a value naming the world grid.
    /// </summary>
    public static readonly PassThrough<GridlineSpec> Table = new(
        "Gridline", Nicknames.Of("Gridline"),
        "Create or edit a gridline or a level.",
        () => new GridlineSpec(""),
        new PassField<GridlineSpec>(
            "Axis", "A",
            "Axis of the line. X and Y in the world grid or a plan series; Level is a height; Radius and Angle in a radial series. Default: X",
            FieldKind.Choice,
            g => Choices.GridAxis.NameOf(g.Axis),
            (g, v) => Choices.GridAxis.Parse(FieldValues.Text(v)) is { } axis
                ? g with { Axis = axis }
                : throw new FieldException($"\"{v}\" is not one of {Choices.GridAxis.Describe()}."))
        { Choices = Choices.GridAxis.Names },
        new PassField<GridlineSpec>(
            "Position", "Pos",
            "Position along the axis, in the series' frame. Required for X, Y, Level and Radius",
            FieldKind.Number,
            g => g.PositionM,
            (g, v) =>
            {
                // A value that is not finite is refused, so a stored position is never NaN or
                // infinite.
                double metres = FieldValues.Number(v);
                // double.IsFinite rejects infinity as well as NaN.
                if (!double.IsFinite(metres)) throw new FieldException("the position is not a number.");
                // The position is stored in metres as given, in the frame of the line's series.
                return g with { PositionM = metres };
            }) { Unit = Quantity.Length },
        new PassField<GridlineSpec>(
            "Angle", "θ",
            "Direction of an Angle line, anticlockwise from the series' local x. Required for Angle",
            FieldKind.Angle,
            g => g.AngleRad,
            (g, v) =>
            {
                // The angle is stored as given in radians, with no wrapping to a range.
                double radians = FieldValues.Number(v);
                // A value that is not finite is refused, so a stored angle is never NaN or
                // infinite.
                if (!double.IsFinite(radians)) throw new FieldException("the angle is not a number.");
                return g with { AngleRad = radians };
            }) { Unit = Quantity.Angle },
        new PassField<GridlineSpec>(
            "Grid series", Nicknames.Of("Grid series"),
            "Series the line is set out from; a level has none. \"Main grid\" or \"world\" is the world grid. Default: the world grid",
            FieldKind.Generic,
            g => (g.Series as object) ?? (g.Axis == GridAxisKind.Level ? null : "Main grid"),
            (g, v) => v is GridSeriesSpec s
                ? g with { Series = s }
                : ModellingFields.IsWorldGrid(v) ? g with { Series = null }
                : throw new FieldException($"\"{v}\" is neither a Grid series nor the world grid.")),
        new PassField<GridlineSpec>(
            "Label", Nicknames.Of("Label"),
            "Label of the line, such as A, 1 or L2. Default: the next free one in its family",
            FieldKind.Text,
            g => g.Label,
            (g, v) => g with { Label = ModellingFields.Text(v) }))
    {
        // Invalid reports X or Y lines in a radial series, and Radius or Angle lines with no
        // series or a plan series; it never reports a level. Complete needs an angle only for
        // Angle lines and a position for every other axis, Level included; for example, a Radius
        // line with no position gives "A Radius line needs a Position."
        Finish = Finish, Invalid = Invalid,
        Complete = g => g.Axis == GridAxisKind.Angle
            ? (g.AngleRad != null ? null : "An Angle line needs an Angle.")
            : (g.PositionM != null ? null : Capital(Line(g.Axis)) + " needs a Position."),
        KeyKind = "gridline", WithKey = (g, key) => g with { Key = key },
    };
}
