/*
 * Checks how a member's span functions become diagram polylines, and which values ResultValues
 * labels on them. The fixture is one 4 m beam with a moment of 4000(t − t²) N·m, drawn in kN·m
 * with its peak offset along z. The Peaks, Interval, Turns and All shows each label different
 * stations, reaction arrows get one label each, and contour labels go at the extreme corners.
 */
using Superstructure.Contracts;

namespace Superstructure.Tests.Contracts;

/// <summary>Diagram polylines from a member's span functions, and the numbers Result values places on them.</summary>
public class DiagramTests
{
    // A 4 m beam along x whose moment is 4000 (t − t²) N·m: 0 at the ends, 1 kN·m at the middle.
    private static SolidPiece Beam(string id) =>
        new(id, "s", null, false, new Vec3d(0, 0, 0), new Vec3d(4, 0, 0), new Vec3d(0, 0, 1), [], []);

    /// <summary>
    /// The coefficients [0, 4000, −4000, 0] give the beam's 4000(t − t²) moment, 1000 N·m at t =
    /// 0.5. scale multiplies both the coefficients and the stated peak.
    /// </summary>
    private static SpanFieldsView Moments(float scale = 1, string member = "m1") => new("ULS", "My", "N·m", 0, 1000 * scale, false,
        new Dictionary<string, IReadOnlyList<SpanPiece>> { [member] = [new SpanPiece([1f], [0, 4000 * scale, -4000 * scale, 0], [], [])] });

    private static DiagramDrawing Drawing() =>
        ResultDiagrams.Actions([Beam("m1")], Moments(), DiagramQuantity.My, null, 0, ResultUnits.Default)!;

    [Fact]
    public void Member_functions_become_a_polyline_offset_by_the_value()
    {
        var drawing = Drawing();

        var line = Assert.Single(drawing.Polylines);
        Assert.Equal("kN·m", drawing.Unit);
        Assert.Equal(1, drawing.Peak, 5);
        // Without a scale the peak is drawn PeakOffsetM from the axis, along z for My on a beam along x.
        var middle = Array.IndexOf(line.Values, line.Values.Max());
        // The peak sits at arc length 2 m, half of 4 m.
        Assert.Equal(2, line.ArcM[middle], 5);
        // PositionsM is flat xyz, so index 3·middle + 2 is the z of the peak point.
        Assert.Equal(ResultDiagrams.PeakOffsetM, line.PositionsM[3 * middle + 2], 5);
        Assert.Equal(0, line.Values[0], 5);
    }

    [Fact]
    public void A_field_below_the_noise_floor_is_not_drawn()
    {
        // Scale 1e-4 cuts the peak to 0.1 N·m, small enough that nothing is drawn.
        Assert.Null(ResultDiagrams.Actions([Beam("m1")], Moments(1e-4f), DiagramQuantity.My, null, 0, ResultUnits.Default));
    }

    [Fact]
    public void Peaks_label_the_members_largest_and_smallest()
    {
        var drawing = Drawing();

        var set = ResultValues.Diagram([(drawing, drawing.Polylines[0])], ValueShow.Peaks, 1);

        // Peaks label the 1 kN·m maximum and the 0 minimum at an end.
        Assert.Equal([1.0, 0.0], set.Labels.Select(l => Math.Round(l.Value, 5)));
        Assert.All(set.Labels, l => Assert.Equal("kN·m", l.Unit));
        // The peak label sits on the diagram point above midspan, and its plane's x axis runs
        // along the member.
        Assert.Equal(new Vec3d(2, 0, 2), Round(set.Labels[0].Plane.Origin));
        Assert.Equal(new Vec3d(1, 0, 0), set.Labels[0].Plane.X);
        Assert.Empty(set.Notes);
    }

    [Fact]
    public void Interval_labels_the_member_at_the_spacing()
    {
        var drawing = Drawing();

        var set = ResultValues.Diagram([(drawing, drawing.Polylines[0])], ValueShow.Interval, 1);

        // A 1 m spacing gives stations at 0 to 4 m. At t = 0.25, 4000 × (0.25 − 0.0625) = 750 N·m
        // = 0.75 kN·m.
        Assert.Equal([0.0, 0.75, 1.0, 0.75, 0.0], set.Labels.Select(l => Math.Round(l.Value, 5)));
        Assert.Equal([0.0, 1, 2, 3, 4], set.Labels.Select(l => Math.Round(l.Plane.Origin.X, 5)));
    }

