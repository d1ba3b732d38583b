// Stand-in for Grasshopper 2's meta data (Grasshopper2.Data.Meta): immutable name/value sets that ride
// on every item, the names and values in them, and the standard names the host itself reads.
using Grasshopper2.Types.Colour;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper2.Data.Meta;

/// <summary>A dotted name such as Display.Colour; a transformable name's value moves with its item.</summary>
public sealed class MetaName : IEquatable<MetaName>
{
    private readonly string[] _parts;

    public MetaName(params string[] parts) : this(parts, false) { }

    private MetaName(string[] parts, bool transformable)
    {
        if (parts is not { Length: > 0 } || parts.Any(string.IsNullOrEmpty))
            throw new ArgumentException("A meta name needs one or more non-empty parts.", nameof(parts));
        _parts = (string[])parts.Clone();
        IsTransformable = transformable;
    }

    public int Count => _parts.Length;
    public string this[int index] => _parts[index];
    public bool IsTransformable { get; }

    public MetaName MakeTransformable() => IsTransformable ? this : new MetaName(_parts, true);

    public bool Equals(MetaName? other) =>
        other is not null && IsTransformable == other.IsTransformable && _parts.SequenceEqual(other._parts);

    public override bool Equals(object? obj) => obj is MetaName n && Equals(n);

    public override int GetHashCode()
    {
        var hash = new HashCode();
        foreach (var p in _parts) hash.Add(p);
        hash.Add(IsTransformable);
        return hash.ToHashCode();
    }

    public override string ToString() => string.Join(".", _parts);
}

public enum MetaType { Null, Boolean, Integer, Number, String, Guid, Point, Vector, Plane, Transform, Colour, Data }

/// <summary>One meta value: a primitive kept as it is, anything else kept as a pear of itself.</summary>
public sealed class MetaValue
{
    private MetaValue(MetaType type, object? data)
    {
        Type = type;
        IntendedData = data;
    }

    public static MetaValue Null { get; } = new(MetaType.Null, null);

    public MetaType Type { get; }

    /// <summary>The value: a primitive, or an <see cref="IPear"/> around a record.</summary>
    public object? IntendedData { get; }

    public static bool TryCreate(object? value, out MetaValue made, out string? error)
    {
        error = null;
        MetaType? type = value switch
        {
            null => null,
            MetaValue v => v.Type,
            bool => MetaType.Boolean,
            int or long or short or byte => MetaType.Integer,
            double or float or decimal => MetaType.Number,
            string => MetaType.String,
            System.Guid => MetaType.Guid,
            Point3d => MetaType.Point,
            Vector3d => MetaType.Vector,
            Rhino.Geometry.Plane => MetaType.Plane,
            Rhino.Geometry.Transform => MetaType.Transform,
            Types.Colour.Colour => MetaType.Colour,
            _ => MetaType.Data,
        };
        if (type is null)
        {
            made = Null;
            error = "A null is not a meta value.";
            return false;
        }
        made = value switch
        {
            MetaValue v => v,
            int or long or short or byte => new MetaValue(MetaType.Integer, Convert.ToInt64(value)),
            float or decimal => new MetaValue(MetaType.Number, Convert.ToDouble(value)),
            _ when type == MetaType.Data => new MetaValue(MetaType.Data, Garden.IPear(value!, null)),
            _ => new MetaValue(type.Value, value),
        };
        return true;
    }

    /// <summary>The value as a plain object: a record comes out of its pear.</summary>
    internal object? Plain => IntendedData is IPear pear ? pear.Item : IntendedData;

    public override string ToString() => Plain?.ToString() ?? "";
}

public enum MergeBehaviour
{
    /// <summary>Names of both; where both hold a name, this one's value stays.</summary>
    Greedy = 0,
    /// <summary>Names of both; where both hold a name, the other's value wins.</summary>
    Override = 1,
    /// <summary>As Override: the other's values are written over this one's.</summary>
    Retarget = 2,
    /// <summary>The other's names first, its values winning.</summary>
    OtherFirst = 3,
}

/// <summary>An immutable, ordered set of named values.</summary>
public sealed class MetaData
{
    private readonly (MetaName Name, MetaValue Value)[] _entries;

    public MetaData(params (MetaName Name, MetaValue Value)[] entries)
    {
        var list = new List<(MetaName, MetaValue)>();
        foreach (var (name, value) in entries)
        {
            var at = list.FindIndex(e => e.Item1.Equals(name));
            if (at >= 0) list[at] = (name, value);
            else list.Add((name, value));
        }
        _entries = list.ToArray();
    }

