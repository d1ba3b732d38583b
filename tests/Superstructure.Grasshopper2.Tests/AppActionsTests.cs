using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.Types.Assistant;
using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Components;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Tests;

/// <summary>What a user sees and does with the app's results: previews, bakes, presets and units.</summary>
public class AppActionsTests
{
    [Fact]
    public void TheModelAndTheResultsDrawTheirPreviews()
    {
        var frame = new Frame();
        var diagram = frame.Read<DiagramComponent>();
        diagram.Give("Quantity", "My");
        var deformed = frame.Read<DeformedShapeComponent>();
        var values = frame.Add<ResultValuesComponent>();
        frame.Doc.Connect(diagram.Parameters.Output(0), values.In("Results"));
        var contour = frame.Read<LineContourComponent>();
        contour.Give("Quantity", "My");
        frame.Doc.Connect(contour.Parameters.Output(0), deformed.In("Results"));
        frame.Solve();

        // The model draws its members as solids, and the line load's glyphs.
        var model = frame.Model.DisplayCache.Bag;
        Assert.NotEmpty(model.Meshes.Concat<object>(model.Breps));
        Assert.NotEmpty(model.Curves);
        var box = frame.Model.DisplayBounds();
        Assert.Equal(0, box.Min.X, 2);
        Assert.Equal(10, box.Max.X, 2);
        // The diagram fills its moment along the span; the values are written at the peaks and the ends.
        Assert.NotEmpty(diagram.DisplayCache.Bag.Meshes.Concat<object>(diagram.DisplayCache.Bag.Curves));
        Assert.True(diagram.DisplayBounds().Max.Z > 0.5);
        Assert.Equal(values.Out("Texts").Count, values.DisplayCache.Bag.Texts.Count);
        // The deformed shape draws the contour on the sagging members.
        Assert.NotEmpty(deformed.DisplayCache.Bag.Meshes);
        Assert.True(deformed.DisplayCache.Bag.Bounds.Min.Z < -1e-4);
        // The contour's items draw themselves through their assistant: a coloured mesh along each member.
        var drawn = ParameterItems.Draw(contour.Parameters.Output(0));
        Assert.Equal(contour.Out("Results").Count, drawn.Meshes.Count);
        Assert.All(drawn.Meshes, m => Assert.True(m.Item.VertexColors.Count > 0));
    }

