using GH_IO.Serialization;
using Grasshopper.Kernel;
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

        Assert.Equal(3, ((LineLoadSpec)load.Out("Load").Item<LoadGoo>().Value).Member.Vertices[^1].Y, 9);
        var held = (SupportSpec)support.Out("Support").Item<SupportGoo>().Value;
        Assert.Equal(new Vec3d(2, 0, 0), held.Point);
        Assert.Equal(SupportFixity.Pinned, held.Fixity);
        Assert.Equal(ProfileShape.Rectangle, member.Out("Line member").Item<LineMemberGoo>().Value.Section!.Profile.Shape);
    }

    [Fact]
    public void A_saved_document_reads_back_its_choices_restraints_specs_and_wires()
    {
        var doc = Host.Document();
        var steel = doc.Place<SteelComponent>();
        ((ChoiceParam)steel.Params.Input[0]).SetPersistentData(new GH_String("S275"));
        var restraint = RestraintReleaseParam.Holding(RestraintRelease.Names, "Fixed");
        doc.AddObject(restraint, false);
        var profile = new ProfileParam();
        profile.SetPersistentData(new ProfileGoo(ProfileSpec.Of(ProfileShape.CircularHollow, 168.3, 8)));
        doc.AddObject(profile, false);
        var section = doc.Place<LineSectionComponent>();
        section.In("Pf").AddSource(profile);

        var saved = new GH_Archive();
        saved.AppendObject(new Saved(doc), "Definition");
        var reopened = new GH_Archive();
        Assert.True(reopened.Deserialize_Binary(saved.Serialize_Binary()));
        var read = new GH_Document();
        Assert.True(reopened.ExtractObject(new Saved(read), "Definition"));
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
    }

    /// <summary>A document as the host saves it in a file's archive.</summary>
    sealed class Saved(GH_Document doc) : GH_ISerializable
    {
        public bool Write(GH_IWriter writer) => doc.Write(writer);
        public bool Read(GH_IReader reader) => doc.Read(reader);
    }
}
