/*
 * Runs end-to-end sessions against a separately built app process that the Core launches itself.
 * AppFixture is shared by the "App" collection. It points the config folder at a fresh temporary
 * directory and the app path at the build output, so the port file AppHandle reads belongs to this
 * run. On dispose it kills the process named in that port file and deletes the folder. Each test
 * opens its own Session, pushes Definitions through Recompute, and checks the reports, landed
 * versions, results, saves and catalogue answers.
 */
using System.Diagnostics;
using System.Text.Json;
using Superstructure.Contracts;
using Superstructure.Core;
using Superstructure.Tests.Core;

namespace Superstructure.Tests.App;

/// <summary>
/// One stand-in app for the whole collection, started by the Core itself: BELNOTO_APP_EXE names the
/// built stand-in and XDG_CONFIG_HOME a folder of its own, so the port file is this run's.
/// </summary>
public sealed class AppFixture : IDisposable
{
    /// <summary>
    /// Namespace id shared by the fixture's document and every session; PortFileFor finds the port
    /// file from it.
    /// </summary>
    public Guid Ns { get; } = Guid.NewGuid();
    /// <summary>
    /// A unique folder per run, so port files and saved models from other runs never meet this one.
    /// </summary>
    public string Config { get; } = Path.Combine(Path.GetTempPath(), "superstructure-app-" + Guid.NewGuid().ToString("N"));
    public DocumentIdentity Document { get; }

    public AppFixture()
    {
        Directory.CreateDirectory(Config);
        // Both variables are set before any test reaches the app, so the launched process and its
        // port file use this run's folder and build.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Config);
        Environment.SetEnvironmentVariable("BELNOTO_APP_EXE", AppExe());
        // Every test connects through this one document identity, built from Ns, a fresh object
        // and a callback that returns an empty string.
        Document = new DocumentIdentity(Ns, new object(), () => "");
    }

    /// <summary>The stand-in built beside this test run, in the same configuration.</summary>
    static string AppExe()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // The test binary sits in bin/<configuration>/<framework>, so its parent folder's name is
        // the build configuration, reused to find the app built the same way.
        var config = dir.Parent!.Name;
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Superstructure.sln"))) dir = dir.Parent;
        // Walks up to the folder that holds the solution file, then down into the app project's
        // net10.0 output.
        var bin = Path.Combine(dir!.FullName, "stubs", "App", "bin", config, "net10.0");
        return Path.Combine(bin, OperatingSystem.IsWindows() ? "Superstructure.App.exe" : "Superstructure.App");
    }

    public string PortFile => AppHandle.PortFileFor(Ns);

    public void Dispose()
    {
        // The app this run started is ended; it would also end on its own once this process is gone.
        try
        {
            // The port file is JSON that holds the app's process id under "pid".
            var pid = JsonDocument.Parse(File.ReadAllText(PortFile)).RootElement.GetProperty("pid").GetInt32();
            using var p = Process.GetProcessById(pid);
            p.Kill();
            p.WaitForExit(5000);
        }
        catch (Exception) { }
        // Every failure, such as a missing port file or a process already gone, is caught, so
        // Dispose does not throw.
        try { Directory.Delete(Config, true); } catch (Exception) { }
    }
}

[CollectionDefinition("App")]
public sealed class AppCollection : ICollectionFixture<AppFixture> { }

[Collection("App")]
public sealed class AppSessionTests(AppFixture app)
{
    /// <summary>
    /// Upper bound for each Recompute acknowledgement and each results wait.
    /// </summary>
    static readonly TimeSpan Ack = TimeSpan.FromSeconds(60);

    async Task<Session> Connected()
    {
        // A 90-second token bounds Reach, which may have to start the app first.
        var session = new Session(app.Ns, "Grasshopper", 0, app.Document) { DefinitionName = "beam test" };
        var state = await session.Reach(new CancellationTokenSource(TimeSpan.FromSeconds(90)).Token);
        Assert.True(state.Connected, state.Error);
        return session;
    }

    /// <summary>A 6 m steel beam under a line load of <paramref name="kNPerM"/> downwards.</summary>
    static Definition Beam(double kNPerM)
    {
        // SI values: E = 210e9 Pa, ν = 0.3, density = 7850 kg/m³.
        var steel = new MaterialSpec("steel", MaterialKind.Steel, "S355", new MaterialPropertiesSpec(210e9, 0.3, 7850));
        // Profile sizes are in mm (the same profile yields 20000 mm² below), while member
        // coordinates are in metres.
        var section = new SectionSpec("rect", null, ProfileSpec.Of(ProfileShape.Rectangle, 100, 200), steel);
        var beam = new MemberSpec("beam", new Vec3d(0, 0, 0), new Vec3d(6, 0, 0), MemberKind.Beam, section);
        // The case carries the line load alone, none of the beam's own weight.
        var live = new LoadCaseSpec("live", "Live", LoadCaseKind.Imposed) { SelfWeightFactor = 0 };
        var d = new Definition();
        d.Members.Add(beam);
        d.Cases.Add(live);
        // kN/m to N/m: a load of 2 gives a line load of (0, 0, −2000).
        d.LineLoads.Add(new LineLoadSpec("w", beam, live, new Vec3d(0, 0, -kNPerM * 1000)));
        return d;
    }

