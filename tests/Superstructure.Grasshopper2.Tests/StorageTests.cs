/*
 * Checks persistence. Each sample value is written by its type assistant, turned into archive text
 * and back, and must read as the same type with the same text. A missing key, a value of another
 * type or broken JSON must read as nothing. A saved and reopened .ghz document must keep its
 * objects, wires, instance ids, parameter presets and stored namespace guid. Samples supplies one
 * value per stored type, made by solving components where they make one and by constructors
 * otherwise.
 */
using Grasshopper2.Doc;
using Grasshopper2.Types.Assistant;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;
using Superstructure.Grasshopper2.Spike;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Tests;

public class StorageTests
{
    /// <summary>One value of every type an assistant stores, made by the components as far as they make them.</summary>
    private static List<object> Samples()
    {
        var profile = new RectangleProfileComponent();
        profile.Give("Width [mm]", 200d);
        profile.Give("Height [mm]", 400d);
        var material = new MaterialPropertiesComponent();
        var section = new LineSectionComponent();
        var details = new SectionDetailsComponent();
        details.Give("Mark", "B1");
        var memberDetails = new MemberDetailsComponent();
        memberDetails.Give("Type", "Column");
        var six = new RestraintReleaseComponent();
        // The restraint/release component's input 1 is given by index and set to true.
        six.Give(six.Parameters.Input(1).Nomen.Name, true);
        var dead = new LoadCaseComponent();
        dead.Give("Name", "Dead");
        var combination = new CombinationComponent();
        combination.Give("Factors", 1.35);
        var loadDetails = new LoadDetailsComponent();
        var framingDetails = new FramingDetailsComponent();
        var massDetails = new MassDetailsComponent();
        var slab = new SurfaceMemberValuesComponent();
        slab.Give("Surface member", Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 6), new Interval(0, 4))));
        var edge = new EdgeSupportComponent();
        var support = new SupportValuesComponent();
        support.Give("Point or node", new Point3d(1, 0, 0));
        var member = new LineMemberValuesComponent();
        member.Give("Line member", new LineCurve(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
        var block = new BlockComponent();
        var box = new Box(new BoundingBox(0, 0, 0, 2, 2, 3)).ToBrep();
        var cutter = new VoidCutterComponent();
        cutter.Give("Void cutter", box);
        var mass = new MassComponent();
        mass.Give("Solid", box);
        var point = new PointLoadComponent();
        point.Give("Point or node", new Point3d(1, 0, 0));
        point.Give("Force [kN]", new Vector3d(0, 0, -3));
        // All nineteen components go in one document, and the five wires feed each downstream
        // component its records: profile and material to the section, the case to the combination,
        // the slab to the edge support and the member to the block.
        var document = Host.Place(profile, material, section, details, memberDetails, six, dead, combination, loadDetails,
            framingDetails, massDetails, slab, edge, support, member, block, cutter, mass, point);
        document.Connect(profile.Parameters.Output(0), section.In("Profile"));
        document.Connect(material.Parameters.Output(0), section.In("Material"));
        document.Connect(dead.Parameters.Output(0), combination.In("Cases"));
        document.Connect(slab.Parameters.Output(0), edge.In("Surface member"));
        document.Connect(member.Parameters.Output(0), block.In("Members"));
        document.Solve();

        var units = new Units(SettingsSpec.Default, 1);
        var memberPear = member.Out(0).Single()!;
        // The line member record is rebuilt from the member's curve and meta, and both out values
        // are discarded.
        var line = MemberValues.OfCurve((Curve)memberPear.Item!, memberPear.Meta, 1, 0.001, out _, out _)!;
        var edgeSupport = (EdgeSupportSpec)edge.Item("Support")!;
        var supportPear = support.Out(0).Single()!;
        var pointPear = point.Out(0).Single()!;
        // The point load's meta gives a carried-loads value, and its single point is sampled as a
        // type of its own further down.
        var carried = MemberLoads.Of(pointPear.Item, pointPear.Meta!)!;
        var @case = (LoadCaseSpec)dead.Item("Load case")!;
        var cutterPear = cutter.Out(0).Single()!;
        var massPear = mass.Out(0).Single()!;
        // Records taken from component outputs are mixed with specs built directly for load kinds
        // no component here makes; each entry must resolve to a type assistant in the test below.
        return
        [
            line, edgeSupport.Surface, SupportValues.Read(supportPear.Meta!, new Vec3d(1, 0, 0)), edgeSupport,
            memberDetails.Item("Member details")!, new MemberReleases(Releases.Pinned, Releases.None), six.Item("Restraint/release")!,
            @case, material.Item("Material")!, section.Item("Line section")!, details.Item("Section details")!, profile.Item("Profile")!,
            loadDetails.Item("Load details")!, framingDetails.Item("Framing details")!, massDetails.Item("Mass details")!,
            block.Item("Block")!, carried, combination.Item("Combination")!, carried.Points.Single(),
            new LineLoadSpec("l1", line, @case, new Vec3d(0, 0, -5e3)), new SurfaceLoadSpec("s1", null, @case, 2e3),
            new SurfaceLineLoadSpec("f1", [new(0, 0, 0), new(1, 0, 0)], @case, new Vec3d(0, 0, -1e3)),
            new AreaLoadSpec("a1", [new(0, 0, 0), new(1, 0, 0), new(1, 1, 0)], @case, 1e3),
            VoidCutterValues.Of(cutterPear.Item!, cutterPear.Meta!, units), MassValues.Of(massPear.Item!, massPear.Meta!, units),
            new SurfaceResult(new ResultReference("main", "t1", "s1", "c1", "Dead", "", "UMag")),
            new ModelEntity(new Plane(new Point3d(0, 0, 3), Vector3d.ZAxis), EntityKind.Gridline, "g1", "v1"),
        ];
    }

    /// <summary>
    /// Values are compared through a text form: carried loads and model entities by ToString,
    /// surface results by their reference text, and everything else by its SpecJson form.
    /// </summary>
    private static string Text(object value) => value switch
    {
        CarriedLoads or ModelEntity => value.ToString()!,
        SurfaceResult r => r.Reference.Text,
        _ => SpecJson.Write(value),
    };

    [Fact]
    public void EveryAssistantWritesAndReadsBackItsType()
    {
        foreach (var value in Samples())
        {
            // The assistant is found from the value itself, so a sample with no registered
            // assistant gives null here and the next line throws.
            var assistant = TypeAssistantServer.FindByValue(value)!;
            var archive = new Archive();
            Assert.True(assistant.Write(archive, new Name("item"), value), assistant.Name);
            // Reading from Archive.FromText(archive.ToText()) means the value must survive the
            // text form, not only the in-memory archive.
            Assert.True(assistant.Read(Archive.FromText(archive.ToText()), new Name("item"), out var read), assistant.Name);
            Assert.IsType(value.GetType(), read);
            Assert.Equal(Text(value), Text(read!));
        }
    }

    [Fact]
    public void AMissingOrForeignItemReadsAsNothing()
    {
        // Host.Plugin is read only so that its getter runs before the assistants are looked up by
        // type.
        _ = Host.Plugin;
        var archive = new Archive();
        // A circle profile's JSON is stored under "profile" and then asked for as a SectionSpec,
        // so the read must fail because of the type even though the key exists.
        archive.String(new Name("profile"), SpecJson.Write(ProfileSpec.Of(ProfileShape.Circle, 300)));
        Assert.False(TypeAssistantServer.FindByType(typeof(SectionSpec))!.Read(archive, new Name("profile"), out _));
        // A name that was never written also reads as false.
        Assert.False(TypeAssistantServer.FindByType(typeof(SectionSpec))!.Read(archive, new Name("none"), out _));
        // Text that is not valid JSON must make the ModelEntity read return false rather than
        // throw.
        archive.String(new Name("entity"), "{not json");
        Assert.False(TypeAssistantServer.FindByType(typeof(ModelEntity))!.Read(archive, new Name("entity"), out _));
    }

    [Fact]
    public void ADocumentSavedAndOpenedKeepsItsObjectsWiresDataAndNamespace()
    {
        var profile = new CircleProfileComponent();
        profile.Give("Diameter [mm]", 300d);
        var section = new LineSectionComponent();
        var edge = new EdgeSupportComponent();
        var model = new Superstructure.Grasshopper2.Components.ModelComponent();
        var document = Host.Place(profile, section, edge, model);
        document.Connect(profile.Parameters.Output(0), section.In("Profile"));
        // DocumentNamespace.Of is called first, and the document is then expected to hold a
        // non-empty guid under DocumentNamespace.Key.
        var space = DocumentNamespace.Of(document);
        var stored = document.CustomValues.Get(DocumentNamespace.Key, Guid.Empty);
        Assert.NotEqual(Guid.Empty, stored);
        // A unique file goes in the temp folder, and the finally block deletes it whether or not
        // the checks pass.
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"gh2-{Guid.NewGuid():N}.ghz");
        try
        {
            document.Save(path);
            var opened = Document.Open(path);
            // The opened document is solved so the section recomputes through its reopened wire.
            // The 300 mm diameter arriving as its only dimension shows the wire was kept.
            opened.Solve();

            Assert.True(opened.File.HasPath);
            // The stored namespace is kept in the file, and the opened document reads under it.
            Assert.Equal(stored, opened.CustomValues.Get(DocumentNamespace.Key, Guid.Empty));
            Assert.Equal(space, DocumentNamespace.Of(opened));
            var again = opened.Objects.OfType<LineSectionComponent>().Single();
            // Instance ids survive the round trip, so the reopened section is matched to the
            // original by id.
            Assert.Equal(section.InstanceId, again.InstanceId);
            var made = Assert.IsType<SectionSpec>(again.Item("Line section"));
            Assert.Equal([300d], made.Profile!.Dimensions);
            // The edge support's restraint keeps its edge words, saved with the flag it stores.
            var restraint = Assert.IsType<RestraintParameter>(opened.Objects.OfType<EdgeSupportComponent>().Single().In("Restraint"));
            Assert.Equal(edge.In("Restraint").PresetsWeak.Names, restraint.PresetsWeak.Names);
            Assert.Single(opened.Objects.OfType<Superstructure.Grasshopper2.Components.ModelComponent>());
        }
        finally
        {
            System.IO.File.Delete(path);
        }
    }
}
