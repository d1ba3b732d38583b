/*
 * Builds one structural model per branch of the Members input and sends them to an analysis
 * session. It also reports what the app said and fills the model, element and log outputs. Process
 * turns the input trees into one definition per option through Options, Read, AddElement and
 * AddShape, then makes sure the right model is open. It next asks the session to recompute all
 * options, waits for each solve and hands the resulting versions to Outputs. A session is created
 * lazily under a lock, seeded from a cache text kept in the saved file, and disposed when the
 * component leaves its document. Three caches carry work between runs: per-input readings keyed by
 * source, the last output trees for identical versions and scale, and per-option kept member state
 * at one scale.
 */
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Data.Traits;
using Grasshopper2.Display;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.Undo;
using Grasshopper2.Undo.Actions;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.InputPanel;
using Grasshopper2.UI.Toolbar;

using GrasshopperIO;

using Superstructure.Contracts;
using Superstructure.Grasshopper2.Spike;
using Superstructure.Rhino;

using Path = Grasshopper2.Data.Path;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Opens a model, builds on it, and analyses it, once for each branch of its Members.
/// </summary>
[IoId("d3742649-4edc-429e-b9bc-34b337112399")]
public sealed class ModelComponent : Component, IPinCushion
{
    /// <summary>
    /// Key under which the session's exported cache text is saved; it is read back by the reader
    /// constructor and written by Store.
    /// </summary>
    private static readonly Name BindingsName = new("superstructure.bindings");
    /// <summary>
    /// Key under which the lineage claims made by ClaimLines are saved and restored.
    /// </summary>
    private static readonly Name LineName = new("superstructure.line");
    /// <summary>
    /// The first five indices follow the order of AddInputs, and LogOut follows the five outputs
    /// whose indices 0 to 4 Process fills in a loop, so reordering the pins in AddInputs or
    /// AddOutputs breaks these constants.
    /// </summary>
    private const int SsmIn = 0, PropertiesIn = 1, ModellingIn = 2, MembersIn = 3, LoadsIn = 4, LogOut = 5;
    public const string OpenCategory = "Open";

    /// <summary>
    /// Guards creation and disposal of the session, which can be reached both from a solution run
    /// and from the input panel buttons.
    /// </summary>
    private readonly object _gate = new();
    private ISession? _session;
    /// <summary>
    /// Cache text waiting to be imported into the next session, either loaded from the file or
    /// exported when the last session was dropped.
    /// </summary>
    private string? _cacheBlob;
    /// <summary>
    /// Build number of the app seen on an earlier run; zero means none seen yet, so the first run
    /// only sets the baseline and reports no update.
    /// </summary>
    private uint _seenAppBuild;
    /// <summary>
    /// Lineage claims, replaced wholesale by ClaimLines on every recompute and saved with the
    /// component.
    /// </summary>
    private List<(string, string)> _claims = [];
    /// <summary>
    /// True until the first recompute, and passed to EditMark.Moves so that first run can be told
    /// apart from later ones.
    /// </summary>
    private bool _firstRecompute = true;
    /// <summary>
    /// Passed by reference to LoadDrawing.Note, which may update it for the next run.
    /// </summary>
    private double _heldLoadLength;
    /// <summary>
    /// Output trees and drawings of the last run, reused by Outputs when the versions and scale
    /// repeat; null when nothing reusable was kept.
    /// </summary>
    private Last? _last;
    private List<MemberToDraw>? _drawn;
    /// <summary>
    /// One fixed id per component instance, given to every undo record made by SetFile.
    /// </summary>
    private readonly Guid _fileWrites = Guid.NewGuid();
    /// <summary>
    /// Per-option kept member state from the last Outputs, keyed by branch path text; it is only
    /// handed back while the scale matches the stored one, and the initial scale of 0 matches no
    /// real unit scale.
    /// </summary>
    private (double Scale, Dictionary<string, ModelOutputs.Kept> Kept) _kept =
        (0, new Dictionary<string, ModelOutputs.Kept>(StringComparer.Ordinal));
    /// <summary>
    /// Cached reading of each input, keyed by input index, so unchanged sources are not turned into
    /// shapes again.
    /// </summary>
    private readonly Dictionary<int, InputReading> _readings = new();

    public ModelComponent()
        : base(Places.Nomen(
            "Model",
            "Open, build and analyse a model. Each branch of the Members tree is one option of the model.",
            "Model"))
    {
        // Sets the threading state and the document hook for both newly placed and loaded
        // components.
        Hook();
    }

    public ModelComponent(IReader reader)
        : base(reader)
    {
        // A file saved without a cache or claims leaves the defaults in place.
        if (reader.HasItem(BindingsName))
            _cacheBlob = reader.String(BindingsName);
        if (reader.HasItem(LineName))
            _claims = Lineage.ReadClaims(reader.String(LineName));
        Hook();
    }

    protected override IIcon IconInternal => Icons.Logo() ?? base.IconInternal;

