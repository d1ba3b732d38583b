using System;
using System.Threading.Tasks;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;

namespace Superstructure.Grasshopper;

public sealed class SuperstructurePriority : GH_AssemblyPriority
{
    public override GH_LoadingInstruction PriorityLoad()
    {
        var icon = Icons.Get("superstructure");
        if (icon is not null) Instances.ComponentServer.AddCategoryIcon(SuperstructureInfo.Category, icon);
        Instances.ComponentServer.AddCategorySymbolName(SuperstructureInfo.Category, 'S');
        Instances.ComponentServer.AddCategoryShortName(SuperstructureInfo.Category, "Belnoto");
        // This returns at once, so loading never waits on the install check.
        AskInBackground();
        ValueListPlacement.Watch();
        DefinitionSettings.Watch();
        return GH_LoadingInstruction.Continue;
    }

    /// <summary>
    /// Offers the application if it isn't installed yet, off the loading path: a first attempt
    /// runs on a worker straight away; if it fails, a second one runs on a worker after Rhino's
    /// next Idle, and only that one reports its failure.
    /// </summary>
    private static void AskInBackground()
    {
        // The headless flag is read on the loading thread, before any worker starts.
        var headless = RhinoApp.IsRunningHeadless;
        Task.Run(() =>
        {
            if (TryAsk(headless, sayFailure: false)) return;
            // The retry is scheduled from the UI thread, because the Idle subscription lives
            // there. The prompt itself still runs on a worker.
            RhinoApp.InvokeOnUiThread(() => OnceIdle(() =>
            {
                _ = Task.Run(() => TryAsk(headless, sayFailure: true));
            }));
        });
    }

    /// <summary>Asks once whether the application should be installed. The failure is voiced only
    /// when sayFailure is set.</summary>
    private static bool TryAsk(bool headless, bool sayFailure)
    {
        try
        {
            FirstInstallPrompt.OnLoad(CoreLoader.Factory, headless);
            return true;
        }
        catch (Exception ex)
        {
            // The first attempt fails silently because the second one follows. Only the final
            // failure is shown.
            if (sayFailure)
                FirstInstallPrompt.Say("Superstructure: could not check whether the app is installed: " + ex.Message);
            return false;
        }
    }

    /// <summary>Invokes act once, at Rhino's next Idle tick.</summary>
    private static void OnceIdle(Action act)
    {
        EventHandler? idle = null;
        // The handler unsubscribes before it runs act, so an exception in act cannot make it run
        // again on the next tick.
        idle = (_, _) => { RhinoApp.Idle -= idle; act(); };
        RhinoApp.Idle += idle;
    }
}