    [Fact]
    public void Turns_label_the_ends_and_the_turning_point()
    {
        var drawing = Drawing();

        var set = ResultValues.Diagram([(drawing, drawing.Polylines[0])], ValueShow.Turns, 1);

        // Both ends plus the single turning point at midspan.
        Assert.Equal([0.0, 1.0, 0.0], set.Labels.Select(l => Math.Round(l.Value, 5)));
    }

    [Fact]
    public void All_labels_every_station_and_a_member_without_values_is_noted()
    {
        // m2 has no span values, so only m1 is drawn, and the labeller notes the one member
        // without numbers.
        var drawing = ResultDiagrams.Actions([Beam("m1"), Beam("m2")], Moments(), DiagramQuantity.My, null, 0, ResultUnits.Default)!;

        var line = Assert.Single(drawing.Polylines);
        var set = ResultValues.Diagram([(drawing, line)], ValueShow.All, 1);

        Assert.Equal(line.Values.Length, set.Labels.Count);
        Assert.Equal("1 of the diagram's members or supports have no values; they get no numbers.", Assert.Single(set.Notes));
    }

    [Fact]
    public void Each_reaction_arrow_gets_one_label_at_its_tail_whatever_the_show()
    {
        // A support at the origin pushing up 10 kN and sideways 5 kN.
        var drawing = ResultDiagrams.Reactions([new NodeInfo("n1", Vec3d.Zero)], [("n1", new Vec3d(5000, 0, 10000))], 0, ResultUnits.Default)!;

        // Each reaction arrow is its own polyline, so Peaks gives one label per arrow: 5 kN and 10
        // kN.
        var set = ResultValues.Diagram(drawing.Polylines.Select(l => (drawing, l)).ToList(), ValueShow.Peaks, 1);

        Assert.Equal([5.0, 10.0], set.Labels.Select(l => l.Value));
        // The 10 kN label sits at the arrow's tail, (0, 0, −2), below the node at the origin.
        Assert.Equal(new Vec3d(0, 0, -2), Round(set.Labels[1].Plane.Origin));
    }

    // One quad facing up, its value highest at one corner.
    private static readonly ContourPart Plate = new("s1", [0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0], [1, 2, 5, 3], [0, 1, 2, 3], "MPa");

    [Fact]
    public void Contour_peaks_face_out_of_the_surface()
    {
        // Labels the highest corner, 5 at (1, 1, 0), then the lowest, 1. The label plane's normal
        // is the quad's upward normal.
        var set = ResultValues.Contour([Plate], ValueShow.Peaks);

        Assert.Equal([5.0, 1.0], set.Labels.Select(l => l.Value));
        Assert.Equal(new Vec3d(1, 1, 0), set.Labels[0].Plane.Origin);
        Assert.Equal(new Vec3d(0, 0, 1), set.Labels[0].Plane.Normal);
    }

    [Fact]
    public void A_contour_has_no_spacing_so_interval_shows_its_peaks()
    {
        // A contour has no spacing for Interval, so it falls back to the two peaks and adds one
        // note.
        var set = ResultValues.Contour([Plate], ValueShow.Interval);

        Assert.Equal(2, set.Labels.Count);
        Assert.Single(set.Notes);
    }

    [Fact]
    public void Values_are_written_to_significant_figures_with_their_unit()
    {
        // Three significant figures by default turn 1234.5 into 1230. An explicit 2 keeps 0.5, and
        // an empty unit adds no suffix.
        Assert.Equal("1230 kN", ResultValues.Text(1234.5, "kN"));
        Assert.Equal("0.5", ResultValues.Text(0.5, "", 2));
    }

    /// <summary>
    /// Rounds to five decimals so that exact Vec3d equality holds despite floating error.
    /// </summary>
    private static Vec3d Round(Vec3d v) => new(Math.Round(v.X, 5), Math.Round(v.Y, 5), Math.Round(v.Z, 5));
}