    [Fact]
    public void ResultsBakeIntoTheRhinoDocumentAndAreReadBackFromItsFile()
    {
        var frame = new Frame();
        var sections = frame.Read<CrossSectionsComponent>(null);
        var deformed = frame.Read<DeformedShapeComponent>();
        var slab = new SurfaceMemberValuesComponent();
        slab.Give("Surface member", Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, 5), new Interval(1, 4))));
        frame.Doc.Add(slab);
        frame.Doc.Connect(slab.Parameters.Output(0), frame.Model.In("Members"));
        var contour = frame.Read<ContourComponent>();
        frame.Solve();

        var rhino = new RhinoDoc();
        var solids = ParameterItems.Bake(sections.Parameters.Output(0), rhino);
        var swept = ParameterItems.Bake(deformed.Parameters.Output(2), rhino);
        var coloured = ParameterItems.Bake(contour.Parameters.Output(0), rhino);
        var beam = Assert.Single(ParameterItems.Bake(frame.Members[0].Parameters.Output(0), rhino));
        Assert.Equal(3, solids.Count);
        Assert.Equal(2, swept.Count);
        var result = Assert.IsType<SurfaceResult>(Assert.Single(contour.Out("Results"))!.Item);
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".3dm");
        var active = RhinoDoc.ActiveDoc;
        try
        {
            Assert.True(rhino.Write3dmFile(path));
            var back = new RhinoDoc(File3dm.Read(path));

            Assert.All(solids.Concat(swept), id => Assert.IsType<Brep>(back.Objects.FindId(id)!.Geometry));
            // Each cross-section lands on its section's layer under the root, made for it, with its member's id as
            // its name and the member's values as user text.
            var ids = sections.Out("Member ids").Select(p => (string)p!.Item!).ToList();
            var designations = sections.Out("Sections").Select(p => (string)p!.Item!).ToList();
            for (var i = 0; i < solids.Count; i++)
            {
                var attributes = back.Objects.FindId(solids[i])!.Attributes;
                var layer = back.Layers[attributes.LayerIndex];
                Assert.Equal(designations[i], layer.Name);
                Assert.Equal(CrossSectionGeometry.LayerRoot, back.Layers.Single(l => l.Id == layer.ParentLayerId).Name);
                Assert.Equal(ids[i], attributes.Name);
                Assert.Equal(designations[i], attributes.GetUserString("Structural.Section.Name"));
            }
            // The deformed shape's meta names no layer: it lands on the new document's current layer, not on one the
            // cross-sections' bake made.
            Assert.All(swept, id => Assert.Equal("Default", back.Layers[back.Objects.FindId(id)!.Attributes.LayerIndex].Name));
            // A beam bakes in the colour it is drawn in.
            Assert.Equal(System.Drawing.Color.FromArgb(60, 130, 200).ToArgb(), back.Objects.FindId(beam)!.Attributes.ObjectColor.ToArgb());
            // The contour bakes as the slab's face, carrying its result's reference: picked again, it is the same result.
            var baked = Assert.Single(coloured);
            Assert.Equal(result.Reference.Text, back.Objects.FindId(baked)!.Attributes.GetUserString("superstructure.result"));
            var assistant = (SurfaceResultAssistant)TypeAssistantServer.FindByType(typeof(SurfaceResult))!;
            RhinoDoc.ActiveDoc = back;
            global::Rhino.Input.Custom.GetObject.Answers.Enqueue([baked]);
            Assert.True(assistant.Pick(Pear<SurfaceResult>.Create(null!, null), out var picked));
            Assert.Equal(result.Reference.Text, picked.Item.Reference.Text);
            Assert.True(assistant.Link(picked, out var linked, back));
            Assert.Equal(result.Reference.Text, ((SurfaceResult)linked!.Item!).Reference.Text);
        }
        finally
        {
            RhinoDoc.ActiveDoc = active;
            System.IO.File.Delete(path);
        }
    }

    [Fact]
    public void PinnedUnitsRenameTheOutputsAndScaleTheValues()
    {
        var frame = new Frame();
        var kilonewtons = frame.Read<ReactionsValuesComponent>();
        var newtons = frame.Read<ReactionsValuesComponent>();
        var force = new ForceUnitPin();
        force.Set("N");
        newtons.Pins.Add(force);
        var forces = frame.Read<MemberForcesComponent>();
        var moment = new MomentUnitPin();
        moment.Set("N·m");
        forces.Pins.Add(moment);
        frame.Solve();

        newtons.NoErrors();
        forces.NoErrors();
        Assert.Equal("Sum [N]", newtons.Parameters.Output(3).Nomen.Name);
        Assert.Equal("Forces [N]", newtons.Parameters.Output(0).Nomen.Name);
        Assert.Equal(1000 * ((Vector3d)kilonewtons.Item("Sum [kN]")!).Z, ((Vector3d)newtons.Item("Sum [N]")!).Z, 3);
        Assert.Contains(forces.Parameters.Outputs().Select(p => p.Nomen.Name), n => n == "My [N·m]");
        Assert.True(forces.Out("My [N·m]").Max(p => (double)p!.Item!) > 31250);
    }
}

internal static class ParameterLists
{
    public static IEnumerable<global::Grasshopper2.Parameters.IParameter> Outputs(this ComponentParameters parameters) =>
        Enumerable.Range(0, parameters.OutputCount).Select(parameters.Output);
}
