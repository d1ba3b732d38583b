using System.Runtime.CompilerServices;
using System.Diagnostics;
using Grasshopper.Kernel;
using Rhino;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;

namespace Superstructure.Grasshopper;

/// <summary>
/// Waiting for the app while a Grasshopper component solves.
/// </summary>
internal static class AppWait
{
  /// <summary>
  /// Short waits pass without a note; only one that outlasts half a second is worded on the
  /// component.
  /// </summary>
  static readonly TimeSpan SayAfter = TimeSpan.FromMilliseconds(500);

  /// <summary>
  /// The last reason each component was given for having no
  /// answer, so a recompute can tell whether it is picking up
  /// a question a previous pass left unanswered. A component
  /// no longer held elsewhere takes its row with it.
  /// </summary>
  static readonly ConditionalWeakTable<IGH_DocumentObject, string> Said = new();

  /// <summary>
  /// Separations by topmost document, so components that ask
  /// at once, from any document of a joint block, share one.
  ///
  /// <c>Waiting</c> holds the components that asked while a
  /// separation is pending, and is null once it is under way.
  /// </summary>
  static readonly ConditionalWeakTable<GH_Document, Separation> Separations = new();

  sealed class Separation
  {
    public List<GH_Component>? Waiting = new();
  }

  /// <summary>
  /// The user asked this solution to stop, with Escape or by
  /// aborting it.
  /// </summary>
  public static bool Stopped(GH_Document? doc) =>
    GH_Document.IsEscapeKeyDown() || doc?.AbortRequested == true;

  /// <summary>
  /// Says why a component has nothing to output, as an error on
  /// it, and remembers the wording so that a later pass can find
  /// it again.
  /// </summary>
  public static void NoAnswer(GH_Component c, string message)
  {
    c.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
    Said.AddOrUpdate(c, message);
  }

  /// <summary>
  /// On a component that is waiting again, rewords the errors
  /// that match into the given wording, keeping every other
  /// message as it was. False when none of its errors matches.
  /// </summary>
  public static bool Retell(GH_ActiveObject o, Func<string, bool> which, string to)
  {
    // Blank, warning and error are read back in that order, so rewording keeps each message at its
    // level and in its place.
    var levels = new[]
    { GH_RuntimeMessageLevel.Blank, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error };
    var all = levels.SelectMany(l => o.RuntimeMessages(l).Select(m => (level: l, text: m))).ToList();
    // Checked before clearing, so a component with no matching error keeps its messages untouched.
    if (!o.RuntimeMessages(GH_RuntimeMessageLevel.Error).Any(which))
      return false;
    o.ClearRuntimeMessages();
    foreach (var m in all)
      o.AddRuntimeMessage(m.level, m.level == GH_RuntimeMessageLevel.Error && which(m.text) ? to : m.text);
    // The remembered wording follows the rewording, so Unanswered still finds it on the next pass.
    if (Said.TryGetValue(o, out var said) && which(said))
      Said.AddOrUpdate(o, to);
    return true;
  }

  /// <summary>
  /// Is this component still showing, as an error, the last
  /// reason it was given for having no answer?
  /// </summary>
  public static bool Unanswered(IGH_DocumentObject o) =>
    Said.TryGetValue(o, out var said) && o is IGH_ActiveObject a &&
      a.RuntimeMessages(GH_RuntimeMessageLevel.Error).Contains(said);

