using System.Security.Cryptography;
using Google.Protobuf;
using Superstructure.Contracts;
using Superstructure.Core;

namespace Superstructure.Tests.Core;

public class VersionEngineTests
{
    [Fact]
    public void A_recompute_lands_its_batch_in_the_mirror_and_a_repeat_sends_nothing()
    {
        TestApp.LearnPresets();
        var app = new TestApp();
        var engine = new VersionEngine(Guid.NewGuid(), app, null!) { DefinitionName = "two spans" };
        var component = Guid.NewGuid();
        var timeout = TimeSpan.FromSeconds(5);

        var first = Assert.Single(engine.Recompute(component, [new OptionRequest("", TwoSpans.Of())], new RecomputeOptions(), timeout));

        Assert.True(first.Report.Sent, first.Report.Reject ?? first.Report.Refusal);
        Assert.Equal(8, first.Report.Commands);
        var mirror = engine.MirrorOf(first.Branch)!;
        Assert.Equal((3, 2, 2, 1), (mirror.Nodes.Count, mirror.Members.Count, mirror.Supports.Count, mirror.MemberLoads.Count));
        // The version's tick is the SHA-256 of the landed TickObject.
        Assert.Equal(Keys.Hex(SHA256.HashData(app.LastTick!.ToByteArray())), first.Version.Tick);
        Assert.Equal(2L, mirror.Version);   // the join, then one batch

        var again = Assert.Single(engine.Recompute(component, [new OptionRequest("", TwoSpans.Of())], new RecomputeOptions(), timeout));

        Assert.False(again.Report.Sent);
        Assert.Equal(0, again.Report.Commands);
        Assert.Equal(1, app.Submits);
        Assert.Same(first.Version, again.Version);
    }
}
