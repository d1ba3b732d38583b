using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>Text that names one of a closed list of choices.</summary>
/// <remarks>
///     A text parameter with a value list offered on wire-up, so the closed
///     list shows up as a dropdown without the user asking.
/// </remarks>
public sealed class ChoiceParam : Param_String, IListInput
{
    /// <summary>
    /// A delegate, so a caller can hand choices that are read afresh each time; SetNames replaces
    /// it with a fixed list.
    /// </summary>
    Func<IReadOnlyList<string>> _names;

    /// <summary>
    /// The names last written into a value list, so a list still showing them can be told apart
    /// from one the user edited.
    /// </summary>
    IReadOnlyList<string> _filled;

    /// <summary>
    /// Set once the model list has been offered after a change of names, so later changes do not
    /// offer it again.
    /// </summary>
    bool _modelListOffered;

    /// <summary>The named choices.</summary>
    public ChoiceParam(IReadOnlyList<string> names) : this(() => names)
    {
    }

    /// <summary>The named choices.</summary>
    public ChoiceParam() : this(Array.Empty<string>())
    {
    }

    /// <summary>The named choices, read afresh when queried.</summary>
    public ChoiceParam(Func<IReadOnlyList<string>> names)
    {
        _names = names;
        Name = "Choice";
        NickName = "Ch";
        Description = "Text that names one of a list of choices.";
        Category = "Superstructure";
        SubCategory = Ribbon.Group("Params");
        ObjectChanged += (_, e) =>
        {
            // Only a change of sources matters here: a newly wired value list is what may need
            // filling.
            if (e.Type == GH_ObjectEventType.Sources) FillNewListsLater();
        };
    }

    /// <summary>A fixed identity for this param.</summary>
    public override Guid ComponentGuid => new("2cb29551-be2c-432c-a663-34cd37cc40c3");

    /// <summary>Hidden from the ribbon.</summary>
    public override GH_Exposure Exposure => GH_Exposure.hidden;

    /// <summary>Whether the component is restored from file rather than placed.</summary>
    public bool Restored { get; private set; }

    /// <summary>Whether the value list has been offered this arrival.</summary>
    public bool Offered { get; set; }

    /// <summary>Whether the user has typed a default.</summary>
    public bool HasDefault => PersistentData.DataCount > 0;

    /// <summary>Whether this input is a helper that takes a list of values.</summary>
    public bool Helper { get; init; }

    /// <summary>Whether this input takes a list: it defaults through a list, or only lists take it.</summary>
    public bool WantsList => HasDefault || Helper;

    void IListInput.AddValueList(GH_Document doc, GH_UndoRecord record) => AddValueList(doc, record);

    /// <summary>The choice a new value list starts at when there is no default yet.</summary>
    public string Preferred { get; init; }

