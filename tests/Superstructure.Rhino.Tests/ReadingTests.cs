/*
 * Reads Rhino geometry into model shapes and checks the result. Curves become member paths, planar
 * Breps and meshes become outlines with openings, and closed Breps become triangle meshes or
 * prisms. The tests also check the guards on block-mesh colours and on section layer names. Each
 * test builds its geometry with RhinoCommon and passes it to a RhinoGeometry reader with a unit
 * scale and a tolerance. It then checks the returned shape and the note, which is null on a clean
 * read and names the reason when the reader approximates or refuses.
 */
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Rhino.Tests;

public class ReadingTests
{
    /// <summary>
    /// Tolerance given to each reader, next to a unit scale of 1, so it is in the geometry's own
    /// units.
    /// </summary>
    const double Tol = 0.001;

    [Fact]
    public void AnOpenArcIsReadAsAnArcMemberThroughItsMidPoint()
    {
        // A three-point arc from (0,0) through (2,1) to (4,0) is symmetric about x = 2, so its
        // midpoint is the apex (2,1). An arc member keeps only start, midpoint and end.
        var arc = new ArcCurve(new Arc(new Point3d(0, 0, 0), new Point3d(2, 1, 0), new Point3d(4, 0, 0)));
        var path = RhinoGeometry.MemberPath(arc, 1, Tol, out var shape, out var note);
        Assert.Equal(MemberShape.Arc, shape);
        Assert.Null(note);
        // Three points, not a polyline: an arc member stores start, midpoint and end only.
        Assert.Equal(3, path.Count);
        Assert.Equal(2, path[1].X, 9);
        Assert.Equal(1, path[1].Y, 9);
    }

    [Fact]
    public void AnyOtherCurveIsApproximatedByAPolylineWithinTheTolerance()
    {
        // A degree-3 NURBS whose control points swing up and then down, so it is neither a line
        // nor an arc and has to be chorded.
        var wave = NurbsCurve.Create(false, 3, new[]
        {
            new Point3d(0, 0, 0), new Point3d(1, 1, 0), new Point3d(2, -1, 0), new Point3d(3, 0, 0),
        });
        var path = RhinoGeometry.MemberPath(wave, 1, Tol, out var shape, out var note);
        Assert.Equal(MemberShape.Straight, shape);
        Assert.StartsWith("the curve was approximated by a polyline of", note);
        // With a 0.001 tolerance the wave needs more than four vertices, and the last vertex must
        // land exactly on the end control point (3,0).
        Assert.True(path.Count > 4);
        Assert.Equal(new Vec3d(3, 0, 0), path[^1]);
        // Every chord's middle lies within the tolerance of the curve.
        for (var i = 1; i < path.Count; i++)
        {
            // The middle of a chord is where it strays furthest from the curve. ToPoint(1) turns
            // the Vec3d back into a Point3d for the distance check.
            var mid = ((path[i - 1] + path[i]) * 0.5).ToPoint(1);
            // Samples the curve at 2001 evenly spaced normalised parameters and keeps the nearest
            // sample. A sample can only be as far as or farther than the true nearest point, so
            // the check below allows 5 % over the tolerance.
            var nearest = Enumerable.Range(0, 2001).Min(k => wave.PointAt(wave.Domain.ParameterAt(k / 2000.0)).DistanceTo(mid));
            Assert.True(nearest <= Tol * 1.05, $"chord {i} is {nearest} off the curve");
        }
    }

    [Fact]
    public void AStrictReadingRefusesAWholeCircle()
    {
        // A full circle of radius 2. The strict reading returns null and a note that suggests
        // splitting it into two arcs.
        var circle = new ArcCurve(new Circle(Plane.WorldXY, 2));
        Assert.Null(RhinoGeometry.MemberPath(circle, 1, Tol, out _, out var note, strict: true));
        Assert.Equal("a whole circle is not a line member; split it into two arcs", note);
    }

