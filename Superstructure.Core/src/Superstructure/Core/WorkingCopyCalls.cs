using Belnoto.Loopback.V1;

using Superstructure.Contracts;

namespace Superstructure.Core;

// The three working-copy calls' transport work, as one pure,
// testable path per call. Component classes call these rather than
// the transport directly, so the strings a user reads as alerts are
// tested here.
internal readonly record struct Fetched(string? Error, bool Changed, string Branch, string Tick);

/// <summary>
/// Every call checks readiness first and returns its error as a value, so a component can show it
/// without catching.
/// </summary>
internal static class WorkingCopyCalls
{
    /// <summary>The three working-copy calls all need the same two
    /// things: a link, and one they are told. Shared here so Pull,
    /// Save and SaveAs cannot drift apart on what "not ready" looks
    /// like. The engine keeps its own second gate on Save / SaveAs (a
    /// model opened from a real file), so this does not replace it;
    /// it tells Grasshopper about the thing Grasshopper can see.</summary>
    private static string? NotReady(ConnectionState state) =>
        !state.Connected
            ? state.Error ?? "not connected"
            : !state.WorkingCopy
                  ? "this Superstructure app is too old to open and save from Grasshopper; update it"
                  : null;

    /// <summary>The budget a call is given. There is no limit: a
    /// server pull can be slow by what the model costs, and a cut
    /// timeout left a user's alert saying the call had given up,
    /// with the model unchanged and nothing learned.</summary>
    public static readonly TimeSpan Bound = System.Threading.Timeout.InfiniteTimeSpan;

    /// <summary>Model's job: make the document show <paramref name="source"/>.
    /// What it does not show yet is opened; what it shows already is pulled,
    /// unless it cannot be pulled. Branch and Tick then describe what is shown
    /// (not Connected: the same shape as Connect failing).</summary>
    public static Fetched Latest(
        IWorkingCopyTransport transport,
        ConnectionState state,
        ModelTarget source,
        Func<ModelTarget, string?> open,
        Func<ConnectionState> stateAfter,
        TimeSpan timeout)
    {
        // Readiness comes before input checks, so a dead link is reported even when the source is
        // also blank.
        if (NotReady(state) is { } notReady)
        {
            return new Fetched(notReady, false, "", "");
        }

        if (source.IsBlank)
        {
            return new Fetched("give a file or a server model to open", false, "", "");
        }

        // What the document does not show yet is opened, not pulled.
        if (!source.IsShownBy(state))
        {
            // An open that fails leaves Branch and Tick empty, the same shape as a failed connect.
            if (open(source) is { } bad)
            {
                return new Fetched(bad, false, "", "");
            }

            // State is read again after opening, because the one passed in still describes what
            // was shown before.
            var opened = stateAfter();
            // Opening always counts as a change, since the document now shows a different model.
            return new Fetched(null, true, Main(opened), opened.PulledTick);
        }

        // A source that is shown but cannot be pulled reports the current tick and no change.
        if (!source.Pullable)
        {
            // The default file, already open: nothing to do or learn.
            return new Fetched(null, false, Main(state), state.PulledTick);
        }

        // Branch below comes from the state before the pull; the pull reports only the new tick
        // and whether it changed.
        var pull = Pull(transport, state, timeout);

        if (pull.Error is not null)
        {
            return new Fetched(pull.Error, false, "", "");
        }

        // The pulled tick replaces state.PulledTick, which still holds the value from before the
        // pull.
        return new Fetched(null, pull.Changed, Main(state), pull.Tick);
    }

    /// <summary>The branch's name, with an empty one read as "main".</summary>
    private static string Main(ConnectionState s) => s.Branch.Length > 0 ? s.Branch : "main";

    /// <summary>
    /// A Source is required here as well, because a pull needs something to read from.
    /// </summary>
    public static PullReport Pull(IWorkingCopyTransport transport, ConnectionState state, TimeSpan timeout)
    {
        if (NotReady(state) is { } notReady)
        {
            return PullReport.Failed(notReady);
        }

        if (state.Source == null)
        {
            return PullReport.Failed("there is no file or server model to read from; give Model a file or a server URL on its first input");
        }

        // The transport reports failure as a non-empty Error string rather than throwing.
        PullDone d = transport.Pull(timeout);

        // The tick comes back as bytes and is shown as hex.
        return d.Error.Length > 0
                   ? PullReport.Failed(d.Error)
                   : new PullReport(Keys.Hex(d.PulledTick), d.Changed);
    }