    public override void Store(IWriter writer)
    {
        base.Store(writer);
        // A live session's export is preferred; without one, the text loaded from the file or
        // saved when the last session was dropped is written back, so it survives a save even if
        // no session was ever opened.
        string? blob = _session?.ExportCache() ?? _cacheBlob;
        if (blob is not null)
            writer.String(BindingsName, blob);
        // Claims are always written, even when empty.
        writer.String(LineName, Lineage.WriteClaims(_claims));
    }

    private void Hook()
    {
        Threading = ThreadingState.SpecificGlobal;
        // When the component is removed from its document, the session is disposed but its cache
        // is kept in _cacheBlob for a later session or Store.
        DocumentChanged += (_, e) =>
        {
            if (e.OldDocument is not null && e.NewDocument is null)
                DropSession();
        };
    }

    /// <summary>This component's settings reach it only through input pins, and show here.</summary>
    public IEnumerable<Guid> SupportedPins => PinnedUnits.PinsFor(
        [Quantity.Length, Quantity.Density], true);

    /// <summary>
    /// The order here fixes the index constants SsmIn to LoadsIn.
    /// </summary>
    protected override void AddInputs(InputAdder inputs)
    {
        inputs.AddGeneric(
            "Superstructure Model", "SSM",
            "Model to build on, or a file path (.ssm, .gwa or .xlsx) or server URL to open. Default: a new model.",
            Access.Tree, Requirement.Optional);
        inputs.AddGeneric(
            "Properties", "Ppt", "Sections and materials the members do not already carry.",
            Access.Tree, Requirement.Optional);
        inputs.AddGeneric(
            "Modelling", "Mod",
            "Grid series, gridlines, framings, masses, void cutters and blocks.",
            Access.Tree, Requirement.Optional);
        inputs.AddGeneric(
            "Members", "Mem",
            "Line members, surface members, nodes and supports. "
            + "A line, polyline or arc becomes a line member, a point a node. "
            + "Each branch is one option.",
            Access.Tree, Requirement.Optional);
        inputs.AddGeneric(
            "Loads", "Ld", "Loads, combinations, and load cases the loads do not already carry.",
            Access.Tree, Requirement.Optional);
    }

    /// <summary>
    /// The order here matches the trees returned by Outputs, with the log last at LogOut.
    /// </summary>
    protected override void AddOutputs(OutputAdder outputs)
    {
        outputs.AddGeneric("Superstructure Model", "SSM", "Model with its results, one per option.", Access.Tree);
        outputs.AddGeneric("Properties", "Ppt", "Sections and materials of each option.", Access.Tree);
        outputs.AddGeneric(
            "Modelling", "Mod",
            "Grid series, gridlines, framings, masses, void cutters and blocks of each option.",
            Access.Tree);
        outputs.AddGeneric(
            "Members", "Mem",
            "Line members, surface members, nodes and supports of each option.", Access.Tree);
        outputs.AddGeneric(
            "Loads", "Ld", "Load cases, combinations and loads of each option.", Access.Tree);
        outputs.AddText(
            "Log", "Log",
            "What this update changed in the model, and what the app said of its solve, a line each per option.",
            Access.Tree);
    }

    /// <summary>The members drawn, and any load arrows.</summary>
    protected override void PopulateDisplay(SolutionData result, DisplayBag bag, CancellationToken token)
    {
        // Members are drawn first, then load arrows, using what Outputs noted into the solution
        // data.
        MemberSolids.Show(result, bag, token);
        LoadDrawing.Show(result, bag, Document, token);
    }

    /// <summary>
    /// Widens the base bounds with the bounds of the member solids held in the display cache.
    /// </summary>
    public override global::Rhino.Geometry.BoundingBox DisplayBounds()
        => MemberSolids.Bounds(base.DisplayBounds(), DisplayCache);

    public override void AppendToInputPanel(InputPanel panel)
    {
        base.AppendToInputPanel(panel);
        // The open buttons are enabled only while no wire feeds the model input, since SetFile
        // writes persistent data on that pin.
        bool fresh = Parameters.Input(SsmIn).Inputs.Count == 0;
        using (panel.BeginCategory(OpenCategory))
        {
            var local = new PushButton(null, new Nomen(
                "Open local file…",
                "Pick a model file on this machine: .ssm, or a .gwa, .gwb or .xlsx the app imports."),
                PickLocalFile)
            { Enabled = fresh };
            var server = new PushButton(null, new Nomen(
                "Open from server…",
                "Pick a model on the server this document's app is connected to."),
                PickServerModel)
            { Enabled = fresh };
            panel.AddBar(false, [local, server]);
        }
    }

    private void PickLocalFile()
    {
        string? path = ModelPickers.LocalFile();
        // A null path leaves the component unchanged.
        if (path is not null)
            SetFile(path);
    }

    /// <summary>
    /// Lists models on the connected server; picking one sets this component to open that model.
    /// </summary>
    private void PickServerModel()
    {
        // Without a document there is no session to list models from.
        if (Document is not { } doc)
            return;
        ISession session;
        // A session that cannot be created is shown as a message box, not thrown into the UI.
        try { session = Session(doc); }
        catch (Exception ex)
        {
            ModelPickers.Warn(ex.Message, global::Rhino.UI.ShowMessageIcon.Exclamation);
            return;
        }
        // The chosen model's text is passed to SetFile, as a local file path is.
        ModelPickers.ServerModel(
            session, CoreLoader.Factory, DocumentNamespace.Identity(doc), SetFile);
    }

