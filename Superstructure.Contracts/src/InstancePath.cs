namespace Superstructure.Contracts;

/// <summary>
/// Identifies an instance by the chain of instances it sits inside, outermost first.
/// <para>
/// An instance's own GUID is not enough once an instance can sit under another: two
/// iterations of one cluster share it, and a child's parent is not stored at all. Scripting
/// exposes the chain one step at a time, so that this is the one place that turns "innermost"
/// and "one enclosing object" accessors into a path without either of them knowing the other's
/// shape. The walk is capped because this is per document, on the lock path.
/// </para>
/// </summary>
public static class InstancePath
{
    /// <summary>
    /// A cluster or block nested more deeply than this is not followed. Keeping each level
    /// distinct is what the whole mechanism is for, so the cap is a ceiling on the walk, not a
    /// simplification of the identity.
    /// </summary>
    private const int Depth = 16;

    /// <summary>
    /// The id of <paramref name="obj"/>: the GUIDs of it and the objects enclosing it hashed
    /// together, or its own GUID when nothing encloses it.
    /// </summary>
    public static Guid Of<T>(T obj, Func<T, Guid> instanceGuid, Func<T, T?> enclosing)
        where T : class
    {
        // The object's own GUID goes first and the chain is reversed at the end, so the hashed
        // order is outermost to innermost.
        var chain = new List<Guid> { instanceGuid(obj) };
        var cur = obj;
        // At most Depth enclosing objects are added, so the chain holds up to Depth + 1 GUIDs;
        // anything further out is dropped from the id.
        for (var depth = 0; depth < Depth; depth++)
        {
            var outer = enclosing(cur);
            if (outer is null) break;
            chain.Add(instanceGuid(outer));
            cur = outer;
        }
        // Reversal must happen before Id, since Id hashes the joined order and a chain in the
        // other order gives another id.
        chain.Reverse();
        return Id(chain);
    }

    /// <summary>
    /// The id of the innermost object in <paramref name="outerToInner"/>, which is the one the
    /// chain names. A chain of one is its own GUID, so a container that is not nested under
    /// anything keeps the identity it had before this existed.
    /// </summary>
    public static Guid Id(IReadOnlyList<Guid> outerToInner)
    {
        if (outerToInner.Count == 0)
            throw new ArgumentException("an instance path names at least the object itself", nameof(outerToInner));
        // A lone object keeps its own GUID unhashed, so ids of unnested objects stay what they
        // were.
        if (outerToInner.Count == 1) return outerToInner[0];
        // The "D" format and the "cluster|" prefix are part of the id; changing either changes
        // every nested id.
        var joined = string.Join("/", outerToInner.Select(g => g.ToString("D")));
        var hash = System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes("cluster|" + joined));
        // Depth is 16 here, which happens to equal the byte length a Guid needs; the first 16 of
        // SHA-256's 32 bytes are used.
        return new Guid(hash.AsSpan(0, Depth));
    }
}
