/*
 * Defines the closed name sets that loopback messages carry: case group and purpose, envelope
 * side, merge-conflict policy, result family, revision kind and support preset. Each member's
 * number is its wire value. Its OriginalName attribute is the text that Google.Protobuf reads and
 * writes for it in JSON, so both must stay fixed once data exists. Every set reserves 0 for
 * Unspecified, which is what a proto3 field reads as when the sender never set it.
 */
using Google.Protobuf.Reflection;

namespace Belnoto.Loopback.V1;

public enum CaseGroup
{
    /// <summary>
    /// A reader meeting a number not listed here keeps the raw integer in this enum type, so a
    /// switch needs a default branch.
    /// </summary>
    [OriginalName("CASE_GROUP_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("CASE_GROUP_CASE")] Case = 1,
    [OriginalName("CASE_GROUP_SLS")] Sls = 2,
    [OriginalName("CASE_GROUP_ULS")] Uls = 3,
    [OriginalName("CASE_GROUP_ACCIDENTAL")] Accidental = 4,
    [OriginalName("CASE_GROUP_OTHER")] Other = 5,
    [OriginalName("CASE_GROUP_CORNER")] Corner = 6,
}

public enum CasePurpose
{
    [OriginalName("CASE_PURPOSE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("CASE_PURPOSE_DEFLECTION")] Deflection = 1,
    [OriginalName("CASE_PURPOSE_MEMBER_DESIGN")] MemberDesign = 2,
    [OriginalName("CASE_PURPOSE_STABILITY")] Stability = 3,
    [OriginalName("CASE_PURPOSE_REACTIONS")] Reactions = 4,
    [OriginalName("CASE_PURPOSE_ACCIDENTAL")] Accidental = 5,
    [OriginalName("CASE_PURPOSE_FIRE")] Fire = 6,
}

public enum EnvelopeSide
{
    [OriginalName("ENVELOPE_SIDE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("ENVELOPE_SIDE_MAX")] Max = 1,
    [OriginalName("ENVELOPE_SIDE_MIN")] Min = 2,
}

public enum MergeConflictPolicy
{
    [OriginalName("MERGE_CONFLICT_POLICY_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("MERGE_CONFLICT_POLICY_KEEP_TARGET")] KeepTarget = 1,
    [OriginalName("MERGE_CONFLICT_POLICY_TAKE_GRASSHOPPER")] TakeGrasshopper = 2,
    [OriginalName("MERGE_CONFLICT_POLICY_ASK")] Ask = 3,
}

/// <summary>
/// Numbers run 1 to 12 with no gaps, so a new family takes 13 rather than a slot beside a related
/// one.
/// </summary>
public enum ResultFamily
{
    [OriginalName("RESULT_FAMILY_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("RESULT_FAMILY_DEFLECTIONS")] Deflections = 1,
    [OriginalName("RESULT_FAMILY_MEMBER_FORCES")] MemberForces = 2,
    [OriginalName("RESULT_FAMILY_REACTIONS")] Reactions = 3,
    [OriginalName("RESULT_FAMILY_MESH")] Mesh = 4,
    [OriginalName("RESULT_FAMILY_MESH_ARRAYS")] MeshArrays = 5,
    [OriginalName("RESULT_FAMILY_DIAGRAMS")] Diagrams = 6,
    [OriginalName("RESULT_FAMILY_ENVELOPE")] Envelope = 7,
    [OriginalName("RESULT_FAMILY_CROSS_SECTIONS")] CrossSections = 8,
    [OriginalName("RESULT_FAMILY_SPAN_FIELDS")] SpanFields = 9,
    [OriginalName("RESULT_FAMILY_BEAM_SHAPES")] BeamShapes = 10,
    [OriginalName("RESULT_FAMILY_CASES")] Cases = 11,
    [OriginalName("RESULT_FAMILY_DESIGN")] Design = 12,
}

public enum RevisionKind
{
    [OriginalName("REVISION_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("REVISION_KIND_MILESTONE")] Milestone = 1,
    [OriginalName("REVISION_KIND_BASELINE")] Baseline = 2,
}

/// <summary>
/// SupportPresets.Learn skips any table row whose preset Wire.FixityOfPreset gives no fixity for,
/// or whose constraints are null. If that leaves no rows, the previously known table stays in
/// place.
/// </summary>
public enum SupportPreset
{
    [OriginalName("SUPPORT_PRESET_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("SUPPORT_PRESET_FIXED")] Fixed = 1,
    [OriginalName("SUPPORT_PRESET_PINNED")] Pinned = 2,
    [OriginalName("SUPPORT_PRESET_ROLLER_X")] RollerX = 3,
    [OriginalName("SUPPORT_PRESET_ROLLER_Y")] RollerY = 4,
    [OriginalName("SUPPORT_PRESET_ROLLER_Z")] RollerZ = 5,
}
