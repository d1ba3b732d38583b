/*
 * Connects the plugin to a local app over one bidirectional gRPC stream and turns that stream into
 * calls, subscriptions and published result views. Connect reads the port, token and pid from the
 * app's port file, or launches or installs the app when there is none, then writes a hello and
 * blocks until the first welcome. After a welcome, a background reader drains the response stream:
 * answers carrying request ids complete waiters in _calls, _opens and _shows, and result pushes
 * are decoded into per-branch, per-entry BranchResults that are published on a solve's last push.
 * Subscriptions are rebuilt from the asks in _wants and the engine's versions, and each one is
 * followed by a marker fetch whose answer feeds _waits. All writes share _writeLock, and a welcome
 * or a closed stream resets the read model and fails whatever is still waiting.
 */
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using Belnoto.Loopback.V1;
using Superstructure.Contracts;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace Superstructure.Core;

/// <summary>
/// The plugin's one conversation with the app: a bidirectional gRPC stream on a
/// port and token read from the port file.
/// </summary>
public sealed class Session : ISession, IDisposable
{
    /// <summary>
    /// Both revisions go out in the hello; when a welcome reports a higher revision than Revision,
    /// AdoptWelcome adds a notice that a newer plugin exists.
    /// </summary>
    public const uint Revision = 6, OldestAppRevision = 6;
    public const uint MinAppBuild = 0;
    /// <summary>
    /// Metadata key under which the token from the port file is sent when the session call is
    /// opened.
    /// </summary>
    public const string TokenHeader = "x-belnoto-loopback-token";

    /// <summary>
    /// Guards _state and _branchTaken; State, SetState and OnInstallChanged read or write them only
    /// under it.
    /// </summary>
    private readonly object _stateLock = new();
    private ConnectionState _state = ConnectionState.Down("not connected");
    private readonly string _clientName;
    private readonly uint _clientBuild;
    private readonly VersionEngine _versions;
    private GrpcChannel? _channel;
    private AsyncDuplexStreamingCall<SessionRequest, SessionResponse>? _call;
    private Task? _reader;
    /// <summary>
    /// Pending request/answer calls keyed by an id from _nextCall. The reader completes one with
    /// its response; Abandon and the reader's teardown complete it with null.
    /// </summary>
    private readonly ConcurrentDictionary<ulong, TaskCompletionSource<SessionResponse?>> _calls = new();
    private ulong _nextCall;
    /// <summary>
    /// Both counters are incremented before use, so the first open id and the first show id are
    /// each 2. Opens, shows and calls draw ids from separate counters and are looked up in separate
    /// tables.
    /// </summary>
    private ulong _nextOpen = 1, _nextShow = 1;
    private readonly ConcurrentDictionary<ulong, TaskCompletionSource<string>> _opens = new();
    private readonly ConcurrentDictionary<ulong, TaskCompletionSource<string>> _shows = new();
    /// <summary>
    /// Replaced as a whole list by the reader on each Presence message, so a caller sees either the
    /// old list or the new one.
    /// </summary>
    private IReadOnlyList<string> _presence = Array.Empty<string>();
    /// <summary>
    /// The pid from the port file, set on each connect; it is used to grant the app foreground
    /// rights and to note a restart.
    /// </summary>
    private int _appPid;
    /// <summary>
    /// The update the app last reported; unknown until the app answers on this
    /// connection.
    /// </summary>
    private UpdateInfo _update = UpdateInfo.Unknown;
    public event Action? UpdateChanged;
    /// <summary>
    /// Waiters for the next UpdateState. The reader dequeues all of them at once, so every waiter
    /// receives the same answer, whichever request it wrote.
    /// </summary>
    private readonly ConcurrentQueue<TaskCompletionSource<UpdateInfo>> _updateWaits = new();
    /// <summary>
    /// Ids that Abandon completed with null, so that Call can tell a stopped call from one ended by
    /// the connection; Call removes the id once it has read it.
    /// </summary>
    private readonly ConcurrentDictionary<ulong, bool> _abandoned = new();
    // Everything touching _results or the published views goes under this lock.
    private readonly object _resultsLock = new();
    /// <summary>
    /// Keyed by branch, a newline, then entry, compared ordinally, so each branch holds one
    /// BranchResults per result entry.
    /// </summary>
    private readonly Dictionary<string, BranchResults> _results = new(System.StringComparer.Ordinal);
    /// <summary>
    /// Guards _wants, _subscribed, _subscribedVersions, _settled, _sentGeneration and _asksHeld.
    /// </summary>
    private readonly object _wantsLock = new();
    private readonly ResultWants _wants = new();
    /// <summary>
    /// The branch@tick list of the last subscribe written. SendSubscriptions skips an unforced send
    /// only when _subscribed is set and this key still matches.
    /// </summary>
    private string _subscribedVersions = "";
    private readonly LoadStandings _standings = new();
    /// <summary>
    /// The name the app shows for this session's definition.
    /// </summary>
    public string DefinitionName { get; set; } = "";
    /// <summary>
    /// Only one ConnectCore runs at a time; a second caller waits here and then sees the state the
    /// first one left.
    /// </summary>
    private readonly object _connectLock = new();
    /// <summary>
    /// Every write to the request stream goes through Write under this lock, because a gRPC request
    /// stream takes one write at a time.
    /// </summary>
    private readonly object _writeLock = new();
    /// <summary>
    /// Numbers each written subscribe as a generation and resolves the ResultsReady and
    /// StandingReady tasks as marker acknowledgements and publications arrive.
    /// </summary>
    private readonly ResultWaits _waits = new();
    internal IReadOnlyList<RecomputeTiming> LastTimings => _versions.LastTimings;
    /// <summary>
    /// Makes SendSubscriptions one at a time, so generations are taken and written in the same
    /// order.
    /// </summary>
    private readonly object _subscribeLock = new();
    private readonly object _infoLock = new();
    /// <summary>
    /// Makes Recompute and RemoveBranches take turns on the version engine.
    /// </summary>
    private readonly object _recomputeLock = new();
    /// <summary>
    /// Surface pieces by id, shared across every branch's results; a mesh push prunes the ones no
    /// BranchResults lists any more.
    /// </summary>
    private readonly Dictionary<ulong, ResultDecoding.SurfacePiece> _pieces = new();
    /// <summary>
    /// Per-branch push timing, filled only when Timing.On; read through PushClockOf under
    /// _resultsLock.
    /// </summary>
    private readonly Dictionary<string, PushClock> _pushClocks = new(System.StringComparer.Ordinal);
    /// <summary>
    /// The last version MainAt built, reused while branch, tick, source and settings all match.
    /// </summary>
    private ModelVersion? _main;
    /// <summary>
    /// The last VersionInfo task and when it started; guarded by _infoLock.
    /// </summary>
    private (DateTime At, Task<VersionInfoReport> Task)? _info;
    /// <summary>
    /// Stopwatch timestamp of the last subscribe write, set only when Timing.On.
    /// </summary>
    internal long SubscribedAt;

    public Guid Namespace { get; }
    public ConnectionState State { get { lock (_stateLock) return Stamped(_state); } }

    private bool _branchTaken;
    /// <summary>
    /// Once this session or the engine has taken a branch, every state handed out carries
    /// BranchTaken; nothing in this class resets _branchTaken to false.
    /// </summary>
    private ConnectionState Stamped(ConnectionState s) =>
        (_branchTaken || _versions.BranchTaken) && !s.BranchTaken ? s with { BranchTaken = true } : s;

    /// <summary>A solve's results were published.</summary>
    public event Action? ResultsArrived;
    /// <summary>The app's raw per-branch pushes, as they arrive.</summary>
    public event Action<ResultsPush>? PushArrived;

    /// <summary>The reader's stream ended.</summary>
    public event Action? Disconnected;

    /// <summary>A second welcome arrived: what the app shows changed.</summary>
    public event Action? ModelChanged;

    /// <summary>
    /// Adding or removing a handler goes straight to the version engine's Sequenced event; the
    /// session keeps no list of its own.
    /// </summary>
    public event Action<string, string, int>? BatchSequenced
    {
        add => _versions.Sequenced += value;
        remove => _versions.Sequenced -= value;
    }

    public Session(Guid ns, string clientName, uint clientBuild)
        : this(ns, clientName, clientBuild, null) { }

    /// <summary>
    /// Per-document app handle when a document is given, otherwise the shared windowed one; it
    /// supplies the port file, launching and restart notes.
    /// </summary>
    readonly AppHandle _app;
    private readonly DocumentIdentity? _document;
    /// <summary>
    /// True once a subscribe for the current asks and versions has been written; any change to the
    /// asks clears it.
    /// </summary>
    private bool _subscribed;
    /// <summary>
    /// Counts the launches this session has started; Reach compares it to stop relaunching on later
    /// retries.
    /// </summary>
    private int _launches;
    /// <summary>
    /// Set by TellSettled and cleared by every Want; while set, each subscribe written is followed
    /// by a Settled message for its generation.
    /// </summary>
    private bool _settled;
    /// <summary>
    /// Generation of the last subscribe written; TellSettled sends it when the subscription is
    /// current.
    /// </summary>
    private long _sentGeneration;
    /// <summary>
    /// Depth of nested HoldAsks; while it is above zero, Want records asks but writes no subscribe.
    /// </summary>
    private int _asksHeld;

    /// <summary>
    /// A marker request's id sits far above any generation, so its
    /// acknowledgement is never mistaken for another call's answer.
    /// </summary>
    const ulong MarkerBase = 1UL << 62;

    /// <summary>When this plugin last asked the app about its updates; zero until
    /// the first ask.</summary>
    long _updaterAskedAt;

