using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Superstructure.Contracts;
using Rhino;
using Rhino.UI;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;

namespace Superstructure.Grasshopper.Components;

/// <summary>One solve per model instance, not one per option: the definition is a tree, each branch
/// one option, and every option rides one session and one request.
/// </summary>
public sealed class ModelComponent : GH_Component
{
    // The inputs are written out in this function only, so their indexes live in one place.
    const int SsmIn = 0, PropertiesIn = 1, ModellingIn = 2, MembersIn = 3, LoadsIn = 4, SettingsIn = 5;

    // A renewed namespace disposes the old session on a background task.
    ISession? _session;

    /// <summary>The session's binding blob as of the last save or read, kept with the document.</summary>
    string? _cacheBlob;

    /// <summary>The model the inputs last asked for.</summary>
    ModelTarget? _seenTarget;

    /// <summary>
    /// The last nonzero app build reported; zero means none seen yet.
    /// </summary>
    uint _seenAppBuild;

    /// <summary>The target the app was last asked to open, and how many times the app had
    /// announced a model by then.</summary>
    ModelTarget? _landedTarget;

    /// <summary>
    /// The _welcomes count at the last successful open.
    /// </summary>
    int _landedWelcomes;

    /// <summary>
    /// The number of model announcements from the current session, bumped off the UI thread.
    /// </summary>
    int _welcomes;

    const string NotUpdated = "Not updated";

    /// <summary>The option namespace of this instance, saved with the document.</summary>
    Guid _namespace = Guid.NewGuid();

    /// <summary>
    /// True until the first recompute of the current session; reset when the session is dropped or
    /// renewed.
    /// </summary>
    bool _firstRecompute = true;

    public ModelComponent()
        : base("Model", "Model",
            "Open, build and analyse a model. Each branch of the Members tree is one option of the model.",
            "Superstructure", Ribbon.Group("Model")) { }

    public override Guid ComponentGuid => new("d3742649-4edc-429e-b9bc-34b337112399");
    protected override Bitmap? Icon => Icons.Get("superstructure");
    public override GH_Exposure Exposure => GH_Exposure.primary;

    /// <summary>The session, if one has been created.</summary>
    internal ISession? SessionIfAny => _session;

    /// <summary>The claims this instance last made.</summary>
    internal IReadOnlyList<(string Area, string? Origin)> Claims => _claims;
    List<(string Area, string? Origin)> _claims = new();

