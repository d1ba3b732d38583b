using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Superstructure;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;
using Rhino;

namespace Superstructure.Grasshopper;

/// <summary>
/// The namespace behind the Grasshopper canvas: the top definition's "this
/// copy's namespace" (Contracts.LoadedNamespaces.For rules, which components
/// share), stored on the top document, in the same file as the rest of the
/// definition.
/// </summary>
internal static class DocumentNamespace
{
  /// <summary>
  /// The key the namespace is stored under, on the top document.
  /// </summary>
  internal const string Key = "superstructure.namespace";

  /// <summary>
  /// The key waits left branches are recorded under, on the top document.
  /// </summary>
  private const string LeftKey = "superstructure.leftBranches";

  /// <summary>
  /// The top document, reached through the owners of nested documents (at
  /// most 16 levels up).
  /// </summary>
  public static GH_Document Top(this GH_Document doc)
  {
    // The cap of 16 levels stops a cycle of owners from looping forever; a document that is its
    // own owner stops the walk too.
    for (var i = 0; i < 16; i++)
    {
      var up = doc.Owner?.OwnerDocument();
      if (up == null || up == doc)
        break;
      doc = up;
    }
    return doc;
  }

  /// <summary>
  /// The document's namespace, giving it one on first ask.
  /// </summary>
  public static Guid Of(GH_Document doc)
  {
    doc = Top(doc);
    return LoadedNamespaces.For(doc, Stored(doc), Headless());
  }

  /// <summary>
  /// The stored namespace, or a fresh one the first time.
  /// </summary>
  private static Guid Stored(GH_Document doc)
  {
    // A stored value wins, so the namespace stays the same across saves and reloads of the file.
    if (Guid.TryParse(doc.ValueTable.GetValue(Key, ""), out var own))
      return own;
    // With nothing stored, the first model component's own namespace is adopted before a fresh one
    // is made, so components already placed keep theirs; the result is stored right away.
    own = doc.Objects.OfType<ModelComponent>().FirstOrDefault()?.OwnNamespace ?? Guid.NewGuid();
    doc.ValueTable.SetValue(Key, own.ToString("D"));
    return own;
  }

  /// <summary>
  /// The document's namespace is renewed, and every component's with it.
  /// </summary>
  public static void Renew(GH_Document doc)
  {
    // Renew writes on the document it is given, without walking up to the top document.
    doc.ValueTable.SetValue(Key, Guid.NewGuid().ToString("D"));
    foreach (var component in doc.Objects.OfType<ModelComponent>())
      component.RenewNamespace();
    // Marks the document changed so the new namespace is saved with it.
    doc.Modified();
  }

  /// <summary>
  /// The branches left on last time, for the next solution to inherit.
  /// </summary>
  public static IReadOnlyList<string> Left(GH_Document doc) =>
    LeftBranches.Read(Top(doc).ValueTable.GetValue(LeftKey, ""));

  /// <summary>
  /// Waits that stopped left their branches behind, for the next
  /// solution's preflight to name.
  /// </summary>
  public static void Leave(GH_Document doc, IEnumerable<string> branches)
  {
    doc = Top(doc);
    // Branches are added to what is stored, so several stopped waits pile up until Returned or
    // StillLeft clears them.
    doc.ValueTable.SetValue(LeftKey, LeftBranches.Add(doc.ValueTable.GetValue(LeftKey, ""), branches));
  }

  /// <summary>
  /// A component's run has started: forget its record (a wait that still
  /// stops leaves its branches behind again, with Leave).
  /// </summary>
  public static void Returned(GH_Document doc, Guid component)
  {
    doc = Top(doc);
    var stored = doc.ValueTable.GetValue(LeftKey, "");
    // An empty record is not written back, so a run that starts with nothing stored leaves the
    // value table untouched.
    if (stored.Length > 0)
      doc.ValueTable.SetValue(LeftKey, LeftBranches.Forget(stored, component));
  }

  /// <summary>
  /// Records only these branches as left, replacing what was stored.
  /// </summary>
  public static void StillLeft(GH_Document doc, IEnumerable<string> branches)
  {
    // Starts from an empty record, so anything stored earlier is dropped.
    Top(doc).ValueTable.SetValue(LeftKey, LeftBranches.Add("", branches));
  }

  /// <summary>
  /// The document's identity for stale checks.
  /// </summary>
  public static DocumentIdentity Identity(GH_Document doc)
  {
    doc = Top(doc);
    // The file path is read through a delegate, so a later save-as is seen when the identity is
    // checked.
    return new DocumentIdentity(Of(doc), doc, () => doc.FilePath);
  }

  /// <summary>
  /// Whether Grasshopper or Rhino runs headless.
  /// </summary>
  internal static Func<bool> Headless = () => Instances.RunningHeadless || RhinoApp.IsRunningHeadless;
}
