/*
 * Checks that a line load's glyphs are drawn both by its own component and by a preview wired to
 * it, and that they stay within the loaded span. It also checks that the preview has no outputs
 * and draws nothing for geometry that carries no load.
 */
using Grasshopper2.Components;
using Rhino.Geometry;
using Superstructure.Grasshopper2.Components;

namespace Superstructure.Grasshopper2.Tests;

public class PreviewTests
{
    [Fact]
    public void LoadsAreDrawnAsGlyphsByTheirComponentAndByPreview()
    {
        var line = new LineLoadComponent();
        line.Give("Line member", new LineCurve(new Point3d(0, 0, 3), new Point3d(6, 0, 3)));
        line.Give("Force [kN/m]", new Vector3d(0, 0, -5));
        var preview = new PreviewComponent();
        var document = Host.Place(line, preview);
        document.Connect(line.Parameters.Output(0), preview.In("Shape"));
        document.Solve();

        line.NoErrors();
        preview.NoErrors();
        foreach (var drawn in new Component[] { line, preview })
        {
            Assert.NotEmpty(drawn.DisplayCache.Bag.Curves);
            // The glyphs stand along the loaded span, above or below it.
            var box = drawn.DisplayBounds();
            Assert.True(box.IsValid);
            // The loaded line runs from x 0 to 6, so the glyph bounds must stay in that range,
            // with 1e-6 of slack for rounding.
            Assert.True(box.Min.X >= -1e-6 && box.Max.X <= 6 + 1e-6, box.ToString());
        }
        Assert.Equal(0, preview.Parameters.OutputCount);
    }

    [Fact]
    public void PreviewDrawsNothingForWhatCarriesNoLoad()
    {
        var preview = new PreviewComponent();
        preview.Give("Shape", new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
        Host.Place(preview).Solve();

        // A bare line carries no load record, so the display bag stays empty.
        Assert.Equal(0, preview.DisplayCache.Bag.Count);
    }
}
