/*
 * Maps the app's things to the short nicknames they are shown by, and pads ribbon group names with
 * leading spaces. Nicknames.Of looks a name up in one ordered table. Ribbon.Group finds a group in
 * the ordered Groups list and pads it by counting the out-of-order neighbours from it to the end.
 */
using System.Collections.Generic;

namespace Superstructure.Contracts;

public static class Nicknames
{
    public const string SuperstructureModel = "Superstructure Model";
    public const string Ssm = "SSM";
    public const string Settings = "Set";
    public const string Properties = "Ppt";
    public const string Modelling = "Mod";
    public const string Members = "Mem";
    public const string Loads = "Ld";

    /// <summary>Each thing's name and the short nickname it is shown by.</summary>
    public static readonly IReadOnlyList<(string Name, string Label)> Table =
    [
        ("Superstructure Model", "SSM"),
        ("Settings", "Set"),
        ("Properties", "Ppt"),
        ("Modelling", "Mod"),
        ("Members", "Mem"),
        ("Loads", "Ld"),
        ("Scenario", "Sce"),
        ("File", "F"),
        ("Unit", "U"),
        ("Revision(s)", "Rev"),
        ("Option(s)", "Opt"),
        ("Collaborators", "Col"),
        ("Mark", "Mk"),
        ("Offset", "Off"),
        ("Material", "Mat"),
        ("Material properties", "MP"),
        ("Profile", "Pf"),
        ("Line section", "LS"),
        ("Surface section", "SS"),
        ("Section details", "SD"),
        ("Member details", "MD"),
        ("Restraint/release", "Re"),
        ("Line member", "L"),
        ("Surface member", "S"),
        ("Category", "Cat"),
        ("Label", "Lb"),
        ("Type", "T"),
        ("Rotation", "β"),
        ("Support", "Sp"),
        ("Grid series", "GS"),
        ("Gridline", "GL"),
        ("Framing", "Fr"),
        ("Framing details", "FD"),
        ("Block", "Bl"),
        ("Mass", "Ms"),
        ("Mass details", "MsD"),
        ("Void cutter", "VC"),
        ("Node", "N"),
        ("Load case", "LC"),
        ("Combination", "Cb"),
        ("Load", "Ld"),
        ("Load details", "LD"),
        ("Result case", "Ca"),
        ("Tag", "Tg"),
    ];

    /// <summary>
    /// Walks the table in order and returns the first label whose name matches exactly and
    /// case-sensitively, so "Mass details" gives "MsD". Any name not in the table, including one
    /// that differs only in case, throws ArgumentException.
    /// </summary>
    public static string Of(string thing)
    {
        foreach (var (name, label) in Table)
        {
            if (name == thing)
            {
                return label;
            }
        }

        throw new System.ArgumentException($"\"{thing}\" has no nickname in the spec's table.");
    }
}

public static class Ribbon
{
    /// <summary>
    /// A ribbon group's name, led by one space for each pair of neighbouring groups, from it on,
    /// that stand out of ordinal order.
    /// </summary>
    public static string Group(string name)
    {
        // k ends as the index of the last match. The group names are distinct, so that is the only
        // match.
        var k = -1;
        for (var i = 0; i < Groups.Count; i++)
        {
            if (Groups[i] == name) k = i;
        }

        if (k < 0) throw new System.ArgumentException($"\"{name}\" is not a ribbon group.");

        var extra = 0;
        // Looks at each neighbouring pair from the group itself to the end of the list and counts
        // the pairs whose first name sorts ordinally after the second. For Model (k = 0) these are
        // Properties>Modelling, Modelling>Members, Members>Loads and Results>Display, so Model
        // gets four spaces; Results gets one and Params none.
        for (var j = Groups.Count - 1; j > k; j--)
        {
            if (System.String.CompareOrdinal(Groups[j - 1], Groups[j]) > 0) extra++;
        }

        return new string(' ', extra) + name;
    }

    /// <summary>
    /// Group reads neighbours from this sequence, so reordering it or inserting a group changes the
    /// padding of every group at or before the change.
    /// </summary>
    public static readonly IReadOnlyList<string> Groups =
        ["Model", "Profiles", "Properties", "Modelling", "Members", "Loads", "Results", "Display", "Params"];
}
