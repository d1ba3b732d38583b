namespace Superstructure.Contracts;

/// <summary>
/// One kind of record a component can pass: its shown name, short nickname, description, a fixed id
/// and an icon name.
/// </summary>
public sealed record RecordParam(
    string Name, string Nickname, string Description, Guid Id, string Icon);

/// <summary>
/// The parameter kinds shared across components. Each is built once here and referenced by these
/// fields.
/// </summary>
public static class RecordParams
{
    /// <summary>
    /// One option of a model: its analysis, its defects and what was plotted
    /// from it, under its own id.
    /// </summary>
    public static readonly RecordParam Model = new RecordParam(
        "Superstructure Model", "SSM", "One option of a model, from Model.",
        new Guid("8e3f5a1c-2b7d-4c96-a0e4-6d9f1b3c7a52"), "superstructure");

    /// <summary>
    /// Most nicknames come from Nicknames.Of on the shown name. Model, Section and Result give
    /// theirs directly.
    /// </summary>
    public static readonly RecordParam Material = new RecordParam(
        "Material", Nicknames.Of("Material"), "Material.",
        new Guid("dd8d4fd4-d34c-4c78-b77b-43892268997e"), "material");

    public static readonly RecordParam Profile = new RecordParam(
        "Profile", Nicknames.Of("Profile"), "Cross-section profile.",
        new Guid("5c26e6bc-bf17-4bb9-b65a-cbfd3636cff1"), "profile");

    public static readonly RecordParam Section = new RecordParam(
        "Section", "Sec", "Line section or surface section.",
        new Guid("3ad2685c-a9a1-4f45-b275-5a4a82d1c5df"), "section");

    /// <summary>
    /// The description points of a section: category, offset, mark and label.
    /// </summary>
    public static readonly RecordParam SectionDetails = new RecordParam(
        "Section details", Nicknames.Of("Section details"),
        "Category, offset, mark and label of a section.",
        new Guid("daa1a7c8-9d5b-441f-857f-75b6ee6fac1b"), "section");

    /// <summary>
    /// A group of members that move, rotate and array as one.
    /// </summary>
    public static readonly RecordParam Block = new RecordParam(
        "Block", Nicknames.Of("Block"),
        "Members grouped as one. Moved or arrayed copies stay linked.",
        new Guid("6f0d9a3e-5b27-4c81-9e46-a1c38d7b2f05"), "block");

    /// <summary>
    /// How a framing or a mass lays its secondary beams.
    /// </summary>
    public static readonly RecordParam FramingDetails = new RecordParam(
        "Framing details", Nicknames.Of("Framing details"),
        "How secondary beams are laid in a framing or a mass.",
        new Guid("5d0f7b2e-8c31-4a96-b4d7-2e9a61c3f085"), "framing");

    /// <summary>
    /// The base supports, exclusions, releases and name of a mass.
    /// </summary>
    public static readonly RecordParam MassDetails = new RecordParam(
        "Mass details", Nicknames.Of("Mass details"),
        "Base supports, exclusions, releases and name of a mass.",
        new Guid("c2a94e61-7f38-4b0d-9e15-a86d3b27f4c9"), "massing");

    /// <summary>
    /// What a member is and how it sits: type, rotation, offset, label and the
    /// rest of its details.
    /// </summary>
    public static readonly RecordParam MemberDetails = new RecordParam(
        "Member details", Nicknames.Of("Member details"),
        "Type, rotation, offset, label and the rest of a member's details.",
        new Guid("ebb35be5-a897-4b05-aa88-3c4aa1dd474d"), "line_member");

    /// <summary>
    /// The releases and the supports: six directions, each released, fixed or
    /// a spring.
    /// </summary>
    public static readonly RecordParam RestraintRelease = new RecordParam(
        "Restraint/release", Nicknames.Of("Restraint/release"),
        "Six directions, each true, false or a spring: what a support restrains, or what a member's end releases.",
        new Guid("d9e5a06e-9b1e-48fa-83fb-afcd00523b0b"), "restraint_release");

    /// <summary>
    /// A load combination.
    /// </summary>
    public static readonly RecordParam Combination = new RecordParam(
        "Combination", Nicknames.Of("Combination"),
        "Load combination.",
        new Guid("979812c7-997b-4a7c-bdf2-e84c384af197"), "load_combination");

    /// <summary>
    /// One load case, or the name of one.
    /// </summary>
    public static readonly RecordParam LoadCase = new RecordParam(
        "Load case", Nicknames.Of("Load case"),
        "Load case, or the name of one.",
        new Guid("04710bb8-8a98-49a1-8c79-6451cfd25788"), "load_case");

    /// <summary>
    /// Where a load acts and what it points along: varying or partial load,
    /// axes, moments, offset and pattern.
    /// </summary>
    public static readonly RecordParam LoadDetails = new RecordParam(
        "Load details", Nicknames.Of("Load details"),
        "Varying or partial load, axes, moments, offset and pattern of a load.",
        new Guid("5b0e2c61-8f3a-4d7e-9a14-c6e0b83f2d95"), "point_load");

    /// <summary>
    /// A result as a component draws it: a contour on a member.
    /// </summary>
    public static readonly RecordParam Result = new RecordParam(
        "Result", "Res",
        "Result as a component draws it: a contour on a member. A contour bakes as a surface, with what was plotted as user text; a baked one has values only while the session holds its results.",
        new Guid("0c4b8f2e-7a1d-4e59-9b36-5f2d8a6c1e47"), "plot");

    /// <summary>
    /// Every field above, each listed once. A kind added above is not in this list unless it is
    /// added here too.
    /// </summary>
    public static IReadOnlyList<RecordParam> All { get; } = new[]
    {
        Model, Material, Profile, Section, SectionDetails, Block, FramingDetails,
        MassDetails, MemberDetails, RestraintRelease, Combination, LoadCase,
        LoadDetails, Result,
    };
}
