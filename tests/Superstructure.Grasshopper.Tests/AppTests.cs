using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper.Tests;

/// <summary>Jobs that need the app, with the stand-in app launched by the Core.</summary>
public class AppTests
{
    /// <summary>A simply supported 5 m concrete beam under a line load, and its Model.</summary>
    sealed class Beam
    {
        public readonly GH_Document Doc = Host.AppDocument();
        public readonly ModelComponent Model;
        public readonly Param_GenericObject Load;

        public Beam(double kNPerMetre = 10)
        {
            var profile = Doc.Place<RectangleProfileComponent>();
            Doc.Feed(profile.In("b"), 200.0);
            Doc.Feed(profile.In("h"), 400.0);
            var section = Doc.Place<LineSectionComponent>();
            section.In("Pf").AddSource(profile.Out("Profile"));
            var beam = Doc.Place<LineMemberComponent>();
            Doc.Feed(beam.In("L"), new Line(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
            beam.In("LS").AddSource(section.Out("Line section"));
            Model = Doc.Place<ModelComponent>();
            Model.In("Mem").AddSource(beam.Out("Line member"));
            foreach (var x in new[] { 0.0, 5.0 })
            {
                var support = Doc.Place<SupportComponent>();
                Doc.Feed(support.In("Pt"), new Point3d(x, 0, 0));
                Doc.Feed(support.In("Re"), "Pinned");
                Model.In("Mem").AddSource(support.Out("Support"));
            }
            var line = Doc.Place<LineLoadComponent>();
            Doc.Feed(line.In("LC"), "Live");
            line.In("L").AddSource(beam.Out("Line member"));
            Load = Doc.Feed(line.In("w"), new Vector3d(0, 0, -kNPerMetre));
            Model.In("Ld").AddSource(line.Out("Load"));
        }

        public T Read<T>(string resultCase = "Live") where T : IGH_Component, new()
        {
            var reader = Doc.Place<T>();
            reader.In("SSM").AddSource(Model.Out("SSM"));
            if (reader.Params.Input.Any(p => p.NickName == "Ca")) Doc.Feed(reader.In("Ca"), resultCase);
            return reader;
        }
    }

    static double Sum(IGH_Component reactions) => ((GH_Vector)reactions.Out("S").Items().Single()).Value.Z;

    [Fact]
    public void Model_sends_the_model_and_a_second_solve_sends_only_the_change()
    {
        var beam = new Beam();
        beam.Doc.Solve();

        Assert.IsType<ModelGoo>(beam.Model.Out("SSM").Items().Single());
        Assert.Contains(" added", beam.Model.Out("Log").Items().Single().ToString());
        Assert.Equal(5, beam.Model.Out("Mem").Items().Count);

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
        var light = new Beam(10);
        var lightReactions = light.Read<ReactionsValuesComponent>();
        light.Doc.Solve();
        var heavy = new Beam(20);
        var heavyReactions = heavy.Read<ReactionsValuesComponent>();
        heavy.Doc.Solve();

        // The line load's 50 kN, and the beam's own weight on top.
        Assert.True(Sum(lightReactions) > 50);
        Assert.Equal(50, Sum(heavyReactions) - Sum(lightReactions), 6);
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

        var moments = forces.Out("My [kN·m]").Items().Cast<GH_Number>().Select(n => n.Value).ToList();
        var middle = moments[moments.Count / 2];
        // wL²/8 of the line load alone is 31.25 kN·m; the beam's weight adds to it.
        Assert.True(middle > 31.25);
        Assert.Equal(middle, moments.Max(), 9);
        Assert.Equal(0, moments[0], 6);
        Assert.Equal("kN·m", diagram.Out("Unit").Items().Single().ToString());
        Assert.NotEmpty(diagram.Out("Results").Items());
        Assert.Equal(new Interval(0, 5), ((GH_Interval)formulas.Out("D").Items().Single()).Value);
    }

    [Fact]
    public void Tables_of_the_app_give_grades_catalogue_sizes_and_section_properties()
    {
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
        Assert.InRange(((GH_Number)properties.Out("A [mm²]").Items().Single()).Value, 5000, 5150);
    }

    [Fact]
    public void Save_version_info_and_case_selector_read_the_model()
    {
        var beam = new Beam();
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ssm");
        var save = beam.Doc.Place<SaveComponent>();
        save.In("SSM").AddSource(beam.Model.Out("SSM"));
        beam.Doc.Feed(save.In("F"), file);
        var info = beam.Read<VersionInfoComponent>();
        var selector = beam.Read<CaseSelectorComponent>();
        beam.Doc.Feed(selector.In("LC"), "Live");
        var reactions = beam.Doc.Place<ReactionsValuesComponent>();
        reactions.In("SSM").AddSource(beam.Model.Out("SSM"));
        reactions.In("Ca").AddSource(selector.Out("Result case"));
        beam.Doc.Solve();

        Assert.Single(info.Out("Options").Items());
        Assert.Equal("Live", selector.Message);
        Assert.Equal("Live", reactions.Message);
        Assert.True(Sum(reactions) > 50);
        // A definition's first solve saves nothing; the next change is saved.
        Assert.Contains("Saves on the next change; opening the definition saves nothing.", save.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
        Assert.False(File.Exists(file));
        beam.Load.SetPersistentData(new Vector3d(0, 0, -12));
        beam.Load.ExpireSolution(true);
        Assert.Contains($"Saved as {file}.", save.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
        Assert.True(File.Exists(file));
        File.Delete(file);
    }

    [Fact]
    public void An_unknown_result_case_and_a_model_without_members_are_reported()
    {
        var beam = new Beam();
        var deflections = beam.Read<DeflectionsComponent>("Bogus");
        var empty = beam.Doc.Place<ModelComponent>();
        var diagram = beam.Doc.Place<DiagramComponent>();
        diagram.In("SSM").AddSource(empty.Out("SSM"));
        beam.Doc.Solve();

        Assert.Contains("No case or combination named \"Bogus\". Known: Live.", deflections.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        Assert.Empty(deflections.Out("Vectors [mm]").Items());
        Assert.Empty(diagram.Out("Results").Items());
    }

    [Fact]
    public void A_saved_model_component_keeps_its_namespace()
    {
        var beam = new Beam();
        beam.Doc.Solve();
        var chunk = new GH_Chunk("Definition");
        beam.Doc.Write(chunk);

        var read = new GH_Document();
        read.Read(chunk);

        var model = read.Objects.OfType<ModelComponent>().Single();
        Assert.Equal(beam.Model.OwnNamespace, model.OwnNamespace);
    }
}
