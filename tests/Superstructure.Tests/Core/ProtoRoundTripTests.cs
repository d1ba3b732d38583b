/*
 * Builds protobuf messages, serialises them with ToByteArray and parses them back with the
 * message's parser. It checks that the oneof case, nested repeated fields and signed coordinates
 * survive, and that the result equals the original. One case checks that setting a second payload
 * on a Command clears the first one, both in memory and after the round trip.
 */
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Google.Protobuf;

namespace Superstructure.Tests.Core;

/// <summary>Messages built from the first commit's classes and the generated ones, through bytes and back.</summary>
public class ProtoRoundTripTests
{
    /// <summary>
    /// A 16-byte id with every byte set to b, so ids built from different bytes compare unequal.
    /// </summary>
    private static Uuid Id(byte b) => new() { Value = ByteString.CopyFrom(Enumerable.Repeat(b, 16).ToArray()) };

    [Fact]
    public void A_command_carrying_a_payload_round_trips_through_bytes()
    {
        // A surface member with one existing and one newly created vertex and a three-point
        // opening, which covers oneofs nested inside repeated fields.
        var command = new Command
        {
            Id = Id(1), ClientId = 4, Tick = 9, Sequence = 2,
            AddSurfaceMember = new AddSurfaceMember
            {
                Id = Id(2), Section = Id(3), Type = SurfaceMemberType.Slab, SpanAngle = 30,
                Vertices = { new NodeRef { Existing = Id(4) }, new NodeRef { Create = new NodeRefCreate { Id = Id(5), Coord = new IntVec3 { X = 6000, Y = -250 } } } },
                Openings = { new Opening { Outline = { new IntVec3 { X = 1000 }, new IntVec3 { X = 2000 }, new IntVec3 { Y = 1000 } } } },
            },
        };

        var back = Command.Parser.ParseFrom(command.ToByteArray());

        Assert.Equal(Command.PayloadOneofCase.AddSurfaceMember, back.PayloadCase);
        // Message equality compares every field, so this checks the whole tree and not only the
        // fields asserted after it.
        Assert.Equal(command, back);
        // A negative coordinate checks that signed integers come back unchanged.
        Assert.Equal(-250, back.AddSurfaceMember.Vertices[1].Create.Coord.Y);
        Assert.Equal(3, back.AddSurfaceMember.Openings[0].Outline.Count);
    }

    [Fact]
    public void A_later_payload_replaces_the_earlier_one()
    {
        // The payload properties of the first commit's partials and of the added one share one oneof.
        var command = new Command { AddNode = new AddNode { Id = Id(1) } };

        // Assigning AddScenario switches the oneof case, which drops AddNode.
        command.AddScenario = new AddScenario();

        Assert.Equal(Command.PayloadOneofCase.AddScenario, command.PayloadCase);
        Assert.Null(command.AddNode);
        // After the round trip, only the last payload set is on the wire.
        var back = Command.Parser.ParseFrom(command.ToByteArray());
        Assert.Equal(Command.PayloadOneofCase.AddScenario, back.PayloadCase);
        Assert.Null(back.AddNode);
    }

    [Fact]
    public void A_loopback_session_response_round_trips_through_bytes()
    {
        var node = new Node { Id = Id(7), Position = new IntVec3 { X = 1500, Z = 3000 } };
        // Join carries a snapshot that holds one node, so the check reaches a message nested three
        // levels below the response.
        var response = new SessionResponse
        {
            EnsureBranchDone = new EnsureBranchDone
            {
                RequestId = 12, Branch = "gh/option-1", ParentBranch = "main",
                Head = ByteString.CopyFrom(new byte[32]),
                Join = new Belnoto.Sync.V1.Welcome { Snapshot = new Tier1State { Nodes = { node } } },
            },
        };

        var back = SessionResponse.Parser.ParseFrom(response.ToByteArray());

        Assert.Equal(SessionResponse.MsgOneofCase.EnsureBranchDone, back.MsgCase);
        Assert.Equal(response, back);
        // The node is compared whole, so its id and its position both have to survive.
        Assert.Equal(node, back.EnsureBranchDone.Join.Snapshot.Nodes.Single());
    }
}
