using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Undo;
using Grasshopper.Kernel.Undo.Actions;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>
/// Value lists, made and wired in to an input.
/// </summary>
static internal class ValueListMaker
{
  /// <summary>
  /// Makes a drop-down value list named as the input, fills it, places it by
  /// the input's grip once its size is known, and wires it in, recording each
  /// step for undo.
  /// </summary>
  public static void Add(IGH_Param input, Action<GH_ValueList> fill, GH_Document doc, GH_UndoRecord record)
  {
    var list = new GH_ValueList();
    list.CreateAttributes();
    list.Name = input.Name;
    list.NickName = input.NickName;
    list.Description = input.Description;
    list.ListMode = GH_ValueListMode.DropDown;
    fill(list);
    // The list is laid out after filling, so its bounds reflect the items before it is placed.
    list.Attributes.ExpireLayout();
    list.Attributes.PerformLayout();

    var bounds = list.Attributes.Bounds;
    var top = input.Attributes.GetTopLevel;
    // The input's owner is laid out fresh so its grip position is current.
    top.ExpireLayout();
    top.PerformLayout();
    var grip = input.Attributes.InputGrip;
    var (x, y) = ValueLists.Corner(grip.X, grip.Y, bounds.Width, bounds.Height);
    // The pivot is shifted by the gap between the wanted corner and the bounds' corner, so the
    // bounds land exactly there; for a corner at 100 and bounds starting at 40 the pivot moves by
    // 60.
    list.Attributes.Pivot = new(
      list.Attributes.Pivot.X + x - bounds.X,
      list.Attributes.Pivot.Y + y - bounds.Y);
    list.Attributes.ExpireLayout();

    // Added before wiring, so the wire action and source refer to an object already in the
    // document.
    doc.AddObject(list, false, int.MaxValue);
    record.AddAction(new GH_AddObjectAction(list));
    // The wire action is recorded before the source is added, so undo restores the input's earlier
    // sources.
    record.AddAction(new GH_WireAction(input));
    input.AddSource(list);
  }

  public static void Fill(GH_ValueList list, IReadOnlyList<string> names, string? current)
  {
    list.ListItems.Clear();
    foreach (var (value, display, selected) in ValueLists.Items(names, current))
      list.ListItems.Add(new GH_ValueListItem(value, display) { Selected = selected });
  }

  /// <summary>
  /// Adds a value list to the input at solve time, as one undo step, and
  /// recomputes it. Does nothing when the input already has a source.
  /// </summary>
  public static void AddNow(IListInput input)
  {
    // An input already fed is left alone, so a recompute never adds a second list.
    if (input.OnPingDocument() is not { } doc || input.SourceCount > 0)
      return;
    var record = new GH_UndoRecord("Add value list");
    input.AddValueList(doc, record);
    doc.UndoServer.PushUndoRecord(record);
    // True also recomputes the solution, so the new list's value reaches the component at once.
    input.ExpireSolution(true);
  }
}
