/*
 * Protobuf enums for the sync protocol: connection kinds, import formats, presence targets, result
 * status, design state and severity, result parts, and the codes a sync request can be rejected
 * with. As in the other schema files, OriginalName supplies the JSON and reflection names, and
 * zero is Unspecified, which is what an unset field reads as. The integers are the serialized
 * form, so existing numbers must stay fixed when codes are added.
 */
using Google.Protobuf.Reflection;

namespace Belnoto.Sync.V1;

public enum ConnectionKind
{
    [OriginalName("CONNECTION_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("CONNECTION_KIND_PERSON")] Person = 1,
    [OriginalName("CONNECTION_KIND_AUTOMATION")] Automation = 2,
}

public enum ImportFormat
{
    [OriginalName("IMPORT_FORMAT_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("IMPORT_FORMAT_GWA")] Gwa = 1,
    [OriginalName("IMPORT_FORMAT_SAF")] Saf = 2,
    [OriginalName("IMPORT_FORMAT_GWB")] Gwb = 3,
}

public enum PresenceMemberKind
{
    [OriginalName("PRESENCE_MEMBER_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("PRESENCE_MEMBER_KIND_NODE")] Node = 1,
    [OriginalName("PRESENCE_MEMBER_KIND_LINE_MEMBER")] LineMember = 2,
}

/// <summary>
/// An unset status reads as Unspecified, which is neither Ok nor Refused, so a success check must
/// compare against Ok rather than test for "not Refused".
/// </summary>
public enum ResultCaseStatus
{
    [OriginalName("RESULT_CASE_STATUS_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("RESULT_CASE_STATUS_OK")] Ok = 1,
    [OriginalName("RESULT_CASE_STATUS_REFUSED")] Refused = 2,
}

public enum ResultDesignState
{
    [OriginalName("RESULT_DESIGN_STATE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("RESULT_DESIGN_STATE_PENDING")] Pending = 1,
    [OriginalName("RESULT_DESIGN_STATE_DONE")] Done = 2,
    [OriginalName("RESULT_DESIGN_STATE_CANCELLED")] Cancelled = 3,
    [OriginalName("RESULT_DESIGN_STATE_FAILED")] Failed = 4,
}

/// <summary>
/// Warning is 1 and Error is 2, so a numeric test such as severity &gt;= Warning picks up both,
/// while an unset severity (0) falls below either.
/// </summary>
public enum ResultNoticeSeverity
{
    [OriginalName("RESULT_NOTICE_SEVERITY_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("RESULT_NOTICE_SEVERITY_WARNING")] Warning = 1,
    [OriginalName("RESULT_NOTICE_SEVERITY_ERROR")] Error = 2,
}

public enum ResultPart
{
    [OriginalName("RESULT_PART_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("RESULT_PART_DEFLECTION")] Deflection = 1,
    [OriginalName("RESULT_PART_DRAWABLES")] Drawables = 2,
    [OriginalName("RESULT_PART_MEMBER_FORCES")] MemberForces = 3,
    [OriginalName("RESULT_PART_REACTIONS")] Reactions = 4,
    [OriginalName("RESULT_PART_DESIGN")] Design = 5,
}

/// <summary>
/// Codes run 1 to 20 without gaps, so a new code takes 21. Because the integer is what serializes,
/// renumbering existing members changes the meaning of stored or in-flight messages.
/// </summary>
public enum SyncRejectCode
{
    [OriginalName("SYNC_REJECT_CODE_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("SYNC_REJECT_CODE_REFERENTIAL")] Referential = 1,
    [OriginalName("SYNC_REJECT_CODE_DOMAIN")] Domain = 2,
    [OriginalName("SYNC_REJECT_CODE_UNDO_NOT_PERMITTED")] UndoNotPermitted = 3,
    [OriginalName("SYNC_REJECT_CODE_UNDO_NOTHING")] UndoNothing = 4,
    [OriginalName("SYNC_REJECT_CODE_BRANCH_NAME_INVALID")] BranchNameInvalid = 5,
    [OriginalName("SYNC_REJECT_CODE_BRANCH_EXISTS")] BranchExists = 6,
    [OriginalName("SYNC_REJECT_CODE_BRANCH_LATCHED")] BranchLatched = 7,
    [OriginalName("SYNC_REJECT_CODE_UNDO_CONFLICT")] UndoConflict = 8,
    [OriginalName("SYNC_REJECT_CODE_MERGE_SOURCE_UNKNOWN")] MergeSourceUnknown = 9,
    [OriginalName("SYNC_REJECT_CODE_MERGE_PLANNED_HEAD_UNKNOWN")] MergePlannedHeadUnknown = 10,
    [OriginalName("SYNC_REJECT_CODE_MERGE_VALIDATION_FAILED")] MergeValidationFailed = 11,
    [OriginalName("SYNC_REJECT_CODE_REDO_NOT_PERMITTED")] RedoNotPermitted = 12,
    [OriginalName("SYNC_REJECT_CODE_REDO_CONFLICT")] RedoConflict = 13,
    [OriginalName("SYNC_REJECT_CODE_LABEL_INVALID")] LabelInvalid = 14,
    [OriginalName("SYNC_REJECT_CODE_LABEL_TICK_UNKNOWN")] LabelTickUnknown = 15,
    [OriginalName("SYNC_REJECT_CODE_LABEL_NAME_TAKEN")] LabelNameTaken = 16,
    [OriginalName("SYNC_REJECT_CODE_STALE_BASE")] StaleBase = 17,
    [OriginalName("SYNC_REJECT_CODE_FORK_POINT_UNKNOWN")] ForkPointUnknown = 18,
    [OriginalName("SYNC_REJECT_CODE_PROTECTED_BRANCH")] ProtectedBranch = 19,
    [OriginalName("SYNC_REJECT_CODE_PERSON_ONLY")] PersonOnly = 20,
}
