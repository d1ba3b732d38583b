using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// One field of a record: its name, nickname, description and kind, how it is read from
/// the record and how a value is written onto it.
/// </summary>
public sealed class PassField<T> where T : class
{
    /// <summary>
    /// Every field is a name, nickname, description and kind plus a getter and a setter; the setter
    /// returns the record, so a setter may hand back a new instance rather than change the one
    /// given.
    /// </summary>
    public PassField(string name, string nickname, string description, FieldKind kind,
        Func<T, object?> get, Func<T, object?, T> set)
    {
        Name = name;
        Nickname = nickname;
        Description = description;
        Kind = kind;
        Get = get;
        Set = set;
    }

    public string Name { get; }
    public string Nickname { get; }
    public string Description { get; }
    public FieldKind Kind { get; }
    public Quantity Unit { get; init; }  // the kind's base; scaled on the way in and back out
    public bool List { get; init; }
    public object? EmptyItem { get; init; }
    public IReadOnlyList<string> Choices { get; init; } = Array.Empty<string>();
    public Func<IReadOnlyList<string>>? LiveChoices { get; init; }  // read each time the choices are asked for

    /// What the object field is made from, named in the object input's text.
    public string MadeFrom { get; init; } = "";

    public IReadOnlyList<string> ChoicesNow => LiveChoices?.Invoke() ?? Choices;
    public bool Helper { get; init; }
    public bool OutputOnly { get; init; }  // read only, after every input

    // Not a column: describes the object input instead.
    public bool OnObject { get; init; }

    public Func<T, object?> Get { get; }
    public Func<T, object?, T> Set { get; }

    /// <summary>
    /// The column label, with its unit when it has one.
    /// </summary>
    public string DisplayName(SettingsSpec settings) =>
        Unit == Quantity.None ? Name : $"{Name} [{settings.UnitOf(Unit)}]";

    /// Input text: the description with the options appended.
    public string InputText
    {
        get
        {
            var choices = ChoicesNow;
            var text = Description + ".";
            if (Kind == FieldKind.Choice && choices.Count > 0)
                text += " Options: " + string.Join(", ", choices) + ".";
            return text;
        }
    }

    /// Output text: the description cut before its default or requirement.
    public string OutputText
    {
        get
        {
            // Both markers are looked for and the earliest one found wins; with neither, the whole
            // description is kept. For "Width. Default: 2", end is 5 and the text is "Width.".
            var stops = new[] { Description.IndexOf(". Default: ", StringComparison.Ordinal), Description.IndexOf(". Required", StringComparison.Ordinal) };
            var end = stops.Where(i => i >= 0).DefaultIfEmpty(Description.Length).Min();
            return Description[..end] + ".";
        }
    }
}

/// <summary>
/// What a component gets back.
/// </summary>
public sealed record PassResult<T>(
    T? Value,
    IReadOnlyList<object?> Outputs,
    IReadOnlyList<string> Warnings,
    string? Error)
    where T : class
{
    public IReadOnlyList<string> Remarks { get; init; } = Array.Empty<string>();

    // Set when the inputs themselves are at fault.
    public bool Fault { get; init; }
}

/// <summary>
/// A whole component: name, nickname, description -- then the fields, one column each.
/// </summary>
public sealed class PassThrough<T> where T : class
{
    public PassThrough(string name, string nickname, string description, Func<T> create, params PassField<T>[] fields)
    {
        Name = name;
        Nickname = nickname;
        Description = description;
        Create = create;
        Fields = fields;
        // Output-only fields are read after every input is written, so they must form one tail. An
        // order like input, output, input throws here rather than failing later in Solve.
        var outputFrom = Array.FindIndex(fields, f => f.OutputOnly);
        if (outputFrom >= 0 && fields.Skip(outputFrom).Any(f => !f.OutputOnly))
            throw new ArgumentException($"{name}: an output-only field must come after every input field.");
    }

    public string Name { get; }
    public string Nickname { get; }
    public string Description { get; }