    private void SetFile(string text)
    {
        var pin = Parameters.Input(SsmIn);
        // Record the edit alone, never the recompute it causes.
        AddUndoRecord(
            new VerbNoun("Set", "File"),
            new PersistentDataAction(pin, _fileWrites));
        // The text becomes a one-item tree, which Options then opens through ModelFile.Open like a
        // typed path or URL.
        pin.PersistentDataWeak = Garden.ITreeFromList(new object[] { text });
        pin.Expire();
        // Expiring the pin alone does not run anything; a new solution is started so the pick
        // takes effect at once.
        Document?.Solution.Start(SolutionMode.Default);
    }

    protected override void Process(IDataAccess access)
    {
        // Without a document there is no session namespace, so nothing is computed and no outputs
        // are set.
        if (Document is not { } doc)
            return;
        // Inputs that give no tree are left null, which Options and Read treat as empty.
        var trees = new ITree?[Parameters.InputCount];
        for (int i = 0; i < trees.Length; i++)
            trees[i] = access.GetITree(i, out var tree) ? tree : null;

        var units = PinnedUnits.Read(access, doc);
        var settings = units.Settings;

        ISession session;
        // Failing to create the session stops the run with an error and no outputs.
        try { session = Session(doc); }
        catch (Exception ex)
        {
            access.AddError("Not loaded", ex.Message);
            return;
        }

        // Options reads every input into one definition per option and also settles which model to
        // open; a problem from opening a named file stops the run.
        var options = Options(access, trees, units, out var target, out var named, out var problem);
        if (problem is not null)
        {
            access.AddError("Cannot open", problem);
            return;
        }

        // With a blank target, no branches in the session and nothing in any option, the run
        // returns before contacting the app, leaving the outputs unset.
        if (target?.IsBlank == true
            && session.Branches.Count == 0
            && options.All(o => o.Item2.GivesNothing))
        {
            return;     // nothing wired in; leave the server and its model alone
        }

        // A null wait means the app cannot be reached yet, and the run stops without outputs.
        var wait = AppWait.Reach(access, session);
        if (wait is null)
            return;

        var notices = new List<string>();
        if (wait.Notice is not null)
            notices.Add(wait.Notice);
        // An update is reported only when an earlier build was seen and this one is higher; for
        // example a stored 41 and a reported 42 adds a notice, while a stored 0 adds none.
        if (_seenAppBuild != 0 && wait.AppBuild > _seenAppBuild)
            notices.Add(ModelLog.AppUpdated(wait.AppRelease));
        // A reported build of zero does not overwrite the stored one.
        if (wait.AppBuild != 0)
            _seenAppBuild = wait.AppBuild;

        // Only a model named by text is fetched as its latest version first, in the current length
        // settings; a model reached from a fed version skips this step.
        if (named && target is not null)
        {
            var latest = AppWait.Value(access, session.Latest(target, settings.Length), $"opening {target}", session);
            if (latest is null)
                return;
            if (latest.Error is not null || latest.Main is null)
            {
                access.AddError(
                    "Not opened",
                    $"Could not open {target}: {latest.Error ?? "no model came back"}");
                return;
            }
            notices.Add(ModelLog.Opened(target));
        }

        // The model is opened only when the session's state does not already show the target.
        if (target is not null && !target.IsShownBy(session.State))
        {
            // A fault is turned into its message and success into the returned text or an empty
            // string, so an empty result means the model opened and any other text is the failure.
            var opened = session.OpenModel(target)
                .ContinueWith(
                    t => t.IsFaulted ? t.Exception?.GetBaseException().Message ?? "failed" : t.Result ?? "",
                    TaskScheduler.Default);
            string? failure = AppWait.Value(access, opened, $"opening {target}", session);
            // Null from AppWait.Value means the wait did not finish, and the run stops.
            if (failure is null)
                return;
            if (failure.Length > 0)
            {
                access.AddError("Not opened", $"Could not open {target}: {failure}");
                return;
            }
        }

        // Claims lineage before the recompute; this also replaces _claims, which Store saves.
        var requests = ClaimLines(options);

        // The recompute runs on the thread pool with no timeout and may launch the app, and
        // AppWait.Value does the waiting.
        var outcomes = AppWait.Value(
            access,
            Task.Run(() => session.Recompute(
                InstanceId,
                requests,
                new RecomputeOptions(MayLaunch: true),
                Timeout.InfiniteTimeSpan)),
            "sending the model",
            session);
        if (outcomes is null)
            return;

        // Edit marks move only when EditMark.Moves agrees, given whether this is the first
        // recompute.
        if (EditMark.Moves(_firstRecompute, outcomes))
            EditMarks.Sent(doc);
        _firstRecompute = false;

        // Outcomes are matched to options by path text; ToDictionary throws if two outcomes share
        // a path.
        var byOption = outcomes.ToDictionary(o => o.Path, StringComparer.Ordinal);
        var made = new List<(Path, ModelVersion)>();
        var worked = new List<Path>();
        var notes = new List<List<string>>();

        // An option with no outcome is skipped entirely, appearing in neither the log nor the
        // outputs.
        foreach (var (id, _) in options)
        {
            string key = OptionBranch.PathText(id.ToString());
            // Messages are prefixed with the option's path only when there is more than one
            // option.
            string label = options.Count > 1 ? $"Option {key}: " : "";
            if (!byOption.TryGetValue(key, out var outcome))
                continue;
            var said = new List<string>();
            worked.Add(id);
            notes.Add(said);

            foreach (string warning in outcome.Report.Warnings)
                access.AddWarning("Warning", $"{label}{warning}");
            // An option the app did not update gets an error and a "Not updated" log line, and
            // adds no version to the outputs.
            if (ModelLog.WhyNotUpdated(outcome) is (var code, var reason))
            {
                access.AddError(code, $"{label}{reason}");
                said.Add("Not updated");
                continue;
            }

            said.Add(ModelLog.Of(outcome.Report, wait.Connected, outcome.StaleRemoved));

            // A version is present once WhyNotUpdated has found nothing wrong.
            var version = outcome.Version!;
            made.Add((id, version));
            // The version joins the outputs before the solve is awaited, so an unsolved option
            // still shows its model.
            var computed = session.StandingReady(version);
            // If the wait for loads does not finish, the whole run stops without setting any
            // outputs.
            if (!AppWait.For(access, computed, $"placing the loads of {version}", session))
                return;
            // A successful task returning null means the solve went through; otherwise the text
            // returned, the fault message or "cancelled" is the problem.
            string? solveProblem = computed.IsCompletedSuccessfully ? computed.Result : computed.Exception?.GetBaseException().Message ?? "cancelled";
            if (solveProblem is not null)
            {
                access.AddError("Not solved", $"{label}{ModelLog.Sentence(solveProblem)}");
                said.Add(ModelLog.NotSolved(solveProblem));
                continue;
            }

            var standing = session.Standing(version);
            foreach (var line in standing.Said)
            {
                // Each standing notice keeps its own case as the message title; only error
                // severity becomes an error, all else a warning.
                if (line.Severity == NoticeSeverity.Error) access.AddError(line.Case, $"{label}{line.Text}");
                else access.AddWarning(line.Case, $"{label}{line.Text}");
            }
            said.AddRange(ModelLog.OfLoads(standing));
        }

        // What the app said of this input goes on the first option's log; if that option did not
        // come through, on a branch of its own ahead of the rest.
        if (notices.Count > 0)
        {
            // If the first option had no outcome, a branch for it is put at the front; for example
            // options {0} and {1} with only {1} answered end with log branches {0} holding the
            // notices and {1} holding its own lines.
            if (options.Count == 0 || !byOption.ContainsKey(OptionBranch.PathText(options[0].Item1.ToString())))
            {
                worked.Insert(0, options.Count > 0 ? options[0].Item1 : new Path([0]));
                notes.Insert(0, []);
            }
            notes[0].AddRange(notices);
        }

        // Outputs returns the five element trees in output order, so index i lands on output i.
        var outputs = Outputs(access, made, units.MetresPerUnit, doc);
        for (int i = 0; i < outputs.Length; i++)
            access.SetTree(i, outputs[i]);
        // Each log branch lines up with a worked path, the notes list staying the same length as
        // the paths.
        access.SetTree(LogOut, Garden.TreeFromArrays(new Paths(worked), notes.Select(n => n.ToArray()).ToArray()));
    }

