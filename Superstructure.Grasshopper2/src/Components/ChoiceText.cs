using System;
using Superstructure.Contracts;
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;

namespace Superstructure.Grasshopper2.Components;

// A text input offering the names of a choice, set to an initial one.
internal static class ChoiceText
{
    public static void Add<T>(InputAdder inputs, ParamText t, Choice<T> choice, T initial) where T : struct, Enum
    {
        TextParameter chip = inputs.AddText(t.Name, t.Nickname, t.Text, requirement: Requirement.Optional);
        // The initial name is preset as the parameter's value, so a fresh component already shows
        // a valid choice.
        chip.Set(new[] { choice.NameOf(initial) });
        ChoicePresets.Set(chip, choice.Names);
    }

    // The chosen value; the initial one where nothing is given, null with a warning where the text is not a choice.
    public static T? Read<T>(IDataAccess access, int index, string name, Choice<T> choice, T initial) where T : struct, Enum
    {
        // A missing, empty or blank text means the initial value, not a warning.
        if (!access.GetItem(index, out string? text) || string.IsNullOrWhiteSpace(text)) return initial;
        if (choice.Parse(text) is { } value) return value;
        access.AddWarning(name, $"{name}: \"{text}\" is not one of {choice.Describe()}.");
        // Null stops the caller, unlike the initial value, which lets processing go on.
        return null;
    }
}
