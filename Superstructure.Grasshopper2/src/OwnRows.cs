using System.Globalization;
using Grasshopper2.Components;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>The rows the structural compiler wrote for each version, and the mapping of read-back entities onto
/// them: an entity is swapped for its version's row with the same key only when both serialize to the same JSON,
/// every number within tolerance and everything else equal. Versions whose rows could not be read answer
/// nothing.</summary>
internal sealed class OwnRows(IDataAccess access)
{
    private IDataAccess _access = access;
    /// <summary>
    /// Keyed by version and row type, so each kind of row is indexed once per version and shared by
    /// Of and Loads.
    /// </summary>
    private readonly Dictionary<(ModelVersion Version, Type Kind), object> _tables = [];
    /// <summary>
    /// A null value records a failed wait, so a version that could not be read is not waited for
    /// again.
    /// </summary>
    private readonly Dictionary<ModelVersion, VersionElements?> _read = [];

    /// <summary>A version's transferred rows, waited for once and cached; null when they could not be read.</summary>
    public VersionElements? Rows(ModelVersion version)
    {
        if (_read.TryGetValue(version, out var rows))
        {
            return rows;
        }
        // The wait happens once per version; a version whose rows are never ready is cached as
        // null and answers no rows.
        rows = AppWait.For(_access, version.Rows.Ready, $"reading {version}", version.Session) ? version.Rows.Elements : null;
        _read[version] = rows;
        return rows;
    }

    /// <summary>Whether every version read so far was read without an error.</summary>
    public bool AllRead => _read.Values.All(rows => rows is { Error: null });

    /// <summary>A carried item's shape, its spec read exact: when the shape came from a read (it has an origin) and
    /// its version's row with the same key is near it, the spec is that row; otherwise the shape's own spec.</summary>
    public ItemShape Of(ItemShape shape) => shape.Spec switch
    {
        MemberSpec member => shape with { Spec = Row(member, member.Key, member.Origin, e => e.LineMembers, r => r.Key) },
        SurfaceSpec surface => shape with { Spec = Row(surface, surface.Key, surface.Origin, e => e.SurfaceMembers, r => r.Key) },
        NodeSpec node => shape with { Spec = Row(node, node.Key, node.Origin, e => e.Nodes, r => r.Key) },
        SupportSpec support => shape with { Spec = Row(support, support.Key, support.Origin, e => e.Supports, r => r.Key) },
        _ => shape
    };

    /// <summary>
    /// Only keys that are ids and items read from a version are looked up; a fresh item, or one
    /// whose row differs beyond tolerance, stays as given.
    /// </summary>
    private T Row<T>(T item, string key, ModelVersion? origin, Func<VersionElements, IEnumerable<T>> rows, Func<T, string> keyOf) where T : class =>
        origin is not null && EntityKey.IsId(key) && Table(origin, rows, keyOf).TryGetValue(key, out var row) && Near(item, row) ? row : item;

    /// <summary>Swaps each load of a definition for the read load at its key in its version's rows, when the two
    /// match. Loads on a member match when their origins are the same, the load's member without its placement
    /// equals the row's member, and the rest is equal; any load also matches when it is near the row.</summary>
    public void Loads(Definition def)
    {
        // A line load's member may differ from its row only in placement, and its case only in
        // origin; the row's member and case origin are taken over before comparing so the rest
        // must be exactly equal.
        Swap(def.LineLoads, l => (l.Key, l.Origin),
            e => [.. e.Loads.OfType<LineLoadSpec>()], l => l.Key,
            (l, row) => l.Origin == row.Origin && l.Member is { } member && row.Member is { } rowMember &&
                        (member with { At = null }).Equals(rowMember) &&
                        (l with { Case = l.Case with { Origin = row.Case.Origin }, Member = rowMember }).Equals(row));
        Swap(def.MemberPointLoads, l => (l.Key, l.Origin),
            e => [.. e.Loads.OfType<MemberPointLoadSpec>()], l => l.Key,
            (l, row) => l.Origin == row.Origin && l.Member is { } member && row.Member is { } rowMember &&
                        (member with { At = null }).Equals(rowMember) &&
                        (l with { Case = l.Case with { Origin = row.Case.Origin }, Member = rowMember }).Equals(row));
        Swap(def.PointLoads, l => (l.Key, l.Origin),
            e => [.. e.Loads.OfType<PointLoadSpec>()], l => l.Key, null);
        Swap(def.AreaLoads, l => (l.Key, l.Origin),
            e => [.. e.Loads.OfType<AreaLoadSpec>()], l => l.Key, null);
        Swap(def.SurfaceLoads, l => (l.Key, l.Origin),
            e => [.. e.Loads.OfType<SurfaceLoadSpec>()], l => l.Key, null);
        Swap(def.Settlements, l => (l.Key, l.Origin),
            e => [.. e.Loads.OfType<SettlementSpec>()], l => l.Key, null);
    }

