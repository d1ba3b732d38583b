namespace Superstructure.Contracts;

/// <summary>
/// What is asked of a revision: a version by name, or a number of changes back. Text is a name;
/// Steps is changes back, zero the version itself.
/// </summary>
public sealed record RevisionAsk(string? Text, uint? Steps)
{
    /// <summary>"12 back" where Steps is given, else Text; the empty string when there is neither.</summary>
    public override string ToString() => Steps is uint steps ? $"{steps:g} back" : Text ?? "";

    /// <summary>
    /// Parses what is handed over for a revision: nothing (zero back), a revision, a whole number of changes back,
    /// text holding one, a version followed by a name, or a name. Where it does not parse, error says why and null is returned.
    /// </summary>
    public static RevisionAsk? Parse(object? value, out string? error)
    {
        // Error is cleared first so every successful return leaves it null, since the Back and
        // Fail helpers set it only on their own paths.
        error = null;
        switch (value)
        {
            case null:
                return new RevisionAsk(null, 0);
            // A revision handed over is asked for by its name, never by steps.
            case Revision asked:
                return new RevisionAsk(asked.Name, null);
            case int int32:
                return Back(int32, out error);
            case long int64:
                return Back(int64, out error);
            // A double within 1e-9 of a whole number is taken as that number, so 3.0000000001
            // means 3 back and 2.5 is refused.
            case double given when Math.Abs(given - Math.Round(given)) > 1e-9:
                error = $"{given} is not a whole number of changes back";
                return null;
            case double given:
                return Back((long)Math.Round(given), out error);
        }
        // Anything else, such as a string or a boxed short, is read through its text.
        var text = (value.ToString() ?? "").Trim();
        if (text.Length == 0)
            return Parse(null, out error); // no revision at all.
        // Digits only, so a leading sign or "+3" falls through to be treated as a name; a run too
        // long for long is refused.
        if (text.All(char.IsAsciiDigit))
            return long.TryParse(text, out var number)
                ? Back(number, out error)
                : Fail($"{text} is too many changes back", out error);
        // "v1.1 Tower" asks for the name "Tower"; the version word is dropped only where a name
        // follows it.
        var space = text.IndexOf(' ');
        if (space > 0 && IsVersion(text[..space]) && text[(space + 1)..].Trim().Length > 0)
            return new RevisionAsk(text[(space + 1)..].Trim(), null);
        return new RevisionAsk(text, null); // a name, or a formula — unknown until the file is read.
    }

    static RevisionAsk? Back(long n, out string? error)
    {
        error = null;
        if (n < 0)
            return Fail($"{n}: changes back cannot be negative", out error);
        // Steps is a uint, so 4294967296 and above cannot be held.
        if (n > uint.MaxValue)
            return Fail($"{n} is too many changes back", out error);
        return new RevisionAsk(null, (uint)n);
    }

    /// <summary>Sets error to why and answers null.</summary>
    static RevisionAsk? Fail(string why, out string? error)
    {
        error = why;
        return null;
    }

    /// <summary>A version such as v1.1 or v1.1.53: a v, then two or three dot-separated whole numbers.</summary>
    static bool IsVersion(string s)
    {
        // "v" alone or a name not starting with v is not a version; "v1" fails on needing two or
        // three parts.
        if (s.Length < 2 || (s[0] is not ('v' or 'V')))
            return false;
        var parts = s[1..].Split('.');
        return parts.Length is >= 2 and <= 3 && parts.All(p => p.Length > 0 && p.All(char.IsAsciiDigit));
    }
}