    /// <summary>The general settings group of this solve, null while it is not wired. See
    /// DefinitionSettings for how it meets the Model settings.</summary>
    internal SettingsSpec? WiredSettings { get; private set; }

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(new ModelParam(), "Superstructure Model", "SSM",
            "Model to build on, or a file path (.ssm, .gwa, .gwb or .xlsx) or server URL to open. "
            + "Right-click to pick one. Default: a new model.", GH_ParamAccess.tree);
        p.AddParameter(new PropertiesParam(), "Properties", "Ppt",
            "Sections and materials the members do not already carry.", GH_ParamAccess.tree);
        p.AddParameter(new ModellingParam(), "Modelling", "Mod",
            "Grid series, gridlines, framings, masses, void cutters and blocks.", GH_ParamAccess.tree);
        p.AddParameter(new MembersParam(), "Members", "Mem",
            "Line members, surface members, nodes and supports. A line, polyline or arc becomes a "
            + "line member, a planar surface a surface member, a point a node. Each branch is one option.",
            GH_ParamAccess.tree);
        p.AddParameter(new LoadsParam(), "Loads", "Ld",
            "Loads, combinations, and load cases the loads do not already carry.", GH_ParamAccess.tree);
        p.AddParameter(new SettingsParam(), "Settings", "Set",
            "Units and snap tolerance, from Model settings.", GH_ParamAccess.tree);
        // Optional, so the component solves when nothing is connected to an input.
        for (var i = 0; i < p.ParamCount; i++)
            p[i].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddParameter(new ModelParam(), "Superstructure Model", "SSM",
            "Model with its results, one per option.", GH_ParamAccess.tree);
        p.AddParameter(new PropertiesParam(), "Properties", "Ppt",
            "Sections and materials of each option.", GH_ParamAccess.tree);
        p.AddParameter(new ModellingParam(), "Modelling", "Mod",
            "Grid series, gridlines, framings, masses, void cutters and blocks of each option.", GH_ParamAccess.tree);
        p.AddParameter(new MembersParam(), "Members", "Mem",
            "Line members, surface members, nodes and supports of each option.", GH_ParamAccess.tree);
        p.AddParameter(new LoadsParam(), "Loads", "Ld",
            "Load cases, combinations and loads of each option.", GH_ParamAccess.tree);
        p.AddParameter(new SettingsParam(), "Settings", "Set",
            "Units and snap tolerance of each option.", GH_ParamAccess.tree);
        p.AddTextParameter("Log", "Log",
            "What this update changed in the model, a line per option.", GH_ParamAccess.tree);
    }

    protected override void AfterSolveInstance()
    {
        base.AfterSolveInstance();
        // Section outlines are learned after each solve, once the outputs are set.
        SectionOutlines.LearnFrom(this);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        ISession session;
        var document = OnPingDocument();
        var settings = ApplySettings(Settings());

        // A new length unit reads the geometry again first; the model is updated after that.
        if (DefinitionSettings.LengthChangedInThisSolution(document))
        {
            AppWait.NoAnswer(this, "The length unit is now " + settings.Length
                + ". Geometry is read again in it, then the model is updated.");
            return;
        }

        try
        {
            session = Session();

            // A session that introduced itself under another definition name starts again.
            var name = DefinitionName();
            // A fresh hello drops the session, and DropSession exports its cache first, so the
            // bindings carry over to the new one.
            if (DefinitionNaming.NeedsFreshHello(session.DefinitionName, name, session.State))
            {
                DropSession();
                session = Session();
            }
        }
        catch (Exception e)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not loaded: " + e.Message);
            return;
        }

        // A model built on a component that has no answer from the app is not updated either.
        if (UpstreamUnanswered() is {} blocked)
        {
            AppWait.NoAnswer(this, "Not updated: " + blocked.NickName
                + " has no answer from the app. See its message.");
            return;
        }

        var options = Options(settings, out var target, out var named, out var loadProblem);
        if (loadProblem != null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, loadProblem);
            return;
        }

        // Everything from here talks to whatever the app holds, so an app that is not there is
        // reported as one, not thrown.
        var state = AppWait.Reach(this, session, true);
        if (state is null) return;

        if (document != null) AppUpdate.Watch(document, session);

        var log = new List<string>();
        if (state.Notice != null) log.Add(state.Notice);
        // Only a rise over a build already seen is logged; the first answer after a load only
        // records the build.
        if (_seenAppBuild != 0 && state.AppBuild > _seenAppBuild)
            log.Add("Superstructure updated itself to " + state.AppRelease);
        if (state.AppBuild != 0) _seenAppBuild = state.AppBuild;

        // A model the inputs name is brought to its latest first.
        if (named && target is {} opened)
        {
            var latest = AppWait.Value(this, session.Latest(opened, WiredSettings?.Length),
                $"opening {opened}", session);
            // A null means AppWait has already reported the failure on the component.
            if (latest is null) return;     // the app failed while holding it; its message is up
            if (latest.Error != null || latest.Main is null)
            {
                AppWait.NoAnswer(this, $"Could not open {opened}: {latest.Error ?? "no model came back"}");
                return;
            }
            log.Add($"Opened {opened} · main at its latest");
        }

        // The named model is the canvas's base, and the options are built on that model.
        if (target is {} want)
        {
            // The first target seen is never a switch, because _seenTarget starts null.
            var switched = _seenTarget != null && want != _seenTarget;
            _seenTarget = want;
            if (!EnsureModel(session, want, switched)) return;
        }

        if (document != null)
        {
            // The options of Model components deleted from this document are removed first.
            var left = DocumentNamespace.Left(document);
            if (left != null && left.Count > 0)
            {
                var remove = Task.Run(() => session.RemoveBranches(left));
                if (!AppWait.For(this, remove, "removing the options of deleted Model components",
                        session))
                    return;
                // If removal faulted or was cancelled, all of them stay marked as left and are
                // tried again on a later solve.
                DocumentNamespace.StillLeft(document,
                    remove.IsCompletedSuccessfully ? remove.Result : left);
            }
        }

        var requests = ClaimLines(options);
        var recompute = new RecomputeOptions(true);

        var component = ComponentKeys.Id(this);

        // What each option's member ends carry, registered before the recompute.
        if (document != null)
            MemberEnds.Set(document, component,
                requests.Select(r => (IEnumerable<MemberSpec>)r.Definition.Members));

        var outcomes = AppWait.Value(this,
            Task.Run(() => session.Recompute(component, requests, recompute, Timeout.InfiniteTimeSpan)),
            "updating the model", session);
        if (outcomes is null) return;

        // Only the first recompute of a session counts as _firstRecompute; it is reset whenever
        // the session is dropped or renewed.
        if (EditMark.Moves(_firstRecompute, outcomes) && document != null)
            EditMarks.Sent(document);
        _firstRecompute = false;
        // The state is read again so that Describe sees the connection as it is after the
        // recompute.
        state = session.State;

        var byPath = outcomes.ToDictionary(o => o.Path, StringComparer.Ordinal);
        var svalues = new GH_Structure<ModelGoo>();
        var pvalues = new GH_Structure<SettingsGoo>();
        var lvalues = new GH_Structure<GH_String>();
        var elements = new[] { new GH_Structure<IGH_Goo>(), new GH_Structure<IGH_Goo>(),
                               new GH_Structure<IGH_Goo>(), new GH_Structure<IGH_Goo>() };

        foreach (var (path, definition) in options)
        {
            var branch = OptionBranch.PathText(path.ToString());
            // A model with a single option shows plain messages.
            var prefix = options.Count > 1 ? $"Option {branch}: " : "";
            // An option the app returned no outcome for gets no output and no log line.
            if (!byPath.TryGetValue(branch, out var o)) continue;

            foreach (var warning in o.Report.Warnings)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, prefix + warning);

            // A branch that produced nothing gets no model output, and its log says so.
            if (o.Report.Refusal != null)
            {
                AppWait.NoAnswer(this, prefix + o.Report.Refusal);
                lvalues.Append(new GH_String(NotUpdated), path);
                continue;
            }
            if (o.Report.Reject != null)
            {
                AppWait.NoAnswer(this, prefix + "The app rejected the changes: " + o.Report.Reject);
                lvalues.Append(new GH_String(NotUpdated), path);
                continue;
            }
            if (!o.Current || o.Version == null)
            {
                AppWait.NoAnswer(this, prefix + "Not updated: there is no model for these inputs"
                                       + (o.Report.Warnings.Count > 0 ? "; see the warnings." : "."));
                lvalues.Append(new GH_String(NotUpdated), path);
                continue;
            }

            svalues.Append(new ModelGoo(o.Version), path);
            pvalues.Append(new SettingsGoo(o.Version.Settings), path);
            lvalues.Append(new GH_String(ModelLog.WithStale(Describe(o.Report, state), o.StaleRemoved)), path);

            // The grouped lists are one read of the model, so an option's grouping is consistent.
            var current = AppWait.Rows(this, o.Version);
            // A failed read still keeps the model, settings and log outputs of this option.
            if (current is null) continue;
            elements[0].AppendRange(ModelGroups.Properties(current), path);
            elements[1].AppendRange(ModelGroups.Modelling(current), path);
            elements[2].AppendRange(ModelGroups.Members(current), path);
            elements[3].AppendRange(ModelGroups.Loads(current), path);
        }

        // Notes for the component itself go into the first branch's log.
        if (log.Count > 0)
            lvalues.AppendRange(log.Select(line => new GH_String(line)),
                options.Count > 0 ? options[0].Path : new GH_Path(0));

        // Output indexes reuse the input constants because the first six outputs mirror the inputs
        // in order: SsmIn is the model output and SettingsIn the settings output.
        da.SetDataTree(SsmIn, svalues);
        da.SetDataTree(SettingsIn, pvalues);
        // Properties, Modelling, Members and Loads sit at input indexes 1 to 4 and at the same
        // output indexes, so elements[0..3] land on outputs PropertiesIn + 0 to + 3. Reordering
        // the parameters or the elements array breaks this pairing.
        for (var i = 0; i < elements.Length; i++) da.SetDataTree(PropertiesIn + i, elements[i]);
        // The log is the output after Settings, index 6, which only the output list declares; the
        // input constants stop at SettingsIn.
        da.SetDataTree(SettingsIn + 1, lvalues);
    }

    static string Describe(SubmitReport r, ConnectionState state)
    {
        // An unsent submit with zero commands reads "No changes" only while connected; offline it
        // is "Not updated".
        if (!r.Sent) return r.Commands == 0 && state.Connected ? "No changes" : NotUpdated;
        return ModelLog.Updated(r.Commands, r.Added, r.Updated, r.Removed, r.AckMs);
    }

    /// <summary>The first upstream object that has no answer from the app: an input's sources,
    /// or a component's own inputs, walked in turn.</summary>
    global::Grasshopper.Kernel.IGH_DocumentObject? UpstreamUnanswered() =>
        Superstructure.Contracts.Upstream.FirstFailed(
            (IEnumerable<IGH_DocumentObject>)Params.Input,
            o => o is IGH_Param p
                ? p.Sources.Select(s => s.Attributes?.GetTopLevel?.DocObject ?? s)
                : o is IGH_Component c
                    ? c.Params.Input
                    : Enumerable.Empty<IGH_DocumentObject>(),
            AppWait.Unanswered);

    SettingsSpec? Settings()
    {
        // Distinct removes repeats, so the same settings wired twice do not raise the warning.
        var given = Params.Input[SettingsIn].VolatileData.AllData(true)
            .OfType<SettingsGoo>().Select(g => g.Value).Where(s => s != null).Distinct().ToList();
        if (given.Count > 1)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                "Settings: a definition has one set of settings; the first is used.");
        return given.Count > 0 ? given[0] : null;
    }

    /// <summary>Resolved against the document's own settings and written back to it.</summary>
    SettingsSpec ApplySettings(SettingsSpec? wired)
    {
        WiredSettings = wired;
        if (OnPingDocument() is not {} document)
        {
            Message = null;
            return wired ?? SettingsSpec.Default;
        }

        var resolved = DefinitionSettings.Resolve(document);
        var value = resolved.Settings;
        if (resolved.Warning is {} warning) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, warning);
        // The component shows which settings are in effect.
        Message = resolved.Message.Length > 0 ? resolved.Message : null;

        // The resolved settings are written back on every solve, so the document always holds what
        // is in effect.
        DefinitionSettings.Write(document, value);
        return value;
    }

    List<(GH_Path Path, Definition Definition)> Options(
        SettingsSpec? settings, out ModelTarget? target, out bool named, out string? problem)
    {
        named = false;
        problem = null;
        var paths = Params.Input[MembersIn].VolatileData.Paths.ToList();
        // With nothing on Members there is still one option at {0}, so a model with no members is
        // opened and updated all the same.
        if (paths.Count == 0) paths.Add(new GH_Path(0));

        var options = paths
            .Select(p => (Path: p, Definition: new Definition { Settings = settings }))
            .ToList();
        var index = new Dictionary<string, int>(StringComparer.Ordinal);
        for (var i = 0; i < options.Count; i++) index[options[i].Path.ToString()] = i;

        // Members arrives aligned branch for branch: each branch is one option.
        var path = InputPath(MembersIn);
        foreach (var (g, at) in Arrived(MembersIn))
            if (index.TryGetValue(path(g, at), out var i)) AddElement(options[i].Definition, g, at, "Members");

        target = null;
        var possessive = false;
        var resolver = new OneModel();
        string? whyNot = null;
        foreach (var input in new[] { SsmIn, PropertiesIn, ModellingIn, LoadsIn })
        {
            // An option with no branch of its own on this input takes the last one, as every other
            // component aligns shorter trees.
            var roster = Params.Input[input].VolatileData.Paths
                .Select(p => p.ToString()).ToList();
            if (roster.Count == 0) continue;

            var pathOf = InputPath(input);
            var byBranch = Arrived(input).GroupBy(x => pathOf(x.Item1, x.Item2))
                .ToDictionary(g => g.Key, g => g.ToList(), StringComparer.Ordinal);

            for (var i = 0; i < options.Count; i++)
            {
                // Option i reads branch i of this input, or the last branch once the input runs
                // out. With 3 options and 2 branches, option 2 reads branch 1.
                var at = roster[Math.Min(i, roster.Count - 1)];
                if (!byBranch.TryGetValue(at, out var batch)) continue;
                var definition = options[i].Definition;

                foreach (var (g, arrival) in batch)
                    switch (input)
                    {
                        case SsmIn:
                            // A path is opened as a file or a server model.
                            if (FileOf(g) is {} file)
                            {
                                var fileTarget = ModelFile.Open(file, out whyNot);
                                // Only the first file problem is kept; it stops the solve before
                                // anything reaches the app.
                                if (whyNot != null) problem ??= whyNot;
                                else if (fileTarget != null && resolver.Offer(fileTarget, file)) named = true;
                                break;
                            }
                            // A connected model that was opened is asked for by name.
                            if (ModelOf(g) is {} provided && provided.Opened is {} opened)
                            {
                                resolver.Offer(opened, ModelFile.Name(opened));
                                break;
                            }
                            // Any other connected model is what the option is built on.
                            if (ModelOf(g) is {} unopened)
                            {
                                // The first connected model in an option's batch wins; later ones
                                // on the same option are ignored.
                                if (definition.BuiltOn is null) definition.BuiltOn = unopened;
                                // Any connected model that was not opened keeps the blank-model
                                // fallback away.
                                possessive = true;
                                break;
                            }
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                                $"Superstructure Model: a {g.TypeName} is not a model, a file path or a server URL; left out.");
                            break;
                        case ModellingIn:
                            AddElement(definition, g, arrival, "Modelling");
                            break;
                        default:
                            Add(definition, input, g);
                            break;
                    }
            }
        }

        target = resolver.Target;
        // The target decides what every branch is built on: one notice, not one per option.
        if (resolver.Warning("Superstructure Model") is {} warning)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, warning);
        // Nothing named a model and no option is built on a connected one, so the target falls
        // back to the origin of the first option that has one, else a blank model.
        if (target is null && !possessive)
        {
            var first = options.SelectMany(o => Lineage.Origins(o.Definition)).FirstOrDefault();
            // An origin that was never opened gives a null Opened, which leaves the target null.
            target = first is null ? ModelTarget.Blank : first.Opened;
        }
        return options;
    }

    /// <summary>The connected model a goo carries, whether as a model goo or wrapped in
    /// GH_ObjectWrapper.</summary>
    static ModelVersion? ModelOf(IGH_Goo g) =>
        g is ModelGoo m ? m.Value : (g as GH_ObjectWrapper)?.Value as ModelVersion;

    /// <summary>The path a goo carries: the file of a model goo that holds no model, or the
    /// trimmed text of a text goo.</summary>
    static string? FileOf(IGH_Goo g)
        => g is ModelGoo m ? (m.Value is null ? m.File : null)
            : g is GH_String s && s.Value is {} text && !string.IsNullOrWhiteSpace(text) ? text.Trim() : null;

    void AddElement(Definition def, IGH_Goo g, Arrival at, string input)
    {
        switch (Casts.ToElement(g, out var dropped))
        {
            // The arrival, so a join or support can be pointed at the line it came in with.
            case MemberSpec m: def.Members.Add(m with { At = at }); break;
            case SurfaceSpec s: def.Surfaces.Add(s with { At = at }); break;
            case NodeSpec n: def.Nodes.Add(n with { At = at }); break;
            case SupportSpec s: def.Supports.Add(s with { At = at }); break;
            // Edge supports and elastic foundations address whole elements, so they need no arrival.
            case EdgeSupportSpec e: def.EdgeSupports.Add(e); break;
            case ElasticFoundationSpec f: def.ElasticFoundations.Add(f); break;
            case VoidCutterSpec c: def.VoidCutters.Add(c with { At = at }); break;
            case MassSpec m: def.Masses.Add(m with { At = at }); break;
            // Generated framings and blocks are not added.
            case FramingSpec f: if (!f.Generated) def.Framings.Add(f with { At = at }); break;
            case BlockSpec b: if (!b.Generated) def.Blocks.Add(b with { At = at }); break;
            case GridlineSpec gl: def.Gridlines.Add(gl); break;
            case GridSeriesSpec gs: def.GridSeries.Add(gs); break;
            default:
                if (!AddByKind(def, g))
                    // The note names the item's branch and its index within it.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        $"{input}, item {at.Index} of {at.Path}: {dropped}; left out.");
                break;
        }
    }

    /// <summary>How an item of an input maps to its branch: its arrival path, unless the input
    /// flattens, grafts, simplifies or reverses, in which case the branch it sits in after that.</summary>
    Func<IGH_Goo, Arrival, string> InputPath(int input)
    {
        var param = Params.Input[input];
        // With no flatten, graft, simplify or reverse, the arrival path is already the branch the
        // item sits in, so no map is built.
        if (param.DataMapping == GH_DataMapping.None && !param.Simplify && !param.Reverse)
            return (_, at) => at.Path;

        // Reference equality, not value equality: two equal values arriving separately must map to
        // their own branches.
        var map = new Dictionary<IGH_Goo, Queue<string>>(ReferenceEqualityComparer.Instance);
        var data = param.VolatileData;
        for (var i = 0; i < data.PathCount; i++)
        {
            var path = data.get_Path(i).ToString();
            foreach (var item in data.get_Branch(i))
            {
                if (item is not IGH_Goo goo) continue;
                if (!map.TryGetValue(goo, out var queue))
                    map[goo] = queue = new Queue<string>();
                queue.Enqueue(path);
            }
        }

        // An item that sits in several branches after remapping is handed its paths in order, one
        // per call, and the last path is never dequeued. For example, a goo queued as {0;0}, {0;1}
        // gives {0;0} and then {0;1} on every later call. The lookup is by reference, so equal but
        // distinct goos each keep their own queue.
        return (g, at) => map.TryGetValue(g, out var queue)
            ? queue.Count > 1 ? queue.Dequeue() : queue.Peek()
            : at.Path;
    }

    /// <summary>Every item of an input with where it arrived from: the source it came through,
    /// its branch and its index there.</summary>
    IEnumerable<(IGH_Goo, Arrival)> Arrived(int input)
    {
        var param = Params.Input[input];
        // An input with no wires reads its own persistent data, under the parameter's id as the
        // source.
        var sources = param.SourceCount <= 0
            ? new List<(Guid, IGH_Structure)> { (ComponentKeys.Id(param), param.VolatileData) }
            : param.Sources.Select(s => (ComponentKeys.Id(s), s.VolatileData)).ToList();

        foreach (var (source, data) in sources)
            for (var p = 0; p < data.PathCount; p++)
            {
                var path = data.get_Path(p).ToString();
                var branch = data.get_Branch(p);
                for (var i = 0; i < branch.Count; i++)
                    if (branch[i] is IGH_Goo g)
                        yield return (g, new Arrival(source, path, i));
            }
    }

    /// <summary>The element a wired goo maps to <paramref name="input"/>, type for type:
    /// Properties takes sections and materials, Loads takes loads, combinations and load cases,
    /// anything else reports which input rejected it.</summary>
    void Add(Definition def, int input, IGH_Goo? g)
    {
        if (g is null || AddByKind(def, g)) return;
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, input == PropertiesIn
            ? "Properties: a " + g.TypeName + " is not a section or a material; left out."
            : "Loads: a " + g.TypeName + " is not a load, a load case or a combination; left out.");
    }

    /// <summary>Adds a load, load case, combination, section or material to its list; false when
    /// the goo is none of these.</summary>
    static bool AddByKind(Definition def, IGH_Goo g)
    {
        // Loads are tried first, from a load goo or a wrapped object; the typed specs follow in a
        // fixed order, and the first match wins.
        if (Superstructure.Contracts.Loads.AddTo(def, g is LoadGoo lg ? lg.Value : (g as GH_ObjectWrapper)?.Value)) return true;
        if (ComponentKeys.Spec<LoadCaseSpec>(g) is { } c) def.Cases.Add(c);
        else if (ComponentKeys.Spec<CombinationSpec>(g) is { } cb) def.Combinations.Add(cb);
        else if (ComponentKeys.Spec<SectionSpec>(g) is { } s) def.Sections.Add(s);
        else if (ComponentKeys.Spec<MaterialSpec>(g) is { } m) def.Materials.Add(m);
        else return false;

        return true;
    }

    /// <summary>Claims this component's lines for every option, reconciled against what every
    /// other Model component in the document claims and what this one claimed before.</summary>
    List<OptionRequest> ClaimLines(
        List<(GH_Path Path, Definition Definition)> options)
    {
        // Every other Model component in this document and the clusters inside it.
        var document = OnPingDocument();
        // Only claims held in memory by other instances are used; an instance in no document
        // claims against nobody.
        var claims = document is null ? new List<(string, string?)>()
            : Superstructure.Contracts.NestedDocuments.Objects(DocumentNamespace.Top(document), d => d.Objects,
                    o => o is GH_Cluster c ? c.Document("") : null)
                .OfType<ModelComponent>()
                .Where(c => c != this)
                .SelectMany(c => c.Claims)
                .ToList();

        var id = ComponentKeys.Id(this);
        // The verdicts come back in the order of the options, and the new claims replace this
        // instance's earlier ones.
        var (forks, claimed) = Superstructure.Contracts.Lineage.ClaimLines(
            options.Select(o =>
                ($"{id:N}/{Superstructure.Contracts.OptionBranch.PathText(o.Path.ToString())}",
                    Superstructure.Contracts.Lineage.Parent(o.Definition, out _)?.Branch)).ToList(),
            claims,
            _claims);
        _claims = claimed;

        // The verdicts are aligned with the options, so each is looked up by index.
        return options.Select((o, i) => new OptionRequest(o.Path.ToString(), o.Definition, forks[i])).ToList();
    }

    /// <summary>What to call this document in the app: the saved file's name, or for a document
    /// that has not been saved yet, its display name without the unsaved mark; empty while the
    /// component is in no document.</summary>
    string DefinitionName() => OnPingDocument() is {} d
        ? string.IsNullOrEmpty(d.FilePath)
            ? d.DisplayName.TrimEnd('*')
            : Path.GetFileNameWithoutExtension(d.FilePath)
        : "";

    /// <summary>Opens the target in the app unless it is already shown there.</summary>
    bool EnsureModel(ISession session, ModelTarget target, bool targetChanged)
    {
        // The model already on screen, or the one last opened with no model announced since,
        // needs no opening; a changed blank target always does.
        if ((target.IsShownBy(session.State)
                || (target == _landedTarget && Volatile.Read(ref _welcomes) == _landedWelcomes))
            && !(target.IsBlank && targetChanged))
            return true;

        var task = session.OpenModel(target)
            .ContinueWith(t => t.IsFaulted ? t.Exception?.GetBaseException().Message ?? "failed" : t.Result ?? "",
                TaskScheduler.Default);

        // What the open found: an empty answer is success, anything else says why it failed.
        var outcome = AppWait.Value(this, task, $"opening {target}", session);
        if (outcome is null) return false;
        if (outcome.Length > 0) { AppWait.NoAnswer(this,$"Could not open {target}: {outcome}"); return false; }
        // Recorded only after a successful open, together with the announce count at that moment.
        _landedTarget = target;
        // This is read after the open returns, so any announce that came during the open is
        // counted here as well.
        _landedWelcomes = Volatile.Read(ref _welcomes);
        return true;
    }

    /// <summary>This instance's option namespace.</summary>
    internal Guid OwnNamespace => _namespace;

    /// <summary>Gives this instance a fresh namespace: its claims, session and cache are set
    /// aside and the old session lets the app go and is disposed in the background.</summary>
    internal void RenewNamespace()
    {
        _namespace = Guid.NewGuid();
        _claims = new();
        var old = _session;
        _session = null;
        _firstRecompute = true;
        _cacheBlob = null;
        // The old session is released off the UI thread, and the instance does not wait for it;
        // _session is already null, so the next solve makes a new one.
        if (old != null) _ = Task.Run(() => { old.LetAppGo(); old.Dispose(); });

        ExpireSolution(false);
    }

    void DropSession()
    {
        // The blob is exported before disposal so a later session or a save keeps the bindings;
        // without a session the previous blob stays.
        _cacheBlob = _session?.ExportCache() ?? _cacheBlob;
        _session?.Dispose();
        _session = null;
        _firstRecompute = true;
    }

    /// <summary>A session for this document's namespace, with the cached bindings handed over.</summary>
    ISession Session()
    {
        // One session per instance, made lazily and reused until it is dropped or the namespace is
        // renewed.
        if (_session != null) return _session;

        var doc = OnPingDocument()
                  ?? throw new InvalidOperationException("the Model component is not in a Grasshopper document");

        // Fields take the document's namespace on every session creation, overwriting any value
        // read from the file or renewed.
        _namespace = DocumentNamespace.Of(doc);
        DocumentNamespace.Returned(doc, ComponentKeys.Id(this));
        var session = CoreLoader.Factory.Create(_namespace, "Grasshopper", PluginBuild.Number,
            DocumentNamespace.Identity(doc));
        // The name is set before the cache is handed over.
        session.DefinitionName = DefinitionName();
        // The cache goes in after DefinitionName is set, as the comment above requires.
        if (_cacheBlob != null) session.ImportCache(_cacheBlob);
        // Every model the app announces is counted.
        session.ModelChanged += () => Interlocked.Increment(ref _welcomes);
        _session = session;
        return session;
    }

    /// <summary>Opens a local file by writing its path onto the model input's persistent data.</summary>
    void PickLocalFile()
    {
        var dialog = new global::Rhino.UI.OpenFileDialog
        {
            Title = "Open local file",
            Filter = "Superstructure models (*.ssm;*.gwa;*.gwb;*.xlsx)|*.ssm;*.gwa;*.gwb;*.xlsx|All files (*.*)|*.*",
        };
        if (dialog.ShowOpenDialog()) SetFile(dialog.FileName);
    }

    /// <summary>Lists the models on the app's sync server and opens the one chosen.</summary>
    void PickServerModel()
    {
        if (OnPingDocument() is not {} document) return;

        ISession session;
        ISessionFactory factory;
        try
        {
            session = Session();
            factory = CoreLoader.Factory;
        }
        catch (Exception e)
        {
            Warn(e.Message);
            return;
        }

        var identity = DocumentNamespace.Identity(document);
        // Off the UI thread, and the app given a moment to reach the server.
        _ = Task.Run(() =>
        {
            // Up to 30 attempts spaced by the five-second connect plus a one-second pause, about
            // three minutes at most; the list is fetched even if the app never connects.
            for (var attempts = 0;
                 attempts < 30 && !session.Connect(TimeSpan.FromSeconds(5), true).Connected;
                 attempts++)
                Thread.Sleep(1000);
            return factory.ListServerModels(identity, "", TimeSpan.FromSeconds(20));
        }).ContinueWith(t =>
        {
            var status = t.IsFaulted
                ? ServerModelList.Failed("", t.Exception?.GetBaseException().Message ?? "failed")
                : t.Result;
            // Rhino's own windows belong to its UI thread.
            RhinoApp.InvokeOnUiThread(() => ShowServerModels(status));
        }, TaskScheduler.Default);
    }

    void ShowServerModels(ServerModelList list)
    {
        var endpoint = list.Endpoint.Length > 0 ? list.Endpoint : "the app's sync server";
        if (list.Error != null) { Warn("Could not list the models on " + endpoint + ": " + list.Error); return; }

        var names = list.Models.Where(m => m.Available).Select(m => m.Name).ToList();
        if (names.Count == 0) { Warn("No models to open on " + endpoint + ".", ShowMessageIcon.Information); return; }

        if (Dialogs.ShowListBox("Open from server", "Models on " + endpoint, names, names[0]) is string chosen)
            SetFile(ModelUrl.For(list.Endpoint, chosen));
    }

    static void Warn(string message, ShowMessageIcon icon = ShowMessageIcon.Warning)
        => Dialogs.ShowMessage(message, "Open from server", ShowMessageButton.OK, icon);

    void SetFile(string text)
    {
        if (Params.Input[SsmIn] is not ModelParam p) return;

        // The undo record is made before the data changes, so an undo restores the previous file.
        p.RecordUndoEvent("File");
        // Clearing first makes the picked file the only item, so the model input names one model.
        p.PersistentData.Clear();
        p.SetPersistentData(new ModelGoo(text));
        ExpireSolution(true);
    }

    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
        base.AppendAdditionalMenuItems(menu);

        Menu_AppendSeparator(menu);
        // Only while nothing is wired into the model input.
        var free = Params.Input[SsmIn].SourceCount == 0;
        // Both pickers write persistent data, which is only read while no wire feeds the input.
        Menu_AppendItem(menu, "Open local file…", (_, _) => PickLocalFile(), free);
        Menu_AppendItem(menu, "Open from server…", (_, _) => PickServerModel(), free);

        Menu_AppendSeparator(menu);
        // Brings the app's window to the front; only when a session is up to be asked.
        Menu_AppendItem(menu, "Show in app", (_, _) =>
        {
            if (_session is not {} session) return;
            OnWorker("Show in app", () =>
            {
                // The window is shown after the app has been reached; a failure of either surfaces
                // through OnWorker.
                session.Reach(CancellationToken.None, false).GetAwaiter().GetResult();
                var why = session.ShowWindow().GetAwaiter().GetResult();
                return why is null ? null : "Show in app: " + why;
            });
        }, _session != null);

        if (FirstInstallPrompt.CanStart)
            Menu_AppendItem(menu, "Install Superstructure…", (_, _) => FirstInstallPrompt.Open());
    }

    /// <summary>Runs <paramref name="call"/> off the UI thread and shows the line it returns, if
    /// any, or its failure.</summary>
    static void OnWorker(string title, Func<string?> call) => Task.Run(call)
        .ContinueWith(t =>
        {
            var said = t.IsFaulted ? "Failed: " + (t.Exception?.GetBaseException().Message ?? "failed") + "." : t.Result;
            if (said is null) return;
            RhinoApp.InvokeOnUiThread(() =>
                Dialogs.ShowMessage(said, title, ShowMessageButton.OK, ShowMessageIcon.Information));
        }, TaskScheduler.Default);

    /// <summary>The session's binding blob at this save, or the last one read on this document.</summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
        writer.SetGuid("namespace", _namespace);
        // The live session's cache is preferred, so a save holds the bindings as they are now.
        if ((_session?.ExportCache() ?? _cacheBlob) is {} blob) writer.SetString("bindings", blob);
        writer.SetString("line", Superstructure.Contracts.Lineage.WriteClaims(_claims));
        return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
        if (reader.ItemExists("namespace")) _namespace = reader.GetGuid("namespace");
        if (reader.ItemExists("bindings")) _cacheBlob = reader.GetString("bindings");
        if (reader.ItemExists("line")) _claims = Superstructure.Contracts.Lineage.ReadClaims(reader.GetString("line"));
        return base.Read(reader);
    }

    public override void RemovedFromDocument(GH_Document document)
    {
        // The options are marked as left for removal only when the component is deleted, not when
        // the whole document unloads.
        if (document.Context == GH_DocumentContext.Loaded)
            DocumentNamespace.Leave(document, OwnBranches(document));
        MemberEnds.Forget(document, ComponentKeys.Id(this));
        // DropSession keeps the blob in _cacheBlob, so an undo that re-adds the component still
        // has its bindings.
        DropSession();
        _claims = new();
        base.RemovedFromDocument(document);
    }

    public override void AddedToDocument(GH_Document document)
    {
        base.AddedToDocument(document);
        // A component that comes back, for example by undo, withdraws its options from the list to
        // remove.
        DocumentNamespace.Returned(document, ComponentKeys.Id(this));
    }

    IReadOnlyList<string> OwnBranches(GH_Document document)
    {
        if (_session is {} session) return session.Branches;
        if (_cacheBlob is not {} blob) return Array.Empty<string>();

        // Without a session, the cached blob is read through a throwaway one.
        try
        {
            // The probe is disposed on leaving; any failure gives no branches rather than blocking
            // removal.
            using var probe = CoreLoader.Factory.Create(_namespace, "Grasshopper", PluginBuild.Number,
                DocumentNamespace.Identity(document));
            probe.ImportCache(blob);
            return probe.Branches;
        }
        catch (Exception) { return Array.Empty<string>(); }
    }

    public override void DocumentContextChanged(GH_Document document, GH_DocumentContext context)
    {
        // The session is dropped on load, so the first solve makes one with the namespace and
        // cache read from the file.
        if (context == GH_DocumentContext.Loaded) DropSession();

        base.DocumentContextChanged(document, context);
    }
}