    /// <summary>Swaps each element for its version's read row at the same key, when that row is another object and
    /// either <paramref name="exact"/> accepts it or it is near the element; an element without an origin, or whose
    /// key is not an id or not read, keeps its own.</summary>
    private void Swap<T>(List<T> items, Func<T, (string Key, ModelVersion? Origin)> id,
                         Func<VersionElements, IEnumerable<T>> rows, Func<T, string> keyOf,
                         Func<T, T, bool>? exact) where T : class
    {
        for (var i = 0; i < items.Count; i++)
        {
            var (key, origin) = id(items[i]);
            // A row that is already the same object is skipped, so a second pass makes no needless
            // swap.
            if (origin is not null && EntityKey.IsId(key) && Table(origin, rows, keyOf).TryGetValue(key, out var row) && ReferenceEquals(row, items[i]) is false &&
                ((exact is not null && exact(items[i], row)) || Near(items[i], row)))
            {
                items[i] = row;
            }
        }
    }

    private Dictionary<string, T> Table<T>(ModelVersion version, Func<VersionElements, IEnumerable<T>> rows, Func<T, string> keyOf) where T : class
    {
        if (_tables.TryGetValue((version, typeof(T)), out var cached))
        {
            return (Dictionary<string, T>)cached;
        }
        // Ordinal, so keys that differ only in case or culture never share a row.
        var table = new Dictionary<string, T>(StringComparer.Ordinal);
        var elements = Rows(version);
        // A version read with an error, or not read at all, yields an empty table, so nothing of
        // it is swapped.
        if (elements is { Error: null })
        {
            foreach (var row in rows(elements))
            {
                // On duplicate keys the first row wins.
                table.TryAdd(keyOf(row), row);
            }
        }
        _tables[(version, typeof(T))] = table;
        return table;
    }

    /// <summary>Two specs are near when their JSON, written without placement, is the same apart from numbers
    /// within tolerance.</summary>
    private static bool Near(object @this, object other) => Near(SpecJson.Write(Placeless(@this)), SpecJson.Write(Placeless(other)));

    /// <summary>A record with its placement (<c>At</c>) cleared, for comparing against a row.</summary>
    private static object Placeless(object record) => record switch
    {
        MemberSpec member => member with { At = null },
        SurfaceSpec surface => surface with { At = null },
        NodeSpec node => node with { At = null },
        SupportSpec support => support with { At = null },
        _ => record
    };

    internal static bool Near(string a, string b)
    {
        // Identical text is the common case and skips the scan.
        if (a == b)
        {
            return true;
        }
        int i = 0, j = 0;
        while (i < a.Length && j < b.Length)
        {
            char x = a[i], y = b[j];
            // Strings must match byte for byte, so text that merely looks numeric inside quotes is
            // never compared with tolerance.
            if (x == '"' || y == '"')
            {
                if (x != y)
                {
                    return false;
                }
                var e = StringEnd(a, i);
                var f = StringEnd(b, j);
                if (e - i != f - j || string.CompareOrdinal(a, i, b, j, e - i) != 0)
                {
                    return false;
                }
                (i, j) = (e, f);
            }
            else if (StartsNumber(x) && StartsNumber(y))
            {
                var e = NumberEnd(a, i);
                var f = NumberEnd(b, j);
                if (!double.TryParse(a.AsSpan(i, e - i), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ||
                    !double.TryParse(b.AsSpan(j, f - j), NumberStyles.Float, CultureInfo.InvariantCulture, out var m) ||
                    Math.Abs(n - m) > Noise * Math.Max(1, Math.Max(Math.Abs(n), Math.Abs(m))))
                {
                    return false;
                }
                (i, j) = (e, f);
            }
            else if (x != y)
            {
                return false;
            }
            else
            {
                i++;
                j++;
            }
        }
        // Both strings must be used up; a trailing extra field or digit on one side fails.
        return i == a.Length && j == b.Length;
    }

    /// <summary>Relative tolerance between two numbers, at least absolute for numbers below one.</summary>
    private const double Noise = 1e-10;

    /// <summary>
    /// JSON numbers never begin with '+' or '.', so only a minus or digit starts one.
    /// </summary>
    private static bool StartsNumber(char c) => c is '-' or (>= '0' and <= '9');

    private static int NumberEnd(string s, int at)
    {
        var i = at + 1;
        // Scans loosely over any digit, sign, dot or exponent; a malformed run fails TryParse and
        // makes the texts unequal.
        while (i < s.Length && (char.IsAsciiDigit(s[i]) || s[i] is '.' or '-' or '+' or 'e' or 'E'))
        {
            i++;
        }
        return i;
    }

    private static int StringEnd(string s, int at)
    {
        var i = at + 1;
        while (i < s.Length && s[i] is not '"')
        {
            // A backslash skips the escaped character, so an escaped quote does not end the
            // string.
            i += s[i] is '\\' ? 2 : 1;
        }
        // Clamped so an unterminated string ends at the text's length rather than beyond it.
        return Math.Min(i + 1, s.Length);
    }
}
