/*
 * Checks result geometry on the Rhino side. A beam's section is swept into a closed mesh with edge
 * lines, and a line member's contour plot is coloured from its span values. A deformed member
 * curve must follow its element's scaled displaced shape. A baked section extrusion carries its
 * result reference in user text and is read back from a written .3dm file, while an object without
 * that text is no baked result.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Rhino.Tests;

public class MeshTests
{
    [Fact]
    public void AMembersSectionIsSweptIntoAClosedMeshWithItsEdges()
    {
        // The beam shape is swept at tolerance 0.001; the checks expect it to span 4000 along x
        // and 200 in depth.
        var (mesh, lines) = MemberMeshes.Solid([Shapes.Beam()], 0.001);
        Assert.NotNull(mesh);
        Assert.True(mesh.IsValid);
        var box = mesh.GetBoundingBox(true);
        Assert.Equal(0, box.Min.X, 3);
        Assert.Equal(4000, box.Max.X, 3);
        Assert.Equal(200, box.Max.Z - box.Min.Z, 3);
        Assert.Equal(mesh.Vertices.Count, mesh.Normals.Count);
        // A copy is welded, merging identical vertices, before closure is tested, so faces that
        // meet at duplicated vertices count as joined; the swept mesh itself is left as built.
        var welded = mesh.DuplicateMesh();
        welded.Vertices.CombineIdentical(true, true);
        Assert.True(welded.IsClosed);
        Assert.NotEmpty(lines);
    }

    [Fact]
    public void ALineMembersContourPlotColoursTheFacesByTheirValues()
    {
        // An axial force rising from 0 at the start to 10 kN at the end of a 4 m beam.
        var piece = new SpanPiece([1f], [0f, 10000f, 0f, 0f], [], []);
        // The field runs from 0 to 10000 in N; the plot shows it in kN, so the map's range checked
        // below is 0 to 10.
        var spans = new SpanFieldsView("c1", "N", "N", 0, 10000, false,
            new Dictionary<string, IReadOnlyList<SpanPiece>> { ["m1"] = [piece] });
        // Only the case list, span fields and cross sections are filled; the other collections are
        // empty and the remaining values are null or zero.
        var results = new ResultsView("t1", true, [new CaseInfo("c1", "Dead", false)], [],
            new Dictionary<string, IReadOnlyList<Deflection>>(), new Dictionary<string, IReadOnlyList<ReactionRow>>(),
            new Dictionary<string, IReadOnlyList<MemberForceRow>>(), new Dictionary<string, IReadOnlyList<EnvelopeStationRow>>(),
            null, new Dictionary<string, MeshArraysView>(), 0, null, null, 0, 0,
            new CrossSectionsView(1, [Shapes.Beam()]))
        {
            SpanFields = new Dictionary<string, IReadOnlyDictionary<string, SpanFieldsView>> { ["c1"] = new Dictionary<string, SpanFieldsView> { ["N"] = spans } },
        };
        var version = new ModelVersion(null!, "main", "t1", null, Guid.Empty, "", false, null!);
        var notes = new List<ResultNote>();

        var plot = new LineContourPlot().Plot(version, results, new ResultSelection(results.Cases[0], false, default),
            new QuantityInfo("Axial force", "N", "forces", ResultKind.Case, []), null, null, 1, ResultUnits.Default,
            notes, out var label);

        Assert.NotNull(plot);
        Assert.NotNull(plot.Colours);
        Assert.Equal("kN", plot.Colours.Unit);
        Assert.Equal(0, plot.Colours.Map.Lo, 3);
        Assert.Equal(10, plot.Colours.Map.Hi, 3);
        Assert.NotEmpty(plot.Results);
        var joined = plot.Colours.Mesh;
        Assert.Equal(joined.Vertices.Count, joined.VertexColors.Count);
        // The colour at the start of the member is the map's colour for 0, the one at its end the colour for 10.
        var start = Enumerable.Range(0, joined.Vertices.Count).MinBy(i => joined.Vertices[i].X);
        var end = Enumerable.Range(0, joined.Vertices.Count).MaxBy(i => joined.Vertices[i].X);
        // ToArgb is masked to its low 24 bits, which drops alpha and leaves 0xRRGGBB for
        // comparison.
        Assert.Equal(Colour(plot.Colours.Map, 0), joined.VertexColors[start].ToArgb() & 0xFFFFFF);
        Assert.Equal(Colour(plot.Colours.Map, 10), joined.VertexColors[end].ToArgb() & 0xFFFFFF);
        Assert.NotEqual(joined.VertexColors[start], joined.VertexColors[end]);
        Assert.All(plot.Results, r => Assert.Equal("N", r.Reference.Quantity));
    }

    // The map's colour for a value as 0xRRGGBB.
    static int Colour(ColourMap map, float value)
    {
        // RhinoColours packs red in the low byte, so red and blue are swapped here; for example,
        // 0x0000FF becomes 0xFF0000.
        var bgr = MeshBlocks.RhinoColours(map, [value])[0];
        return ((bgr & 0xFF) << 16) | (bgr & 0xFF00) | ((bgr >> 16) & 0xFF);
    }

    [Fact]
    public void ADeformedMembersCurveFollowsItsElementsDisplacedShape()
    {
        // A 4 m cantilever whose free end moves 10 mm down and turns, shown ten times larger.
        var element = ElementCurve.Build(new Vec3d(0, 0, 0), new Vec3d(4, 0, 0), Vec3d.Zero, Vec3d.Zero,
            new Vec3d(0, 0, -0.01), new Vec3d(0, 0.00375, 0));
        // Displacements are scaled by 10, so the 10 mm tip drop puts the curve's end at (4, 0,
        // -0.1).
        var curve = DeformedGeometry.MemberCurveOf([element], 10, 1);
        Assert.NotNull(curve);
        Assert.True(curve.IsValid);
        Assert.Equal(0, curve.PointAtStart.DistanceTo(Point3d.Origin), 9);
        Assert.Equal(0, curve.PointAtEnd.DistanceTo(new Point3d(4, 0, -0.1)), 9);
        // Halfway along, the curve passes where the element's shape puts it.
        var half = element.PointAt(0.5, 10);
        // The curve is sampled at 4001 evenly spaced parameters, and the sample nearest the
        // element's midpoint must lie within 1e-3.
        var nearest = Enumerable.Range(0, 4001).Min(k => curve.PointAt(curve.Domain.ParameterAt(k / 4000.0))
            .DistanceTo(new Point3d(half.X, half.Y, half.Z)));
        Assert.True(nearest < 1e-3, $"{nearest}");
        // The scaled midpoint must sit below the unscaled tip drop and above the scaled one.
        Assert.True(half.Z < -0.01 && half.Z > -0.1);
    }

    [Fact]
    public void ABakedSectionIsReadBackFromTheDocumentsFile()
    {
        var reference = new ResultReference("main", "t1", "m1", "c1", "Dead", "", "N") { Part = "0" };
        var extrusion = CrossSectionGeometry.Build(Shapes.Beam(), 0.001);
        Assert.NotNull(extrusion);

        // The document is set to millimetres, and that unit must survive the written file.
        var doc = new RhinoDoc { ModelUnitSystem = UnitSystem.Millimeters };
        var attributes = doc.CreateDefaultAttributes();
        // The reference text is stored under ResultReference.UserTextKey; that user string is what
        // IsBaked and FromObject read back.
        attributes.SetUserString(ResultReference.UserTextKey, reference.Text);
        var id = doc.Objects.AddExtrusion(extrusion, attributes);
        Assert.NotEqual(Guid.Empty, id);

        var path = Path.Combine(Path.GetTempPath(), $"bake-{Guid.NewGuid():N}.3dm");
        try
        {
            Assert.True(doc.Write3dmFile(path));
            var read = new RhinoDoc(File3dm.Read(path));
            Assert.Equal(UnitSystem.Millimeters, read.ModelUnitSystem);
            var baked = read.Objects.FindId(id);
            Assert.NotNull(baked);
            Assert.True(SurfaceResults.IsBaked(baked));

            // The lookup passed in always returns null; the reference, object id, solid and
            // extents checked below all come from the object read back.
            var result = SurfaceResults.FromObject(baked, _ => null);
            Assert.Equal(reference, result.Reference);
            Assert.Equal(id, result.ObjectId);
            Assert.True(result.Picked.IsSolid);
            Assert.Equal(4000, result.Box.Max.X - result.Box.Min.X, 3);
            Assert.Equal(200, result.Box.Max.Z - result.Box.Min.Z, 3);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void AnObjectWithoutAReferenceIsNoBakedResult()
    {
        var doc = new RhinoDoc();
        var id = doc.Objects.AddBrep(Brep.CreateFromBox(new BoundingBox(0, 0, 0, 1, 1, 1)), doc.CreateDefaultAttributes());
        var obj = doc.Objects.FindId(id);
        Assert.False(SurfaceResults.IsBaked(obj));
        // An object with no reference text is not baked, and FromObject with only the object
        // returns null.
        Assert.Null(SurfaceResults.FromObject(obj));
    }
}
