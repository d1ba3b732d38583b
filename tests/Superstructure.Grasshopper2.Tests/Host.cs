using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Framework;
using Grasshopper2.Parameters;
using Superstructure.Grasshopper2;

// The app tests point the process's BELNOTO_APP_EXE at the stand-in app, and the others clear it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Superstructure.Grasshopper2.Tests;

/// <summary>The host's part, as the Grasshopper 2 stand-in plays it: the plug-in loaded once, components
/// placed in a document, their inputs given, the document solved and the outputs read.</summary>
internal static class Host
{
    private static readonly Lazy<Plugin> Loaded = new(() => PluginServer.Load(typeof(SuperstructurePlugin).Assembly));

    public static Plugin Plugin => Loaded.Value;

    /// <summary>A new document holding the components, in the order given; they find no app, as the Core is
    /// pointed at none.</summary>
    public static Document Place(params Component[] components)
    {
        Environment.SetEnvironmentVariable("BELNOTO_APP_EXE", null);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome.Value);
        return NewDocument(components);
    }

    /// <summary>A new document whose components reach the built stand-in app, as the Core launches it.</summary>
    public static Document PlaceWithApp(params Component[] components)
    {
        Environment.SetEnvironmentVariable("BELNOTO_APP_EXE", AppExe.Value);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome.Value);
        return NewDocument(components);
    }

    private static readonly Lazy<string> ConfigHome = new(() => System.IO.Directory.CreateTempSubdirectory("superstructure-gh2-").FullName);

    // bin/<Configuration>/net10.0 of this project, and the same of the stand-in app.
    private static readonly Lazy<string> AppExe = new(() =>
    {
        var output = new System.IO.DirectoryInfo(AppContext.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar));
        var root = output;
        while (!System.IO.Directory.Exists(System.IO.Path.Combine(root.FullName, "stubs"))) root = root.Parent!;
        return System.IO.Path.Combine(root.FullName, "stubs", "App", "bin", output.Parent!.Name, output.Name, "Superstructure.App");
    });

    private static Document NewDocument(Component[] components)
    {
        _ = Plugin;
        var document = new Document();
        foreach (var c in components) document.Add(c);
        return document;
    }

    public static IParameter In(this Component c, string name) =>
        Enumerable.Range(0, c.Parameters.InputCount).Select(c.Parameters.Input).FirstOrDefault(p => p.Nomen.Name == name)
        ?? throw new ArgumentException($"{c.Nomen.Name} has no input {name}: " +
            string.Join(", ", Enumerable.Range(0, c.Parameters.InputCount).Select(i => c.Parameters.Input(i).Nomen.Name)));

    public static int OutAt(this Component c, string name) =>
        Enumerable.Range(0, c.Parameters.OutputCount).FirstOrDefault(i => c.Parameters.Output(i).Nomen.Name == name, -1) is var i and >= 0
            ? i : throw new ArgumentException($"{c.Nomen.Name} has no output {name}: " +
                string.Join(", ", Enumerable.Range(0, c.Parameters.OutputCount).Select(k => c.Parameters.Output(k).Nomen.Name)));

    /// <summary>Gives an input its own items, in one twig.</summary>
    public static void Give(this Component c, string input, params object[] items) =>
        c.In(input).PersistentDataWeak = Garden.ITreeFromList(items);

    /// <summary>Gives an input items that carry meta data.</summary>
    public static void Give(this Component c, string input, params (object Item, MetaData Meta)[] pears) =>
        c.In(input).PersistentDataWeak = Garden.TreeFromArrays(new Paths([new Path(0)]),
            [pears.Select(p => p.Item).ToArray()], [pears.Select(p => p.Meta).ToArray()]);

    /// <summary>The leaves of an output, in tree order, with their meta data.</summary>
    public static List<IPear?> Out(this Component c, int output)
    {
        var tree = c.Parameters.Output(output).State.Data?.Tree() ?? throw new InvalidOperationException("No data.");
        var leaves = new List<IPear?>();
        foreach (var twig in tree.Twigs)
            for (var i = 0; i < twig.LeafCount; i++)
                leaves.Add(twig.NullAt(i) ? null : Garden.IPear(twig.ItemAt(i)!, twig.MetaAt(i)));
        return leaves;
    }

    public static List<IPear?> Out(this Component c, string output) => c.Out(c.OutAt(output));

    /// <summary>The one item of an output.</summary>
    public static object? Item(this Component c, string output) => c.Out(output).Single()?.Item;

    public static IEnumerable<Message> Said(this Component c, MessageLevel level) => c.Messages.Where(m => m.Level == level);

    /// <summary>Fails with the component's errors, if it has any.</summary>
    public static void NoErrors(this Component c) =>
        Assert.True(!c.Said(MessageLevel.Error).Any(), string.Join("\n", c.Said(MessageLevel.Error).Select(m => $"{c.Nomen.Name}: {m.Title}: {m.Text}")));
}