    static ModelVersion Landed(OptionOutcome o)
    {
        // An option has landed when commands were sent or it was already current. Otherwise the
        // failure message joins the warnings with the reject or refusal text.
        Assert.True(o.Report.Sent || o.Current, string.Join("; ", o.Report.Warnings.Append(o.Report.Reject ?? o.Report.Refusal ?? "")));
        Assert.NotNull(o.Version);
        return o.Version;
    }

    /// <summary>The largest bending moment any member carries in a version, in N·m.</summary>
    static async Task<double> PeakMoment(Session session, ModelVersion version)
    {
        // Want, ResultsReady and Results are keyed by this asker id, so all three calls must use
        // the same value.
        var asker = Guid.NewGuid();
        session.Want(version, ResultWant.MemberEnds, asker);
        // ResultsReady resolves to null on success; a non-null value fails the test, and WaitAsync
        // gives up after Ack.
        Assert.Null(await session.ResultsReady(version, asker).WaitAsync(Ack));
        var forces = session.Results(version, asker).MemberForces;
        Assert.NotEmpty(forces);
        // Adds the absolute moments about both local axes for each row and takes the largest over
        // every member's rows.
        return forces.Values.SelectMany(rows => rows).Max(r => Math.Abs(r.My) + Math.Abs(r.Mz));
    }

    [Fact]
    public async Task Reach_starts_the_app_and_connects()
    {
        // Reaches the app through SessionFactory without a session. Success must leave the port
        // file in the fixture's folder.
        var state = await new SessionFactory().Reach(app.Document, 0, CancellationToken.None);
        Assert.True(state.Connected, state.Error);
        Assert.True(File.Exists(app.PortFile));
    }

    [Fact]
    public async Task Recompute_lands_a_version_per_option()
    {
        using var session = await Connected();
        // Two options in one call, loaded with 2 and 3 kN/m.
        var outcomes = session.Recompute(Guid.NewGuid(),
            [new OptionRequest("0", Beam(2)), new OptionRequest("1", Beam(3))], new RecomputeOptions(), Ack);
        Assert.Equal(2, outcomes.Count);
        var versions = outcomes.Select(Landed).ToList();
        // Each option lands on its own branch, and each tick is a 64-character string.
        Assert.NotEqual(versions[0].Branch, versions[1].Branch);
        Assert.All(versions, v => Assert.Equal(64, v.Tick.Length));
    }

    [Fact]
    public async Task A_repeat_sends_nothing_and_a_moved_member_only_its_change()
    {
        using var session = await Connected();
        var component = Guid.NewGuid();
        // Every push uses the same component id and option "0", so each one is compared with the
        // one before.
        OptionOutcome Push(Definition d) => session.Recompute(component, [new OptionRequest("0", d)], new RecomputeOptions(), Ack)[0];
        var first = Push(TwoSpans.Of());
        // The first push of TwoSpans costs eight commands.
        Assert.Equal(8, first.Report.Commands);
        Landed(first);

        // An identical definition sends nothing and hands back the very same version object.
        var again = Push(TwoSpans.Of());
        Assert.False(again.Report.Sent);
        Assert.Same(first.Version, again.Version);

        // Moving one end to (10, 2, 0) gives exactly one UpdateLineMember, with no adds or
        // removes.
        var moved = Push(TwoSpans.Of(end: new Vec3d(10, 2, 0)));
        Assert.Equal(["UpdateLineMember"], moved.Report.Kinds);
        Assert.Equal((0, 1, 0), (moved.Report.Added, moved.Report.Updated, moved.Report.Removed));
    }

    [Fact]
    public async Task A_dropped_member_is_removed_with_its_load()
    {
        using var session = await Connected();
        var component = Guid.NewGuid();
        Landed(session.Recompute(component, [new OptionRequest("0", TwoSpans.Of())], new RecomputeOptions(), Ack)[0]);
        // Dropping every line load and the first member should remove that member and its load.
        var def = TwoSpans.Of();
        def.LineLoads.Clear();
        def.Members.RemoveAt(0);

        var report = session.Recompute(component, [new OptionRequest("0", def)], new RecomputeOptions(), Ack)[0].Report;

        // The load goes before its member, and the node only m1 held goes after both.
        var kinds = report.Kinds.ToList();
        // RemoveNode entries are filtered out. What remains, in sorted order, must be exactly one
        // member removal and one load removal.
        Assert.Equal(["RemoveLineMember", "RemoveMemberLoad"], kinds.Where(k => k != "RemoveNode").Order());
        Assert.True(kinds.IndexOf("RemoveMemberLoad") < kinds.IndexOf("RemoveLineMember"));
        // Removed is 2, so the node removal in Kinds is not counted in it.
        Assert.Equal(2, report.Removed);
    }

