// Stands in for the Superstructure app's loopback servicer: the session stream the Core's Session
// speaks (hello, branches, submits, versions, subscriptions and result pushes), and the unary calls
// for the property tables, section properties and server models: the models are the .ssm files of the
// folder that stands for the server's shared area (LaunchOptions.ServerModels).
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Belnoto.Sync.V1;
using SessionRequest = Belnoto.Loopback.V1.SessionRequest;
using SessionResponse = Belnoto.Loopback.V1.SessionResponse;
using Google.Protobuf;
using Grpc.Core;

namespace Superstructure.App;

public sealed class LoopbackServer(AppState app) : LoopbackService.LoopbackServiceBase
{
    public const string TokenHeader = "x-belnoto-loopback-token";

    /// <summary>Every open session, so a model change reaches each of them.</summary>
    static readonly List<Conversation> Live = new();
    /// <summary>One solve per tick, kept while the app runs.</summary>
    static readonly Dictionary<string, Analysis> Solved = new(StringComparer.Ordinal);

    bool TokenOk(ServerCallContext context) =>
        context.RequestHeaders.GetValue(TokenHeader) is { } t && t == app.Token;

    void Check(ServerCallContext context)
    {
        if (!TokenOk(context)) throw new RpcException(new Status(StatusCode.PermissionDenied, "wrong loopback token"));
    }

    public override Task<PropertyTablesResponse> PropertyTables(PropertyTablesRequest request, ServerCallContext context)
    {
        Check(context);
        return Task.FromResult(app.Tables.Response());
    }

    public override Task<SectionPropertiesResponse> SectionProperties(SectionPropertiesRequest request, ServerCallContext context)
    {
        Check(context);
        var response = new SectionPropertiesResponse();
        foreach (var input in request.Sections)
        {
            if (input.Profile == null || input.Profile.ShapeCase == Profile.ShapeOneofCase.None)
            {
                // A thickness alone: a one-metre strip of that plate.
                response.Results.Add(input.ThicknessMm > 0
                    ? new SectionResult { ThicknessMm = input.ThicknessMm, AreaMm2 = 1000 * input.ThicknessMm,
                        IyMm4 = 1000 * Math.Pow(input.ThicknessMm, 3) / 12, IzMm4 = Math.Pow(1000, 3) * input.ThicknessMm / 12,
                        JMm4 = 1000 * Math.Pow(input.ThicknessMm, 3) / 3, AsyMm2 = 5.0 / 6 * 1000 * input.ThicknessMm, AszMm2 = 5.0 / 6 * 1000 * input.ThicknessMm }
                    : new SectionResult { Error = "give a profile or a thickness" });
                continue;
            }
            var p = Sections.Of(input.Profile, app.Tables, out var error);
            if (p == null) { response.Results.Add(new SectionResult { Error = error ?? "no properties" }); continue; }
            var designation = input.Profile.ShapeCase == Profile.ShapeOneofCase.Catalogue && app.Tables.SizeOf(input.Profile.Catalogue) is { } size ? size.Label : "";
            response.Results.Add(new SectionResult { AreaMm2 = p.Area, IyMm4 = p.Iy, IzMm4 = p.Iz, JMm4 = p.J, AsyMm2 = p.Asy, AszMm2 = p.Asz,
                ThicknessMm = input.ThicknessMm, Outline = Pushes.Outline(input.Profile, app.Tables, null, designation) });
        }
        return Task.FromResult(response);
    }

    public override Task<ListServerModelsResponse> ListServerModels(ListServerModelsRequest request, ServerCallContext context)
    {
        Check(context);
        var response = new ListServerModelsResponse { Endpoint = request.Endpoint };
        if (LaunchOptions.ServerModels is not { } folder) response.Error = AppState.NoServer;
        else if (Directory.Exists(folder))
            response.Models.AddRange(Directory.GetFiles(folder, "*.ssm").Order().Select(Path.GetFileNameWithoutExtension)
                .Select(name => new ServerModel { Name = name, IsDefault = name == "default", Available = true }));
        return Task.FromResult(response);
    }

