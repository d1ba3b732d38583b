using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Doc;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Finds the app's property tables for a Grasshopper document.
/// </summary>
internal static class AppData
{
    /// <summary>The tables already kept for the document's namespace,
    /// or null.</summary>
    public static PropertyTables? Kept(Document? doc) =>
        doc is null ? null : KeptTables.Of(DocumentNamespace.Of(doc));

    /// <summary>
    /// The tables kept for this document if there are any; otherwise the
    /// app is reached and its tables are read and kept. Null, with why
    /// set when known, when no tables could be had.
    /// </summary>
    public static PropertyTables? Tables(IDataAccess access,
        Document? doc, out string? why)
    {
        why = null;
        if (doc is null)
            return null;
        ISessionFactory factory;
        // A loader failure becomes the reason instead of an exception, so the component reports it
        // and outputs nothing.
        try { factory = CoreLoader.Factory; }
        catch (Exception ex)
        {
            why = ex.Message;
            return null;
        }
        var identity = DocumentNamespace.Identity(doc);
        // Kept tables are reused, so the app is reached and read only once per document namespace.
        if (KeptTables.Of(identity.Namespace) is { } open)
        {
            UnitTable.Use(open.Units);
            return open;
        }
        // Not kept yet: reach the app, then read its tables.
        if (!AppWait.ReachApp(access, factory, identity))
            return null;
        var tables = AppWait.Value(access, Task.Run(() =>
                factory.PropertyTables(identity, System.Threading.Timeout.InfiniteTimeSpan)),
            "reading the app's tables", session: null);
        if (tables is null)
            return null;
        // Tables that could not be kept carry their own error, which is passed back as the reason.
        if (!KeptTables.Keep(identity.Namespace, tables))
        {
            why = tables.Error;
            return null;
        }
        return tables;
    }
}

/// <summary>
/// Waits on the app's tasks within a solution, reporting the outcome on
/// the component.
/// </summary>
internal static class AppWait
{
    /// <summary>
    /// CustomData key for the standing lines already reported.
    /// </summary>
    private const string SolveSaidKey = "superstructure.solve-said";

    /// <summary>
    /// Holds until the task finishes or the solution is cancelled;
    /// false means cancelled, after an error saying what was waited on.
    /// </summary>
    public static bool For(IDataAccess access,
        Task task, string what, ISession? session)
    {
        // A finished task needs no wait and can never be reported as cancelled.
        if (task.IsCompleted)
            return true;
        var token = access.Solution.Token;
        if (Waiting.For(task, () => token.IsCancellationRequested))
            return true;
        // The session, when given, is abandoned before the error so the cancelled work is not left
        // running.
        session?.Abandon();
        access.AddError("Stopped", "The solution was cancelled while " + what + "; nothing is output.");
        return false;
    }

    /// <summary>
    /// The task's result, or null when there was none to read at all
    /// (cancelled, faulted or cancelled task): reported.
    /// </summary>
    public static T? Value<T>(IDataAccess access,
        Task<T> task, string what, ISession? session) where T : class
    {
        if (!For(access, task, what, session))
            return null;
        // For returns true for faulted and cancelled tasks too, so both are checked before Result,
        // which would throw.
        if (task.IsFaulted || task.IsCanceled)
        {
            NoAnswer(access, "While " + what + ": " + (task.Exception?.GetBaseException().Message ?? "cancelled"));
            return null;
        }
        return task.Result;
    }

    /// <summary>
    /// Reports an error headed "No answer".
    /// </summary>
    public static void NoAnswer(IDataAccess access, string message) =>
        access.AddError("No answer", message);

    /// <summary>
    /// The session's connection, reaching the app unless already
    /// connected; null when cancelled or not reached (reported).
    /// </summary>
    public static ConnectionState? Reach(IDataAccess access, ISession session)
    {
        var state = session.State;
        if (state.Connected)
            return state;
        // Linked to the solution's token, so cancelling the solution also cancels the reach;
        // disposed on return.
        using var cancel = CancellationTokenSource.CreateLinkedTokenSource(access.Solution.Token);
        var reach = session.Reach(cancel.Token, true);
        if (!For(access, reach, "reaching the Superstructure app", session))
            return null;
        if (!reach.IsCompletedSuccessfully)
        {
            access.AddError("Not reached", Capital(reach.Exception?.GetBaseException().Message ?? "cancelled") + ".");
            return null;
        }
        var result = reach.Result;
        if (result.Connected)
            return result;
        access.AddError("Not reached", (result.Error ?? "The Superstructure app could not be reached") + ".");
        return null;
    }