    [Fact]
    public void ASurfaceWithAnEllipticOpeningReadsBackAsItsOutline()
    {
        // The 6 × 4 slab outline, anticlockwise from the origin.
        var rectangle = new List<Vec3d> { new(0, 0, 0), new(6, 0, 0), new(6, 4, 0), new(0, 4, 0) };
        // The opening is an ellipse's box: 2 m along, 1 m across, centred at (3, 2).
        var box = new List<Vec3d> { new(2, 1.5, 0), new(4, 1.5, 0), new(4, 2.5, 0), new(2, 2.5, 0) };
        // EllipseOpenings = [0] marks opening 0 as the ellipse inscribed in its four-point box,
        // not a rectangular hole.
        var spec = new SurfaceSpec("s1", rectangle, SurfaceKind.Slab, Openings: [box]) { EllipseOpenings = [0] };
        // SurfaceBrep draws the ellipse as a curved trimming loop, so reading it back has to
        // recover the box from a curve.
        var brep = spec.SurfaceBrep(1);
        Assert.NotNull(brep);
        Assert.True(brep.IsValid);

        // Outline reads the planar face: outer loop vertices, each opening as a point list, and
        // the indices of the openings that were ellipses.
        var outline = RhinoGeometry.Outline(brep, 1, Tol, out var note);
        Assert.Null(note);
        // The outer rectangle is not an ellipse itself, while opening 0 is still reported in
        // EllipseOpenings.
        Assert.False(outline.Ellipse);
        Assert.Equal(4, outline.Vertices.Count);
        // The straight corners must match to 1e-9, but their order is not checked.
        Assert.All(rectangle, c => Assert.Contains(outline.Vertices, v => v.DistanceTo(c) < 1e-9));
        Assert.Equal([0], outline.EllipseOpenings);
        var opening = Assert.Single(outline.Openings);
        // The ellipse is read as its box again, whichever way round the loop runs.
        Assert.All(box, c => Assert.Contains(opening, v => v.DistanceTo(c) < Tol));
    }

    [Fact]
    public void ACurvedFaceIsNoSurfaceOutline()
    {
        // A radius-1 circle extruded 2 up Z gives a curved tube face, so Outline returns null with
        // a note.
        var tube = Surface.CreateExtrusion(new ArcCurve(new Circle(Plane.WorldXY, 1)), new Vector3d(0, 0, 2)).ToBrep();
        Assert.Null(RhinoGeometry.Outline(tube, 1, Tol, out var note));
        Assert.Equal("the face is not planar", note);
    }

    [Fact]
    public void APlanarMeshWithAHoleReadsAsAnOutlineAndAnOpening()
    {
        // A 3 × 3 grid of unit squares with the middle one left out.
        var mesh = new Mesh();
        // Vertex (x, y) gets index y·4 + x in a 4 × 4 grid at z = 1.
        for (var y = 0; y <= 3; y++)
            for (var x = 0; x <= 3; x++)
                mesh.Vertices.Add(x, y, 1);
        // Each quad runs anticlockwise from its lower-left corner. Skipping square (1,1) leaves
        // eight faces and a hole bounded by vertices 5, 6, 10 and 9.
        for (var y = 0; y < 3; y++)
            for (var x = 0; x < 3; x++)
                if (x != 1 || y != 1)
                    mesh.Faces.AddFace(y * 4 + x, y * 4 + x + 1, (y + 1) * 4 + x + 1, (y + 1) * 4 + x);

        // MeshOutline returns the outer boundary and fills openings with the inner loops.
        var outline = RhinoGeometry.MeshOutline(mesh, 1, Tol, out var openings, out var note);
        Assert.Null(note);
        // The boundary keeps every mesh vertex along it: 12 on the outline, 4 round the hole.
        Assert.Equal(12, outline.Count);
        // Every outline point lies on one of the square's four sides.
        Assert.All(outline, p => Assert.True(p.X is 0 or 3 || p.Y is 0 or 3));
        var hole = Assert.Single(openings);
        Assert.Equal(4, hole.Count);
        // The hole's corners span x from 1 to 2.
        Assert.All(hole, p => Assert.InRange(p.X, 1, 2));
    }

