/*
 * Holds a fixed table that maps each ribbon group and entry name to a section index and a button
 * size, and looks entries up by group and name. The table is built once, when All is first read.
 * Build fills it in listing order through two local helpers that differ only in the Large flag. Of
 * scans the table linearly, and SortKey gives a lower-case key for ordering names.
 */
namespace Superstructure.Contracts;

/// <summary>
/// Where each parameter sits on the ribbon — its group, its section inside that group
/// and whether it occupies a small button or a large one.
/// </summary>
public static class RibbonPlaces
{
    /// Each tuple carries a ribbon group, the name of a parameter or button and its place.
    public static IReadOnlyList<(string Group, string Name, RibbonPlace Place)> All { get; } = Build();

    /// <summary>
    /// Looks up the place for a group and name pair. Both are needed because one name can sit in
    /// several groups, such as "Block" in both Modelling and Params.
    /// </summary>
    public static RibbonPlace Of(string group, string name)
    {
        foreach (var (g, n, place) in All)
        {
            // String == is ordinal and case-sensitive, so "model" does not match "Model". The
            // first matching tuple in listing order wins.
            if (g == group && n == name) return place;
        }

        // Reaching here means no tuple matched, so an entry without a place fails loudly instead
        // of getting a default place.
        throw new ArgumentException($"\"{name}\" has no place in the {group} group of the ribbon.");
    }

    /// <summary>Ordering is case-insensitive so the ribbon does not move between letter cases.</summary>
    public static string SortKey(string name) => name.ToLowerInvariant();

    private static List<(string, string, RibbonPlace)> Build()
    {
        var all = new List<(string, string, RibbonPlace)>();
        // Both helpers append to the captured list, so the entries keep the order of the calls
        // below.
        void Small(string g, int s, string[] names) => all.AddRange(
            names.Select(n => (g, n, new RibbonPlace(s))));
        void Large(string g, int s, string[] names) => all.AddRange(
            names.Select(n => (g, n, new RibbonPlace(s, Large: true))));

        Small("Model", 0, ["Model", "Save model"]);
        Large("Model", 1, ["Model settings"]);
        Small("Model", 2, ["Get loads", "Get members", "Get modelling", "Get properties"]);
        Large("Model", 3, ["Get option", "Get revision", "Version info"]);
        Small("Profiles", 0, ["Catalogue", "Circle", "I", "Rectangle"]);
        Large("Profiles", 1,
        [
            "Angle", "C", "Channel", "CHS", "Cruciform", "Custom I", "Double angle",
            "Double channel", "Ellipse", "Elliptical hollow", "From curve", "RHS",
            "Rounded rectangle", "Rounded RHS", "Tee", "Trapezoid", "Z",
        ]);
        Small("Properties", 0, ["Concrete", "Steel", "Timber"]);
        // A section can hold both small and large entries. Properties section 0 has three small
        // buttons and this one large one.
        Large("Properties", 0, ["Material properties"]);
        Small("Properties", 1, ["Line section", "Surface section"]);
        Large("Properties", 1, ["Section details", "Section properties"]);
        Large("Modelling", 0, ["Grid series", "Gridline"]);
        Small("Modelling", 1, ["Block", "Framing", "Mass", "Void cutter"]);
        Large("Modelling", 1, ["Framing details", "Mass details"]);
        Small("Members", 0, ["Edge support", "Support"]);
        Large("Members", 0, ["Elastic foundation", "Node"]);
        Large("Members", 1, ["Restraint/release"]);
        Small("Members", 2, ["Line member", "Member details", "Surface member"]);
        Small("Loads", 0, ["Combination", "Load case"]);
        Small("Loads", 1, ["Area load", "Gravity", "Line load", "Point load"]);
        Large("Loads", 1, ["Load details", "Member point load", "Settlement"]);
        Large("Results", 0, ["Case", "Result combination"]);
        Small("Results", 1, ["Deflections", "Deformed shape"]);
        Small("Results", 2, ["Reactions", "Reactions values"]);
        Small("Results", 3, ["Diagram", "Line contour", "Member forces", "Member formulas"]);
        Small("Results", 4, ["Contour", "Surface forces"]);
        Small("Results", 5, ["Analysis mesh", "Result values"]);
        Large("Results", 5, ["Isolines"]);
        Small("Display", 0, ["Cross-sections", "Filter", "Tag"]);
        // These names come from the built-in colour schemes, read once when the table is built, so
        // this section follows that list.
        Large("Display", 1, [.. ColourSchemes.Builtin.Select(SchemeGradients.Name)]);
        Small("Params", 0, ["Loads", "Members", "Modelling", "Properties", "Settings", "Superstructure Model"]);
        Small("Params", 1, ["Material", "Profile", "Section", "Section details"]);
        Small("Params", 2, ["Block", "Framing", "Framing details", "Grid series", "Gridline", "Mass", "Mass details", "Void cutter"]);
        Small("Params", 3, ["Line member", "Member details", "Node", "Restraint/release", "Support", "Surface member"]);
        Small("Params", 4, ["Combination", "Load", "Load case", "Load details"]);
        Small("Params", 5, ["Result"]);
        // The list is exposed through All as a read-only list of places.
        return all;
    }
}

/// <summary>A ribbon section, and whether the entry takes a large button.</summary>
public readonly record struct RibbonPlace(int Section, bool Large = false);
