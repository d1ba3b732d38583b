using System.Runtime.CompilerServices;
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>
/// After each solution of a document, asks the app whether the running plugin
/// should be brought up to date, as soon as a component has reached the app
/// for it. The asking is fire and forget, so it can never hold a solution up,
/// and any answer is passed on to the first install prompt.
/// </summary>
internal static class AppUpdate
{
  static readonly ConditionalWeakTable<GH_Document, Watched> Documents = new();

  sealed class Watched
  {
    public ISession? Session;
  }

  /// <summary>
  /// Makes sure this document's solutions keep the running plugin current,
  /// given the session of a component that has the app for it. Every
  /// document of a multi file model shares the top file's hook, and the
  /// latest session given is the one asked.
  /// </summary>
  public static void Watch(GH_Document doc, ISession session)
  {
    // Every document of a multi file model resolves to its top file, so the hook is added once per
    // model and not once per nested document.
    doc = DocumentNamespace.Top(doc);
    if (!Documents.TryGetValue(doc, out var watched))
    {
      // The table holds the document weakly, so the hook's row goes when the document is
      // collected; the handler is added only on the first watch.
      Documents.Add(doc, watched = new Watched());
      doc.SolutionEnd += AfterSolution;
    }
    // Replaced on each call, so the latest component to reach the app is the one asked.
    watched.Session = session;
  }

  static void AfterSolution(object? sender, GH_SolutionEventArgs e)
  {
    if (sender is not GH_Document doc || !(Documents.TryGetValue(doc, out var watched) && watched.Session is { } session))
      return;
    // Through the task's own continuation when it completes, not a
    // SynchronizationContext post, so a busy definition cannot hold the
    // question back until the canvas stops drawing.
    Task.Run(() => session.KeepCurrent()).ContinueWith(t =>
    {
      // A faulted, cancelled or null answer is dropped without a word, since nothing waits on this
      // task.
      if (t.IsCompletedSuccessfully && t.Result is { } result)
        FirstInstallPrompt.Say(result);
    }, TaskScheduler.Default);
  }
}