    [Fact]
    public void ABoxIsReadAsAClosedTriangleMesh()
    {
        // A 2 × 1 × 3 box read at scale 0.5, so coordinates are halved and the top at z = 3 reads
        // as 1.5.
        var box = Brep.CreateFromBox(new BoundingBox(0, 0, 0, 2, 1, 3));
        var solid = RhinoGeometry.SolidMeshOf(box, 0.5, out var note);
        Assert.Null(note);
        // 8 shared corners; the 36 below is 6 faces × 2 triangles × 3 corners.
        Assert.Equal(8, solid.Vertices.Count);
        Assert.Equal(36, solid.Triangles.Count);
        Assert.Equal(1.5, solid.Vertices.Max(v => v.Z), 12);
    }

    [Fact]
    public void AnOpenBrepIsNoSolid()
    {
        // A flat triangle trimmed from WorldXY is an open Brep, so both solid readers refuse it
        // with the same note.
        var plate = Brep.CreateTrimmedPlane(Plane.WorldXY, new PolylineCurve(new[]
        {
            new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 0, 0),
        }));
        Assert.Null(RhinoGeometry.SolidMeshOf(plate, 1, out var note));
        Assert.Equal("it is not a closed solid", note);
        // note is reused as the out target, so the next assert sees PrismOf's note and not
        // SolidMeshOf's.
        Assert.Null(RhinoGeometry.PrismOf(plate, 1, Tol, out note));
        Assert.Equal("it is not a closed solid", note);
    }

    [Fact]
    public void APrismDrawnBackReadsAsTheSamePrism()
    {
        // An irregular quadrilateral base extruded 3 up Z.
        var prism = new Prism([new(0, 0, 0), new(2, 0, 0), new(2, 1, 0), new(0.5, 1.5, 0)], new Vec3d(0, 0, 3));
        // Round trip: PrismBrep draws the prism, and PrismOf must give back the extrusion length
        // and every base corner.
        var brep = RhinoGeometry.PrismBrep(prism, 1);
        Assert.True(brep.IsSolid);

        var read = RhinoGeometry.PrismOf(brep, 1, Tol, out var note);
        Assert.Null(note);
        Assert.NotNull(read);
        Assert.Equal(3, read.Extrusion.Length, 9);
        Assert.All(prism.Base, c => Assert.Contains(read.Base, v => v.DistanceTo(c) < 1e-9));
    }

    [Fact]
    public void AnEllipticCylinderIsReadAsARoundPrism()
    {
        // A 4 × 2 box centred on the origin. With Ellipse set, PrismBrep draws the elliptic
        // cylinder inscribed in it, and PrismOf must give back the same box corners within Tol.
        var ring = new List<Vec3d> { new(-2, -1, 0), new(2, -1, 0), new(2, 1, 0), new(-2, 1, 0) };
        var brep = RhinoGeometry.PrismBrep(new Prism(ring, new Vec3d(0, 0, 5)) { Ellipse = true }, 1);

        var read = RhinoGeometry.PrismOf(brep, 1, Tol, out var note);
        Assert.Null(note);
        Assert.True(read.Ellipse);
        Assert.All(ring, c => Assert.Contains(read.Base, v => v.DistanceTo(c) < Tol));
    }

    [Fact]
    public void ColoursMustMatchTheVertices()
    {
        // Nine floats make three xyz vertices but only two colours are given, so BlockMesh throws,
        // and the message starts with both counts.
        var error = Assert.Throws<ArgumentException>(() =>
            RhinoGeometry.BlockMesh(new float[9], new[] { 0, 1, 2, 2 }, new int[2], null));
        Assert.StartsWith("2 colours for 3 vertices", error.Message);
    }

    [Fact]
    public void ALayerNameKeepsADesignationOnOneLevel()
    {
        // "::" separates layer levels in Rhino, so LayerName turns it into a space to keep the
        // designation on one level. LayerPath then puts it under LayerRoot.
        Assert.Equal("UB 203 x 133", CrossSectionGeometry.LayerName("UB::203 x 133"));
        Assert.Equal(CrossSectionGeometry.LayerRoot + "::UB 203 x 133", CrossSectionGeometry.LayerPath("UB::203 x 133"));
    }

    [Fact]
    public void ADesignationThatMakesNoValidLayerNameFallsBackToSection()
    {
        // Rhino's component names refuse the placeholder's parentheses.
        Assert.Equal("section", CrossSectionGeometry.LayerName(""));
    }
}