    public override async Task Session(IAsyncStreamReader<SessionRequest> requestStream, IServerStreamWriter<SessionResponse> responseStream, ServerCallContext context)
    {
        var c = new Conversation(app, responseStream);
        if (!TokenOk(context)) { await c.Send(new SessionResponse { Refused = new LoopbackRefused { Reason = "wrong loopback token" } }); return; }
        try
        {
            while (await requestStream.MoveNext(context.CancellationToken))
                await c.Handle(requestStream.Current);
        }
        catch (OperationCanceledException) { }
        catch (IOException) { }
        finally
        {
            lock (Live) Live.Remove(c);
            Conversation.Broadcast(null);
        }
    }

    sealed class Conversation(AppState app, IServerStreamWriter<SessionResponse> stream)
    {
        readonly SemaphoreSlim _write = new(1, 1);
        string _name = "";
        bool _present;

        public async Task Send(SessionResponse r)
        {
            await _write.WaitAsync();
            try { await stream.WriteAsync(r); }
            finally { _write.Release(); }
        }

        /// <summary>Presence goes to every session; a welcome (the model changed) to all but the asker,
        /// who gets it from its own open.</summary>
        public static void Broadcast(LoopbackWelcome? welcome, Conversation? except = null)
        {
            List<Conversation> all;
            lock (Live) all = Live.ToList();
            var presence = new Presence();
            presence.Names.AddRange(all.Where(x => x._present).Select(x => x._name));
            foreach (var c in all)
            {
                if (welcome != null && c != except) _ = c.Send(new SessionResponse { Welcome = welcome });
                _ = c.Send(new SessionResponse { Presence = presence });
            }
        }

        LoopbackWelcome Welcome()
        {
            var w = new LoopbackWelcome
            {
                LoopbackRevision = AppState.LoopbackRevision, AppRelease = "stand-in", AppBuild = 1,
                Branch = AppState.Main, FilePath = app.SourcePath, GrasshopperBranches = true,
                Versions = true, WorkingCopy = true, VersionsGroup = true,
                SourcePath = app.SourcePath, SourceShared = app.SourceModel.Length > 0, SourceModel = app.SourceModel, PulledTick = app.PulledTick,
                DisplayUnits = new DisplayUnits { Length = "m", Force = "kN", Moment = "kN·m", Stress = "MPa", Displacement = "mm", SectionLength = "mm" },
            };
            foreach (var (preset, six) in Apply.Presets)
                w.SupportPresets.Add(new SupportPresetPattern { Preset = preset, Constraints = six.Clone() });
            return w;
        }

