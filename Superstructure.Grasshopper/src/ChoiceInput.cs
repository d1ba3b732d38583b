using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>Text input for a named choice.</summary>
static class ChoiceInput
{
    /// <summary>Text parameter whose default is the named choice.</summary>
    public static ChoiceParam Make<T>(string name, string nickname, string what, Choice<T> choice,
        T? initial) where T : struct, Enum
    {
        ChoiceParam p = new(choice.Names)
        {
            Name = name, NickName = nickname, Access = GH_ParamAccess.item,
            Description = $"{what}.{(initial is { } d ? $" Default: {choice.NameOf(d)}." : "")}" +
                $" Options: {string.Join(", ", choice.Names)}."
        };
        // A default makes the input required; without one it is optional and Read returns null.
        if (initial is { } v) p.SetPersistentData(new GH_String(choice.NameOf(v)));
        else p.Optional = true;
        return p;
    }

    /// <summary>The chosen name, or null when empty. A name not on the list goes on the canvas.</summary>
    /// <remarks>The name is carried as given: matching is the shell's, so every binding agrees.</remarks>
    public static T? Read<T>(GH_Component c, IGH_DataAccess da, int index, Choice<T> choice)
        where T : struct, Enum
    {
        string s = null;
        // Nothing wired or typed yields null, and no warning.
        if (!da.GetData(index, ref s) || s is null) return null;
        T? chosen = choice.Parse(s);
        // An unknown name is still returned as null, but with a warning naming the input and the
        // valid choices.
        if (chosen is null)
            c.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                $"{c.Params.Input[index].Name}: \"{s}\" is not one of {choice.Describe()}.");
        return chosen;
    }
}
