/*
 * Builds a small structural model in a Grasshopper 2 document, solves it through the app, and
 * checks what the plug-in's components read back from it. Frame places two line members, two
 * supports, a line load and a Model. It wires the members through the load into the Model's
 * "Members" input, along with the supports. Read then adds a component fed by the Model's output.
 * Every test must call Solve before reading outputs, and many change one input and solve again to
 * check how results follow the change. Slab builds a second, surface-based model in the same way,
 * and the helpers turn output items into numbers for the assertions.
 */
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;

namespace Superstructure.Grasshopper2.Tests;

/// <summary>Two line members meeting at (5, 0, 0), a support at each free end, a line load in case Live on both,
/// and a Model: the frame of the example, in a document whose app the Core launches.</summary>
internal sealed class Frame
{
    /// <summary>
    /// The document all components are placed in; Add, Read and every Connect go through it, so the
    /// constructor sets it before any wiring.
    /// </summary>
    public readonly Document Doc;
    public readonly ModelComponent Model = new();
    public readonly LineLoadComponent Load = new();
    /// <summary>
    /// Index 0 is at the origin and index 1 at x = end, the far ends of the two members.
    /// </summary>
    public readonly SupportValuesComponent[] Supports = [new(), new()];
    public readonly LineMemberValuesComponent[] Members = [new(), new()];

