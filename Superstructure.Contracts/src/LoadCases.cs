/*
 * Describes, as field tables, how load cases and combinations are read and edited. Each
 * PassThrough pairs a factory for a starting spec with fields whose getter reports a value and
 * whose setter returns an edited copy of the record through `with`, throwing FieldException on
 * input it cannot use. CombinationObject adds checks that cases are present and that factors match
 * them one for one. LoadFields holds builders for the case, point, member, vector and details
 * fields that load tables share, each typed only by the get and set delegates it is given.
 */
namespace Superstructure.Contracts;

/// <summary>What the provider takes a load case to look like.</summary>
public static class LoadCaseObject
{
    /// <summary>
    /// Every setter takes the record built so far and returns a new one, so the factory's record is
    /// what the first applied field starts from, and a field never applied keeps the factory's
    /// value.
    /// </summary>
    public static readonly PassThrough<LoadCaseSpec> Table = new PassThrough<LoadCaseSpec>(
        "Load case", Nicknames.Of("Load case"),
        "Create or edit a load case: name, kind, imposed category and self-weight factor.",
        () => new LoadCaseSpec("", "Imposed", LoadCaseKind.Imposed),
        new PassField<LoadCaseSpec>("Name", "N",
            "Name of the case. Default: \"Imposed\"", FieldKind.Text,
            c => (object)c.Name,
            (c, v) =>
            {
                // Blanks are trimmed first, so input made only of spaces counts as no name and is
                // refused rather than stored as a name.
                var name = FieldValues.Text(v).Trim();
                return name?.Length > 0
                    ? c with { Name = name }
                    : throw new FieldException("a case needs a name.");
            }),
        new PassField<LoadCaseSpec>("Kind", "K",
            "Kind of action, which the EN 1990 combinations follow. Default: Imposed",
            FieldKind.Choice,
            c => (object)Choices.LoadCaseKind.NameOf(c.Kind),
            (c, v) => Choices.LoadCaseKind.Parse(FieldValues.Text(v)) is { } kind
                    ? c with { Kind = kind }
                    : throw new FieldException($"\"{v}\" is not one of {Choices.LoadCaseKind.Describe()}."))
        { Choices = Choices.LoadCaseKind.Names },
        new PassField<LoadCaseSpec>("Imposed category", "IC",
            "Category of an imposed case (EN 1991-1-1 Table 6.1), which"
            + " sets its ψ factors. Default: None", FieldKind.Choice,
            c => (object?)(c.Category is ImposedCategory.None ? null : Choices.ImposedCategory.NameOf(c.Category)),
            (c, v) =>
            {
                // An unrecognised category is refused with the list of accepted names; the getter
                // reports None as null, so a case without a category shows no value instead of the
                // word None.
                var category = Choices.ImposedCategory.Parse(FieldValues.Text(v));
                return category is { } known
                    ? c with { Category = known }
                    : throw new FieldException(
                        $"\"{v}\" is not one of {Choices.ImposedCategory.Describe()}.");
            })
        { Choices = Choices.ImposedCategory.Names },
        new PassField<LoadCaseSpec>("Self-weight factor", "SW",
            "Factor on the structure's own weight in the case. Default: 1 on a"
            + " self-weight case, 0 on any other", FieldKind.Number,
            c => (object?)c.SelfWeight, (c, v) => c with { SelfWeightFactor = FieldValues.Number(v) }))
    {
        // WithKey returns a copy with only Key replaced, leaving every other property as it was.
        KeyKind = "case",
        WithKey = (c, key) => c with { Key = key },
    };
}

/// <summary>What the provider takes a combination to look like.</summary>
public static class CombinationObject
{
    /// <summary>
    /// The starting combination has no cases and no factors, so Complete reports it unfinished
    /// until Cases are given. The Cases and Factors setters pass their input through Items, so one
    /// value and a list both work; a string counts as one item rather than a sequence of
    /// characters, and any value that is not a collection is wrapped as a single-element list. A
    /// blank Name or Nickname is stored as null, and the Name getter reports DisplayName instead.
    /// </summary>
    public static readonly PassThrough<CombinationSpec> Table = new PassThrough<CombinationSpec>(
        "Combination", Nicknames.Of("Combination"),
        "Create or edit a load combination of cases and factors.",
        () => new CombinationSpec("", default, CombinationKind.Uls,
            Array.Empty<LoadCaseSpec>(), Array.Empty<double>()),
        new PassField<CombinationSpec>("Name", "N",
            "Name of the combination. Default: its terms, such as \"1.35 DL + 1.5 Live\"",
            FieldKind.Text,
            c => (object?)c.DisplayName,
            (c, v) => c with { Name = FieldValues.Text(v).Trim() is { Length: > 0 } name ? name : null }),
        new PassField<CombinationSpec>("Kind", "K", "Design situation. Default: ULS", FieldKind.Choice,
            c => (object)Choices.CombinationKind.NameOf(c.Kind),
            (c, v) => Choices.CombinationKind.Parse(FieldValues.Text(v)) is { } kind
                    ? c with { Kind = kind }
                    : throw new FieldException($"\"{v}\" is not one of {Choices.CombinationKind.Describe()}."))
        { Choices = Choices.CombinationKind.Names },
        new PassField<CombinationSpec>("Cases", Nicknames.Of("Load case"),
            "Load cases, or their names. Required", FieldKind.Object,
            c => c.Cases,
            (c, v) => c with { Cases = Items(v).Select(LoadCases.Of).ToList() })
        { List = true },
        new PassField<CombinationSpec>("Factors", "F",
            "One factor per case, in the same order. Required", FieldKind.Number,
            c => c.Factors,
            (c, v) => c with { Factors = Items(v).Select(FieldValues.Number).ToList() }) { List = true },
        new PassField<CombinationSpec>("Nickname", "Nn",
            "Short label for the governing action, such as \"Leading wind +X\"."
            + " Default: none", FieldKind.Text,
            c => (object?)c.Nickname,
            (c, v) => c with { Nickname = FieldValues.Text(v).Trim() is { Length: > 0 } nickname ? nickname : null }),
        new PassField<CombinationSpec>("Generated", "G",
            "True when the app generated it from EN 1990", FieldKind.Boolean,
            c => (object)c.Generated, (c, _) => c) { OutputOnly = true })
    {
        // Complete asks only for Cases; Invalid then compares the counts, so two cases with three
        // factors gives "(2 cases, 3 factors)". Each delegate returns null when its check passes.
        Complete = c => c.Cases.Count == 0 ? "A combination needs Cases." : null,
        Invalid = c => c.Cases.Count == c.Factors.Count
            ? null
            : $"A combination needs one factor per case ({c.Cases.Count} cases, {c.Factors.Count} factors).",
        KeyKind = "combination",
        WithKey = (c, key) => c with { Key = key },
    };

