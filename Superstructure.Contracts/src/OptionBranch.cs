namespace Superstructure.Contracts;

/// <summary>Where a Grasshopper component's left branches live in the document.</summary>
public static class OptionBranch
{
    /// <summary>Every such branch — a namespace the file never touches otherwise.</summary>
    public const string Prefix = "grasshopper/";

    /// <summary>Enough of the definition for a human to recognize it; the component id decides.</summary>
    const int NamePartLimit = 40;

    /// <summary>
    /// The readable part — decoration only, never identity. Ascii letters and digits kept (case
    /// folded), every other run of characters becomes one dash, and the result is clipped on a
    /// dash boundary so it never ends mid-word.
    /// </summary>
    public static string NamePart(string? definition)
    {
        var chars = new List<char>();
        var pendingDash = false;
        foreach (var ch in definition ?? "")
        {
            var isLower = ch is >= 'a' and <= 'z';
            var isUpper = ch is >= 'A' and <= 'Z';
            var isDigit = ch is >= '0' and <= '9';
            // Leading separators add nothing because no dash is pending while chars is empty;
            // trailing ones are dropped because the pending dash is only written before a
            // following character.
            if (!isLower && !isUpper && !isDigit) { pendingDash = chars.Count > 0; continue; }
            // Counts the pending dash with the character, so clipping never leaves a trailing
            // dash; "Ab Cd" with a limit of 3 yields "ab".
            if (chars.Count + (pendingDash ? 2 : 1) > NamePartLimit) break;
            if (pendingDash) { chars.Add('-'); pendingDash = false; }
            chars.Add(isUpper ? (char)(ch - 'A' + 'a') : ch);
        }
        return chars.Count > 0 ? new string(chars.ToArray()) : "untitled";
    }

    /// <summary>The path with whitespace and its braces dropped — `{0;1}` reads as `0;1` — or `0` when there is none.</summary>
    public static string PathText(string? path)
    {
        // Only the outer braces are stripped: " {0;1} " becomes "0;1".
        var text = (path ?? "").Trim().TrimStart('{').TrimEnd('}').Trim();
        return text.Length > 0 ? text : "0";
    }

    /// <summary>The first eight hyphen-free lowercase characters of the component's guid.</summary>
    public static string Component8(Guid component) => component.ToString("N")[..8];

    /// <summary>
    /// The stored name: <c>grasshopper/&lt;NamePart&gt;/&lt;eight&gt;/&lt;path&gt;</c>. Three of
    /// its four parts matter for deletion; only component and path decide branch equality.
    /// </summary>
    public static string For(string? definition, Guid component, string? path)
        => $"{Prefix}{NamePart(definition)}/{Component8(component)}/{PathText(path)}";

    /// <summary>Is this branch one the Grasshopper component owns — prefix plus eight matching id characters?</summary>
    public static bool BelongsTo(string branch, Guid component)
    {
        var parts = branch.Split('/');
        // The rebuilt first part must equal Prefix exactly, and parts[2] is the eight id
        // characters; the readable part in parts[1] is ignored, so renaming a definition keeps
        // ownership.
        return parts.Length >= 4 && parts[0] + "/" == Prefix && parts[2] == Component8(component);
    }
}
