/*
 * Holds binding state that round-trips as compact JSON through ToJson and FromJson. Empty starts a
 * cache for a namespace GUID. Properties marked JsonIgnore are not written, so after FromJson they
 * hold their defaults: KeptAt is -1 and PulledAt is null. FromJson returns null instead of
 * throwing on blank or malformed text, which leaves the fallback to the caller.
 */
using Superstructure.Contracts;
using System.Text.Json;

namespace Superstructure.Core;

public sealed class CachedNode
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public long Order { get; set; }

    [System.Text.Json.Serialization.JsonIgnore]
    public Vec3d Pos { get => new(X, Y, Z); set { X = value.X; Y = value.Y; Z = value.Z; } }
}

public sealed class CachedMember
{
    public string Key { get; set; } = "";
    public string A { get; set; } = "";
    public string B { get; set; } = "";
    public string Section { get; set; } = "";
}

public sealed class BindingCache
{
    static readonly JsonSerializerOptions Options = new() { WriteIndented = false };

    public string Namespace { get; set; } = "";
    public long OrderSeq { get; set; }
    public Dictionary<string, string> EndpointNode { get; set; } = [];
    public Dictionary<string, CachedNode> EndpointPos { get; set; } = [];
    public Dictionary<string, CachedNode> Nodes { get; set; } = [];
    public Dictionary<string, CachedMember> LastRows { get; set; } = [];
    public Dictionary<string, string> LastEntities { get; set; } = [];
    public Dictionary<string, string> Said { get; set; } = [];
    public HashSet<string> Kept { get; set; } = [];

    /// <summary>
    /// -1 marks "not set", and it returns to -1 whenever a cache is loaded from JSON.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore] public long KeptAt { get; set; } = -1;
    /// <summary>
    /// The branch commit the last settled push was pulled at; like KeptAt, not serialised.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore] public Google.Protobuf.ByteString? PulledAt { get; set; }
    public List<string> Edited { get; set; } = [];
    public Dictionary<string, double> Gravity { get; set; } = [];

    /// <summary>
    /// The "D" format writes the GUID as hyphen-separated hex digits.
    /// </summary>
    public static BindingCache Empty(Guid ns) => new() { Namespace = ns.ToString("D") };

    public string ToJson() => JsonSerializer.Serialize(this, Options);

    public static BindingCache? FromJson(string blob)
    {
        if (string.IsNullOrWhiteSpace(blob)) return null;
        // Only JsonException is turned into null; any other exception from deserialization
        // propagates. A JSON literal null also yields null.
        try { return JsonSerializer.Deserialize<BindingCache>(blob, Options); }
        catch (JsonException) { return null; }
    }
}
