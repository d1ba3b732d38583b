using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper.Tests;

/// <summary>Jobs that need the app, with the stand-in app launched by the Core.</summary>
public class AppTests
{
    /// <summary>A simply supported 5 m concrete beam under a line load, and its Model.</summary>
    internal sealed class Beam
    {
        /// <summary>
        /// The definition this beam lives in. Every component the helper or a test places goes into
        /// it, and solving it solves them all.
        /// </summary>
        public readonly GH_Document Doc = Host.AppDocument();
        /// <summary>
        /// Kept so tests can wire more readers to its SSM output and read its Log, Mem and Ld
        /// outputs.
        /// </summary>
        public readonly ModelComponent Model;
        /// <summary>
        /// Fed parameters a test may change after a solve. SetPersistentData followed by
        /// ExpireSolution(true) re-solves everything downstream of the change.
        /// </summary>
        public readonly Param_GenericObject Load, Axis, RightSupport;

        /// <summary>
        /// The load is fed as a downward vector of kNPerMetre. On the 5 m span the total is 5 ×
        /// kNPerMetre, for example 50 kN at the default of 10.
        /// </summary>
        public Beam(double kNPerMetre = 10)
        {
            // The 200 by 400 rectangle feeds the section, and the section feeds the member. The
            // stress test's σ = M / W relies on these two sizes.
            var profile = Doc.Place<RectangleProfileComponent>();
            Doc.Feed(profile.In("b"), 200.0);
            Doc.Feed(profile.In("h"), 400.0);
            var section = Doc.Place<LineSectionComponent>();
            section.In("Pf").AddSource(profile.Out("Profile"));
            var beam = Doc.Place<LineMemberComponent>();
            Axis = Doc.Feed(beam.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
            beam.In("LS").AddSource(section.Out("Line section"));
            // The model's Mem input takes the member and both supports, so it receives three
            // sources in all.
            Model = Doc.Place<ModelComponent>();
            Model.In("Mem").AddSource(beam.Out("Line member"));
            // One pinned support at each end of the axis, at x = 0 and x = 5.
            foreach (var x in new[] { 0.0, 5.0 })
            {
                var support = Doc.Place<SupportComponent>();
                // This is assigned on every pass, so after the loop it holds the x = 5 support's
                // point parameter. That support is the one the support-moving test shifts to x =
                // 4.
                RightSupport = Doc.Feed(support.In("Pt"), new Point3d(x, 0, 0));
                Doc.Feed(support.In("Re"), "Pinned");
                Model.In("Mem").AddSource(support.Out("Support"));
            }
            // The line load is applied to the beam's own member output, in the case named "Live".
            var line = Doc.Place<LineLoadComponent>();
            Doc.Feed(line.In("LC"), "Live");
            line.In("L").AddSource(beam.Out("Line member"));
            Load = Doc.Feed(line.In("w"), new Vector3d(0, 0, -kNPerMetre));
            Model.In("Ld").AddSource(line.Out("Load"));
        }

        /// <summary>
        /// Places a reader of type T wired to the model's SSM output. It feeds a result case only
        /// when T has an input nicknamed "Ca", so readers without one can be placed the same way.
        /// </summary>
        public T Read<T>(string resultCase = "Live") where T : IGH_Component, new()
        {
            var reader = Doc.Place<T>();
            reader.In("SSM").AddSource(Model.Out("SSM"));
            if (reader.Params.Input.Any(p => p.NickName == "Ca")) Doc.Feed(reader.In("Ca"), resultCase);
            return reader;
        }
    }

    /// <summary>
    /// Reads the Z component of the single vector the reactions component sends on S. For the
    /// default beam this is 50, the sum of two 25 kN reactions under 10 kN/m over 5 m.
    /// </summary>
    internal static double Sum(IGH_Component reactions) => ((GH_Vector)reactions.Out("S").Items().Single()).Value.Z;

    [Fact]
    public void Model_sends_the_model_and_a_second_solve_sends_only_the_change()
    {
        var beam = new Beam();
        beam.Doc.Solve();

        // After one solve the model holds five members. The test expects this count, which is more
        // than the three sources wired to Mem.
        Assert.IsType<ModelGoo>(beam.Model.Out("SSM").Items().Single());
        Assert.Contains(" added", beam.Model.Out("Log").Items().Single().ToString());
        Assert.Equal(5, beam.Model.Out("Mem").Items().Count);

        // Doubling the load and expiring only the load parameter re-solves the model. Its log then
        // reports no members added or removed, only the changed load.
        beam.Load.SetPersistentData(new Vector3d(0, 0, -20));
        beam.Load.ExpireSolution(true);

        var log = beam.Model.Out("Log").Items().Single().ToString();
        Assert.Contains("0 added", log);
        Assert.Contains("0 removed", log);
        Assert.Contains("Line load 20 kN/m, Live", beam.Model.Out("Ld").Items().Select(i => i.ToString()));
    }

