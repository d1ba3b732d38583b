using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Geometry;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper.Tests;

public class PreviewBakeTests
{
    [Fact]
    public void Members_draw_into_the_display_pipeline_and_bake_into_the_rhino_document()
    {
        var doc = Host.Document();
        var beam = doc.Place<LineMemberComponent>();
        doc.Feed(beam.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(6, 0, 0)));
        // A section no test has had the app draw: its outline is not known in this process.
        var profile = doc.Place<RectangleProfileComponent>();
        doc.Feed(profile.In("b"), 123.0);
        doc.Feed(profile.In("h"), 321.0);
        var section = doc.Place<LineSectionComponent>();
        section.In("Pf").AddSource(profile.Out("Profile"));
        beam.In("LS").AddSource(section.Out("Line section"));
        var support = doc.Place<SupportComponent>();
        doc.Feed(support.In("Pt"), new Point3d(0, 0, 0));
        doc.Feed(support.In("Re"), "Pinned");
        doc.Solve();

        var pipeline = new DisplayPipeline();
        var args = new GH_PreviewArgs(doc, pipeline, pipeline.Viewport);
        foreach (var preview in new[] { beam.Out("Line member"), support.Out("Support") }.Cast<IGH_PreviewObject>())
        {
            preview.DrawViewportMeshes(args);
            preview.DrawViewportWires(args);
        }
        // Without the app's section outlines a member draws as its axis; the support as its glyph.
        Assert.Equal(2, pipeline.Drawn.Count(d => d.Call == "lines"));
        Assert.Contains(((Line[])pipeline.Drawn[0].Geometry), l => l.To.X == 6);
        Assert.True(((IGH_PreviewObject)beam.Out("Line member")).ClippingBox.Max.X >= 6);

        var rhino = new RhinoDoc();
        var baked = new List<Guid>();
        ((IGH_BakeAwareObject)beam.Out("Line member")).BakeGeometry(rhino, baked);
        Assert.Single(baked);
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".3dm");
        try
        {
            Assert.True(rhino.Write3dmFile(path));
            var back = File3dm.Read(path);
            var curve = Assert.IsAssignableFrom<Curve>(back.Objects.FindId(baked[0]).Geometry);
            Assert.Equal(6, curve.PointAtEnd.X, 9);
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void A_round_solids_circles_are_drawn_closed()
    {
        // A round slab-like disc, 4 m across and 0.25 m thick, as a void cutter: drawn as its brep's edges, whose
        // circles are divided into 32 segments (a surface member draws its own outline instead).
        var doc = Host.Document();
        var cutter = doc.Place<VoidCutterComponent>();
        doc.Feed(cutter.In("Void cutter"), new Cylinder(new Circle(Plane.WorldXY, 2), 0.25).ToBrep(true, true));
        doc.Solve();

        var pipeline = new DisplayPipeline();
        ((IGH_PreviewObject)cutter.Out("Void cutter")).DrawViewportWires(new GH_PreviewArgs(doc, pipeline, pipeline.Viewport));
        // Each circle is 32 segments, the last ending where the first starts.
        var bottom = ((Line[])Assert.Single(pipeline.Drawn, d => d.Call == "lines").Geometry).Where(l => Math.Abs(l.From.Z) < 1e-9 && Math.Abs(l.To.Z) < 1e-9).ToList();
        Assert.Equal(32, bottom.Count);
        Assert.Contains(bottom, l => l.To.DistanceTo(bottom[0].From) < 1e-9);
    }
}
