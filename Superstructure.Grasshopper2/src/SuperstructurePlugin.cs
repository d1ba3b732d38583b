using Grasshopper2.Framework;
using Grasshopper2.Types.Assistant;
using Rhino;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// The Grasshopper 2 plugin the shell builds: it registers the record types and checks on load
/// whether the app is installed.
/// </summary>
public sealed class SuperstructurePlugin : Plugin
{
    /// <summary>The chapter the ribbon groups Grasshopper 2 components under.</summary>
    public const string Chapter = "Superstructure";

    public override global::Grasshopper2.UI.Icon.IIcon Icon => Icons.Logo() ?? base.Icon;
    public override string Author => Chapter;
    public override string Contact => "https://plugin-vendor.example";
    public override string Website => "https://plugin-vendor.example";

    public override void OnLoaded()
    {
        base.OnLoaded();
        try
        {
            // Each record type is registered once, unless Grasshopper 2 already knows its type.
            foreach (var additional in new ITypeAssistant[]
            {
                new LineMemberAssistant(), new ModelAssistant(), new MaterialAssistant(),
                new SectionAssistant(), new SectionDetailsAssistant(), new ProfileAssistant(),
                new LoadDetailsAssistant(), new FramingDetailsAssistant(), new MassDetailsAssistant(),
                new BlockAssistant(), new SurfaceMemberAssistant(), new SupportAssistant(),
                new EdgeSupportAssistant(), new MemberDetailsAssistant(), new ReleasesAssistant(),
                new RestraintReleaseAssistant(), new LoadCaseAssistant(), new CombinationAssistant(),
                new PointLoadAssistant(), new LineLoadAssistant(), new SurfaceLoadAssistant(),
                new SurfaceLineLoadAssistant(), new AreaLoadAssistant(), new VoidCutterAssistant(),
                new MassAssistant(), new SurfaceResultAssistant(), new CarriedLoadsAssistant(),
                new DiagramLineAssistant(), new ModelEntityAssistant(), new DeformedSectionsAssistant(),
                new DeformedSurfaceAssistant(),
            })
            {
                // Registering only unknown types avoids a second registration when another plug-in
                // has already added the same record type.
                if (TypeAssistantServer.FindByType(additional.Type) is null)
                {
                    TypeAssistantServer.Register(additional);
                }
            }
        }
        catch (Exception exception)
        {
            // A failed registration is reported and loading goes on, so the installation check
            // below still runs.
            RhinoApp.WriteLine($"Superstructure: could not register the record types with Grasshopper 2: {exception.Message}");
        }

        // A background task, so the check does not stall the document that is loading.
        var headless = RhinoApp.IsRunningHeadless;
        // The result is discarded on purpose, and any failure is caught inside the task.
        _ = Task.Run(() =>
        {
            try
            {
                // The headless flag is read before the task starts, on the thread that is loading.
                if (CoreLoader.Factory.AskOnLoad(ShellBuild.Number, headless))
                {
                    RhinoApp.WriteLine("Superstructure: the app is not installed. Install it " +
                        "from Grasshopper 1's Model component for now (the Grasshopper 2 prompt " +
                        "is not built yet).");
                }
            }
            catch (Exception exception)
            {
                // The task never throws into the scheduler.
                RhinoApp.WriteLine(
                    $"Superstructure: could not check whether the app is installed: {exception.Message}");
            }
        });
    }
}
