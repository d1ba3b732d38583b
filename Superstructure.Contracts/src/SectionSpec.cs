using System.Text.Json.Serialization;
namespace Superstructure.Contracts;
/// What a member or plate element is, as the engineer sees it here.
///
/// The named fields are the informative core, the values every backend reads whatever it
/// computes natively; <see cref="ProfileSpec"/>'s shapes keep their meanings everywhere too.
/// <see cref="Origin"/> is the attribution read off a real model (see <see cref="ModelVersion"/>).
/// <see cref="ThicknessMm"/> is a surface's, the thickness the engineer gave a plate or a
/// wall; 0 on a member, whose thickness the profile carries.
public sealed record SectionSpec(
    string Key = "",
    string? Designation = null,
    ProfileSpec? Profile = null,
    MaterialSpec? Material = null,
    SectionCategory Category = SectionCategory.Beam,
    double ThicknessMm = 0)
{
    /// <summary>Which version the values read off; null when they are the defaults.</summary>
    [JsonIgnore] public ModelVersion Origin { get; init; }

    /// <summary>What was read off a named catalogue member rather than designed from primitives.</summary>
    public SectionDetailsSpec Details { get; init; }

    /// <summary>What a member row shows and a surface thickness types as: the catalogue's name where there is one, else the designation, the profile, and a surface's own thickness and category.</summary>
    public string DisplayName => Details?.Label ?? Designation ?? Profile?.ToString() ?? (ThicknessMm > 0 ? System.FormattableString.Invariant($"{Category} {ThicknessMm:0.#} mm") : Category.ToString());

    /// <summary>How it is narrated: the same name the display shows, followed by its category and, where there is one, its material's name.</summary>
    public override string ToString() => $"{DisplayName} ({Category}{(Material != null ? ", " + Material.DisplayName : "")})";

    /// <summary>Whether the element is a surface (see <see cref="SectionCategories.IsSurface"/>).</summary>
    [JsonIgnore] public bool IsSurface => SectionCategories.IsSurface(Category, Profile != null || Designation is not null, ThicknessMm);
}
