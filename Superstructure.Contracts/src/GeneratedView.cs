namespace Superstructure.Contracts;

/// <summary>
/// The generated member lists of a structure view: the line members and the surface members.
/// </summary>
public sealed record GeneratedView(
    IReadOnlyList<MemberSpec> LineMembers,
    IReadOnlyList<SurfaceSpec> SurfaceMembers);
