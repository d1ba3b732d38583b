/*
 * Checks the section components. A line section is built from wired material, profile and details
 * records, and a surface section from its thickness alone. A missing thickness must give a
 * warning. With no app reached, the catalogue still names its size, while the steel, concrete and
 * timber grades output nothing.
 */
using Grasshopper2.Components;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;

namespace Superstructure.Grasshopper2.Tests;

public class PropertiesTests
{
    [Fact]
    public void AMaterialAndAProfileWiredIntoALineSectionMakeTheSection()
    {
        var material = new MaterialPropertiesComponent();
        material.Give("Name", "Glulam");
        material.Give("Type", "Timber");
        material.Give("E [MPa]", 11500d);
        material.Give("Density [kg/m³]", 480d);
        var profile = new RectangleProfileComponent();
        profile.Give("Width [mm]", 140d);
        profile.Give("Height [mm]", 400d);
        var details = new SectionDetailsComponent();
        details.Give("Mark", "GL1");
        details.Give("Offset [mm]", new Vector3d(0, 0, 50));
        var section = new LineSectionComponent();
        var document = Host.Place(section, material, profile, details);
        document.Connect(material.Parameters.Output(0), section.In("Material"));
        document.Connect(profile.Parameters.Output(0), section.In("Profile"));
        document.Connect(details.Parameters.Output(0), section.In("Section details"));
        document.Solve();

        section.NoErrors();
        var made = Assert.IsType<SectionSpec>(section.Item("Line section"));
        Assert.Equal(MaterialKind.Timber, made.Material!.Kind);
        // E given as 11500 MPa is stored in pascals as 11500e6, and the density stays in kg/m³.
        Assert.Equal(11500e6, made.Material.Properties.EPa, 1);
        Assert.Equal(480, made.Material.Properties.DensityKgM3, 6);
        Assert.Equal([140d, 400d], made.Profile!.Dimensions);
        var offset = Assert.IsType<SectionDetailsSpec>(section.Item("Section details")).OffsetM;
        // The 50 mm offset is read back in metres as 0.05.
        Assert.Equal(0.05, offset.Z, 9);
        // The section's own profile output is the same instance as the profile inside the section
        // spec.
        Assert.Same(made.Profile, section.Item("Profile"));
    }

    [Fact]
    public void ASurfaceSectionTakesItsThickness()
    {
        var c = new SurfaceSectionComponent();
        c.Give("Thickness [mm]", 250d);
        Host.Place(c).Solve();

        c.NoErrors();
        Assert.Equal(250, Assert.IsType<SectionSpec>(c.Item("Surface section")).ThicknessMm, 9);
    }

    [Fact]
    public void ASurfaceSectionWithoutAThicknessIsNotMade()
    {
        var c = new SurfaceSectionComponent();
        Host.Place(c).Solve();

        Assert.Null(c.Out("Surface section").Single());
        // With no thickness, the surface section warns "Not made", names the thickness and outputs
        // a single null.
        Assert.Contains(c.Said(MessageLevel.Warning), m => m.Title == "Not made" && m.Text.Contains("Thickness"));
    }

    [Fact]
    public void WithNoAppTheCatalogueStillNamesItsSizeAndTheGradesWait()
    {
        var catalogue = new CatalogueProfileComponent();
        catalogue.Give("Size", "IPE 360");
        var steel = new SteelComponent();
        var concrete = new ConcreteComponent();
        var timber = new TimberComponent();
        Host.Place(catalogue, steel, concrete, timber).Solve();

        var size = Assert.IsType<ProfileSpec>(catalogue.Item("Profile"));
        Assert.Equal(ProfileShape.Catalogue, size.Shape);
        Assert.Contains("360", size.ToString());
        // The catalogue still outputs a profile of catalogue shape whose text contains "360", yet
        // it also reports "Not reached" as an error.
        Assert.Contains(catalogue.Said(MessageLevel.Error), m => m.Title == "Not reached");
        foreach (var grade in new Component[] { steel, concrete, timber })
        {
            Assert.Null(grade.Out("Material").Single());
            Assert.Contains(grade.Said(MessageLevel.Error), m => m.Title == "Not reached");
        }
    }
}
