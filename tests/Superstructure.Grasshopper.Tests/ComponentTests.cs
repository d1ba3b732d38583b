/*
 * Exercises each group of components end to end in a fresh host document: values and geometry are
 * fed or wired into inputs, the document is solved once, and outputs are read back as goo.
 * Profiles, sections, grid and framing modelling, members, loads, filtering and tagging, colour
 * gradients and the components that sort a group's contents each have a test. The last test checks
 * what the catalogue profile and steel grade components output and report when the app is not
 * there. Each test builds its own document, so none depends on another.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper.Tests;

public class ComponentTests
{
    [Fact]
    public void Profiles_make_a_profile_from_dimensions_and_from_a_curve()
    {
        var doc = Host.Document();
        var i = doc.Place<IProfileComponent>();
        doc.Feed(i.In("h"), 300.0);
        doc.Feed(i.In("b"), 150.0);
        doc.Feed(i.In("tf"), 10.7);
        doc.Feed(i.In("tw"), 7.1);
        doc.Feed(i.In("r"), 15.0);
        var drawn = doc.Place<FromCurveProfileComponent>();
        // A 0.2 by 0.4 rectangle on world XY, turned into a NURBS curve, carries no dimension
        // inputs, and the component is expected to give a Perimeter profile from the outline.
        doc.Feed(drawn.In("C"), new Rectangle3d(Plane.WorldXY, 0.2, 0.4).ToNurbsCurve());
        doc.Solve();

        var profile = i.Out("Profile").Item<ProfileGoo>().Value;
        Assert.Equal(ProfileShape.IShape, profile.Shape);
        // The height fed in, 300, is the first dimension; b is also echoed on its own output as
        // the plain number 150.
        Assert.Equal(300, profile.Dimensions[0], 9);
        Assert.Equal(150.0, ((GH_Number)i.Out("b").Items().Single()).Value, 9);
        Assert.Equal(ProfileShape.Perimeter, drawn.Out("Profile").Item<ProfileGoo>().Value.Shape);
    }

    [Fact]
    public void Properties_join_a_material_and_a_profile_into_a_section()
    {
        var doc = Host.Document();
        var material = doc.Place<MaterialPropertiesComponent>();
        doc.Feed(material.In("Name"), "Plate steel");
        doc.Feed(material.In("E"), 200000.0);
        doc.Feed(material.In("ν"), 0.3);
        doc.Feed(material.In("ρ"), 7850.0);
        var rectangle = doc.Place<RectangleProfileComponent>();
        doc.Feed(rectangle.In("b"), 200.0);
        doc.Feed(rectangle.In("h"), 400.0);
        var section = doc.Place<LineSectionComponent>();
        // Material and profile arrive by wire rather than by feeding, so the section receives the
        // goo those components output.
        section.In("Mat").AddSource(material.Out("Material"));
        section.In("Pf").AddSource(rectangle.Out("Profile"));
        var details = doc.Place<SectionDetailsComponent>();
        details.In("SD").AddSource(section.Out("Line section"));
        doc.Feed(details.In("Mk"), "B1");
        doc.Solve();

        var spec = section.Out("Line section").Item<SectionGoo>().Value;
        Assert.Equal("Plate steel", spec.Material.Name);
        Assert.Equal(ProfileShape.Rectangle, spec.Profile.Shape);
        Assert.Equal("B1", details.Out("Section details").Item<SectionDetailsGoo>().Value.Mark);
    }

    [Fact]
    public void Modelling_sets_a_gridline_in_its_series_and_a_framing_in_its_corners()
    {
        var doc = Host.Document();
        var series = doc.Place<GridSeriesComponent>();
        doc.Feed(series.In("N"), "Plan");
        var gridline = doc.Place<GridlineComponent>();
        gridline.In("GS").AddSource(series.Out("Grid series"));
        doc.Feed(gridline.In("Pos"), 7.5);
        doc.Feed(gridline.In("Lb"), "B");
        var framing = doc.Place<FramingComponent>();
        // Four corners at height 3 outline a 6 by 8 rectangle in order; only the presence of a
        // framing is checked.
        doc.Feed(framing.In("O"), new Point3d(0, 0, 3), new Point3d(6, 0, 3), new Point3d(6, 8, 3), new Point3d(0, 8, 3));
        doc.Solve();

        var line = gridline.Out("Gridline").Item<GridlineGoo>().Value;
        // PositionM is nullable, and the 7.5 fed to Pos is expected back unchanged to nine places.
        Assert.Equal(7.5, line.PositionM!.Value, 9);
        Assert.Equal("B", line.Label);
        Assert.NotNull(framing.Out("Framing").Item<FramingGoo>().Value);
    }

    [Fact]
    public void Members_are_made_from_plain_geometry()
    {
        var doc = Host.Document();
        var beam = doc.Place<LineMemberComponent>();
        doc.Feed(beam.In("L"), new Line(new Point3d(0, 0, 3), new Point3d(6, 0, 3)));
        var slab = doc.Place<SurfaceMemberComponent>();
        // The rectangle is 6 by 8 on a plane at height 3; the count of 4 below means the closing
        // corner is not repeated among the surface member's vertices.
        doc.Feed(slab.In("S"), new Rectangle3d(new Plane(new Point3d(0, 0, 3), Vector3d.ZAxis), 6, 8));
        var support = doc.Place<SupportComponent>();
        doc.Feed(support.In("Pt"), new Point3d(0, 0, 0));
        doc.Feed(support.In("Re"), "Fixed");
        var details = doc.Place<MemberDetailsComponent>();
        details.In("MD").AddSource(beam.Out("Line member"));
        doc.Feed(details.In("Lb"), "Girder");
        doc.Solve();

        var member = beam.Out("Line member").Item<LineMemberGoo>().Value;
        Assert.Equal(new Vec3d(6, 0, 3), member.Vertices[^1]);
        Assert.Equal(4, slab.Out("Surface member").Item<SurfaceMemberGoo>().Value.Vertices.Count);
        // The support output holds a load-independent spec that must be cast to SupportSpec before
        // its fixity can be read; the name Fixed fed above must select SupportFixity.Fixed.
        Assert.Equal(SupportFixity.Fixed, ((SupportSpec)support.Out("Support").Item<SupportGoo>().Value).Fixity);
        Assert.Equal("Girder", details.Out("Member details").Item<MemberDetailsGoo>().Value.Label);
    }

    [Fact]
    public void Loads_take_a_case_by_name_and_a_member_from_its_component()
    {
        var doc = Host.Document();
        var beam = doc.Place<LineMemberComponent>();
        doc.Feed(beam.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
        var load = doc.Place<LineLoadComponent>();
        doc.Feed(load.In("LC"), "Live");
        load.In("L").AddSource(beam.Out("Line member"));
        doc.Feed(load.In("w"), new Vector3d(0, 0, -5));
        var gravity = doc.Place<GravityComponent>();
        doc.Feed(gravity.In("SW"), 1.35);
        doc.Solve();

        var line = (LineLoadSpec)load.Out("Load").Item<LoadGoo>().Value;
        Assert.Equal("Live", line.Case.Name);
        // The force fed as (0, 0, -5) comes out with Z = -5000, a factor of 1000 between the input
        // and the stored spec.
        Assert.Equal(-5000, line.Force.Z, 6);
        Assert.Equal(5, line.Member.Vertices[^1].X, 9);
        // Only checks that the self-weight factor 1.35 appears in the gravity load's text.
        Assert.Contains("1.35", gravity.Out("Load").Items().Single().ToString());
    }

    [Fact]
    public void Filter_selects_by_kind_and_tag_labels_what_it_is_given()
    {
        var doc = Host.Document();
        var beam = doc.Place<LineMemberComponent>();
        doc.Feed(beam.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(4, 0, 0)));
        var node = doc.Place<NodeComponent>();
        doc.Feed(node.In("N"), new Point3d(1, 2, 3));
        doc.Feed(node.In("Lb"), "N1");
        var filter = doc.Place<FilterComponent>();
        filter.In("O").AddSource(beam.Out("Line member"));
        filter.In("O").AddSource(node.Out("Node"));
        // Kind Node sends the node to Selected and the line member to Rest, so the tag downstream
        // receives only the node.
        doc.Feed(filter.In("K"), "Node");
        var tag = doc.Place<TagComponent>();
        tag.In("O").AddSource(filter.Out("Selected"));
        doc.Solve();

        Assert.IsType<NodeGoo>(filter.Out("Selected").Items().Single());
        Assert.IsType<LineMemberGoo>(filter.Out("Rest").Items().Single());
        Assert.Equal("N1", tag.Out("Text").Items().Single().ToString());
        // The tag's plane sits at the node's point (1, 2, 3), and its text is the node's label N1.
        Assert.Equal(new Point3d(1, 2, 3), ((GH_Plane)tag.Out("Planes").Items().Single()).Value.Origin);
    }

    [Theory]
    [InlineData(typeof(ViridisGradient), "Viridis")]
    public void Each_scheme_gradient_gives_its_scheme_colours(Type type, string scheme)
    {
        var doc = Host.Document();
        var gradient = (SchemeGradient)Activator.CreateInstance(type)!;
        doc.AddObject(gradient, false);
        // The two values 0.0 and 1.0 fed to the third input sit at the ends of the range; the
        // first colour out must match the scheme's first gradient stop and the second its last
        // stop.
        doc.Feed(gradient.Params.Input[2], 0.0, 1.0);
        doc.Solve();

        var stops = ColourSchemes.GradientStops(ColourSchemes.Named(scheme)!);
        // OR-ing 0xFF000000 into each ARGB value sets the alpha byte to full, so the comparisons
        // look only at red, green and blue.
        var colours = gradient.Params.Output[0].Items().Cast<GH_Colour>().Select(c => c.Value.ToArgb() | unchecked((int)0xFF000000)).ToList();
        Assert.Equal(Rgb.Of(stops[0]).ToArgb() | unchecked((int)0xFF000000), colours[0]);
        Assert.Equal(Rgb.Of(stops[^1]).ToArgb() | unchecked((int)0xFF000000), colours[1]);
        Assert.Equal(scheme, gradient.NickName);
        // Besides the colours, the gradient's nickname must be the scheme name and its component
        // GUID the one the scheme records.
        Assert.Equal(ColourSchemes.Named(scheme)!.Component, gradient.ComponentGuid);
    }

    [Fact]
    public void Get_components_sort_what_a_group_holds()
    {
        var doc = Host.Document();
        var beam = doc.Place<LineMemberComponent>();
        doc.Feed(beam.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(4, 0, 0)));
        var members = doc.Place<MembersComponent>();
        members.In("Mem").AddSource(beam.Out("Line member"));
        // Mem is both wired to the beam and fed a point; the checks expect the member under Line
        // members and the point under Nodes as (4, 0, 0).
        doc.Feed(members.In("Mem"), new Point3d(4, 0, 0));
        var loadCase = doc.Place<LoadCaseComponent>();
        doc.Feed(loadCase.In("N"), "Wind");
        var loads = doc.Place<LoadsComponent>();
        loads.In("Ld").AddSource(loadCase.Out("Load case"));
        var material = doc.Place<MaterialPropertiesComponent>();
        doc.Feed(material.In("Name"), "Glulam");
        var properties = doc.Place<PropertiesComponent>();
        properties.In("Ppt").AddSource(material.Out("Material"));
        var series = doc.Place<GridSeriesComponent>();
        // The grid series gets no name fed, yet Modelling still passes it through as one grid
        // series.
        var modelling = doc.Place<ModellingComponent>();
        modelling.In("Mod").AddSource(series.Out("Grid series"));
        doc.Solve();

        Assert.Single(members.Out("Line members").Items());
        Assert.Equal(new Vec3d(4, 0, 0), members.Out("Nodes").Item<NodeGoo>().Value.Point);
        Assert.Equal("Wind", loads.Out("Load cases").Item<LoadCaseGoo>().Value.Name);
        Assert.Equal("Glulam", properties.Out("Materials").Item<MaterialGoo>().Value.Name);
        Assert.Single(modelling.Out("Grid series").Items());
    }

    [Fact]
    public void Catalogue_and_grades_without_the_app_say_so()
    {
        var doc = Host.Document();
        var catalogue = doc.Place<CatalogueProfileComponent>();
        var steel = doc.Place<SteelComponent>();
        // Neither component is fed anything; the catalogue still yields a Catalogue-shaped profile
        // with a remark, while steel reports an error and outputs no material.
        doc.Solve();

        Assert.Equal(ProfileShape.Catalogue, catalogue.Out("Profile").Item<ProfileGoo>().Value.Shape);
        Assert.Contains("Reading the app's catalogue.", catalogue.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
        Assert.Contains(steel.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("cannot install"));
        Assert.Empty(steel.Out("Material").Items());
    }
}