    public static SaveReport Save(IWorkingCopyTransport transport, ConnectionState state, ModelVersion version, string name, TimeSpan timeout)
    {
        if (NotReady(state) is { } notReady)
        {
            return SaveReport.Failed(notReady);
        }

        // A model opened from neither a file nor the server has nowhere
        // to save a version to; say so.
        if (state.Source is null)
        {
            return SaveReport.Failed("The model was not opened from a file or the server. Give a File to save it.");
        }

        // Empty tick = the branch's latest.
        var save = new SaveVersion
                   {
                       Branch = version.Branch,
                       Tick = TickBytes(version),
                       Name = name?.Trim() ?? ""
                   };
        // A missing name has been sent as an empty string, not null, since protobuf string fields
        // refuse null.
        SaveVersionDone d = transport.Save(save, timeout);

        // The saved branch is reported from the engine's reply, which can differ from the branch
        // asked for.
        return d.Error.Length > 0
                   ? SaveReport.Failed(d.Error)
                   : new SaveReport(d.SavedBranch, (int)d.Commands);
    }

    public static SaveReport SaveAs(IWorkingCopyTransport transport, ConnectionState state, ModelVersion version, string path, TimeSpan timeout)
    {
        if (NotReady(state) is { } notReady)
        {
            return SaveReport.Failed(notReady);
        }

        // A null or whitespace-only path trims to empty and is refused below.
        var trimmed = path?.Trim() ?? "";

        if (trimmed.Length == 0)
        {
            return SaveReport.Failed("name the .ssm file to write");
        }

        // A collaboration link is a destination, not a path: going through
        // Path.GetFullPath would give an ".../m/<id>.ssm" file on the
        // user's disk, and the model would never reach the server.
        var model = ModelUrl.Parse(trimmed, out var error);

        // A parsed collaboration link is sent as a server save; it never reaches the file-path
        // handling.
        if (model is not null)
        {
            SaveVersionAsDone c = transport.SaveAs(new SaveVersionAs { Branch = version.Branch, Tick = TickBytes(version), Server = true, Model = model.Model }, timeout);

            // When the engine returns no path, the model id stands in for the place saved to.
            return c.Error.Length > 0
                       ? SaveReport.Failed(c.Error)
                       : new SaveReport(c.Path.Length > 0 ? c.Path : model.Model, 0);
        }

        // Text that looks like a link but does not parse is an error, not a file name.
        if (error is not null)
        {
            return SaveReport.Failed(error);
        }

        // Absolute so the engine does not resolve against its own
        // working directory, which the user never sees.
        string full;

        try
        {
            // GetFullPath throws on malformed paths; the message is passed on to the user as text.
            full = Path.GetFullPath(trimmed);
        }
        catch (Exception e)
        {
            return SaveReport.Failed($"\"{trimmed}\" is not a file path: {e.Message}");
        }

        // For example "beam" becomes "beam.ssm"; "Beam.SSM" is kept as it is.
        if (!full.EndsWith(".ssm", StringComparison.OrdinalIgnoreCase))
        {
            full += ".ssm";
        }

        SaveVersionAsDone d = transport.SaveAs(new SaveVersionAs { Branch = version.Branch, Tick = TickBytes(version), Path = full }, timeout);

        // The engine's own path is preferred, since it may differ from the one sent.
        return d.Error.Length > 0
                   ? SaveReport.Failed(d.Error)
                   : new SaveReport(d.Path.Length > 0 ? d.Path : full, 0);
    }

    /// <summary>
    /// Only a 64-character hex tick, which is 32 bytes, is sent; any other length goes as empty,
    /// which the engine reads as the branch's latest.
    /// </summary>
    private static Google.Protobuf.ByteString TickBytes(ModelVersion version) =>
        version.Tick.Length == 64
            ? Google.Protobuf.ByteString.CopyFrom(Keys.FromHex(version.Tick))
            : Google.Protobuf.ByteString.Empty;
}
