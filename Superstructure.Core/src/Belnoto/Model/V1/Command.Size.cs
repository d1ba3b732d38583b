/*
 * Computes the exact number of bytes a Command takes in protobuf wire format by adding a tag plus
 * a value for each field that would be written. Five header fields come first. The message-typed
 * Id is counted when its backing field is non-null, and the four unsigned integers are counted
 * only when nonzero, following proto3's rule of leaving out default scalars. Next comes the single
 * payload message whose case payloadCase_ currently selects, and any unknown fields kept from
 * parsing are added last. Google.Protobuf uses this total to size a standalone encoding and the
 * length prefix when a Command is nested in another message, so it must match what is written byte
 * for byte.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Model.V1 {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class Command : pb::IMessage<Command>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Nothing is cached, so each call walks the fields again and asks the selected nested payload
    /// for its own size. The cost therefore grows with how deep the payload is. DebuggerNonUserCode
    /// lets the debugger step over this method.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Running total in bytes. A Command with no header fields set, no payload case and no
      // unknown fields stays at 0, which is a valid empty encoding.
      int size = 0;
      // Presence is tested on the backing field id_, so an unset Id costs nothing. A set but empty
      // Id still costs 2 bytes: one tag byte and a zero length prefix. Example: an Id whose own
      // size is 18 adds 1 + 1 + 18 = 20.
      if (id_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Id);
      }
      // The leading 1 is the single tag byte that protobuf uses for field numbers 1 to 15, and
      // every header field here pays it. ClientId is a varint whose size depends on its value. For
      // example, 300 needs two 7-bit groups, so this branch adds 1 + 2 = 3, and zero is skipped
      // entirely.
      if (ClientId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ClientId);
      }
      // Tick is a 64-bit varint and can take up to 10 bytes. Example: 1,000,000 needs 20 bits,
      // which is three 7-bit groups, so this adds 1 + 3 = 4.
      if (Tick != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Tick);
      }
      // Sequence is sized like ClientId: a 32-bit varint of one to five bytes, counted only when
      // nonzero, so a sequence of 5 adds 1 + 1 = 2.
      if (Sequence != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Sequence);
      }
      // A SchemaVersion of 0 writes nothing, so on the wire it cannot be told apart from an absent
      // one, and a reader sees the default either way.
      if (SchemaVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SchemaVersion);
      }
      // payloadCase_ holds one case at a time, so at most one of the payload branches adds
      // anything, and none do when no payload is selected. Payload fields have field numbers whose
      // tags take two varint bytes (16 to 2047). The 1 + 1 here and the plain 2 further down both
      // count those two tag bytes.
      if (payloadCase_ == PayloadOneofCase.AddNode) {
        // ComputeMessageSize returns the nested message's own size plus the varint length prefix
        // placed before it. Example: an AddNode whose body is 40 bytes adds 2 + 1 + 40 = 43.
        size += 1 + 1 + pb::CodedOutputStream.ComputeMessageSize(AddNode);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateNode) {
        size += 1 + 1 + pb::CodedOutputStream.ComputeMessageSize(UpdateNode);
      }
      // The selected message is counted even when all its fields are defaults. An empty RemoveNode
      // still adds 2 tag bytes plus a one-byte zero length, 3 in total, so the chosen case itself
      // is preserved in the encoding.
      if (payloadCase_ == PayloadOneofCase.RemoveNode) {
        size += 1 + 1 + pb::CodedOutputStream.ComputeMessageSize(RemoveNode);
      }
      // A body of up to 127 bytes fits a one-byte length prefix, and at 128 the prefix grows to
      // two bytes. So an AddLineMember body of 128 adds 2 + 2 + 128 = 132.
      if (payloadCase_ == PayloadOneofCase.AddLineMember) {
        size += 1 + 1 + pb::CodedOutputStream.ComputeMessageSize(AddLineMember);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateLineMember) {
        size += 1 + 1 + pb::CodedOutputStream.ComputeMessageSize(UpdateLineMember);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveLineMember) {
        size += 1 + 1 + pb::CodedOutputStream.ComputeMessageSize(RemoveLineMember);
      }
      if (payloadCase_ == PayloadOneofCase.AddSurfaceMember) {
        size += 1 + 1 + pb::CodedOutputStream.ComputeMessageSize(AddSurfaceMember);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateSurfaceMember) {
        size += 1 + 1 + pb::CodedOutputStream.ComputeMessageSize(UpdateSurfaceMember);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveSurfaceMember) {
        size += 1 + 1 + pb::CodedOutputStream.ComputeMessageSize(RemoveSurfaceMember);
      }
      // From here the two tag bytes are written as a single 2. The sum is the same as 1 + 1 above,
      // so every payload case pays the same tag cost.
      if (payloadCase_ == PayloadOneofCase.AddSection) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddSection);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateSection) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateSection);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveSection) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveSection);
      }
      if (payloadCase_ == PayloadOneofCase.AddMaterial) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddMaterial);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateMaterial) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateMaterial);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveMaterial) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveMaterial);
      }
      if (payloadCase_ == PayloadOneofCase.AddNodeLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddNodeLoad);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateNodeLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateNodeLoad);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveNodeLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveNodeLoad);
      }
      if (payloadCase_ == PayloadOneofCase.AddMemberLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddMemberLoad);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateMemberLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateMemberLoad);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveMemberLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveMemberLoad);
      }
      if (payloadCase_ == PayloadOneofCase.AddSurfaceLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddSurfaceLoad);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateSurfaceLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateSurfaceLoad);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveSurfaceLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveSurfaceLoad);
      }
      if (payloadCase_ == PayloadOneofCase.AddAreaLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddAreaLoad);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateAreaLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateAreaLoad);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveAreaLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveAreaLoad);
      }
      if (payloadCase_ == PayloadOneofCase.AddMemberPointLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddMemberPointLoad);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateMemberPointLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateMemberPointLoad);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveMemberPointLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveMemberPointLoad);
      }
      // Each payload case needs a branch here that pairs the case with its own property. A case
      // left out of this list would add 0 bytes even though its message is written, which would
      // make this total, and any enclosing length prefix, wrong.
      if (payloadCase_ == PayloadOneofCase.AddNodeSupport) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddNodeSupport);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateNodeSupport) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateNodeSupport);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveNodeSupport) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveNodeSupport);
      }
      if (payloadCase_ == PayloadOneofCase.AddSurfaceEdgeSupport) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddSurfaceEdgeSupport);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateSurfaceEdgeSupport) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateSurfaceEdgeSupport);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveSurfaceEdgeSupport) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveSurfaceEdgeSupport);
      }
      if (payloadCase_ == PayloadOneofCase.AddLoadCase) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddLoadCase);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateLoadCase) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateLoadCase);
      }
      // Full trace with the earlier examples: Id of size 18 gives 20, ClientId 300 gives 3, Tick
      // 1,000,000 gives 4, Sequence 5 gives 2, SchemaVersion 1 gives 2, and an empty
      // RemoveLoadCase gives 3. With no unknown fields the result is 34.
      if (payloadCase_ == PayloadOneofCase.RemoveLoadCase) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveLoadCase);
      }
      if (payloadCase_ == PayloadOneofCase.AddLoadCombination) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddLoadCombination);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateLoadCombination) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateLoadCombination);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveLoadCombination) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveLoadCombination);
      }
      if (payloadCase_ == PayloadOneofCase.AddBlock) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddBlock);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateBlock) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateBlock);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveBlock) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveBlock);
      }
      // Set-style cases such as SetModelSettings are sized exactly like the add, update and remove
      // cases. Only the selected case matters, not what kind of change the payload describes.
      if (payloadCase_ == PayloadOneofCase.SetModelSettings) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetModelSettings);
      }
      if (payloadCase_ == PayloadOneofCase.SetSurfaceMeshOverride) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetSurfaceMeshOverride);
      }
      if (payloadCase_ == PayloadOneofCase.AddSavedView) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddSavedView);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveSavedView) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveSavedView);
      }
      if (payloadCase_ == PayloadOneofCase.SetHomeView) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetHomeView);
      }
      if (payloadCase_ == PayloadOneofCase.AddTag) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddTag);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateTag) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateTag);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveTag) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveTag);
      }
      if (payloadCase_ == PayloadOneofCase.AddTagAttachment) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddTagAttachment);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveTagAttachment) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveTagAttachment);
      }
      if (payloadCase_ == PayloadOneofCase.AddBlockDefinition) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddBlockDefinition);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateBlockDefinition) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateBlockDefinition);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveBlockDefinition) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveBlockDefinition);
      }
      if (payloadCase_ == PayloadOneofCase.AddBlockInstance) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddBlockInstance);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateBlockInstance) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateBlockInstance);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveBlockInstance) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveBlockInstance);
      }
      if (payloadCase_ == PayloadOneofCase.AddClipPlane) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddClipPlane);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateClipPlane) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateClipPlane);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveClipPlane) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveClipPlane);
      }
      if (payloadCase_ == PayloadOneofCase.AddScenario) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddScenario);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateScenario) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateScenario);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveScenario) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveScenario);
      }
      if (payloadCase_ == PayloadOneofCase.SetOverride) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetOverride);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveOverride) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveOverride);
      }
      if (payloadCase_ == PayloadOneofCase.AddSubModel) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddSubModel);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateSubModel) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateSubModel);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveSubModel) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveSubModel);
      }
      // These are independent if statements rather than else-if, so the remaining comparisons
      // still run after a match. The total is unaffected because no other case can equal
      // payloadCase_.
      if (payloadCase_ == PayloadOneofCase.ImportLoadSet) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ImportLoadSet);
      }
      if (payloadCase_ == PayloadOneofCase.RepinLoadSet) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RepinLoadSet);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveLoadSet) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveLoadSet);
      }
      if (payloadCase_ == PayloadOneofCase.AddTakedownEdge) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddTakedownEdge);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateTakedownEdge) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateTakedownEdge);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveTakedownEdge) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveTakedownEdge);
      }
      if (payloadCase_ == PayloadOneofCase.AddSettlementLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddSettlementLoad);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateSettlementLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateSettlementLoad);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveSettlementLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveSettlementLoad);
      }
      if (payloadCase_ == PayloadOneofCase.AddBoundaryTreatment) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddBoundaryTreatment);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateBoundaryTreatment) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateBoundaryTreatment);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveBoundaryTreatment) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveBoundaryTreatment);
      }
      if (payloadCase_ == PayloadOneofCase.AddTakedownBasis) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddTakedownBasis);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateTakedownBasis) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateTakedownBasis);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveTakedownBasis) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveTakedownBasis);
      }
      if (payloadCase_ == PayloadOneofCase.SetLineOffsetOverride) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetLineOffsetOverride);
      }
      if (payloadCase_ == PayloadOneofCase.SetSurfaceOffsetOverride) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetSurfaceOffsetOverride);
      }
      if (payloadCase_ == PayloadOneofCase.RenameSubModel) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RenameSubModel);
      }
      if (payloadCase_ == PayloadOneofCase.AddSubModelMembers) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddSubModelMembers);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveSubModelMembers) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveSubModelMembers);
      }
      if (payloadCase_ == PayloadOneofCase.SetSurfaceOpenings) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetSurfaceOpenings);
      }
      if (payloadCase_ == PayloadOneofCase.AddRiser) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddRiser);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateRiser) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateRiser);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveRiser) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveRiser);
      }
      if (payloadCase_ == PayloadOneofCase.AddFraming) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddFraming);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateFraming) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateFraming);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveFraming) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveFraming);
      }
      if (payloadCase_ == PayloadOneofCase.AddGridline) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddGridline);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateGridline) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateGridline);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveGridline) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveGridline);
      }
      if (payloadCase_ == PayloadOneofCase.AddMass) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddMass);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateMass) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateMass);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveMass) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveMass);
      }
      if (payloadCase_ == PayloadOneofCase.AddGridSeries) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddGridSeries);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateGridSeries) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateGridSeries);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveGridSeries) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveGridSeries);
      }
      if (payloadCase_ == PayloadOneofCase.AddReferenceDocument) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddReferenceDocument);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateReferenceDocument) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateReferenceDocument);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveReferenceDocument) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveReferenceDocument);
      }
      // A body of 16,384 bytes or more needs a three-byte length prefix. For example, a
      // SetSurfaceOutline body of exactly 16,384 bytes adds 2 + 3 + 16,384 = 16,389.
      if (payloadCase_ == PayloadOneofCase.SetSurfaceOutline) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetSurfaceOutline);
      }
      if (payloadCase_ == PayloadOneofCase.AddSurfaceLineLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddSurfaceLineLoad);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateSurfaceLineLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateSurfaceLineLoad);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveSurfaceLineLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveSurfaceLineLoad);
      }
      if (payloadCase_ == PayloadOneofCase.SetLineMemberName) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetLineMemberName);
      }
      if (payloadCase_ == PayloadOneofCase.AddFreePointLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddFreePointLoad);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateFreePointLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateFreePointLoad);
      }
      if (payloadCase_ == PayloadOneofCase.RemoveFreePointLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveFreePointLoad);
      }
      if (payloadCase_ == PayloadOneofCase.AddFreeLineLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddFreeLineLoad);
      }
      if (payloadCase_ == PayloadOneofCase.UpdateFreeLineLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpdateFreeLineLoad);
      }
      // This is the last payload branch. The order of the checks has no effect on the total, since
      // at most one of them contributes.
      if (payloadCase_ == PayloadOneofCase.RemoveFreeLineLoad) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveFreeLineLoad);
      }
      // _unknownFields holds fields read during parsing that this type does not recognise, and it
      // stays null when there were none. Its size already includes their own tags and values.
      // Adding it here keeps those bytes in the count so they are carried through when the message
      // is written again.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      // The result is the encoded length of this Command alone, with no length prefix of its own.
      // A caller embedding it in another message adds that prefix through ComputeMessageSize, just
      // as this method does for its nested fields.
      return size;
    }
  }
  #endregion
}
#endregion Designer generated code
