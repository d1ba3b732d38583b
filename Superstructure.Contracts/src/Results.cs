namespace Superstructure.Contracts;

// Structural result payloads (read-only evidence layer).

/// <summary>Per-node deflection: translation and rotation.</summary>
public sealed record Deflection(string NodeId, Vec3d TranslationM, Vec3d RotationRad);

/// <summary>Per-support-node reaction force + moment.</summary>
public sealed record ReactionRow(string NodeId, Vec3d ForceN, Vec3d MomentNm);

/// <summary>
/// Member-local internal forces at one sampled position along the member.
/// </summary>
/// <param name="Position">Position along the member.</param>
public sealed record MemberForceRow(
    string MemberId,
    double Position,
    double N,
    double Vy,
    double Vz,
    double T,
    double My,
    double Mz);

/// <summary>
/// One station of an envelope: worst-of-combos Max/Min values at that station.
/// </summary>
public sealed record EnvelopeStationRow(double Position, double[] Max, double[] Min);

/// <summary>Nodal envelope: worst-of-combos per-node max magnitude + Max/Min vectors.</summary>
public sealed record EnvelopeNodeRow(
    string NodeId,
    double MaxMagnitudeM,
    string Governor,
    Vec3d Max,
    Vec3d Min);

/// <summary>Support reactions envelope: worst-of-combos per-support Max/Min of force AND
/// moment vectors.</summary>
public sealed record EnvelopeReactionRow(
    string NodeId,
    Vec3d ForceMax,
    Vec3d ForceMin,
    Vec3d MomentMax,
    Vec3d MomentMin);
