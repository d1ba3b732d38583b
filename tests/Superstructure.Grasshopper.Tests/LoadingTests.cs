using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper.Tests;

public class LoadingTests
{
    [Fact]
    public void Loading_names_the_category_checks_the_install_and_watches_documents()
    {
        var doc = Host.Document();
        Assert.Equal(GH_LoadingInstruction.Continue, Host.Load());
        Assert.Equal('S', Instances.ComponentServer.GetCategorySymbolName(SuperstructureInfo.Category));
        Assert.Equal("Belnoto", Instances.ComponentServer.GetCategoryShortName(SuperstructureInfo.Category));
        Assert.Equal("Superstructure", Instances.ComponentServer.FindAssembly(SuperstructureInfo.PluginId).Name);

        // The background check ends with this OS's verdict: nothing to install here.
        var verdict = CoreLoader.Factory.FirstInstall;
        Assert.Equal(FirstInstallStage.Unavailable, verdict.Stage);
        Assert.False(verdict.CanStart);
        Assert.Contains("cannot install", verdict.Step);

        // The definition-settings watcher applies a document's length unit when its solution starts.
        doc.ValueTable.SetValue("superstructure.settings", SpecJson.Write(SettingsSpec.Default with { Length = "mm" }));
        var node = doc.Place<NodeComponent>();
        doc.Feed(node.In("N"), new Point3d(2500, 0, 0));
        // The value-list watcher places nothing in a document the canvas does not show.
        var steel = doc.Place<SteelComponent>();
        doc.Solve();
        Assert.Equal(2.5, node.Out("Node").Item<NodeGoo>().Value.Point.X, 9);
        Assert.Equal(0, steel.Params.Input[0].SourceCount);
        Assert.Equal(3, doc.ObjectCount);
    }
}

public class EveryComponentTests
{
    [Fact]
    public void Every_component_of_the_plug_in_solves_in_the_host_without_an_exception()
    {
        Host.Load();
        var types = typeof(SuperstructureInfo).Assembly.GetTypes()
            .Where(t => t.IsPublic && !t.IsAbstract && typeof(IGH_Component).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) is not null)
            .ToList();
        Assert.True(types.Count >= 90, $"{types.Count} components");
        // Every one is known to the host by its id, as a saved file finds it.
        Assert.All(types, t => Assert.Equal(t, Instances.ComponentServer.FindObjectProxy(((IGH_Component)Activator.CreateInstance(t)!).ComponentGuid).Type));
        foreach (var type in types)
        {
            var doc = Host.Document();
            var component = (IGH_Component)Activator.CreateInstance(type)!;
            doc.AddObject(component, false);
            doc.Solve();
            Assert.DoesNotContain(component.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.StartsWith("Solution exception"));
        }
    }
}