        public async Task Handle(SessionRequest q)
        {
            switch (q.MsgCase)
            {
                case SessionRequest.MsgOneofCase.Hello:
                    var h = q.Hello;
                    if (h.LoopbackRevision < AppState.LoopbackRevision)
                    { await Send(new SessionResponse { Refused = new LoopbackRefused { Reason = $"this app speaks loopback revision {AppState.LoopbackRevision}; the plug-in speaks {h.LoopbackRevision}; update the plug-in" } }); return; }
                    _name = h.Definition.Length > 0 ? h.Definition : h.ClientName;
                    _present = true;
                    LoopbackWelcome welcome;
                    lock (app.Lock) welcome = Welcome();
                    await Send(new SessionResponse { Welcome = welcome });
                    lock (Live) Live.Add(this);
                    Broadcast(null);
                    break;
                case SessionRequest.MsgOneofCase.LetGo:
                    _present = false;
                    Broadcast(null);
                    break;
                case SessionRequest.MsgOneofCase.UpdateCheck:
                    await Send(new SessionResponse { UpdateState = new UpdateState { State = UpdateState.Types.State.UpToDate, Release = "stand-in", Detail = "this app is up to date" } });
                    break;
                case SessionRequest.MsgOneofCase.UpdateRestart:
                    await Send(new SessionResponse { UpdateState = new UpdateState { State = UpdateState.Types.State.UpToDate, Release = "stand-in", Detail = "this app is up to date; there is nothing to restart into" } });
                    break;
                case SessionRequest.MsgOneofCase.ShowWindow:
                    await Send(new SessionResponse { ShowWindowDone = new ShowWindowDone { RequestId = q.ShowWindow.RequestId,
                        Error = "this app runs headless and has no window to show" } });
                    break;
                case SessionRequest.MsgOneofCase.OpenModel:
                    var om = q.OpenModel;
                    string? openError; LoopbackWelcome? opened = null;
                    lock (app.Lock)
                    {
                        openError = om.Shared ? app.OpenShared(om.Model) : app.Open(om.Path);
                        if (openError == null) { opened = Welcome(); Solved.Clear(); }
                    }
                    // The welcome first: the asker reads its new state once the open is answered.
                    if (opened != null) { await Send(new SessionResponse { Welcome = opened }); Broadcast(opened, this); }
                    await Send(new SessionResponse { OpenDone = new OpenModelDone { RequestId = om.RequestId, Error = openError ?? "" } });
                    break;
                case SessionRequest.MsgOneofCase.EnsureBranch:
                    await Send(new SessionResponse { EnsureBranchDone = Ensure(q.EnsureBranch) });
                    break;
                case SessionRequest.MsgOneofCase.SubmitToBranch:
                    await Send(new SessionResponse { SubmitToBranchDone = Submit(q.SubmitToBranch) });
                    break;
                case SessionRequest.MsgOneofCase.FetchVersion:
                    var fv = q.FetchVersion;
                    FetchVersionDone fd;
                    lock (app.Lock)
                    {
                        var state = app.StateAt(fv.Branch, fv.Tick);
                        var head = fv.Tick.IsEmpty ? app.BranchOf(fv.Branch)?.Head.Head ?? ByteString.Empty : fv.Tick;
                        fd = state == null
                            ? new FetchVersionDone { RequestId = fv.RequestId, Branch = fv.Branch, Error = $"no version {AppState.Hex(fv.Tick)} of \"{fv.Branch}\"" }
                            : new FetchVersionDone { RequestId = fv.RequestId, Branch = fv.Branch, State = new Welcome { Snapshot = state.Clone(), Head = head } };
                    }
                    await Send(new SessionResponse { FetchVersionDone = fd });
                    break;
                case SessionRequest.MsgOneofCase.RemoveBranch:
                    lock (app.Lock) app.Remove(q.RemoveBranch.Branch);
                    await Send(new SessionResponse { RemoveBranchDone = new RemoveBranchDone { RequestId = q.RemoveBranch.RequestId } });
                    break;
                case SessionRequest.MsgOneofCase.Pull:
                    PullDone pd;
                    lock (app.Lock)
                    {
                        var (error, changed) = app.Pull();
                        pd = new PullDone { RequestId = q.Pull.RequestId, Error = error ?? "", Changed = changed, PulledTick = app.PulledTick };
                    }
                    await Send(new SessionResponse { PullDone = pd });
                    break;
                case SessionRequest.MsgOneofCase.SaveVersion:
                    var sv = q.SaveVersion;
                    SaveVersionDone sd;
                    lock (app.Lock)
                    {
                        var (error, commands) = app.Save(sv.Branch, sv.Tick, sv.Name);
                        sd = new SaveVersionDone { RequestId = sv.RequestId, Error = error ?? "", SavedBranch = error == null ? AppState.Main : "", Commands = commands };
                    }
                    await Send(new SessionResponse { SaveVersionDone = sd });
                    break;
                case SessionRequest.MsgOneofCase.SaveVersionAs:
                    await Send(new SessionResponse { SaveVersionAsDone = SaveAs(q.SaveVersionAs) });
                    break;
                case SessionRequest.MsgOneofCase.VersionInfo:
                    var info = new VersionInfoDone { RequestId = q.VersionInfo.RequestId };
                    lock (app.Lock)
                    {
                        info.Source = app.SourcePath;
                        info.Revisions.AddRange(app.Revisions.AsEnumerable().Reverse().Select(r => new RevisionInfo { Name = r.Name, Kind = RevisionKind.Unspecified,
                            Version = r.Version, Tick = r.Tick, TimeMs = r.TimeMs, Author = r.Author }));
                        info.Options.AddRange(app.OptionBranches.Where(b => !b.Name.Contains('~') && !b.Name.Contains('@')).Select(b => new OptionInfo { Name = b.Name }));
                    }
                    await Send(new SessionResponse { VersionInfoDone = info });
                    break;
                case SessionRequest.MsgOneofCase.Retrieve:
                    await Send(new SessionResponse { RetrieveDone = Retrieve(q.Retrieve) });
                    break;
                case SessionRequest.MsgOneofCase.Subscribe:
                    await Publish(q.Subscribe.Generation, q.Subscribe.Subscriptions, 0);
                    break;
                case SessionRequest.MsgOneofCase.Fetch:
                    var f = q.Fetch;
                    // A marker only asks that the subscribe before it was read; a real fetch gets
                    // its entry's pushes under its own id first.
                    if (f.What != null && f.What.Branch != "marker")
                        await Publish(0, [f.What], f.RequestId);
                    await Send(new SessionResponse { FetchDone = new FetchDone { RequestId = f.RequestId } });
                    break;
                case SessionRequest.MsgOneofCase.Settled:
                    break;
            }
        }

