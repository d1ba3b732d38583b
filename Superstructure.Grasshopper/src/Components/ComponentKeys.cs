using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>How a component's outputs are told apart.</summary>
internal static class ComponentKeys
{
    /// <summary>The key for an output: its name where one is given, otherwise its place among the outputs of its component and where it is wired.</summary>
    public static string For(GH_Component c, IGH_DataAccess da, int output, string kind, string? name = null)
    {
        // The component's id is traced through owning documents, so copies inside clusters get
        // distinct keys.
        var component = Id(c);
        // A blank name falls back to a position key built from output index, target path and
        // index, so unnamed outputs stay apart per branch and item.
        return string.IsNullOrWhiteSpace(name)
            ? ItemKeys.Position(component, output, da.ParameterTargetPath(output).ToString(), da.ParameterTargetIndex(output), kind)
            : ItemKeys.Named(component, kind, name);
    }

    /// <summary>The identity of an object, traced through the documents that own it.</summary>
    public static Guid Id(IGH_DocumentObject o) => InstancePath.Of(o, x => x.InstanceGuid,
        x => x.OnPingDocument()?.Owner as IGH_DocumentObject);

    /// <summary>The object inside a goo, or the goo itself where its value is a specification.</summary>
    public static T? Spec<T>(IGH_Goo? goo) where T : class => Casts.Spec<T>(goo);

    /// <summary>A name as it reads, or nothing where none is given.</summary>
    public static string? Name(string? name) => string.IsNullOrWhiteSpace(name) ? null : name.Trim();

    /// <summary>A goo as the text it holds, or as it prints where it holds none.</summary>
    public static string? Text(IGH_Goo? goo) => goo is GH_String s ? s.Value : goo?.ToString();
}
