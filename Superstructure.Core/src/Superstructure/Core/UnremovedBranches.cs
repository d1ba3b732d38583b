using System;
using System.Collections.Generic;

namespace Superstructure.Core;

// Branch names held per namespace until they are taken; each set is consumed once.
internal static class UnremovedBranches
{
    private static readonly object Lock = new();
    private static readonly Dictionary<Guid, List<string>> Pending = [];

    public static void Add(Guid ns, IEnumerable<string> branches)
    {
        lock (Lock)
        {
            // The set for a namespace is created on first add, so later adds before a take extend
            // the same list.
            if (!Pending.TryGetValue(ns, out var held)) Pending[ns] = held = [];
            foreach (var b in branches) if (!held.Contains(b)) held.Add(b);
        }
    }

    public static List<string> Take(Guid ns)
    {
        // Removing under the lock hands each held set to exactly one caller; an unknown namespace
        // yields a new empty list.
        lock (Lock) return Pending.Remove(ns, out var held) ? held : [];
    }
}
