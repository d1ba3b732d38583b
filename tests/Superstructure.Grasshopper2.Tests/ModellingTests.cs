/*
 * Checks that the modelling components put their records in the meta of the geometry they output,
 * that the matching Values readers read those records back, and that faulty input gives a null
 * output with a message. Each test creates components and gives their inputs by name. It places
 * them in one host document and wires outputs to named inputs where a record must flow downstream.
 * It then solves once and reads the outputs.
 */
using Grasshopper2.Components;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;

namespace Superstructure.Grasshopper2.Tests;

public class ModellingTests
{
    [Fact]
    public void ModellingGeometryCarriesItsRecordsInItsMeta()
    {
        var series = new GridSeriesComponent();
        // The module is given in metres and the reader returns it in millimetres, so 6 m comes
        // back below as ModuleXMm 6000.
        series.Give("Module x [m]", 6d);
        series.Give("Subdivisions x", 3);
        series.Give("Name", "Main");
        var gridline = new GridlineComponent();
        gridline.Give("Axis", "X");
        gridline.Give("Position [m]", 6d);
        gridline.Give("Label", "B");
        var framingDetails = new FramingDetailsComponent();
        framingDetails.Give("Count", 3);
        var framing = new FramingComponent();
        framing.Give("Outline", new Polyline([new(0, 0, 3), new(6, 0, 3), new(6, 4, 3), new(0, 4, 3), new(0, 0, 3)]).ToPolylineCurve());
        var massDetails = new MassDetailsComponent();
        massDetails.Give("Name", "Core");
        var mass = new MassComponent();
        mass.Give("Solid", new Box(new BoundingBox(0, 0, 0, 6, 4, 3)).ToBrep());
        var cutter = new VoidCutterComponent();
        cutter.Give("Void cutter", new Box(new BoundingBox(1, 1, -1, 2, 2, 4)).ToBrep());
        var member = new LineMemberValuesComponent();
        member.Give("Line member", new LineCurve(new Point3d(0, 0, 0), new Point3d(0, 0, 3)));
        var block = new BlockComponent();
        block.Give("Name", "Bay");
        var document = Host.Place(series, gridline, framingDetails, framing, massDetails, mass, cutter, member, block);
        // Four wires carry records downstream: series to gridline, each details component to its
        // framing or mass, and the member to the block; the void cutter works from its own input
        // alone.
        document.Connect(series.Parameters.Output(0), gridline.In("Grid series"));
        document.Connect(framingDetails.Parameters.Output(0), framing.In("Framing details"));
        document.Connect(massDetails.Parameters.Output(0), mass.In("Mass details"));
        document.Connect(member.Parameters.Output(0), block.In("Members"));
        document.Solve();

        // The line member component is left out of this error check; the other eight must report
        // no errors.
        foreach (var c in new Component[] { series, gridline, framingDetails, framing, massDetails, mass, cutter, block }) c.NoErrors();
        var grid = series.Out("Grid series").Single()!;
        Assert.True(GridSeriesValues.Carries(grid.Meta!));
        var read = GridSeriesValues.Read((Plane)grid.Item!, grid.Meta!, 1);
        Assert.Equal(("Main", 6000, 3), (read.Name, read.ModuleXMm, read.SubdivisionsX));
        var line = gridline.Out("Gridline").Single()!;
        Assert.True(GridlineValues.Carries(line.Meta!));
        // The gridline takes its series name "Main" from the wired grid series, and a position of
        // 6 m on axis X puts its plane's origin at (6, 0, 0).
        Assert.Equal("Main", GridlineValues.SeriesName(line.Meta!));
        Assert.Equal(new Point3d(6, 0, 0), ((Plane)line.Item!).Origin);
        var outline = framing.Out("Framing").Single()!;
        Assert.True(FramingValues.Carries(outline.Meta!));
        // Count 3 on the framing details comes back as three entries in the record read from the
        // outline's meta.
        Assert.Equal(3, FramingValues.Read(outline.Meta!, []).Details.Count);
        var solid = mass.Out("Mass").Single()!;
        Assert.IsType<Brep>(solid.Item);
        Assert.Equal("Core", MassValues.Read(solid.Meta!).Details.Name);
        Assert.True(VoidCutterValues.Carries(cutter.Out("Void cutter").Single()!.Meta!));
        // The block is read as a BlockSpec item rather than as geometry with meta, and it holds
        // the one wired member.
        var bay = Assert.IsType<BlockSpec>(block.Item("Block"));
        Assert.Equal("Bay", bay.Name);
        Assert.Single(bay.Members);
    }

    [Fact]
    public void AGridlineNeedsAPositionOnItsAxis()
    {
        var gridline = new GridlineComponent();
        gridline.Give("Axis", "X");
        // Only an axis is given, so the gridline warns "Not made", names the missing position and
        // outputs a single null.
        Host.Place(gridline).Solve();

        Assert.Contains(gridline.Said(MessageLevel.Warning), m => m.Title == "Not made" && m.Text.Contains("Position"));
        Assert.Null(gridline.Out("Gridline").Single());
    }

    [Fact]
    public void AnOpenSolidMakesNoMass()
    {
        var mass = new MassComponent();
        // A Brep made from one planar surface is open, so no mass is made; any message above a
        // remark is accepted.
        mass.Give("Solid", Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 6), new Interval(0, 4))));
        Host.Place(mass).Solve();

        Assert.Null(mass.Out("Mass").Single());
        Assert.Contains(mass.Messages, m => m.Level != MessageLevel.Remark);
    }
}