    private ITree[] Outputs(IDataAccess access, List<(Path, ModelVersion)> made, double scale, Document doc)
    {
        // The same versions at the same scale: the trees and drawings of the last time stand.
        if (_last is { } last && last.Scale == scale && last.Options.Count == made.Count
            && last.Options.Zip(made).All(x =>
                x.First.Item1.ToString() == x.Second.Item1.ToString()
                && ReferenceEquals(x.First.Item2, x.Second.Item2)))
        {
            // Reused drawings must still be noted into this run's solution data for
            // PopulateDisplay to find them.
            MemberSolids.Note(access, last.Drawn);
            if (last.Loads is not null)
                LoadDrawing.Note(access, last.Loads);
            return last.Trees;
        }

        List<Path> paths = [];
        List<object[]> models = [];
        // One list per output tree: properties, modelling, members and loads, in that order.
        var perOption = new List<object[]>[] { [], [], [], [] };
        List<MetaData[]> memberMeta = [], modellingMeta = [], loadMeta = [];
        List<(Path, ModelVersion)> shown = [];
        List<(MemberSpec, MetaData?)> lines = [];
        var loadsOn = new List<MarkOn>();
        var kept = new Dictionary<string, ModelOutputs.Kept>(StringComparer.Ordinal);

        foreach (var (id, version) in made)
        {
            var look = AppWait.Rows(access, version);
            // An option whose rows are not available is left out of every output tree, and its
            // absence keeps this result from being cached.
            if (look is null)
                continue;
            shown.Add((id, version));
            paths.Add(id);
            models.Add([version]);
            perOption[0].Add(ModelGroups.Properties(look).ToArray());

            var (modelling, modellingOut) = ModelOutputs.Modelling(look, version, scale, doc);
            perOption[1].Add(modelling);
            modellingMeta.Add(modellingOut);

            string key = id.ToString();
            // Kept state from the last run is only passed on when the scale has not changed.
            var prior = _kept.Scale == scale ? _kept.Kept.GetValueOrDefault(key) : null;
            var share = ModelOutputs.Of(look, version, scale, doc, prior);
            kept[key] = share.Kept;
            perOption[2].Add(share.Members);
            memberMeta.Add(share.MemberMeta);
            lines.AddRange(share.Lines);
            perOption[3].Add(share.Loads);
            loadMeta.Add(share.LoadMeta);
            // Each load carried by an element becomes glyphs at the current scale, tied to the
            // element that carries it.
            foreach (var (carried, owner) in share.LoadsOn)
                foreach (var glyph in LoadMark.Of(carried, scale))
                    loadsOn.Add(new MarkOn(glyph, owner));
        }

        // The previous drawing list is handed in so MemberSolids.Keep can reuse it; exact reports
        // whether the result can be cached.
        var drawn = MemberSolids.Keep(access, Document, lines, scale, out var exact, _drawn);
        _drawn = drawn;
        // Kept state is replaced wholesale, so options that vanished lose theirs.
        _kept = (scale, kept);
        var loads = LoadDrawing.Note(access.CustomData, loadsOn, scale, ref _heldLoadLength);

        var at = new Paths(paths);
        var trees = new[]
        {
            Garden.TreeFromArrays(at, models.ToArray()),
            Garden.TreeFromArrays(at, perOption[0].ToArray()),
            Garden.TreeFromArrays(at, perOption[1].ToArray(), modellingMeta.ToArray()),
            Garden.TreeFromArrays(at, perOption[2].ToArray(), memberMeta.ToArray()),
            Garden.TreeFromArrays(at, perOption[3].ToArray(), loadMeta.ToArray()),
        };
        // The result is cached only when every made option was shown and the drawing was exact;
        // otherwise the next run rebuilds.
        _last = shown.Count == made.Count && exact ? new Last(shown, scale, trees, drawn, loads) : null;
        return trees;
    }