  /// <summary>
  /// Waits until the task completes, or until the user stops
  /// the solution. Returns false when it was stopped, after
  /// abandoning the session's question, asking the solution to
  /// abort, and saying so on the component.
  /// </summary>
  /// <param name="status">
  /// Said on the component while it waits, in place of the
  /// default note, whenever it has something to say.
  /// </param>
  /// <param name="stop">
  /// Run once, when the wait ends because the solution was
  /// stopped.
  /// </param>
  public static bool For(GH_Component c, Task task, string what, ISession? session = null,
    Func<string?>? status = null, Action? stop = null)
  {
    // An already completed task needs no wait, and its message is left alone.
    if (task.IsCompleted)
      return true;
    var doc = c.OnPingDocument();
    // Kept so the component's own message comes back once the wait has shown a note in its place.
    var asked = c.Message;
    var clock = Stopwatch.StartNew();
    var said = false;
    var completed = Waiting.For(task, () => Stopped(doc), () =>
      {
        var live = status?.Invoke();
        if (live is not null)
          return live;
        // The default note is given once: after it, null keeps the text already shown.
        if (said || clock.Elapsed < SayAfter)
          return null;
        said = true;
        return "Waiting for the app: " + what;
      }, text =>
      {
        c.Message = text;
        // Drawing the canvas can fail mid solution; the wait goes on regardless.
        try { global::Grasshopper.Instances.ActiveCanvas?.Refresh(); }
        catch (Exception) { }
      });
    // Restored only when something may have replaced it, so a message set during the task is
    // otherwise kept.
    if (said || status is not null)
      c.Message = asked;
    if (completed)
      return true;
    // Stop runs first, cancelling the session's own reach before the question is abandoned and the
    // solution aborted.
    stop?.Invoke();
    session?.Abandon();
    doc?.RequestAbortSolution();
    NoAnswer(c, "Stopped with Escape while " + what + "; nothing is output. Recompute to try again.");
    return false;
  }

  /// <summary>
  /// Waits as <see cref="For(GH_Component, Task, string, ISession?, Func{string?}?, Action?)"/>, and gives back
  /// the completed task's value. Null when the user stopped, or
  /// the task faulted or was cancelled, which is said on the component.
  /// </summary>
  public static T? Value<T>(GH_Component c, Task<T> task, string what, ISession? session = null) where T : class
  {
    if (!For(c, task, what, session))
      return null;
    // A stop has already been said by For; only a fault or cancellation is said here.
    if (task.IsFaulted || task.IsCanceled)
    {
      NoAnswer(c, "While " + what + ": " + (task.Exception?.GetBaseException().Message ?? "cancelled"));
      return null;
    }
    return task.Result;
  }

  /// <summary>
  /// Reaches the app through the session, waiting as For does,
  /// and says why when it could not be reached.
  /// </summary>
  /// <param name="mayLaunch">
  /// When false, only an app already running is reached.
  /// </param>
  public static ConnectionState? Reach(GH_Component c, ISession session, bool mayLaunch = true)
  {
    var current = session.State;
    // A session already connected is returned without any wait or message.
    if (current.Connected)
      return current;
    using var cancel = new CancellationTokenSource();
    var task = session.Reach(cancel.Token, mayLaunch);
    // Said while the wait goes on: what the session reports having met
    // on its way to the app, if anything.
    string? MakeUp() => session.State is { OnItsWay: true, Error: { } lost } ? Capital(lost) : null;
    // Escape cancels the token, so the pending reach gives up as well.
    if (!For(c, task, "reaching the Superstructure app", session, MakeUp, cancel.Cancel))
      return null;
    if (!task.IsCompletedSuccessfully)
    {
      NoAnswer(c, Capital(task.Exception?.GetBaseException().Message ?? "cancelled") + ".");
      return null;
    }
    var state = task.Result;
    if (state.Connected)
      return state;

    // A file that is a copy of another open one is separated from the
    // original rather than left for the user to close.
    if (state.Error == "this file is a copy of an open one and could not be given a model of its own; close the other file, then recompute" && SeparateCopy(c))
    {
      NoAnswer(c, "This file is a copy of an open one; separating it from the original.");
      return null;
    }

    NoAnswer(c, Capital(state.Error ?? "The Superstructure app could not be reached") + ".");
    return null;
  }

