/*
 * Checks two tools. Polygons.Planar triangulates a planar outline with holes and returns points,
 * flat triangle indices and the plane normal. Isolines.March traces level lines across a quad-mesh
 * field at a given spacing. The triangulation is judged by its total area and by no triangle
 * centre lying in the hole. The isolines are judged by where and how far they run, and by the
 * refusals for a spacing that is not positive or needs too many levels.
 */
using Superstructure.Contracts;

namespace Superstructure.Tests.Contracts;

/// <summary>Triangulating a planar polygon with holes, and isolines on a field.</summary>
public class GeometryTests
{
    private static Vec3d P(double x, double y) => new(x, y, 0);

    [Fact]
    public void A_square_with_a_hole_is_triangulated_around_the_hole()
    {
        // The outline runs anticlockwise and the hole clockwise. The normal is +z, and the area to
        // cover is 16 − 4 = 12.
        var outline = new[] { P(0, 0), P(4, 0), P(4, 4), P(0, 4) };
        var hole = new[] { P(1, 1), P(1, 3), P(3, 3), P(3, 1) };

        var (points, triangles, normal) = Polygons.Planar(outline, [hole]);

        Assert.Equal(new Vec3d(0, 0, 1), normal);
        double area = 0;
        for (int i = 0; i < triangles.Length; i += 3)
        {
            Vec3d a = points[triangles[i]], b = points[triangles[i + 1]], c = points[triangles[i + 2]];
            // Half the length of the cross product is the triangle's area.
            area += (b - a).Cross(c - a).Length / 2;
            var centre = (a + b + c) * (1.0 / 3);
            Assert.False(centre.X > 1 && centre.X < 3 && centre.Y > 1 && centre.Y < 3, "a triangle lies in the hole");
        }
        Assert.Equal(12, area, 9);
    }

    [Fact]
    public void A_collinear_outline_has_no_plane_and_no_triangles()
    {
        // Three collinear points span no plane, so there are no points, no triangles and a zero
        // normal.
        var (points, triangles, normal) = Polygons.Planar([P(0, 0), P(1, 0), P(2, 0)], []);

        Assert.Empty(points);
        Assert.Empty(triangles);
        Assert.Equal(Vec3d.Zero, normal);
    }

    // Two quads side by side, x from 0 to 2, the value rising along x from 0.5 to 4.5.
    private static readonly float[] Positions = [0, 0, 0, 1, 0, 0, 2, 0, 0, 0, 1, 0, 1, 1, 0, 2, 1, 0];
    /// <summary>
    /// Two quads by vertex index: 0-1-4-3 on the left and 1-2-5-4 on the right.
    /// </summary>
    private static readonly int[] Faces = [0, 1, 4, 3, 1, 2, 5, 4];
    /// <summary>
    /// Values rise by 2 per unit of x, from 0.5 at x = 0 to 4.5 at x = 2, and are the same along y.
    /// </summary>
    private static readonly float[] Values = [0.5f, 2.5f, 4.5f, 0.5f, 2.5f, 4.5f];

    [Fact]
    public void Isolines_cross_the_field_at_each_level()
    {
        // Spacing 1 over the range 0.5 to 4.5 gives levels 1, 2, 3 and 4.
        var set = Isolines.March(Positions, Faces, Values, 1);

        Assert.Null(set.Refused);
        Assert.Equal([1.0, 2.0, 3.0, 4.0], set.Lines.Select(l => l.Level));
        foreach (var line in set.Lines)
        {
            // Value 0.5 + 2x, so level L lies along x = (L - 0.5) / 2.
            for (int i = 0; i < line.PointCount; i++)
                Assert.Equal((line.Level - 0.5) / 2, line.Points[3 * i], 5);
            // It runs the whole width, from y = 0 to y = 1, as one open line.
            Assert.Equal([0f, 1f], new[] { line.Points[1], line.Points[^2] }.Order());
            // Each line enters through one edge of the strip and leaves through another, so none
            // is closed.
            Assert.False(line.Closed);
        }
    }

    [Fact]
    public void Isolines_refuse_a_spacing_that_is_not_positive()
    {
        // Spacing 0 returns no lines and a refusal message instead of throwing.
        var set = Isolines.March(Positions, Faces, Values, 0);

        Assert.Empty(set.Lines);
        Assert.Equal("Spacing must be more than zero.", set.Refused);
    }

    [Fact]
    public void Isolines_refuse_more_levels_than_the_cap()
    {
        // Spacing 0.1 over a range of 4 needs about 40 levels, past the cap of 10.
        var set = Isolines.March(Positions, Faces, Values, 0.1, cap: 10);

        Assert.Empty(set.Lines);
        Assert.Contains("more than the 10 the component draws", set.Refused);
    }
}
