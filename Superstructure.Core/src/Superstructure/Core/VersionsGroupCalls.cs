using System;
using System.Linq;
using System.Threading;
using Belnoto.Loopback.V1;
using Contract = Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>
/// The versions group's calls in backend terms — build a request, send
/// it, turn the answer back — expressed over an <see cref="IVersionsGroupTransport"/>
/// and nothing else, so the sequence is exercised with the transport faked.
/// </summary>
internal static class VersionsGroupCalls
{
    /// <summary>
    /// The verbs of the versions group: none of them streams, so each waits
    /// the call out whole.
    /// </summary>
    public static readonly TimeSpan Bound = Timeout.InfiniteTimeSpan;

    /// <summary>
    /// Fetch's bound: a fetch that finds a newer head downloads the whole
    /// missing span before it answers, so it waits as long as any other call.
    /// </summary>
    public static readonly TimeSpan FetchBound = Timeout.InfiniteTimeSpan;

    /// <summary>
    /// How recent a live model's past is taken to be without asking again.
    /// </summary>
    public static readonly TimeSpan InfoFresh = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Returns null only when the link is connected and supports both working copies and the
    /// versions group; otherwise returns the reason to report.
    /// </summary>
    private static string NotReady(Contract.ConnectionState state)
    {
        // Connection failure comes first, so its own error, or "not connected" when there is none,
        // is reported rather than the version-support message.
        if (!state.Connected) return state.Error ?? "not connected";
        if (!state.WorkingCopy || !state.VersionsGroup)
            return "this Superstructure app cannot read a model's versions for Grasshopper; update it";
        return null;
    }

    public static Contract.VersionInfoReport Info(
        IVersionsGroupTransport transport, Contract.ConnectionState state, TimeSpan timeout)
    {
        var problem = NotReady(state);
        if (problem is not null) return Contract.VersionInfoReport.Failed(problem);

        var answer = transport.VersionInfo(timeout);
        // Any non-empty error from the app fails the whole report, even if revisions came back
        // with it.
        if (answer.Error.Length > 0) return Contract.VersionInfoReport.Failed(answer.Error);

        return new Contract.VersionInfoReport(
            answer.Revisions.Select(r => new Contract.Revision(
                r.Name,
                r.Kind == RevisionKind.Milestone ? Contract.RevisionLabel.Milestone : Contract.RevisionLabel.Baseline,
                r.Version,
                Keys.Hex(r.Tick),
                r.TimeMs == 0 ? null : System.DateTimeOffset.FromUnixTimeMilliseconds((long)r.TimeMs),
                r.Author)).ToList(),
            answer.Options.Select(o => o.Name).ToList(),
            answer.Collaborators.Select(c => new Contract.Collaborator(c.Name, (int)c.Changes)).ToList(),
            answer.Source,
            answer.Unread.ToList());
    }

    public static Contract.RetrieveReport Retrieve(
        IVersionsGroupTransport transport, Contract.ConnectionState state,
        Contract.ModelVersion from, Contract.RetrieveAsk ask, TimeSpan timeout,
        System.Func<string, Google.Protobuf.ByteString, Contract.ModelVersion> make)
    {
        var problem = NotReady(state);
        if (problem is not null) return Contract.RetrieveReport.Failed(problem);

        var request = new Retrieve { Option = ask.Option ?? "" };
        if (ask.Revision is { } revision)
        {
            request.Branch = from.Branch;
            // A tick is carried as hex, so 64 characters are the 32 bytes the app expects; any
            // other length is sent as an empty tick.
            request.Tick = from.Tick.Length == 64
                ? Google.Protobuf.ByteString.CopyFrom(Keys.FromHex(from.Tick))
                : Google.Protobuf.ByteString.Empty;
            // Asking for a revision clears the option, so a revision ask always reads from the
            // caller's branch and tick rather than a named option.
            request.Option = "";
            // A step count takes precedence over revision text when both are given; a missing text
            // is sent as an empty string.
            if (revision.Steps is { } steps) { request.BySteps = true; request.StepsBack = steps; }
            else request.Revision = revision.Text ?? "";
        }

        var opened = transport.Retrieve(request, timeout);
        if (opened.Error.Length > 0) return Contract.RetrieveReport.Failed(opened.Error);
        // The tick must decode to exactly 32 bytes; any other length, like an empty branch, is
        // treated as no version named.
        if (opened.Branch.Length == 0 || opened.Tick.Length != 32)
            return Contract.RetrieveReport.Failed("the app's answer named no version");
        return new Contract.RetrieveReport(make(opened.Branch, opened.Tick), opened.Version, opened.Label);
    }
}
