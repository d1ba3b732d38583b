namespace Superstructure.Contracts;

/// <summary>When value lists are offered for a component's inputs, how they
/// are filled and where they are placed.</summary>
public static class ValueLists
{
    /// <summary>
    /// The setting that switches placing lists on or off.
    /// </summary>
    public const string SettingKey = "Superstructure.PlaceValueLists";

    /// <summary>The space between a list and the input grip it feeds.</summary>
    public const float Gap = 20f;

    /// <summary>The items a newly placed value list starts with.</summary>
    private static readonly (string Name, string Value)[] Untouched =
        [("One", "1"), ("Two", "2"), ("Three", "3"), ("Four", "4")];

    /// <summary>The state a component is placed in.</summary>
    public readonly record struct Placement(
        bool Restored, bool Offered, bool Headless, bool OnScreen, bool InDocument, bool SettingOn);

    /// <summary>
    /// Every condition must hold. A component read back from a file, or one already offered, never
    /// gets lists again.
    /// </summary>
    public static bool Offer(Placement p)
        => p.SettingOn && !p.Restored && !p.Offered && !p.Headless && p.OnScreen && p.InDocument;

    /// <summary>An input gets a list only when nothing feeds it and it has a default.</summary>
    public static bool ForInput(int sourceCount, bool hasDefault)
        => sourceCount == 0 && hasDefault;

    /// <summary>The list items for <paramref name="names"/>, each value quoted;
    /// the one matching <paramref name="current"/> (ignoring case) is selected,
    /// the first where none matches.</summary>
    public static IReadOnlyList<(string Name, string Value, bool Selected)> Items(
        IReadOnlyList<string> names, string current)
    {
        var at = -1;
        // The first match wins where names repeat only by case.
        for (var i = 0; i < names.Count && at < 0; i++)
        {
            if (string.Equals(names[i], current, StringComparison.OrdinalIgnoreCase))
                at = i;
        }

        // Where nothing matches, the first item is selected. With no names the result is empty.
        if (at < 0)
            at = 0;

        return names.Select((n, i) => (n, "\"" + n + "\"", i == at)).ToList();
    }

    /// <summary>Whether a list already holds exactly <paramref name="names"/>, in order.</summary>
    public static bool IsFilledWith(IReadOnlyList<(string Name, string Value)> items, IReadOnlyList<string> names)
        => names.Count > 0 && items.Count == names.Count &&
           items.Zip(names).All(p => p.First.Name == p.Second && p.First.Value.Trim() == "\"" + p.Second + "\"");

    /// <summary>
    /// With no choices there is nothing to list, so no offer is made.
    /// </summary>
    public static bool OfferModelList(bool restored, bool offeredBefore, int sourceCount, bool headless,
                                      bool settingOn, int choices)
        => settingOn && !restored && !offeredBefore && sourceCount == 0 && !headless && choices > 0;

    /// <summary>Whether a list is empty or still holds the items it was placed with.</summary>
    public static bool IsUnfilled(IReadOnlyList<(string Name, string Value)> items)
        => items.Count == 0 ||
           (items.Count == Untouched.Length &&
            items.Zip(Untouched).All(p => p.First.Name == p.Second.Name && p.First.Value.Trim() == p.Second.Value));

    /// <summary>The top-left corner of a list of the given size, left of the
    /// grip and centred on it.</summary>
    public static (float X, float Y) Corner(float gripX, float gripY, float width, float height)
        => (gripX - Gap - width, gripY - height / 2f);

    /// <summary>Whether exactly one object came in between arrival and the lists.</summary>
    public static bool MergeWithPlacement(IReadOnlyCollection<Guid> atArrival, IReadOnlyCollection<Guid> beforeLists)
        => beforeLists.Count(g => !atArrival.Contains(g)) == 1;
}