    /// <summary>
    /// The options, one per branch of Members, each a definition filled from the inputs; also the
    /// model to open, whether it was named, and any problem opening it.
    /// </summary>
    private List<(Path, Definition)> Options(IDataAccess access, ITree?[] trees, Units units,
        out ModelTarget? target, out bool named, out string? problem)
    {
        var settings = units.Settings;
        named = false;
        problem = null;

        // Every branch of Members makes its own model; with none, one model still comes of the
        // other inputs.
        ITree? members = trees[MembersIn];
        // With no Members branches there is still one option, at path {0}, built from the other
        // inputs.
        var paths = members is { PathCount: > 0 }
            ? Enumerable.Range(0, members.PathCount).Select(i => members.Paths[i]).ToList()
            : [new Path([0])];
        // Every option starts with the same settings and unit scale.
        var options = paths
            .Select(p => (p,
                new Definition
                {
                    Settings = settings,
                    MetresPerUnit = units.MetresPerUnit,
                    LinesByArrival = true,
                }))
            .ToList();
        // Maps a Members branch's path text to the index of its option.
        var indexOf = new Dictionary<string, int>(StringComparer.Ordinal);
        for (int i = 0; i < options.Count; i++)
            indexOf[options[i].Item1.ToString()] = i;
        // Gives the Members branch an item came from, as path text, from its arrival.
        var pathOf = SourceTrees.PathIn(trees[MembersIn]);

        // One row store is shared by every input of this run; Put and Loads run on it only after
        // all inputs are read.
        var rows = new OwnRows(access);
        var pieces = new MemberPieces(units.MetresPerUnit, units.ToleranceM);
        var modelling = new ModellingShapes(units);
        foreach (var item in Read(access, MembersIn, trees[MembersIn], units, rows))
        {
            // An item whose branch matches no option is dropped without a message.
            if (indexOf.TryGetValue(pathOf(item.Item, item.At), out int j))
                AddElement(access, options[j].Item2, item, "Members", pieces, units, modelling);
        }
        target = null;
        bool fedModel = false;
        var holder = new OneModel();

        // The other inputs go branch by branch onto the options; their last branch serves every
        // option beyond it.
        foreach (int input in new[] { SsmIn, PropertiesIn, ModellingIn, LoadsIn })
        {
            var tree = trees[input];
            if (tree is null || tree.PathCount == 0)
                continue;
            var branches = Enumerable.Range(0, tree.PathCount).Select(i => tree.Paths[i].ToString()).ToList();
            var pathOf2 = SourceTrees.PathIn(tree);
            var byBranch = Read(access, input, tree, units, rows)
                .GroupBy(x => pathOf2(x.Item, x.At))
                .ToDictionary(g => g.Key, g => g.ToList());
            for (int j = 0; j < options.Count; j++)
            {
                // Branches are matched by position, not path; for example with Loads in two
                // branches and three options, option 0 takes branch 0 and options 1 and 2 take
                // branch 1.
                if (!byBranch.TryGetValue(branches[Math.Min(j, branches.Count - 1)], out var items))
                    continue;
                var into = options[j].Item2;
                foreach (var read in items)
                {
                    object item = read.Item;
                    var at = read.At;
                    var meta = read.Meta;
                    if (input == SsmIn)
                    {
                        if (item is string text && !string.IsNullOrWhiteSpace(text))
                        {
                            // Only the first file problem is reported, and the item that caused it
                            // is skipped.
                            var target2 = ModelFile.Open(text.Trim(), out string? fileProblem);
                            if (fileProblem is not null)
                            {
                                problem ??= fileProblem;
                                continue;
                            }
                            // Named is set only when the holder accepts a target given as text.
                            if (target2 is not null && holder.Offer(target2, text.Trim()))
                                named = true;
                        }
                        else if (item is ModelVersion fed && fed.Opened is { } opened)
                        {
                            // A fed version that was opened from somewhere offers that source as
                            // the target but does not count as named, so no latest version is
                            // fetched for it.
                            holder.Offer(opened, ModelFile.Name(opened));
                        }
                        else if (item is ModelVersion version)
                        {
                            // Only the first version fed into an option becomes what that option
                            // builds on; any fed version stops the fallback target below.
                            if (into.BuiltOn is null)
                                into.BuiltOn = version;
                            fedModel = true;
                        }
                        else
                        {
                            access.AddWarning(
                                "Not a model",
                                $"Superstructure Model: a {ModelEntity.Plain(item).GetType().Name} is not "
                                + "a model, a file path or a server URL; left out.");
                        }
                    }
                    else if (input == ModellingIn)
                    {
                        AddElement(access, into, read, "Modelling", pieces, units, modelling);
                    }
                    else if (input == PropertiesIn)
                    {
                        if (item is SectionSpec s)
                            into.Sections.Add(s);
                        else if (item is MaterialSpec m)
                            into.Materials.Add(m);
                        else
                            access.AddWarning("Not a property", $"Properties: a {ModelEntity.Plain(item).GetType().Name} is not a section or a material; left out.");
                    }
                    else
                    {
                        // Loads.AddTo gets the first chance at the item; only what it rejects is
                        // tried as a case, a combination or geometry carrying loads.
                        if (!Loads.AddTo(into, item, null))
                        {
                            if (item is LoadCaseSpec lc)
                                into.Cases.Add(lc);
                            else if (item is CombinationSpec comb)
                                into.Combinations.Add(comb);
                            else
                            {
                                var kind = MemberLoads.CarriedBy(item, meta, out var loaded);
                                if (kind == LoadedKind.Curve)
                                {
                                    var curve = MemberValues.AsCurve(item);
                                    // A curve's loads go to the members along it, to the free
                                    // areas and to the surfaces it lies in.
                                    pieces.AddLoaded(into, at, curve!, meta!, loaded);
                                    pieces.AddFreeAreas(into, at, curve!, loaded);
                                    pieces.AddInSurfaces(into, at, curve!, meta!, loaded);
                                }
                                else if (kind == LoadedKind.Point)
                                    pieces.AddPointLoads(into, at, RhinoGeometry.ToMetres((global::Rhino.Geometry.Point3d)ModelEntity.Plain(item), units.MetresPerUnit), loaded, -1);
                                else if (kind == LoadedKind.Surface)
                                    pieces.AddLoadedSurface(into, at, item, meta!, loaded);
                                else
                                {
                                    access.AddWarning(
                                        "Not a load",
                                        $"Loads: a {ModelEntity.Plain(item).GetType().Name} is not a load, "
                                        + "a load case or a combination; left out.");
                                }
                            }
                        }
                    }
                }
            }
        }

        // Only one model can be opened; the holder decides which of the offered targets stands.
        target = holder.Target;
        // Pieces and modelling shapes are written out only after every input has added to them.
        pieces.Put(access, rows);
        modelling.Put(access);
        foreach (var (_, def) in options)
            rows.Loads(def);
        if (holder.Warning("Superstructure Model") is { } ssm)
            access.AddWarning("One model", ssm);
        // Nothing named or fed: open the model the options came from, or a blank one.
        if (target is null && !fedModel)
            target = options.SelectMany(o => Lineage.Origins(o.Item2)).FirstOrDefault() is { } origin
                ? origin.Opened
                : ModelTarget.Blank;
        return options;
    }

