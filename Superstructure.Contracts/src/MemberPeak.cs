namespace Superstructure.Contracts;

/// <summary>One member of the model read down to its largest value, placed where that value is.
/// «GovernorId» is the load case that gave it, «null» where there is none.</summary>
public sealed record MemberPeak(string Member, double ValueM, Vec3d AtM, string? GovernorId);