    /// <summary>
    /// The engine gets a Transport over this session for its branch calls. The LaunchSettled
    /// handler added here is removed in Dispose.
    /// </summary>
    public Session(Guid ns, string clientName, uint clientBuild, DocumentIdentity? document)
    {
        Namespace = ns;
        _clientName = clientName;
        _clientBuild = clientBuild;
        _versions = new VersionEngine(ns, new Transport(this), this, Tables);
        _document = document;
        _app = document != null ? DocumentApps.For(document.Namespace) : AppHandle.Windowed;
        _app.LaunchSettled += OnAppStarted;
    }

    /// <summary>
    /// Handed to the engine and to RowsAt as a delegate; each call reads the app's property tables
    /// with a 10-second wait.
    /// </summary>
    private PropertyTables Tables() => AppTables.Tables(_app, TimeSpan.FromSeconds(10));

    public string PortFilePath => _app.PortFilePath;

    void OnAppStarted() => AppStarted?.Invoke();
    public event Action? AppStarted;

    /// <summary>
    /// Returns the current state at once when already connected. Otherwise it runs ConnectCore
    /// under _connectLock and turns any exception into a Down state, closing the half-open call.
    /// For example, an RpcException with status Unavailable and detail "x" yields "Unavailable: x".
    /// </summary>
    public ConnectionState Connect(TimeSpan timeout, bool mayLaunch = true)
    {
        lock (_connectLock)
        {
            lock (_stateLock)
                if (_state.Connected) return Stamped(_state);
            try { return ConnectCore(timeout, mayLaunch); }
            catch (Exception ex)
            {
                var why = ex is RpcException r ? $"{r.StatusCode}: {r.Status.Detail}" : ex.Message;
                var s = SetState(ConnectionState.Down(why));
                CloseCall();
                return s;
            }
        }
    }

    /// <summary>Asynchronous: retries until connected, no longer on its way, or
    /// cancelled.</summary>
    public Task<ConnectionState> Reach(CancellationToken cancel, bool mayLaunch = true)
        => Task.Run(async () =>
        {
            // Launch at most once per call, not once per retry.
            var launchesBefore = Volatile.Read(ref _launches);
            // Each round may block in Connect for up to 30 s of handshake. It launches only while
            // _launches is unchanged since the call began, and repeats every 100 ms while the
            // state is on its way (Coming). Any other failure, success or cancellation ends the
            // loop.
            while (true)
            {
                var s = Connect(TimeSpan.FromSeconds(30),
                    mayLaunch && Volatile.Read(ref _launches) == launchesBefore);
                if (s.Connected || !s.OnItsWay || cancel.IsCancellationRequested) return s;
                // Cancellation during the pause returns whatever State holds then, not the last
                // attempt's result.
                try { await Task.Delay(100, cancel).ConfigureAwait(false); }
                catch (OperationCanceledException) { return State; }
            }
        });

    public static string InstallPath => AppPlatform.Current.AppPath;

    public static string? InstalledApp
        => AppPlatform.Current.InstalledApp(System.IO.File.Exists);

    /// <summary>
    /// True when an executable override is set or an installed app is found on disk.
    /// </summary>
    internal static bool AppInstalled() => AppHandle.ExeOverride != null || InstalledApp != null;

    /// <summary>
    /// A dev build (client build 0) or disabled update checks end in a Down state with a reason.
    /// Otherwise the installer is watched, so OnInstallChanged refreshes the state, and the current
    /// install state is returned.
    /// </summary>
    ConnectionState NotInstalled()
    {
        if (_clientBuild == 0)
            return SetState(ConnectionState.Down(
                "the Superstructure app is not installed for this user; this is a dev build " +
                "of the plugin, so install or start the app yourself"));
        if (UpdateFeed.Disabled)
            return SetState(ConnectionState.Down(
                "the Superstructure app is not installed for this user, and " +
                "BELNOTO_NO_UPDATE_CHECK stops the plugin from installing it"));
        AppInstall.Shared.Watch(OnInstallChanged);
        return SetState(InstallState());
    }

    /// <summary>
    /// Coming when the first-install rule reports no failure text right now, otherwise Down with
    /// that text.
    /// </summary>
    static ConnectionState InstallState()
    {
        var failure = FirstInstallText.Component(FirstInstallRule.Now);
        return failure == null
            ? ConnectionState.Coming("Superstructure is installed; starting it")
            : ConnectionState.Down(failure);
    }

    /// <summary>
    /// Leaves a connected state untouched. When the installer reports that the app is not running,
    /// the handle's launch clock is reset; UpdateChanged is raised either way so listeners read the
    /// new state.
    /// </summary>
    void OnInstallChanged()
    {
        var status = AppInstall.Shared.Now;
        lock (_stateLock)
        {
            if (_state.Connected) return;
            _state = InstallState();
        }
        if (!status.Running)
            _app.ResetLaunchClock();
        UpdateChanged?.Invoke();
    }

    /// <summary>
    /// A platform fault returns its text at once. Otherwise the locked install runs through
    /// LoadInstall.Exclusive, with AppInstalled as its check and waiting messages reported with
    /// progress -1. A null result means success, as in InstallFromFeedLocked.
    /// </summary>
    internal static string? InstallFromFeed(AppInstall.Report report)
    {
        var platform = AppPlatform.Current;
        if (platform.Unavailable is { } fault) return fault;
        return LoadInstall.Exclusive(LoadInstall.LockPath, LoadInstall.Patience,
            TimeSpan.FromSeconds(2), AppInstalled,
            s => report(s, -1, false), () => InstallFromFeedLocked(AppPlatform.Current, report));
    }