    /// <summary>
    /// Most specs are copied with their arrival set, so later steps can trace them to the item that
    /// made them; elastic foundations, gridlines and grid series are added as given.
    /// </summary>
    private static void AddElement(
        IDataAccess access,
        Definition def,
        ReadItem read,
        string input,
        MemberPieces pieces,
        Units units,
        ModellingShapes modelling)
    {
        object item = read.Item;
        var at = read.At;
        var meta = read.Meta;
        switch (item)
        {
            case MemberSpec element:
                def.Members.Add(element with { At = at });
                break;
            case SurfaceSpec element:
                def.Surfaces.Add(element with { At = at });
                break;
            case NodeSpec element:
                def.Nodes.Add(element with { At = at });
                break;
            case SupportSpec element:
                def.Supports.Add(element with { At = at });
                break;
            case EdgeSupportSpec element:
                def.EdgeSupports.Add(element with { At = at });
                break;
            case ElasticFoundationSpec element:
                def.ElasticFoundations.Add(element);
                break;
            case VoidCutterSpec element:
                def.VoidCutters.Add(element with { At = at });
                break;
            case MassSpec element:
                def.Masses.Add(element with { At = at });
                break;
            // These cases must stay above the plain framing and block cases, or generated ones
            // would be added too.
            case FramingSpec { Generated: true }:
            case BlockSpec { Generated: true }:
                access.AddRemark("Left out", $"{input}: a framing or block that a mass generated was left out.");
                break;
            case FramingSpec element:
                def.Framings.Add(element with { At = at });
                break;
            case BlockSpec element:
                def.Blocks.Add(element with { At = at });
                break;
            case GridlineSpec element:
                def.Gridlines.Add(element);
                break;
            case GridSeriesSpec element:
                def.GridSeries.Add(element);
                break;
            default:
                // Anything else is modelling geometry, or geometry read into members, nodes,
                // supports and loads, a part at a time.
                bool seen = modelling.Add(access, def, item, meta, at, input);
                foreach (var shape in read.Shapes ?? [])
                    AddShape(access, def, item, shape.Part <= 0 ? at : at with { Part = shape.Part }, meta, input, pieces, shape, seen);
                break;
        }

    }