    /// <summary>
    /// The force is given as (0, 0, -kNPerMetre), so a positive argument pushes down. The spans are
    /// 5 m and end − 5 m; for example, end 12 gives 5 m and 7 m. With app false the document is
    /// placed without the app, which the not-reached test relies on.
    /// </summary>
    public Frame(double kNPerMetre = 10, double end = 10, bool app = true)
    {
        // Both members share the node at (5, 0, 0), so the frame is two spans meeting there rather
        // than two loose lines.
        Members[0].Give("Line member", new LineCurve(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
        Members[1].Give("Line member", new LineCurve(new Point3d(5, 0, 0), new Point3d(end, 0, 0)));
        Supports[0].Give("Point or node", new Point3d(0, 0, 0));
        Supports[1].Give("Point or node", new Point3d(end, 0, 0));
        Load.Give("Case", "Live");
        Load.Give("Force [kN/m]", new Vector3d(0, 0, -kNPerMetre));
        // Everything is placed in one call before any wire is drawn, because Connect needs both
        // ends already in Doc.
        Component[] all = [.. Members, .. Supports, Load, Model];
        Doc = app ? Host.PlaceWithApp(all) : Host.Place(all);
        // Both members feed the same load input, so the one line load covers both spans. The Model
        // receives the load's output rather than the bare curves.
        foreach (var member in Members) Doc.Connect(member.Parameters.Output(0), Load.In("Line member"));
        Doc.Connect(Load.Parameters.Output(0), Model.In("Members"));
        // The supports go into the same "Members" input as the loaded members, so the Model gets
        // members and supports through one input.
        foreach (var support in Supports) Doc.Connect(support.Parameters.Output(0), Model.In("Members"));
    }

    /// <summary>A component placed in the document.</summary>
    public T Add<T>() where T : Component, new()
    {
        // The new component is placed with no wires or inputs; callers wire it themselves.
        var c = new T();
        Doc.Add(c);
        return c;
    }

    /// <summary>A component reading the model, placed and wired; given the result case where one is named.</summary>
    public T Read<T>(string? resultCase = "Live") where T : Component, new()
    {
        var reader = Add<T>();
        // Output 0 of the Model is its model output, the one every reader takes as "Superstructure
        // Model".
        Doc.Connect(Model.Parameters.Output(0), reader.In("Superstructure Model"));
        // Null skips the case, for readers that have no such input or get their case through a
        // wire or a selector.
        if (resultCase is not null) reader.Give("Result case", resultCase);
        return reader;
    }

    /// <summary>
    /// Returns the same frame so construction and solving chain, as in new Frame().Solve().
    /// </summary>
    public Frame Solve()
    {
        Doc.Solve();
        return this;
    }
}

/// <summary>The jobs that need the app, through the plug-in as the example joins it, with the stand-in app launched
/// by the Core.</summary>
public class AppTests
{
    /// <summary>
    /// Reads every item of the named output and converts each to double. A missing item or a
    /// non-numeric one throws here.
    /// </summary>
    private static List<double> Numbers(Component c, string output) => c.Out(output).Select(p => Convert.ToDouble(p!.Item)).ToList();

    /// <summary>
    /// Takes the Z of the single "Sum [kN]" item. The tests expect it to be positive under a
    /// downward load, for example 100 for 10 kN/m over 10 m.
    /// </summary>
    private static double SumZ(Component reactions) => ((Vector3d)reactions.Item("Sum [kN]")!).Z;

    /// <summary>
    /// Uses the largest absolute value, so a peak is found whatever sign the output carries. An
    /// empty output makes Max throw.
    /// </summary>
    private static double Peak(Component c, string output) => Numbers(c, output).Max(Math.Abs);

    [Fact]
    public void ModelSolvesEachMembersBranchAsAnOptionWithItsOwnResults()
    {
        // The frame is solved first so frame.Load already has output items to copy into the
        // options below.
        var frame = new Frame().Solve();
        // A second line load of 30 kN/m in the same case, on the same two members.
        var heavier = frame.Add<LineLoadComponent>();
        heavier.Give("Case", "Live");
        heavier.Give("Force [kN/m]", new Vector3d(0, 0, -30));
        foreach (var member in frame.Members) frame.Doc.Connect(member.Parameters.Output(0), heavier.In("Line member"));
        frame.Doc.Solve();
        // Each support's single output item, shared unchanged by both options.
        var supports = frame.Supports.Select(s => s.Out(0).Single()!).ToList();
        (object[], MetaData[]) Option(Component load)
        {
            // One option's contents: the given load's items followed by both supports.
            var pears = load.Out(0).Concat(supports).ToList();
            // Items and metadata are kept as parallel arrays; a missing Meta becomes
            // MetaData.Empty so the two stay aligned.
            return ([.. pears.Select(p => p!.Item!)], [.. pears.Select(p => p!.Meta ?? MetaData.Empty)]);
        }
        var (light, lightMeta) = Option(frame.Load);
        var (heavy, heavyMeta) = Option(heavier);
        var options = frame.Add<ModelComponent>();
        // The tree is set directly as persistent data rather than wired. Paths {0} and {1} each
        // hold one option, and each branch should become its own model branch.
        options.In("Members").PersistentDataWeak = Garden.TreeFromArrays(new Paths([new Path(0), new Path(1)]), [light, heavy], [lightMeta, heavyMeta]);
        var reactions = frame.Add<ReactionsValuesComponent>();
        frame.Doc.Connect(options.Parameters.Output(0), reactions.In("Superstructure Model"));
        reactions.Give("Result case", "Live");
        frame.Doc.Solve();

        options.NoErrors();
        var versions = options.Out("Superstructure Model").Select(p => Assert.IsType<ModelVersion>(p!.Item)).ToList();
        Assert.Equal(2, versions.Count);
        // Two outputs on distinct branches show each option was solved separately, not merged.
        Assert.NotEqual(versions[0].Branch, versions[1].Branch);
        // One log line per option, each reporting additions.
        Assert.Equal(2, options.Out("Log").Count);
        Assert.All(options.Out("Log"), l => Assert.Contains(" added", (string)l!.Item!));
        // Each option passes on its two member curves: 2 × 2 = 4.
        Assert.Equal(4, options.Out("Members").Count(p => p!.Item is Curve));
        // Each option is solved with its own load: 20 kN/m more over 10 m.
        var sums = reactions.Out("Sum [kN]").Select(p => ((Vector3d)p!.Item!).Z).ToList();
        // Light option: 10 kN/m × 10 m = 100 kN. Heavy option: 30 × 10 = 300 kN. Their difference
        // is 200.
        Assert.Equal(200, sums[1] - sums[0], 3);
    }

    [Fact]
    public void AChangedLoadSendsOnlyTheChange()
    {
        // The first solve creates everything, so its log reports additions.
        var frame = new Frame().Solve();
        Assert.IsType<ModelVersion>(frame.Model.Item("Superstructure Model"));
        Assert.Contains("9 added", (string)frame.Model.Item("Log")!);

        // Only the load's magnitude changes, from 10 to 20 kN/m; the same members, supports and
        // case stay.
        frame.Load.Give("Force [kN/m]", new Vector3d(0, 0, -20));
        frame.Solve();

        frame.Model.NoErrors();
        var log = (string)frame.Model.Item("Log")!;
        // No additions and no removals are expected after a value change, only an update of what
        // was already sent.
        Assert.Contains("0 added", log);
        Assert.Contains("0 removed", log);
    }

    [Fact]
    public void TheModelsInputPanelOpensAPickedFileOrAModelOnTheServer()
    {
        var frame = new Frame().Solve();
        // A fresh panel, so its Bars hold only what this Model appends.
        var panel = new global::Grasshopper2.UI.InputPanel.InputPanel();
        frame.Model.AppendToInputPanel(panel);
        var (category, buttons) = Assert.Single(panel.Bars);
        Assert.Equal(ModelComponent.OpenCategory, category);
        Assert.Equal(["Open local file…", "Open from server…"], buttons.Select(b => b.Nomen.Name));
        // Dialogs.Shown accumulates across the run, so later checks look only at entries after
        // this count.
        var shown = global::Rhino.UI.Dialogs.Shown.Count;

        // Headless the file dialog is cancelled: nothing is set.
        Assert.True(buttons[0].Press());
        // Matched by prefix, since only the start of the dialog record is checked.
        Assert.Contains(global::Rhino.UI.Dialogs.Shown.Skip(shown), s => s.StartsWith("open file"));
        Assert.Null(frame.Model.In("Superstructure Model").PersistentDataWeak);
        // The server's models are listed by the app, which has no server: that is said.
        Assert.True(buttons[1].Press());
        // The server listing answers asynchronously, so the check waits up to 30 seconds for the
        // message.
        Assert.True(SpinWait.SpinUntil(() => global::Rhino.UI.Dialogs.Shown.Skip(shown).Any(s => s.StartsWith("message: Open from server")),
            TimeSpan.FromSeconds(30)));
        Assert.Contains(global::Rhino.UI.Dialogs.Shown.Skip(shown), s => s.StartsWith("message: Open from server: Could not list the models"));

        // With a model wired in, the buttons are off.
        var again = new global::Grasshopper2.UI.InputPanel.InputPanel();
        // A Model fed by another Model's output: its input is wired, and so its open buttons are
        // expected to be disabled.
        var downstream = frame.Add<ModelComponent>();
        frame.Doc.Connect(frame.Model.Parameters.Output(0), downstream.In("Superstructure Model"));
        downstream.AppendToInputPanel(again);
        Assert.All(again.Bars.Single().Buttons, b => Assert.False(b.Enabled));
    }

    [Fact]
    public void AModelSavedToALinkIsListedOnTheServerAndOpenedFromIt()
    {
        // The server's shared area is a folder the app is pointed at, inherited when the Core starts it.
        var folder = System.IO.Directory.CreateTempSubdirectory("superstructure-server-").FullName;
        Environment.SetEnvironmentVariable("BELNOTO_SERVER_MODELS", folder);
        try
        {
            // A link naming "tower"; the save should appear in the folder as tower.ssm.
            var link = ModelUrl.For("", "tower");
            // Built at 11 kN/m and then changed to 10, because the first solve saves nothing. The
            // saved model therefore carries 10 kN/m.
            var frame = new Frame(11);
            // Save model takes no result case, so none is given.
            var save = frame.Read<SaveComponent>(null);
            save.Give("File", link);
            frame.Solve();
            frame.Load.Give("Force [kN/m]", new Vector3d(0, 0, -10));
            frame.Solve();
            Assert.Contains(save.Said(MessageLevel.Remark), m => m.Text == $"Saved as {link}.");
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(folder, "tower.ssm")));

            // A separate document with its own Model and reader, opened from the server rather
            // than from the frame.
            var model = new ModelComponent();
            var reactions = new ReactionsValuesComponent();
            reactions.Give("Result case", "Live");
            var document = Host.PlaceWithApp(model, reactions);
            document.Connect(model.Parameters.Output(0), reactions.In("Superstructure Model"));
            var panel = new global::Grasshopper2.UI.InputPanel.InputPanel();
            model.AppendToInputPanel(panel);
            // The queued answer is what the list dialog returns, picking "tower".
            global::Rhino.UI.Dialogs.ListBoxAnswers.Enqueue("tower");
            Assert.True(panel.Bars.Single().Buttons[1].Press());

            // The pick is answered off the UI thread, and the solve it starts runs there.
            Assert.True(SpinWait.SpinUntil(() => reactions.Out("Sum [kN]").Any(), TimeSpan.FromSeconds(60)));
            Assert.Contains(model.Out("Log"), l => ((string)l!.Item!).Contains("Opened shared tower"));
            // 10 kN/m over the 10 m of both spans gives 100 kN.
            Assert.Equal(100, SumZ(reactions), 6);
        }
        finally
        {
            // Cleared and removed in finally, so a failed assertion leaves no folder or variable
            // behind for later tests.
            Environment.SetEnvironmentVariable("BELNOTO_SERVER_MODELS", null);
            System.IO.Directory.Delete(folder, true);
        }
    }

