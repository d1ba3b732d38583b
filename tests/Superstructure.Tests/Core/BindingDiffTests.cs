/*
 * Runs BindingDiff on the TwoSpans definition with an empty cache and a fresh Mirror. It checks
 * the commands that come out: their order, the nodes shared between members and supports, and a
 * load converted to the model's units. A second case gives grade tables that cannot be read and
 * expects a refusal with no commands.
 */
using Belnoto.Model.V1;
using Superstructure.Contracts;
using Superstructure.Core;

namespace Superstructure.Tests.Core;

public class BindingDiffTests
{
    [Fact]
    public void A_definition_becomes_commands()
    {
        var ns = Guid.NewGuid();
        // An empty cache for this namespace means every item is new, so each one comes out as an
        // Add command.
        var first = BindingDiff.Run(ns, TwoSpans.Of(), BindingCache.Empty(ns), new Mirror());

        Assert.Null(first.Refusal);
        Assert.Equal(["AddMaterial", "AddSection", "AddLoadCase", "AddLineMember", "AddLineMember",
            "AddNodeSupport", "AddNodeSupport", "AddMemberLoad"], first.Commands.Select(c => c.PayloadCase.ToString()));
        // The shared end is one place; each support sits on the place of its member's free end.
        Assert.Equal(3, first.Rules.Places.Count);
        var members = first.Commands.Where(c => c.AddLineMember != null).Select(c => c.AddLineMember).ToList();
        // The second member's first vertex refers to the same existing node as the first member's
        // end, the shared point at (5, 0, 0).
        Assert.Equal(members[0].Vertices[1].Existing, members[1].Vertices[0].Existing);
        var supports = first.Commands.Where(c => c.AddNodeSupport != null).Select(c => c.AddNodeSupport.Node).ToList();
        // The supports at (0, 0, 0) and (10, 0, 0) land on the first member's start and the second
        // member's end.
        Assert.Equal([members[0].Vertices[0].Existing, members[1].Vertices[1].Existing], supports);
        var load = first.Commands.Single(c => c.AddMemberLoad != null).AddMemberLoad;
        Assert.Equal(members[0].Id, load.Member);
        // TwoSpans gives -2000 in z; divided by 1000, that is -2.
        Assert.Equal(-2.0, load.IntensityStart.Z, 9);   // N/m to N/mm
    }

    [Fact]
    public void A_grade_the_app_could_not_tell_refuses_the_push()
    {
        var ns = Guid.NewGuid();
        var def = TwoSpans.Of();
        var concrete = new MaterialSpec("c", MaterialKind.Concrete, "C30/37");
        // Gives the first member a section with a different key whose material is a concrete
        // grade, so the run has to look that grade up.
        def.Members[0] = def.Members[0] with { Section = TwoSpans.Section with { Key = "other", Material = concrete } };

        // A tables source that returns null makes the grade lookup fail.
        var o = BindingDiff.Run(ns, def, BindingCache.Empty(ns), new Mirror(), tables: () => null);

        Assert.Empty(o.Commands);
        Assert.Contains("could not be read", o.Refusal);
    }
}