    private static void AddShape(
        IDataAccess access,
        Definition def,
        object item,
        Arrival at,
        MetaData? meta,
        string input,
        MemberPieces pieces,
        ItemShape shape,
        bool isModelling)
    {
        if (isModelling && shape.Kind == ShapeKind.LineMember)
            return;       // already placed above, where its properties follow

        switch (shape.Kind)
        {
            case ShapeKind.Support:
            case ShapeKind.Node:
            {
                // Loads are only looked for when the item has metadata.
                var carried = meta is null ? null : MemberLoads.Of(item, meta);
                if (shape.Spec is SupportSpec support)
                {
                    def.Supports.Add(support with { At = at });
                    if (meta is not null)
                        pieces.AddSupport(def, def.Supports.Count - 1, meta);
                    if (carried is not null)
                        pieces.AddPointLoads(def, at, shape.Point, carried, def.Supports.Count - 1);
                }
                else
                {
                    if (carried is not null)
                        pieces.AddPointLoads(def, at, shape.Point, carried, -1);
                    def.Nodes.Add((shape.Spec as NodeSpec)! with { At = at });
                }
                break;
            }
            case ShapeKind.SurfaceMember:
                if (shape.Spec is SurfaceSpec surface)
                {
                    def.Surfaces.Add(surface with { At = at });
                    // Values are added for the first part only, so an item split into parts is not
                    // counted more than once.
                    if (shape.Part == 0)
                        pieces.AddSurface(def, def.Surfaces.Count - 1, at, item, meta);
                }
                else
                    access.AddWarning("Left out", $"{input}, item {at.Index} of {at.Path}: the surface cannot be a surface member: {shape.Why}; left out.");
                break;
            case ShapeKind.LineMember:
                // Loads carried by the curve are added for the first part only, even if the curve
                // cannot become a member.
                if (shape.Part == 0 && meta is not null)
                    if (MemberLoads.Of(item, meta) is { } keeps)
                    {
                        // Loads the curve carries go on the free areas and the surfaces it lies in.
                        pieces.AddFreeAreas(def, at, shape.Curve!, keeps);
                        pieces.AddInSurfaces(def, at, shape.Curve!, meta, keeps);
                    }
                if (shape.Spec is MemberSpec member)
                {
                    def.Members.Add(member with { At = at });
                    // Values are added only when the shape says it has them, and only for the
                    // first part.
                    if (shape.Values && shape.Part == 0)
                        pieces.Add(def, input, def.Members.Count - 1, item, meta);
                }
                else
                    access.AddWarning("Left out", $"{input}, item {at.Index} of {at.Path}: the curve cannot be a line member: {shape.Why}; left out.");
                break;
            case ShapeKind.FreeLoad:
                // A free load needs metadata that yields loads; it goes on areas and surfaces when
                // it has a curve, else at its point.
                if (shape.Part == 0 && meta is not null
                    && MemberLoads.Of(item, meta) is { } load)
                {
                    if (shape.Curve is { } curve)
                    {
                        pieces.AddFreeAreas(def, at, curve, load);
                        pieces.AddInSurfaces(def, at, curve, meta, load);
                    }
                    else
                        pieces.AddPointLoads(def, at, shape.Point, load, -1);
                }
                break;
            default:
                // Any other kind is reported as left out by the modelling shapes.
                ModellingShapes.LeftOut(access, item, at, input);
                break;
        }
    }

