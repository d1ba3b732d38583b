// Stands in for Grasshopper 1's data trees (Grasshopper.Kernel.Data): paths, structures of branches, and the
// untyped view parameters hand out.
using System.Collections;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data;

/// <summary>A branch address such as {0;2}.</summary>
public sealed class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
{
    readonly int[] _indices;

    public GH_Path() : this(0) { }
    public GH_Path(int index) { _indices = [index]; }
    public GH_Path(params int[] indices) { _indices = indices.Length == 0 ? [0] : (int[])indices.Clone(); }
    public GH_Path(GH_Path other) { _indices = (int[])other._indices.Clone(); }

    public int[] Indices => (int[])_indices.Clone();
    public int Length => _indices.Length;
    public int this[int i] => _indices[i];

    /// <summary>A new path with one more index at the end.</summary>
    public GH_Path AppendElement(int index) => new([.. _indices, index]);

    public override string ToString() => "{" + string.Join(";", _indices) + "}";
    public bool Equals(GH_Path? other) => other is not null && _indices.SequenceEqual(other._indices);
    public override bool Equals(object? obj) => Equals(obj as GH_Path);
    public override int GetHashCode() => _indices.Aggregate(17, (h, i) => h * 31 + i);

    public int CompareTo(GH_Path? other)
    {
        if (other is null) return 1;
        for (int i = 0; i < Math.Min(_indices.Length, other._indices.Length); i++)
            if (_indices[i] != other._indices[i]) return _indices[i].CompareTo(other._indices[i]);
        return _indices.Length.CompareTo(other._indices.Length);
    }
}

/// <summary>The items of a structure, walked branch by branch.</summary>
public interface IGH_StructureEnumerator : IEnumerable<IGH_Goo> { }

/// <summary>A tree of goo without its item type.</summary>
public interface IGH_Structure
{
    int PathCount { get; }
    int DataCount { get; }
    bool IsEmpty { get; }
    IList<GH_Path> Paths { get; }
    GH_Path get_Path(int index);
    IList get_Branch(int index);
    IList get_Branch(GH_Path path);
    /// <summary>Every item in branch order; nulls are skipped when asked.</summary>
    IGH_StructureEnumerator AllData(bool skipNulls);
    void Clear();
}

/// <summary>A tree of items of one goo type, branch per path, paths kept sorted.</summary>
public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
{
    readonly SortedDictionary<GH_Path, List<T>> _branches = new();

    public GH_Structure() { }

    public int PathCount => _branches.Count;
    public int DataCount => _branches.Values.Sum(b => b.Count);
    public bool IsEmpty => DataCount == 0;
    public IList<GH_Path> Paths => _branches.Keys.ToList();
    public IList<List<T>> Branches => _branches.Values.ToList();

    public GH_Path get_Path(int index) => _branches.Keys.ElementAt(index);
    public List<T> get_Branch(int index) => _branches.Values.ElementAt(index);
    public List<T>? get_Branch(GH_Path path) => _branches.TryGetValue(path, out var b) ? b : null;
    IList IGH_Structure.get_Branch(int index) => get_Branch(index);
    IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path)!;

    /// <summary>The first item, or default when there is none (nulls skipped when asked).</summary>
    public T get_FirstItem(bool skipNulls)
    {
        foreach (var branch in _branches.Values)
            foreach (var item in branch)
                if (!skipNulls || item is not null) return item;
        return default!;
    }

    /// <summary>The branch at a path, made empty when it was not there.</summary>
    public List<T> EnsurePath(GH_Path path)
    {
        if (!_branches.TryGetValue(path, out var branch))
            _branches[path] = branch = new List<T>();
        return branch;
    }

    public void Append(T data) => Append(data, new GH_Path(0));
    public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
    public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
    public void Clear() => _branches.Clear();

    public IGH_StructureEnumerator AllData(bool skipNulls) =>
        new Enumerator(_branches.Values.SelectMany(b => b).Where(i => !skipNulls || i is not null).Cast<IGH_Goo>().ToList());

    sealed class Enumerator(List<IGH_Goo> items) : IGH_StructureEnumerator
    {
        public IEnumerator<IGH_Goo> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
