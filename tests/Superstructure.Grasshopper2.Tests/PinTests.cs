/*
 * Checks unit pins. Each pin starts from the default setting and offers its quantity's unit names
 * as presets. It converts a component's inputs from the pinned unit and renames the affected
 * parameters to show that unit. A pin is refused when the component does not take it or already
 * holds one of its kind.
 */
using Grasshopper2.Parameters.Standard;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;

namespace Superstructure.Grasshopper2.Tests;

public class PinTests
{
    [Fact]
    public void UnitPinsOfferTheUnitsOfTheirQuantityAndRenameWhatTheyPin()
    {
        var force = new ForceUnitPin();
        // A new force pin holds the default force unit from SettingsSpec as its single persistent
        // item.
        Assert.Equal(SettingsSpec.Default.Force, force.PersistentData.AllItems.Single());
        Assert.Equal(UnitTable.Names(Quantity.Force), force.PresetsWeak.Names);
        Assert.Equal(UnitTable.Names(Quantity.SectionLength), new SectionLengthUnitPin().PresetsWeak.Names);
        force.Set("N");
        var foundation = new ElasticFoundationComponent();
        foundation.Pins.Add(force);
        // Input 1 is addressed by index because its name changes with the pinned unit.
        foundation.Give(foundation.Parameters.Input(1).Nomen.Name, 8000d);
        foundation.Give("Surface member", Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 6), new Interval(0, 4))));
        var length = new SectionLengthUnitPin();
        length.Set("m");
        var profile = new RectangleProfileComponent();
        profile.Pins.Add(length);
        profile.Give(profile.Parameters.Input(1).Nomen.Name, 0.2);
        profile.Give(profile.Parameters.Input(2).Nomen.Name, 0.5);
        var millimetres = new UnitSystemPin();
        millimetres.Set(global::Rhino.UnitSystem.Millimeters);
        var support = new SupportValuesComponent();
        support.Pins.Add(millimetres);
        // Under the millimetre unit-system pin, a point given at x 2000 is read back below with X
        // 2.
        support.Give("Point or node", new Point3d(2000, 0, 0));
        Host.Place(foundation, profile, support).Solve();

        foundation.NoErrors();
        // With force pinned to N, the 8000 given comes back as KsNm3 8000, and the input is
        // renamed to show N/m³.
        Assert.Equal(8000, Assert.IsType<ElasticFoundationSpec>(foundation.Item("Support")).KsNm3, 6);
        Assert.Equal("Spring stiffness [N/m³]", foundation.Parameters.Input(1).Nomen.Name);
        // With section length pinned to metres, 0.2 and 0.5 come back as dimensions 200 and 500 in
        // millimetres, and the echoed height output is also named in metres.
        Assert.Equal([200d, 500d], Assert.IsType<ProfileSpec>(profile.Item("Profile")).Dimensions);
        Assert.Equal("Width [m]", profile.Parameters.Input(1).Nomen.Name);
        Assert.Equal("Height [m]", profile.Parameters.Output(2).Nomen.Name);
        var point = support.Out("Support").Single()!;
        Assert.Equal(2, SupportValues.Read(point.Meta!, new Vec3d(2, 0, 0)).Point.X, 9);
    }

    [Fact]
    public void APinTheComponentDoesNotTakeIsRefused()
    {
        var profile = new RectangleProfileComponent();
        Assert.Throws<InvalidOperationException>(() => profile.Pins.Add(new ForceUnitPin()));
        profile.Pins.Add(new SectionLengthUnitPin());
        // A second section-length pin is refused, just as the force pin is.
        Assert.Throws<InvalidOperationException>(() => profile.Pins.Add(new SectionLengthUnitPin()));
    }
}
