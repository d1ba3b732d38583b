/*
 * Checks the load components. The first test gives a wind case to a line, point, area and
 * settlement load, each given geometry. It feeds the line load's output into a member point load.
 * Each load is then read back from its geometry's meta, with kN turned into N and mm into m. The
 * second test checks that a combination keeps its cases and factors in wiring order, and that load
 * details read "Local". The third checks that only the "Self weight" kind carries a self-weight of
 * 1. The last checks that a line load with no line is not made and says so.
 */
using Grasshopper2.Components;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;
using Superstructure.Grasshopper2.Spike;

namespace Superstructure.Grasshopper2.Tests;

public class LoadsTests
{
    [Fact]
    public void LoadsGivenGeometryRideInItsMeta()
    {
        var wind = new LoadCaseComponent();
        wind.Give("Name", "Wind");
        wind.Give("Kind", "Wind");
        var line = new LineLoadComponent();
        var beam = new LineCurve(new Point3d(0, 0, 3), new Point3d(6, 0, 3));
        line.Give("Line member", beam);
        // -5 kN/m downward, read back below as -5e3.
        line.Give("Force [kN/m]", new Vector3d(0, 0, -5));
        var point = new PointLoadComponent();
        point.Give("Point or node", new Point3d(6, 0, 3));
        point.Give("Force [kN]", new Vector3d(10, 0, 0));
        var along = new MemberPointLoadComponent();
        // The load sits at 0.25 of the member; its -20 kN reads back below as -20e3.
        along.Give("Position", 0.25);
        along.Give("Force [kN]", new Vector3d(0, 0, -20));
        var area = new AreaLoadComponent();
        area.Give("Surface", Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 6), new Interval(0, 4))));
        area.Give("Pressure [kN/m²]", 2.5);
        var settlement = new SettlementComponent();
        settlement.Give("Point or node", new Point3d(0, 0, 0));
        settlement.Give("Displacement [mm]", new Vector3d(0, 0, -10));
        var gravity = new GravityComponent();
        gravity.Give("Self-weight factor", 1.35);
        var document = Host.Place(wind, line, point, along, area, settlement, gravity);
        // The member point load and gravity are given no case here.
        foreach (var load in new Component[] { line, point, area, settlement })
            document.Connect(wind.Parameters.Output(0), load.In("Case"));
        // Given geometry, a load comes out as that geometry carrying it; the member point load goes onto the
        // curve the line load already loaded.
        document.Connect(line.Parameters.Output(0), along.In("Line member"));
        // The member point load can only run after the line load has solved, since it takes the
        // line load's curve.
        document.Solve();

        foreach (var c in new Component[] { wind, line, point, along, area, settlement, gravity }) c.NoErrors();
        var loaded = along.Out("Load").Single()!;
        // CarriedBy names what kind of geometry carries the load and gives the loads found in its
        // meta; here the line load and the member point load both ride on the beam curve.
        Assert.Equal(LoadedKind.Curve, MemberLoads.CarriedBy(loaded.Item!, loaded.Meta, out var onBeam));
        // On a curve that is not a line member, the line load reads as a free line load.
        var beamLoad = Assert.Single(onBeam!.InSurfaces);
        // -5 kN/m reads as -5e3, to six decimals, and keeps the wind case.
        Assert.Equal(-5e3, beamLoad.Force.Z, 6);
        Assert.Equal("Wind", beamLoad.Case.Name);
        Assert.Equal(-20e3, Assert.Single(onBeam.MemberPoints).Force.Z, 6);
        var pointed = point.Out("Load").Single()!;
        Assert.Equal(LoadedKind.Point, MemberLoads.CarriedBy(pointed.Item!, pointed.Meta, out var atPoint));
        // 10 kN along x reads as 10e3.
        Assert.Equal(10e3, Assert.Single(atPoint!.Points).Force.X, 6);
        var surface = area.Out("Load").Single()!;
        Assert.Equal(LoadedKind.Surface, MemberLoads.CarriedBy(surface.Item!, surface.Meta, out var onSlab));
        // 2.5 kN/m² reads as a pressure of 2.5e3.
        Assert.Equal(2.5e3, Assert.Single(onSlab!.Areas).Pressure, 6);
        var settled = settlement.Out("Load").Single()!;
        Assert.Equal(LoadedKind.Point, MemberLoads.CarriedBy(settled.Item!, settled.Meta, out var sunk));
        // The -10 mm settlement reads as -0.01 m.
        Assert.Equal(-0.01, Assert.Single(sunk!.Settlements).DisplacementM.Z, 9);
        // Gravity's output is the spec itself rather than geometry carrying it.
        Assert.Equal(1.35, Assert.IsType<GravitySpec>(gravity.Item("Load")).Factor, 9);
    }

    [Fact]
    public void ACombinationFactorsItsCases()
    {
        var dead = new LoadCaseComponent();
        dead.Give("Name", "Dead");
        dead.Give("Kind", "Permanent");
        var live = new LoadCaseComponent();
        live.Give("Name", "Live");
        var combination = new CombinationComponent();
        combination.Give("Name", "ULS 1");
        // Two factors, one for each case, in the order the cases are wired below.
        combination.Give("Factors", 1.35, 1.5);
        var details = new LoadDetailsComponent();
        details.Give("Axes", "Local");
        var document = Host.Place(dead, live, combination, details);
        document.Connect(dead.Parameters.Output(0), combination.In("Cases"));
        document.Connect(live.Parameters.Output(0), combination.In("Cases"));
        document.Solve();

        combination.NoErrors();
        var made = Assert.IsType<CombinationSpec>(combination.Item("Combination"));
        // The cases keep their wiring order, Dead before Live, and line up with the factors.
        Assert.Equal(["Dead", "Live"], made.Cases.Select(c => c.Name));
        Assert.Equal([1.35, 1.5], made.Factors);
        // Dead was given the Permanent kind; Live was given no kind.
        Assert.Equal(LoadCaseKind.Permanent, made.Cases[0].Kind);
        Assert.Equal(LoadAxes.Local, Assert.IsType<LoadDetails>(details.Item("Load details")).Axes);
    }

    [Fact]
    public void OnlyASelfWeightCaseCarriesTheOwnWeightUnsaid()
    {
        // Each case is named after the kind it is given.
        var cases = new[] { "Imposed", "Permanent", "Self weight" }.Select(kind =>
        {
            var c = new LoadCaseComponent();
            c.Give("Name", kind);
            c.Give("Kind", kind);
            return c;
        }).ToArray();
        Host.Place(cases).Solve();

        // Imposed and Permanent give a self-weight of 0; only "Self weight" gives 1.
        Assert.Equal([0d, 0d, 1d], cases.Select(c => Assert.IsType<LoadCaseSpec>(c.Item("Load case")).SelfWeight));
    }

    [Fact]
    public void ALineLoadWithoutALineIsNotMade()
    {
        var line = new LineLoadComponent();
        line.Give("Force [kN/m]", new Vector3d(0, 0, -5));
        Host.Place(line).Solve();

        // With no line there is a "Not made" warning, and the output holds one null leaf.
        Assert.Contains(line.Said(MessageLevel.Warning), m => m.Title == "Not made");
        Assert.Null(line.Out("Load").Single());
    }
}
