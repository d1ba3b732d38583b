using System.Runtime.CompilerServices;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Tells a write this library made apart from one the user made, by noticing what a write changes.
/// </summary>
/// <remarks>
/// The mark combines how many sends were recorded with the size of the undo and redo stacks and the creation
/// times of the first and last undo entries and of the first redo entry.
/// </remarks>
internal static class EditMarks
{
    // Keyed weakly on the document, so a document that goes away takes its count with it.
    private static readonly ConditionalWeakTable<global::Grasshopper2.Doc.Document, StrongBox<int>> Sends = new();

    public static void Sent(global::Grasshopper2.Doc.Document doc)
    {
        // GetOrCreateValue makes a zero count on first use; Interlocked keeps concurrent sends
        // from losing increments.
        Interlocked.Increment(ref Sends.GetOrCreateValue(doc).Value);
    }

    public static string Of(global::Grasshopper2.Doc.Document doc)
    {
        var history = doc.Undo;
        // Both stacks are copied once so the count and the first and last entries come from the
        // same snapshot.
        var undone = history.CentralUndoSequence.ToList();
        var redone = history.CentralRedoSequence.ToList();

        // Any undo, redo or send changes at least one field, so two equal marks mean nothing
        // changed between them; empty stacks leave their tick fields blank.
        return $"{Volatile.Read(in Sends.GetOrCreateValue(doc).Value)}" +
               $"|{undone.Count}:{undone.FirstOrDefault()?.Record.Created.Ticks}:{undone.LastOrDefault()?.Record.Created.Ticks}" +
               $"|{redone.Count}:{history.FirstRedo?.Record.Created.Ticks}";
    }
}
