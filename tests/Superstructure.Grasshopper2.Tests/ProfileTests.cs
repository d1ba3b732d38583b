/*
 * Checks the profile components. Every concrete shape component gets plausible dimensions chosen
 * by input name, and it must make a ProfileSpec under its table name and echo those dimensions on
 * its outputs. The curve component must read a closed outline with its voids and refuse an open
 * curve. A dimension of zero or less is refused.
 */
using Grasshopper2.Components;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;

namespace Superstructure.Grasshopper2.Tests;

public class ProfileTests
{
    /// <summary>A plausible size for a dimension, by its input's name.</summary>
    private static double? Size(string input) => input switch
    {
        _ when input.StartsWith("Flat width") => 100,
        _ when input.StartsWith("Flat height") => 300,
        _ when input.StartsWith("Bottom width") => 150,
        _ when input.Contains("Height") => 400,
        _ when input.Contains("width", StringComparison.OrdinalIgnoreCase) => 200,
        _ when input.Contains("thickness", StringComparison.OrdinalIgnoreCase) => 12,
        _ when input.Contains("radius") => 8,
        _ when input.Contains("Lip") || input.Contains("lip") => 20,
        _ when input.StartsWith("Diameter") => 300,
        _ when input.StartsWith("Back to back") => 10,
        _ => null,
    };

    [Fact]
    public void EveryShapeMakesItsProfileFromItsDimensions()
    {
        // Reflection finds every non-abstract subclass of ProfileShapeComponent in the components'
        // assembly, so a new shape is tested without being listed here.
        var shapes = typeof(ProfileShapeComponent).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(ProfileShapeComponent)) && !t.IsAbstract).ToList();
        // The count is fixed at 19, so adding or removing a shape component means changing this
        // number.
        Assert.Equal(19, shapes.Count);
        foreach (var type in shapes)
        {
            var c = (Component)Activator.CreateInstance(type)!;
            var given = new List<double>();
            // Input 0 is skipped, and inputs whose names Size does not match stay unset. The
            // switch order matters: "Flat width [mm]" takes 100 from its own arm before the
            // general width arm could give 200.
            for (var i = 1; i < c.Parameters.InputCount; i++)
                if (Size(c.Parameters.Input(i).Nomen.Name) is { } size)
                {
                    c.Give(c.Parameters.Input(i).Nomen.Name, size);
                    given.Add(size);
                }
            Host.Place(c).Solve();

            c.NoErrors();
            var profile = Assert.IsType<ProfileSpec>(c.Item("Profile"));
            // The component's name must equal the shape table's component name, or the table name
            // where that is null.
            Assert.Equal(c.Nomen.Name, ProfileShapes.TableOf(profile.Shape) is var t ? t.ComponentName ?? t.Name : null);
            // The dimensions given come back on the outputs, in millimetres as they were given.
            for (var i = 1; i < c.Parameters.OutputCount; i++)
                if (Size(c.Parameters.Output(i).Nomen.Name) is { } size)
                    Assert.Equal(size, Assert.IsType<double>(c.Out(i).Single()!.Item), 6);
            // Every size given must appear among the profile's dimensions, in any order.
            Assert.All(given, g => Assert.Contains(g, profile.Dimensions));
        }
    }

    [Fact]
    public void FromCurveReadsAClosedCurveAndItsVoids()
    {
        var c = new FromCurveProfileComponent();
        // The outline is 0.3 by 0.5 with a 0.1 by 0.3 hole. The closed polyline's five points come
        // back as four outer points, and the hole comes back as one void.
        var outer = new Polyline([new(0, 0, 0), new(0.3, 0, 0), new(0.3, 0.5, 0), new(0, 0.5, 0), new(0, 0, 0)]).ToPolylineCurve();
        var hole = new Polyline([new(0.1, 0.1, 0), new(0.2, 0.1, 0), new(0.2, 0.4, 0), new(0.1, 0.4, 0), new(0.1, 0.1, 0)]).ToPolylineCurve();
        c.Give("Curve", outer);
        c.Give("Voids", hole);
        Host.Place(c).Solve();

        c.NoErrors();
        var profile = Assert.IsType<ProfileSpec>(c.Item("Profile"));
        Assert.Equal(ProfileShape.Perimeter, profile.Shape);
        Assert.Equal(4, profile.Outer!.Count);
        Assert.Single(profile.Voids!);
    }

    [Fact]
    public void AnOpenCurveMakesNoProfile()
    {
        var c = new FromCurveProfileComponent();
        c.Give("Curve", new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
        Host.Place(c).Solve();

        Assert.Null(c.Out("Profile").Single());
        Assert.Contains(c.Said(MessageLevel.Warning), m => m.Title == "Not made");
    }

    [Fact]
    public void ADimensionOfZeroOrLessIsRefused()
    {
        var c = new RectangleProfileComponent();
        // A width of -200 yields no profile and a message saying the value must be more than zero.
        c.Give("Width [mm]", -200d);
        c.Give("Height [mm]", 400d);
        Host.Place(c).Solve();

        Assert.Null(c.Out("Profile").Single());
        Assert.Contains(c.Messages, m => m.Text.Contains("more than zero"));
    }
}
