/*
 * Protobuf enums for storage records, covering branch lifecycle status and label kind. Each has
 * Unspecified at zero as the proto3 default, and OriginalName supplies the wire names.
 */
using Google.Protobuf.Reflection;

namespace Belnoto.Storage.V1;

public enum BranchStatus
{
    [OriginalName("BRANCH_STATUS_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("BRANCH_STATUS_ACTIVE")] Active = 1,
    [OriginalName("BRANCH_STATUS_MERGED")] Merged = 2,
    [OriginalName("BRANCH_STATUS_ABANDONED")] Abandoned = 3,
    [OriginalName("BRANCH_STATUS_ARCHIVED")] Archived = 4,
}

public enum LabelKind
{
    [OriginalName("LABEL_KIND_UNSPECIFIED")] Unspecified = 0,
    [OriginalName("LABEL_KIND_MILESTONE")] Milestone = 1,
    [OriginalName("LABEL_KIND_BASELINE")] Baseline = 2,
}
