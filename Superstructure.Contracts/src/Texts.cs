using System;

namespace Superstructure.Contracts;

public static class Texts
{
    /// <summary>Sentence case: a capital at the start, the rest as they are.</summary>
    public static string Sentence(string text)
    {
        // Leaves the text unchanged when it is empty or its first character is not lowercase.
        if (text.Length == 0 || !char.IsLower(text[0])) return text;

        var first = char.ToUpperInvariant(text[0]);
        return first + text[1..];
    }
}
