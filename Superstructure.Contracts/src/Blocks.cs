using System.Text.Json.Nodes;

namespace Superstructure.Contracts;

/// <summary>Tools on a block of members.</summary>
public static class Blocks
{
    /// <summary>Carried on a name whose copy changed shape; never carried twice.</summary>
    public const string Detached = " (detached)";

    /// <summary>The warning printed when a copy changes shape and cuts its link.</summary>
    public const string ByTransformWarning = "a scaled or deformed copy becomes a detached block; the app links moved, rotated and mirrored copies only.";

    /// <summary>The key of a block's definition: its own, or one made from its key, marked as reshaped where it was.</summary>
    public static string DefinitionKey(BlockSpec b) => b.DefinitionKey ?? (b.Key + (b.ReshapedFrom != null ? "#reshaped" : "#definition"));

    /// <summary>The name of a block no longer carried, carrying the word once.</summary>
    public static string DetachedName(string name) => name.EndsWith(Detached, StringComparison.Ordinal) ? name : name + Detached;

    /// <summary>A member's key within an instance: a copy's members, and members with no key, take the instance's key joined to theirs (or to their index); the rest keep their own.</summary>
    public static string MemberKey(string instanceKey, bool copy, string memberKey, int index) => copy || memberKey.Length <= 0
        ? instanceKey + "|" + (memberKey.Length > 0 ? memberKey : "m" + index)
        : memberKey;

    /// <summary>The' lowest x, y and z over a collection of members. Members' nodes; surfaces' outline corners; frames', the frame's corners; blocks', the members of theirs, recursively.</summary>
    public static Vec3d AnchorOf(IEnumerable<BlockMember> members)
    {
        // Each axis starts at positive infinity, so the first point always sets all three lowest
        // values.
        double x = double.PositiveInfinity;
        double y = double.PositiveInfinity;
        double z = double.PositiveInfinity;
        foreach (var p in Points(members))
        {
            x = Math.Min(x, p.X);
            y = Math.Min(y, p.Y);
            z = Math.Min(z, p.Z);
        }
        // With no points at all, every coordinate is still positive infinity; an empty block is
        // anchored at the origin instead.
        return double.IsPositiveInfinity(x) ? Vec3d.Zero : new Vec3d(x, y, z);
    }

    /// <summary>The points a block stands on, from whatever its members are made of.</summary>
    public static IEnumerable<Vec3d> Points(IEnumerable<BlockMember> members)
    {
        foreach (var m in members)
        {
            // A nested block gives up the points of its own members, so the anchor of a parent
            // reaches down to the deepest level; a member of any other kind gives no points.
            IEnumerable<Vec3d> points = m.Value switch
            {
                MemberSpec sp => LineGeometry.Points(sp),
                SurfaceSpec sf => sf.Vertices,
                FramingSpec fr => fr.Corners,
                BlockSpec b => Points(b.Members),
                _ => [],
            };
            foreach (var p in points) yield return p;
        }
    }

    /// <summary>A block of members and the blocks of members inside it, including itself.</summary>
    public static IEnumerable<BlockSpec> Tree(BlockSpec b)
    {
        // The block itself comes first, then each nested block depth-first, in member order.
        yield return b;
        foreach (var m in b.Members)
            if (m.Block != null)
                foreach (var inner in Tree(m.Block)) yield return inner;
    }

    /// <summary>A transform that only moves.</summary>
    public static bool IsTranslation(Affine x) => Math.Abs(x.Xx - 1) <= 1e-9 && Math.Abs(x.Yy - 1) <= 1e-9 && Math.Abs(x.Zz - 1) <= 1e-9
        && Math.Abs(x.Xy) <= 1e-9 && Math.Abs(x.Xz) <= 1e-9 && Math.Abs(x.Yx) <= 1e-9 && Math.Abs(x.Yz) <= 1e-9 && Math.Abs(x.Zx) <= 1e-9 && Math.Abs(x.Zy) <= 1e-9;

    /// <summary>A transform whose axes are unit length and at right angles (up to rounding): a move, turn or mirror.</summary>
    public static bool IsTurn(Affine x)
    {
        // The columns of the linear part are the images of the x, y and z axes; a move, turn or
        // mirror keeps them unit length and at right angles to each other.
        var a = new Vec3d(x.Xx, x.Yx, x.Zx);
        var b = new Vec3d(x.Xy, x.Yy, x.Zy);
        var c = new Vec3d(x.Xz, x.Yz, x.Zz);
        return Math.Abs(a.Dot(a) - 1) <= 1e-9 && Math.Abs(b.Dot(b) - 1) <= 1e-9 && Math.Abs(c.Dot(c) - 1) <= 1e-9
            && Math.Abs(a.Dot(b)) <= 1e-9 && Math.Abs(a.Dot(c)) <= 1e-9 && Math.Abs(b.Dot(c)) <= 1e-9;
    }

    /// <summary>A block of members's axes after a transform: each carried along, Gram-Schmidt, right-handed.</summary>
    public static BlockAxes? Turned(BlockAxes? axes, Affine x)
    {
        var a = axes ?? BlockAxes.Identity;
        // The new x axis is the carried x direction, normalised; y has its part along that x
        // removed, so the two stay at right angles even after rounding.
        var xa = x.Direction(a.X).Unit;
        var ya = (x.Direction(a.Y) - xa * xa.Dot(x.Direction(a.Y))).Unit;
        // The cross product is always right-handed; where a mirror turns the carried z the other
        // way, it is flipped to follow the carried axis.
        var z = xa.Cross(ya);
        if (z.Dot(x.Direction(a.Z)) < 0) z *= -1;
        var made = new BlockAxes(xa, ya, z);
        // An outcome equal to the identity is stored as null, the same as a block with no axes.
        return made.IsIdentity ? null : made;
    }