    [Fact]
    public void Reactions_carry_the_load_and_grow_with_it()
    {
        // Two separate beams, each in a document of its own, so one solve cannot affect the other.
        var light = new Beam(10);
        var lightReactions = light.Read<ReactionsValuesComponent>();
        light.Doc.Solve();
        var heavy = new Beam(20);
        var heavyReactions = heavy.Read<ReactionsValuesComponent>();
        heavy.Doc.Solve();

        // The line load's 50 kN; a live case carries none of the beam's own weight.
        Assert.Equal(50, Sum(lightReactions), 6);
        // 20 kN/m over 5 m is 100 kN and 10 kN/m is 50 kN. The difference of 50 shows the
        // reactions grow in step with the load.
        Assert.Equal(50, Sum(heavyReactions) - Sum(lightReactions), 6);
        // One force on F for each of the two pinned supports.
        Assert.Equal(2, lightReactions.Out("F").Items().Count);
    }

    [Fact]
    public void Member_forces_diagram_and_formulas_follow_the_span()
    {
        var beam = new Beam();
        var forces = beam.Read<MemberForcesComponent>();
        var diagram = beam.Read<DiagramComponent>();
        var formulas = beam.Read<MemberFormulasComponent>();
        beam.Doc.Solve();

        // The moment samples along the member, read in the order the forces component sends them.
        var moments = forces.Out("My [kN·m]").Items().Cast<GH_Number>().Select(n => n.Value).ToList();
        // The sample at index Count / 2 is taken as the middle of the span. With 11 samples that
        // is index 5.
        var middle = moments[moments.Count / 2];
        // wL²/8 of the line load is 31.25 kN·m.
        Assert.Equal(31.25, middle, 6);
        // The middle sample must also be the largest, as the moment of a simply supported beam
        // under uniform load peaks at midspan.
        Assert.Equal(middle, moments.Max(), 9);
        // A pinned end carries no moment, so the first sample is zero.
        Assert.Equal(0, moments[0], 6);
        Assert.Equal("kN·m", diagram.Out("Unit").Items().Single().ToString());
        Assert.NotEmpty(diagram.Out("Results").Items());
        // The formulas' domain runs along the 5 m member from 0 to 5.
        Assert.Equal(new Interval(0, 5), ((GH_Interval)formulas.Out("D").Items().Single()).Value);
    }

    [Fact]
    public void Tables_of_the_app_give_grades_catalogue_sizes_and_section_properties()
    {
        // This test builds its own document, which has no beam in it.
        var doc = Host.AppDocument();
        var steel = doc.Place<SteelComponent>();
        doc.Feed(steel.In("Gr"), "S275");
        var catalogue = doc.Place<CatalogueProfileComponent>();
        doc.Feed(catalogue.In("Fa"), "UB");
        doc.Feed(catalogue.In("Sz"), "UB 305x165x40");
        var properties = doc.Place<SectionPropertiesComponent>();
        properties.In("S").AddSource(catalogue.Out("Profile"));
        doc.Solve();

        var grade = steel.Out("Material").Item<MaterialGoo>().Value;
        Assert.Equal("S275", grade.Grade);
        Assert.NotNull(grade.Properties);
        Assert.Equal("UB 305x165x40", catalogue.Out("Profile").Items().Single().ToString());
        // The area of the catalogue section is only expected to fall within a band of 5000 to 5150
        // mm², not to match one exact value.
        Assert.InRange(((GH_Number)properties.Out("A [mm²]").Items().Single()).Value, 5000, 5150);
    }

