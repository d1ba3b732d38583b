using Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>The engine's support-preset table, as learned from a connection.</summary>
public static class SupportPresets
{
    // Volatile: learned on the connect path, read from other threads.
    private static volatile KeyValuePair<SupportFixity, Belnoto.Model.V1.DofConstraints6>[] _known = [];

    /// <summary>Adopt the engine's preset table. From
    /// <c>ConnectReply.support_presets</c> or
    /// <c>LoopbackInfoReply.support_presets</c>; an older backend sends
    /// none and the built-in names stand.</summary>
    public static void Learn(IEnumerable<Belnoto.Loopback.V1.SupportPresetPattern> table)
    {
        // Built whole before it is published, so a reader on another thread never sees a
        // half-filled table.
        var set = new List<KeyValuePair<SupportFixity, Belnoto.Model.V1.DofConstraints6>>();

        foreach (var row in table)
        {
            // A row whose preset this client cannot name, or that carries no constraints, is
            // dropped rather than failing the whole table.
            if (Wire.FixityOfPreset(row.Preset) is not { } fixity || row.Constraints is null)
            {
                continue;
            }
            set.Add(new KeyValuePair<SupportFixity, Belnoto.Model.V1.DofConstraints6>(fixity, row.Constraints));
        }

        // An empty or wholly unreadable table leaves the earlier one in place, so the built-in
        // names still stand.
        if (set.Count > 0)
        {
            // One reference swap: readers iterating the old array keep it, and new reads see the
            // complete new one.
            _known = set.ToArray();
        }

        // Tell Contracts the same six DOFs the engine does.
        Supports.SixOf = Of;
    }

    /// <summary>The table's name for this restraint, or <c>null</c> when the
    /// set matches no row of the table.</summary>
    /// <remarks>Exact: a set that matches no preset is not close to one, it
    /// is its own thing.</remarks>
    public static SupportFixity? FixityOf(Belnoto.Model.V1.DofConstraints6 c)
    {
        // First match wins, so if two rows carry the same six DOFs, the earlier name is the one
        // reported.
        foreach (var (fixity, pattern) in _known)
        {
            if (Wire.SameConstraints(c, pattern))
            {
                return fixity;
            }
        }

        // No match, or no table learned yet, both give null.
        return null;
    }

    /// <summary>The name a support reads as, for callers that do not tell
    /// them apart anyway.</summary>
    public static SupportFixity ReadAs(Belnoto.Model.V1.DofConstraints6 c) =>
        FixityOf(c)
        ?? SupportFixity.Custom;  // label of last resort; the six DOFs are authoritative.

    /// <summary>The six DOFs a restraint is exported with, or <c>null</c> when
    /// its name already carries them.</summary>
    /// <remarks>A table name's DOFs are whatever the table says.
    /// <see cref="SupportFixity.Custom"/>'s arrive inside, so a custom set
    /// round-trips as what it is.</remarks>
    public static RestraintRelease? SixOf(Belnoto.Model.V1.DofConstraints6 c) =>
        FixityOf(c) is null ? Wire.SixOf(c) : null;

    /// <summary>The table's six DOFs for a known name; <c>null</c> for one the
    /// table does not have (<see cref="SupportFixity.Custom"/>, or a name
    /// learned from a different build of the engine).</summary>
    public static RestraintRelease? Of(SupportFixity f)
    {
        // Linear scan over at most one row per preset, so a handful of entries.
        foreach (var (k, c) in _known)
        {
            if (k == f)
            {
                return Wire.SixOf(c);
            }
        }

        // Custom, or a name the current table lacks, has no DOFs here; callers take them from the
        // set itself.
        return null;
    }
}
