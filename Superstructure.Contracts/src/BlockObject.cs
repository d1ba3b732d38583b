namespace Superstructure.Contracts;

/// <summary>The Block table: a block of members: positions and geometry together, one thing; moved, rotated and mirrored copies follow; Members is required.</summary>
public static class BlockObject
{
    /// <summary>
    /// One table row per block; Members is the only field that edits geometry, and Detached is
    /// output only.
    /// </summary>
    public static readonly PassThrough<BlockSpec> Table = new(
        name: "Block",
        nickname: Nicknames.Of("Block"),
        description: "Create or edit a block: line members, surface members, framings and blocks grouped as one. Moved, rotated, mirrored or arrayed copies stay linked; a scaled copy is detached.",
        create: () => new BlockSpec("", []),
        fields:
        [
            new("Members", Nicknames.Of("Members"), "Line members, surface members, framings and nested blocks, each in one block only. Required",
                FieldKind.Object,
                b => b.Members.Select(m => b.Copy ? Unkeyed(m.Value) : m.Value).ToList(),
                (b, v) => SetMembers(b, v)) { List = true },
            new("Name", "N", "Name of the block, shared by its copies. Default: \"Block n\"",
                FieldKind.Text,
                b => b.Name,
                (b, v) => { string? t = FieldValues.Text(v).Trim(); return b with { Name = t is { Length: > 0 } ? t : null }; }),
            new("Detached", "Dt", "True when the block no longer follows its copies",
                FieldKind.Boolean,
                b => b.Detached,
                (b, _) => b) { OutputOnly = true },
        ])
    {
        // The detach warning is added each time a block flagged ByTransform is finished, so a
        // reshaped copy keeps reporting it.
        Finish = (b, warnings) =>
        {
            if (b.ByTransform) warnings.Add("Block: " + Blocks.ByTransformWarning);
            return b;
        },
        Complete = b => b.Members.Count == 0 ? "A block needs Members: line members, surface members, framings or blocks." : null,
        KeyKind = "block",
        WithKey = (b, key) => b with { Key = key },
    };

    /// <summary>True when the two lists hold the same members, in order.</summary>
    private static bool SameMembers(IReadOnlyList<BlockMember> a, IReadOnlyList<BlockMember> b) => a.Count == b.Count
        && a.Zip(b).All(pair => Blocks.SameMember(pair.First, pair.Second));

    /// <summary>A member without its key: the form an unkeyed write sends.</summary>
    private static object Unkeyed(object m) => Blocks.Unkeyed(m);

    /// <summary>Members put back. A line member, surface member, framing or block is kept; anything else is left out and named in a thrown FieldException that carries the rest. New members re-read the anchor and, for a linked block, mark it reshaped from its definition.</summary>
    private static BlockSpec SetMembers(BlockSpec b, object value)
    {
        // A single value is taken as a list of one.
        var listed = value is IEnumerable<object> blocks ? blocks : [value];
        var members = new List<BlockMember>();
        var stray = new List<string>();
        foreach (var item in listed)
        {
            var m = BlockMember.Of(item);
            if (m != null) members.Add(m);
            else stray.Add(item.GetType().Name);
        }
        // An unchanged list returns the block untouched, so it keeps its link, anchor and
        // orientation.
        if (stray.Count == 0 && SameMembers(b.Members, members)) return b;
        // New members reset the anchor to their lowest corner and clear the orientation; the block
        // stops counting as a copy.
        var done = b with { Members = members, AnchorM = Blocks.AnchorOf(members), Orientation = null, Copy = false };
        // Only the first change to a linked block records where it came from; a block that is
        // already reshaped or detached keeps what it has.
        if (b.Members.Count > 0 && !b.Detached && b.ReshapedFrom == null && (b.DefinitionKey != null || b.Key.Length > 0))
            done = done with { ReshapedFrom = Blocks.DefinitionKey(b), DefinitionKey = null };
        // Stray items do not stop the edit: the block built from the valid members travels in
        // Partial.
        if (stray.Count > 0)
            throw new FieldException($"{stray.Count} item{(stray.Count == 1 ? " is" : "s are")} not a line member, surface member, framing or block; left out.") { Partial = done };
        return done;
    }
}
