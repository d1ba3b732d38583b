using System.Globalization;

namespace Superstructure.Contracts;

/// <summary>Codec for entity keys — see <see cref="EntityKey"/>.</summary>
public static class EntityKey
{
    /// <summary>The stable-identity prefix of a valid key.</summary>
    public const string Prefix = "id:";

    /// <summary>The key for the entity with this persistent-id hex (dashes already removed).</summary>
    public static string Of(string hex) => Prefix + hex.ToLowerInvariant();

    /// <summary>Is this a stable key? Pure syntax — no document context needed.</summary>
    public static bool IsId(string? key) => TryHex(key, out _);

    /// <summary>The id hex a valid key encodes, if it is one.</summary>
    public static bool TryHex(string? key, out string hex)
    {
        hex = "";
        // A valid key is exactly the prefix plus 32 hex digits, e.g. "id:" followed by 32
        // characters is 35 long.
        if (key is null || key.Length != Prefix.Length + 32 || !key.StartsWith(Prefix, StringComparison.Ordinal))
            return false;
        for (var i = Prefix.Length; i < key.Length; i++)
            if (!Uri.IsHexDigit(key[i])) return false;
        // Mixed-case hex is accepted but always returned lowercase, matching what Of produces.
        hex = key[Prefix.Length..].ToLowerInvariant();
        return true;
    }

    /// <summary>The key for output number <paramref name="index"/> (query order) of the entity.</summary>
    public static string Part(string hex, int index)
        => Of(hex) + "/" + index.ToString(CultureInfo.InvariantCulture);

    /// <summary>A per-output key's entity hex and output index, if it is one.</summary>
    public static bool TryPart(string? key, out string hex, out int index)
    {
        hex = "";
        index = 0;
        // A null key gives -1 and a leading slash gives 0, so both fail the slash > 0 test.
        var slash = key?.IndexOf('/') ?? -1;
        return slash > 0
            && TryHex(key![..slash], out hex)
            && int.TryParse(key[(slash + 1)..], NumberStyles.None, CultureInfo.InvariantCulture, out index);
    }
}
