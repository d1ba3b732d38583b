using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Superstructure.Contracts;

/// <summary>A Choice field's options: each with its name, its value and any further words it answers to.</summary>
public sealed class Choice<T> where T : struct, Enum
{
    /// <summary>
    /// The order of the options is significant: an option's index is the number that Parse accepts.
    /// </summary>
    private readonly (string Name, T Value, string[] Words)[] _options;

    public Choice(params (string Name, T Value, string[] Words)[] options) => _options = options;

    /// <summary>Names shown as declared; by default a name is shown with its first letter as a capital.</summary>
    public bool AsWritten { get; init; }

    /// <summary>
    /// An empty name is returned as it is, which avoids indexing past its end.
    /// </summary>
    private string Alone(string name) => AsWritten || name.Length == 0 ? name : char.ToUpperInvariant(name[0]) + name[1..];

    /// <summary>How the options are shown, for a note saying a value alone.</summary>
    public IReadOnlyList<string> Names => _options.Select(o => Alone(o.Name)).ToList();

    /// <summary>How the options read in a sentence: "a", "a or b", "a, b or c".</summary>
    public string Describe()
    {
        var shown = _options.Select(o => o.Name).ToList();
        string those = shown.Count == 1 ? shown[0] : string.Join(", ", shown.Take(shown.Count - 1)) + " or " + shown[^1];
        // The number range shown matches Parse: 0 up to one less than the count of options.
        return $"{those} (or their number, 0 to {shown.Count - 1})";
    }

    /// <summary>The shown form of a stored value.</summary>
    public string NameOf(T value) => Alone(Plain(value));

    /// <summary>A stored value's own name, as declared, without the capital a shown name may take.</summary>
    public string Plain(T value) => _options.FirstOrDefault(o => EqualityComparer<T>.Default.Equals(o.Value, value)).Name ?? value.ToString()!;

    /// <summary>A prompt: what is asked, the default if there is one, and the options.</summary>
    public string InputText(string what, T? initial) => $"{what}.{(initial is { } i ? " Default: " + NameOf(i) + "." : "")} Options: {string.Join(", ", Names)}.";

    /// <summary>A value from a write, null when it names none; an option's name or number, by the value's own list, any case, surrounding quotes and spaces trimmed.</summary>
    public T? Parse(string? text)
    {
        string trimmed = (text ?? "").Trim().Trim('"');
        // A whole number is always read as an index, never as a name; one out of range gives null
        // rather than falling through to the names.
        if (int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
            return number >= 0 && number < _options.Length ? _options[number].Value : null;
        string key = Normalise(trimmed);
        // Text that is empty or only separators names nothing.
        if (key.Length == 0) return null;
        foreach (var (name, value, words) in _options)
            if (Same(key, name) || words.Any(w => Same(key, w))) return value;
        return null;
    }

    /// <summary>Equal once case, separators and spacing are set aside; "pin jointed", "pin-jointed" and "pinjointed" are one reading.</summary>
    private static bool Same(string normalised, string candidate)
    {
        string other = Normalise(candidate);
        // The second comparison drops the spaces, so "pin jointed" also matches "pinjointed".
        return normalised == other || normalised.Replace(" ", "") == other.Replace(" ", "");
    }

    /// <summary>
    /// Underscores and hyphens become spaces, and runs of spaces are collapsed; "Pin_Jointed" and
    /// "pin - jointed" both give "pin jointed".
    /// </summary>
    private static string Normalise(string? text) => string.Join(' ', (text ?? "").Trim().Trim('"').ToLowerInvariant().Replace('_', ' ').Replace('-', ' ').Split(' ', StringSplitOptions.RemoveEmptyEntries));
}
