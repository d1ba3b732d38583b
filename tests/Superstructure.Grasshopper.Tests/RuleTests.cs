/*
 * Checks that components refuse missing, out-of-range or unknown inputs. Each test places
 * components, feeds constant values, solves once and expects a warning with a set text and an
 * empty output.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper.Tests;

public class RuleTests
{
    [Fact]
    public void A_missing_required_input_stops_the_component()
    {
        var doc = Host.Document();
        var foundation = doc.Place<ElasticFoundationComponent>();
        // Only the stiffness is fed: the foundation's other required input stays empty, so no
        // support is produced.
        doc.Feed(foundation.In("k_s"), 5000.0);
        var rectangle = doc.Place<RectangleProfileComponent>();
        // Width alone leaves Height missing, and the warning names that input.
        doc.Feed(rectangle.In("b"), 300.0);
        doc.Solve();

        Assert.Empty(foundation.Out("Support").Items());
        Assert.Contains("A Rectangle profile needs Height.", rectangle.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        Assert.Empty(rectangle.Out("Profile").Items());
    }

    [Fact]
    public void A_value_out_of_range_is_refused()
    {
        var doc = Host.Document();
        var rectangle = doc.Place<RectangleProfileComponent>();
        // A negative width alongside a valid height isolates the range check on Width.
        doc.Feed(rectangle.In("b"), -300.0);
        doc.Feed(rectangle.In("h"), 500.0);
        doc.Solve();

        Assert.Contains("Width: must be more than zero.", rectangle.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        Assert.Empty(rectangle.Out("Profile").Items());
    }

    [Fact]
    public void Text_that_names_no_choice_is_refused()
    {
        var doc = Host.Document();
        var node = doc.Place<NodeComponent>();
        doc.Feed(node.In("N"), new Point3d(0, 0, 0));
        var tag = doc.Place<TagComponent>();
        tag.In("O").AddSource(node.Out("Node"));
        // Text fed to a choice input must name one of its choices; the warning starts with the
        // input's name and the rejected text.
        doc.Feed(tag.In("Sh"), "Bogus");
        doc.Solve();

        Assert.Contains(tag.RuntimeMessages(GH_RuntimeMessageLevel.Warning), m => m.StartsWith("Show: \"Bogus\" is not one of"));
        Assert.Empty(tag.Out("Text").Items());
    }
}