    [Fact]
    public void Save_version_info_and_case_selector_read_the_model()
    {
        var beam = new Beam();
        // A unique temporary path, so the test can check whether the file exists and delete it at
        // the end.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ssm");
        var save = beam.Doc.Place<SaveComponent>();
        save.In("SSM").AddSource(beam.Model.Out("SSM"));
        beam.Doc.Feed(save.In("F"), file);
        var info = beam.Read<VersionInfoComponent>();
        var selector = beam.Read<CaseSelectorComponent>();
        // The selector is given "Live" as a fixed value, and its output drives the reactions
        // component's Ca input.
        beam.Doc.Feed(selector.In("LC"), "Live");
        var reactions = beam.Doc.Place<ReactionsValuesComponent>();
        reactions.In("SSM").AddSource(beam.Model.Out("SSM"));
        reactions.In("Ca").AddSource(selector.Out("Result case"));
        beam.Doc.Solve();

        Assert.Single(info.Out("Options").Items());
        Assert.Equal("Live", selector.Message);
        Assert.Equal("Live", reactions.Message);
        // The case picked through the selector gives the same 50 kN as a case fed directly.
        Assert.Equal(50, Sum(reactions), 6);
        // A definition's first solve saves nothing; the next change is saved.
        Assert.Contains("Saves on the next change; opening the definition saves nothing.", save.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
        // After the first solve no file has been written yet.
        Assert.False(File.Exists(file));
        // Changing the load and expiring it is the change that triggers the save.
        beam.Load.SetPersistentData(new Vector3d(0, 0, -12));
        beam.Load.ExpireSolution(true);
        Assert.Contains($"Saved as {file}.", save.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
        Assert.True(File.Exists(file));
        // The file is deleted only here, so an earlier failed assertion leaves it in the temp
        // folder.
        File.Delete(file);
    }

    [Fact]
    public void An_unknown_result_case_and_a_model_without_members_are_reported()
    {
        var beam = new Beam();
        // "Bogus" is fed as the result case, and the model only knows "Live".
        var deflections = beam.Read<DeflectionsComponent>("Bogus");
        // A model component with nothing wired to it, read by a diagram, so the test can check it
        // sends no results.
        var empty = beam.Doc.Place<ModelComponent>();
        var diagram = beam.Doc.Place<DiagramComponent>();
        diagram.In("SSM").AddSource(empty.Out("SSM"));
        beam.Doc.Solve();

        // The warning names the unknown case and lists the cases the model does know.
        Assert.Contains("No case or combination named \"Bogus\". Known: Live.", deflections.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        Assert.Empty(deflections.Out("Vectors [mm]").Items());
        Assert.Empty(diagram.Out("Results").Items());
    }

    [Fact]
    public void A_saved_model_component_keeps_its_namespace_bindings_and_claims()
    {
        var beam = new Beam();
        // The file path is set before the solve and copied to the reopened document, so both are
        // treated as the same file.
        beam.Doc.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gh");
        beam.Doc.Solve();
        var chunk = new GH_Chunk("Definition");
        // The whole definition is written, including its fed values, and is used to reopen it
        // below.
        beam.Doc.Write(chunk);
        var saved = new GH_Chunk("Model");
        // The model component's own chunk is kept separately, to compare its "bindings" and "line"
        // entries with a rewrite after reading.
        beam.Model.Write(saved);

        // The same file opened again.
        var read = new GH_Document { FilePath = beam.Doc.FilePath };
        read.Read(chunk);

        var model = read.Objects.OfType<ModelComponent>().Single();
        Assert.Equal(beam.Model.OwnNamespace, model.OwnNamespace);
        // Read back and written again before any solve, the session's bindings and the option
        // claims are the ones the save held.
        var again = new GH_Chunk("Model");
        // Written straight after reading, with no solve in between, so only what the read restored
        // can appear in it.
        model.Write(again);
        // The bindings must be non-empty, otherwise the equality check below would also pass on
        // two empty strings.
        Assert.NotEmpty(saved.GetString("bindings"));
        Assert.Equal(saved.GetString("bindings"), again.GetString("bindings"));
        Assert.Equal(saved.GetString("line"), again.GetString("line"));
        // The values fed into the definition come back with it, so it solves to the same members, under the
        // namespace and bindings it saved: nothing changed.
        read.Solve();
        // Member texts are compared after sorting, so the order in which they are sent does not
        // matter.
        Assert.Equal(beam.Model.Out("Mem").Items().Select(i => i.ToString()).Order(), model.Out("Mem").Items().Select(i => i.ToString()).Order());
        // With the same namespace and bindings, the reopened solve finds nothing to change.
        Assert.Equal("No changes", model.Out("Log").Items().Single().ToString());
    }

    [Fact]
    public void A_deleted_model_components_options_are_removed_by_the_next_solve()
    {
        var doc = Host.AppDocument();
        // Two model components, one with a 5 m member and one with an 8 m member. Each sends a
        // single model, and each model has its own branch.
        foreach (var length in new[] { 5.0, 8.0 })
        {
            var member = doc.Place<LineMemberComponent>();
            doc.Feed(member.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(length, 0, 0)));
            doc.Place<ModelComponent>().In("Mem").AddSource(member.Out("Line member"));
        }
        var chunk = new GH_Chunk("Definition");
        // Writing and reading back gives a fresh document. The solve there registers both
        // components' options.
        doc.Write(chunk);
        // The file opened again, and solved.
        var read = new GH_Document();
        read.Read(chunk);
        read.Solve();
        var models = read.Objects.OfType<ModelComponent>().ToList();
        // The branch name of the one model a component sends.
        string Branch(ModelComponent m) => ((ModelGoo)m.Out("SSM").Items().Single()).Value.Branch;
        var kept = Branch(models[0]);
        var deleted = Branch(models[1]);

        // The second component is removed before the next solve. The version info is wired to the
        // first so that solve can list the options that remain.
        read.RemoveObject(models[1], false);
        var info = read.Place<VersionInfoComponent>();
        info.In("SSM").AddSource(models[0].Out("SSM"));
        read.Solve();

        // The app's options still hold the kept component's, but no longer the deleted one's.
        var options = info.Out("Opt").Items().Select(i => i.ToString()).ToList();
        Assert.Contains(kept, options);
        Assert.DoesNotContain(deleted, options);
    }

    /// <summary>A 4 m by 10 m slab under an area load alone: a one-way span of 4 m.</summary>
    sealed class Slab
    {
        public readonly GH_Document Doc = Host.AppDocument();
        public readonly ModelComponent Model;
        public readonly Param_GenericObject Pressure;

        /// <summary>
        /// The outline's 4 m side is the span. The load's surface is the same rectangle, so the
        /// whole slab is loaded.
        /// </summary>
        public Slab(double kNPerSquareMetre)
        {
            var outline = new Rectangle3d(Plane.WorldXY, 4, 10);
            var slab = Doc.Place<SurfaceMemberComponent>();
            Doc.Feed(slab.In("S"), outline);
            Model = Doc.Place<ModelComponent>();
            Model.In("Mem").AddSource(slab.Out("Surface member"));
            var live = Doc.Place<LoadCaseComponent>();
            Doc.Feed(live.In("N"), "Live");
            // Self-weight is fed as 0, so the area load is the only load on the slab.
            Doc.Feed(live.In("SW"), 0.0);
            var load = Doc.Place<AreaLoadComponent>();
            load.In("LC").AddSource(live.Out("Load case"));
            Doc.Feed(load.In("S"), outline.ToNurbsCurve());
            Pressure = Doc.Feed(load.In("q"), kNPerSquareMetre);
            Model.In("Ld").AddSource(load.Out("Load"));
        }

        /// <summary>
        /// Like the beam's reader, but always fed the "Live" case.
        /// </summary>
        public T Read<T>() where T : IGH_Component, new()
        {
            var reader = Doc.Place<T>();
            reader.In("SSM").AddSource(Model.Out("SSM"));
            if (reader.Params.Input.Any(p => p.NickName == "Ca")) Doc.Feed(reader.In("Ca"), "Live");
            return reader;
        }
    }

    /// <summary>
    /// The numbers in a parameter's items, in order. Used where an output carries only GH_Number
    /// values.
    /// </summary>
    static List<double> Numbers(IGH_Param p) => p.Items().Cast<GH_Number>().Select(n => n.Value).ToList();

    /// <summary>
    /// Finds an output whose name starts with the given text, compared ordinally. Names such as
    /// "mxx" then still match when the full name carries a unit suffix. Single throws if no output,
    /// or more than one, matches.
    /// </summary>
    static IGH_Param Named(IGH_Component c, string start) => c.Params.Output.Single(p => p.Name.StartsWith(start, StringComparison.Ordinal));

    [Fact]
    public void Each_members_branch_is_an_option_that_get_option_reads()
    {
        var doc = Host.AppDocument();
        var model = doc.Place<ModelComponent>();
        foreach (var length in new[] { 5.0, 8.0 })
        {
            var member = doc.Place<LineMemberComponent>();
            doc.Feed(member.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(length, 0, 0)));
            model.In("Mem").AddSource(member.Out("Line member"));
        }
        // Grafted, each member is a branch of its own.
        model.In("Mem").DataMapping = GH_DataMapping.Graft;
        var gravity = doc.Place<GravityComponent>();
        // Gravity in a "Dead" case. The only load is the members' own weight, which scales with
        // their length.
        doc.Feed(gravity.In("LC"), "Dead");
        model.In("Ld").AddSource(gravity.Out("Load"));
        var info = doc.Place<VersionInfoComponent>();
        info.In("SSM").AddSource(model.Out("SSM"));
        var option = doc.Place<RetrieveOptionComponent>();
        option.In("SSM").AddSource(model.Out("SSM"));
        // One reactions component reads the model directly and the other reads the option picked
        // through RetrieveOption.
        var reactions = new[] { doc.Place<ReactionsValuesComponent>(), doc.Place<ReactionsValuesComponent>() };
        reactions[0].In("SSM").AddSource(model.Out("SSM"));
        reactions[1].In("SSM").AddSource(option.Out("SSM"));
        foreach (var r in reactions) doc.Feed(r.In("Ca"), "Dead");
        doc.Solve();

        var options = model.Out("SSM").Items().Cast<ModelGoo>().ToList();
        Assert.Equal(2, options.Count);
        // The option names from the first branch of the version info's Opt output.
        var names = info.Out("Opt").VolatileData.get_Branch(0).Cast<object>().Select(i => i.ToString()!).ToList();
        Assert.Equal(2, names.Count);

        // The second option, picked by its name in the value list placed for the options, weighs what its 8 m
        // member weighs: 8/5 of the first's.
        var second = names.Single(n => options[1].Value.Branch == n);
        // RetrieveOption is expected to have placed a value list on its Opt input, holding the
        // same names in the same order.
        var list = Assert.IsType<GH_ValueList>(Assert.Single(option.In("Opt").Sources));
        Assert.Equal(names, list.ListItems.Select(i => i.Name));
        // Only the entry named after the second option is selected. Expiring the list then
        // re-solves what depends on it.
        list.ListItems.ForEach(i => i.Selected = i.Name == second);
        list.ExpireSolution(true);
        // Each branch of the model asks for the same option.
        Assert.All(option.Out("SSM").Items().Cast<ModelGoo>(), m => Assert.Equal(second, m.Value.Branch));
        // The Z component of the first reaction vector in the first branch.
        double First(IGH_Component r) => ((GH_Vector)r.Out("S").VolatileData.get_Branch(0)[0]!).Value.Z;
        // The weight of an 8 m member over that of a 5 m one is 8 / 5 = 1.6.
        Assert.Equal(8.0 / 5, First(reactions[1]) / First(reactions[0]), 6);
    }

    [Fact]
    public void Get_revision_reads_the_model_one_change_back_and_a_model_builds_on_it()
    {
        var beam = new Beam(10);
        var revision = beam.Read<RetrieveRevisionComponent>();
        // Rev is fed 1, which asks for the model one change before the current one.
        beam.Doc.Feed(revision.In("Rev"), 1);
        beam.Doc.Solve();
        // The model after the first solve, with a load of 10 kN/m.
        var first = ((ModelGoo)beam.Model.Out("SSM").Items().Single()).Value;
        beam.Load.SetPersistentData(new Vector3d(0, 0, -30));
        beam.Load.ExpireSolution(true);

        // The model now is a change on from the first; one change back is the first again.
        var now = ((ModelGoo)beam.Model.Out("SSM").Items().Single()).Value;
        var back = ((ModelGoo)revision.Out("SSM").Items().Single()).Value;
        // The load change to 30 kN/m produced a new tick, and the revision reader went back to the
        // first one.
        Assert.NotEqual(first.Tick, now.Tick);
        Assert.Equal(first.Tick, back.Tick);
        Assert.EndsWith(" 1 back", revision.Message);

        // A Model built on it starts from the first: its reactions are 20 kN/m over 5 m less than the latest's.
        var onBack = beam.Doc.Place<ModelComponent>();
        onBack.In("SSM").AddSource(revision.Out("SSM"));
        var reactions = beam.Doc.Place<ReactionsValuesComponent>();
        reactions.In("SSM").AddSource(onBack.Out("SSM"));
        beam.Doc.Feed(reactions.In("Ca"), "Live");
        var latest = beam.Read<ReactionsValuesComponent>();
        beam.Doc.Solve();
        Assert.Equal(100, Sum(latest) - Sum(reactions), 6);
    }

    [Fact]
    public void A_model_built_on_another_follows_it_when_the_base_changes()
    {
        var beam = new Beam(10);
        var doc = beam.Doc;
        // A second 5 m span on the beam's model, with a support of its own and 5 kN/m on it.
        var on = doc.Place<ModelComponent>();
        on.In("SSM").AddSource(beam.Model.Out("SSM"));
        var span = doc.Place<LineMemberComponent>();
        doc.Feed(span.In("L"), new Line(new Point3d(5, 0, 0), new Point3d(10, 0, 0)));
        on.In("Mem").AddSource(span.Out("Line member"));
        var support = doc.Place<SupportComponent>();
        doc.Feed(support.In("Pt"), new Point3d(10, 0, 0));
        doc.Feed(support.In("Re"), "Pinned");
        on.In("Mem").AddSource(support.Out("Support"));
        var load = doc.Place<LineLoadComponent>();
        doc.Feed(load.In("LC"), "Live");
        load.In("L").AddSource(span.Out("Line member"));
        doc.Feed(load.In("w"), new Vector3d(0, 0, -5));
        on.In("Ld").AddSource(load.Out("Load"));
        var reactions = doc.Place<ReactionsValuesComponent>();
        reactions.In("SSM").AddSource(on.Out("SSM"));
        doc.Feed(reactions.In("Ca"), "Live");
        var baseReactions = beam.Read<ReactionsValuesComponent>();
        doc.Solve();
        Assert.Equal(50, Sum(baseReactions), 6);
        // 50 kN from the base beam plus 5 × 5 = 25 kN on the new span gives 75.
        Assert.Equal(75, Sum(reactions), 6);

        // Only the base beam's load changes. The model built on it must pick that up without any
        // change of its own.
        beam.Load.SetPersistentData(new Vector3d(0, 0, -20));
        beam.Load.ExpireSolution(true);
        Assert.Equal(100, Sum(baseReactions), 6);
        // 20 × 5 = 100 on the base, plus the unchanged 25 on the added span.
        Assert.Equal(125, Sum(reactions), 6);
    }

    [Fact]
    public void Deflections_and_deformed_shape_grow_with_the_load()
    {
        // Places a deflections reader and a deformed-shape reader, with a fixed scale of 100 fed
        // to the shape's S input. It solves and returns the single Max value.
        double Max(Beam b, out DeflectionsComponent d, out DeformedShapeComponent s)
        {
            d = b.Read<DeflectionsComponent>();
            s = b.Read<DeformedShapeComponent>();
            b.Doc.Feed(s.In("S"), 100.0);
            b.Doc.Solve();
            return Numbers(d.Out("Max")).Single();
        }
        // Only the light beam's components are kept for the checks that follow.
        var light = Max(new Beam(10), out var deflections, out var shape);
        var heavy = Max(new Beam(20), out _, out _);

        var vectors = deflections.Out("V").Items().Cast<GH_Vector>().Select(v => v.Value.Length).ToList();
        // Max must equal the longest deflection vector, and N must have as many items as V.
        Assert.Equal(light, vectors.Max(), 9);
        Assert.Equal(deflections.Out("N").Items().Count, vectors.Count);
        Assert.True(heavy > light);
        // Drawn 100 times larger: the beam's middle sits the largest deflection times 100 below.
        var curve = ((DeformedMemberGoo)shape.Out("L").Items().Single()).Curve!;
        // Max is divided by 1000 and multiplied by the scale of 100. The result is negative
        // because the load points down, and it is compared with the curve's midpoint to three
        // decimals.
        Assert.Equal(-light / 1000 * 100, curve.PointAt(curve.Domain.Mid).Z, 3);
    }

    [Fact]
    public void Deformed_shape_on_the_canvas_offers_its_scale_on_a_slider()
    {
        var beam = new Beam();
        var deflections = beam.Read<DeflectionsComponent>();
        var shape = beam.Read<DeformedShapeComponent>();
        // Show() puts the document on the canvas before solving. In this test the deformed shape's
        // S input is left unfed, so a slider is placed on it.
        beam.Doc.Show().Solve();

        // The slider holds the automatic scale, and the shape is drawn at the slider's value.
        var slider = Assert.IsType<GH_NumberSlider>(Assert.Single(shape.In("S").Sources));
        Assert.True(slider.Slider.Value > 0);
        var curve = ((DeformedMemberGoo)shape.Out("L").Items().Single()).Curve!;
        // The same check as with the fixed scale, but using the slider's value as the scale.
        Assert.Equal(-Numbers(deflections.Out("Max")).Single() / 1000 * (double)slider.Slider.Value, curve.PointAt(curve.Domain.Mid).Z, 3);
    }

    [Fact]
    public void Line_contour_result_values_and_isolines_read_the_beam_stress()
    {
        var beam = new Beam();
        var forces = beam.Read<MemberForcesComponent>();
        var diagram = beam.Read<DiagramComponent>();
        var contour = beam.Read<LineContourComponent>();
        var values = beam.Doc.Place<ResultValuesComponent>();
        // The inputs and outputs of the result values component are taken by index, not by
        // nickname. Index 0 of the output gives the numbers and index 2 gives texts ending in the
        // unit.
        values.Params.Input[0].AddSource(diagram.Out("Results"));
        var isolines = beam.Doc.Place<IsolinesComponent>();
        isolines.In("Res").AddSource(contour.Out("Results"));
        beam.Doc.Feed(isolines.In("Sp"), 2.0);
        beam.Doc.Solve();

        var peak = Numbers(forces.Out("My [kN·m]")).Max();
        // The largest value read back from the diagram matches the peak moment to within 1e-4.
        Assert.True(Math.Abs(peak - Numbers(values.Params.Output[0]).Max()) < 1e-4);
        Assert.Contains(values.Params.Output[2].Items(), t => t.ToString()!.EndsWith(" kN·m"));
        // σ = M / W of the 200 × 400 rectangle, on its top and bottom faces.
        var sigma = peak * 1e6 / (200.0 * 400 * 400 / 6);
        // Each tag begins with a number followed by a space. It is parsed with the invariant
        // culture so the decimal separator does not depend on the machine.
        var tags = contour.Out("Lt").Items().Select(i => double.Parse(i.ToString()!.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture)).ToList();
        Assert.Equal(sigma, tags[0], 2);
        // The first tag is the tension value and the last the compression value: +σ and −σ.
        Assert.Equal(-sigma, tags[^1], 2);
        var levels = isolines.Out("V").Items().Cast<GH_Number>().Select(n => n.Value).ToList();
        Assert.NotEmpty(levels);
        // With a spacing of 2, every level is a whole multiple of 2, so IEEERemainder gives 0.
        // Within ±5.86 the levels can only be −4, −2, 0, 2 and 4.
        Assert.All(levels, v => { Assert.Equal(0, Math.IEEERemainder(v, 2), 9); Assert.InRange(v, -sigma, sigma); });
    }

    [Fact]
    public void Surface_forces_contour_mesh_and_isolines_follow_the_slab_load()
    {
        var slab = new Slab(5);
        var forces = slab.Read<SurfaceForcesComponent>();
        var contour = slab.Read<ContourComponent>();
        // The contour is fed the quantity name "mxx".
        slab.Doc.Feed(contour.In("Q"), "mxx");
        var isolines = slab.Doc.Place<IsolinesComponent>();
        isolines.In("Res").AddSource(contour.Out("Results"));
        var mesh = slab.Read<MeshComponent>();
        slab.Doc.Solve();

        // qL²/8 across the 4 m span, and qL/2 at its sides.
        Assert.Equal(10, Numbers(Named(forces, "mxx")).Max(), 3);
        Assert.Equal(10, Numbers(Named(forces, "qx")).Max(), 3);
        // One force sample for each point on Pt.
        Assert.Equal(Named(forces, "mxx").Items().Count, forces.Out("Pt").Items().Count);
        Assert.Single(contour.Out("Res").Items());
        Assert.Equal("kN·m/m", contour.Out("U").Items().Single().ToString());
        Assert.NotEmpty(isolines.Out("L").Items());
        Assert.All(isolines.Out("V").Items().Cast<GH_Number>(), v => Assert.InRange(v.Value, 0, 10));
        Assert.Single(mesh.Out("Meshes").Items());
        // The lowest Z of the deformed mesh is kept for comparison after the load is doubled
        // below.
        var sagged = ((GH_Mesh)mesh.Out("Deformed").Items().Single()).Value.Vertices.Min(v => v.Z);
        Assert.True(sagged < 0);

        // Doubling q to 10 doubles mxx to 20, and the slab sags further.
        slab.Pressure.SetPersistentData(10.0);
        slab.Pressure.ExpireSolution(true);
        Assert.Equal(20, Numbers(Named(forces, "mxx")).Max(), 3);
        Assert.True(((GH_Mesh)mesh.Out("Deformed").Items().Single()).Value.Vertices.Min(v => v.Z) < sagged);
    }

    [Fact]
    public void A_contour_baked_into_the_active_document_is_picked_back_as_the_contour()
    {
        var slab = new Slab(5);
        var contour = slab.Read<ContourComponent>();
        slab.Doc.Feed(contour.In("Q"), "mxx");
        slab.Doc.Solve();
        var baked = new List<Guid>();
        ((IGH_BakeAwareObject)contour.Out("Res")).BakeGeometry(global::Rhino.RhinoDoc.ActiveDoc!, baked);

        // The user sets the baked surface, picked in Rhino, as an input's one result.
        var isolines = slab.Doc.Place<IsolinesComponent>();
        // The single baked id is queued as the picker's next answer, so the pick that the menu
        // item starts gets that object.
        global::Rhino.Input.Custom.GetObject.Answers.Enqueue([Assert.Single(baked)]);
        var menu = new System.Windows.Forms.ToolStripDropDown();
        isolines.In("Res").AppendMenuItems(menu);
        // Clicking "Set one Result" runs the pick, which takes the queued id.
        menu.Items.OfType<System.Windows.Forms.ToolStripMenuItem>().Single(i => i.Text == "Set one Result").PerformClick();
        slab.Doc.Solve();
        Assert.NotEmpty(isolines.Out("L").Items());
        // The levels read from the picked surface stay within the 0 to 10 range of the slab's mxx.
        Assert.All(isolines.Out("V").Items().Cast<GH_Number>(), v => Assert.InRange(v.Value, 0, 10));
    }

    [Fact]
    public void A_result_combination_scales_its_case()
    {
        var beam = new Beam();
        var live = beam.Read<ReactionsValuesComponent>();
        var combination = beam.Doc.Place<CombinationComponent>();
        beam.Doc.Feed(combination.In("N"), "ULS 1");
        beam.Doc.Feed(combination.In("K"), "ULS");
        beam.Doc.Feed(combination.In("LC"), "Live");
        // A factor of 1.5 applied to the Live case, in a combination named "ULS 1" of kind "ULS".
        beam.Doc.Feed(combination.In("F"), 1.5);
        // The combination goes into the model's Ld input together with the line load.
        beam.Model.In("Ld").AddSource(combination.Out("Combination"));
        var selector = beam.Read<CombinationSelectorComponent>();
        beam.Doc.Feed(selector.In("T"), "ULS");
        beam.Doc.Feed(selector.In("Cb"), "ULS 1");
        var factored = beam.Doc.Place<ReactionsValuesComponent>();
        factored.In("SSM").AddSource(beam.Model.Out("SSM"));
        factored.In("Ca").AddSource(selector.Out("Ca"));
        beam.Doc.Solve();

        Assert.StartsWith("ULS", selector.Out("Ca").Items().Single().ToString());
        // 1.5 × 50 = 75 kN.
        Assert.Equal(1.5 * Sum(live), Sum(factored), 6);
    }

    [Fact]
    public void A_support_moved_with_the_beam_end_changes_the_reactions()
    {
        var beam = new Beam();
        var reactions = beam.Read<ReactionsValuesComponent>();
        var arrows = beam.Read<ReactionsComponent>();
        beam.Doc.Solve();
        var before = Sum(reactions);
        Assert.Equal(2, arrows.Out("Res").Items().Count);

        // The support and the member's end are both moved to x = 4, so the support stays at the
        // beam's end.
        beam.RightSupport.SetPersistentData(new Point3d(4, 0, 0));
        beam.Axis.SetPersistentData(new Line(new Point3d(0, 0, 0), new Point3d(4, 0, 0)));
        beam.Doc.Solve();

        // A metre less of beam: a fifth less load on the supports, and the right one now at x = 4.
        Assert.Equal(before * 4 / 5, Sum(reactions), 6);
        Assert.Contains(reactions.Out("N").Items().Cast<GH_Point>(), p => p.Value.DistanceTo(new Point3d(4, 0, 0)) < 1e-9);
    }

    [Fact]
    public void Cross_sections_of_every_option_preview_and_bake_on_a_layer_per_section_with_the_member_id()
    {
        var doc = Host.AppDocument();
        var model = doc.Place<ModelComponent>();
        // One member along X to (5, 0, 0) and one along Y to (0, 8, 0), both starting at the
        // origin.
        foreach (var end in new[] { new Point3d(5, 0, 0), new Point3d(0, 8, 0) })
        {
            var member = doc.Place<LineMemberComponent>();
            doc.Feed(member.In("L"), new Line(Point3d.Origin, end));
            model.In("Mem").AddSource(member.Out("Line member"));
        }
        // Grafted, each member is an option of its own, and Cross-sections solves once for each.
        model.In("Mem").DataMapping = GH_DataMapping.Graft;
        var sections = doc.Place<CrossSectionsComponent>();
        sections.In("SSM").AddSource(model.Out("SSM"));
        doc.Solve();

        var names = sections.Out("Sec").Items().Select(i => i.ToString()!).ToList();
        var ids = sections.Out("Id").Items().Select(i => i.ToString()!).ToList();
        // Two distinct member ids, one from each option.
        Assert.Equal(2, ids.Distinct().Count());
        var pipeline = new global::Rhino.Display.DisplayPipeline();
        sections.DrawViewportMeshes(new GH_PreviewArgs(doc, pipeline, pipeline.Viewport));
        // Exactly one draw call is expected, a single mesh. Its box reaching x ≥ 5 and y ≥ 8 shows
        // it covers both members.
        var box = ((Mesh)Assert.Single(pipeline.Drawn).Geometry).GetBoundingBox(true);
        Assert.True(box.Max.X >= 5 && box.Max.Y >= 8);
        // A new Rhino document, not the active one. Baking into it keeps the active document's
        // objects unchanged.
        var rhino = new global::Rhino.RhinoDoc();
        var baked = new List<Guid>();
        sections.BakeGeometry(rhino, baked);
        Assert.Equal(2, baked.Count);
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".3dm");
        try
        {
            Assert.True(rhino.Write3dmFile(path));
            var back = global::Rhino.FileIO.File3dm.Read(path);
            // This assumes the baked ids come in the same order as the Id and Sec outputs.
            for (int i = 0; i < baked.Count; i++)
            {
                var solid = back.Objects.FindId(baked[i]);
                Assert.Equal(ids[i], solid.Attributes.GetUserString(CrossSectionsComponent.MemberIdKey));
                // The solid's layer is found by index, and that layer's parent by id. The parent's
                // name must be the component's layer root.
                var layer = back.AllLayers.Single(l => l.Index == solid.Attributes.LayerIndex);
                Assert.Equal(names[i], layer.Name);
                Assert.Equal(CrossSectionsComponent.LayerRoot, back.AllLayers.Single(l => l.Id == layer.ParentLayerId).Name);
            }
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void A_model_with_no_app_reachable_says_so()
    {
        // This document comes from Host.Document(), not AppDocument().
        var doc = Host.Document();
        var beam = doc.Place<LineMemberComponent>();
        doc.Feed(beam.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
        // A section whose outline no app has drawn in this process, so the member asks for it.
        var profile = doc.Place<RectangleProfileComponent>();
        doc.Feed(profile.In("b"), 135.0);
        doc.Feed(profile.In("h"), 246.0);
        var section = doc.Place<LineSectionComponent>();
        section.In("Pf").AddSource(profile.Out("Profile"));
        beam.In("LS").AddSource(section.Out("Line section"));
        var model = doc.Place<ModelComponent>();
        model.In("Mem").AddSource(beam.Out("Line member"));
        var forces = doc.Place<MemberForcesComponent>();
        forces.In("SSM").AddSource(model.Out("SSM"));
        doc.Solve();

        // The member asks the app for its section's outline first, and says it cannot; the model waits on it.
        Assert.Contains(beam.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("cannot install"));
        // The model reports which input is waiting, and sends nothing until it is answered.
        Assert.Contains("Not updated: L has no answer from the app. See its message.", model.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        Assert.Empty(model.Out("SSM").Items());
        // Without a model, the forces component downstream sends nothing either.
        Assert.Empty(forces.Out("My [kN·m]").Items());
    }
}
