namespace Superstructure.Contracts;

/// <summary>
/// The shape of the Section Properties component: which properties it shows a section having, the
/// unit each is shown in, and a section written out to ask about.
/// </summary>
public static class SectionPropertyOutputs
{
    /// <summary>The component's own name.</summary>
    public const string ComponentName = "Section properties";

    /// <summary>Its short name, for the canvas.</summary>
    public const string ComponentNickname = "SecProps";

    /// <summary>What the component says it does, in its tooltip.</summary>
    public const string ComponentDescription =
        "Get the properties of a profile or section, calculated as the solver does.";

    /// <summary>The input's own name.</summary>
    public const string InputName = "Section";

    /// <summary>Its short name, for the canvas.</summary>
    public const string InputNickname = "S";

    /// <summary>What the input says about itself, in its tooltip.</summary>
    public const string InputText =
        "Profile, line section or surface section, or a catalogue size such as \"IPE 300\".";

    /// <summary>A metre is <c>1000</c> millimetres.</summary>
    const double MmPerM = 1e3;

    /// <summary>The superscript a unit is written with for each power.</summary>
    static readonly string[] Superscripts = ["", "", "²", "³", "⁴"];

    /// <summary>The properties a section can have, in the order the component lists them.</summary>
    public static readonly IReadOnlyList<Output> All =
    [
        new("A", Power: 2, "Area", p => p.AreaMm2),
        new(
            "Iy",
            Power: 4,
            "Second moment of area about local y, the strong axis",
            p => p.IyMm4
        ),
        new(
            "Iz",
            Power: 4,
            "Second moment of area about local z, the weak axis",
            p => p.IzMm4
        ),
        new("J", Power: 4, "St Venant torsion constant", p => p.JMm4),
        new("Asy", Power: 2, "Shear area for shear along local y", p => p.AsyMm2),
        new("Asz", Power: 2, "Shear area for shear along local z", p => p.AszMm2),
        new("t", Power: 1, "Thickness of a surface section", p => p.ThicknessMm),
    ];

    /// <summary>One property: its name, the power it carries, what it is and how to read it off the answer.</summary>
    public sealed record Output(
        string Label,
        int Power,
        string Description,
        Func<SectionPropertiesResult, double> Get
    )
    {
        /// <summary>The output's name, in <paramref name="settings"/>' section length.</summary>
        public string Name(SettingsSpec settings) => $"{Label} [{settings.SectionLength}{Superscripts[Power]}]";
    }

    /// <summary>
    /// The values of a calculated section, one per <see cref="All"/>. The answer is in millimetres;
    /// <paramref name="settings"/> decides the unit it is shown in.
    ///
    /// A property the section has none of, <c>0</c> from the solver, is shown as nothing: the
    /// component has no value to give rather than a zero that looks like one.
    /// </summary>
    public static IReadOnlyList<double?> Values(
        SectionPropertiesResult p,
        SettingsSpec settings
    )
    {
        // Answer values are in millimetres; perMm turns one millimetre into the shown unit. With
        // the section length in metres, ToSi gives 1 and perMm is 1/1000, so an area of 5,000 mm²
        // is shown as 5,000 × 10⁻⁶ = 0.005 m².
        double perMm = 1 / MmPerM / UnitTable.ToSi(Quantity.SectionLength, settings.SectionLength);

        return
        [
            .. All.Select(o =>
            {
                // Each property carries its own power, so this one factor serves lengths, areas
                // and fourth powers alike.
                double v = o.Get(p);
                // The test is v > 0, so a negative answer is shown as nothing too, the same as a
                // zero.
                return v > 0 ? (double?)(v * Math.Pow(perMm, o.Power)) : null;
            }),
        ];
    }

    /// <summary>
    /// The question to ask about a section, or <c>null</c> with <paramref name="why"/> saying why
    /// there is nothing to ask.
    ///
    /// A size the section only names by its label is looked up in the app's catalogue.
    /// </summary>
    public static SectionQuery? Query(SectionSpec s, PropertyTables? tables, out string? why)
    {
        // Every path that returns a query leaves why as null. Only the two null returns set it.
        why = null;

        // A surface is asked by its thickness alone, even if it also carries a profile or a
        // designation.
        if (s.IsSurface)
            return new(Profile: null, Catalogue: null, ThicknessMm: s.ThicknessMm);

        // A catalogue size with its catalogue set is asked as it is, and so is a profile spelled out
        // by its dimensions; a size named only by its label has to be looked up in the catalogue.
        if (s.Profile is { Shape: ProfileShape.Catalogue, Size: { Catalog: > 0 } headed })
            return new(Profile: null, Catalogue: headed, ThicknessMm: 0);

        // Only the case of a catalogue profile whose size has no catalogue set, or has no size at
        // all, gets past this point.
        if (s.Profile is { Shape: not ProfileShape.Catalogue })
            return new(Profile: s.Profile, Catalogue: null, ThicknessMm: 0);

        // The profile's size label is tried before the section's designation. A catalogue profile
        // with no size and no designation falls through to "no profile".
        if ((s.Profile?.Size?.Label ?? s.Designation) is { } label)
        {
            // A null tables object gives null here rather than throwing, so the message below can
            // tell the two kinds of failure apart.
            CatalogueSize? size = Catalogue.Size(tables, label);

            if (size is not null)
                return new(Profile: null, Catalogue: size, ThicknessMm: 0);

            // Either the app has no catalogue at hand, or it never heard of the size. Two different
            // answers, so the component says which.
            why =
                tables is { Error: null }
                    ? $"\"{label}\" is not a size in the app's catalogue"
                    : $"the app's catalogue could not be read{(tables?.Error is { } e ? $": {e}" : "")}";

            // The caller gets why and no query, and must not send anything for this section.
            return null;
        }

        // This is reached with no profile and no designation at all.
        why = "the section has no profile";

        return null;
    }

    /// <summary>
    /// Asks the backend about a section on its own, fetching the app's catalogue first when the
    /// section names a size that has to be looked up there.
    /// </summary>
    public static SectionPropertiesResult Ask(
        ISessionFactory factory,
        DocumentIdentity document,
        SectionSpec section
    )
    {
        // The tables are fetched only on the paths where Query would look a label up, so other
        // sections make no extra round trip. The condition has to stay in step with the branches
        // of Query.
        PropertyTables? tables =
            (section.Designation is not null && section.Profile is null)
            || section.Profile is { Shape: ProfileShape.Catalogue, Size.Catalog: 0 }
            || (section.Designation is not null && section.Profile is { Shape: ProfileShape.Catalogue, Size: null })
                ? factory.PropertyTables(document, Timeout.InfiniteTimeSpan)
                : null;

        // A null why falls back to a generic message, so the result always carries an error text.
        if (Query(section, tables, out string? why) is not { } query)
            return SectionPropertiesResult.Failed(why ?? "nothing to calculate");

        // One query goes in, so the answer is read at index 0.
        return factory.SectionProperties(document, [query], Timeout.InfiniteTimeSpan)[0];
    }
}