    /// <summary>
    /// Reaches the app for the document's identity; false when cancelled
    /// or not reached (reported).
    /// </summary>
    public static bool ReachApp(IDataAccess access, ISessionFactory factory, DocumentIdentity identity)
    {
        using var cancel = CancellationTokenSource.CreateLinkedTokenSource(access.Solution.Token);
        var reach = factory.Reach(identity, ShellBuild.Number, cancel.Token);
        if (!For(access, reach, "reaching the Superstructure app", session: null))
        {
            // The linked source is cancelled explicitly so the reach stops working once the
            // solution gives up on it.
            cancel.Cancel();
            return false;
        }
        if (reach.IsCompletedSuccessfully && reach.Result.Connected)
            return true;
        // A completed reach gives its own error; a faulted one gives its innermost exception
        // message.
        var what = reach.IsCompletedSuccessfully
            ? reach.Result.Error : (reach.Exception?.GetBaseException().Message ?? "cancelled");
        access.AddError("Not reached", Capital(string.IsNullOrEmpty(what) ? "the Superstructure app could not be reached" : what) + ".");
        return false;
    }

    private static string Capital(string s) =>
        s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s[1..];

    /// <summary>
    /// A version's elements, awaited and read. Null when cancelled or
    /// when the read failed (reported).
    /// </summary>
    public static VersionElements? Rows(IDataAccess access,
        ModelVersion version)
    {
        if (!For(access, version.Rows.Ready, $"reading {version}", version.Session))
            return null;
        var rows = version.Rows.Elements;
        // A null error means the read succeeded.
        if (rows.Error is null)
            return rows;
        access.AddError("Not read", $"Could not read {version}: {rows.Error}");
        return null;
    }

    /// <summary>
    /// The results for one version, once the session says they are ready.
    /// Null when cancelled or when there are no results (reported).
    /// </summary>
    public static ResultsView? Results(IDataAccess access,
        ModelVersion version, Guid asker)
    {
        var ready = version.Session.ResultsReady(version, asker);
        if (!For(access, ready, $"solving {version}", version.Session))
            return null;
        // The ready task's result is null on success and otherwise holds why there are no results;
        // a fault or cancel is turned into the same kind of text.
        var why = ready.IsCompletedSuccessfully
            ? ready.Result : (ready.Exception?.GetBaseException().Message ?? "cancelled");
        if (why is null)
        {
            var view = version.Session.Results(version, asker);
            SaySolve(access, view.SolveSaid);
            return view;
        }
        // A trailing full stop is trimmed first so the message never ends in two.
        access.AddError("No results", $"No results for {version}: {why.TrimEnd('.')}.");
        return null;
    }

    /// <summary>
    /// Reports each standing line once: errors as errors, the rest as
    /// warnings.
    /// </summary>
    private static void SaySolve(IDataAccess access, IReadOnlyList<StandingLine> lines)
    {
        if (lines.Count == 0)
            return;
        List<StandingLine> fresh;
        // Solutions can report from several threads, so the seen set is read and filled under one
        // lock.
        lock (SolveSaidLock)
        {
            // The seen set lives in the component's custom data, so a line reported by an earlier
            // solve is not repeated.
            if (!access.CustomData.Get<HashSet<StandingLine>>(SolveSaidKey, out var said))
                access.CustomData.Set(SolveSaidKey, said = new());
            // HashSet.Add returns false for lines already seen, so only new ones pass; duplicates
            // within one batch are also reported once.
            fresh = lines.Where(said.Add).ToList();
        }
        foreach (var line in fresh)
        {
            // A line with no case name is headed "Solve".
            var header = line.Case.Length > 0 ? line.Case : "Solve";
            if (line.Severity == NoticeSeverity.Error)
                access.AddError(header, line.Text);
            else
                access.AddWarning(header, line.Text);
        }
    }

    private static readonly object SolveSaidLock = new();
}
