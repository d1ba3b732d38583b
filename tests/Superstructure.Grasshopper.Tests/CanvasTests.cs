/*
 * Checks what the plug-in adds on its own once its components sit in a shown document. A support
 * gets a value list wired to its restraint input with Pinned chosen. A restraint component gets
 * one boolean toggle on each direction input. A number wired into a line load's force input is
 * rerouted through a Unit Z component.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper.Tests;

/// <summary>What the plug-in places by itself on the canvas, in the document the canvas shows.</summary>
public class CanvasTests
{
    [Fact]
    public void A_component_placed_on_the_canvas_gets_value_lists_and_a_restraint_its_toggles()
    {
        // Show comes before the placements here, so they land in the document the canvas displays;
        // the second test calls Show only when it adds the number.
        var doc = Host.Document().Show();
        var support = doc.Place<SupportComponent>();
        var restraint = doc.Place<RestraintReleaseComponent>();
        doc.Feed(support.In("Pt"), new Point3d(0, 0, 0));
        doc.Solve();

        var list = Assert.IsType<GH_ValueList>(Assert.Single(support.In("Re").Sources));
        Assert.Equal("Pinned", list.SelectedItems.Single().Name);
        Assert.Equal("Point support, pinned", support.Out("Support").Items().Single().ToString());
        // Input 0 is skipped, and every other input must have exactly one source, a toggle; with
        // the count check below this means six toggles.
        Assert.All(restraint.Params.Input.Skip(1), p => Assert.IsType<GH_BooleanToggle>(Assert.Single(p.Sources)));
        Assert.Equal(6, restraint.Params.Input.Count - 1);
    }

    [Fact]
    public void A_number_wired_into_a_force_goes_through_a_unit_z_and_the_load_carries_it()
    {
        var doc = Host.Document();
        var load = doc.Place<LineLoadComponent>();
        doc.Feed(load.In("LC"), "Live");
        doc.Feed(load.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
        var number = new Param_Number();
        number.SetPersistentData(-10.0);
        doc.Show().AddObject(number, false);
        load.In("w").AddSource(number);
        doc.Solve();

        // The wire's source is an output parameter, so its top-level attributes lead back to the
        // component that owns it, expected to be Unit Z with the original number as its first
        // input's only source.
        var unitZ = (IGH_Component)Assert.Single(load.In("w").Sources).Attributes.GetTopLevel.DocObject;
        Assert.Equal("Unit Z", unitZ.Name);
        Assert.Same(number, Assert.Single(unitZ.Params.Input[0].Sources));
        Assert.Empty(load.In("w").RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        // The -10 fed in is printed as a magnitude of 10 kN/m, with the case name after it.
        Assert.Equal("Line load 10 kN/m, Live", load.Out("Load").Items().Single().ToString());
    }
}