    public string? ComponentName { get; init; }
    public string? ComponentNickname { get; init; }

    /// The record a blank field starts from.
    public Func<T> Create { get; }

    /// Applies the settings to the record once its fields are written.
    public Func<T, SettingsSpec, T>? InUnits { get; init; }

    public IReadOnlyList<PassField<T>> Fields { get; }
    public IReadOnlyList<PassField<T>> InputFields => Fields.Where(f => !f.OutputOnly && !f.OnObject).ToList();
    public IReadOnlyList<PassField<T>> OutputFields => Fields.Where(f => !f.OnObject).ToList();

    /// Each field's place among the ports, counted from 1; a field that takes none gets -1.
    /// Object fields never take one, and output-only fields take none among the inputs.
    public int[] Places(bool input)
    {
        // With fields [object, a, b, out], the inputs get [-1, 1, 2, -1] and the outputs get [-1,
        // 1, 2, 3].
        var places = new int[Fields.Count];
        var next = 1;
        for (var i = 0; i < places.Length; i++)
            places[i] = Fields[i].OnObject || (input && Fields[i].OutputOnly) ? -1 : next++;
        return places;
    }

    /// The text of the input that takes the whole object.
    public string ObjectInputText
    {
        get
        {
            var name = Name.ToLowerInvariant();
            var shown = Fields.FirstOrDefault(f => f.OnObject);
            return shown is not null
                ? $"{shown.MadeFrom} to create a {name}, or a {name} to edit." + (shown.Description.Length > 0 ? " " + shown.Description + "." : "")
                : Name + " to edit. Default: new.";
        }
    }

    /// The text of the output that gives the whole object back.
    public string ObjectOutputText => Name + " with the inputs applied.";

    /// An optional clean-up after the fields are written.
    public Func<T, List<string>, T>? Finish { get; init; }

    public Func<T, string?>? Complete { get; init; }                // what is still missing
    public Func<T, string?>? Invalid { get; init; }                 // an error that marks the result a fault
    public Func<IReadOnlyList<object?>, string?>? Remark { get; init; }
    public Func<T, string?>? Note { get; init; }                    // a remark about the finished record

    /// Automatic keys: the kind they are made under, the label they are made of, and how
    /// they are written onto the record.
    public string? KeyKind { get; init; }
    public Func<T, string>? Label { get; init; }                 // the label the key is made of
    public Func<T, string, T>? WithKey { get; init; }            // how the key is written on
    public Func<T, T, T>? Copy { get; init; }                    // the result written onto the record already there

    /// The key made from a label, under the component and the kind of key.
    public static string LabelKey(Guid component, string kind, string label) => ItemKeys.Named(component, kind, label);

