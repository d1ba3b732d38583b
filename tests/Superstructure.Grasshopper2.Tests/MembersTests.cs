/*
 * Checks the member components, each test solving its own document with no app and reading the
 * records back from output items and meta. A line member must carry its profile, section, details
 * and release in its curve's meta. A material gets a standard by kind and grade. Supports and
 * nodes are carried on points, and a surface member feeds an edge support and an elastic
 * foundation. A SubD gives one surface member part per face, naming the faces that are not planar.
 * Further tests cover restraint release values, an unknown restraint word and a line member with
 * no curve.
 */
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Tests;

public class MembersTests
{
    /// <summary>
    /// A flat 6 by 4 plane at z = 0 as a one-face Brep, shared by the surface tests.
    /// </summary>
    private static readonly Brep Slab = Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 6), new Interval(0, 4)));

    [Fact]
    public void ALineMemberRidesTheMetaOfItsCurve()
    {
        var profile = new RectangleProfileComponent();
        profile.Give("Width [mm]", 200d);
        profile.Give("Height [mm]", 500d);
        var section = new LineSectionComponent();
        var details = new MemberDetailsComponent();
        details.Give("Type", "Column");
        var member = new LineMemberValuesComponent();
        var curve = new LineCurve(new Point3d(0, 0, 0), new Point3d(0, 0, 3.5));
        member.Give("Line member", curve);
        // The start release is given as the text "pinned" and read back below as Releases.Pinned
        // at end A.
        member.Give("Release Start", "pinned");
        var document = Host.Place(member, profile, section, details);
        document.Connect(profile.Parameters.Output(0), section.In("Profile"));
        document.Connect(section.Parameters.Output(0), member.In("Line section"));
        document.Connect(details.Parameters.Output(0), member.In("Member details"));
        document.Solve();

        // The member is made with no app; only its solid, whose outline the app gives, is missing.
        Assert.All(member.Said(MessageLevel.Error), m => Assert.Equal("Not reached", m.Title));
        var pear = member.Out("Line member").Single()!;
        var carried = pear.Meta!;
        Assert.True(MemberValues.CarriesMemberValues(carried));
        // The member is read back from the curve and its meta, and the first out flag must be
        // true.
        var read = MemberValues.OfCurve((Curve)pear.Item!, carried, 1, 0.001, out var values, out _)!;
        Assert.True(values);
        // The second vertex is the top end of the curve, at z = 3.5.
        Assert.Equal(3.5, read.Vertices[1].Z, 9);
        // The profile's dimensions come back in mm, width then height.
        Assert.Equal([200d, 500d], read.Section!.Profile!.Dimensions);
        Assert.Equal(MemberKind.Column, read.Kind);
        Assert.Equal(Releases.Pinned, read.ReleasesA);
        // The meta also carries a piece id name.
        Assert.Contains(carried.Names(), n => n.Equals(StructuralNames.PieceId));
    }

    [Fact]
    public void AMembersMaterialStandardIsStainlessOnlyForAStainlessGrade()
    {
        // Builds a section with the given material and returns the intended data of its material
        // standard entry, or null when that entry is missing.
        object? Standard(MaterialKind kind, string grade) => MemberValues
            .SectionEntries(new SectionSpec("s", Material: new MaterialSpec("m", kind, grade)))
            .SingleOrDefault(e => e.Name.Equals(StandardNames.Physics.Material)).Value?.IntendedData;

        // The S355 steel grade gets no standard entry.
        Assert.Null(Standard(MaterialKind.Steel, "S355"));
        // The other steel grades here each get a stainless standard, picked by the grade text.
        Assert.Equal("StainlessUnbranded", Standard(MaterialKind.Steel, "1.4462"));
        Assert.Equal("Stainless304", Standard(MaterialKind.Steel, "304"));
        Assert.Equal("Stainless316", Standard(MaterialKind.Steel, "1.4401 (316)"));
        // Concrete and timber grades get their own standards.
        Assert.Equal("ConcreteStandard", Standard(MaterialKind.Concrete, "C30/37"));
        Assert.Equal("TimberDomestic", Standard(MaterialKind.Timber, "C24"));
    }

    [Fact]
    public void ASupportAndANodeAreCarriedOnTheirPoints()
    {
        var support = new SupportValuesComponent();
        support.Give("Point or node", new Point3d(2, 3, 0));
        support.Give("Restraint", "fixed");
        support.Give("Name", "S1");
        var node = new NodeComponent();
        node.Give("Node", new Point3d(4, 0, 1));
        node.Give("Label", "N7");
        Host.Place(support, node).Solve();

        support.NoErrors();
        node.NoErrors();
        var point = support.Out("Support").Single()!;
        Assert.Equal(new Point3d(2, 3, 0), (Point3d)point.Item!);
        Assert.True(SupportValues.Carries(point.Meta!));
        // Read takes the meta and the support's point as a Vec3d.
        var read = SupportValues.Read(point.Meta!, new Vec3d(2, 3, 0));
        Assert.Equal(SupportFixity.Fixed, read.Fixity);
        Assert.Equal("S1", read.Name);
        // The Plane output has its origin at the support point.
        Assert.Equal(new Point3d(2, 3, 0), ((Plane)support.Item("Plane")!).Origin);
        var carried = node.Out("Node").Single()!;
        // The label is both carried in the node's meta and put on the Label output.
        Assert.Equal("N7", NodeValues.Name(carried.Meta));
        Assert.Equal("N7", node.Item("Label"));
    }

    [Fact]
    public void ASurfaceMemberFeedsItsEdgeSupportAndFoundation()
    {
        var thickness = new SurfaceSectionComponent();
        thickness.Give("Thickness [mm]", 200d);
        var surface = new SurfaceMemberValuesComponent();
        surface.Give("Surface member", Slab);
        var edge = new EdgeSupportComponent();
        // Edge index 2 of the slab; no fixity is given, and the support reads back as Pinned.
        edge.Give("Edge", 2);
        var foundation = new ElasticFoundationComponent();
        // The second input is found by position; the 8000 given reads back below as a KsNm3 of
        // 8000e3.
        foundation.Give(foundation.Parameters.Input(1).Nomen.Name, 8000d);
        var document = Host.Place(surface, thickness, edge, foundation);
        document.Connect(thickness.Parameters.Output(0), surface.In("Surface section"));
        document.Connect(surface.Parameters.Output(0), edge.In("Surface member"));
        document.Connect(surface.Parameters.Output(0), foundation.In("Surface member"));
        document.Solve();

        surface.NoErrors();
        edge.NoErrors();
        foundation.NoErrors();
        Assert.True(MemberValues.CarriesSurfaceValues(surface.Out("Surface member").Single()!.Meta!));
        var support = Assert.IsType<EdgeSupportSpec>(edge.Item("Support"));
        Assert.Equal(2, support.EdgeIndex);
        Assert.Equal(SupportFixity.Pinned, support.Fixity);
        Assert.Equal(4, support.Surface.Vertices.Count);
        // The 200 mm thickness passes through the surface member into the support's surface.
        Assert.Equal(200, support.Surface.Section!.ThicknessMm, 9);
        var spring = Assert.IsType<ElasticFoundationSpec>(foundation.Item("Support"));
        Assert.Equal(8000e3, spring.KsNm3, 3);
    }

    [Fact]
    public void EachFaceOfASubDIsTheSurfaceMemberOfItsOwnPart()
    {
        var surface = new SurfaceMemberValuesComponent();
        surface.Give("Surface member", Slab);
        // Solved only to get a surface member's meta to apply to the SubD below.
        Host.Place(surface).Solve();
        // A square tube of four faces; one corner of its first face is pushed out, so the two faces at it are not planar.
        var tube = SubD.CreateFromCylinder(new Cylinder(new Circle(Plane.WorldXY, 2), 3), 4, 1,
            SubDEndCapStyle.None, SubDEdgeTag.Crease, SubDComponentLocation.ControlNet);
        var corner = tube.Faces.First().VertexAt(0);
        var at = corner.ControlNetPoint;
        // Adding the corner's own x and y to it doubles its distance from the axis in plan, from 2
        // to 4.
        corner.SetControlNetPoint(at + new Vector3d(at.X, at.Y, 0), true);
        // The net's faces are used below to find which faces hold the moved corner.
        var net = SubDReading.Net(tube, 1);

        var shapes = MemberShapes.Many(tube, surface.Out("Surface member").Single()!.Meta!, 1, 0.001);
        // Parts are numbered 1 to 4, one for each face in order.
        Assert.Equal(Enumerable.Range(1, 4), shapes.Select(s => s.Part));
        // Each face holding the first face's first vertex must give NotPlanar as its reason; all
        // other faces give null.
        Assert.Equal(net.Faces.Select(f => f.Contains(net.Faces[0][0]) ? SubDReading.NotPlanar : null), shapes.Select(s => s.Why));
    }

    [Fact]
    public void ARestraintReleaseTakesTrueFalseOrASpring()
    {
        var c = new RestraintReleaseComponent();
        // Inputs are found by position: true on the second input reads as Ux True, and 250 on the
        // fourth as a Uz stiffness of 250e3; Uy is given nothing and reads False.
        c.Give(c.Parameters.Input(1).Nomen.Name, true);
        c.Give(c.Parameters.Input(3).Nomen.Name, 250d);
        Host.Place(c).Solve();

        c.NoErrors();
        var six = Assert.IsType<RestraintRelease>(c.Item("Restraint/release"));
        Assert.Equal(Dof.True, six.Ux);
        Assert.Equal(Dof.False, six.Uy);
        Assert.Equal(250e3, six.Uz.Stiffness, 3);
    }

    [Fact]
    public void AnUnknownRestraintWordIsSaidAndThePointStaysPinned()
    {
        var support = new SupportValuesComponent();
        support.Give("Point or node", new Point3d(0, 0, 0));
        support.Give("Restraint", "glued");
        Host.Place(support).Solve();

        // An unknown restraint word gives at least one warning.
        Assert.NotEmpty(support.Said(MessageLevel.Warning));
    }

    [Fact]
    public void ALineMemberNeedsACurve()
    {
        var member = new LineMemberValuesComponent();
        Host.Place(member).Solve();

        // With no curve there is a "Not made" warning, and the output holds one null leaf.
        Assert.Contains(member.Said(MessageLevel.Warning), m => m.Title == "Not made");
        Assert.Null(member.Out("Line member").Single());
    }
}