        EnsureBranchDone Ensure(EnsureBranch e)
        {
            lock (app.Lock)
            {
                var r = app.Ensure(e.Branch, e.ParentBranch, e.Fork, e.KnownHead);
                var done = new EnsureBranchDone { RequestId = e.RequestId, Branch = e.Branch, Error = r.Error ?? "",
                    Swapped = r.Swapped, Archived = r.Archived };
                if (r.Branch is not { } b) return done;
                done.Head = b.Head.Head;
                done.ParentTick = b.ParentTick;
                done.ParentBranch = b.Parent;
                if (r.Batches is { } batches) done.Batches.AddRange(batches);
                else done.Join = new Welcome { Snapshot = b.Head.State.Clone(), Head = b.Head.Head };
                return done;
            }
        }

        SubmitToBranchDone Submit(SubmitToBranch s)
        {
            lock (app.Lock)
            {
                var done = new SubmitToBranchDone { RequestId = s.RequestId, Branch = s.Branch };
                if (app.BranchOf(s.Branch) is not { } b) { done.Error = $"there is no branch \"{s.Branch}\"; ensure it first"; return done; }
                // A submission must be built on the branch's head; otherwise the Core joins again.
                if (s.BaseTick != b.Head.Head) { done.Stale = true; return done; }
                var commands = s.Submit?.Commands ?? new Google.Protobuf.Collections.RepeatedField<Command>();
                var outcome = Apply.Run(b.Head.State, commands, s.Definition);
                var v = app.Land(b, outcome.State, commands, s.Submit?.IntentLabel ?? "", Apply.Diff(b.Head.State, outcome.State));
                done.Batch = v.Batch;
                done.Placed.AddRange(outcome.Placed.Select(p => new NodePlaced { Place = p.Place, Node = p.Node }));
                done.LeftOut.AddRange(outcome.LeftOut);
                done.Notes.AddRange(outcome.Notes);
                done.BranchCommitId = v.Head;
                return done;
            }
        }

        SaveVersionAsDone SaveAs(SaveVersionAs s)
        {
            lock (app.Lock)
            {
                var done = new SaveVersionAsDone { RequestId = s.RequestId };
                // A server model is written to its file in the server's shared area.
                if (s.Server)
                {
                    if (AppState.ServerFile(s.Model) is not { } shared) { done.Error = AppState.NoServer; return done; }
                    s = new SaveVersionAs(s) { Path = shared };
                }
                if (s.Path.Length == 0) { done.Error = "name the file to write"; return done; }
                var state = app.StateAt(s.Branch, s.Tick);
                if (state == null) { done.Error = $"no version {AppState.Hex(s.Tick)} of \"{s.Branch}\""; return done; }
                try { AppState.Write(s.Path, state, s.Tick.IsEmpty ? app.BranchOf(s.Branch)!.Head.Head : s.Tick); }
                catch (Exception e) { done.Error = $"\"{s.Path}\" could not be written: {e.Message}"; return done; }
                done.Path = Path.GetFullPath(s.Path);
                return done;
            }
        }

        /// <summary>A branch's version by the saved revisions so far and its changes since it began: v1.3.</summary>
        string VersionOf(int changes) => $"v{app.Revisions.Count}.{changes}";

