// Stand-in for Grasshopper 2's data structures (Grasshopper2.Data): paths, pears (an item with its meta
// data), twigs (one branch of items) and trees, and the Garden that builds them.
using Grasshopper2.Data.Meta;
using Grasshopper2.Data.Traits;

namespace Grasshopper2.Data
{
    /// <summary>A branch address such as {0;1}.</summary>
    public sealed class Path : IEquatable<Path>
    {
        private readonly int[] _indices;

        public Path(params int[] indices) => _indices = indices is { Length: > 0 } ? (int[])indices.Clone() : [0];

        public int Length => _indices.Length;
        public int this[int index] => _indices[index];

        /// <summary>This path with one more index at its end.</summary>
        public Path Append(int index) => new([.. _indices, index]);

        public bool Equals(Path? other) => other is not null && _indices.AsSpan().SequenceEqual(other._indices);
        public override bool Equals(object? obj) => obj is Path p && Equals(p);
        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var i in _indices) hash.Add(i);
            return hash.ToHashCode();
        }

        public override string ToString() => "{" + string.Join(";", _indices) + "}";
    }

    /// <summary>The paths of a tree, in order.</summary>
    public sealed class Paths(IEnumerable<Path> paths) : IReadOnlyList<Path>
    {
        private readonly Path[] _paths = paths.ToArray();
        public int Count => _paths.Length;
        public Path this[int index] => _paths[index];
        public IEnumerator<Path> GetEnumerator() => ((IEnumerable<Path>)_paths).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One item with the meta data it carries.</summary>
    public interface IPear
    {
        object? Item { get; }
        MetaData? Meta { get; }
    }

    public sealed class Pear<T> : IPear
    {
        private Pear(T item, MetaData? meta)
        {
            Item = item;
            Meta = meta;
        }

        public T Item { get; }
        public MetaData? Meta { get; }
        object? IPear.Item => Item;

        public static Pear<T> Create(T item, MetaData? meta) => new(item, meta);

        /// <summary>The pear as a pear of T: itself, or its item re-wrapped.</summary>
        internal static Pear<T> From(IPear pear) => pear as Pear<T> ?? new Pear<T>((T)pear.Item!, pear.Meta);
    }

    /// <summary>One branch of items, each with its meta data; null leaves hold no item.</summary>
    public sealed class Twig<T> : ITwig
    {
        private readonly T?[] _items;
        private readonly MetaData?[] _metas;
        private readonly bool[] _nulls;

        public Twig(IEnumerable<T?> items, IEnumerable<MetaData?>? metas = null, IEnumerable<bool>? nulls = null)
        {
            _items = items.ToArray();
            var m = metas?.ToArray() ?? [];
            _metas = Enumerable.Range(0, _items.Length).Select(i => i < m.Length ? m[i] : null).ToArray();
            var n = nulls?.ToArray() ?? [];
            _nulls = Enumerable.Range(0, _items.Length).Select(i => (i < n.Length && n[i]) || _items[i] is null).ToArray();
        }

        /// <summary>Every leaf, the null ones included.</summary>
        public int LeafCount => _items.Length;
        /// <summary>The leaves that hold an item.</summary>
        public int ItemCount => _nulls.Count(n => !n);
        /// <summary>The items leaf by leaf; a null leaf gives the default.</summary>
        public IEnumerable<T?> Items => _items.Select((x, i) => _nulls[i] ? default : x);
        public bool NullAt(int index) => _nulls[index];
        public T? ItemAt(int index) => _nulls[index] ? default : _items[index];
        public MetaData? MetaAt(int index) => _metas[index];
        object? ITwig.ItemAt(int index) => ItemAt(index);
    }

    public interface ITree
    {
        int PathCount { get; }
        IReadOnlyList<Path> Paths { get; }
        IReadOnlyList<ITwig> Twigs { get; }
    }

    /// <summary>Twigs, each at its path.</summary>
    public sealed class Tree<T> : ITree
    {
        private readonly List<Path> _paths = [];
        private readonly List<Twig<T>> _twigs = [];

        public int PathCount => _paths.Count;
        public IReadOnlyList<Path> Paths => _paths;
        public IReadOnlyList<Twig<T>> Twigs => _twigs;
        IReadOnlyList<ITwig> ITree.Twigs => _twigs;

        /// <summary>Adds a twig at a path; a twig already at that path is extended.</summary>
        public void Add(Path path, Twig<T> twig)
        {
            var at = _paths.IndexOf(path);
            if (at < 0)
            {
                _paths.Add(path);
                _twigs.Add(twig);
                return;
            }
            var old = _twigs[at];
            var n = old.LeafCount + twig.LeafCount;
            _twigs[at] = new Twig<T>(
                Enumerable.Range(0, n).Select(i => i < old.LeafCount ? old.ItemAt(i) : twig.ItemAt(i - old.LeafCount)),
                Enumerable.Range(0, n).Select(i => i < old.LeafCount ? old.MetaAt(i) : twig.MetaAt(i - old.LeafCount)),
                Enumerable.Range(0, n).Select(i => i < old.LeafCount ? old.NullAt(i) : twig.NullAt(i - old.LeafCount)));
        }
    }

    /// <summary>Builds trees and pears.</summary>
    public static class Garden
    {
        public static Tree<T> TreeFromArrays<T>(Paths paths, T[][] items, MetaData[][]? metas = null, bool[][]? nulls = null)
        {
            if (paths.Count != items.Length)
                throw new ArgumentException("There must be one item array per path.", nameof(items));
            var tree = new Tree<T>();
            for (var i = 0; i < paths.Count; i++)
                tree.Add(paths[i], new Twig<T>(items[i], metas?[i], nulls?[i]));
            return tree;
        }

        /// <summary>A tree of one twig at {0} holding the items.</summary>
        public static ITree ITreeFromList(object[] items)
        {
            var tree = new Tree<object>();
            tree.Add(new Path(0), new Twig<object>(items));
            return tree;
        }

        /// <summary>A pear typed by its item's own type.</summary>
        public static IPear IPear(object item, MetaData? meta)
        {
            ArgumentNullException.ThrowIfNull(item);
            var create = typeof(Pear<>).MakeGenericType(item.GetType()).GetMethod("Create")!;
            return (IPear)create.Invoke(null, [item, meta])!;
        }

        /// <summary>Every leaf of a tree as objects: used where items cross from one parameter to another.</summary>
        internal static Tree<object> Objects(ITree tree)
        {
            if (tree is Tree<object> same) return same;
            var copy = new Tree<object>();
            for (var i = 0; i < tree.PathCount; i++)
            {
                var twig = tree.Twigs[i];
                copy.Add(tree.Paths[i], new Twig<object>(
                    Enumerable.Range(0, twig.LeafCount).Select(twig.ItemAt),
                    Enumerable.Range(0, twig.LeafCount).Select(twig.MetaAt),
                    Enumerable.Range(0, twig.LeafCount).Select(twig.NullAt)));
            }
            return copy;
        }
    }
}

namespace Grasshopper2.Data.Traits
{
    /// <summary>What every twig offers whatever its item type.</summary>
    public interface ITwig
    {
        int LeafCount { get; }
        int ItemCount { get; }
        bool NullAt(int index);
        object? ItemAt(int index);
        MetaData? MetaAt(int index);
    }
}
