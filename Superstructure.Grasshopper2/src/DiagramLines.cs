using System.Runtime.CompilerServices;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Keys for live diagram lines, so a written file can name one within the same session.
/// Lines are held weakly; entries whose line is gone are swept as the table grows.
/// </summary>
internal static class DiagramLines
{
    /// <summary>
    /// Keys holds lines weakly, keyed by the line itself; Held lets a key be looked up in reverse.
    /// </summary>
    private static readonly ConditionalWeakTable<DiagramLine, string> Keys = new();
    private static readonly Dictionary<string, WeakReference<DiagramLine>> Held = new(StringComparer.Ordinal);

    private static int _sweepAt = 4096;

    /// <summary>
    /// The line's key, issued at its first call.
    /// </summary>
    public static string Hold(DiagramLine line)
    {
        lock (Held)
        {
            if (Keys.TryGetValue(line, out var key))
                return key;
            // Random keys do not repeat across lines, so a file can never name the wrong line.
            key = Guid.NewGuid().ToString("N");
            Keys.Add(line, key);
            Held[key] = new WeakReference<DiagramLine>(line);
            // Dead entries are swept only once the count reaches the threshold, so each add costs
            // amortised constant time.
            if (Held.Count >= _sweepAt)
            {
                foreach (var dead in Held.Where(kv => !kv.Value.TryGetTarget(out _)).Select(kv => kv.Key).ToList())
                    Held.Remove(dead);
                // The next sweep waits for twice the live count, with 4096 as the floor. For
                // example, 3000 live entries put the next sweep at 6000.
                _sweepAt = Math.Max(4096, 2 * Held.Count);
            }
            return key;
        }
    }

    /// <summary>
    /// The live line under the key, or none.
    /// </summary>
    public static DiagramLine Of(string key)
    {
        // A key whose line has been collected gives null, just like an unknown key.
        lock (Held)
            return Held.TryGetValue(key, out var w) && w.TryGetTarget(out var line) ? line : null;
    }
}