    /// <summary>
    /// Fetches the manifest for the platform's channel, checked against the feed's public key. It
    /// downloads either the zip bundle or the installer with its SHA-256, unpacks or runs it,
    /// deletes the download and confirms that the app file now exists. Each failure returns its
    /// reason at once.
    /// </summary>
    static string? InstallFromFeedLocked(AppPlatform platform, AppInstall.Report report)
    {
        using var http = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromMinutes(15) };
        var baseUrl = UpdateFeed.BaseUrl;
        var manifest = UpdateFeed.Fetch(http, baseUrl, platform.ManifestName,
            UpdateFeed.PublicKeyPem, platform.Channel, out var why);
        if (manifest is null) return why;
        // The platform's install step picks the payload; a bundle platform needs no installer in
        // the manifest.
        bool bundle = platform.Install == AppPlatform.Step.UnpackAppBundle;
        if (!bundle && !manifest.HasInstaller) return "the newest build (" + manifest.Release + ") has no installer";
        report($"downloading {manifest.Release}", -1, false);
        var reported = -1;
        var installer = UpdateFeed.Download(http, baseUrl,
            bundle ? manifest.ZipName : manifest.InstallerName,
            bundle ? manifest.ZipSha256 : manifest.InstallerSha256,
            Path.Combine(Path.GetTempPath(), "Superstructure"), p =>
            {
                // A report goes out only when the whole percent changes, and the text rounds down
                // to tens. For example p = 0.437 gives hundredth 43 and the text "40 %", while the
                // raw p is passed on.
                var hundredth = (int)(p * 100);
                if (hundredth != reported)
                {
                    reported = hundredth;
                    report($"downloading {manifest.Release}, {hundredth / 10 * 10} %", p, false);
                }
            }, out why);
        if (installer is null) return why;
        if (bundle)
        {
            report("unpacking " + manifest.Release, -1, true);
            why = UpdateFeed.UnpackAppBundle(installer, platform.InstallRoot, UpdateFeed.Ditto);
        }
        else
        {
            report("running the installer for " + manifest.Release, -1, true);
            why = UpdateFeed.RunInstaller(installer, UpdateFeed.InstallerLogPath(DateTime.Now));
        }
        // The download is removed whatever the outcome, and a failed delete is ignored.
        try { File.Delete(installer); } catch { }
        // A step that reports success but leaves no app at AppPath still fails, naming the path.
        if (why == null && !File.Exists(platform.AppPath))
            why = $"the {(bundle ? "unpack" : "installer")} finished, but {platform.AppPath} is not there";
        return why;
    }

    /// <summary>
    /// Any earlier call is closed first, so a reconnect never leaves two streams open. A document
    /// session must win its claim on the app handle before anything else happens.
    /// </summary>
    ConnectionState ConnectCore(TimeSpan timeout, bool mayLaunch)
    {
        CloseCall();
        if (_document is { } claimed)
            if (DocumentApps.Claim(_app, claimed) is { } refusal)
                return SetState(ConnectionState.Down(refusal));

        // The pid in the port file, when readable, lets AwaitingRestart recognise an app already
        // noted as restarting into an update.
        var fromFile = _app.LivePortFile();
        string? exe;
        int? announcedPid = fromFile is { } file && file.TryGetProperty("pid", out var pidElement)
            && pidElement.TryGetInt32(out var announced) ? announced : null;
        if (_app.AwaitingRestart(announcedPid, Environment.TickCount64))
            return SetState(ConnectionState.Coming("Superstructure is updating itself"));
        // No port file: an app still launching reads as Coming. Otherwise the executable is found
        // and checked for age, then launched when allowed.
        if (fromFile == null)
        {
            if (_app.Launching)
                return SetState(ConnectionState.Coming("starting the Superstructure app"));
            exe = _app.ExeToStart();
            if (mayLaunch && exe is null) return NotInstalled();
            if (exe is { } installedExe && _app.TooOld(installedExe) is { } old)
                return SetState(ConnectionState.Down(old));
            if (mayLaunch && exe != null)
                if (_app.Launch(exe, TimeSpan.FromSeconds(60), _document?.FilePath ?? ""))
                { Interlocked.Increment(ref _launches);
                  return SetState(AppInstall.Shared.Now.Finished && _app.StartFailed
                      ? ConnectionState.Down(
                          "Superstructure is installed; restart Rhino if it still does not start.")
                      : ConnectionState.Coming("starting the Superstructure app")); }
            // The reason depends on whether an executable exists, whether launching was allowed
            // and whether a finished install failed to start.
            var why = exe != null
                ? (mayLaunch && AppInstall.Shared.Now is { Finished: true } && _app.StartFailed
                    ? "Superstructure is installed; restart Rhino if it still does not start."
                    : mayLaunch
                        ? "the Superstructure app is not running and did not start"
                        : "the Superstructure app is not running; the next recompute starts it")
                : "the Superstructure app is not running and is not installed for this user";
            return SetState(ConnectionState.Down(why));
        }
        // A port file without port, token or pid throws from GetProperty; Connect catches that and
        // reports Down.
        var root = fromFile.GetValueOrDefault();
        var port = root.GetProperty("port").GetInt32();
        var token = root.GetProperty("token").GetString() ?? "";
        _appPid = root.GetProperty("pid").GetInt32();
        // The app bounds a decoded message at 64 MiB; the client's receive limit
        // matches it instead of the 4 MB gRPC default.
        _channel = GrpcChannel.ForAddress($"http://127.0.0.1:{port}", new()
        {
            MaxReceiveMessageSize = 67108864,
        });
        var client = new LoopbackService.LoopbackServiceClient(_channel);
        var headers = new Metadata { { TokenHeader, token } };
        // The token rides as call metadata, and the hello is the first message written on the new
        // stream.
        _call = client.Session(headers);
        var call = _call;
        Write(call, new SessionRequest { Hello = new LoopbackHello { ClientName = _clientName, ClientBuild = _clientBuild,
            LoopbackRevision = Revision, OldestAppRevision = OldestAppRevision,
            Definition = DefinitionName,
            DefinitionNamespace = Namespace.ToString("D") ,
            Versions = true, } });

        // The first response must arrive within the timeout; when it does not, the cancelled wait
        // throws, and Connect turns that into a Down state.
        using var handshake = new CancellationTokenSource(timeout);
        if (!_call.ResponseStream.MoveNext(handshake.Token).GetAwaiter().GetResult())
            return SetState(ConnectionState.Down("the app closed the session before answering"));
        var first = _call.ResponseStream.Current;
        // Only a welcome is accepted as the first message; a refusal or anything else ends in a
        // Down state carrying the reason or the message kind.
        if (first.MsgCase == SessionResponse.MsgOneofCase.Refused)
        {
            return SetState(ConnectionState.Down($"refused: {first.Refused.Reason}"));
        }
        if (first.MsgCase != SessionResponse.MsgOneofCase.Welcome)
            return SetState(ConnectionState.Down($"unexpected first message {first.MsgCase}"));

        var state = AdoptWelcome(first.Welcome);
        if (!state.Connected) { CloseCall(); return state; }
        // A fresh connection: the update reported on the previous one is
        // forgotten and the live subscription restored.
        _update = UpdateInfo.Unknown;
        lock (_wantsLock) _subscribed = false;
        SendSubscriptions();
        // The reader is bound to this call object, so it keeps draining that stream even after
        // _call is later replaced.
        _reader = Task.Run(() => ReadLoop(_call));
        // Asks the app for its update state right away; the reader stores the answer in _update.
        AskUpdater();
        return state;
    }

    /// <summary>Adopts a welcome, the first one or a later one on the same
    /// stream: the read model is reset and the state rebuilt from it.</summary>
    private ConnectionState AdoptWelcome(LoopbackWelcome w)
    {
        // The engine is reset, results and standings are cleared, and every outstanding wait ends
        // with a model-changed reason. _subscribed is cleared so the next SendSubscriptions writes
        // a full subscribe.
        SupportPresets.Learn(w.SupportPresets);
        _versions.Reset();
        lock (_resultsLock)
        {
            _results.Clear();
            _standings.Clear();
        }
        _waits.Ended("the app's model changed while it solved");
        lock (_wantsLock) _subscribed = false;
        // Example: a welcome with loopback revision 7 against Revision 6 sets this notice; a
        // welcome with revision 6 or lower sets none.
        var nudge = w.LoopbackRevision > Revision
            ? $"A newer plugin is available: the app speaks loopback revision " +
              $"{w.LoopbackRevision}, this plugin revision {Revision}."
            : null;
        // PulledTick is hex text when the app sends bytes, otherwise empty.
        return SetState(new ConnectionState(Connected: true,
            AppRelease: w.AppRelease, AppBuild: w.AppBuild, Branch: w.Branch,
            Shared: w.Shared, Error: null, Notice: nudge)
        {
            Model = w.Model, Endpoint = w.Endpoint, FilePath = w.FilePath, Target = w.Target,
            BranchPerDefinition = w.GrasshopperBranches, Versions = w.Versions,
            WorkingCopy = w.WorkingCopy, VersionsGroup = w.VersionsGroup,
            Source = SourceOf(w), PulledTick = w.PulledTick.Length > 0 ? Keys.Hex(w.PulledTick) : "",
            AppUnits = UnitsOf(w),
        });
    }

    /// <summary>The app's display units; null when the app sends none.</summary>
    internal static SettingsSpec? UnitsOf(LoopbackWelcome w)
        => w.DisplayUnits is { } u ? SettingsSpec.FromApp(u.Length, u.Force, u.Moment,
            u.Stress, u.Displacement, u.SectionLength) : null;

    /// <summary>What the app's working copy was taken from, when it is one.</summary>
    internal static ModelTarget? SourceOf(LoopbackWelcome w)
    {
        // A shared source becomes a shared-model target, a local source path becomes a file
        // target, and a working copy with neither yields null.
        if (!w.WorkingCopy) return null;
        if (w.SourceShared)
            return ModelTarget.SharedModel(Nil(w.SourceModel), Nil(w.SourceBranch),
                Nil(w.SourceEndpoint));
        if (w.SourcePath.Length > 0)
            return new ModelTarget(w.SourcePath, false, null, null, Nil(w.SourceBranch));
        return null;
    }

    // A protocol text field reads empty where it names nothing.
    internal static string? Nil(string s) => s.Length <= 0 ? null : s;

    /// <summary>
    /// Any state naming a target marks a branch as taken for the rest of the session's life.
    /// </summary>
    private ConnectionState SetState(ConnectionState s)
    {
        lock (_stateLock)
        {
            if (s.Target.Length > 0) _branchTaken = true;
            _state = s;
            return Stamped(s);
        }
    }

    /// <summary>
    /// Errors from disposing are swallowed so teardown completes. Disposing the call ends the
    /// reader's MoveNext, usually as a Cancelled RpcException.
    /// </summary>
    private void CloseCall()
    {
        try { _call?.Dispose(); } catch { }
        try { _channel?.Dispose(); } catch { }
        _call = null; _channel = null;
    }

    /// <summary>
    /// Blocks the caller until the write completes; a failed write throws to the caller.
    /// </summary>
    private void Write(AsyncDuplexStreamingCall<SessionRequest, SessionResponse> call, SessionRequest request)
    {
        lock (_writeLock) call.RequestStream.WriteAsync(request).GetAwaiter().GetResult();
    }

    /// <summary>Ask a branch's results on behalf of an asker.</summary>
    public void Want(ModelVersion version, ResultWant want, Guid asker, string? quantity = null,
        IReadOnlyList<string>? members = null, ResultCaseAsk? chosen = null)
    {
        // A version belonging to another session is forwarded to that session. Here, a changed ask
        // clears _subscribed and any ask clears _settled; a subscribe is written only when nothing
        // is held by HoldAsks.
        if (version.Session != (ISession)this) { version.Session.Want(version, want, asker, quantity, members, chosen); return; }

        bool send;
        lock (_wantsLock)
        {
            if (_wants.Ask(version.Branch, want, asker, quantity, members, chosen))
                _subscribed = false;
            send = !_subscribed && _asksHeld == 0;
            _settled = false;
        }
        if (send) SendSubscriptions();
    }

    /// <summary>
    /// When the subscription is current, Settled goes out now with the last generation. Otherwise
    /// the next SendSubscriptions writes it after its subscribe, because _settled stays true.
    /// </summary>
    public void TellSettled()
    {
        long generation;
        lock (_wantsLock)
        {
            _settled = true;
            if (!_subscribed) return;
            generation = _sentGeneration;
        }
        WriteSettled(generation);
    }

    private void WriteSettled(long generation)
    {
        var call = _call;
        // Nothing is sent without a live call and connection, or for a generation of zero or
        // below.
        if (call is null || !State.Connected || generation <= 0) return;
        try { Write(call, new SessionRequest { Settled = new Settled { Generation = (ulong)generation } }); }
        catch { }
    }

    /// <summary>One recompute's edits go out as one subscribe.</summary>
    public void HoldAsks() { lock (_wantsLock) _asksHeld++; }
    /// <summary>
    /// Never lets the count fall below zero. Example: Hold, Hold, Want, SendAsks leaves one hold
    /// and writes nothing; a second SendAsks reaches zero and writes the subscribe.
    /// </summary>
    public void SendAsks()
    {
        bool send;
        lock (_wantsLock) { if (_asksHeld > 0) _asksHeld--; send = _asksHeld == 0 && !_subscribed; }
        if (send) SendSubscriptions();
    }

    public void BeginAsks(Guid asker) { lock (_wantsLock) _wants.Begin(asker); }

    /// <summary>
    /// The ended entries' results are removed, and the subscribe is re-sent on the thread pool only
    /// when something actually ended.
    /// </summary>
    public void EndAsks(Guid asker)
    {
        List<(string branch, string entry)> ended;
        bool send;
        lock (_wantsLock)
        {
            ended = _wants.End(asker);
            if (ended.Count > 0) _subscribed = false;
            send = !_subscribed;
        }
        if (ended.Count == 0) return;
        lock (_resultsLock)
            foreach (var (branch, entry) in ended)
                _results.Remove(branch + "\n" + entry);
        if (send) Task.Run(() => SendSubscriptions());
    }

    /// <summary>An asker that no longer exists: its asks and its results go.</summary>
    public void Release(Guid asker)
    {
        // Result keys whose entry belongs to the asker are removed; the loop variable holds the
        // whole branch-and-entry key.
        bool send;
        lock (_wantsLock)
        {
            if (_wants.Release(asker)) _subscribed = false;
            send = !_subscribed;
        }
        lock (_resultsLock)
            foreach (var branch in _results.Where(kv => ResultWants.AskerOf(kv.Value.Entry) == asker)
                .Select(kv => kv.Key).ToList())
                _results.Remove(branch);
        if (send) Task.Run(() => SendSubscriptions());
    }

    /// <summary>Send the subscribe for every version this session holds, followed
    /// by a marker fetch whose answer acknowledges it.</summary>
    private void SendSubscriptions(bool force = false)
    {
        lock (_subscribeLock)
        {
        var call = _call;
        // Without a live connection nothing is written and _subscribed keeps its value.
        if (call is null || !State.Connected) return;
        var versions = _versions.Versions;
        // Example key: "main@ab12,opt1@cd34". Any new version or new tick changes it and forces a
        // fresh subscribe.
        var versionsKey = string.Join(",", versions.Select(v => v.Branch + "@" + v.Tick));
        Subscribe subscribe;
        Dictionary<string, (string tick, IReadOnlyDictionary<Guid, string> carrier)> watched = new(StringComparer.Ordinal);
        lock (_wantsLock)
        {
            // A forced send from OnMarker goes out even when the asks and versions have not
            // changed.
            if (!force && _subscribed && versionsKey == _subscribedVersions) return;
            subscribe = new Subscribe();
            foreach (var v in versions)
            {
                var branch = v.Branch;
                var tick = ByteString.CopyFrom(Keys.FromHex(v.Tick));
                foreach (var s in _wants.For(branch))
                {
                    // The subscription objects returned by For are given this version's branch and
                    // tick before being added.
                    s.Branch = branch; s.Tick = tick; subscribe.Subscriptions.Add(s);
                }
                // Records for _waits, per branch, the tick and the signatures of what was asked,
                // so a later publication can be matched to this generation.
                watched[branch] = (v.Tick, _wants.Signatures(branch));
            }
            _subscribed = true;
            _subscribedVersions = versionsKey;
        }
        var generation = _waits.Written(watched);
        subscribe.Generation = (ulong)generation;
        bool settled;
        lock (_wantsLock) { _sentGeneration = generation; settled = _settled; }
        try
        {
            Write(call, new SessionRequest { Subscribe = subscribe });
            if (Timing.On) SubscribedAt = System.Diagnostics.Stopwatch.GetTimestamp();
            // Example: generation 7 gives request id 2^62 + 7; the reader sends every FetchDone id
            // at or above MarkerBase to OnMarker.
            Write(call, new SessionRequest { Fetch = new Fetch { RequestId = MarkerBase + (ulong)generation,
                What = new Subscription { Branch = "marker", Family = ResultFamily.Cases } } });
            if (settled) WriteSettled(generation);
        }
        catch
        {
            // A failed write marks the subscription as unsent, so the next Want, SendAsks or
            // ResultsReady writes it again.
            lock (_wantsLock) _subscribed = false;
        }
        }
    }

    /// <summary>The answer to a marker request: when the waits ask for it, the
    /// subscriptions are sent again.</summary>
    void OnMarker(ulong id)
    {
        // Subtracting MarkerBase recovers the generation. When _waits asks for it, a forced resend
        // runs on the thread pool so the reader keeps reading.
        if (_waits.Acked((long)id - (long)MarkerBase))
            Task.Run(() => SendSubscriptions(true));
    }

    /// <summary>
    /// Writes any pending subscribe first, then waits for this branch and tick to be published.
    /// When the session is down, the task completes at once with the error text.
    /// </summary>
    public Task<string?> ResultsReady(ModelVersion version)
    {
        if (version.Session != (ISession)this) return ((Session)version.Session).ResultsReady(version);
        if (!State.Connected) return Task.FromResult<string?>(State.Error ?? "the app is not connected");
        SendSubscriptions();
        return _waits.Wait(version.Branch, version.Tick, null);
    }

    /// <summary>
    /// The same as the version-only overload, but the wait is tied to one asker's entry.
    /// </summary>
    public Task<string?> ResultsReady(ModelVersion version, Guid asker)
    {
        if (version.Session != (ISession)this) return version.Session.ResultsReady(version, asker);
        if (!State.Connected) return Task.FromResult<string?>(State.Error ?? "the app is not connected");
        SendSubscriptions();
        return _waits.Wait(version.Branch, version.Tick, asker);
    }

    /// <summary>
    /// Waits for a load standing of this branch and tick through the same subscription and _waits.
    /// </summary>
    public Task<string?> StandingReady(ModelVersion version)
    {
        if (version.Session != (ISession)this) return version.Session.StandingReady(version);
        if (!State.Connected) return Task.FromResult<string?>(State.Error ?? "the app is not connected");
        SendSubscriptions();
        return _standings.Ready(_waits, version.Branch, version.Tick);
    }

    /// <summary>
    /// The only reader of this call's stream. Every message is handled on this task in arrival
    /// order, and the teardown after the loop runs once the stream ends for any reason.
    /// </summary>
    private async Task ReadLoop(AsyncDuplexStreamingCall<SessionRequest, SessionResponse> call)
    {
        string why = "the app closed the session";
        try
        {
            while (await call.ResponseStream.MoveNext(System.Threading.CancellationToken.None).ConfigureAwait(false))
            {
                var msg = call.ResponseStream.Current;
                switch (msg.MsgCase)
                {
                    case SessionResponse.MsgOneofCase.Push:
                        // Answers to requests also arrive as pushes, but OnPush ignores those with
                        // a request id.
                        OnPush(msg.Push);
                        break;
                    case SessionResponse.MsgOneofCase.Welcome:
                        // A second welcome on this stream: what the app shows changed.
                        AdoptWelcome(msg.Welcome);
                        ModelChanged?.Invoke();
                        break;
                    case SessionResponse.MsgOneofCase.EnsureBranchDone:
                        // Every request/answer kind is resolved through Answered by its request
                        // id.
                        Answered(msg.EnsureBranchDone.RequestId, msg);
                        break;
                    case SessionResponse.MsgOneofCase.SubmitToBranchDone:
                        Answered(msg.SubmitToBranchDone.RequestId, msg);
                        break;
                    case SessionResponse.MsgOneofCase.FetchVersionDone:
                        Answered(msg.FetchVersionDone.RequestId, msg);
                        break;
                    case SessionResponse.MsgOneofCase.RemoveBranchDone:
                        Answered(msg.RemoveBranchDone.RequestId, msg);
                        break;
                    case SessionResponse.MsgOneofCase.PullDone:
                        Answered(msg.PullDone.RequestId, msg);
                        break;
                    case SessionResponse.MsgOneofCase.SaveVersionDone:
                        Answered(msg.SaveVersionDone.RequestId, msg);
                        break;
                    case SessionResponse.MsgOneofCase.SaveVersionAsDone:
                        Answered(msg.SaveVersionAsDone.RequestId, msg);
                        break;
                    case SessionResponse.MsgOneofCase.VersionInfoDone:
                        Answered(msg.VersionInfoDone.RequestId, msg);
                        break;
                    case SessionResponse.MsgOneofCase.RetrieveDone:
                        Answered(msg.RetrieveDone.RequestId, msg);
                        break;
                    // A load standing told by the app is stored for StandingReady and Standing.
                    case SessionResponse.MsgOneofCase.VersionLoadStanding:
                        _standings.Told(msg.VersionLoadStanding);
                        break;
                    case SessionResponse.MsgOneofCase.VersionNotSolved:
                        // The app could not solve this branch and tick; the waits for it fail with
                        // the app's reason.
                        var refusal = msg.VersionNotSolved;
                        _waits.Failed(refusal.Branch, Keys.Hex(refusal.TickHash), refusal.Reason);
                        break;
                    case SessionResponse.MsgOneofCase.FetchDone:
                        // Only marker answers are handled; other fetch answers are dropped here.
                        if (msg.FetchDone.RequestId >= MarkerBase) OnMarker(msg.FetchDone.RequestId);
                        break;
                    case SessionResponse.MsgOneofCase.OpenDone:
                        // An open or show resolves with the app's error text; OpenModel and
                        // ShowWindow read empty text as success.
                        if (_opens.TryRemove(msg.OpenDone.RequestId, out var opened)) opened.TrySetResult(msg.OpenDone.Error);
                        break;
                    case SessionResponse.MsgOneofCase.ShowWindowDone:
                        if (_shows.TryRemove(msg.ShowWindowDone.RequestId, out var shown)) shown.TrySetResult(msg.ShowWindowDone.Error);
                        break;
                    case SessionResponse.MsgOneofCase.Presence:
                        _presence = msg.Presence.Names.ToList();
                        PresenceChanged?.Invoke();
                        break;
                    case SessionResponse.MsgOneofCase.UpdateState:
                        _update = Decode(msg.UpdateState);
                        // A restarting answer: note it so a reconnect in the
                        // meantime reads Coming instead of a down app.
                        if (_update.Restarting)
                            _app.NoteRestarting(_appPid, Environment.TickCount64);
                        while (_updateWaits.TryDequeue(out var waiting)) waiting.TrySetResult(_update);
                        UpdateChanged?.Invoke();
                        break;
                }
            }
        }
        catch (RpcException ex) when (ex.StatusCode == StatusCode.Cancelled) { }
        catch (Exception ex) { why = ex.Message; }

        // TryRemove before completing, so a waiter that Abandon or a timeout already removed is
        // not completed twice; calls resolve with null, which Call reports as the session's end.
        foreach (var (id, tcs) in _calls)
            if (_calls.TryRemove(id, out _)) tcs.TrySetResult(null);
        foreach (var (id, tcs) in _opens)
            if (_opens.TryRemove(id, out _)) tcs.TrySetResult("the session ended before the app answered");
        foreach (var (id, tcs) in _shows)
            if (_shows.TryRemove(id, out _)) tcs.TrySetResult("the session ended before the app answered");
        // Update waits resolve with what the app last reported.
        while (_updateWaits.TryDequeue(out var updateWait)) updateWait.TrySetResult(_update);
        // A pending restart into an update replaces the reason, so the state tells the user the
        // app will come back.
        SetState(ConnectionState.Down(_update.Restarting
            ? "the app is restarting into the update; the next recompute reconnects"
            : why));
        // Outstanding result waits fail with the reason, standings are cleared, and Disconnected
        // is raised last, after the state already reads Down.
        _waits.Ended($"the app closed the session: {why}");
        _standings.Clear();
        Disconnected?.Invoke();
    }

    /// <summary>
    /// An id no longer in _calls, such as one that timed out or was abandoned, is dropped silently.
    /// </summary>
    private void Answered(ulong id, SessionResponse m)
    {
        if (_calls.TryRemove(id, out var tcs)) tcs.TrySetResult(m);
    }

    // --- App updates -------------------------------------------------------
    public UpdateInfo Update => _update;

    /// <summary>
    /// Maps the app's stage onto UpdateStage; any value not listed becomes Unknown.
    /// </summary>
    static UpdateInfo Decode(UpdateState u) => new(u.State switch
    {
        UpdateState.Types.State.Disabled => UpdateStage.Disabled,
        UpdateState.Types.State.Checking => UpdateStage.Checking,
        UpdateState.Types.State.UpToDate => UpdateStage.UpToDate,
        UpdateState.Types.State.Downloading => UpdateStage.Downloading,
        UpdateState.Types.State.Staged => UpdateStage.Staged,
        UpdateState.Types.State.Failed => UpdateStage.Failed,
        _ => UpdateStage.Unknown,
    }, u.AvailableBuild, u.Release, u.SyncBlocked, u.DownloadProgress, u.Detail, u.Restarting);

    /// <summary>
    /// Connects first (launching if needed) and enqueues the waiter before writing, so an answer
    /// cannot arrive unseen. Failure, write error or timeout returns the last known _update with
    /// the error set.
    /// </summary>
    private UpdateInfo UpdateCall(SessionRequest request, TimeSpan timeout, out string? error)
    {
        error = null;
        var state = Connect(TimeSpan.FromSeconds(5));
        if (!state.Connected)
        { error = state.Error ?? "not connected"; return _update; }
        var call = _call;
        if (call == null) { error = "not connected"; return _update; }

        var waiting = new TaskCompletionSource<UpdateInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
        _updateWaits.Enqueue(waiting);
        try { Write(call, request); }
        catch (Exception ex) { error = ex.Message; return _update; }

        if (!waiting.Task.Wait(timeout)) { error = $"no answer from the app within {timeout.TotalSeconds:0.#} s"; return _update; }
        return waiting.Task.Result;
    }

    /// <summary>A failed exchange is reported as a Failed stage carrying the
    /// reason.</summary>
    public UpdateInfo CheckForUpdate(TimeSpan timeout)
    {
        var info = UpdateCall(new SessionRequest { UpdateCheck = new UpdateCheck() }, timeout, out var error);
        return error == null ? info : info with { Stage = UpdateStage.Failed, Detail = error };
    }

    /// <summary>Null means the restart is on its way; otherwise the reason it
    /// is not.</summary>
    public string? RestartToUpdate(TimeSpan timeout)
    {
        // Null only when the app's answer says it is restarting; otherwise the app's detail text,
        // or a default reason when the detail is empty.
        var info = UpdateCall(new SessionRequest { UpdateRestart = new UpdateRestart() }, timeout, out var error);
        if (error != null) return error;
        return !info.Restarting ? (info.Detail.Length > 0 ? info.Detail : "the app did not restart") : null;
    }

    /// <summary>Fire-and-forget: the answer arrives on the reader.</summary>
    private void AskUpdater()
    {
        // The ask time is recorded before the write, and a failed write is ignored; KeepCurrent
        // uses that time to judge how stale the answer is.
        var call = _call;
        if (call == null) return;
        Volatile.Write(ref _updaterAskedAt, Environment.TickCount64);
        try { Write(call, new SessionRequest { UpdateCheck = new UpdateCheck() }); }
        catch { }
    }

    /// <summary>Asks the app to look for an update when its answer is stale, and
    /// restarts it into a staged one, then says so.</summary>
    public string? KeepCurrent()
    {
        // Before any ask, the elapsed time is TimeSpan.MaxValue, so the rule treats the answer as
        // arbitrarily old.
        if (!State.Connected) return null;
        var update = _update;
        var askedAt = Volatile.Read(ref _updaterAskedAt);
        var since = askedAt == 0 ? TimeSpan.MaxValue : TimeSpan.FromMilliseconds(Environment.TickCount64 - askedAt);
        switch (AppUpdateRule.Next(update, since))
        {
            case AppUpdateRule.Step.Ask: AskUpdater(); return null;
            case AppUpdateRule.Step.Restart:
                // A restart that was refused or failed is reported as null, the same as no action.
                if (RestartToUpdate(TimeSpan.FromSeconds(5)) != null) return null;
                return $"Superstructure is updating itself to {update.Release}.";
            default: return null;
        }
    }

    // --- Opening models ------------------------------------------------------
    static readonly TimeSpan OpenAnswerBound = Timeout.InfiniteTimeSpan;

    /// <summary>
    /// A show gets 60 s before its entry is removed and a timeout reason returned.
    /// </summary>
    static readonly TimeSpan ShowAnswerBound = TimeSpan.FromSeconds(60);

    /// <summary>
    /// Connects (may launch) and registers the waiter before writing, so the reader always finds
    /// it; a failed write unregisters it and returns the message. Missing target fields go out as
    /// empty strings.
    /// </summary>
    public async Task<string?> OpenModel(ModelTarget target)
    {
        var state = Connect(TimeSpan.FromSeconds(5));
        if (!state.Connected) return state.Error ?? "not connected";
        var call = _call;
        if (call == null) return "not connected";

        var id = Interlocked.Increment(ref _nextOpen);
        var done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        _opens[id] = done;
        try
        {
            Write(call, new SessionRequest { OpenModel = new OpenModel { RequestId = id,
                Shared = target.Shared, Path = target.Path ?? "", Endpoint = target.Endpoint ?? "",
                Model = target.Model ?? "", Branch = target.Branch ?? "" } });
        }
        catch (Exception ex) { _opens.TryRemove(id, out _); return ex.Message; }

        if (await Task.WhenAny(done.Task, Task.Delay(OpenAnswerBound)).ConfigureAwait(false) != done.Task)
        { _opens.TryRemove(id, out _); return $"no answer from the app within {OpenAnswerBound.TotalMinutes:0} minutes"; }
        var error = await done.Task.ConfigureAwait(false);
        return error.Length == 0 ? null : error;
    }

    // --- Window visibility and presence -----------------------------------

    public async Task<string?> ShowWindow()
    {
        // Never launches the app only to show its window.
        var state = Connect(TimeSpan.FromSeconds(5), mayLaunch: false);
        if (!state.Connected)
            return state.Error ?? "not connected";
        var call = _call;
        if (call == null) return "not connected";

        // Let the app's process take the foreground.
        if (OperatingSystem.IsWindows() && _appPid > 0)
        {
            try { AllowSetForegroundWindow(_appPid); } catch { }
        }

        // Same register-then-write pattern as OpenModel, keyed in _shows.
        var id = Interlocked.Increment(ref _nextShow);
        var done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        _shows[id] = done;
        try { Write(call, new SessionRequest { ShowWindow = new ShowWindow { RequestId = id } }); }
        catch (Exception ex) { _shows.TryRemove(id, out _); return ex.Message; }

        // Bounded: an app older than this plugin never answers.
        if (await Task.WhenAny(done.Task, Task.Delay(ShowAnswerBound)).ConfigureAwait(false) != done.Task)
        { _shows.TryRemove(id, out _); return $"no answer from the app within {ShowAnswerBound.TotalSeconds:0} s; an app older than this plugin cannot open its window from here"; }
        var error = await done.Task.ConfigureAwait(false);
        return error.Length == 0 ? null : error;
    }

    public event Action? PresenceChanged;

    public IReadOnlyList<string> Presence => _presence;

    /// <summary>Remove this session from the app's presence list without closing
    /// the session.</summary>
    public void LetAppGo()
    {
        // Without a live connection nothing is sent; a failed write is ignored.
        var call = _call;
        if (call == null || !State.Connected) return;
        try { Write(call, new SessionRequest { LetGo = new LetGo() }); }
        catch { }
    }

    // --- Calls answered by request id --------------------------------------

    private SessionResponse? Call(Func<ulong, SessionRequest> make, TimeSpan timeout, out string? error)
    {
        error = null;
        var call = _call;
        if (call == null) { error = "not connected"; return null; }

        var id = Interlocked.Increment(ref _nextCall);
        var waiting = new TaskCompletionSource<SessionResponse?>(TaskCreationOptions.RunContinuationsAsynchronously);
        _calls[id] = waiting;
        try
        {
            var request = make(id);
            var started = Timing.On ? Stopwatch.GetTimestamp() : 0L;
            Write(call, request);
            // Write time and request size are recorded only when timing is on.
            if (Timing.On) { CallClock.WriteMs = Timing.Since(started); CallClock.Bytes = request.CalculateSize(); }
        }
        catch (Exception ex)
        {
            _calls.TryRemove(id, out _);
            error = ex.Message; return null;
        }

        if (!waiting.Task.Wait(timeout))
        {
            _calls.TryRemove(id, out _);
            error = $"no answer from the app within {timeout.TotalSeconds:0.#} s"; return null;
        }
        // null: the wait ended unanswered, abandoned or by the connection's end.
        if (waiting.Task.Result == null)
            error = _abandoned.ContainsKey(id) ? "stopped before the app answered"
                : "the session ended before the app answered";
        _abandoned.TryRemove(id, out _);
        return waiting.Task.Result;
    }

    /// <summary>Ends every call and open still waiting on this session
    /// unanswered.</summary>
    public void Abandon()
    {
        foreach (var (id, waiting) in _calls)
            if (_calls.TryRemove(id, out _))
            {
                _abandoned[id] = true;
                waiting.TrySetResult(null);
            }
        foreach (var (id, done) in _opens)
            if (_opens.TryRemove(id, out _)) done.TrySetResult("stopped before the app answered");
    }

    // --- Versions ------------------------------------------------------------

    public Task<LatestReport> Latest(ModelTarget source, string? unit = null)
        => Task.Run(() =>
        {
            var fetched = WorkingCopyCalls.Latest(new Transport(this), Connect(TimeSpan.FromSeconds(5)), source,
                t => OpenModel(t).GetAwaiter().GetResult(), () => State, WorkingCopyCalls.Bound);
            return fetched.Error == null
                ? new LatestReport(MainAt(source, fetched.Branch, fetched.Tick, unit), fetched.Changed, null)
                : LatestReport.Failed(fetched.Error);
        });

    /// <summary>The version of the source's main branch at a tick, reused while
    /// branch, tick, source and settings stay the same.</summary>
    private ModelVersion MainAt(ModelTarget source, string branch, string tick, string? unit)
    {
        var main = _main;
        var settings = (State.AppUnits ?? SettingsSpec.Default) with
        {
            Length = string.IsNullOrWhiteSpace(unit) ? SettingsSpec.Default.Length : unit.Trim()
        };
        if (main != null && main.Branch == branch && main.Tick == tick && main.Opened == source && main.Settings == settings)
            return main;
        var transport = new Transport(this);
        // Only a 64-character hex tick is converted to bytes; any other length sends empty bytes.
        var tickBytes = tick.Length == 64 ? ByteString.CopyFrom(Keys.FromHex(tick)) : ByteString.Empty;
        var rows = RowsAt(transport, branch, tickBytes, Timeout.InfiniteTimeSpan);
        var version = new ModelVersion(this, branch, tick, null, Guid.Empty, "", false, rows)
        {
            Opened = source, Settings = settings
        };
        // Rows and version point at each other, so the back reference is set once the version
        // exists.
        rows.Version = version;
        _main = version;
        return version;
    }

    /// <summary>Rows read from the version the app fetches for a branch at a
    /// tick.</summary>
    private VersionRows RowsAt(Transport transport, string branch, ByteString tick, TimeSpan bound)
        => new VersionRows(() =>
        {
            var done = transport.Fetch(branch, tick, bound);
            if (done.Error.Length > 0) return (null, done.Error);
            var mirror = new Mirror();
            mirror.Reset(done.State?.Snapshot ?? new Belnoto.Model.V1.Tier1State());
            return (mirror, null);
        }, null, Tables);

    /// <summary>
    /// Save and SaveAs connect without launching, so a closed app reports its state instead of
    /// starting.
    /// </summary>
    public Task<SaveReport> Save(ModelVersion version, string name)
        => Task.Run(() => WorkingCopyCalls.Save(new Transport(this), Connect(TimeSpan.FromSeconds(5), false),
            version, name, WorkingCopyCalls.Bound));

    public Task<SaveReport> SaveAs(ModelVersion version, string path)
        => Task.Run(() => WorkingCopyCalls.SaveAs(new Transport(this), Connect(TimeSpan.FromSeconds(5), false),
            version, path, WorkingCopyCalls.Bound));

    /// <summary>The versions group's info, shared while fresh and not
    /// failed.</summary>
    public Task<VersionInfoReport> VersionInfo()
    {
        // Calls within VersionsGroupCalls.InfoFresh share one task. A faulted task is replaced,
        // while a task that finished with an error report is still reused until it ages out.
        lock (_infoLock)
        {
            if (_info is { } cached && DateTime.UtcNow - cached.At < VersionsGroupCalls.InfoFresh && !cached.Task.IsFaulted)
                return cached.Task;
            var task = Task.Run(() => VersionsGroupCalls.Info(new Transport(this),
                Connect(TimeSpan.FromSeconds(5), false), VersionsGroupCalls.Bound));
            _info = (DateTime.UtcNow, task);
            return task;
        }
    }

    /// <summary>
    /// Each version the retrieve fetches inherits the source version's settings and metres per
    /// unit, and fetches with its own bound.
    /// </summary>
    public Task<RetrieveReport> Retrieve(ModelVersion from, RetrieveAsk ask)
        => Task.Run(() =>
        {
            var transport = new Transport(this);
            return VersionsGroupCalls.Retrieve(transport, Connect(TimeSpan.FromSeconds(5), false), from, ask,
                VersionsGroupCalls.Bound, (branch, tick) =>
                {
                    var rows = RowsAt(transport, branch, tick, VersionsGroupCalls.FetchBound);
                    var version = new ModelVersion(this, branch, Keys.Hex(tick), null, Guid.Empty, "", false, rows)
                    {
                        Settings = from.Settings, MetresPerUnit = from.MetresPerUnit
                    };
                    rows.Version = version;
                    return version;
                });
        });

    public IReadOnlyList<ModelVersion> Versions => _versions.Versions;

    /// <summary>
    /// Checks the connection and what the app can do before touching the engine. Any refusal yields
    /// an outcome per option carrying the reason and the version last known at that option's path.
    /// </summary>
    public IReadOnlyList<OptionOutcome> Recompute(Guid component, IReadOnlyList<OptionRequest> options,
        RecomputeOptions settings, TimeSpan ackTimeout)
    {
        var state = Connect(TimeSpan.FromSeconds(5), settings.MayLaunch);
        string? why = null;
        if (!state.Connected)
            why = state.Error ?? "not connected";
        else if (!state.Versions)
            why = "this Superstructure app keeps no options and versions; update it to work with this plugin";
        else if (state.Shared)
            why = "the app has a shared model open; a Grasshopper definition works on a copy of its own. Let the plugin start its own app.";
        if (why != null)
        {
            var last = _versions.Versions;
            return options.Select(o =>
            {
                var path = OptionBranch.PathText(o.Path);
                var known = last.FirstOrDefault(x => x.Path == path);
                return new OptionOutcome(path, known?.Branch ?? "", SubmitReport.Nothing(new[] { why }), known);
            }).ToList();
        }
        IReadOnlyList<OptionOutcome> outcomes;
        lock (_recomputeLock)
        {
            _versions.DefinitionName = DefinitionName;
            // The engine takes the definition name as it stands at this recompute, and whether the
            // app's working copy names no source.
            outcomes = _versions.Recompute(component, options, settings, ackTimeout,
                state.WorkingCopy && state.Source == null);
        }
        // New or moved versions need a new subscribe, which runs only when the branch@tick key
        // changed.
        SendSubscriptions();
        return outcomes;
    }

    public IReadOnlyList<string> Branches => _versions.Branches;

    public IReadOnlyList<string> RemoveBranches(IReadOnlyList<string> branches)
    {
        // Connects without launching; the connected flag is passed to the engine with the
        // branches.
        var connected = Connect(TimeSpan.FromSeconds(5), false).Connected;
        lock (_recomputeLock) return _versions.RemoveBranches(branches, connected);
    }

    /// <summary>
    /// The generated key is derived from this session's namespace and the owner key, so owners in
    /// different namespaces do not share it.
    /// </summary>
    public GeneratedView Generated(ModelVersion version, string ownerKey)
        => version.Rows.Generated(Keys.DeriveHex(Namespace, ownerKey));

    // --- Results -------------------------------------------------------------

    static Vec3d V(Belnoto.Model.V1.Vec3? v) => v is { X: var x, Y: var y, Z: var z } ? new Vec3d(x, y, z) : Vec3d.Zero;
    /// <summary>
    /// Returns the list under the key, creating and storing an empty one first when there is none.
    /// </summary>
    static List<T> Bucket<T>(Dictionary<string, List<T>> table, string key)
        => table.TryGetValue(key, out var rows) ? rows : table[key] = new();

    /// <summary>One branch's push clock; null for a branch with none.</summary>
    internal PushClock? PushClockOf(string branch)
    {
        lock (_resultsLock)
            return _pushClocks.TryGetValue(branch, out var clock) ? clock : null;
    }

    /// <summary>
    /// Pushes carrying a request id are ignored here. The timing runs in finally, so a push is
    /// counted even when decoding throws, and a branch's clock restarts when its tick changes.
    /// </summary>
    private void OnPush(ResultsPush push)
    {
        if (push.RequestId != 0) return;
        var pushStarted = Timing.On ? System.Diagnostics.Stopwatch.GetTimestamp() : 0L;
        try { Decode(push); }
        finally
        {
            if (Timing.On)
            {
                var tick = Keys.Hex(push.TickHash);
                lock (_resultsLock)
                {
                    if (!_pushClocks.TryGetValue(push.Branch, out var clock) || clock.Tick != tick)
                        _pushClocks[push.Branch] = clock = new PushClock { Tick = tick, FirstAt = pushStarted };
                    clock.Pushes++;
                    var bytes = push.CalculateSize();
                    clock.Bytes += bytes;
                    var decoded = System.Diagnostics.Stopwatch.GetTimestamp();
                    clock.DecodeMs += Timing.Ms(pushStarted, decoded);
                    var family = push.Family.ToString();
                    var (fb, fms) = clock.Families.TryGetValue(family, out var ent) ? ent : (0L, 0.0);
                    clock.Families[family] = (fb + bytes, fms + Timing.Ms(pushStarted, decoded));
                    if (push.LastOfSolve)
                        clock.PublishedAt = decoded;
                }
            }
        }
    }

    /// <summary>Apply one push to this session's read model; the last push of a
    /// solve publishes the branch's views.</summary>
    internal void Decode(ResultsPush push)
    {
        // PushArrived is raised before any state changes and outside the lock. A branch with no
        // mirror gets an empty one for combination names and lists.
        PushArrived?.Invoke(push);
        var tick = Keys.Hex(push.TickHash);
        var mirror = _versions.MirrorOf(push.Branch) ?? new();
        lock (_resultsLock)
        {
            var key = push.Branch + "\n" + push.Entry;
            if (!_results.TryGetValue(key, out var s))
                _results[key] = s = new BranchResults { Branch = push.Branch, Entry = push.Entry };
            // A push for a new tick discards whatever was pending from the previous tick in this
            // entry before adding to it.
            if (tick != s.PendingTick)
            {
                s.ClearPending();
                s.PendingTick = tick;
            }
            // Families lists what this tick has pushed and is cleared at publication; Carried
            // accumulates every family the entry has ever carried and is never cleared by
            // ClearPending.
            s.Families.Add(push.Family);
            if (push.Family != ResultFamily.Unspecified) s.Carried.Add(push.Family);
            if (push.Set?.LoadCase?.Value is { Length: > 0 })
                _standings.Carried(push.Branch, tick, push.Set, push.SolveNotices);
            switch (push.Family)
            {
                case ResultFamily.Deflections:
                    var dst = Bucket(s.Deflections, Keys.Hex(push.Set.LoadCase.Value));
                    foreach (var d in push.Set.Deflection)
                        dst.Add(new Deflection(Keys.Hex(d.Node.Value), V(d.Translation) * 0.001, V(d.Rotation)));
                    break;
                case ResultFamily.MemberForces:
                    var ff = Bucket(s.Forces, Keys.Hex(push.Set.LoadCase.Value));
                    foreach (var ef in push.Set.MemberForces)
                        ff.Add(new MemberForceRow(Keys.Hex(ef.Member.Value), ef.Position,
                            ef.Force?.X ?? 0, ef.Force?.Y ?? 0, ef.Force?.Z ?? 0,
                            (ef.Moment?.X ?? 0) * 0.001, (ef.Moment?.Y ?? 0) * 0.001, (ef.Moment?.Z ?? 0) * 0.001));
                    break;
                case ResultFamily.Reactions:
                    // A standing reply's reactions are not published here.
                    if (push.Entry != ResultWants.StandingEntry)
                    {
                        var rr = Bucket(s.Reactions, Keys.Hex(push.Set.LoadCase.Value));
                        foreach (var rv in push.Set.Reactions)
                            rr.Add(new ReactionRow(rv.Node is { } n ? Keys.Hex(n.Value) : "",
                                V(rv.Force), V(rv.Moment) * 0.001));
                    }
                    break;
                case ResultFamily.Mesh:
                    // The same fingerprint means the same mesh, so the push is skipped and the
                    // previous mesh and pieces are kept.
                    if (s.Mesh?.Fingerprint == push.Mesh.Fingerprint)
                        break;
                    s.Mesh = ResultDecoding.Mesh(push.Mesh, _pieces, out var pieces);
                    s.Pieces = pieces;
                    // Surface pieces no branch result holds any more are dropped.
                    var live = _results.Values.SelectMany(b => b.Pieces).ToHashSet();
                    foreach (var k in _pieces.Keys.Where(k => !live.Contains(k)).ToList())
                        _pieces.Remove(k);
                    break;
                case ResultFamily.MeshArrays:
                    var arr = push.Arrays;
                    // Envelope sides get fixed keys, and any other side keys by load case; arrays
                    // merge with what this tick already holds under the same key.
                    var sideKey = arr.Side switch { EnvelopeSide.Max => "envelope:max", EnvelopeSide.Min => "envelope:min",
                        _ => Keys.Hex(arr.LoadCase.Value) };
                    s.Arrays[sideKey] = ResultDecoding.Arrays(s.Arrays.TryGetValue(sideKey, out var aprev) ? aprev : null, arr);
                    break;
                case ResultFamily.Envelope:
                    var env = push.Envelope;
                    // The governing combination, by its label where the app sends one.
                    string? govName = null;
                    // The governor's name is the matching corner's label, else the mirror's
                    // combination name, else the raw hex id.
                    if (env.PeakGovernor is { Value.Length: > 0 } peakGov)
                    {
                        var peakHex = Keys.Hex(peakGov.Value);
                        govName = env.Corners.FirstOrDefault(c => c.Id != null && Keys.Hex(c.Id.Value) == peakHex)?.Label
                            ?? mirror.CombinationName(peakHex) ?? peakHex;
                    }
                    s.Envelope = (env.PeakMagnitudeM, env.PeakNode is { Value.Length: > 0 } pn ? Keys.Hex(pn.Value) : null,
                        govName, env.CombinationsFolded, env.CombinationsTotal);
                    if (env.PeakGovernor is { Value.Length: > 0 } win)
                        s.GovernorId = Keys.Hex(win.Value);
                    foreach (var ne in env.Nodes)
                        s.EnvelopeNodes.Add(new EnvelopeNodeRow(Keys.Hex(ne.Node.Value),
                            ne.MaxMagnitudeM, ne.Governor is { Value.Length: > 0 } governor ? Keys.Hex(governor.Value) : null,
                            V(ne.DispMax), V(ne.DispMin)));
                    foreach (var rn in env.Reactions)
                        s.EnvelopeReactions.Add(new EnvelopeReactionRow(Keys.Hex(rn.Node.Value),
                            V(rn.ForceMax), V(rn.ForceMin), V(rn.MomentMax), V(rn.MomentMin)));
                    foreach (var line in env.Members)
                    {
                        var target = Bucket(s.Stations, Keys.Hex(line.Member.Value));
                        foreach (var station in line.Stations)
                            target.Add(new EnvelopeStationRow(station.Position, station.Max.ToArray(), station.Min.ToArray()));
                    }
                    break;
                case ResultFamily.CrossSections:
                    s.Sections = CrossSectionLayout.Lay(push.CrossSections);
                    break;
                case ResultFamily.SpanFields:
                    var sf = push.SpanFields;
                    // Span fields key by (load case or "envelope", quantity) and merge with an
                    // earlier push under the same key.
                    var fieldKey = (sf.Envelope ? "envelope" : Keys.Hex(sf.LoadCase.Value), sf.Quantity);
                    s.Spans[fieldKey] = ResultDecoding.Spans(s.Spans.TryGetValue(fieldKey, out var sprev) ? sprev : null, sf);
                    break;
                case ResultFamily.BeamShapes:
                    var sh = push.Shapes;
                    var shapeKey = Keys.Hex(sh.LoadCase.Value);
                    s.Shapes[shapeKey] = ResultDecoding.Shapes(s.Shapes.TryGetValue(shapeKey, out var shprev) ? shprev : null, sh);
                    break;
                case ResultFamily.Cases:
                    s.Cases = push.Cases;
                    break;
            }

            // Until the solve's last push, the waits are not told and no view changes.
            if (!push.LastOfSolve) return;
            // Every entry of this branch pending at this tick is published, not only the entry of
            // this push.
            foreach (var r in _results.Values.Where(b => b.Branch == push.Branch && b.PendingTick == tick).ToList())
                Publish(r, tick, mirror);
            // A view holding only fingerprint-held families carries on at the new tick.
            foreach (var stale in _results.Values.Where(b =>
                b.Branch == push.Branch && b.PendingTick != tick && b.View.Tick.Length > 0 && b.View.Tick != tick && b.Carried.Count > 0
                && b.Carried.All(HeldByFingerprint)))
                stale.View = stale.View with { Tick = tick };
        }
        // The waits and listeners are told outside the lock, after every entry has been published.
        _waits.Published(push.Branch, tick, (long)push.Generation);
        ResultsArrived?.Invoke();
    }

    /// <summary>
    /// Families whose push is skipped when the fingerprint matches, so their data stays valid
    /// across ticks.
    /// </summary>
    private static bool HeldByFingerprint(ResultFamily f) => f is ResultFamily.Mesh or ResultFamily.CrossSections or ResultFamily.Cases;

    /// <summary>Merges a branch's pending results into its view, with the worst
    /// of the two envelope sides added, and clears what was pending.</summary>
    private static void Publish(BranchResults r, string tick, Mirror mirror)
    {
        var envelope = r.Envelope;
        r.Arrays.TryGetValue("envelope:max", out var max);
        r.Arrays.TryGetValue("envelope:min", out var min);
        var worst = Envelopes.Arrays(max, min, EnvelopeReduction.Worst);
        if (worst != null) r.Arrays["envelope:worst"] = worst;
        r.View = ResultDecoding.Merge(r.View, r.Families, new ResultsView(tick, true,
            mirror.CaseList(), mirror.NodeList(), r.Deflections.ToDictionary(kv => kv.Key, kv => (IReadOnlyList<Deflection>)kv.Value),
            r.Reactions.ToDictionary(kv => kv.Key, kv => (IReadOnlyList<ReactionRow>)kv.Value),
            r.Forces.ToDictionary(kv => kv.Key, kv => (IReadOnlyList<MemberForceRow>)kv.Value),
            r.Stations.ToDictionary(kv => kv.Key, kv => (IReadOnlyList<EnvelopeStationRow>)kv.Value),
            r.Mesh, r.Arrays.ToDictionary(kv => kv.Key, kv => kv.Value),
            envelope?.Item1 ?? 0, envelope?.Item2, envelope?.Item3, envelope?.Item4 ?? 0, envelope?.Item5 ?? 0, null)
        {
            SpanFields = r.Spans.GroupBy(kv => kv.Key.Item1).ToDictionary(g => g.Key, g => (IReadOnlyDictionary<string, SpanFieldsView>)g.ToDictionary(kv => kv.Key.Item2, kv => kv.Value)),
            BeamShapes = r.Shapes.ToDictionary(kv => kv.Key, kv => kv.Value),
            EnvelopeNodes = r.EnvelopeNodes.ToList(), EnvelopeReactions = r.EnvelopeReactions.ToList(),
            EnvelopeGovernorId = r.GovernorId });
        r.ClearPending();
    }

    /// <summary>
    /// Overlays the latest cases, mesh and cross-sections, which persist outside the pending data.
    /// With no cases, the edition is uint.MaxValue cast to int, which is -1 under the default
    /// unchecked conversion.
    /// </summary>
    private static ResultsView ViewOf(BranchResults r) => r.View with
    {
        Cases = ResultDecoding.Cases(r.View.Cases, r.Cases),
        Edition = (int)(r.Cases?.Edition ?? uint.MaxValue),
        Mesh = r.Mesh ?? r.View.Mesh, CrossSections = r.Sections ?? r.View.CrossSections,
    };

    /// <summary>The views of one branch's entries composed into one, the
    /// session's own entry first.</summary>
    private ResultsView Composed(ModelVersion version, Func<BranchResults, bool> part)
    {
        // Empty and standing entries are excluded, and the session's own entry is ordered first,
        // then the others by ordinal entry name. Nodes come from the branch's mirror when one
        // exists.
        lock (_resultsLock)
        {
            var ordered = _results.Values
                .Where(r => r.Branch == version.Branch && r.Entry.Length > 0 && r.Entry != ResultWants.StandingEntry && part(r))
                .OrderBy(r => ResultWants.AskerOf(r.Entry) == ResultWants.SessionAsker ? 0 : 1)
                .ThenBy(r => r.Entry, StringComparer.Ordinal).ToList();
            var composed = ResultDecoding.Compose(ordered.Select(r => (ViewOf(r), (IReadOnlySet<ResultFamily>)r.Carried)).ToList());
            if (_versions.MirrorOf(version.Branch) is { } mirror)
                composed = composed with { Nodes = mirror.NodeList() };
            // Current only when every entry's view is at the version's tick.
            var current = ordered.Count > 0 && ordered.All(r => r.View.Tick == version.Tick);
            return composed with { Current = current && composed.Tick.Length > 0 };
        }
    }

    /// <summary>The branch's whole publication, every asker alike.</summary>
    public ResultsView Results(ModelVersion version) => Composed(version, _ => true);

    /// <summary>One asker's view of the branch: its own entry and the session's,
    /// with what the solve said about the shown set.</summary>
    public ResultsView Results(ModelVersion version, Guid asker)
    {
        // Only the asker's own entry and the session's entry are composed; the standings then add
        // what the solve said about the cases this asker shows.
        if (version.Session != (ISession)this) return version.Session.Results(version, asker);
        IReadOnlySet<string> shown;
        lock (_wantsLock) shown = _wants.Shown(asker, version.Branch);
        var view = Composed(version, r =>
        {
            var a = ResultWants.AskerOf(r.Entry);
            return a == asker || a == ResultWants.SessionAsker;
        });
        return view with { SolveSaid = _standings.Solve(version.Branch, view.Tick, shown, view.Cases) };
    }

    public LoadStanding Standing(ModelVersion version)
    {
        if (version.Session != (ISession)this) return version.Session.Standing(version);
        // A branch with no mirror is judged against an empty case list.
        var cases = _versions.MirrorOf(version.Branch)?.CaseList() ?? new();
        return _standings.Of(version.Branch, version.Tick, cases);
    }

    public string ExportCache() => _versions.ExportCache();

    public void ImportCache(string blob) => _versions.ImportCache(blob);

    /// <summary>
    /// Unhooks both handlers, gives the request stream 500 ms to complete, closes the call and
    /// channel, then waits up to 1 s for the reader's teardown.
    /// </summary>
    public void Dispose()
    {
        _app.LaunchSettled -= OnAppStarted;
        AppInstall.Shared.Leave(OnInstallChanged);
        try { _call?.RequestStream.CompleteAsync().Wait(500); } catch { }
        CloseCall();
        try { _reader?.Wait(1000); } catch { }
    }

    // Lets the app's process bring its window to the foreground.
    [DllImport("user32.dll")]
    private static extern bool AllowSetForegroundWindow(int processId);

    /// <summary>The request/answer calls the version engine and the working-copy
    /// and versions-group calls make over this session.</summary>
    private sealed class Transport : IBranchTransport, IWorkingCopyTransport, IVersionsGroupTransport
    {
        private readonly Session _s;

        public Transport(Session s) { _s = s; }

        public VersionInfoDone VersionInfo(TimeSpan timeout)
            => _s.Call(id => new SessionRequest { VersionInfo = new Belnoto.Loopback.V1.VersionInfo { RequestId = id } },
                   timeout, out var error)?.VersionInfoDone
               ?? new VersionInfoDone { Error = error ?? "no answer" };

        public RetrieveDone Retrieve(Retrieve request, TimeSpan timeout)
            => _s.Call(id => new SessionRequest { Retrieve = new Retrieve(request) { RequestId = id } },
                   timeout, out var error)?.RetrieveDone
               ?? new RetrieveDone { Error = error ?? "no answer" };

        public EnsureBranchDone Ensure(string branch, string parentBranch, bool fork, ByteString knownHead, TimeSpan timeout)
            => _s.Call(id => new SessionRequest { EnsureBranch = new EnsureBranch { RequestId = id, Branch = branch,
                       ParentBranch = parentBranch, Fork = fork, KnownHead = knownHead } },
                   timeout, out var error)?.EnsureBranchDone
               ?? new EnsureBranchDone { Error = error ?? "no answer", Branch = branch };

        public SubmitToBranchDone Submit(string branch, ByteString baseTick, Belnoto.Sync.V1.SubmitCommands submit,
            DefinitionRules rules, TimeSpan timeout)
            => _s.Call(id => new SessionRequest { SubmitToBranch = new SubmitToBranch { RequestId = id, Branch = branch,
                       BaseTick = baseTick, Submit = submit, Definition = rules } },
                   timeout, out var error)?.SubmitToBranchDone
               ?? new SubmitToBranchDone { Error = error ?? "no answer", Branch = branch };

        public FetchVersionDone Fetch(string branch, ByteString tick, TimeSpan timeout)
            => _s.Call(id => new SessionRequest { FetchVersion = new FetchVersion { RequestId = id, Branch = branch, Tick = tick } },
                   timeout, out var error)?.FetchVersionDone
               ?? new FetchVersionDone { Error = error ?? "no answer", Branch = branch };

        public RemoveBranchDone Remove(string branch, TimeSpan timeout)
            => _s.Call(id => new SessionRequest { RemoveBranch = new RemoveBranch { RequestId = id, Branch = branch } },
                   timeout, out var error)?.RemoveBranchDone
               ?? new RemoveBranchDone { Error = error ?? "no answer" };

        public PullDone Pull(TimeSpan timeout)
            => _s.Call(id => new SessionRequest { Pull = new Pull { RequestId = id } },
                   timeout, out var error)?.PullDone
               ?? new PullDone { Error = error ?? "no answer" };

        public SaveVersionDone Save(SaveVersion request, TimeSpan timeout)
            => _s.Call(id => new SessionRequest { SaveVersion = new SaveVersion(request) { RequestId = id } },
                   timeout, out var error)?.SaveVersionDone
               ?? new SaveVersionDone { Error = error ?? "no answer" };

        public SaveVersionAsDone SaveAs(SaveVersionAs request, TimeSpan timeout)
            => _s.Call(id => new SessionRequest { SaveVersionAs = new SaveVersionAs(request) { RequestId = id } },
                   timeout, out var error)?.SaveVersionAsDone
               ?? new SaveVersionAsDone { Error = error ?? "no answer" };
    }

    /// <summary>One entry's results at a branch: what the current tick has
    /// pushed so far, and the view last published.</summary>
    private sealed class BranchResults
    {
        public required string Branch;
        public required string Entry;
        public MeshView? Mesh;
        public CrossSectionsView? Sections;
        public ResultCases? Cases;
        public string? GovernorId;
        /// <summary>
        /// Peak magnitude, peak node, governor name, combinations folded and combinations total, in
        /// that order, as Publish reads them.
        /// </summary>
        public (double, string?, string?, int, int)? Envelope;
        public ResultsView View = ResultsView.Empty;
        public readonly HashSet<ResultFamily> Carried = new();
        public readonly List<EnvelopeNodeRow> EnvelopeNodes = new();
        public readonly List<EnvelopeReactionRow> EnvelopeReactions = new();
        public string PendingTick = "";
        public readonly Dictionary<string, List<Deflection>> Deflections = new();
        public readonly Dictionary<string, List<ReactionRow>> Reactions = new();
        public readonly Dictionary<string, List<MemberForceRow>> Forces = new();
        public readonly Dictionary<string, List<EnvelopeStationRow>> Stations = new();
        public readonly Dictionary<string, MeshArraysView> Arrays = new();
        public readonly Dictionary<(string, string), SpanFieldsView> Spans = new();
        public readonly Dictionary<string, BeamShapesView> Shapes = new();
        /// <summary>
        /// Surface piece ids of this entry's current mesh; the union over all entries decides which
        /// entries of _pieces survive.
        /// </summary>
        public HashSet<ulong> Pieces = new();
        public readonly HashSet<ResultFamily> Families = new();

        /// <summary>
        /// Leaves Mesh, Sections, Cases, Carried, Pieces and View alone, so fingerprint-held data
        /// and the last view carry into the next tick.
        /// </summary>
        public void ClearPending()
        {
            PendingTick = "";
            Families.Clear();
            Deflections.Clear();
            Reactions.Clear();
            Forces.Clear();
            Stations.Clear();
            Arrays.Clear();
            Spans.Clear();
            Shapes.Clear();
            EnvelopeNodes.Clear();
            EnvelopeReactions.Clear();
            GovernorId = null;
            Envelope = null;
        }
    }
}