        RetrieveDone Retrieve(Retrieve q)
        {
            lock (app.Lock)
            {
                var done = new RetrieveDone { RequestId = q.RequestId };
                // An ask that names no option, steps or revision is for the working copy, main.
                if (q.Option.Length > 0 || (!q.BySteps && q.Revision.Trim().Length == 0))
                {
                    var option = q.Option.Length > 0 ? q.Option : AppState.Main;
                    if (app.BranchOf(option) is not { } ob) { done.Error = $"there is no option \"{option}\""; return done; }
                    done.Branch = ob.Name; done.Tick = ob.Head.Head; done.Label = ob.Name; done.Version = VersionOf(ob.History.Count - 1);
                    return done;
                }
                if (q.BySteps)
                {
                    if (app.BranchOf(q.Branch) is not { } b) { done.Error = $"there is no branch \"{q.Branch}\""; return done; }
                    var at = q.Tick.IsEmpty ? b.History.Count - 1 : b.History.FindIndex(v => v.Head == q.Tick);
                    if (at < 0) { done.Error = $"branch \"{q.Branch}\" has no version {AppState.Hex(q.Tick)}"; return done; }
                    var back = at - (int)q.StepsBack;
                    if (back < 0 || b.History[back].Head.IsEmpty) { done.Error = $"\"{q.Branch}\" has only {at} changes before this version"; return done; }
                    done.Branch = app.Retrieved(b, b.History[back].Head).Name; done.Tick = b.History[back].Head; done.Label = $"{q.StepsBack} back"; done.Version = VersionOf(back);
                    return done;
                }
                var text = q.Revision.Trim();
                var rev = app.Revisions.LastOrDefault(r => string.Equals(r.Name, text, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(r.Version, text, StringComparison.OrdinalIgnoreCase));
                if (rev == null) { done.Error = $"no saved version is named \"{text}\""; return done; }
                done.Branch = app.Retrieved(app.BranchOf(AppState.Main)!, rev.Tick).Name; done.Tick = rev.Tick; done.Version = rev.Version; done.Label = rev.Name;
                return done;
            }
        }

        /// <summary>Each branch's subscriptions at their tick get their pushes; the last push of a
        /// branch's solve says so. A branch whose model holds no member is not solved.</summary>
        async Task Publish(ulong generation, IEnumerable<Subscription> subscriptions, ulong requestId)
        {
            foreach (var group in subscriptions.GroupBy(s => (s.Branch, Tick: AppState.Hex(s.Tick))))
            {
                var (branch, tickHex) = group.Key;
                var tick = group.First().Tick;
                Analysis? a = null; string? why = null;
                lock (app.Lock)
                {
                    var state = app.StateAt(branch, tick);
                    if (state == null) why = $"the app holds no version {tickHex} of \"{branch}\"";
                    else if (!Solved.TryGetValue(tickHex, out a))
                    {
                        a = new Analysis(state, app.Tables);
                        if (tickHex.Length > 0) Solved[tickHex] = a;
                    }
                    if (a != null && a.Members.Count == 0 && a.Surfaces.Count == 0)
                        why = a.Skipped.Count > 0 ? string.Join("; ", a.Skipped) : "the model has no members to solve";
                }
                if (requestId == 0 && a != null)
                {
                    var standing = new VersionLoadStanding { Branch = branch, TickHash = tick };
                    foreach (var c in a.Cases.Where(c => !c.Combination))
                    {
                        var cs = new StandingCase { LoadCase = c.Id.Clone(), Name = c.Name };
                        cs.Notices.AddRange(a.Results[c.Hex].Notices.Concat(a.Skipped).Select(n => new ResultNotice { Severity = ResultNoticeSeverity.Warning, Text = n }));
                        standing.Cases.Add(cs);
                    }
                    await Send(new SessionResponse { VersionLoadStanding = standing });
                }
                if (why != null)
                {
                    if (requestId == 0) await Send(new SessionResponse { VersionNotSolved = new VersionNotSolved { Branch = branch, TickHash = tick, Reason = why } });
                    continue;
                }
                var pushes = group.SelectMany(s => Pushes.For(s, a!).Select(p =>
                {
                    p.Entry = s.Entry; p.Branch = branch; p.TickHash = tick; p.Generation = generation; p.RequestId = requestId;
                    return p;
                })).ToList();
                // A solve always ends with a push that says so, even when no entry had anything to carry.
                if (pushes.Count == 0) pushes.Add(new ResultsPush { Branch = branch, TickHash = tick, Generation = generation, RequestId = requestId });
                pushes[^1].LastOfSolve = true;
                foreach (var p in pushes) await Send(new SessionResponse { Push = p });
            }
        }
    }
}
