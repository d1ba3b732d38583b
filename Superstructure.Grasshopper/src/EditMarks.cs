using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Grasshopper.Kernel;

namespace Superstructure.Grasshopper;

/// <summary>
/// Superstructure's marks on a document's edits, so a change of the
/// document's undo state can be told apart from its own sends.
/// </summary>
internal static class EditMarks
{
  /// <summary>
  /// Counts the edits sent, per document.
  /// </summary>
  private static readonly ConditionalWeakTable<GH_Document, StrongBox<int>> Sends = new();

  /// <summary>
  /// An edit was sent on the document.
  /// </summary>
  public static void Sent(GH_Document doc) => Sends.GetOrCreateValue(doc).Value++;

  /// <summary>
  /// The mark on the document's undo state: the send count and the edit
  /// records at both ends of the undo stack, and the length and first
  /// record of the redo stack.
  /// </summary>
  public static string Of(GH_Document doc)
  {
    // The stacks are enumerated more than once, so they are assumed to be stable while the mark is
    // built.
    var server = doc.UndoServer;
    var undos = server.UndoGuids;
    var redos = server.RedoGuids;
    // Any send, undo, redo or new undo record changes this string; for example 3 sends, 5 undos
    // and no redos gives "3|5:first:last|0:" followed by an empty guid.
    return $"{Sends.GetOrCreateValue(doc).Value}|{undos.Count()}:{undos.FirstOrDefault()}:{undos.LastOrDefault()}|{redos.Count()}:{redos.FirstOrDefault()}";
  }
}
