using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Superstructure.Contracts;
using Belnoto.Model.V1;

namespace Superstructure.Core;

// Plugin-derived identifiers. The key derivation itself lives in the
// contracts (Binding.Derive); these are its callers.
public static class Keys
{
  public const byte Prefix = (byte)'G';

  // The seed grid's gridlines, each with a fixed uuid of its own beside
  // the series' own.
  public const int SeedGridlineCount = 15;

  private const string Digits = "0123456789abcdef";

  public static byte[] Derive(Guid ns, string key) => Binding.Derive(ns, key);
  public static string DeriveHex(Guid ns, string key) => Hex(Derive(ns, key));
  /// <summary>The id of a definition key in a document's namespace, as hex.</summary>
  public static string Key(Guid ns, string key) => DeriveHex(ns, key);

  /// <summary>
  /// A derived id is recognised by its first byte, 'G' (0x47), which is why the hex form checks
  /// "47".
  /// </summary>
  public static bool IsOurs(ReadOnlySpan<byte> uuid) => uuid.Length is 16 && uuid[0] is Prefix;
  public static bool IsOurs(string hex) => hex.Length == 32 && hex.StartsWith("47", StringComparison.Ordinal);

  /// <summary>
  /// Fixed seed ids: 5552 then zeros for the series, 5551 plus a two-digit hex index for each
  /// gridline.
  /// </summary>
  public static string SeedSeriesHex => "5552" + new string('0', 28);
  /// <summary>
  /// Index runs 0..14 here; x2 keeps the hex 32 characters long for indices up to 255.
  /// </summary>
  public static string SeedGridlineHex(int index) => $"5551{index:x2}" + new string('0', 26);

  public static bool IsSeedGrid(string hex) => SeedGrid.Contains(hex);

  public static string Hex(ReadOnlySpan<byte> bytes)
  {
    if (bytes.Length is 0) return "";
    // Up to 64 bytes (128 chars) goes on the stack; larger input goes to the heap.
    Span<char> chars = bytes.Length <= 64 ? stackalloc char[bytes.Length * 2] : new char[bytes.Length * 2];
    for (var i = 0; i < bytes.Length; i++)
    {
      // Lowercase digits, so output compares ordinally with the "47"/"555x" literals.
      chars[2 * i] = Digits[bytes[i] >> 4];
      chars[2 * i + 1] = Digits[bytes[i] & 0xf];
    }
    return new(chars);
  }
  public static string Hex(ByteString bytes) => Hex(bytes.Span);
  /// <summary>
  /// Throws on odd length or non-hex characters.
  /// </summary>
  public static byte[] FromHex(string hex) => Convert.FromHexString(hex);
  public static Uuid ToUuid(string hex) => new() { Value = ByteString.CopyFrom(FromHex(hex)) };
  public static Uuid ToUuid(byte[] bytes) => new() { Value = ByteString.CopyFrom(bytes) };

  public static byte[] Uuid7()
  {
    var b = new byte[16];
    var ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    // The first 6 bytes hold the Unix milliseconds big-endian, so ids sort by creation time.
    for (var i = 0; i < 6; i++) b[i] = (byte)(ms >> (8 * (5 - i)));
    Random.Shared.NextBytes(b.AsSpan(6));
    // Version 7 in the high nibble of byte 6 and the RFC 4122 variant bits in byte 8 overwrite
    // their random bits.
    b[6] = (byte)(0x70 | b[6] & 0x0f);
    b[8] = (byte)(0x80 | b[8] & 0x3f);
    return b;
  }

  // For scans and samples, where a stable uuid of their own is wrong:
  // the next scan must not find what the last one invented.
  public static string Uuid7Hex() => Hex(Uuid7());

  /// <summary>
  /// Built after SeedSeriesHex and SeedGridlineHex exist; it holds 16 ids, the series plus 15
  /// gridlines.
  /// </summary>
  private static readonly HashSet<string> SeedGrid = new[] { SeedSeriesHex }
    .Concat(Enumerable.Range(0, SeedGridlineCount).Select(SeedGridlineHex))
    .ToHashSet(StringComparer.Ordinal);
}