  /// <summary>
  /// Separates the document that asked from the original it copies, in
  /// a solution scheduled on its topmost document: renews that
  /// document's namespace, then expires every component that asked
  /// while the separation was pending, with the objects that own their
  /// documents. False when there is no document, or a separation for it
  /// is already under way.
  /// </summary>
  static bool SeparateCopy(GH_Component c)
  {
    if (c.OnPingDocument() is not { } doc)
      return false;
    // Only the one that asks first schedules the separation, whatever the
    // documents involved: see Separations.
    var top = DocumentNamespace.Top(doc);
    // The check and add happen as one step, so two components asking at once cannot both schedule
    // a separation.
    lock (Separations)
    {
      if (Separations.TryGetValue(top, out var separation))
      {
        separation.Waiting?.Add(c);
        // After the scheduled solution has taken the list, Waiting is null: the component is not
        // added, and false sends it to the general error.
        return separation.Waiting is not null;
      }
      var pending = new Separation();
      pending.Waiting.Add(c);
      Separations.Add(top, pending);
    }
    // Scheduled on the top document one millisecond on, so the separation runs outside the
    // solution that asked.
    top.ScheduleSolution(1, _ =>
    {
      // Emptied under the lock, so a question asked after this point is
      // not added to these.
      List<GH_Component> waiting;
      lock (Separations)
      {
        // The entry added above is found here; GetOrCreateValue only guards against its loss.
        var separation = Separations.GetOrCreateValue(top);
        // Null when the list was already taken; an empty list then expires nothing.
        waiting = separation.Waiting ?? new();
        separation.Waiting = null;
      }
      DocumentNamespace.Renew(top);
      foreach (var asked in waiting)
      {
        // A model component outside the top document asked under the
        // namespace that has just been renewed, and takes the new one.
        if (asked is ModelComponent model && model.OnPingDocument() != top)
          model.RenewNamespace();
        asked.ExpireSolution(false);
        var above = asked.OnPingDocument();
        // Each nested document's owner is expired up to the top, so the enclosing objects
        // recompute too; an owner that is not active ends the climb.
        while (above is not null && above != top)
        {
          if (above.Owner is not IGH_ActiveObject owner)
            break;
          owner.ExpireSolution(false);
          above = owner.OnPingDocument();
        }
      }
    });
    return true;
  }

  /// <summary>
  /// Reaches the app for a document through the factory, with the
  /// same waiting and escape as any other component waiting on the
  /// app, saying each step while it waits.
  /// </summary>
  public static bool ReachApp(GH_Component c, ISessionFactory factory, DocumentIdentity identity)
  {
    using var cancel = new CancellationTokenSource();
    string? step = null;
    var task = factory.Reach(identity, PluginBuild.Number, cancel.Token, s => Volatile.Write(ref step, s));
    if (!For(c, task, "reaching the Superstructure app", null,
      () => Volatile.Read(ref step) is { } s ? Capital(s) : null,
      cancel.Cancel))
      return false;
    if (task.IsCompletedSuccessfully && task.Result.Connected)
      return true;
    NoAnswer(c, Capital(task.IsCompletedSuccessfully ? task.Result.Error ?? "the Superstructure app could not be reached" :
      task.Exception?.GetBaseException().Message ?? "cancelled") + ".");
    return false;
  }

  public static VersionElements? Rows(GH_Component c, ModelVersion version)
  {
    if (!For(c, version.Rows.Ready, $"reading {version}", version.Session))
      return null;
    var elements = version.Rows.Elements;
    if (elements.Error is null)
      return elements;
    NoAnswer(c, $"Could not read {version}: {elements.Error}");
    return null;
  }

  public static ResultsView? Results(GH_Component c, ModelVersion version)
  {
    // The component's key is passed both to wait on and to read the results, so each component
    // gets its own view.
    var solve = version.Session.ResultsReady(version, ComponentKeys.Id(c));
    if (!For(c, solve, $"solving {version}", version.Session))
      return null;
    // A successful task whose result is null means no reason for failure, and results are read;
    // any string is the reason none are given.
    if ((solve.IsCompletedSuccessfully ? solve.Result : solve.Exception?.GetBaseException().Message ?? "cancelled") is not { } why)
      return version.Session.Results(version, ComponentKeys.Id(c));
    NoAnswer(c, $"No results for {version}: {why}.");
    return null;
  }

  /// <summary>
  /// True when the version's rows are ready to read, waiting for them
  /// when they are not; false when the wait is stopped with Escape.
  /// </summary>
  public static bool RowsAtHand(ModelVersion version) =>
    Waiting.For(version.Rows.Ready,
      static () => GH_Document.IsEscapeKeyDown(), null, null);

  /// <summary>
  /// An empty string is returned as it is, since it has no first letter.
  /// </summary>
  static string Capital(string s) =>
    s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s[1..];
}
