using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Superstructure.Grasshopper;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Superstructure.Grasshopper.Tests;

/// <summary>The host's part: the plug-in loaded once, documents, placing, wiring and solving.</summary>
static class Host
{
    static readonly Lazy<GH_LoadingInstruction> Loading =
        new(() => Instances.ComponentServer.LoadAssembly(typeof(SuperstructureInfo).Assembly));

    public static GH_LoadingInstruction Load() => Loading.Value;

    /// <summary>A document whose components find no app: the Core is not pointed at one.</summary>
    public static GH_Document Document()
    {
        Environment.SetEnvironmentVariable("BELNOTO_APP_EXE", null);
        return NewDocument();
    }

    /// <summary>A document whose components reach the built stand-in app, as the Core launches it.</summary>
    public static GH_Document AppDocument()
    {
        Environment.SetEnvironmentVariable("BELNOTO_APP_EXE", AppExe.Value);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome.Value);
        return NewDocument();
    }

    static readonly Lazy<string> ConfigHome = new(() => Directory.CreateTempSubdirectory("superstructure-gh1-").FullName);

    // bin/<Configuration>/net10.0 of this project, and the same of the stand-in app.
    static readonly Lazy<string> AppExe = new(() =>
    {
        var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var configuration = output.Parent!.Name;
        var root = output;
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs"))) root = root.Parent!;
        return Path.Combine(root.FullName, "stubs", "App", "bin", configuration, output.Name, "Superstructure.App");
    });

    static GH_Document NewDocument()
    {
        Load();
        var doc = new GH_Document();
        Instances.DocumentServer.AddDocument(doc);
        return doc;
    }

    /// <summary>Shows the document on the editor's canvas, as the user works on it.</summary>
    public static GH_Document Show(this GH_Document doc)
    {
        Instances.ActiveCanvas.Document = doc;
        return doc;
    }

    public static T Place<T>(this GH_Document doc) where T : IGH_DocumentObject, new()
    {
        var obj = new T();
        doc.AddObject(obj, false);
        return obj;
    }

    /// <summary>Wires a floating parameter holding the values into an input.</summary>
    public static Param_GenericObject Feed(this GH_Document doc, IGH_Param input, params object[] values)
    {
        var source = new Param_GenericObject();
        source.SetPersistentData(values);
        doc.AddObject(source, false);
        input.AddSource(source);
        return source;
    }

    public static IGH_Param In(this IGH_Component c, string name) =>
        c.Params.Input.Single(p => p.Name == name || p.NickName == name);

    public static IGH_Param Out(this IGH_Component c, string name) =>
        c.Params.Output.Single(p => p.Name == name || p.NickName == name);

    public static List<IGH_Goo> Items(this IGH_Param p) => p.VolatileData.AllData(false).ToList();

    public static T Item<T>(this IGH_Param p) => p.VolatileData.AllData(true).OfType<T>().Single();

    public static GH_Document Solve(this GH_Document doc)
    {
        doc.NewSolution(true);
        return doc;
    }
}