    /// <summary>The session cache a saved Model component holds in the document's text.</summary>
    private static string Bindings(string document)
    {
        // Parses the document text, then searches the "Objects" chunk for the object holding a
        // "superstructure.bindings" item and returns that string. Single throws if none or more
        // than one object holds it.
        var objects = ((IReader)Archive.FromText(document)).Chunk(new Name("Objects"))!;
        return objects.Names.Select(n => objects.Chunk(n)!).Single(o => o.HasItem(new Name("superstructure.bindings")))
            .String(new Name("superstructure.bindings"));
    }

    [Fact]
    public void TheSessionCacheIsSavedWithTheDocumentAndReadBack()
    {
        var frame = new Frame();
        var reactions = frame.Read<ReactionsValuesComponent>();
        // A unique file name, so runs do not collide.
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"gh2-{Guid.NewGuid():N}.ghz");
        // Saved once before solving and again after; only the second save, made after a session
        // exists, is read back.
        frame.Doc.Save(path);
        frame.Solve();
        frame.Doc.Save(path);
        var saved = Bindings(System.IO.File.ReadAllText(path));
        Assert.NotEmpty(saved);

        // Opened again, the cache is kept as read until a session takes it, and saved again as it was.
        var opened = Document.Open(path);
        // The file is deleted once opened; the checks use the opened document in memory.
        System.IO.File.Delete(path);
        var again = new Archive();
        // Written to a new archive before any solve, so the cache is compared exactly as it was
        // read.
        opened.Write(again);
        Assert.Equal(saved, Bindings(again.ToText()));
        // This solve is the first chance for a session to take the cache; the namespace and log
        // checks below depend on it.
        opened.Solve();

