namespace Superstructure.Contracts;

/// <summary>
/// Provenance: deterministic binding from a caller's key to a 16-byte id.
///
/// The id layout (32 hex chars):
///     [ 0x47 ][ derived:15 bytes ]
///
/// The derived bytes are the first 15 bytes of SHA-256 over the namespace and the key, so
/// ids only line up if they share both the namespace and the key.
/// </summary>
public static class Binding
{
	/// <summary>The prefix byte (0x47).</summary>
	public const byte Prefix = 0x47;

	/// <summary>
	/// Produce the 16-byte vector for a given namespace and key.
	/// Deterministic: same inputs always yield the same bytes.
	/// If <paramref name="key"/> already reads as a hex id, its bytes are returned as given
	/// (so client code can pass in either a logical name or a serialized id).
	/// </summary>
	public static byte[] Derive(Guid ns, string key)
	{
		// An existing hex id passes through unchanged, so deriving from an already derived id
		// returns that same id.
		if (EntityKey.TryHex(key, out string hex))
			return Convert.FromHexString(hex);
		using var sha = System.Security.Cryptography.SHA256.Create();
		// The "D" form and the separator fix the hashed text; changing either changes every
		// derived id.
		byte[] h = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(ns.ToString("D") + "|" + key));
		var id = new byte[16];
		id[0] = Prefix;
		// Bytes 1 to 15 take hash bytes 0 to 14, and the remaining hash bytes are dropped.
		Array.Copy(h, 0, id, 1, 15);
		return id;
	}

	/// <summary>Same as <see cref="Derive"/>, but formatted as a lowercase hex id.</summary>
	public static string DeriveHex(Guid ns, string key) =>
		Convert.ToHexString(Derive(ns, key)).ToLowerInvariant();
}
