using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Superstructure.Contracts;

// Choice parameters: a text parameter whose presets are the choices.
namespace Superstructure.Grasshopper2.Components;

internal static class ChoicePresets
{
    // Set the presets to the names.  Writing the same names the presets
    // already hold is not a change.
    public static void Set(TextParameter p, IReadOnlyList<string> names) => Set(p.Presets, names);

    public static void Set(Presets<string> presets, IReadOnlyList<string> names)
    {
        // Comparing first leaves unchanged presets alone, since this runs after every solve.
        if (presets.Names.SequenceEqual(names)) return;
        presets.Clear();
        // Each name is its own value, with an empty description.
        foreach (var name in names) presets.Add(name, "", name);
    }

    // Presets with a description and a value each.
    public static void Set(TextParameter p, IReadOnlyList<(string, string, string)> presets)
    {
        // Only the names are compared, so a change to just a description or value is not applied.
        if (p.Presets.Names.SequenceEqual(presets.Select(x => x.Item1))) return;
        p.Presets.Clear();
        foreach (var (name, description, value) in presets)
            p.Presets.Add(name, description, value);
    }
}