    public PassResult<T> Solve(T? current, IReadOnlyList<object?> given, SettingsSpec? units = null, string positionKey = "", Guid component = default, IReadOnlyList<bool>? degrees = null)
    {
        // Angle fields given in degrees are turned into radians on the way in and back on the way out.
        bool InDegrees(int i) => degrees != null && i < degrees.Count && degrees[i] && Fields[i].Kind == FieldKind.Angle;
        // A list is converted item by item into a list of doubles; any other value is read as a
        // single number, so text that is not a number raises a FieldException.
        static object Radians(object value) =>
            value is System.Collections.IEnumerable items and not string
                ? items.Cast<object>().Select(u => (object)Angles.ToRadians(FieldValues.Number(u), true)).ToList()
                : Angles.ToRadians(FieldValues.Number(value), true);
        // Only a double or a sequence of doubles is turned back into degrees; any other value is
        // shown as it stands.
        static object? Shown(object? value, bool inDegrees) =>
            !inDegrees ? value
            : value switch
            {
                double rad => Angles.FromRadians(rad, true),
                IEnumerable<double> rads => rads.Select(r => Angles.FromRadians(r, true)).ToList(),
                _ => value,
            };
        static double Factor(PassField<T> f, SettingsSpec units) =>
            f.Unit == Quantity.None ? 1.0 : units.ToSi(f.Unit);
        // A factor of exactly 1 skips conversion and keeps the value's own type. Otherwise
        // numbers, vectors and numeric text become scaled values; a choice, text or anything else
        // passes through unchanged.
        static object? Scaled(object? value, double factor) =>
            factor == 1.0 ? value
            : value switch
            {
                double d => d * factor,
                int n => n * factor,
                Vec3d v => v * factor,
                string s when double.TryParse(s.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) => d * factor,
                _ => value,
            };
        // There must be one value for each field, output-only and object fields included, so
        // positions line up with Fields.
        if (given.Count != Fields.Count)
            throw new ArgumentException($"{Name} has {Fields.Count} fields; {given.Count} values were given.");
        units ??= SettingsSpec.Default;
        // With no current record, writing starts from a fresh record from Create.
        var record = current ?? Create();
        var warnings = new List<string>();

        foreach (var (field, i) in Fields.Select((f, i) => (f, i)))
        {
            if (field.OutputOnly) continue;
            // A null cell leaves the field as it is on the record.
            if (given[i] is not { } value) continue;
            // Degrees are turned into radians before scaling; Angle fields are expected to have no
            // unit, so their factor is 1 and the radians pass through.
            try { record = field.Set(record, Scaled(InDegrees(i) ? Radians(value) : value, Factor(field, units))); }
            catch (FieldException ex)
            {
                // A faulting error stops at once and gives no record and all-null outputs; other
                // errors become warnings and the loop goes on.
                if (ex.Fault)
                    return new(default, new object?[Fields.Count], warnings, $"{field.Name}: {ex.Message}") { Fault = true };
                warnings.Add($"{field.Name}: {ex.Message}");
                // A setter that fails part way may carry the record it got to, and the later
                // fields are written onto that.
                if (ex.Partial is T partial) record = partial;
            }
        }
        // Settings are applied only after every field is written, then Finish may add warnings to
        // the same list.
        if (InUnits is not null) record = InUnits(record, units);
        if (Finish is not null) record = Finish(record, warnings);
        // When Copy gives a result, it is the record already there with the edit written on, so
        // Keyed treats it as new and gives it a fresh key. Without Copy, the previous record is
        // passed so its key can be kept.
        var copied = current is null ? null : Copy?.Invoke(current, record);
        record = Keyed(copied ?? record, copied is null ? current : null, positionKey, component);

        // Invalid is checked before Complete: an invalid record is a fault, while an incomplete
        // one only gives an error without marking the inputs.
        if (Invalid?.Invoke(record) is { } why) return new(default, new object?[Fields.Count], warnings, why) { Fault = true };

        if (Complete?.Invoke(record) is { } missing)
            return new(default, new object?[Fields.Count], warnings, missing);

        var remarks = new List<string>();
        if (Remark?.Invoke(given) is { } remark) remarks.Add(remark);
        if (Note?.Invoke(record) is { } note) remarks.Add(note);
        // Outputs undo the input scaling by dividing by the same factor and turn angles back to
        // degrees, so they read in the units the user gave.
        return new(record, Fields.Select((f, i) => f.Get(record) is { } shown ? Shown(Scaled(shown, 1.0 / Factor(f, units)), InDegrees(i)) : null).ToList(), warnings, null) { Remarks = remarks };
    }

    /// A new record gets the key of its label, or the position key when it has no label.
    /// An edit keeps the key already written on it unless its label changes; then it gets
    /// the new label's key.
    private T Keyed(T record, T? current, string positionKey, Guid component)
    {
        // Keys are made only when both a writer and a kind are set.
        if (WithKey is null || KeyKind is null) return record;
        var label = Label?.Invoke(record);
        // A new record with no label takes the position key as it stands.
        if (current is null) return WithKey(record, label is not null ? LabelKey(component, KeyKind, label) : positionKey);
        // A label that stays the same, or is taken away, keeps the existing key.
        if (label is not null && label != Label?.Invoke(current)) return WithKey(record, LabelKey(component, KeyKind, label));
        return record;
    }
}
