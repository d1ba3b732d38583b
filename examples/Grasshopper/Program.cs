// Loads the Grasshopper 1 plug-in as Grasshopper does, places and wires a two-span beam with its supports and a
// line load, a Model, a Diagram (My) and Member forces, shows the definition on the canvas, solves, and prints what
// comes out.
// Run with the stand-in app: BELNOTO_APP_EXE=<path to Superstructure.App> dotnet run --project examples/Grasshopper
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Superstructure.Grasshopper;
using Superstructure.Grasshopper.Components;

Instances.ComponentServer.LoadAssembly(typeof(SuperstructureInfo).Assembly);
var doc = new GH_Document();
Instances.DocumentServer.AddDocument(doc);

T Place<T>() where T : IGH_DocumentObject, new()
{
    var obj = new T();
    doc.AddObject(obj, false);
    return obj;
}

void Feed(IGH_Param input, params object[] values)
{
    var source = new Param_GenericObject();
    source.SetPersistentData(values);
    doc.AddObject(source, false);
    input.AddSource(source);
}

IGH_Param In(IGH_Component c, string name) => c.Params.Input.Single(p => p.NickName == name);
IGH_Param Out(IGH_Component c, string name) => c.Params.Output.Single(p => p.Name == name || p.NickName == name);

// Two line members meeting at (5, 0, 0).
var left = Place<LineMemberComponent>();
Feed(In(left, "L"), new Line(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
var right = Place<LineMemberComponent>();
Feed(In(right, "L"), new Line(new Point3d(5, 0, 0), new Point3d(10, 0, 0)));

// A support at each free end.
var supports = new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0) }.Select(at =>
{
    var support = Place<SupportComponent>();
    Feed(In(support, "Pt"), at);
    Feed(In(support, "Re"), "Pinned");
    return support;
}).ToList();

// A load case and a line load on each member.
var loadCase = Place<LoadCaseComponent>();
Feed(In(loadCase, "N"), "Live");
var load = Place<LineLoadComponent>();
In(load, "LC").AddSource(Out(loadCase, "Load case"));
In(load, "L").AddSource(Out(left, "Line member"));
In(load, "L").AddSource(Out(right, "Line member"));
Feed(In(load, "w"), new Vector3d(0, 0, -10));

var model = Place<ModelComponent>();
In(model, "Mem").AddSource(Out(left, "Line member"));
In(model, "Mem").AddSource(Out(right, "Line member"));
foreach (var support in supports) In(model, "Mem").AddSource(Out(support, "Support"));
In(model, "Ld").AddSource(Out(load, "Load"));

var diagram = Place<DiagramComponent>();
In(diagram, "SSM").AddSource(Out(model, "SSM"));
Feed(In(diagram, "Ca"), "Live");
Feed(In(diagram, "Q"), "My");
var forces = Place<MemberForcesComponent>();
In(forces, "SSM").AddSource(Out(model, "SSM"));
Feed(In(forces, "Ca"), "Live");

// The editor shows the definition once it is built, as it shows one opened from a file, and solves it.
Instances.ActiveCanvas.Document = doc;
doc.NewSolution(true);

foreach (var component in new IGH_Component[] { model, diagram, forces })
{
    Console.WriteLine($"{component.Name}{(component.Message is { Length: > 0 } m ? " (" + m + ")" : "")}");
    foreach (var level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
        foreach (var text in component.RuntimeMessages(level))
            Console.WriteLine($"  {level}: {text}");
    foreach (var output in component.Params.Output)
    {
        var data = output.VolatileData;
        for (var b = 0; b < data.PathCount; b++)
            Console.WriteLine($"  {output.Name} {data.get_Path(b)}: {string.Join(" | ", data.get_Branch(b).Cast<object>().Select(i => i?.ToString()))}");
    }
}
