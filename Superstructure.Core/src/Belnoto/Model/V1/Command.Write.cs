/*
 * Serializes a Command message into protobuf binary wire format through Google.Protobuf's
 * buffer-based WriteContext. The header comes first: an Id submessage and four unsigned integers,
 * each skipped when it holds its default value. Next comes the one member of the payload oneof
 * that payloadCase_ selects, and last any unknown fields kept on the message. Each field is
 * written as a precomputed varint tag followed by its value, and the fields appear in ascending
 * field-number order. The method only reads the message's fields and changes nothing on it, so all
 * state it emits is set elsewhere on the partial class.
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
  /// Explicit IBufferMessage implementation that the library calls when writing through a
  /// WriteContext. The context is passed by ref, so each Write call advances the shared output
  /// position, and the order of the calls below is exactly the byte order on the wire. Nothing is
  /// returned: the bytes go into whatever buffer the caller's context wraps.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Presence of Id is tested on the backing field id_ rather than by comparing a value. An
    // assigned submessage is written even when all of its own fields are default, and it is
    // omitted entirely only when id_ is null.
    if (id_ != null) {
      // Tag 10 is (1 << 3) | 2, which means field 1 with wire type 2, length-delimited.
      // WriteMessage therefore follows the tag with the nested message's byte length and then its
      // bytes.
      output.WriteRawTag(10);
      output.WriteMessage(Id);
    }
    // The scalars follow proto3 rules: a zero value is not written at all, and a reader that finds
    // the field absent restores zero. This holds for ClientId, Tick, Sequence and SchemaVersion
    // alike, so a Command with every header scalar at zero emits no header bytes apart from Id.
    if (ClientId != 0) {
      // Tag 16 is (2 << 3) | 0, which means field 2 as a varint. The value is varint-encoded as
      // well, so 5 takes the single byte 5, while 300 takes two bytes, 172 and 2 (44 + 128 for the
      // continuation bit, then 2 × 128 = 256).
      output.WriteRawTag(16);
      output.WriteUInt32(ClientId);
    }
    // Tick is 64-bit, hence the 0UL comparison and WriteUInt64. Its tag, 24 = (3 << 3) | 0, marks
    // field 3 as a varint, and a large tick can take up to ten bytes on the wire.
    if (Tick != 0UL) {
      output.WriteRawTag(24);
      output.WriteUInt64(Tick);
    }
    // Tag 32 is (4 << 3) | 0, which means field 4 as a varint.
    if (Sequence != 0) {
      output.WriteRawTag(32);
      output.WriteUInt32(Sequence);
    }
    // Tag 40 is (5 << 3) | 0, which means field 5, the last header field before the payload.
    // Because it comes last, the header stays in ascending field order.
    if (SchemaVersion != 0) {
      output.WriteRawTag(40);
      output.WriteUInt32(SchemaVersion);
    }
    // Only one payload branch can match, because payloadCase_ holds a single enum value. Each
    // branch reads only the property of the active case, and if payloadCase_ equals none of the
    // cases listed, no payload bytes are written.
    if (payloadCase_ == PayloadOneofCase.AddNode) {
      // Payload field numbers are above 15, so their tags need two varint bytes, low seven bits
      // first with the continuation bit set on the first byte. Worked example: 162 & 127 = 34,
      // plus 6 × 128 = 768, gives 802 = (100 << 3) | 2, so AddNode is field 100, length-delimited.
      output.WriteRawTag(162, 6);
      output.WriteMessage(AddNode);
    }
    // Consecutive payload tags step by 8, since each field number is one higher and the wire type
    // stays 2. For example, 170,6 decodes to 810, field 101, and RemoveNode's 178,6 decodes to
    // 818, field 102.
    if (payloadCase_ == PayloadOneofCase.UpdateNode) {
      output.WriteRawTag(170, 6);
      output.WriteMessage(UpdateNode);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveNode) {
      output.WriteRawTag(178, 6);
      output.WriteMessage(RemoveNode);
    }
    // The numbering jumps between entity groups: 242,6 is 114 + 768 = 882, field 110, so this
    // method writes no field from 103 to 109.
    if (payloadCase_ == PayloadOneofCase.AddLineMember) {
      output.WriteRawTag(242, 6);
      output.WriteMessage(AddLineMember);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateLineMember) {
      output.WriteRawTag(250, 6);
      output.WriteMessage(UpdateLineMember);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveLineMember) {
      output.WriteRawTag(130, 7);
      output.WriteMessage(RemoveLineMember);
    }
    // 194,7 decodes to 66 + 7 × 128 = 962, field 120.
    if (payloadCase_ == PayloadOneofCase.AddSurfaceMember) {
      output.WriteRawTag(194, 7);
      output.WriteMessage(AddSurfaceMember);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateSurfaceMember) {
      output.WriteRawTag(202, 7);
      output.WriteMessage(UpdateSurfaceMember);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveSurfaceMember) {
      output.WriteRawTag(210, 7);
      output.WriteMessage(RemoveSurfaceMember);
    }
    // When adding 8 would push the first byte past 255, the low seven bits wrap and the second
    // byte increments instead. For example, 146,8 is 18 + 1024 = 1042, field 130.
    if (payloadCase_ == PayloadOneofCase.AddSection) {
      output.WriteRawTag(146, 8);
      output.WriteMessage(AddSection);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateSection) {
      output.WriteRawTag(154, 8);
      output.WriteMessage(UpdateSection);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveSection) {
      output.WriteRawTag(162, 8);
      output.WriteMessage(RemoveSection);
    }
    if (payloadCase_ == PayloadOneofCase.AddMaterial) {
      output.WriteRawTag(226, 8);
      output.WriteMessage(AddMaterial);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateMaterial) {
      output.WriteRawTag(234, 8);
      output.WriteMessage(UpdateMaterial);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveMaterial) {
      output.WriteRawTag(242, 8);
      output.WriteMessage(RemoveMaterial);
    }
    // 178,9 decodes to 50 + 1152 = 1202, field 150, the first of the node-load triple.
    if (payloadCase_ == PayloadOneofCase.AddNodeLoad) {
      output.WriteRawTag(178, 9);
      output.WriteMessage(AddNodeLoad);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateNodeLoad) {
      output.WriteRawTag(186, 9);
      output.WriteMessage(UpdateNodeLoad);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveNodeLoad) {
      output.WriteRawTag(194, 9);
      output.WriteMessage(RemoveNodeLoad);
    }
    if (payloadCase_ == PayloadOneofCase.AddMemberLoad) {
      output.WriteRawTag(130, 10);
      output.WriteMessage(AddMemberLoad);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateMemberLoad) {
      output.WriteRawTag(138, 10);
      output.WriteMessage(UpdateMemberLoad);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveMemberLoad) {
      output.WriteRawTag(146, 10);
      output.WriteMessage(RemoveMemberLoad);
    }
    if (payloadCase_ == PayloadOneofCase.AddSurfaceLoad) {
      output.WriteRawTag(210, 10);
      output.WriteMessage(AddSurfaceLoad);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateSurfaceLoad) {
      output.WriteRawTag(218, 10);
      output.WriteMessage(UpdateSurfaceLoad);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveSurfaceLoad) {
      output.WriteRawTag(226, 10);
      output.WriteMessage(RemoveSurfaceLoad);
    }
    if (payloadCase_ == PayloadOneofCase.AddNodeSupport) {
      output.WriteRawTag(162, 11);
      output.WriteMessage(AddNodeSupport);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateNodeSupport) {
      output.WriteRawTag(170, 11);
      output.WriteMessage(UpdateNodeSupport);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveNodeSupport) {
      output.WriteRawTag(178, 11);
      output.WriteMessage(RemoveNodeSupport);
    }
    if (payloadCase_ == PayloadOneofCase.AddSurfaceEdgeSupport) {
      output.WriteRawTag(242, 11);
      output.WriteMessage(AddSurfaceEdgeSupport);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateSurfaceEdgeSupport) {
      output.WriteRawTag(250, 11);
      output.WriteMessage(UpdateSurfaceEdgeSupport);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveSurfaceEdgeSupport) {
      output.WriteRawTag(130, 12);
      output.WriteMessage(RemoveSurfaceEdgeSupport);
    }
    // 194,12 decodes to 66 + 1536 = 1602, field 200.
    if (payloadCase_ == PayloadOneofCase.AddLoadCase) {
      output.WriteRawTag(194, 12);
      output.WriteMessage(AddLoadCase);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateLoadCase) {
      output.WriteRawTag(202, 12);
      output.WriteMessage(UpdateLoadCase);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveLoadCase) {
      output.WriteRawTag(210, 12);
      output.WriteMessage(RemoveLoadCase);
    }
    if (payloadCase_ == PayloadOneofCase.AddLoadCombination) {
      output.WriteRawTag(146, 13);
      output.WriteMessage(AddLoadCombination);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateLoadCombination) {
      output.WriteRawTag(154, 13);
      output.WriteMessage(UpdateLoadCombination);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveLoadCombination) {
      output.WriteRawTag(162, 13);
      output.WriteMessage(RemoveLoadCombination);
    }
    if (payloadCase_ == PayloadOneofCase.AddBlock) {
      output.WriteRawTag(226, 13);
      output.WriteMessage(AddBlock);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateBlock) {
      output.WriteRawTag(234, 13);
      output.WriteMessage(UpdateBlock);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveBlock) {
      output.WriteRawTag(242, 13);
      output.WriteMessage(RemoveBlock);
    }
    // Not every group has an add, update and remove triple. Model settings and surface mesh
    // override have only a Set form, written as field 230 (178,14 = 50 + 1792 = 1842) and field
    // 231.
    if (payloadCase_ == PayloadOneofCase.SetModelSettings) {
      output.WriteRawTag(178, 14);
      output.WriteMessage(SetModelSettings);
    }
    if (payloadCase_ == PayloadOneofCase.SetSurfaceMeshOverride) {
      output.WriteRawTag(186, 14);
      output.WriteMessage(SetSurfaceMeshOverride);
    }
    if (payloadCase_ == PayloadOneofCase.AddSavedView) {
      output.WriteRawTag(194, 14);
      output.WriteMessage(AddSavedView);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveSavedView) {
      output.WriteRawTag(202, 14);
      output.WriteMessage(RemoveSavedView);
    }
    if (payloadCase_ == PayloadOneofCase.SetHomeView) {
      output.WriteRawTag(210, 14);
      output.WriteMessage(SetHomeView);
    }
    // 130,15 decodes to 2 + 1920 = 1922, field 240. The tag, block definition, block instance,
    // clip plane and scenario branches then run through field 255 without gaps.
    if (payloadCase_ == PayloadOneofCase.AddTag) {
      output.WriteRawTag(130, 15);
      output.WriteMessage(AddTag);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateTag) {
      output.WriteRawTag(138, 15);
      output.WriteMessage(UpdateTag);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveTag) {
      output.WriteRawTag(146, 15);
      output.WriteMessage(RemoveTag);
    }
    if (payloadCase_ == PayloadOneofCase.AddTagAttachment) {
      output.WriteRawTag(154, 15);
      output.WriteMessage(AddTagAttachment);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveTagAttachment) {
      output.WriteRawTag(162, 15);
      output.WriteMessage(RemoveTagAttachment);
    }
    if (payloadCase_ == PayloadOneofCase.AddBlockDefinition) {
      output.WriteRawTag(170, 15);
      output.WriteMessage(AddBlockDefinition);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateBlockDefinition) {
      output.WriteRawTag(178, 15);
      output.WriteMessage(UpdateBlockDefinition);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveBlockDefinition) {
      output.WriteRawTag(186, 15);
      output.WriteMessage(RemoveBlockDefinition);
    }
    if (payloadCase_ == PayloadOneofCase.AddBlockInstance) {
      output.WriteRawTag(194, 15);
      output.WriteMessage(AddBlockInstance);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateBlockInstance) {
      output.WriteRawTag(202, 15);
      output.WriteMessage(UpdateBlockInstance);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveBlockInstance) {
      output.WriteRawTag(210, 15);
      output.WriteMessage(RemoveBlockInstance);
    }
    if (payloadCase_ == PayloadOneofCase.AddClipPlane) {
      output.WriteRawTag(218, 15);
      output.WriteMessage(AddClipPlane);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateClipPlane) {
      output.WriteRawTag(226, 15);
      output.WriteMessage(UpdateClipPlane);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveClipPlane) {
      output.WriteRawTag(234, 15);
      output.WriteMessage(RemoveClipPlane);
    }
    if (payloadCase_ == PayloadOneofCase.AddScenario) {
      output.WriteRawTag(242, 15);
      output.WriteMessage(AddScenario);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateScenario) {
      output.WriteRawTag(250, 15);
      output.WriteMessage(UpdateScenario);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveScenario) {
      // 130,16 decodes to 2 + 2048 = 2050, field 256. Field numbers this large still fit in a
      // two-byte tag, which reaches at most 16383 >> 3 = field 2047.
      output.WriteRawTag(130, 16);
      output.WriteMessage(RemoveScenario);
    }
    // SetOverride and RemoveOverride are fields 257 and 258. The area-load branch after them
    // starts at 162,16 = 34 + 2048 = 2082, field 260, so field 259 is not written here.
    if (payloadCase_ == PayloadOneofCase.SetOverride) {
      output.WriteRawTag(138, 16);
      output.WriteMessage(SetOverride);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveOverride) {
      output.WriteRawTag(146, 16);
      output.WriteMessage(RemoveOverride);
    }
    if (payloadCase_ == PayloadOneofCase.AddAreaLoad) {
      output.WriteRawTag(162, 16);
      output.WriteMessage(AddAreaLoad);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateAreaLoad) {
      output.WriteRawTag(170, 16);
      output.WriteMessage(UpdateAreaLoad);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveAreaLoad) {
      output.WriteRawTag(178, 16);
      output.WriteMessage(RemoveAreaLoad);
    }
    if (payloadCase_ == PayloadOneofCase.AddMemberPointLoad) {
      output.WriteRawTag(186, 16);
      output.WriteMessage(AddMemberPointLoad);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateMemberPointLoad) {
      output.WriteRawTag(194, 16);
      output.WriteMessage(UpdateMemberPointLoad);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveMemberPointLoad) {
      output.WriteRawTag(202, 16);
      output.WriteMessage(RemoveMemberPointLoad);
    }
    if (payloadCase_ == PayloadOneofCase.AddSubModel) {
      output.WriteRawTag(210, 16);
      output.WriteMessage(AddSubModel);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateSubModel) {
      output.WriteRawTag(218, 16);
      output.WriteMessage(UpdateSubModel);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveSubModel) {
      output.WriteRawTag(226, 16);
      output.WriteMessage(RemoveSubModel);
    }
    // Load-set commands use Import, Repin and Remove rather than add, update and remove. 234,16
    // decodes to 106 + 2048 = 2154, field 269, followed by fields 270 and 271.
    if (payloadCase_ == PayloadOneofCase.ImportLoadSet) {
      output.WriteRawTag(234, 16);
      output.WriteMessage(ImportLoadSet);
    }
    if (payloadCase_ == PayloadOneofCase.RepinLoadSet) {
      output.WriteRawTag(242, 16);
      output.WriteMessage(RepinLoadSet);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveLoadSet) {
      output.WriteRawTag(250, 16);
      output.WriteMessage(RemoveLoadSet);
    }
    if (payloadCase_ == PayloadOneofCase.AddTakedownEdge) {
      output.WriteRawTag(130, 17);
      output.WriteMessage(AddTakedownEdge);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateTakedownEdge) {
      output.WriteRawTag(138, 17);
      output.WriteMessage(UpdateTakedownEdge);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveTakedownEdge) {
      output.WriteRawTag(146, 17);
      output.WriteMessage(RemoveTakedownEdge);
    }
    if (payloadCase_ == PayloadOneofCase.AddSettlementLoad) {
      output.WriteRawTag(154, 17);
      output.WriteMessage(AddSettlementLoad);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateSettlementLoad) {
      output.WriteRawTag(162, 17);
      output.WriteMessage(UpdateSettlementLoad);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveSettlementLoad) {
      output.WriteRawTag(170, 17);
      output.WriteMessage(RemoveSettlementLoad);
    }
    if (payloadCase_ == PayloadOneofCase.AddBoundaryTreatment) {
      output.WriteRawTag(178, 17);
      output.WriteMessage(AddBoundaryTreatment);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateBoundaryTreatment) {
      output.WriteRawTag(186, 17);
      output.WriteMessage(UpdateBoundaryTreatment);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveBoundaryTreatment) {
      output.WriteRawTag(194, 17);
      output.WriteMessage(RemoveBoundaryTreatment);
    }
    if (payloadCase_ == PayloadOneofCase.AddTakedownBasis) {
      output.WriteRawTag(202, 17);
      output.WriteMessage(AddTakedownBasis);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateTakedownBasis) {
      output.WriteRawTag(210, 17);
      output.WriteMessage(UpdateTakedownBasis);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveTakedownBasis) {
      output.WriteRawTag(218, 17);
      output.WriteMessage(RemoveTakedownBasis);
    }
    // 226,17 decodes to 98 + 2176 = 2274, field 284. Both offset overrides have only a Set form.
    if (payloadCase_ == PayloadOneofCase.SetLineOffsetOverride) {
      output.WriteRawTag(226, 17);
      output.WriteMessage(SetLineOffsetOverride);
    }
    if (payloadCase_ == PayloadOneofCase.SetSurfaceOffsetOverride) {
      output.WriteRawTag(234, 17);
      output.WriteMessage(SetSurfaceOffsetOverride);
    }
    if (payloadCase_ == PayloadOneofCase.RenameSubModel) {
      output.WriteRawTag(242, 17);
      output.WriteMessage(RenameSubModel);
    }
    // The sub-model member commands are fields 287 (250,17 = 122 + 2176 = 2298) and 288 (130,18 =
    // 2 + 2304 = 2306).
    if (payloadCase_ == PayloadOneofCase.AddSubModelMembers) {
      output.WriteRawTag(250, 17);
      output.WriteMessage(AddSubModelMembers);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveSubModelMembers) {
      output.WriteRawTag(130, 18);
      output.WriteMessage(RemoveSubModelMembers);
    }
    if (payloadCase_ == PayloadOneofCase.SetSurfaceOpenings) {
      output.WriteRawTag(138, 18);
      output.WriteMessage(SetSurfaceOpenings);
    }
    if (payloadCase_ == PayloadOneofCase.AddRiser) {
      output.WriteRawTag(146, 18);
      output.WriteMessage(AddRiser);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateRiser) {
      output.WriteRawTag(154, 18);
      output.WriteMessage(UpdateRiser);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveRiser) {
      output.WriteRawTag(162, 18);
      output.WriteMessage(RemoveRiser);
    }
    if (payloadCase_ == PayloadOneofCase.AddFraming) {
      output.WriteRawTag(170, 18);
      output.WriteMessage(AddFraming);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateFraming) {
      output.WriteRawTag(178, 18);
      output.WriteMessage(UpdateFraming);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveFraming) {
      output.WriteRawTag(186, 18);
      output.WriteMessage(RemoveFraming);
    }
    if (payloadCase_ == PayloadOneofCase.AddGridline) {
      output.WriteRawTag(194, 18);
      output.WriteMessage(AddGridline);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateGridline) {
      output.WriteRawTag(202, 18);
      output.WriteMessage(UpdateGridline);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveGridline) {
      output.WriteRawTag(210, 18);
      output.WriteMessage(RemoveGridline);
    }
    if (payloadCase_ == PayloadOneofCase.AddMass) {
      output.WriteRawTag(218, 18);
      output.WriteMessage(AddMass);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateMass) {
      output.WriteRawTag(226, 18);
      output.WriteMessage(UpdateMass);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveMass) {
      output.WriteRawTag(234, 18);
      output.WriteMessage(RemoveMass);
    }
    if (payloadCase_ == PayloadOneofCase.AddGridSeries) {
      output.WriteRawTag(242, 18);
      output.WriteMessage(AddGridSeries);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateGridSeries) {
      output.WriteRawTag(250, 18);
      output.WriteMessage(UpdateGridSeries);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveGridSeries) {
      output.WriteRawTag(130, 19);
      output.WriteMessage(RemoveGridSeries);
    }
    if (payloadCase_ == PayloadOneofCase.AddReferenceDocument) {
      output.WriteRawTag(138, 19);
      output.WriteMessage(AddReferenceDocument);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateReferenceDocument) {
      output.WriteRawTag(146, 19);
      output.WriteMessage(UpdateReferenceDocument);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveReferenceDocument) {
      output.WriteRawTag(154, 19);
      output.WriteMessage(RemoveReferenceDocument);
    }
    // 162,19 decodes to 34 + 2432 = 2466, field 308. The next branch jumps to 226,19, field 316.
    if (payloadCase_ == PayloadOneofCase.SetSurfaceOutline) {
      output.WriteRawTag(162, 19);
      output.WriteMessage(SetSurfaceOutline);
    }
    if (payloadCase_ == PayloadOneofCase.AddSurfaceLineLoad) {
      output.WriteRawTag(226, 19);
      output.WriteMessage(AddSurfaceLineLoad);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateSurfaceLineLoad) {
      output.WriteRawTag(234, 19);
      output.WriteMessage(UpdateSurfaceLineLoad);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveSurfaceLineLoad) {
      output.WriteRawTag(242, 19);
      output.WriteMessage(RemoveSurfaceLineLoad);
    }
    // 250,19 decodes to 122 + 2432 = 2554, field 319.
    if (payloadCase_ == PayloadOneofCase.SetLineMemberName) {
      output.WriteRawTag(250, 19);
      output.WriteMessage(SetLineMemberName);
    }
    // 210,20 decodes to 82 + 2560 = 2642, field 330, after a gap covering 320 to 329.
    if (payloadCase_ == PayloadOneofCase.AddFreePointLoad) {
      output.WriteRawTag(210, 20);
      output.WriteMessage(AddFreePointLoad);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateFreePointLoad) {
      output.WriteRawTag(218, 20);
      output.WriteMessage(UpdateFreePointLoad);
    }
    if (payloadCase_ == PayloadOneofCase.RemoveFreePointLoad) {
      output.WriteRawTag(226, 20);
      output.WriteMessage(RemoveFreePointLoad);
    }
    if (payloadCase_ == PayloadOneofCase.AddFreeLineLoad) {
      output.WriteRawTag(234, 20);
      output.WriteMessage(AddFreeLineLoad);
    }
    if (payloadCase_ == PayloadOneofCase.UpdateFreeLineLoad) {
      output.WriteRawTag(242, 20);
      output.WriteMessage(UpdateFreeLineLoad);
    }
    // 250,20 decodes to 122 + 2560 = 2682, field 335, the highest field number this method writes.
    // Protobuf readers accept fields in any order, but keeping the branches sorted by field number
    // is what keeps the output ascending.
    if (payloadCase_ == PayloadOneofCase.RemoveFreeLineLoad) {
      output.WriteRawTag(250, 20);
      output.WriteMessage(RemoveFreeLineLoad);
    }
    // Unknown fields are appended after every known field, so data that passed through this
    // message goes back out with those fields included. When _unknownFields is null, nothing
    // follows the last known field.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }
}

#endregion

}

#endregion Designer generated code