    /// <summary>The block of members carried by a transform: points, members and their loads move with it, nested blocks alike. Moved, rotated and mirrored copies keep their definition and carry the turn; a scaled or deformed copy becomes a detached block of members, flagged ByTransform.</summary>
    public static BlockSpec Apply(BlockSpec b, Affine x) => Carried(b,
        turn: IsTranslation(x) ? new Func<BlockAxes, BlockAxes?>(a => a)
             : IsTurn(x) ? a => Turned(a, x) : null,
        top: true,
        point: p => x.Point(p),
        member: m => m is MemberSpec ms ? (object)(SpecTransform.Apply(ms, x) with { Key = ms.Key })
            : m is SurfaceSpec sf ? SpecTransform.Apply(sf, x) with { Key = sf.Key }
            : m is FramingSpec fr ? SpecTransform.Apply(fr, x) with { Key = fr.Key }
            : m,
        load: l => SpecTransform.Apply(l, x));

    /// <summary>A geometry step changed the block of members's shape: every point mapped, the result a detached copy.</summary>
    public static BlockSpec Morph(BlockSpec b, Func<Vec3d, Vec3d> f) => Carried(b,
        turn: null,
        top: true,
        point: f,
        member: m => m is MemberSpec ms ? (object)(SpecTransform.Morph(ms, f) with { Key = ms.Key })
            : m is SurfaceSpec sf ? SpecTransform.Morph(sf, f) with { Key = sf.Key }
            : m is FramingSpec fr ? SpecTransform.Morph(fr, f) with { Key = fr.Key }
            : m,
        load: l => SpecTransform.Morph(l, f));

    /// <summary>
    /// A null turn means the shape changed, so every level of the result is detached; top is true
    /// only for the outermost call, whose key is cleared so that it is read as new.
    /// </summary>
    private static BlockSpec Carried(BlockSpec b, Func<BlockAxes, BlockAxes?>? turn, bool top, Func<Vec3d, Vec3d> point,
        Func<object, object> member, Func<object, object> load)
    {
        var members = b.Members.Select(m =>
        {
            // A nested block is carried whole, recursing with top false so that it keeps its own
            // key.
            if (m.Block is { } inner) return new BlockMember(null, null, null, Carried(inner, turn, false, point, member, load));
            return WithLoads(BlockMember.Of(member(m.Value))!, m, load);
        }).ToList();
        var carriesTurn = turn != null;
        // Only a block still linked, with a definition key or a key of its own to make one from,
        // stays linked; once detached it never links again, even after a pure move.
        var carried = carriesTurn && !b.Detached && (b.DefinitionKey != null || b.Key.Length > 0);
        return b with
        {
            Key = top ? "" : b.Key,
            At = null,
            Copy = true,
            Members = members,
            AnchorM = point(b.AnchorM),
            Orientation = carried ? turn!(b.Orientation!) : null,
            DefinitionKey = carried ? DefinitionKey(b) : null,
            Detached = !carried,
            ByTransform = b.ByTransform || !carriesTurn,
            Name = carried || b.Name == null ? b.Name : DetachedName(b.Name),
        };
    }

    /// <summary>A member mapped, loads and all: its line, point and surface loads are mapped too, keeping their keys.</summary>
    private static BlockMember WithLoads(BlockMember mapped, BlockMember from, Func<object, object> load)
    {
        // A member without loads is returned as mapped; otherwise each load is mapped and given
        // back its old key.
        if (!from.HasLoads) return mapped;
        return mapped with
        {
            LineLoads = from.LineLoads?.Select(l => (LineLoadSpec)load(l) with { Key = l.Key }).ToList(),
            MemberPointLoads = from.MemberPointLoads?.Select(l => (MemberPointLoadSpec)load(l) with { Key = l.Key }).ToList(),
            SurfaceLoads = from.SurfaceLoads?.Select(l => (SurfaceLoadSpec)load(l) with { Key = l.Key }).ToList(),
        };
    }

    /// <summary>Same geometry, load and nothing else: keys, placement and any step are not the shape.</summary>
    public static bool SameMember(BlockMember a, BlockMember b) => SpecJson.Write(Unkeyed(a.Value)) == SpecJson.Write(Unkeyed(b.Value))
        && SameLoads(a, b);

    /// <summary>True when both carry the same line, point and surface loads.</summary>
    private static bool SameLoads(BlockMember a, BlockMember b) => Same(a.LineLoads, b.LineLoads) && Same(a.MemberPointLoads, b.MemberPointLoads)
        && Same(a.SurfaceLoads, b.SurfaceLoads);

    /// <summary>
    /// Lists are equal when their counts match, a null list counting as zero, and each pair in
    /// order writes the same JSON.
    /// </summary>
    private static bool Same<T>(IReadOnlyList<T>? a, IReadOnlyList<T>? b) where T : class => (a?.Count ?? 0) == (b?.Count ?? 0)
        && (a is not { Count: > 0 } || a.Zip(b!).All(p => SpecJson.Write(p.First) == SpecJson.Write(p.Second)));

    /// <summary>A member with its key and placement kept off the comparison.</summary>
    public static object Unkeyed(object m) => m switch
    {
        MemberSpec ms => ms with { Key = "", At = null },
        SurfaceSpec sf => sf with { Key = "", At = null },
        FramingSpec fr => fr with { Key = "", At = null },
        BlockSpec b => b with { Key = "", At = null },
        _ => m,
    };
}
