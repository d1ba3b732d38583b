namespace Superstructure.Contracts;

/// <summary>The "may we save?" state of a drawing carried across the session.</summary>
public sealed class SaveChanges
{
    private string? _saved;

    private bool _refused;

    private string? _baseline;

    public bool Write(string key, string? mark = null)
    {
        // The first non-null mark becomes the baseline and stays until Done records a successful
        // write.
        _baseline ??= mark;
        // The same key with no refused write needs nothing more.
        if (key == _saved && !_refused) return false; // this disk is already saved
        // A mark equal to the baseline means the content has not changed, so the key is taken as
        // saved with no write.
        if (mark != null && mark == _baseline)
        {
            _saved = key;
            _refused = false;
            return false;
        }
        // Once any write is asked for, Unchanged stays false for the rest of the session.
        Unchanged = false;
        return true;
    }

    /// <summary>The outcome of a write the caller attempted.</summary>
    public void Done(string key, string mark, bool written)
    {
        _saved = key;
        // A refused write leaves the key to be tried again on the next Write call.
        _refused = !written;
        if (written) _baseline = mark;
    }

    public bool Unchanged { get; private set; } = true;
}