    /// <inheritdoc />
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
        // Marks a component loaded from file, so the placement logic does not wire value lists
        // onto a saved definition.
        Restored = true;
        return base.Read(reader);
    }

    /// <inheritdoc />
    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
        base.AppendAdditionalMenuItems(menu);
        Menu_AppendSeparator(menu);
        Menu_AppendItem(menu, "Add value list", (_, _) => AddValueListNow(),
            Kind == GH_ParamKind.input && SourceCount == 0 && _names().Count > 0);
        Menu_AppendItem(menu, "Place value lists with new components", (_, _) => ValueListPlacement.SettingOn = !ValueListPlacement.SettingOn,
            true, ValueListPlacement.SettingOn);
    }

    void AddValueListNow()
    {
        GH_Document doc = OnPingDocument();
        if (doc is null || SourceCount > 0) return;
        GH_UndoRecord record = new("Add value list");
        AddValueList(doc, record);
        doc.UndoServer.PushUndoRecord(record);
        ExpireSolution(true);
    }

    internal void AddValueList(GH_Document doc, GH_UndoRecord record)
    {
        ValueListMaker.Add(this, list => Fill(list), doc, record);
    }

    void Fill(GH_ValueList list, string current = null)
    {
        // An explicit current value wins; otherwise the typed default, and only with no default
        // the preferred choice.
        current ??= PersistentData.DataCount > 0
            ? PersistentData.get_FirstItem(true)?.Value
            : Preferred;
        IReadOnlyList<string> named = _names();
        // Recorded before the fill so Unfilled can later recognise this list as holding these
        // names.
        _filled = named;
        ValueListMaker.Fill(list, named, current);
    }

    /// <summary>A new set of choices: refill the value lists still holding the old ones.</summary>
    public void SetNames(IReadOnlyList<string> names)
    {
        // Read before replacing, so lists still filled with the old names can be found and
        // refilled.
        IReadOnlyList<string> old = _names();
        // The same names leave every list as it is and schedule nothing.
        if (names.SequenceEqual(old)) return;
        _names = () => names;
        GH_Document doc = OnPingDocument();
        if (doc is null) return;
        // Decided now, while Restored and the source count describe the state at the moment of the
        // change.
        bool offer = ValueLists.OfferModelList(Restored, _modelListOffered, SourceCount,
            Instances.RunningHeadless || global::Rhino.RhinoApp.IsRunningHeadless,
            ValueListPlacement.SettingOn, names.Count);
        if (offer) _modelListOffered = true;
        doc.ScheduleSolution(1, _ =>
        {
            // The param may have been removed or moved to another document before the tick; then
            // nothing is touched.
            if (OnPingDocument() != _) return;
            // Copied to a list because filling and expiring may change the sources while they are
            // walked.
            foreach (GH_ValueList list in Sources.OfType<GH_ValueList>().ToList())
            {
                List<(string Name, string Value)> items = list.ListItems.
                    Select(i => (i.Name, i.Expression)).ToList();
                // A list the user has edited, neither unfilled nor holding the old names, keeps
                // its items.
                if (!ValueLists.IsUnfilled(items) && !ValueLists.IsFilledWith(items, old)) continue;
                _.UndoUtil.RecordGenericObjectEvent("Update value list", list);
                // The user's selection is carried over by name, so a choice that survives the
                // change stays selected.
                string selected = list.SelectedItems.FirstOrDefault()?.Name;
                list.ListMode = GH_ValueListMode.DropDown;
                Fill(list, selected);
                list.Attributes.ExpireLayout();
                list.ExpireSolution(false);
            }
            // Checked again at the tick, since a source may have been wired in meanwhile.
            if (offer && SourceCount == 0)
            {
                GH_UndoRecord record = new("Add value list");
                AddValueList(_, record);
                _.UndoServer.PushUndoRecord(record);
                ExpireSolution(false);
            }
        });
    }

    /// <summary>Filling waits a tick, so the wire is in place before the list's new value.</summary>
    /// <remarks>Only an unfilled list, one still holding the old names, takes the fill.</remarks>
    void FillNewListsLater()
    {
        // Outputs and params with no fillable list schedule nothing, which keeps every wiring
        // change cheap.
        if (Kind != GH_ParamKind.input
            || !Sources.OfType<GH_ValueList>().Any(Unfilled)) return;
        OnPingDocument()?.ScheduleSolution(1, _ =>
        {
            if (OnPingDocument() != _) return;
            foreach (GH_ValueList list in Sources.OfType<GH_ValueList>().Where(Unfilled).ToList())
            {
                _.UndoUtil.RecordGenericObjectEvent("Fill value list", list);
                list.ListMode = GH_ValueListMode.DropDown;
                Fill(list);
                list.Attributes.ExpireLayout();
                list.ExpireSolution(false);
            }
        });
    }

    /// <summary>Refills the connected value lists that are unfilled or hold outdated choices.</summary>
    internal void RefreshLists()
    {
        FillNewListsLater();
    }

    /// <summary>
    /// A list counts as needing a fill when it is empty of items, or when it still holds exactly
    /// the names last filled and those names have since changed.
    /// </summary>
    bool Unfilled(GH_ValueList list) =>
        ValueLists.IsUnfilled(list.ListItems.Select(i => (i.Name, i.Expression)).ToList())
        || (_filled is not null
            && list.ListItems.Select(i => i.Name).SequenceEqual(_filled)
            && !_filled.SequenceEqual(_names()));
}
