/*
 * Branch operations: ensure, submit, fetch and remove. Each takes a branch name and a timeout and
 * returns its matching done message.
 */
using Google.Protobuf;
using Belnoto.Loopback.V1;
using Belnoto.Sync.V1;

namespace Superstructure.Core;

internal interface IBranchTransport
{
    EnsureBranchDone Ensure(string branch, string parentBranch, bool fork, ByteString knownHead, TimeSpan timeout);

    SubmitToBranchDone Submit(string branch, ByteString baseTick, SubmitCommands submit,
        DefinitionRules rules, TimeSpan timeout);

    FetchVersionDone Fetch(string branch, ByteString tick, TimeSpan timeout);

    RemoveBranchDone Remove(string branch, TimeSpan timeout);
}
