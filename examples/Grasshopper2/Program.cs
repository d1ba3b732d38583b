// Loads the Grasshopper 2 plug-in as Grasshopper 2 does, places and wires two line members meeting at a point,
// a support at each free end, a line load, a Model, a Diagram (My) and Member forces, solves, and prints the outputs.
// Run with the stand-in app: BELNOTO_APP_EXE=<path to Superstructure.App> dotnet run --project examples/Grasshopper2
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Doc;
using Grasshopper2.Framework;
using Grasshopper2.Parameters;
using Rhino.Geometry;
using Superstructure.Grasshopper2;
using Superstructure.Grasshopper2.Components;

PluginServer.Load(typeof(SuperstructurePlugin).Assembly);
var doc = new Document();

T Place<T>() where T : Component, new()
{
    var component = new T();
    doc.Add(component);
    return component;
}

IParameter In(Component c, string name) =>
    Enumerable.Range(0, c.Parameters.InputCount).Select(c.Parameters.Input).Single(p => p.Nomen.Name == name);
IParameter Out(Component c, string name) =>
    Enumerable.Range(0, c.Parameters.OutputCount).Select(c.Parameters.Output).Single(p => p.Nomen.Name == name);
void Give(Component c, string input, params object[] items) => In(c, input).PersistentDataWeak = Garden.ITreeFromList(items);

// Two line members meeting at (5, 0, 0).
var left = Place<LineMemberValuesComponent>();
Give(left, "Line member", new LineCurve(new Point3d(0, 0, 0), new Point3d(5, 0, 0)));
var right = Place<LineMemberValuesComponent>();
Give(right, "Line member", new LineCurve(new Point3d(5, 0, 0), new Point3d(10, 0, 0)));

// A support at each free end.
var supports = new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0) }.Select(at =>
{
    var support = Place<SupportValuesComponent>();
    Give(support, "Point or node", at);
    Give(support, "Restraint", "Pinned");
    return support;
}).ToList();

// A line load in case "Live" on both members.
var load = Place<LineLoadComponent>();
Give(load, "Case", "Live");
Give(load, "Force [kN/m]", new Vector3d(0, 0, -10));
doc.Connect(Out(left, "Line member"), In(load, "Line member"));
doc.Connect(Out(right, "Line member"), In(load, "Line member"));

var model = Place<ModelComponent>();
doc.Connect(Out(load, "Load"), In(model, "Members"));
foreach (var support in supports) doc.Connect(Out(support, "Support"), In(model, "Members"));

var diagram = Place<DiagramComponent>();
doc.Connect(Out(model, "Superstructure Model"), In(diagram, "Superstructure Model"));
Give(diagram, "Result case", "Live");
var forces = Place<MemberForcesComponent>();
doc.Connect(Out(model, "Superstructure Model"), In(forces, "Superstructure Model"));
Give(forces, "Result case", "Live");

doc.Solve();

foreach (var component in new Component[] { model, diagram, forces })
{
    Console.WriteLine(component.Label is { Length: > 0 } label ? $"{component.Nomen.Name} ({label})" : component.Nomen.Name);
    foreach (var message in component.Messages)
        Console.WriteLine($"  {message.Level}: {message.Title}: {message.Text}");
    for (var i = 0; i < component.Parameters.OutputCount; i++)
    {
        var output = component.Parameters.Output(i);
        if (output.State.Data?.Tree() is not { } tree) continue;
        for (var t = 0; t < tree.PathCount; t++)
        {
            var twig = tree.Twigs[t];
            var items = Enumerable.Range(0, twig.LeafCount).Select(k => twig.NullAt(k) ? "<null>" : Describe(twig.ItemAt(k)));
            Console.WriteLine($"  {output.Nomen.Name} {tree.Paths[t]}: {string.Join(" | ", items)}");
        }
    }
}

static string? Describe(object? item) => item switch
{
    Curve curve => $"curve ({curve.PointAtStart}) to ({curve.PointAtEnd})",
    double number => number.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture),
    _ => item?.ToString(),
};