    /// <summary>Whatever came in: one of something, or a list of them.</summary>
    private static IEnumerable<object> Items(object? v) =>
        v is System.Collections.IEnumerable many and not string ? many.Cast<object>() : new[] { v! };
}

/// <summary>The load fields the point and line loads share, and what they want to say.</summary>
internal static class LoadFields
{
    /// <summary>
    /// Each builder makes the same field for any load record T; the caller supplies how to read the
    /// value from T and how to return a copy of T with it replaced, so each load table reuses one
    /// field definition. The Case setter turns whatever it receives into a case through
    /// LoadCases.Of before storing it.
    /// </summary>
    public static PassField<T> Case<T>(Func<T, LoadCaseSpec> get, Func<T, LoadCaseSpec, T> set) where T : class =>
        new PassField<T>("Case", Nicknames.Of("Load case"),
            "Load case, or a name for an imposed case of that name. Default: \"Imposed\"",
            FieldKind.Object,
            p => get(p),
            (p, v) => set(p, LoadCases.Of(v)));

    /// <summary>
    /// The setter accepts only a Vec3d; anything else, null included, throws with the offending
    /// value in the message. The what argument only fills in the description text.
    /// </summary>
    public static PassField<T> Point<T>(string what, Func<T, Vec3d?> get, Func<T, Vec3d, T> set)
        where T : class =>
        new PassField<T>("Point or node", "Pt",
            $"Point or node where the {what} acts. Required", FieldKind.Point,
            p => (object?)get(p),
            (p, v) => set(p, v is Vec3d at ? at : throw new FieldException($"\"{v}\" is not a point or a node.")));

    public static PassField<T> LineMember<T>(string what, Func<T, MemberSpec> get, Func<T, MemberSpec, T> set)
        where T : class =>
        new PassField<T>("Line member", Nicknames.Of("Line member"),
            "Line member the load acts on. Required", FieldKind.Object,
            p => get(p),
            (p, v) => v switch
            {
                // The arms are tried in order: a MemberSpec is stored, while a SurfaceSpec gets
                // its own message pointing to the Area load, so a wrong kind of member is told
                // apart from input that is not a member at all.
                MemberSpec member => set(p, member),
                SurfaceSpec => throw new FieldException($"a surface member takes an Area load, not {what}."),
                _ => throw new FieldException($"\"{v}\" is not a line member.")
            });

    /// <summary>
    /// Unit tags the field with the quantity its vector carries, for example Force or Moment in the
    /// point load table; the setter refuses any value that is not a Vec3d.
    /// </summary>
    public static PassField<T> Vector<T>(string name, string nickname, string description,
        Quantity unit, Func<T, Vec3d> get, Func<T, Vec3d, T> set) where T : class =>
        new PassField<T>(name, nickname, description, FieldKind.Vector,
            p => (object?)get(p),
            (p, v) => v is Vec3d vector ? set(p, vector) : throw new FieldException($"\"{v}\" is not a vector."))
        { Unit = unit };

    /// <summary>
    /// The getter derives the details from the load itself through LoadDetails.Of, and the setter
    /// hands accepted details to apply, which decides how they change the load.
    /// </summary>
    public static PassField<T> Details<T>(Func<T, LoadDetails, T> apply) where T : class =>
        new PassField<T>("Load details", Nicknames.Of("Load details"),
            "Varying or partial load, axes, moments, offset and pattern, from Load details. Default: none",
            FieldKind.Object,
            p => (object?)LoadDetails.Of(p),
            (p, v) => v is LoadDetails details
                ? apply(p, details)
                : throw new FieldException($"a {v!.GetType().Name} is not Load details."));

    public static void Lacks(List<string> problems, bool given, string what)
    {
        if (given) problems.Add(what);
    }

    /// <summary>
    /// True when the details cover only part of the run: Start 0.2 with End null gives true, while
    /// Start null or 0 with End null or 1 gives false.
    /// </summary>
    public static bool Range(LoadDetails d) => d.Start is not (null or 0) || d.End is not (null or 1);
}
