/*
 * Checks that component inputs accept plain Rhino geometry and other plug-in goo and convert them
 * to the types they take. It also checks that a document saved to a binary archive and read into a
 * fresh document keeps the state set on it. The round trip goes through the nested Saved wrapper,
 * which hands the archive's writer and reader straight to the document. Everything asserted after
 * reopening therefore comes from what the parameters and components wrote and read back.
 */
using GH_IO.Serialization;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper.Tests;

public class CastTests
{
    [Fact]
    public void Inputs_cast_plain_geometry_and_other_goo_to_what_they_take()
    {
        var doc = Host.Document();
        var load = doc.Place<LineLoadComponent>();
        // A Line and a Vector3d go in where a member and a force are taken; the node output wired
        // into the support's point input below covers casting from one goo to another.
        doc.Feed(load.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(0, 3, 0)));
        doc.Feed(load.In("w"), new Vector3d(1, 0, 0));
        var node = doc.Place<NodeComponent>();
        doc.Feed(node.In("N"), new Point3d(2, 0, 0));
        var support = doc.Place<SupportComponent>();
        support.In("Pt").AddSource(node.Out("Node"));
        doc.Feed(support.In("Re"), "Pinned");
        var profile = doc.Place<RectangleProfileComponent>();
        doc.Feed(profile.In("b"), 100.0);
        doc.Feed(profile.In("h"), 200.0);
        var member = doc.Place<LineMemberComponent>();
        doc.Feed(member.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(0, 0, 4)));
        member.In("LS").AddSource(profile.Out("Profile"));
        doc.Solve();

        // The line ends at (0, 3, 0), so the last vertex of the member built from it must have Y =
        // 3 to nine decimal places.
        Assert.Equal(3, ((LineLoadSpec)load.Out("Load").Item<LoadGoo>().Value).Member.Vertices[^1].Y, 9);
        var held = (SupportSpec)support.Out("Support").Item<SupportGoo>().Value;
        Assert.Equal(new Vec3d(2, 0, 0), held.Point);
        Assert.Equal(SupportFixity.Pinned, held.Fixity);
        Assert.Equal(ProfileShape.Rectangle, member.Out("Line member").Item<LineMemberGoo>().Value.Section!.Profile.Shape);
    }

    [Fact]
    public void A_saved_document_reads_back_its_choices_restraints_specs_wires_sliders_and_toggles()
    {
        var doc = Host.Document().Show();
        var steel = doc.Place<SteelComponent>();
        ((ChoiceParam)steel.Params.Input[0]).SetPersistentData(new GH_String("S275"));
        var restraint = RestraintReleaseParam.Holding(RestraintRelease.Names, "Fixed");
        doc.AddObject(restraint, false);
        var profile = new ProfileParam();
        profile.SetPersistentData(new ProfileGoo(ProfileSpec.Of(ProfileShape.CircularHollow, 168.3, 8)));
        doc.AddObject(profile, false);
        var section = doc.Place<LineSectionComponent>();
        section.In("Pf").AddSource(profile);
        // A restraint on the canvas gets its toggles, Uz switched on; a scale slider as the plug-in sets one, moved.
        var directions = doc.Place<RestraintReleaseComponent>();
        var shape = doc.Place<DeformedShapeComponent>();
        var slider = new GH_NumberSlider();
        slider.Slider.Maximum = 200;
        slider.Slider.DecimalPlaces = 0;
        slider.Slider.Type = GH_SliderAccuracy.Integer;
        doc.AddObject(slider, false);
        shape.In("S").AddSource(slider);
        doc.Solve();
        ((GH_BooleanToggle)directions.In("Uz").Sources[0]).Value = true;
        slider.SetSliderValue(87);

        var saved = new GH_Archive();
        saved.AppendObject(new Saved(doc), "Definition");
        var reopened = new GH_Archive();
        // Serialising to bytes and deserialising into a second archive makes the read work from
        // the binary form alone, not from the objects still held by the first archive.
        Assert.True(reopened.Deserialize_Binary(saved.Serialize_Binary()));
        var read = new GH_Document();
        Assert.True(reopened.ExtractObject(new Saved(read), "Definition"));
        // Solving the read document recomputes its outputs, so the section's shape check below
        // relies on the restored wire to the profile parameter and on that parameter's restored
        // profile.
        read.Solve();

        var grade = (ChoiceParam)read.Objects.OfType<SteelComponent>().Single().Params.Input[0];
        Assert.True(grade.Restored);
        Assert.Equal("S275", grade.PersistentData.get_FirstItem(true).Value);
        var six = read.Objects.OfType<RestraintReleaseParam>().Single();
        Assert.True(six.Restored);
        Assert.Equal(RestraintRelease.Named("Fixed"), six.PersistentData.get_FirstItem(true).Value);
        var back = read.Objects.OfType<LineSectionComponent>().Single();
        Assert.Equal(1, back.In("Pf").SourceCount);
        Assert.Equal(ProfileShape.CircularHollow, back.Out("Line section").Item<SectionGoo>().Value.Profile.Shape);
        var toggled = read.Objects.OfType<RestraintReleaseComponent>().Single();
        Assert.True(Assert.IsType<GH_BooleanToggle>(Assert.Single(toggled.In("Uz").Sources)).Value);
        Assert.Equal("Uz", toggled.Params.Output[0].Items().Single().ToString());
        var moved = Assert.IsType<GH_NumberSlider>(Assert.Single(read.Objects.OfType<DeformedShapeComponent>().Single().In("S").Sources));
        // Minimum is never set, so 0 is expected from the slider as created; maximum 200, no
        // decimals, integer type and the moved value 87 must all survive the round trip.
        Assert.Equal((0m, 200m, 0, GH_SliderAccuracy.Integer, 87m),
            (moved.Slider.Minimum, moved.Slider.Maximum, moved.Slider.DecimalPlaces, moved.Slider.Type, moved.Slider.Value));
    }

    /// <summary>A document as the host saves it in a file's archive.</summary>
    sealed class Saved(GH_Document doc) : GH_ISerializable
    {
        /// <summary>
        /// Write and Read forward straight to the document, so the archive chunk named Definition
        /// holds the document's own content.
        /// </summary>
        public bool Write(GH_IWriter writer) => doc.Write(writer);
        public bool Read(GH_IReader reader) => doc.Read(reader);
    }
}
