/*
 * Checks what loading the plug-in does. The first test checks the author and that each record type
 * finds its own type assistant. It then checks that a background install check loads the
 * Superstructure.Core assembly within 20 seconds. The check must not ask to install and must write
 * no "Superstructure:" line to the command history. The second test creates each of the plug-in's
 * objects the host knows, stores it to an archive and creates it again from that archive's text.
 * The type must come back the same.
 */
using System.Runtime.Loader;
using Grasshopper2.Framework;
using Grasshopper2.Types.Assistant;
using Rhino;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Tests;

public class LoadingTests
{
    [Fact]
    public void OnLoadedRegistersTheRecordTypesAndChecksTheInstallInTheBackground()
    {
        var plugin = Host.Plugin;

        Assert.IsType<SuperstructurePlugin>(plugin);
        Assert.Equal("Superstructure", plugin.Author);
        // Each pair is a record type and the assistant the host must return for it.
        foreach (var (type, assistant) in new (Type, Type)[]
        {
            (typeof(MemberSpec), typeof(LineMemberAssistant)), (typeof(ModelVersion), typeof(ModelAssistant)),
            (typeof(MaterialSpec), typeof(MaterialAssistant)), (typeof(SectionSpec), typeof(SectionAssistant)),
            (typeof(SectionDetailsSpec), typeof(SectionDetailsAssistant)), (typeof(ProfileSpec), typeof(ProfileAssistant)),
            (typeof(LoadDetails), typeof(LoadDetailsAssistant)), (typeof(FramingDetails), typeof(FramingDetailsAssistant)),
            (typeof(MassDetails), typeof(MassDetailsAssistant)), (typeof(BlockSpec), typeof(BlockAssistant)),
            (typeof(SurfaceSpec), typeof(SurfaceMemberAssistant)), (typeof(SupportSpec), typeof(SupportAssistant)),
            (typeof(EdgeSupportSpec), typeof(EdgeSupportAssistant)), (typeof(MemberDetails), typeof(MemberDetailsAssistant)),
            (typeof(MemberReleases), typeof(ReleasesAssistant)), (typeof(RestraintRelease), typeof(RestraintReleaseAssistant)),
            (typeof(LoadCaseSpec), typeof(LoadCaseAssistant)), (typeof(CombinationSpec), typeof(CombinationAssistant)),
            (typeof(PointLoadSpec), typeof(PointLoadAssistant)), (typeof(LineLoadSpec), typeof(LineLoadAssistant)),
            (typeof(SurfaceLoadSpec), typeof(SurfaceLoadAssistant)), (typeof(SurfaceLineLoadSpec), typeof(SurfaceLineLoadAssistant)),
            (typeof(AreaLoadSpec), typeof(AreaLoadAssistant)), (typeof(VoidCutterSpec), typeof(VoidCutterAssistant)),
            (typeof(MassSpec), typeof(MassAssistant)), (typeof(SurfaceResult), typeof(SurfaceResultAssistant)),
            (typeof(Spike.CarriedLoads), typeof(CarriedLoadsAssistant)), (typeof(DiagramLine), typeof(DiagramLineAssistant)),
            (typeof(ModelEntity), typeof(ModelEntityAssistant)), (typeof(DeformedSections), typeof(DeformedSectionsAssistant)),
            (typeof(DeformedSurface), typeof(DeformedSurfaceAssistant)),
        })
            Assert.IsType(assistant, TypeAssistantServer.FindByType(type));

        // The check loads the Core from core/ beside the plug-in and, outside Rhino's own program on this OS, offers no install.
        var loaded = SpinWait.SpinUntil(() => AssemblyLoadContext.All.SelectMany(c => c.Assemblies)
            .Any(a => a.GetName().Name == "Superstructure.Core"), TimeSpan.FromSeconds(20));
        // The install check runs in the background, so the poll above searches every load context
        // for the Core for up to 20 seconds.
        Assert.True(loaded, "The install check never loaded the Core.");
        // With this shell build number and headless Rhino, the factory must not ask for an install
        // on load.
        Assert.False(CoreLoader.Factory.AskOnLoad(ShellBuild.Number, RhinoApp.IsRunningHeadless));
        // The short wait gives any line the check prints time to reach the command history before
        // it is read.
        Thread.Sleep(200);
        Assert.DoesNotContain(RhinoApp.CommandHistory.ToList(), line => line.StartsWith("Superstructure:"));
    }

    [Fact]
    public void EveryObjectTheHostFindsIsMadeNewAndFromAStoredCopy()
    {
        _ = Host.Plugin;
        var ours = ObjectServer.All.Where(p => p.Value.Assembly == typeof(SuperstructurePlugin).Assembly).ToList();
        // The test fails when fewer than 110 of the plug-in's objects are found.
        Assert.True(ours.Count >= 110, $"Only {ours.Count} objects found.");
        foreach (var (id, type) in ours)
        {
            // Each object is first made with no archive; only components and parameters are
            // stored, so any other kind is recreated from an empty archive.
            var made = ObjectServer.Create(id)!;
            var archive = new GrasshopperIO.Archive();
            switch (made)
            {
                case global::Grasshopper2.Components.Component c: c.Store(archive); break;
                case global::Grasshopper2.Parameters.IParameter p: p.Store(archive); break;
            }
            // The archive is turned to text and read back, so what was stored must survive that
            // round trip.
            var again = ObjectServer.Create(id, GrasshopperIO.Archive.FromText(archive.ToText()));
            Assert.IsType(type, again);
        }
    }
}
