namespace Superstructure.Contracts;

/// <summary>
/// Traversal of a graph from its inputs through each node's sources.
/// </summary>
public static class Upstream
{
    /// <summary>
    /// The first node, breadth first from the inputs through their sources, for which failed is true;
    /// each node is visited once. Null where none is.
    /// </summary>
    public static T? FirstFailed<T>(IEnumerable<T> inputs,
        Func<T, IEnumerable<T>> sources, Func<T, bool> failed) where T : class
    {
        // Reference equality visits each object once even where T overrides Equals, and it stops
        // cycles looping.
        var seen = new HashSet<T>(ReferenceEqualityComparer.Instance);
        var queue = new Queue<T>();
        // Inputs are deduplicated too, so a node listed twice is tested once.
        Seen(inputs);
        while (queue.Count > 0)
        {
            var node = queue.Dequeue();
            // A node is tested when dequeued, so the nearest failed node wins and its sources are
            // never read.
            if (failed(node))
                return node;
            Seen(sources(node));
        }
        return null;

        void Seen(IEnumerable<T> nodes)
        {
            foreach (var node in nodes)
                if (seen.Add(node))
                    queue.Enqueue(node);
        }
    }
}
