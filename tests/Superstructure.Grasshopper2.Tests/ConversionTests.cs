/*
 * Checks the conversions the plug-in registers with the host's conversion server. The first test
 * counts the explained conversions, then solves three components. Their output items and meta are
 * rebuilt into records and converted back to Breps. It also converts load-case text, model
 * entities and deformed sections. The second test checks that blank text, a gone surface result
 * and a node entity holding text fail to convert. Each test touches Host.Plugin first, so the
 * plug-in is loaded before the server is asked anything.
 */
using Grasshopper2.Types.Conversion;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Tests;

public class ConversionTests
{
    private static readonly Units Metres = new(SettingsSpec.Default, 1);

    [Fact]
    public void TheHostConvertsTheRecordsThroughTheirConversions()
    {
        // Reading the lazy plug-in loads it, once per process, before the conversion server is
        // queried.
        _ = Host.Plugin;
        // Every conversion the plug-in's repository offers, each with its explanation.
        var ours = ConversionServer.Conversions.Where(c => c.Explanation.Length > 0).ToList();
        // Adding or dropping an explained conversion in the plug-in breaks this count of twelve.
        Assert.Equal(12, ours.Count);
        // The surface result to Brep conversion must be registered at Merit.Poor.
        Assert.Equal(Merit.Poor, ours.Single(c => c.Source == typeof(SurfaceResult) && c.Target == typeof(Brep)).Merit);

        // A box from (0,0,0) to (2,2,3), which each round trip below must give back with the same
        // bounding box.
        var box = new Box(new BoundingBox(0, 0, 0, 2, 2, 3)).ToBrep();
        var cutter = new VoidCutterComponent();
        cutter.Give("Void cutter", box);
        var mass = new MassComponent();
        mass.Give("Solid", box);
        var slab = new SurfaceMemberValuesComponent();
        slab.Give("Surface member", Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 6), new Interval(0, 4))));
        // Place clears the app path, so the components solve with no app; each output's item and
        // meta are then read into records.
        Host.Place(cutter, mass, slab).Solve();
        var cut = cutter.Out(0).Single()!;
        var massed = mass.Out(0).Single()!;
        var faced = slab.Out(0).Single()!;

        Assert.True(ConversionServer.Convert(VoidCutterValues.Of(cut.Item!, cut.Meta!, Metres), out Brep cutBrep));
        Assert.Equal(new BoundingBox(0, 0, 0, 2, 2, 3), cutBrep.GetBoundingBox(true));
        Assert.True(ConversionServer.Convert(MassValues.Of(massed.Item!, massed.Meta!, Metres), out Brep massBrep));
        Assert.Equal(new BoundingBox(0, 0, 0, 2, 2, 3), massBrep.GetBoundingBox(true));
        // The slab comes back as a 6 by 4 face at z = 0; the two out values are not used.
        var surface = SurfaceMembers.Of(faced.Item!, faced.Meta, 1, 0.001, out _, out _)!;
        Assert.True(ConversionServer.Convert(surface, out Brep face));
        Assert.Equal(new BoundingBox(0, 0, 0, 6, 4, 0), face.GetBoundingBox(true));
        // The text "Roof (snow)" gives the name "Roof", with the bracketed word read as the Snow
        // kind.
        Assert.True(ConversionServer.Convert("Roof (snow)", out LoadCaseSpec snow));
        Assert.Equal(("Roof", LoadCaseKind.Snow), (snow.Name, snow.Kind));
        var node = new ModelEntity(new Point3d(1, 2, 3), EntityKind.Node, "n1", "v1");
        Assert.True(ConversionServer.Convert(node, out Point3d at));
        Assert.Equal(new Point3d(1, 2, 3), at);
        // A gridline entity holding a plane at z = 4 converts to that plane, its origin checked to
        // nine decimals.
        var level = new ModelEntity(new Plane(new Point3d(0, 0, 4), Vector3d.ZAxis), EntityKind.Gridline, "g1", "v1");
        Assert.True(ConversionServer.Convert(level, out Plane plane));
        Assert.Equal(4, plane.OriginZ, 9);
        var mesh = new Mesh();
        mesh.Vertices.Add(0, 0, 0);
        mesh.Vertices.Add(1, 0, 0);
        mesh.Vertices.Add(1, 1, 0);
        mesh.Faces.AddFace(0, 1, 2);
        // The mesh is one triangle; the swept result must be a different Mesh object with the same
        // three vertices.
        var sections = new DeformedSections("m1", mesh, null, [], null!, 1, 1);
        Assert.True(ConversionServer.Convert(sections, out Mesh swept));
        Assert.NotSame(mesh, swept);
        Assert.Equal(3, swept.Vertices.Count);
    }

    [Fact]
    public void AConversionThatCannotBeMadeSaysWhy()
    {
        _ = Host.Plugin;
        // Whitespace-only text gives no load case.
        Assert.False(ConversionServer.Convert("  ", out LoadCaseSpec _));
        // Converting this result to a mesh fails, and the reason given must contain the word
        // "gone".
        var gone = new SurfaceResult(new ResultReference("main", "t", "s1", "c1", "Dead", "", "UMag"));
        Assert.False(ConversionServer.Convert(gone, out Mesh _, out var why));
        Assert.Contains("gone", why);
        // A node entity holding a string rather than a point gives no Point3d.
        Assert.False(ConversionServer.Convert(new ModelEntity("text", EntityKind.Node, "n", "v"), out Point3d _));
    }
}
