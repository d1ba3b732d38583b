/*
 * Checks the Get components, which take a mixed list on one input and sort it onto one output per
 * kind. The first test feeds each getter a mix of records. A support, node and line member go to
 * the members getter, and a case, combination and gravity to the loads getter. A section and
 * material go to the properties getter, and a grid series and void cutter to the modelling getter.
 * Each kind must then land on its own output. The second test gives the members getter plain text
 * and expects a message above a remark, with no items on any output.
 */
using Grasshopper2.Components;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;

namespace Superstructure.Grasshopper2.Tests;

public class GetTests
{
    [Fact]
    public void GetComponentsSortWhatTheyAreGivenOntoTheirOutputs()
    {
        var support = new SupportValuesComponent();
        support.Give("Point or node", new Point3d(0, 0, 0));
        var node = new NodeComponent();
        node.Give("Node", new Point3d(0, 0, 3));
        var member = new LineMemberValuesComponent();
        member.Give("Line member", new LineCurve(new Point3d(0, 0, 0), new Point3d(0, 0, 3)));
        var members = new GetMembersComponent();
        var dead = new LoadCaseComponent();
        dead.Give("Name", "Dead");
        var combination = new CombinationComponent();
        // One factor, for the one case wired into the combination below.
        combination.Give("Factors", 1.35);
        var gravity = new GravityComponent();
        var loads = new GetLoadsComponent();
        var profile = new CircleProfileComponent();
        profile.Give("Diameter [mm]", 300d);
        var section = new LineSectionComponent();
        var material = new MaterialPropertiesComponent();
        var properties = new GetPropertiesComponent();
        var series = new GridSeriesComponent();
        var cutter = new VoidCutterComponent();
        // A box from (1,1,-1) to (2,2,4), given as the cutter's solid.
        cutter.Give("Void cutter", new Box(new BoundingBox(1, 1, -1, 2, 2, 4)).ToBrep());
        var modelling = new GetModellingComponent();
        // Place clears the app path, so nothing in this document reaches an app.
        var document = Host.Place(support, node, member, members, dead, combination, gravity, loads, profile, section,
            material, properties, series, cutter, modelling);
        foreach (var source in new Component[] { member, support, node })
            document.Connect(source.Parameters.Output(0), members.In("Members"));
        // The dead case goes into the combination and, below, straight into the loads getter too,
        // so that getter sees one case, one combination and one gravity load.
        document.Connect(dead.Parameters.Output(0), combination.In("Cases"));
        foreach (var source in new Component[] { dead, combination, gravity })
            document.Connect(source.Parameters.Output(0), loads.In("Loads"));
        document.Connect(profile.Parameters.Output(0), section.In("Profile"));
        // The properties getter's first input is found by reading its name from the component; the
        // section and the material both go into it.
        document.Connect(section.Parameters.Output(0), properties.In(properties.Parameters.Input(0).Nomen.Name));
        document.Connect(material.Parameters.Output(0), properties.In(properties.Parameters.Input(0).Nomen.Name));
        // The grid series and the void cutter both go into the modelling getter's first input,
        // found the same way.
        document.Connect(series.Parameters.Output(0), modelling.In(modelling.Parameters.Input(0).Nomen.Name));
        document.Connect(cutter.Parameters.Output(0), modelling.In(modelling.Parameters.Input(0).Nomen.Name));
        document.Solve();

        // The combination is checked too, since its output feeds the loads getter.
        foreach (var get in new Component[] { members, loads, properties, modelling, combination }) get.NoErrors();
        var supportOut = Assert.Single(members.Out("Supports"))!;
        // ModelEntity.Plain gives back the point the support item holds.
        Assert.Equal(new Point3d(0, 0, 0), ModelEntity.Plain(supportOut.Item!));
        Assert.True(SupportValues.Carries(supportOut.Meta!));
        Assert.Single(members.Out("Nodes"));
        var line = Assert.Single(members.Out("Line members"))!;
        Assert.True(MemberValues.CarriesMemberValues(line.Meta!));
        // No surface member was given, so any leaf on that output must be null.
        Assert.DoesNotContain(members.Out("Surface members"), p => p is not null);
        Assert.Equal("Dead", Assert.IsType<LoadCaseSpec>(Assert.Single(loads.Out("Load cases"))!.Item).Name);
        Assert.IsType<CombinationSpec>(Assert.Single(loads.Out("Combinations"))!.Item);
        Assert.IsType<GravitySpec>(Assert.Single(loads.Out("Loads"))!.Item);
        Assert.IsType<SectionSpec>(Assert.Single(properties.Out("Sections"))!.Item);
        Assert.IsType<MaterialSpec>(Assert.Single(properties.Out("Materials"))!.Item);
        Assert.True(GridSeriesValues.Carries(Assert.Single(modelling.Out("Grid series"))!.Meta!));
        Assert.True(VoidCutterValues.Carries(Assert.Single(modelling.Out("Void cutters"))!.Meta!));
    }

    [Fact]
    public void SomethingThatIsNoneOfItsKindsIsSaid()
    {
        var members = new GetMembersComponent();
        members.Give("Members", "not a member");
        Host.Place(members).Solve();

        Assert.Contains(members.Messages, m => m.Level != MessageLevel.Remark);
        // Out throws when an output has no data, so every output must have been set, and all its
        // leaves must be null.
        Assert.All(Enumerable.Range(0, members.Parameters.OutputCount), i => Assert.DoesNotContain(members.Out(i), p => p is not null));
    }
}
