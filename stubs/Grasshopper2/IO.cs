// Stand-in for Grasshopper 2's GrasshopperIO: type ids, item names, and the writer/reader a document,
// its objects and the type assistants store themselves through. The archive is kept as JSON text.
using System.Text.Json.Nodes;

namespace GrasshopperIO;

/// <summary>The fixed type id a document object or pin is found and stored by.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class IoIdAttribute(string id) : Attribute
{
    public Guid Id { get; } = Guid.Parse(id);

    /// <summary>The id a type is marked with, or null where it has none.</summary>
    public static Guid? Of(Type type) =>
        type.GetCustomAttributes(typeof(IoIdAttribute), false) is [IoIdAttribute a, ..] ? a.Id : null;
}

/// <summary>The name of one item in an archive.</summary>
public readonly record struct Name(string Text)
{
    public override string ToString() => Text;
}

public interface IWriter
{
    void String(Name name, string value);
    void Boolean(Name name, bool value);
    /// <summary>A nested chunk, for an object or a value stored inside this one.</summary>
    IWriter Chunk(Name name);
}

public interface IReader
{
    bool HasItem(Name name);
    string String(Name name);
    bool Boolean(Name name);
    /// <summary>A nested chunk, or null where there is none of that name.</summary>
    IReader? Chunk(Name name);
    /// <summary>The names of the items and chunks held, in the order they were written.</summary>
    IEnumerable<Name> Names { get; }
}

/// <summary>An in-memory archive written and read as JSON text (what a saved document holds).</summary>
public sealed class Archive : IWriter, IReader
{
    private readonly JsonObject _node;

    public Archive() : this(new JsonObject()) { }
    private Archive(JsonObject node) => _node = node;

    public static Archive FromText(string text) =>
        new(JsonNode.Parse(text) as JsonObject ?? throw new FormatException("The archive is not an object."));

    public string ToText() => _node.ToJsonString();

    public void String(Name name, string value) => _node[name.Text] = value;
    public void Boolean(Name name, bool value) => _node[name.Text] = value;

    public IWriter Chunk(Name name)
    {
        var chunk = new JsonObject();
        _node[name.Text] = chunk;
        return new Archive(chunk);
    }

    public bool HasItem(Name name) => _node[name.Text] is JsonValue;

    public string String(Name name) => _node[name.Text] is JsonValue v && v.TryGetValue(out string? s)
        ? s : throw new KeyNotFoundException($"The archive holds no text named {name}.");

    public bool Boolean(Name name) => _node[name.Text] is JsonValue v && v.TryGetValue(out bool b)
        ? b : throw new KeyNotFoundException($"The archive holds no boolean named {name}.");

    IReader? IReader.Chunk(Name name) => _node[name.Text] is JsonObject o ? new Archive(o) : null;

    public IEnumerable<Name> Names => _node.Select(p => new Name(p.Key)).ToList();
}