        // The file keeps its namespace, so its model finds the bindings it saved: nothing changed.
        Assert.Equal(DocumentNamespace.Of(frame.Doc), DocumentNamespace.Of(opened));
        var model = opened.Objects.OfType<ModelComponent>().Single();
        model.NoErrors();
        Assert.IsType<ModelVersion>(model.Item("Superstructure Model"));
        Assert.Equal(ModelLog.NoChanges, (string)model.Item("Log")!);
        // The curves, points, wires and inputs come back with it, and so do the results.
        Assert.Equal(SumZ(reactions), SumZ(opened.Objects.OfType<ReactionsValuesComponent>().Single()), 6);
    }

    /// <summary>A model file, saved by Save model from the frame when its load changes to the one given.</summary>
    private static string SavedModel(double kNPerMetre)
    {
        // A random name in the temp folder. The caller deletes the file.
        var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".ssm");
        // Built one unit above the target. For example, SavedModel(10) starts at 11 kN/m and then
        // gives 10, so the change triggers the save and the file holds 10 kN/m.
        var frame = new Frame(kNPerMetre + 1);
        var save = frame.Read<SaveComponent>(null);
        save.Give("File", file);
        frame.Solve();
        // A definition's first solve saves nothing; the next change is saved.
        Assert.Contains(save.Said(MessageLevel.Remark), m => m.Text == "Saves on the next change; opening the definition saves nothing.");
        // Nothing is on disk after the first solve.
        Assert.False(System.IO.File.Exists(file));
        frame.Load.Give("Force [kN/m]", new Vector3d(0, 0, -kNPerMetre));
        frame.Solve();
        Assert.Contains(save.Said(MessageLevel.Remark), m => m.Text == $"Saved as {file}.");
        Assert.True(System.IO.File.Exists(file));
        return file;
    }

    [Fact]
    public void SaveModelWritesAFileThatAModelOpensAndSavesBackAsARevision()
    {
        // The file holds the frame under 10 kN/m.
        var file = SavedModel(10);
        try
        {
            var model = new ModelComponent();
            // A file path given as the Model's input opens that file instead of building from
            // wired members.
            model.Give("Superstructure Model", file);
            var point = new PointLoadComponent();
            point.Give("Point or node", new Point3d(5, 0, 0));
            point.Give("Case", "Live");
            point.Give("Force [kN]", new Vector3d(0, 0, -30));
            // The point load is placed with the Model so its load is part of the first solve. The
            // other four readers are added afterwards and each is wired to the Model's output.
            var document = Host.PlaceWithApp(point, model);
            document.Connect(point.Parameters.Output(0), model.In("Loads"));
            var save = new SaveComponent();
            var info = new VersionInfoComponent();
            var revision = new RetrieveRevisionComponent();
            var reactions = new ReactionsValuesComponent();
            reactions.Give("Result case", "Live");
            // Save, Version info, Get revision and Reactions all read the same Model output.
            foreach (var c in new Component[] { save, info, revision, reactions })
            {
                document.Add(c);
                document.Connect(model.Parameters.Output(0), c.In("Superstructure Model"));
            }
            document.Solve();

            model.NoErrors();
            Assert.Contains(model.Out("Log"), l => ((string)l!.Item!).Contains($"Opened {file}"));
            // The file's model is the frame under 10 kN/m: 100 kN on the supports.
            Assert.Equal(100, SumZ(reactions), 6);
            Assert.Contains(save.Said(MessageLevel.Remark), m => m.Text == "Saves on the next change; opening the definition saves nothing.");
            // Raising the point load from 30 to 40 kN is the change that makes Save write.
            point.Give("Force [kN]", new Vector3d(0, 0, -40));
            document.Solve();
            Assert.Contains(save.Said(MessageLevel.Remark), m => m.Title == "Saved");
            // The session keeps the history it read for three seconds.
            Thread.Sleep(3100);
            // Picks the saved revision by its label.
            revision.Give("Revision", "Version 1");
            // Expiring info makes it recompute on this solve and read the history again.
            document.Expire(info);
            document.Solve();

            info.NoErrors();
            revision.NoErrors();
            // The revisions appear as "v" plus the number, then the label.
            Assert.Equal(["v1 Version 1"], info.Out("Revisions").Select(p => (string)p!.Item!));
            Assert.Equal("1 revision", info.Label);
            Assert.Equal(["v1 Version 1"], revision.In("Revision").PresetsWeak.Names);
            Assert.Equal("v1 Version 1", revision.Label);
            Assert.IsType<ModelVersion>(revision.Item("Superstructure Model"));
        }
        finally
        {
            System.IO.File.Delete(file);
        }
    }

    [Fact]
    public void AModelNamingAFileThatIsNotThereIsNotOpened()
    {
        // A random name that is never created.
        var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".ssm");
        var model = new ModelComponent();
        model.Give("Superstructure Model", file);
        Host.PlaceWithApp(model).Solve();

        // Only the end of the error text is checked, after whatever prefix the component adds.
        Assert.Contains(model.Said(MessageLevel.Error), m => m.Title == "Not opened" && m.Text.EndsWith($": there is no file \"{file}\""));
        // Nothing is output when the open fails.
        Assert.Empty(model.Out("Superstructure Model"));
    }

    [Fact]
    public void GetRevisionStepsBackThroughTheModelsChanges()
    {
        // Revision "1" asks for one change back from the latest.
        var frame = new Frame();
        var revision = frame.Read<RetrieveRevisionComponent>(null);
        revision.Give("Revision", "1");
        frame.Solve();
        // Captured after the first solve, before the load changes.
        var first = (ModelVersion)frame.Model.Item("Superstructure Model")!;
        // The change to 20 kN/m produces a second revision, so one back now means the first.
        frame.Load.Give("Force [kN/m]", new Vector3d(0, 0, -20));
        frame.Solve();

        revision.NoErrors();
        var latest = (ModelVersion)frame.Model.Item("Superstructure Model")!;
        // One change back is the model under the first load.
        var back = Assert.IsType<ModelVersion>(revision.Item("Superstructure Model"));
        // Revisions are compared by Tick: "back" must match the first version and differ from the
        // latest.
        Assert.NotEqual(latest.Tick, back.Tick);
        Assert.Equal(first.Tick, back.Tick);
    }

    [Fact]
    public void AModelBuiltOnGetRevisionFollowsItToAnotherRevision()
    {
        var frame = new Frame().Solve();
        // The load is changed before the reader exists, so two revisions are already there when it
        // is added.
        frame.Load.Give("Force [kN/m]", new Vector3d(0, 0, -20));
        frame.Solve();
        var revision = frame.Read<RetrieveRevisionComponent>(null);
        revision.Give("Revision", "1");
        // A Model whose input is the retrieved revision, not the frame's members.
        var onRevision = frame.Add<ModelComponent>();
        frame.Doc.Connect(revision.Parameters.Output(0), onRevision.In("Superstructure Model"));
        var reactions = frame.Add<ReactionsValuesComponent>();
        frame.Doc.Connect(onRevision.Parameters.Output(0), reactions.In("Superstructure Model"));
        reactions.Give("Result case", "Live");
        frame.Solve();
        // One change back the frame carries 10 kN/m over 10 m; the latest, no step back, 20 kN/m.
        Assert.Equal(100, SumZ(reactions), 3);

        // Revision "0" is the latest, at 20 kN/m, so 20 × 10 = 200 kN.
        revision.Give("Revision", "0");
        frame.Solve();
        // Following the revision change must raise no error in the dependent Model.
        onRevision.NoErrors();
        Assert.Equal(200, SumZ(reactions), 3);
    }

    [Fact]
    public void AModelBuiltOnGetRevisionKeepsALoadThatRevisionNeverHeld()
    {
        var frame = new Frame().Solve();
        // A 30 kN point load at the middle node, added to the frame's Model. Solving it makes a
        // second revision.
        var point = frame.Add<PointLoadComponent>();
        point.Give("Point or node", new Point3d(5, 0, 0));
        point.Give("Case", "Live");
        point.Give("Force [kN]", new Vector3d(0, 0, -30));
        frame.Doc.Connect(point.Parameters.Output(0), frame.Model.In("Loads"));
        frame.Solve();
        // The latest revision's point load, read back with its id, is put on a point of one's own
        // and given to a model built on the revision before it, which never held the load.
        var held = frame.Model.Out("Loads").Single(p => p!.Item is ModelEntity)!;
        var moved = frame.Add<PointLoadComponent>();
        // The load is given as an (item, metadata) pair, so the new component starts from the
        // existing load.
        moved.Give("Load", (held.Item!, held.Meta!));
        moved.Give("Point or node", new Point3d(5, 0, 0));
        var revision = frame.Read<RetrieveRevisionComponent>(null);
        // One back is the revision before the point load was added.
        revision.Give("Revision", "1");
        var onRevision = frame.Add<ModelComponent>();
        frame.Doc.Connect(revision.Parameters.Output(0), onRevision.In("Superstructure Model"));
        frame.Doc.Connect(moved.Parameters.Output(0), onRevision.In("Loads"));
        var reactions = frame.Add<ReactionsValuesComponent>();
        frame.Doc.Connect(onRevision.Parameters.Output(0), reactions.In("Superstructure Model"));
        reactions.Give("Result case", "Live");
        frame.Solve();

        onRevision.NoErrors();
        // The revision's 100 kN of line load, and the 30 kN point load added to it.
        Assert.Equal(130, SumZ(reactions), 3);
    }

    [Fact]
    public void GetOptionReadsAnOptionAtItsLatest()
    {
        // Solved first so the Model's output, and its branch, exist.
        var frame = new Frame().Solve();
        var version = (ModelVersion)frame.Model.Item("Superstructure Model")!;
        var option = frame.Read<RetrieveOptionComponent>(null);
        // The option is chosen by the branch name of the latest version.
        option.Give("Option", version.Branch);
        frame.Solve();

        option.NoErrors();
        // The option input's presets list this branch name.
        Assert.Equal([version.Branch], option.In("Option").PresetsWeak.Names);
        var got = Assert.IsType<ModelVersion>(option.Item("Superstructure Model"));
        Assert.Equal(version.Branch, got.Branch);
        // The component's label includes the chosen option.
        Assert.Contains(version.Branch, option.Label);
    }

    [Fact]
    public void TheGradesAndTheCatalogueComeFromTheAppsTables()
    {
        // These components are placed directly, with no frame, because they need only the app's
        // tables.
        var steel = new SteelComponent();
        steel.Give("Grade", "S275");
        // Concrete is given no grade, so the check below reads the grade it falls back to.
        var concrete = new ConcreteComponent();
        var timber = new TimberComponent();
        timber.Give("Grade", "GL28h");
        var catalogue = new CatalogueProfileComponent();
        catalogue.Give("Size", "IPE 300");
        var properties = new SectionPropertiesComponent();
        var document = Host.PlaceWithApp(steel, concrete, timber, catalogue, properties);
        document.Connect(catalogue.Parameters.Output(0), properties.In("Section"));
        document.Solve();

        foreach (var c in new Component[] { steel, concrete, timber, catalogue, properties }) c.NoErrors();
        var s275 = Assert.IsType<MaterialSpec>(steel.Item("Material"));
        Assert.Equal(("S275", MaterialKind.Steel), (s275.Grade, s275.Kind));
        // E is given in pascals: 210000e6 Pa is 210000 MPa.
        Assert.Equal(210000e6, s275.Properties.EPa, 1);
        Assert.Equal("C30/37", Assert.IsType<MaterialSpec>(concrete.Item("Material")).Grade);
        Assert.Equal(460, Assert.IsType<MaterialSpec>(timber.Item("Material")).Properties.DensityKgM3, 6);
        // The steel presets come in this order and in this number.
        Assert.Equal(["S235", "S275", "S355"], steel.In("Grade").PresetsWeak.Names);
        Assert.Contains("IPE 300", catalogue.In("Size").PresetsWeak.Names);
        Assert.Contains("IPE", catalogue.In("Family").PresetsWeak.Names);
        // IPE 300's area, from its catalogue dimensions.
        Assert.InRange((double)properties.Item("A [mm²]")!, 5100, 5400);
    }

    [Fact]
    public void SectionPropertiesFollowTheProfilesDimensions()
    {
        // A 200 × 400 mm rectangle. A = 200 × 400 = 80000 mm², Iy = 200 × 400³ / 12 ≈ 1.067e9 mm⁴,
        // and Iz = 400 × 200³ / 12 ≈ 2.667e8 mm⁴.
        var profile = new RectangleProfileComponent();
        profile.Give("Width [mm]", 200d);
        profile.Give("Height [mm]", 400d);
        var properties = new SectionPropertiesComponent();
        var document = Host.PlaceWithApp(profile, properties);
        document.Connect(profile.Parameters.Output(0), properties.In("Section"));
        document.Solve();

        properties.NoErrors();
        Assert.Equal(80000, (double)properties.Item("A [mm²]")!, 3);
        Assert.Equal(200 * Math.Pow(400, 3) / 12, (double)properties.Item("Iy [mm⁴]")!, 0);
        Assert.Equal(400 * Math.Pow(200, 3) / 12, (double)properties.Item("Iz [mm⁴]")!, 0);

        // Raising the height to 500 mm gives A = 200 × 500 = 100000 mm², showing the properties
        // follow the profile on the next solve.
        profile.Give("Height [mm]", 500d);
        document.Solve();
        Assert.Equal(100000, (double)properties.Item("A [mm²]")!, 3);
    }

    [Fact]
    public void TheCaseAndCombinationSelectorsPickWhatTheResultsShow()
    {
        // Not solved yet: the combination and selectors must be wired before the Model's first
        // solve.
        var frame = new Frame();
        var combination = frame.Add<CombinationComponent>();
        combination.Give("Name", "ULS 1");
        combination.Give("Kind", "ULS");
        combination.Give("Cases", "Live");
        combination.Give("Factors", 1.5);
        // The combination enters the Model through "Loads", as the point loads do.
        frame.Doc.Connect(combination.Parameters.Output(0), frame.Model.In("Loads"));
        var selector = frame.Read<CaseSelectorComponent>(null);
        selector.Give("Case", "Live");
        // Null here because the case reaches this reader through a wire from the selector.
        var live = frame.Read<ReactionsValuesComponent>(null);
        frame.Doc.Connect(selector.Parameters.Output(0), live.In("Result case"));
        var combined = frame.Read<CombinationSelectorComponent>(null);
        combined.Give("Type", "ULS");
        combined.Give("Combination", "ULS 1");
        var uls = frame.Read<ReactionsValuesComponent>(null);
        frame.Doc.Connect(combined.Parameters.Output(0), uls.In("Result case"));
        frame.Solve();

        foreach (var c in new Component[] { selector, combined, live, uls }) c.NoErrors();
        Assert.Equal("Live", selector.Label);
        Assert.Equal("Live", live.Label);
        Assert.Contains("ULS 1", combined.In("Combination").PresetsWeak.Names);
        // Factor 1.5 on Live: 1.5 × 100 = 150 kN.
        Assert.Equal(1.5 * SumZ(live), SumZ(uls), 6);
    }

    [Fact]
    public void DeflectionsGrowWithTheLoad()
    {
        // Builds a fresh frame for each load, so the two results share no state.
        double Max(double load)
        {
            var frame = new Frame(load);
            var deflections = frame.Read<DeflectionsComponent>();
            frame.Solve();
            deflections.NoErrors();
            // One place per member: two.
            Assert.Equal(2, deflections.Out("Places").Count);
            return (double)deflections.Item("Max [mm]")!;
        }
        var light = Max(10);
        var heavy = Max(20);

        Assert.True(light > 0);
        // Doubling the load from 10 to 20 kN/m must raise the maximum by more than half.
        Assert.True(heavy > 1.5 * light, $"{light} then {heavy}");
    }

    [Fact]
    public void TheDeformedShapeSagsUnderTheLoad()
    {
        var frame = new Frame();
        var deformed = frame.Read<DeformedShapeComponent>();
        // Scale 1 draws the displacement at its true size.
        deformed.Give("Scale", 1d);
        frame.Solve();

        deformed.NoErrors();
        var curves = deformed.Out("Line members").Select(p => Assert.IsAssignableFrom<Curve>(p!.Item)).ToList();
        Assert.Equal(2, curves.Count);
        // Each curve dips at least 0.1 mm below the original line at z = 0.
        Assert.All(curves, c => Assert.True(c.GetBoundingBox(true).Min.Z < -1e-4));
        // The deformed output also carries sections.
        Assert.NotEmpty(deformed.Out("Sections"));
    }

    [Fact]
    public void TheMomentDiagramAndItsValuesFollowTheLoad()
    {
        (double Value, double Height) Peak(double load)
        {
            var frame = new Frame(load);
            var diagram = frame.Read<DiagramComponent>();
            diagram.Give("Quantity", "My");
            var values = frame.Add<ResultValuesComponent>();
            frame.Doc.Connect(diagram.Parameters.Output(0), values.In("Results"));
            frame.Solve();
            diagram.NoErrors();
            values.NoErrors();
            Assert.Equal("kN·m", diagram.Item("Unit"));
            Assert.Equal(2, diagram.Out("Results").Count);
            Assert.Contains(values.Out("Texts"), t => ((string)t!.Item!).EndsWith(" kN·m"));
            // The tallest point of the drawn diagram curves, compared between loads below.
            var height = diagram.Out("Results").Max(p => ((Curve)p!.Item!).GetBoundingBox(true).Max.Z);
            return (Numbers(values, "Values [kN·m]").Max(), height);
        }
        var light = Peak(10);
        var heavy = Peak(20);

        // wL²/8 of the line load is 31.25 kN·m; a live case carries none of the members' weight.
        Assert.Equal(31.25, light.Value, 3);
        // At 20 kN/m the peak is 62.5, and 62.5 − 31.25 = 31.25.
        Assert.Equal(31.25, heavy.Value - light.Value, 3);
        // Equal heights at both loads: the diagram's drawn height does not grow with the load.
        Assert.Equal(light.Height, heavy.Height, 6);
    }

    [Fact]
    public void ReactionsMoveWithTheSupport()
    {
        // Each call builds its own frame with the far support at x = end and both reaction
        // readers.
        Frame At(double end)
        {
            var frame = new Frame(end: end);
            frame.Read<ReactionsValuesComponent>();
            frame.Read<ReactionsComponent>();
            return frame.Solve();
        }
        var near = At(10);
        var far = At(12);

        foreach (var frame in new[] { near, far })
        {
            var values = frame.Doc.Objects.OfType<ReactionsValuesComponent>().Single();
            var drawn = frame.Doc.Objects.OfType<ReactionsComponent>().Single();
            values.NoErrors();
            drawn.NoErrors();
            Assert.Equal("kN", drawn.Item("Unit"));
            // One drawn result per node with a reaction value.
            Assert.Equal(values.Out("Nodes").Count, drawn.Out("Results").Count);
        }
        // Pairs each force with its node and picks the one whose node lies within 1e-6 of x.
        Vector3d At10(Frame f, double x) => (Vector3d)f.Doc.Objects.OfType<ReactionsValuesComponent>().Single().Out("Forces [kN]")
            .Zip(f.Doc.Objects.OfType<ReactionsValuesComponent>().Single().Out("Nodes"))
            .Single(p => Math.Abs(((Point3d)p.Second!.Item!).X - x) < 1e-6).First!.Item!;
        // The far end carries half of the longer span: 7 m of 10 kN/m, against 5 m before;
        // the sum grows by the 20 kN on 2 m more.
        Assert.Equal(At10(near, 10).Z + 10, At10(far, 12).Z, 6);
        // Sum: 10 × 12 = 120 against 10 × 10 = 100, a difference of 20.
        Assert.Equal(20, SumZ(far.Doc.Objects.OfType<ReactionsValuesComponent>().Single())
            - SumZ(near.Doc.Objects.OfType<ReactionsValuesComponent>().Single()), 6);
    }

    [Fact]
    public void MemberForcesAndFormulasFollowTheLoadAndTheSpan()
    {
        var light = new Frame(10, end: 12);
        var forces = light.Read<MemberForcesComponent>();
        var formulas = light.Read<MemberFormulasComponent>();
        formulas.Give("Quantity", "My");
        light.Solve();
        // Same spans as the light frame, at twice the load.
        var heavy = new Frame(20, end: 12);
        var heavier = heavy.Read<MemberForcesComponent>();
        heavy.Solve();

        forces.NoErrors();
        formulas.NoErrors();
        var moments = Numbers(forces, "My [kN·m]");
        // The first value is at the pinned end at the origin, where the moment is zero.
        Assert.Equal(0, moments[0], 6);
        // The light peak on the 7 m span is 10 × 49 / 8 = 61.25 and the heavy one is 122.5. Their
        // difference of 61.25 clears 60.
        Assert.True(Peak(heavier, "My [kN·m]") > Peak(forces, "My [kN·m]") + 60);
        // Vertical loads on horizontal members give no axial force.
        Assert.All(Numbers(forces, "N [kN]"), n => Assert.Equal(0, n, 9));
        // Domains follow the spans, 5 m and 7 m.
        Assert.Equal([new Interval(0, 5), new Interval(0, 7)], formulas.Out("Domain [m]").Select(p => (Interval)p!.Item!));
        // M(x) = wLx/2 - wx²/2 on each simply supported span: the linear term grows with the span, the square one not.
        var terms = formulas.Out("Expression [kN·m]").Select(e => System.Text.RegularExpressions.Regex.Match((string)e!.Item!, @"^([\d.]+)\*x - ([\d.]+)\*x\^2$"))
            .Select(m => (Linear: double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture),
                Square: double.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture))).ToList();
        // The linear term is wL/2: 10 × 5 / 2 = 25 and 10 × 7 / 2 = 35, so the ratio is 7/5.
        Assert.Equal(7 / 5d, terms[1].Linear / terms[0].Linear, 6);
        // The square term is w/2 = 5 on both spans.
        Assert.Equal(terms[0].Square, terms[1].Square, 6);
    }

    [Fact]
    public void TheLineContourColoursTheMembersByTheirMoment()
    {
        var frame = new Frame();
        var contour = frame.Read<LineContourComponent>();
        contour.Give("Quantity", "My");
        frame.Solve();

        contour.NoErrors();
        Assert.Equal("kN·m", contour.Item("Unit"));
        var tags = contour.Out("Legend tags").Select(p => (string)p!.Item!).ToList();
        // One tag per colour.
        Assert.Equal(contour.Out("Legend colours").Count, tags.Count);
        // The last tag is zero, the low end of the scale.
        Assert.Equal("0 kN·m", tags[^1]);
        Assert.NotEmpty(contour.Out("Results"));
        // Each result is a SurfaceResult, the type the contour draws with.
        Assert.All(contour.Out("Results"), r => Assert.IsType<Superstructure.Rhino.SurfaceResult>(r!.Item));
    }

    [Fact]
    public void TheAnalysisMeshFollowsTheMembers()
    {
        var frame = new Frame(end: 12);
        var mesh = frame.Read<AnalysisMeshComponent>();
        frame.Solve();

        mesh.NoErrors();
        var lines = mesh.Out("Line members").Select(p => Assert.IsAssignableFrom<Curve>(p!.Item)).ToList();
        // Sorted before comparing, so the output order does not matter; lengths are rounded to six
        // decimals.
        Assert.Equal([5d, 7d], lines.Select(l => Math.Round(l.PointAtStart.DistanceTo(l.PointAtEnd), 6)).Order());
    }

    [Fact]
    public void TheAnalysisMeshOfASlabSagsUnderItsLoad()
    {
        // Slab leaves the document unsolved, so it is solved through the reader's document.
        var (mesh, _) = Slab<AnalysisMeshComponent>(5);
        mesh.Document!.Solve();

        mesh.NoErrors();
        var meshed = Assert.IsType<Mesh>(mesh.Out("Meshes").Single()!.Item);
        // The mesh covers the slab's 6 m × 4 m outline, flat at z = 0.
        Assert.Equal(new BoundingBox(0, 0, 0, 6, 4, 0), meshed.GetBoundingBox(true));
        var deformed = Assert.IsType<Mesh>(mesh.Out("Deformed").Single()!.Item);
        // The deformed mesh keeps the same vertex count, moving vertices rather than remeshing.
        Assert.Equal(meshed.Vertices.Count, deformed.Vertices.Count);
        Assert.True(deformed.GetBoundingBox(true).Min.Z < -1e-4);
    }

    [Fact]
    public void CrossSectionsAreSolidsOfTheMembersSections()
    {
        var frame = new Frame();
        // Null because this reader takes no result case.
        var sections = frame.Read<CrossSectionsComponent>(null);
        frame.Solve();

        sections.NoErrors();
        var solids = sections.Out("Solids").Select(p => Assert.IsType<Brep>(p!.Item)).ToList();
        Assert.Equal(2, solids.Count);
        // HE 220 B, the default section: 220 mm deep, along the 5 m members.
        var box = solids[0].GetBoundingBox(true);
        // 0.22 m is the section's 220 mm depth, given in metres.
        Assert.Equal(0.22, box.Max.Z - box.Min.Z, 3);
        // The first solid runs the 5 m of its member along X.
        Assert.Equal(5, box.Max.X - box.Min.X, 6);
        Assert.Equal(2, sections.Out("Member ids").Count);
        // Each section's text contains "220".
        Assert.All(sections.Out("Sections"), s => Assert.Contains("220", (string)s!.Item!));
    }

    /// <summary>A 6 m by 4 m slab under an area load, in a model, read by the component.</summary>
    private static (T Reader, ModelComponent Model) Slab<T>(double kNPerSquareMetre) where T : Component, new()
    {
        // A flat 6 m × 4 m Brep in the XY plane from the origin.
        var slab = new SurfaceMemberValuesComponent();
        slab.Give("Surface member", Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 6), new Interval(0, 4))));
        var area = new AreaLoadComponent();
        area.Give("Case", "Live");
        area.Give("Pressure [kN/m²]", kNPerSquareMetre);
        var model = new ModelComponent();
        var reader = new T();
        var document = Host.PlaceWithApp(slab, area, model, reader);
        // The slab goes through the area load into "Members", as the frame's members go through
        // the line load.
        document.Connect(slab.Parameters.Output(0), area.In("Surface"));
        document.Connect(area.Parameters.Output(0), model.In("Members"));
        document.Connect(model.Parameters.Output(0), reader.In("Superstructure Model"));
        // The reader is unsolved on return, and callers must solve its document. The case name is
        // given as input.
        reader.Give("Result case", "Live");
        return (reader, model);
    }

    [Fact]
    public void TheContourAndItsIsolinesFollowTheSlabsLoad()
    {
        (double Top, int Lines) Contour(double load)
        {
            var (contour, model) = Slab<ContourComponent>(load);
            contour.Give("Quantity", "|U|");
            var isolines = new IsolinesComponent();
            // Isolines every 0.05, so each value must be a whole multiple of 0.05.
            isolines.Give("Spacing", 0.05);
            var document = contour.Document!;
            document.Add(isolines);
            document.Connect(contour.Parameters.Output(0), isolines.In("Results"));
            document.Solve();
            model.NoErrors();
            contour.NoErrors();
            isolines.NoErrors();
            Assert.Equal("mm", contour.Item("Unit"));
            Assert.IsType<Superstructure.Rhino.SurfaceResult>(contour.Out("Results").Single()!.Item);
            var values = isolines.Out("Values").Select(p => (double)p!.Item!).ToList();
            Assert.Equal(isolines.Out("Lines").Count, values.Count);
            // IEEERemainder is near zero for an exact multiple, to nine decimals.
            Assert.All(values, v => Assert.Equal(0, Math.IEEERemainder(v, 0.05), 9));
            var top = (string)contour.Out("Legend tags")[0]!.Item!;
            // The first legend tag is the top of the scale; its number is the text before the
            // first space. Lines counts distinct isoline values.
            return (double.Parse(top.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture), values.Distinct().Count());
        }
        var light = Contour(2);
        var heavy = Contour(8);

        Assert.True(light.Top > 0);
        // Four times the load, from 2 to 8 kN/m², must lift the top of the scale by more than
        // half.
        Assert.True(heavy.Top > light.Top * 1.5, $"{light.Top} then {heavy.Top}");
        // A taller range at the same spacing gives more distinct isolines.
        Assert.True(heavy.Lines > light.Lines);

        // The worst envelope of the sag keeps its sign: the slab deflects down, so no value is above 0.
        var (sag, slab) = Slab<ContourComponent>(2);
        var combination = new CombinationComponent();
        combination.Give("Name", "SLS 1");
        combination.Give("Kind", "SLS");
        combination.Give("Cases", "Live");
        // An SLS combination of Live at factor 1.0, so the envelope has a combination to cover.
        combination.Give("Factors", 1.0);
        sag.Document!.Add(combination);
        sag.Document.Connect(combination.Parameters.Output(0), slab.In("Loads"));
        sag.Give("Quantity", "Uz");
        // Envelope reads the worst over the cases and combinations.
        sag.Give("Result case", "Envelope");
        sag.Document.Solve();
        sag.NoErrors();
        var tags = sag.Out("Legend tags").Select(p => double.Parse(((string)p!.Item!).Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture)).ToList();
        Assert.True(tags.Min() < 0, string.Join(", ", tags));
        Assert.True(tags.Max() <= 0, string.Join(", ", tags));
    }

    [Fact]
    public void SurfaceForcesFollowTheSlabsLoad()
    {
        double Peak(double load)
        {
            var (forces, model) = Slab<SurfaceForcesComponent>(load);
            forces.Document!.Solve();
            model.NoErrors();
            forces.NoErrors();
            // One value per point.
            Assert.Equal(forces.Out("Points").Count, forces.Out("myy [kN·m/m]").Count);
            // The peaks of both bending moments are added, so a change in either direction counts.
            return AppTests.Peak(forces, "myy [kN·m/m]") + AppTests.Peak(forces, "mxx [kN·m/m]");
        }
        var light = Peak(2);
        var heavy = Peak(8);

        Assert.True(light > 0);
        // Four times the pressure must raise the summed peak by more than half.
        Assert.True(heavy > 1.5 * light, $"{light} then {heavy}");
    }

    [Fact]
    public void WithNoAppTheModelSaysItIsNotReached()
    {
        // Placed without the app, so the Model has nothing to send to.
        var frame = new Frame(app: false);
        var diagram = frame.Read<DiagramComponent>();
        frame.Solve();

        Assert.Contains(frame.Model.Said(MessageLevel.Error), m => m.Title == "Not reached");
        // With no model out, the reader downstream gets nothing and shows no results.
        Assert.Empty(frame.Model.Out("Superstructure Model"));
        Assert.Empty(diagram.Out("Results"));
    }

    [Fact]
    public void AModelWithNoMembersGivesNoResults()
    {
        var frame = new Frame();
        var empty = frame.Add<ModelComponent>();
        // Only the frame's two supports go into this second Model; no members.
        foreach (var support in frame.Supports) frame.Doc.Connect(support.Parameters.Output(0), empty.In("Members"));
        var diagram = frame.Add<DiagramComponent>();
        frame.Doc.Connect(empty.Parameters.Output(0), diagram.In("Superstructure Model"));
        diagram.Give("Result case", "Live");
        frame.Solve();

        // The model is made, with its supports, and the app says why it has no results.
        empty.NoErrors();
        // A model version is still made from the supports alone.
        Assert.IsType<ModelVersion>(empty.Item("Superstructure Model"));
        // The error is raised by the reader, not by the Model.
        Assert.Contains(diagram.Said(MessageLevel.Error), m => m.Title == "No results" && m.Text.EndsWith("the model has no members to solve."));
        Assert.Empty(diagram.Out("Results"));
    }

    [Fact]
    public void AnUnknownResultCaseIsSaid()
    {
        var frame = new Frame();
        // A case name the model does not have.
        var deflections = frame.Read<DeflectionsComponent>("Bogus");
        frame.Solve();

        // The warning lists the known names after the unknown one; here only Live.
        Assert.Contains(deflections.Said(MessageLevel.Warning), m => m.Text.StartsWith("No case or combination named \"Bogus\". Known: Live"));
        // No vectors are output for an unknown case.
        Assert.Empty(deflections.Out("Vectors [mm]"));
        // The case input offers the model's cases.
        Assert.Contains("Live", deflections.In("Result case").PresetsWeak.Names);
    }
}
