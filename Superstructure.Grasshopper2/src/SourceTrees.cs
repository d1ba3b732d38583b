using System.Collections.Generic;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Where the value arriving at each leaf of a parameter actually came from: the parameter's own
/// merged tree flattens its sources together and keeps no account of them, so each source's own
/// tree is read again to tell them apart.
/// </summary>
internal static class SourceTrees
{
    public static IEnumerable<(object Item, Arrival At, MetaData Meta)> Arrived(
        IParameter input, ITree merged)
    {
        foreach (var (source, tree) in BySource(input, merged))
        {
            foreach (var arrived in Items(tree, source))
            {
                yield return arrived;
            }
        }
    }

    /// <summary>Every input source's own tree, in the order the parameter holds its inputs.</summary>
    public static List<(Guid Source, ITree Tree)> BySource(IParameter input, ITree merged)
    {
        // Copied into an array first, so each index refers to the same source in both the read
        // trees and the result.
        var sources = input.Inputs.ToArray();
        var trees = new List<(Guid, ITree)>();
        // Read gives all trees or nothing; if a single source is missing, everything falls back to
        // the merged tree.
        var exact = Read(input, sources);
        if (exact is not null)
        {
            for (var index = 0; index < sources.Length; index++)
            {
                // A source that carries no data right now is left out instead of being listed with
                // an empty tree.
                if (exact[index] is { } tree)
                {
                    trees.Add((sources[index], tree));
                }
            }
        }
        else if (merged is not null)
        {
            // The merged tree is credited to the parameter itself, because it cannot be split
            // among the sources.
            trees.Add((input.InstanceId, merged));
        }
        return trees;
    }

    /// <summary>The source trees the parameter's inputs carry now, or <c>null</c> where one is gone.</summary>
    private static ITree?[]? Read(IParameter input, Guid[] sources)
    {
        // With no inputs there is nothing to split, so the merged tree is used instead.
        var document = sources.Length > 0 ? input.Document : null;
        if (document is null)
        {
            return null;
        }
        var trees = new ITree?[sources.Length];
        for (var index = 0; index < sources.Length; index++)
        {
            if (document.Objects.Find(sources[index]) is not { } source)
            {
                return null;
            }
            trees[index] = source.State.Data?.Tree();
        }
        return trees;
    }

    /// <summary>Every non-null leaf of the tree with the path and index it arrived at, in tree order.</summary>
    public static IEnumerable<(object Item, Arrival At, MetaData Meta)> Items(ITree tree, Guid source)
    {
        for (var i = 0; i < tree.PathCount; i++)
        {
            var path = tree.Paths[i].ToString();
            var twig = tree.Twigs[i];
            for (var leaf = 0; leaf < twig.LeafCount; leaf++)
            {
                // Null leaves are skipped, so leaf indices in the result can have gaps.
                if (twig.NullAt(leaf) || twig.ItemAt(leaf) is not { } item)
                {
                    continue;
                }
                var meta = twig.MetaAt(leaf);
                // Empty metadata is passed on as null.
                yield return (item, new Arrival(source, path, leaf, 0), meta is { Count: > 0 } ? meta : null);
            }
        }
    }

    /// <summary>
    /// The path each arriving value has in one evaluation's merged tree, or the path it arrived
    /// at where the merged tree is missing or does not hold it.
    /// </summary>
    public static Func<object, Arrival, string> PathIn(ITree? merged)
    {
        if (merged is null)
        {
            return (_, at) => at.Path;
        }
        // Several leaves of a merged tree can carry the same item. Each time the item is asked
        // for, one of the paths it appears at is popped, until only the last one is left; an
        // item that appears once always answers with that one's path.
        var map = new Dictionary<object, Queue<string>>(ReferenceEqualityComparer.Instance);
        for (var index = 0; index < merged.PathCount; index++)
        {
            var path = merged.Paths[index].ToString();
            var twig = merged.Twigs[index];
            for (var leaf = 0; leaf < twig.LeafCount; leaf++)
            {
                // Value types are left out because each boxed copy is a separate reference, so
                // reference equality would never match them.
                if (!twig.NullAt(leaf) && twig.ItemAt(leaf) is { } item && !item.GetType().IsValueType)
                {
                    if (!map.TryGetValue(item, out var queue))
                    {
                        map[item] = queue = new Queue<string>();
                    }
                    queue.Enqueue(path);
                }
            }
        }
        return (item, at) =>
        {
            if (!map.TryGetValue(item, out var queue))
            {
                return at.Path;
            }
            // The last path is kept rather than popped, so later lookups still return a path and
            // not an error.
            return queue.Count > 1 ? queue.Dequeue() : queue.Peek();
        };
    }
}