    [Fact]
    public async Task Member_forces_double_when_the_load_doubles()
    {
        using var session = await Connected();
        var component = Guid.NewGuid();
        // Both pushes share one component, so the second one updates the load and lands under a
        // new tick.
        var once = Landed(session.Recompute(component, [new OptionRequest("0", Beam(2))], new RecomputeOptions(), Ack)[0]);
        var single = await PeakMoment(session, once);
        var twice = Landed(session.Recompute(component, [new OptionRequest("0", Beam(4))], new RecomputeOptions(), Ack)[0]);
        Assert.NotEqual(once.Tick, twice.Tick);
        var doubled = await PeakMoment(session, twice);
        // 2 kN/m over 6 m simply supported: wL²/8 = 9 kN·m at mid-span.
        Assert.Equal(9000, single, 1);
        // A linear response: doubling the load doubles the peak moment, to one decimal place.
        Assert.Equal(2 * single, doubled, 1);
    }

    [Fact]
    public async Task A_saved_version_is_listed_and_retrieved()
    {
        using var session = await Connected();
        // The file sits in the fixture's folder, so it is deleted on dispose.
        var file = Path.Combine(app.Config, "saved.ssm");
        // Save as writes the new file the model is then opened from.
        var first = Landed(session.Recompute(Guid.NewGuid(), [new OptionRequest("0", Beam(1))], new RecomputeOptions(), Ack)[0]);
        Assert.Null((await session.SaveAs(first, file)).Error);
        // The model is reopened from the saved file, so the next recompute and Save write into it.
        Assert.Null(await session.OpenModel(ModelTarget.File(file)));
        var version = Landed(session.Recompute(Guid.NewGuid(), [new OptionRequest("0", Beam(2))], new RecomputeOptions(), Ack)[0]);

        // Saves the revision "first"; the test then finds exactly one revision of that name and
        // retrieves it by name.
        var saved = await session.Save(version, "first");
        Assert.Null(saved.Error);
        Assert.True(File.Exists(file));

        var info = await session.VersionInfo();
        Assert.Null(info.Error);
        var revision = Assert.Single(info.Revisions, r => r.Name == "first");

        var back = await session.Retrieve(version, new RetrieveAsk(null, new RevisionAsk("first", null)));
        Assert.Null(back.Error);
        // Retrieving by revision name gives back the saved tick and the label.
        Assert.Equal(revision.Tick, back.Version!.Tick);
        Assert.Equal("first", back.Label);
    }

    [Fact]
    public async Task Property_tables_and_section_properties_answer()
    {
        using var session = await Connected();
        var factory = new SessionFactory();
        // Catalogue queries go through a factory on the same document, with a 10-second limit
        // each.
        var tables = factory.PropertyTables(app.Document, TimeSpan.FromSeconds(10));
        Assert.Null(tables.Error);
        Assert.Contains("S355", tables.GradeNames(MaterialKind.Steel));
        Assert.NotEmpty(tables.Catalogue);

        var results = factory.SectionProperties(app.Document, [new SectionQuery(ProfileSpec.Of(ProfileShape.Rectangle, 100, 200))], TimeSpan.FromSeconds(10));
        var rect = Assert.Single(results);
        Assert.Null(rect.Error);
        // 100 × 200 mm = 20000 mm².
        Assert.Equal(20000, rect.AreaMm2, 3);
        // b·h³/12 about one axis and h·b³/12 about the other.
        Assert.Equal(new[] { 100 * Math.Pow(200, 3) / 12, 200 * Math.Pow(100, 3) / 12 }.Order(), new[] { rect.IyMm4, rect.IzMm4 }.Order());
    }

    [Fact]
    public async Task A_wrong_token_is_refused()
    {
        (await Connected()).Dispose();
        // Keeps the port file text so it can be restored, since the other tests connect through
        // it.
        var original = File.ReadAllText(app.PortFile);
        var file = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(original)!;
        // Only the token is replaced; the port and pid stay as they were.
        file["token"] = JsonSerializer.SerializeToElement("not-the-token");
        try
        {
            File.WriteAllText(app.PortFile, JsonSerializer.Serialize(file));
            using var session = new Session(app.Ns, "Grasshopper", 0, app.Document);
            // mayLaunch: false stops Connect from starting another app, so the refusal has to come
            // from the running app rejecting the token.
            var state = session.Connect(TimeSpan.FromSeconds(10), mayLaunch: false);
            Assert.False(state.Connected);
            Assert.Contains("refused", state.Error);
        }
        finally { File.WriteAllText(app.PortFile, original); }
    }
}
