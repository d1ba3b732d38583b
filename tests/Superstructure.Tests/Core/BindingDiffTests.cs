using Belnoto.Model.V1;
using Superstructure.Contracts;
using Superstructure.Core;

namespace Superstructure.Tests.Core;

public class BindingDiffTests
{
    private static List<string> Kinds(DiffOutcome o) => o.Commands.Select(c => c.PayloadCase.ToString()).ToList();

    private static void Land(DiffOutcome o, Mirror mirror)
    {
        var (delta, placed) = TestApp.Apply(new(), o.Commands, o.Rules);
        mirror.Apply(delta);
        var done = new Belnoto.Loopback.V1.SubmitToBranchDone();
        done.Placed.AddRange(placed);
        o.Settle(done, mirror);
    }

    [Fact]
    public void A_definition_becomes_commands_and_a_moved_member_only_its_change()
    {
        TestApp.LearnPresets();
        var ns = Guid.NewGuid();
        var mirror = new Mirror();
        var first = BindingDiff.Run(ns, TwoSpans.Of(), BindingCache.Empty(ns), mirror);

        Assert.Null(first.Refusal);
        Assert.Equal(["AddMaterial", "AddSection", "AddLoadCase", "AddLineMember", "AddLineMember",
            "AddNodeSupport", "AddNodeSupport", "AddMemberLoad"], Kinds(first));
        // The shared end is one place; each support sits on the place of its member's free end.
        Assert.Equal(3, first.Rules.Places.Count);
        var members = first.Commands.Where(c => c.AddLineMember != null).Select(c => c.AddLineMember).ToList();
        Assert.Equal(members[0].Vertices[1].Existing, members[1].Vertices[0].Existing);
        var supports = first.Commands.Where(c => c.AddNodeSupport != null).Select(c => c.AddNodeSupport.Node).ToList();
        Assert.Equal([members[0].Vertices[0].Existing, members[1].Vertices[1].Existing], supports);
        var load = first.Commands.Single(c => c.AddMemberLoad != null).AddMemberLoad;
        Assert.Equal(members[0].Id, load.Member);
        Assert.Equal(-2.0, load.IntensityStart.Z, 9);   // N/m to N/mm

        // The app lands the batch, and the outcome settles on it.
        Land(first, mirror);

        var second = BindingDiff.Run(ns, TwoSpans.Of(end: new Vec3d(10, 2, 0)), first.Next, mirror);

        Assert.Equal(["UpdateLineMember"], Kinds(second));
        Assert.Equal(members[1].Id, second.Commands[0].UpdateLineMember.Id);
        var moved = Assert.Single(second.Rules.Places);
        Assert.Equal(new IntVec3 { X = 10000, Y = 2000, Z = 0 }, moved.Position);
        Assert.Null(moved.From);   // the old end stays: the support s2 still holds it
        Assert.Equal((0, 1, 0), (second.Added, second.Updated, second.Removed));
    }

    [Fact]
    public void A_dropped_member_is_removed_with_its_load()
    {
        TestApp.LearnPresets();
        var ns = Guid.NewGuid();
        var mirror = new Mirror();
        var first = BindingDiff.Run(ns, TwoSpans.Of(), BindingCache.Empty(ns), mirror);
        Land(first, mirror);

        var def = TwoSpans.Of();
        def.LineLoads.Clear();
        def.Members.RemoveAt(0);
        var second = BindingDiff.Run(ns, def, first.Next, mirror);

        // The load goes before its member, and the node only m1 held goes after both.
        Assert.Equal(["RemoveLineMember", "RemoveMemberLoad"], Kinds(second).Where(k => k != "RemoveNode").Order());
        Assert.True(Kinds(second).IndexOf("RemoveMemberLoad") < Kinds(second).IndexOf("RemoveLineMember"));
        Assert.Equal(2, second.Removed);
    }

    [Fact]
    public void A_grade_the_app_could_not_tell_refuses_the_push()
    {
        var ns = Guid.NewGuid();
        var def = TwoSpans.Of();
        var concrete = new MaterialSpec("c", MaterialKind.Concrete, "C30/37");
        def.Members[0] = def.Members[0] with { Section = TwoSpans.Section with { Key = "other", Material = concrete } };

        var o = BindingDiff.Run(ns, def, BindingCache.Empty(ns), new Mirror(), tables: () => null);

        Assert.Empty(o.Commands);
        Assert.Contains("could not be read", o.Refusal);
    }
}
