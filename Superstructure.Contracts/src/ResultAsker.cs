using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

// The one copy of wanting-results bookkeeping. An asker holds at most one record
// at a time, so a new want supersedes its own last one without the caller
// releasing first. A multi-select control marks each record on the wire: the
// first record of an UI selection round creates the grouping, and the rest ride
// along.
public sealed class ResultAsker
{
    /// <summary>
    /// Session of the one live record; null when nothing is held, so Release and End have nothing
    /// to free.
    /// </summary>
    ISession _asked;
    Guid _askedAs;
    ISession _round;

    // Start a new selection round: the next record opens another grouping on the
    // wire even if it is on the same connection.
    public void Begin() => _round = null;

    public void Want(ModelVersion handle, Guid id, ResultWant want, string quantity = null,
        IReadOnlyList<string> members = null, ResultCaseAsk chosen = null)
    {
        // A repeat want with the same session and id is not released first: the session's own Want
        // replaces it in place.
        if (_asked is not null && (!ReferenceEquals(_asked, handle.Session) || _askedAs != id))
            _asked.Release(_askedAs);
        _asked = handle.Session;
        _askedAs = id;
        // A round groups records per connection: a want on another session closes the old grouping
        // under the new id and opens one on the new session.
        if (!ReferenceEquals(_round, handle.Session))
        {
            _round?.EndAsks(id);
            _round = handle.Session;
            _round.BeginAsks(id);
        }
        handle.Session.Want(handle, want, id, quantity, members, chosen);
    }

    // The gesture is over: close the grouping, or release the record when no
    // round is open.
    public void End()
    {
        // With a round open the record stays alive after the gesture; only the grouping closes.
        if (_round is not null) _round.EndAsks(_askedAs);
        else if (_asked is not null)
        {
            _asked.Release(_askedAs);
            _asked = null;
        }
        _round = null;
    }

    public void Release()
    {
        _asked?.Release(_askedAs);
        _asked = null;
    }

    // Find this client's results into `handle`. Resolves the choice against the
    // asker's live results, or against the next view when none resolves yet; asks
    // for it and waits, and asks once more when the new view resolves to another
    // choice. Blocks: run from a tool's worker thread.
    public static ResultsView AskAndWait(ModelVersion handle, Guid asker,
        Func<ResultsView, ResultCaseAsk> resolve, Action<ResultCaseAsk> ask,
        Func<ResultsView> wait)
    {
        // First try the results already held for this asker, so an existing view needs no extra
        // wait.
        var chosen = resolve(handle.Session.Results(handle, asker));
        if (chosen is null)
        {
            var results = wait();
            // A null from wait means no results will come, and the caller gets null too.
            if (results is null) return null;
            chosen = resolve(results);
        }
        AskTogether(handle, ask, chosen);
        var v = wait();
        if (v is null) return null;
        var after = resolve(v);
        // Stop once the fresh view resolves to the same ask, or to nothing; a different ask is
        // sent once more and not checked again.
        if (after == chosen || after is null) return v;
        AskTogether(handle, ask, after);
        return wait();
    }

    // Holds the session's asks around the ask, then sends them together.
    static void AskTogether(ModelVersion handle, Action<ResultCaseAsk> ask,
        ResultCaseAsk chosen)
    {
        handle.Session.HoldAsks();
        // SendAsks runs even if ask throws, so the session is never left holding.
        try { ask(chosen); }
        finally { handle.Session.SendAsks(); }
    }

    // The ask for the case or envelope the caller's words select; null when they
    // select neither.
    public static ResultCaseAsk Resolve(ResultsView view, string item)
    {
        var sel = ResultSelection.Resolve(view.Cases, item);
        // Null only when the selection names neither a case nor an envelope.
        return sel.Case is null && !sel.Envelope ? null : ResultCaseAsk.Of(sel);
    }
}