    public static MetaData Empty { get; } = new();

    public int Count => _entries.Length;

    public IEnumerable<MetaName> Names() => _entries.Select(e => e.Name);

    public bool ContainsName(MetaName name) => _entries.Any(e => e.Name.Equals(name));

    public MetaValue? this[MetaName name] =>
        _entries.FirstOrDefault(e => e.Name.Equals(name)) is { Name: not null } found ? found.Value : null;

    /// <summary>The value under the name as a T; a value of another type is given as text when T is string.</summary>
    public bool Get<T>(MetaName name, out T value)
    {
        value = default!;
        var plain = this[name]?.Plain;
        switch (plain)
        {
            case null:
                return false;
            case T t:
                value = t;
                return true;
        }
        if (typeof(T) == typeof(string))
        {
            value = (T)(object)Convert.ToString(plain, System.Globalization.CultureInfo.InvariantCulture)!;
            return true;
        }
        if (typeof(T) == typeof(double) && plain is long l)
        {
            value = (T)(object)(double)l;
            return true;
        }
        if (typeof(T) == typeof(int) && plain is long i && i is >= int.MinValue and <= int.MaxValue)
        {
            value = (T)(object)(int)i;
            return true;
        }
        return false;
    }

    /// <summary>This set with the name set to the value (replacing any value it held).</summary>
    public MetaData Add(MetaName name, object value)
    {
        if (!MetaValue.TryCreate(value, out var made, out var error))
            throw new ArgumentException(error, nameof(value));
        return new MetaData([.. _entries, (name, made)]);
    }

    public MetaData Remove(MetaName name) => Remove([name]);

    public MetaData Remove(MetaName[] names) =>
        new(_entries.Where(e => !names.Contains(e.Name)).ToArray());

    public MetaData Merge(MetaData other) => Merge(other, MergeBehaviour.Override);

    public MetaData Merge(MetaData other, MergeBehaviour behaviour)
    {
        if (other is null || other.Count == 0) return this;
        if (Count == 0) return other;
        return behaviour switch
        {
            MergeBehaviour.Greedy => new MetaData([.. _entries, .. other._entries.Where(e => !ContainsName(e.Name))]),
            MergeBehaviour.OtherFirst => new MetaData([.. other._entries, .. _entries.Where(e => !other.ContainsName(e.Name))]),
            _ => new MetaData([.. _entries, .. other._entries]),
        };
    }

    /// <summary>The id of the Rhino object the item was referenced from, where it was.</summary>
    public bool HasReferenceId(out Guid id) => Get(StandardNames.Rhino.Id, out id) && id != Guid.Empty;

    /// <summary>This set with the Rhino object's id and its attributes' name and layer.</summary>
    public MetaData AddRhinoId(Guid id, ObjectAttributes attributes)
    {
        var meta = Add(StandardNames.Rhino.Id, id);
        if (attributes is null) return meta;
        if (!string.IsNullOrEmpty(attributes.Name)) meta = meta.Add(StandardNames.Rhino.Name, attributes.Name);
        return meta.Add(StandardNames.Rhino.Layer, attributes.LayerIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public override string ToString() => string.Join(", ", _entries.Select(e => $"{e.Name}={e.Value}"));
}

/// <summary>The names the host itself reads: how an item is drawn, what it is made of, how it bakes.</summary>
public static class StandardNames
{
    public static class Display
    {
        public static MetaName Colour { get; } = new("Display", "Colour");
        public static MetaName Stroke { get; } = new("Display", "Stroke");
        public static MetaName Diffuse { get; } = new("Display", "Diffuse");
        public static MetaName WeldedThickness { get; } = new("Display", "WeldedThickness");
        public static MetaName NakedThickness { get; } = new("Display", "NakedThickness");
        public static MetaName ShadeFalseColour { get; } = new("Display", "ShadeFalseColour");
        public static MetaName Symbol { get; } = new("Display", "Symbol");
    }

    public static class Physics
    {
        public static MetaName Material { get; } = new("Physics", "Material");
        public static MetaName Density { get; } = new("Physics", "Density");
    }

    public static class Rhino
    {
        public static MetaName Id { get; } = new("Rhino", "Id");
        public static MetaName Layer { get; } = new("Rhino", "Layer");
        public static MetaName Name { get; } = new("Rhino", "Name");
    }
}

/// <summary>The standard materials an item can be said to be made of.</summary>
public enum Material
{
    StainlessUnbranded,
    Stainless304,
    Stainless316,
    ConcreteStandard,
    ConcreteCrushedLimestone,
    TimberDomestic,
    TimberCustom,
}
