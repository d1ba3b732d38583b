using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>Reads the objects and choices the tag and filter components take from their inputs.</summary>
internal static class DisplayInput
{
    /// <summary>The plain part of a goo: its point in metres, its vector, its number, its text; otherwise its value. Nothing for no goo.</summary>
    public static object? Plain(IGH_Goo? goo, double scale) => goo switch
    {
        null => null,
        GH_Point p => new TagPoint(RhinoGeometry.ToMetres(p.Value, scale)),
        GH_Vector v => new Vec3d(v.Value.X, v.Value.Y, v.Value.Z),
        GH_Number n => n.Value,
        GH_Integer i => i.Value,
        GH_Boolean b => b.Value,
        GH_String s => s.Value,
        GH_ObjectWrapper o => o.Value,
        _ => goo.ScriptVariable(),
    };

    /// <summary>Every member and node of a version's rows, in order.</summary>
    public static IEnumerable<IGH_Goo> MembersAndNodes(VersionElements rows)
        => [.. rows.LineMembers.Select(m => (IGH_Goo)new LineMemberGoo(m)),
            .. rows.SurfaceMembers.Select(s => (IGH_Goo)new SurfaceMemberGoo(s)),
            .. rows.Nodes.Select(n => (IGH_Goo)new NodeGoo(n))];

    /// <summary>A version's rows, read through the app.</summary>
    public static VersionElements? Rows(GH_Component c, ModelVersion version) => AppWait.Rows(c, version);
    /// <summary>An input's entries, the options of the choice it offers: any of those words, read as <typeparamref name="T"/>. Unrecognised words are reported and left out.</summary>
    public static List<T> Choices<T>(GH_Component c, IGH_DataAccess da, int index, Choice<T> choice) where T : struct, Enum
    {
        // The input is optional, so an empty list means no restriction and the result is empty.
        var words = new List<string>();
        da.GetDataList(index, words);
        var chosen = new List<T>();
        foreach (var word in words)
        {
            // Blank entries are skipped without a warning, so an empty text wire does not raise
            // one.
            if (string.IsNullOrWhiteSpace(word)) continue;
            // Each word is parsed alone; one bad word warns and the rest still count.
            if (choice.Parse(word) is { } value) chosen.Add(value);
            else c.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{c.Params.Input[index].Name}: \"{word}\" is not one of {choice.Describe()}.");
        }
        return chosen;
    }

    /// <summary>An input that offers a choice's words, with their list.</summary>
    public static ChoiceParam ChoiceList<T>(string name, string nickname, string what, Choice<T> choice) where T : struct, Enum
        => new(choice.Names)
        {
            Name = name,
            NickName = nickname,
            Description = $"{what}. Default: any. Options: {string.Join(", ", choice.Names)}.",
            Access = GH_ParamAccess.list,
            Optional = true,
        };

    /// <summary>An input's entries, as spec objects where they are objects and as names where they are text, so the engine resolves each one; the rest are left out. Order is kept.</summary>
    public static List<object> ObjectsOrNames<T>(IGH_DataAccess da, int index) where T : class
    {
        // Entries that are neither a spec of this type nor text that reads as a name are dropped
        // silently.
        var goos = new List<IGH_Goo>();
        da.GetDataList(index, goos);
        var objects = new List<object>();
        foreach (var goo in goos)
        {
            if (goo is null) continue;
            // A typed spec goes through as the object itself, so the engine can match it without a
            // name lookup.
            if (Casts.Spec<T>(goo) is { } typed)
            {
                objects.Add(typed);
                continue;
            }
            // Names are trimmed and blank ones dropped, so " S1 " and "S1" resolve alike.
            if (GH_Convert.ToString(goo, out string? text, GH_Conversion.Both) && !string.IsNullOrWhiteSpace(text)) objects.Add(text.Trim());
        }
        return objects;
    }
}
