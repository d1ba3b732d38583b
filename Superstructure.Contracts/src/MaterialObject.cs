namespace Superstructure.Contracts;

/// <summary>
/// The material component's fields and contract.
/// </summary>
public static class MaterialObject
{
    /// <summary>The material types a material can be.</summary>
    public static readonly Choice<MaterialKind> Types = new(
        ("Steel", MaterialKind.Steel, Array.Empty<string>()),
        ("Concrete", MaterialKind.Concrete, Array.Empty<string>()),
        ("Timber", MaterialKind.Timber, Array.Empty<string>())
    );

    /// <summary>
    /// The material component: its name, type and values, with the grade it was made from shown
    /// but not set.
    /// </summary>
    public static readonly PassThrough<MaterialSpec> Table = new(
        name: "Material",
        nickname: Nicknames.Of("Material"),
        description: "Create or edit a material: name, type, E, ν and density. A graded material keeps its grade.",
        () => new MaterialSpec(
            "",
            MaterialKind.Unspecified,
            "",
            // A new material carries no strength of its own.
            MaterialPropertiesObject.Default with { StrengthPa = null }
        ),
        fields:
        [
            new(
                "Name",
                "Name",
                "Name of the material. Default: its grade",
                FieldKind.Text,
                m => m.Name is { } name ? name : m.Grade is { Length: > 0 } grade ? grade : null,
                (m, v) => m with
                {
                    Name = FieldValues.Text(v).Trim() is { Length: > 0 } name ? name : null,
                }
            ),

            new(
                "Type",
                Nicknames.Of("Type"),
                "Material type",
                FieldKind.Choice,
                m => m.Kind is MaterialKind.Unspecified ? null : Types.NameOf(m.Kind),
                OfType
            )
            {
                Choices = Types.Names,
            },

            new(
                "E",
                "E",
                "Young's modulus",
                FieldKind.Number,
                m => m.Properties?.EPa,
                (m, v) => With(m, p => p with { EPa = MaterialPropertiesObject.E(v) })
            )
            {
                // E is entered in the stress unit, while it is stored in pascals (EPa).
                Unit = Quantity.Stress,
            },

            new(
                "ν",
                "ν",
                "Poisson's ratio",
                FieldKind.Number,
                m => m.Properties?.Nu,
                (m, v) => With(m, p => p with { Nu = MaterialPropertiesObject.Poisson(v) })
            ),

            new(
                "Density",
                "ρ",
                "Density, for self weight",
                FieldKind.Number,
                m => m.Properties?.DensityKgM3,
                (m, v) => With(m, p => p with { DensityKgM3 = MaterialPropertiesObject.Density(v) })
            )
            {
                // The density is stored in kg/m³ and shown in the settings' density unit.
                Unit = Quantity.Density,
            },

            new(
                "Grade",
                "Gr",
                "Grade the material was made from; none on a bespoke one",
                FieldKind.Text,
                m => m.Grade.Length > 0 ? m.Grade : null,
                (m, _) => m
            )
            {
                OutputOnly = true,
            },
        ]
    )
    {
        // Label gives the material's own Name, not the grade that the Name field falls back to, so
        // an unnamed graded material has a null label here.
        ComponentName = "Material properties",
        ComponentNickname = Nicknames.Of("Material properties"),
        KeyKind = "material",
        Label = m => m.Name,
        WithKey = (m, key) => m with { Key = key },
    };

    /// <summary>
    /// The material with its properties changed, for a field of one. A material without properties
    /// of its own has nothing to edit.
    /// </summary>
    static MaterialSpec With(
        MaterialSpec m,
        Func<MaterialPropertiesSpec, MaterialPropertiesSpec> change
    ) => m with
    {
        Properties = m.Properties is { } p
            ? change(p)
            : throw new FieldException(
                $"{m.DisplayName} takes its grade's properties from the app; they are not in yet. "
                + "They can be changed once they are."
            ),
    };

    /// <summary>
    /// The material with its type changed. A material made from a grade keeps the grade's type.
    /// </summary>
    static MaterialSpec OfType(MaterialSpec m, object? v)
    {
        // Types.Parse returns null for an unknown name, and that is turned into a field error that
        // lists the choices.
        var kind = Types.Parse(FieldValues.Text(v))
            ?? throw new FieldException($"\"{v}\" is not one of {Types.Describe()}.");

        // Setting a graded material to the type it already has is allowed. Only a change of type
        // is refused.
        if (m.Grade.Length > 0 && kind != m.Kind)
            throw new FieldException(
                $"{m.Grade} is a {m.Kind.ToString().ToLowerInvariant()} grade; "
                + "a material made from a grade keeps its type."
            );

        // Choosing a type on a bespoke material never touches its grade or its properties.
        return m with { Kind = kind };
    }
}
