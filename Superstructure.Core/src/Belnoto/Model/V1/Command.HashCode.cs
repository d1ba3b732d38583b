/*
 * Computes a hash code for a Command protobuf message, gives it a diagnostic JSON string form, and
 * serializes it into an existing coded output stream. GetHashCode starts from a fixed seed and
 * XORs in each header field that differs from its zero or null default. It then adds the single
 * active payload, the payload case number itself, and any unknown fields kept from parsing.
 * ToString and WriteTo do little work of their own and pass the message to Google.Protobuf
 * helpers. Because the hash is read from mutable fields, it changes whenever a setter or a merge
 * changes the message.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Model.V1 {

  public sealed partial class Command : pb::IMessage<Command>
      , pb::IBufferMessage {

    /// <summary>
    /// Builds the hash by XOR-folding per-field hashes onto the seed 1. XOR does not depend on
    /// order, so the sequence of the checks below does not affect the result. Fields at their
    /// default are skipped, so a field left unset and a field set to its default give the same
    /// hash, just as proto3 serialization treats them the same. Two contributions with equal values
    /// cancel each other out, so different commands can share a hash.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starting at 1 rather than 0 means a Command with every checked field at its default hashes
      // to 1 XOR the numeric payload case, not to that case value alone.
      int hash = 1;
      // Id is a nested message, so the code tests its backing field id_ against null and skips it
      // when unset. When set, the nested message's own GetHashCode is used, so two commands with
      // Id messages of equal content contribute the same value.
      if (id_ != null) hash ^= Id.GetHashCode();
      // Zero is the proto3 default for these scalars, so zero is treated as absent. For example,
      // ClientId 0 leaves hash at 1 after this line.
      if (ClientId != 0) hash ^= ClientId.GetHashCode();
      // Tick is compared against 0UL, so it is an unsigned 64-bit value. ulong.GetHashCode folds
      // the high 32 bits onto the low 32 bits, so a Tick of 1UL << 32 contributes 1, the same as a
      // Tick of 1.
      if (Tick != 0UL) hash ^= Tick.GetHashCode();
      if (Sequence != 0) hash ^= Sequence.GetHashCode();
      if (SchemaVersion != 0) hash ^= SchemaVersion.GetHashCode();
      // Each check in this chain compares payloadCase_ with a different case. At most one of them
      // matches, so only the currently active payload message is hashed and the others are never
      // read.
      if (payloadCase_ == PayloadOneofCase.AddNode) hash ^= AddNode.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateNode) hash ^= UpdateNode.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveNode) hash ^= RemoveNode.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddLineMember) hash ^= AddLineMember.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateLineMember) hash ^= UpdateLineMember.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveLineMember) hash ^= RemoveLineMember.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddSurfaceMember) hash ^= AddSurfaceMember.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateSurfaceMember) hash ^= UpdateSurfaceMember.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveSurfaceMember) hash ^= RemoveSurfaceMember.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddSection) hash ^= AddSection.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateSection) hash ^= UpdateSection.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveSection) hash ^= RemoveSection.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddMaterial) hash ^= AddMaterial.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateMaterial) hash ^= UpdateMaterial.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveMaterial) hash ^= RemoveMaterial.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddNodeLoad) hash ^= AddNodeLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateNodeLoad) hash ^= UpdateNodeLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveNodeLoad) hash ^= RemoveNodeLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddMemberLoad) hash ^= AddMemberLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateMemberLoad) hash ^= UpdateMemberLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveMemberLoad) hash ^= RemoveMemberLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddSurfaceLoad) hash ^= AddSurfaceLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateSurfaceLoad) hash ^= UpdateSurfaceLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveSurfaceLoad) hash ^= RemoveSurfaceLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddAreaLoad) hash ^= AddAreaLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateAreaLoad) hash ^= UpdateAreaLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveAreaLoad) hash ^= RemoveAreaLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddMemberPointLoad) hash ^= AddMemberPointLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateMemberPointLoad) hash ^= UpdateMemberPointLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveMemberPointLoad) hash ^= RemoveMemberPointLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddNodeSupport) hash ^= AddNodeSupport.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateNodeSupport) hash ^= UpdateNodeSupport.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveNodeSupport) hash ^= RemoveNodeSupport.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddSurfaceEdgeSupport) hash ^= AddSurfaceEdgeSupport.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateSurfaceEdgeSupport) hash ^= UpdateSurfaceEdgeSupport.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveSurfaceEdgeSupport) hash ^= RemoveSurfaceEdgeSupport.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddLoadCase) hash ^= AddLoadCase.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateLoadCase) hash ^= UpdateLoadCase.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveLoadCase) hash ^= RemoveLoadCase.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddLoadCombination) hash ^= AddLoadCombination.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateLoadCombination) hash ^= UpdateLoadCombination.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveLoadCombination) hash ^= RemoveLoadCombination.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddBlock) hash ^= AddBlock.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateBlock) hash ^= UpdateBlock.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveBlock) hash ^= RemoveBlock.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetModelSettings) hash ^= SetModelSettings.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetSurfaceMeshOverride) hash ^= SetSurfaceMeshOverride.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddSavedView) hash ^= AddSavedView.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveSavedView) hash ^= RemoveSavedView.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetHomeView) hash ^= SetHomeView.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddTag) hash ^= AddTag.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateTag) hash ^= UpdateTag.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveTag) hash ^= RemoveTag.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddTagAttachment) hash ^= AddTagAttachment.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveTagAttachment) hash ^= RemoveTagAttachment.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddBlockDefinition) hash ^= AddBlockDefinition.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateBlockDefinition) hash ^= UpdateBlockDefinition.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveBlockDefinition) hash ^= RemoveBlockDefinition.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddBlockInstance) hash ^= AddBlockInstance.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateBlockInstance) hash ^= UpdateBlockInstance.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveBlockInstance) hash ^= RemoveBlockInstance.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddClipPlane) hash ^= AddClipPlane.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateClipPlane) hash ^= UpdateClipPlane.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveClipPlane) hash ^= RemoveClipPlane.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddScenario) hash ^= AddScenario.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateScenario) hash ^= UpdateScenario.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveScenario) hash ^= RemoveScenario.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetOverride) hash ^= SetOverride.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveOverride) hash ^= RemoveOverride.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddSubModel) hash ^= AddSubModel.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateSubModel) hash ^= UpdateSubModel.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveSubModel) hash ^= RemoveSubModel.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.ImportLoadSet) hash ^= ImportLoadSet.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RepinLoadSet) hash ^= RepinLoadSet.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveLoadSet) hash ^= RemoveLoadSet.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddTakedownEdge) hash ^= AddTakedownEdge.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateTakedownEdge) hash ^= UpdateTakedownEdge.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveTakedownEdge) hash ^= RemoveTakedownEdge.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddSettlementLoad) hash ^= AddSettlementLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateSettlementLoad) hash ^= UpdateSettlementLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveSettlementLoad) hash ^= RemoveSettlementLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddBoundaryTreatment) hash ^= AddBoundaryTreatment.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateBoundaryTreatment) hash ^= UpdateBoundaryTreatment.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveBoundaryTreatment) hash ^= RemoveBoundaryTreatment.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddTakedownBasis) hash ^= AddTakedownBasis.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateTakedownBasis) hash ^= UpdateTakedownBasis.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveTakedownBasis) hash ^= RemoveTakedownBasis.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetLineOffsetOverride) hash ^= SetLineOffsetOverride.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetSurfaceOffsetOverride) hash ^= SetSurfaceOffsetOverride.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RenameSubModel) hash ^= RenameSubModel.GetHashCode();
      // Nested payload messages hash through their own GetHashCode, so a change to any field
      // inside, for example, the AddSubModelMembers payload changes this Command's hash as well.
      if (payloadCase_ == PayloadOneofCase.AddSubModelMembers) hash ^= AddSubModelMembers.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveSubModelMembers) hash ^= RemoveSubModelMembers.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetSurfaceOpenings) hash ^= SetSurfaceOpenings.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddRiser) hash ^= AddRiser.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateRiser) hash ^= UpdateRiser.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveRiser) hash ^= RemoveRiser.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddFraming) hash ^= AddFraming.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateFraming) hash ^= UpdateFraming.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveFraming) hash ^= RemoveFraming.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddGridline) hash ^= AddGridline.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateGridline) hash ^= UpdateGridline.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveGridline) hash ^= RemoveGridline.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddMass) hash ^= AddMass.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateMass) hash ^= UpdateMass.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveMass) hash ^= RemoveMass.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddGridSeries) hash ^= AddGridSeries.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateGridSeries) hash ^= UpdateGridSeries.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveGridSeries) hash ^= RemoveGridSeries.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddReferenceDocument) hash ^= AddReferenceDocument.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateReferenceDocument) hash ^= UpdateReferenceDocument.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveReferenceDocument) hash ^= RemoveReferenceDocument.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetSurfaceOutline) hash ^= SetSurfaceOutline.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddSurfaceLineLoad) hash ^= AddSurfaceLineLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateSurfaceLineLoad) hash ^= UpdateSurfaceLineLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveSurfaceLineLoad) hash ^= RemoveSurfaceLineLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.SetLineMemberName) hash ^= SetLineMemberName.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddFreePointLoad) hash ^= AddFreePointLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateFreePointLoad) hash ^= UpdateFreePointLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveFreePointLoad) hash ^= RemoveFreePointLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.AddFreeLineLoad) hash ^= AddFreeLineLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.UpdateFreeLineLoad) hash ^= UpdateFreeLineLoad.GetHashCode();
      if (payloadCase_ == PayloadOneofCase.RemoveFreeLineLoad) hash ^= RemoveFreeLineLoad.GetHashCode();
      // The case number is mixed in after the payload hash. Two payloads of different kinds whose
      // own hashes happen to be equal therefore still give different results. With no payload set,
      // only the numeric value of the empty case is added here.
      hash ^= (int) payloadCase_;
      // _unknownFields holds fields read during parsing that this schema does not define. It stays
      // null when there were none, so it is skipped in that case. Including it keeps apart
      // messages that differ only in those retained fields.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      // XOR cannot overflow, so no checked or unchecked context matters here. Because the value
      // comes from mutable state, changing a Command after using it as a dictionary key or set
      // element leaves it filed under its old hash.
      return hash;
    }

    /// <summary>
    /// Gives a readable form for logs and the debugger by passing the whole message to the
    /// library's diagnostic JSON formatter. It builds no text of its own.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // ToDiagnosticString is meant for diagnostic output and uses the library's default JSON
      // settings. Code that needs JSON for exchange with other systems should call a configured
      // JsonFormatter directly and not parse this string.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Serializes this Command into a CodedOutputStream the caller already owns, so the caller also
    /// controls flushing and disposing that stream.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage writes only this message's field data, with no tag and no length prefix.
      // When several Commands go into one stream, the caller has to add its own framing, or a
      // reader cannot tell where one command ends and the next begins.
      output.WriteRawMessage(this);
    }
  }

}

#endregion Designer generated code
