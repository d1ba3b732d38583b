using Grasshopper2.UI;
using Shared = Superstructure.Contracts.RibbonPlaces;

namespace Superstructure.Grasshopper2;

/// <summary>
/// A component's place on the Superstructure chapter's ribbon, where Grasshopper 2 files it and
/// its rank, read from Superstructure.Contracts.RibbonPlaces so the Grasshopper 1 side files the
/// same component in the same spot.
/// </summary>
internal static class Places
{
    public static Nomen Nomen(string name, string info, string group, string? twin = null)
    {
        // The twin name lets a component share the ribbon place of a differently named Grasshopper
        // 1 component.
        var place = Shared.Of(group, twin ?? name);
        return new Nomen(name, info, "Superstructure", Contracts.Ribbon.Group(group),
            place.Section,
            place.Large ? (Rank)10 : (Rank)21,
            Shared.SortKey(name));
    }

    /// <summary>A place among the named components' that is kept off the toolbar.</summary>
    public static Nomen Hidden(string name, string info, string group, string twin) =>
        new(name, info, "Superstructure", Contracts.Ribbon.Group(group),
            Shared.Of(group, twin).Section, unchecked((Rank)(-1)), Shared.SortKey(name));
}
