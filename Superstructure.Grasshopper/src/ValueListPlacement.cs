using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Undo;
using Rhino;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper;

/// <summary>
///     Places freshly wired boolean and text inputs with a value list, in the
///     same undo step as the connection.
/// </summary>
static class ValueListPlacement
{
    /// <summary>Whether newly wired boolean and text inputs offer a value list.</summary>
    /// <remarks>On by default, and kept in Grasshopper's own settings.</remarks>
    public static bool SettingOn
    {
        get => Instances.Settings.GetValue(Key, true);
        set
        {
            Instances.Settings.SetValue(Key, value);
            // Written at once, so the setting survives a crash or a closed session.
            Instances.Settings.WritePersistentSettings();
        }
    }

    const string Key = "Superstructure.PlaceValueLists";

    /// <summary>Listen for component instances arriving in a document.</summary>
    public static void Watch()
    {
        // Each new document gets the handler; documents already open before Watch are not covered.
        Instances.DocumentServer.DocumentAdded += (_, doc) => doc.ObjectsAdded += Added;
    }

    /// <summary>Placement waits a tick, when the wire is in place, then rides the drop step.</summary>
    static void Added(object sender, GH_DocObjectEventArgs e)
    {
        GH_Document doc = e.Document;
        foreach (IGH_Component component in e.Objects.OfType<IGH_Component>())
        {
            // The restraint release component places toggles instead of value lists.
            if (component is RestraintReleaseComponent drs)
            {
                if (!ValueLists.Offer(Facts(doc, drs, drs.Restored, drs.Offered))) continue;
                // Marked at once, so a second arrival event for the same component does not
                // schedule again.
                drs.Offered = true;
                // Undo records at arrival, compared at the tick to tell whether anything else was
                // pushed in between.
                List<Guid> beforeDrop = doc.UndoServer.UndoGuids.ToList();
                doc.ScheduleSolution(1, _ => PlaceToggles(_, drs, beforeDrop));
                continue;
            }
            List<IListInput> inputs = component.Params.Input.OfType<IListInput>().ToList();
            if (inputs.Count == 0) continue;
            if (!ValueLists.Offer(Facts(doc, component, inputs.Any(i => i.Restored), inputs.Any(i => i.Offered))))
                continue;
            foreach (IListInput input in inputs) input.Offered = true;
            // Same snapshot for the value lists, taken before the tick lets the drop's own record
            // land.
            List<Guid> atArrival = doc.UndoServer.UndoGuids.ToList();
            doc.ScheduleSolution(1, _ => Place(_, component, inputs, atArrival));
        }
    }

    /// <summary>The situation the offer decision weighs, for the canvas if it is open.</summary>
    static ValueLists.Placement Facts(GH_Document doc, IGH_Component component, bool restored, bool offered) =>
        new(restored, offered,
            Instances.RunningHeadless || RhinoApp.IsRunningHeadless,
            Instances.ActiveCanvas?.Document == doc,
            component.OnPingDocument() == doc,
            SettingOn);

    /// <summary>Toggles go in the drop step if nothing followed, else merge with it.</summary>
    static void PlaceToggles(GH_Document doc, RestraintReleaseComponent component,
        List<Guid> atArrival)
    {
        // Asked again at the tick, as the component may have left the document or the canvas may
        // have changed.
        if (!ValueLists.Offer(Facts(doc, component, component.Restored, false))) return;
        bool merge = ValueLists.MergeWithPlacement(atArrival, doc.UndoServer.UndoGuids.ToList());
        GH_UndoRecord record = new("Add toggles");
        component.AddToggles(doc, record);
        doc.UndoServer.PushUndoRecord(record);
        // Two records, the drop and this one, become one undo step, so one undo removes the
        // component and its toggles.
        if (merge) doc.UndoServer.MergeRecords(2);
    }

    /// <summary>Value lists go in the drop step if nothing followed, else merge with it.</summary>
    static void Place(GH_Document doc, IGH_Component component,
        IReadOnlyList<IListInput> inputs, List<Guid> atArrival)
    {
        if (!ValueLists.Offer(Facts(doc, component, inputs.Any(i => i.Restored), false))) return;
        // Only inputs that are still unwired and want a list get one.
        List<IListInput> listed = inputs.Where(i => ValueLists.ForInput(((IGH_Param)i).SourceCount, i.WantsList)).ToList();
        if (listed.Count == 0) return;
        bool merge = ValueLists.MergeWithPlacement(atArrival, doc.UndoServer.UndoGuids.ToList());
        GH_UndoRecord record = new("Add value lists");
        foreach (IListInput input in listed)
        {
            input.AddValueList(doc, record);
            ((IGH_DocumentObject)input).ExpireSolution(false);
        }
        doc.UndoServer.PushUndoRecord(record);
        // Merged with the drop's record so one undo takes back both.
        if (merge) doc.UndoServer.MergeRecords(2);
    }
}
