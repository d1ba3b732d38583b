// Stands in for GH_IO.dll (GH_IO.Serialization): the writer and reader a Grasshopper 1 file is saved and read
// through, as named items and nested chunks kept in memory, with a binary form for a whole archive.
using System.Text;

namespace GH_IO.Serialization;

/// <summary>What a saved object writes into.</summary>
public interface GH_IWriter
{
    void SetString(string name, string value);
    void SetString(string name, int index, string value);
    void SetGuid(string name, Guid value);
    void SetGuid(string name, int index, Guid value);
    void SetInt32(string name, int value);
    void SetBoolean(string name, bool value);
    void SetDouble(string name, double value);
    GH_IWriter CreateChunk(string name);
    GH_IWriter CreateChunk(string name, int index);
}

/// <summary>What a saved object is read back from.</summary>
public interface GH_IReader
{
    bool ItemExists(string name);
    string GetString(string name);
    string GetString(string name, int index);
    Guid GetGuid(string name);
    Guid GetGuid(string name, int index);
    int GetInt32(string name);
    bool GetBoolean(string name);
    double GetDouble(string name);
    /// <summary>The named chunk, or null when there is none.</summary>
    GH_IReader FindChunk(string name);
    /// <summary>The named chunk at an index, or null when there is none.</summary>
    GH_IReader FindChunk(string name, int index);
}

/// <summary>An object that can be written to and read from a chunk.</summary>
public interface GH_ISerializable
{
    bool Write(GH_IWriter writer);
    bool Read(GH_IReader reader);
}

/// <summary>One chunk of an archive: named items and named child chunks, each name with an optional index.</summary>
public sealed class GH_Chunk : GH_IWriter, GH_IReader
{
    readonly Dictionary<(string, int), object> _items = new();
    readonly List<(string Name, int Index, GH_Chunk Chunk)> _chunks = new();

    public GH_Chunk(string name, int index = -1) { Name = name; Index = index; }

    public string Name { get; }
    public int Index { get; }

    static (string, int) Key(string name, int index) => (name.ToLowerInvariant(), index);
    void Set(string name, int index, object value) => _items[Key(name, index)] = value;

    T Get<T>(string name, int index)
    {
        if (!_items.TryGetValue(Key(name, index), out var value))
            throw new KeyNotFoundException($"No item '{name}'{(index >= 0 ? $"({index})" : "")} in chunk '{Name}'.");
        return (T)value;
    }

    public void SetString(string name, string value) => Set(name, -1, value ?? "");
    public void SetString(string name, int index, string value) => Set(name, index, value ?? "");
    public void SetGuid(string name, Guid value) => Set(name, -1, value);
    public void SetGuid(string name, int index, Guid value) => Set(name, index, value);
    public void SetInt32(string name, int value) => Set(name, -1, value);
    public void SetBoolean(string name, bool value) => Set(name, -1, value);
    public void SetDouble(string name, double value) => Set(name, -1, value);

    public GH_IWriter CreateChunk(string name) => CreateChunk(name, -1);
    public GH_IWriter CreateChunk(string name, int index)
    {
        _chunks.RemoveAll(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && c.Index == index);
        var chunk = new GH_Chunk(name, index);
        _chunks.Add((name, index, chunk));
        return chunk;
    }

    public bool ItemExists(string name) => _items.ContainsKey(Key(name, -1));
    public string GetString(string name) => Get<string>(name, -1);
    public string GetString(string name, int index) => Get<string>(name, index);
    public Guid GetGuid(string name) => Get<Guid>(name, -1);
    public Guid GetGuid(string name, int index) => Get<Guid>(name, index);
    public int GetInt32(string name) => Get<int>(name, -1);
    public bool GetBoolean(string name) => Get<bool>(name, -1);
    public double GetDouble(string name) => Get<double>(name, -1);

    public GH_IReader FindChunk(string name) => FindChunk(name, -1);
    public GH_IReader FindChunk(string name, int index) =>
        _chunks.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && c.Index == index).Chunk;

    // The binary form: items as tagged values, then chunks, each with its name and index.
    internal void WriteTo(BinaryWriter w)
    {
        w.Write(Name); w.Write(Index);
        w.Write(_items.Count);
        foreach (var ((name, index), value) in _items)
        {
            w.Write(name); w.Write(index);
            switch (value)
            {
                case string s: w.Write((byte)0); w.Write(s); break;
                case Guid g: w.Write((byte)1); w.Write(g.ToByteArray()); break;
                case int i: w.Write((byte)2); w.Write(i); break;
                case bool b: w.Write((byte)3); w.Write(b); break;
                case double d: w.Write((byte)4); w.Write(d); break;
            }
        }
        w.Write(_chunks.Count);
        foreach (var c in _chunks) c.Chunk.WriteTo(w);
    }

    internal static GH_Chunk ReadFrom(BinaryReader r)
    {
        var chunk = new GH_Chunk(r.ReadString(), r.ReadInt32());
        for (int n = r.ReadInt32(); n > 0; n--)
        {
            var name = r.ReadString();
            var index = r.ReadInt32();
            object value = r.ReadByte() switch
            {
                0 => r.ReadString(),
                1 => new Guid(r.ReadBytes(16)),
                2 => r.ReadInt32(),
                3 => r.ReadBoolean(),
                4 => r.ReadDouble(),
                var t => throw new InvalidDataException($"Unknown item type {t}."),
            };
            chunk._items[(name, index)] = value;
        }
        for (int n = r.ReadInt32(); n > 0; n--)
        {
            var child = ReadFrom(r);
            chunk._chunks.Add((child.Name, child.Index, child));
        }
        return chunk;
    }
}

/// <summary>A whole archive: one root chunk that objects are appended to and extracted from, saved as bytes.</summary>
public sealed class GH_Archive
{
    const string Magic = "GH_ARCHIVE_1";

    public GH_Archive() { Root = new GH_Chunk("Archive"); }

    GH_Chunk Root { get; set; }

    public bool AppendObject(GH_ISerializable obj, string name) => obj.Write(Root.CreateChunk(name));

    public bool ExtractObject(GH_ISerializable obj, string name) =>
        Root.FindChunk(name) is { } chunk && obj.Read(chunk);

    public byte[] Serialize_Binary()
    {
        using var stream = new MemoryStream();
        using (var w = new BinaryWriter(stream, Encoding.UTF8, leaveOpen: true))
        {
            w.Write(Magic);
            Root.WriteTo(w);
        }
        return stream.ToArray();
    }

    public bool Deserialize_Binary(byte[] data)
    {
        using var r = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
        if (r.ReadString() != Magic) return false;
        Root = GH_Chunk.ReadFrom(r);
        return true;
    }
}