    /// <summary>
    /// Claims a line for each option, following its parent's branch where it has one, and makes
    /// the requests for the recompute.
    /// </summary>
    private List<OptionRequest> ClaimLines(List<(Path, Definition)> options)
    {
        (var forks, _claims) = Lineage.ClaimLines(
            [.. options.Select(option =>
                (Key: $"{InstanceId:N}/{OptionBranch.PathText(option.Item1.ToString())}",
                    Ancestor: Lineage.Parent(option.Item2, out _)?.Branch))],
            [], _claims);
        // Forks come back in the order of the options, so index i belongs to option i.
        return [.. options.Select(
            (option, i) => new OptionRequest(option.Item1.ToString(), option.Item2, forks[i]))];
    }

    /// <summary>
    /// The session is created once under the lock and reused until DropSession clears it.
    /// </summary>
    private ISession Session(Document doc)
    {
        lock (_gate)
        {
            if (_session is not null)
                return _session;
            var session = CoreLoader.Factory.Create(
                DocumentNamespace.Of(doc),
                "Grasshopper",
                ShellBuild.Number,
                DocumentNamespace.Identity(doc));
            // An unsaved document gives an empty definition name.
            session.DefinitionName = doc.File is { HasPath: true } file
                ? System.IO.Path.GetFileNameWithoutExtension(file.Path) : "";
            // The cache from the file or a dropped session is imported before first use.
            if (_cacheBlob is not null)
                session.ImportCache(_cacheBlob);
            _session = session;
            return session;
        }
    }

    private void DropSession()
    {
        lock (_gate)
        {
            // The cache is exported before the session is disposed; without a session the stored
            // text is kept as it was.
            _cacheBlob = _session?.ExportCache() ?? _cacheBlob;
            _session?.Dispose();
            _session = null;
        }
    }

    /// <summary>
    /// Last run's options, scale, output trees and drawings, compared by Outputs before rebuilding.
    /// </summary>
    private sealed record Last(List<(Path, ModelVersion)> Options, double Scale, ITree[] Trees, List<MemberToDraw> Drawn, LoadsToDraw? Loads);

    /// <summary>
    /// Shapes are made only for Members and Modelling; other inputs leave them null.
    /// </summary>
    private sealed record ReadItem(object Item, Arrival At, MetaData? Meta, IReadOnlyList<ItemShape>? Shapes);

    /// <summary>Everything about one input, by the source feeding it.</summary>
    private sealed record SourceReading(ITree Tree, List<ReadItem> Items);

    /// <summary>
    /// What an input holds, item by item and source by source. A source's reading is kept while the
    /// units stay and its tree is the one read last, so an unchanged source is not read again.
    /// </summary>
    private IEnumerable<ReadItem> Read(IDataAccess access, int input, ITree? merged, Units units, OwnRows own)
    {
        if (!_readings.TryGetValue(input, out var reading))
            _readings[input] = reading = new InputReading();
        bool sameUnits = reading.MetresPerUnit == units.MetresPerUnit
            && reading.ToleranceM == units.ToleranceM;
        // The whole input counts as unchanged only if the last reading finished, the units match
        // and the input did not change.
        var nothingChanged = sameUnits && reading.Complete && !access.HasInputChanged(input);
        // Complete is cleared first, so a reading that stops partway is never reused.
        reading.Complete = false;
        reading.MetresPerUnit = units.MetresPerUnit;
        reading.ToleranceM = units.ToleranceM;

        bool geometric = input is MembersIn or ModellingIn;
        var sources = new Dictionary<Guid, SourceReading>();
        var current = new List<SourceReading>();
        foreach (var (source, tree) in SourceTrees.BySource(Parameters.Input(input), merged))
        {
            // A source is reused when units match and either nothing changed or it feeds the very
            // same tree object as before.
            if (sameUnits && reading.Sources.TryGetValue(source, out var previous)
                && (nothingChanged || ReferenceEquals(previous.Tree, tree)))
            {
                sources[source] = previous;
                current.Add(previous);
                continue;
            }
            var items = new List<ReadItem>();
            foreach (var (item, at, meta) in SourceTrees.Items(tree, source))
                items.Add(new ReadItem(
                    item,
                    at,
                    meta,
                    geometric ? MemberShapes.Many(item, meta, units.MetresPerUnit, units.ToleranceM).Select(own.Of).ToList() : null));
            SourceReading one = new(tree, items);
            sources[source] = one;
            current.Add(one);
        }

        // Readings are kept only when the row store reports everything read; otherwise the next
        // run reads every source again.
        reading.Complete = own.AllRead;
        reading.Sources = reading.Complete ? sources : new Dictionary<Guid, SourceReading>();
        return current.SelectMany(r => r.Items);
    }

    /// <summary>One input's last reading, kept in case the units did not move.</summary>
    private sealed class InputReading
    {
        public double MetresPerUnit;
        public double ToleranceM;
        public bool Complete;
        public Dictionary<Guid, SourceReading> Sources = new();
    }
}
