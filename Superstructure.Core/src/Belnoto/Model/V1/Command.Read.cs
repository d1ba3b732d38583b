/*
 * Decodes protobuf binary data into a Command message in place. A loop reads one tag at a time and
 * stops at the end of the input or at an end-group tag. Each tag goes to one of three places: the
 * five header fields (Id, ClientId, Tick, Sequence, SchemaVersion), one of the message-typed
 * payload alternatives whose current kind is tracked in payloadCase_, or the preserved
 * unknown-field set. Payload fields are read into a fresh builder that first absorbs the existing
 * payload when it is the same kind, so repeated occurrences merge. Only the protobuf runtime's
 * span-based parser is expected to drive this method through ParseContext.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Belnoto.Model.V1 {

  /// <summary>
  ///A wire-shape command. Carries a message-typed oneof over all mutation
  ///messages, plus input identity and schema version.
  /// </summary>
  public sealed partial class Command : pb::IMessage<Command>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Merges wire data into this instance rather than replacing it. Fields may arrive in any order
    /// and any number of times, as protobuf permits. Scalar header fields take the last value seen.
    /// The Id message and a same-kind payload accumulate across occurrences. Unrecognised tags are
    /// kept in _unknownFields. Calling it on a populated Command therefore layers the new bytes
    /// over the old state.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      // A protobuf tag packs the field number in the upper bits and the wire type in the low three
      // bits. For example, 802 is field 100 shifted left by three, plus wire type 2
      // (length-delimited).
      uint tag;
      // ReadTag yields 0 once the current limit is reached, which ends the loop. At the top level
      // that is the end of the buffer. When this Command is itself nested, it is the end of its
      // length-delimited bytes.
      while ((tag = input.ReadTag()) != 0)
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      } else {
      // The switch matches the whole tag, so both the field number and the wire type must agree.
      // If field 2 arrived as length-delimited (tag 18) instead of varint (tag 16), it would fall
      // to default and be kept as unknown instead of setting ClientId.
      switch(tag) {
          default:
            // Any tag absent from the cases below, including a known field number with an
            // unexpected wire type, is stored rather than dropped. That way it can be written back
            // out on serialisation. MergeFieldFrom returns the set to keep, creating one when the
            // field is null.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Tag 10 is field 1 with wire type 2 (1 shifted left 3, plus 2). The Uuid identity is
          // length-delimited like every message field.
          case 10: {
            // The Uuid is created only when none exists yet. A second Id occurrence therefore
            // merges into the same instance instead of replacing it, which is standard protobuf
            // message-merge behaviour.
            if (id_ == null) {
              Id = new global::Belnoto.Model.V1.Uuid();
            }
            // ReadMessage reads the length prefix, then parses exactly that many bytes into Id
            // through the Uuid's own parser before returning to this loop.
            input.ReadMessage(Id);
            break;
          }
          // Tag 16 is field 2 as a varint (2 shifted left 3, plus 0). If the field repeats, the
          // later value overwrites the earlier one.
          case 16: {
            ClientId = input.ReadUInt32();
            break;
          }
          // Tag 24 is field 3, varint-encoded. It is read as an unsigned 64-bit value, so Tick
          // spans the full ulong range.
          case 24: {
            Tick = input.ReadUInt64();
            break;
          }
          // Tag 32 is field 4, varint. The last occurrence on the wire decides Sequence.
          case 32: {
            Sequence = input.ReadUInt32();
            break;
          }
          // Tag 40 is field 5, varint. SchemaVersion is decoded like the other header scalars, and
          // nothing here rejects any particular value.
          case 40: {
            SchemaVersion = input.ReadUInt32();
            break;
          }
          // Tag 802 is field 100, the first payload alternative. Every payload case follows the
          // same steps: build an empty message, pre-fill it from the current payload only if it is
          // already this kind, parse the wire bytes over it, then assign it.
          case 802: {
            global::Belnoto.Model.V1.AddNode subBuilder = new global::Belnoto.Model.V1.AddNode();
            // The pre-fill only happens when the current payload is this same kind. A payload of
            // another kind is not blended in, and the result holds only the newly read bytes.
            if (payloadCase_ == PayloadOneofCase.AddNode) {
              subBuilder.MergeFrom(AddNode);
            }
            // Parsing goes into the local builder first. If ReadMessage throws on malformed data,
            // the assignment below never runs and the payload held before this field stays in
            // place.
            input.ReadMessage(subBuilder);
            // Assignment happens only after a successful read. It records the new payload through
            // the property, which also sets the payload kind.
            AddNode = subBuilder;
            break;
          }
          // Tag 810 is field 101 (101 times 8 plus 2). UpdateNode merges with an existing
          // UpdateNode payload, and otherwise starts empty.
          case 810: {
            global::Belnoto.Model.V1.UpdateNode subBuilder = new global::Belnoto.Model.V1.UpdateNode();
            if (payloadCase_ == PayloadOneofCase.UpdateNode) {
              subBuilder.MergeFrom(UpdateNode);
            }
            input.ReadMessage(subBuilder);
            UpdateNode = subBuilder;
            break;
          }
          // Tag 818 is field 102. It follows the same merge-if-same-kind pattern as the node cases
          // above.
          case 818: {
            global::Belnoto.Model.V1.RemoveNode subBuilder = new global::Belnoto.Model.V1.RemoveNode();
            if (payloadCase_ == PayloadOneofCase.RemoveNode) {
              subBuilder.MergeFrom(RemoveNode);
            }
            input.ReadMessage(subBuilder);
            RemoveNode = subBuilder;
            break;
          }
          // Tag 882 is field 110. The line-member group starts a new block of ten field numbers:
          // 110, 111 and 112.
          case 882: {
            global::Belnoto.Model.V1.AddLineMember subBuilder = new global::Belnoto.Model.V1.AddLineMember();
            if (payloadCase_ == PayloadOneofCase.AddLineMember) {
              subBuilder.MergeFrom(AddLineMember);
            }
            input.ReadMessage(subBuilder);
            AddLineMember = subBuilder;
            break;
          }
          // Tag 890 is field 111. UpdateLineMember bytes merge over an existing UpdateLineMember
          // payload, if that is the current kind.
          case 890: {
            global::Belnoto.Model.V1.UpdateLineMember subBuilder = new global::Belnoto.Model.V1.UpdateLineMember();
            if (payloadCase_ == PayloadOneofCase.UpdateLineMember) {
              subBuilder.MergeFrom(UpdateLineMember);
            }
            input.ReadMessage(subBuilder);
            UpdateLineMember = subBuilder;
            break;
          }
          // Tag 898 is field 112, the removal entry of the line-member block.
          case 898: {
            global::Belnoto.Model.V1.RemoveLineMember subBuilder = new global::Belnoto.Model.V1.RemoveLineMember();
            if (payloadCase_ == PayloadOneofCase.RemoveLineMember) {
              subBuilder.MergeFrom(RemoveLineMember);
            }
            input.ReadMessage(subBuilder);
            RemoveLineMember = subBuilder;
            break;
          }
          // Tag 962 is field 120. The surface-member block occupies fields 120 to 122.
          case 962: {
            global::Belnoto.Model.V1.AddSurfaceMember subBuilder = new global::Belnoto.Model.V1.AddSurfaceMember();
            if (payloadCase_ == PayloadOneofCase.AddSurfaceMember) {
              subBuilder.MergeFrom(AddSurfaceMember);
            }
            input.ReadMessage(subBuilder);
            AddSurfaceMember = subBuilder;
            break;
          }
          // Tag 970 is field 121. A repeated UpdateSurfaceMember on the wire accumulates into one
          // payload.
          case 970: {
            global::Belnoto.Model.V1.UpdateSurfaceMember subBuilder = new global::Belnoto.Model.V1.UpdateSurfaceMember();
            if (payloadCase_ == PayloadOneofCase.UpdateSurfaceMember) {
              subBuilder.MergeFrom(UpdateSurfaceMember);
            }
            input.ReadMessage(subBuilder);
            UpdateSurfaceMember = subBuilder;
            break;
          }
          // Tag 978 is field 122. It closes the surface-member block.
          case 978: {
            global::Belnoto.Model.V1.RemoveSurfaceMember subBuilder = new global::Belnoto.Model.V1.RemoveSurfaceMember();
            if (payloadCase_ == PayloadOneofCase.RemoveSurfaceMember) {
              subBuilder.MergeFrom(RemoveSurfaceMember);
            }
            input.ReadMessage(subBuilder);
            RemoveSurfaceMember = subBuilder;
            break;
          }
          // Tag 1042 is field 130, the start of the section block (130 to 132).
          case 1042: {
            global::Belnoto.Model.V1.AddSection subBuilder = new global::Belnoto.Model.V1.AddSection();
            if (payloadCase_ == PayloadOneofCase.AddSection) {
              subBuilder.MergeFrom(AddSection);
            }
            input.ReadMessage(subBuilder);
            AddSection = subBuilder;
            break;
          }
          // Tag 1050 is field 131. UpdateSection bytes start from a copy of the current
          // UpdateSection payload when one is held.
          case 1050: {
            global::Belnoto.Model.V1.UpdateSection subBuilder = new global::Belnoto.Model.V1.UpdateSection();
            if (payloadCase_ == PayloadOneofCase.UpdateSection) {
              subBuilder.MergeFrom(UpdateSection);
            }
            input.ReadMessage(subBuilder);
            UpdateSection = subBuilder;
            break;
          }
          // Tag 1058 is field 132. It is the removal counterpart in the section block.
          case 1058: {
            global::Belnoto.Model.V1.RemoveSection subBuilder = new global::Belnoto.Model.V1.RemoveSection();
            if (payloadCase_ == PayloadOneofCase.RemoveSection) {
              subBuilder.MergeFrom(RemoveSection);
            }
            input.ReadMessage(subBuilder);
            RemoveSection = subBuilder;
            break;
          }
          // Tag 1122 is field 140, the start of the material block at fields 140 to 142.
          case 1122: {
            global::Belnoto.Model.V1.AddMaterial subBuilder = new global::Belnoto.Model.V1.AddMaterial();
            if (payloadCase_ == PayloadOneofCase.AddMaterial) {
              subBuilder.MergeFrom(AddMaterial);
            }
            input.ReadMessage(subBuilder);
            AddMaterial = subBuilder;
            break;
          }
          // Tag 1130 is field 141. It merges only into an UpdateMaterial payload, never into
          // another kind.
          case 1130: {
            global::Belnoto.Model.V1.UpdateMaterial subBuilder = new global::Belnoto.Model.V1.UpdateMaterial();
            if (payloadCase_ == PayloadOneofCase.UpdateMaterial) {
              subBuilder.MergeFrom(UpdateMaterial);
            }
            input.ReadMessage(subBuilder);
            UpdateMaterial = subBuilder;
            break;
          }
          // Tag 1138 is field 142. It ends the material block.
          case 1138: {
            global::Belnoto.Model.V1.RemoveMaterial subBuilder = new global::Belnoto.Model.V1.RemoveMaterial();
            if (payloadCase_ == PayloadOneofCase.RemoveMaterial) {
              subBuilder.MergeFrom(RemoveMaterial);
            }
            input.ReadMessage(subBuilder);
            RemoveMaterial = subBuilder;
            break;
          }
          // Tag 1202 is field 150. The node-load block spans fields 150 to 152.
          case 1202: {
            global::Belnoto.Model.V1.AddNodeLoad subBuilder = new global::Belnoto.Model.V1.AddNodeLoad();
            if (payloadCase_ == PayloadOneofCase.AddNodeLoad) {
              subBuilder.MergeFrom(AddNodeLoad);
            }
            input.ReadMessage(subBuilder);
            AddNodeLoad = subBuilder;
            break;
          }
          // Tag 1210 is field 151. This is the same-kind merge again, with the existing
          // UpdateNodeLoad copied in first.
          case 1210: {
            global::Belnoto.Model.V1.UpdateNodeLoad subBuilder = new global::Belnoto.Model.V1.UpdateNodeLoad();
            if (payloadCase_ == PayloadOneofCase.UpdateNodeLoad) {
              subBuilder.MergeFrom(UpdateNodeLoad);
            }
            input.ReadMessage(subBuilder);
            UpdateNodeLoad = subBuilder;
            break;
          }
          // Tag 1218 is field 152, the removal entry for node loads.
          case 1218: {
            global::Belnoto.Model.V1.RemoveNodeLoad subBuilder = new global::Belnoto.Model.V1.RemoveNodeLoad();
            if (payloadCase_ == PayloadOneofCase.RemoveNodeLoad) {
              subBuilder.MergeFrom(RemoveNodeLoad);
            }
            input.ReadMessage(subBuilder);
            RemoveNodeLoad = subBuilder;
            break;
          }
          // Tag 1282 is field 160, which opens the member-load block at 160 to 162.
          case 1282: {
            global::Belnoto.Model.V1.AddMemberLoad subBuilder = new global::Belnoto.Model.V1.AddMemberLoad();
            if (payloadCase_ == PayloadOneofCase.AddMemberLoad) {
              subBuilder.MergeFrom(AddMemberLoad);
            }
            input.ReadMessage(subBuilder);
            AddMemberLoad = subBuilder;
            break;
          }
          // Tag 1290 is field 161. Repeated occurrences fold into one UpdateMemberLoad.
          case 1290: {
            global::Belnoto.Model.V1.UpdateMemberLoad subBuilder = new global::Belnoto.Model.V1.UpdateMemberLoad();
            if (payloadCase_ == PayloadOneofCase.UpdateMemberLoad) {
              subBuilder.MergeFrom(UpdateMemberLoad);
            }
            input.ReadMessage(subBuilder);
            UpdateMemberLoad = subBuilder;
            break;
          }
          // Tag 1298 is field 162. It closes the member-load block.
          case 1298: {
            global::Belnoto.Model.V1.RemoveMemberLoad subBuilder = new global::Belnoto.Model.V1.RemoveMemberLoad();
            if (payloadCase_ == PayloadOneofCase.RemoveMemberLoad) {
              subBuilder.MergeFrom(RemoveMemberLoad);
            }
            input.ReadMessage(subBuilder);
            RemoveMemberLoad = subBuilder;
            break;
          }
          // Tag 1362 is field 170. The surface-load block covers fields 170 to 172.
          case 1362: {
            global::Belnoto.Model.V1.AddSurfaceLoad subBuilder = new global::Belnoto.Model.V1.AddSurfaceLoad();
            if (payloadCase_ == PayloadOneofCase.AddSurfaceLoad) {
              subBuilder.MergeFrom(AddSurfaceLoad);
            }
            input.ReadMessage(subBuilder);
            AddSurfaceLoad = subBuilder;
            break;
          }
          // Tag 1370 is field 171. It merges over an existing UpdateSurfaceLoad when that is the
          // held kind.
          case 1370: {
            global::Belnoto.Model.V1.UpdateSurfaceLoad subBuilder = new global::Belnoto.Model.V1.UpdateSurfaceLoad();
            if (payloadCase_ == PayloadOneofCase.UpdateSurfaceLoad) {
              subBuilder.MergeFrom(UpdateSurfaceLoad);
            }
            input.ReadMessage(subBuilder);
            UpdateSurfaceLoad = subBuilder;
            break;
          }
          // Tag 1378 is field 172, the surface-load removal.
          case 1378: {
            global::Belnoto.Model.V1.RemoveSurfaceLoad subBuilder = new global::Belnoto.Model.V1.RemoveSurfaceLoad();
            if (payloadCase_ == PayloadOneofCase.RemoveSurfaceLoad) {
              subBuilder.MergeFrom(RemoveSurfaceLoad);
            }
            input.ReadMessage(subBuilder);
            RemoveSurfaceLoad = subBuilder;
            break;
          }
          // Tag 1442 is field 180, the start of the node-support block (180 to 182).
          case 1442: {
            global::Belnoto.Model.V1.AddNodeSupport subBuilder = new global::Belnoto.Model.V1.AddNodeSupport();
            if (payloadCase_ == PayloadOneofCase.AddNodeSupport) {
              subBuilder.MergeFrom(AddNodeSupport);
            }
            input.ReadMessage(subBuilder);
            AddNodeSupport = subBuilder;
            break;
          }
          // Tag 1450 is field 181. A prior UpdateNodeSupport payload is copied into the builder
          // before parsing.
          case 1450: {
            global::Belnoto.Model.V1.UpdateNodeSupport subBuilder = new global::Belnoto.Model.V1.UpdateNodeSupport();
            if (payloadCase_ == PayloadOneofCase.UpdateNodeSupport) {
              subBuilder.MergeFrom(UpdateNodeSupport);
            }
            input.ReadMessage(subBuilder);
            UpdateNodeSupport = subBuilder;
            break;
          }
          // Tag 1458 is field 182. It ends the node-support block.
          case 1458: {
            global::Belnoto.Model.V1.RemoveNodeSupport subBuilder = new global::Belnoto.Model.V1.RemoveNodeSupport();
            if (payloadCase_ == PayloadOneofCase.RemoveNodeSupport) {
              subBuilder.MergeFrom(RemoveNodeSupport);
            }
            input.ReadMessage(subBuilder);
            RemoveNodeSupport = subBuilder;
            break;
          }
          // Tag 1522 is field 190. The surface-edge-support block uses fields 190 to 192.
          case 1522: {
            global::Belnoto.Model.V1.AddSurfaceEdgeSupport subBuilder = new global::Belnoto.Model.V1.AddSurfaceEdgeSupport();
            if (payloadCase_ == PayloadOneofCase.AddSurfaceEdgeSupport) {
              subBuilder.MergeFrom(AddSurfaceEdgeSupport);
            }
            input.ReadMessage(subBuilder);
            AddSurfaceEdgeSupport = subBuilder;
            break;
          }
          // Tag 1530 is field 191. It follows the same merge-then-assign steps as every payload
          // case.
          case 1530: {
            global::Belnoto.Model.V1.UpdateSurfaceEdgeSupport subBuilder = new global::Belnoto.Model.V1.UpdateSurfaceEdgeSupport();
            if (payloadCase_ == PayloadOneofCase.UpdateSurfaceEdgeSupport) {
              subBuilder.MergeFrom(UpdateSurfaceEdgeSupport);
            }
            input.ReadMessage(subBuilder);
            UpdateSurfaceEdgeSupport = subBuilder;
            break;
          }
          // Tag 1538 is field 192, the removal entry of this block.
          case 1538: {
            global::Belnoto.Model.V1.RemoveSurfaceEdgeSupport subBuilder = new global::Belnoto.Model.V1.RemoveSurfaceEdgeSupport();
            if (payloadCase_ == PayloadOneofCase.RemoveSurfaceEdgeSupport) {
              subBuilder.MergeFrom(RemoveSurfaceEdgeSupport);
            }
            input.ReadMessage(subBuilder);
            RemoveSurfaceEdgeSupport = subBuilder;
            break;
          }
          // Tag 1602 is field 200, which starts the load-case block at 200 to 202.
          case 1602: {
            global::Belnoto.Model.V1.AddLoadCase subBuilder = new global::Belnoto.Model.V1.AddLoadCase();
            if (payloadCase_ == PayloadOneofCase.AddLoadCase) {
              subBuilder.MergeFrom(AddLoadCase);
            }
            input.ReadMessage(subBuilder);
            AddLoadCase = subBuilder;
            break;
          }
          // Tag 1610 is field 201. Successive UpdateLoadCase fields combine into one payload.
          case 1610: {
            global::Belnoto.Model.V1.UpdateLoadCase subBuilder = new global::Belnoto.Model.V1.UpdateLoadCase();
            if (payloadCase_ == PayloadOneofCase.UpdateLoadCase) {
              subBuilder.MergeFrom(UpdateLoadCase);
            }
            input.ReadMessage(subBuilder);
            UpdateLoadCase = subBuilder;
            break;
          }
          // Tag 1618 is field 202. It closes the load-case block.
          case 1618: {
            global::Belnoto.Model.V1.RemoveLoadCase subBuilder = new global::Belnoto.Model.V1.RemoveLoadCase();
            if (payloadCase_ == PayloadOneofCase.RemoveLoadCase) {
              subBuilder.MergeFrom(RemoveLoadCase);
            }
            input.ReadMessage(subBuilder);
            RemoveLoadCase = subBuilder;
            break;
          }
          // Tag 1682 is field 210. The load-combination block spans 210 to 212.
          case 1682: {
            global::Belnoto.Model.V1.AddLoadCombination subBuilder = new global::Belnoto.Model.V1.AddLoadCombination();
            if (payloadCase_ == PayloadOneofCase.AddLoadCombination) {
              subBuilder.MergeFrom(AddLoadCombination);
            }
            input.ReadMessage(subBuilder);
            AddLoadCombination = subBuilder;
            break;
          }
          // Tag 1690 is field 211. It merges into an UpdateLoadCombination payload only if one is
          // already held.
          case 1690: {
            global::Belnoto.Model.V1.UpdateLoadCombination subBuilder = new global::Belnoto.Model.V1.UpdateLoadCombination();
            if (payloadCase_ == PayloadOneofCase.UpdateLoadCombination) {
              subBuilder.MergeFrom(UpdateLoadCombination);
            }
            input.ReadMessage(subBuilder);
            UpdateLoadCombination = subBuilder;
            break;
          }
          // Tag 1698 is field 212, the load-combination removal.
          case 1698: {
            global::Belnoto.Model.V1.RemoveLoadCombination subBuilder = new global::Belnoto.Model.V1.RemoveLoadCombination();
            if (payloadCase_ == PayloadOneofCase.RemoveLoadCombination) {
              subBuilder.MergeFrom(RemoveLoadCombination);
            }
            input.ReadMessage(subBuilder);
            RemoveLoadCombination = subBuilder;
            break;
          }
          // Tag 1762 is field 220, which opens the block group at fields 220 to 222.
          case 1762: {
            global::Belnoto.Model.V1.AddBlock subBuilder = new global::Belnoto.Model.V1.AddBlock();
            if (payloadCase_ == PayloadOneofCase.AddBlock) {
              subBuilder.MergeFrom(AddBlock);
            }
            input.ReadMessage(subBuilder);
            AddBlock = subBuilder;
            break;
          }
          // Tag 1770 is field 221. The existing UpdateBlock payload is the base for the new bytes.
          case 1770: {
            global::Belnoto.Model.V1.UpdateBlock subBuilder = new global::Belnoto.Model.V1.UpdateBlock();
            if (payloadCase_ == PayloadOneofCase.UpdateBlock) {
              subBuilder.MergeFrom(UpdateBlock);
            }
            input.ReadMessage(subBuilder);
            UpdateBlock = subBuilder;
            break;
          }
          // Tag 1778 is field 222. It ends that group.
          case 1778: {
            global::Belnoto.Model.V1.RemoveBlock subBuilder = new global::Belnoto.Model.V1.RemoveBlock();
            if (payloadCase_ == PayloadOneofCase.RemoveBlock) {
              subBuilder.MergeFrom(RemoveBlock);
            }
            input.ReadMessage(subBuilder);
            RemoveBlock = subBuilder;
            break;
          }
          // Tag 1842 is field 230. From here the field numbers run consecutively through 234
          // instead of in groups of three.
          case 1842: {
            global::Belnoto.Model.V1.SetModelSettings subBuilder = new global::Belnoto.Model.V1.SetModelSettings();
            if (payloadCase_ == PayloadOneofCase.SetModelSettings) {
              subBuilder.MergeFrom(SetModelSettings);
            }
            input.ReadMessage(subBuilder);
            SetModelSettings = subBuilder;
            break;
          }
          // Tag 1850 is field 231. SetSurfaceMeshOverride merges with an existing payload of the
          // same kind.
          case 1850: {
            global::Belnoto.Model.V1.SetSurfaceMeshOverride subBuilder = new global::Belnoto.Model.V1.SetSurfaceMeshOverride();
            if (payloadCase_ == PayloadOneofCase.SetSurfaceMeshOverride) {
              subBuilder.MergeFrom(SetSurfaceMeshOverride);
            }
            input.ReadMessage(subBuilder);
            SetSurfaceMeshOverride = subBuilder;
            break;
          }
          // Tag 1858 is field 232. Saved views have add and remove entries only, at fields 232 and
          // 233.
          case 1858: {
            global::Belnoto.Model.V1.AddSavedView subBuilder = new global::Belnoto.Model.V1.AddSavedView();
            if (payloadCase_ == PayloadOneofCase.AddSavedView) {
              subBuilder.MergeFrom(AddSavedView);
            }
            input.ReadMessage(subBuilder);
            AddSavedView = subBuilder;
            break;
          }
          // Tag 1866 is field 233. It pairs with AddSavedView at field 232.
          case 1866: {
            global::Belnoto.Model.V1.RemoveSavedView subBuilder = new global::Belnoto.Model.V1.RemoveSavedView();
            if (payloadCase_ == PayloadOneofCase.RemoveSavedView) {
              subBuilder.MergeFrom(RemoveSavedView);
            }
            input.ReadMessage(subBuilder);
            RemoveSavedView = subBuilder;
            break;
          }
          // Tag 1874 is field 234. It ends the consecutive run that began at field 230.
          case 1874: {
            global::Belnoto.Model.V1.SetHomeView subBuilder = new global::Belnoto.Model.V1.SetHomeView();
            if (payloadCase_ == PayloadOneofCase.SetHomeView) {
              subBuilder.MergeFrom(SetHomeView);
            }
            input.ReadMessage(subBuilder);
            SetHomeView = subBuilder;
            break;
          }
          // Tag 1922 is field 240. Tags occupy fields 240 to 242, and tag attachments follow at
          // 243 and 244.
          case 1922: {
            global::Belnoto.Model.V1.AddTag subBuilder = new global::Belnoto.Model.V1.AddTag();
            if (payloadCase_ == PayloadOneofCase.AddTag) {
              subBuilder.MergeFrom(AddTag);
            }
            input.ReadMessage(subBuilder);
            AddTag = subBuilder;
            break;
          }
          // Tag 1930 is field 241. UpdateTag bytes layer over an existing UpdateTag payload.
          case 1930: {
            global::Belnoto.Model.V1.UpdateTag subBuilder = new global::Belnoto.Model.V1.UpdateTag();
            if (payloadCase_ == PayloadOneofCase.UpdateTag) {
              subBuilder.MergeFrom(UpdateTag);
            }
            input.ReadMessage(subBuilder);
            UpdateTag = subBuilder;
            break;
          }
          // Tag 1938 is field 242, the tag removal.
          case 1938: {
            global::Belnoto.Model.V1.RemoveTag subBuilder = new global::Belnoto.Model.V1.RemoveTag();
            if (payloadCase_ == PayloadOneofCase.RemoveTag) {
              subBuilder.MergeFrom(RemoveTag);
            }
            input.ReadMessage(subBuilder);
            RemoveTag = subBuilder;
            break;
          }
          // Tag 1946 is field 243. It attaches a payload kind distinct from AddTag, so the two
          // never merge with each other.
          case 1946: {
            global::Belnoto.Model.V1.AddTagAttachment subBuilder = new global::Belnoto.Model.V1.AddTagAttachment();
            if (payloadCase_ == PayloadOneofCase.AddTagAttachment) {
              subBuilder.MergeFrom(AddTagAttachment);
            }
            input.ReadMessage(subBuilder);
            AddTagAttachment = subBuilder;
            break;
          }
          // Tag 1954 is field 244. It pairs with AddTagAttachment.
          case 1954: {
            global::Belnoto.Model.V1.RemoveTagAttachment subBuilder = new global::Belnoto.Model.V1.RemoveTagAttachment();
            if (payloadCase_ == PayloadOneofCase.RemoveTagAttachment) {
              subBuilder.MergeFrom(RemoveTagAttachment);
            }
            input.ReadMessage(subBuilder);
            RemoveTagAttachment = subBuilder;
            break;
          }
          // Tag 1962 is field 245. The block-definition entries take fields 245 to 247.
          case 1962: {
            global::Belnoto.Model.V1.AddBlockDefinition subBuilder = new global::Belnoto.Model.V1.AddBlockDefinition();
            if (payloadCase_ == PayloadOneofCase.AddBlockDefinition) {
              subBuilder.MergeFrom(AddBlockDefinition);
            }
            input.ReadMessage(subBuilder);
            AddBlockDefinition = subBuilder;
            break;
          }
          // Tag 1970 is field 246. It uses the same-kind merge of the preceding cases.
          case 1970: {
            global::Belnoto.Model.V1.UpdateBlockDefinition subBuilder = new global::Belnoto.Model.V1.UpdateBlockDefinition();
            if (payloadCase_ == PayloadOneofCase.UpdateBlockDefinition) {
              subBuilder.MergeFrom(UpdateBlockDefinition);
            }
            input.ReadMessage(subBuilder);
            UpdateBlockDefinition = subBuilder;
            break;
          }
          // Tag 1978 is field 247. It ends the block-definition entries.
          case 1978: {
            global::Belnoto.Model.V1.RemoveBlockDefinition subBuilder = new global::Belnoto.Model.V1.RemoveBlockDefinition();
            if (payloadCase_ == PayloadOneofCase.RemoveBlockDefinition) {
              subBuilder.MergeFrom(RemoveBlockDefinition);
            }
            input.ReadMessage(subBuilder);
            RemoveBlockDefinition = subBuilder;
            break;
          }
          // Tag 1986 is field 248. Block instances use fields 248 to 250.
          case 1986: {
            global::Belnoto.Model.V1.AddBlockInstance subBuilder = new global::Belnoto.Model.V1.AddBlockInstance();
            if (payloadCase_ == PayloadOneofCase.AddBlockInstance) {
              subBuilder.MergeFrom(AddBlockInstance);
            }
            input.ReadMessage(subBuilder);
            AddBlockInstance = subBuilder;
            break;
          }
          // Tag 1994 is field 249. A held UpdateBlockInstance is copied into the builder first.
          case 1994: {
            global::Belnoto.Model.V1.UpdateBlockInstance subBuilder = new global::Belnoto.Model.V1.UpdateBlockInstance();
            if (payloadCase_ == PayloadOneofCase.UpdateBlockInstance) {
              subBuilder.MergeFrom(UpdateBlockInstance);
            }
            input.ReadMessage(subBuilder);
            UpdateBlockInstance = subBuilder;
            break;
          }
          // Tag 2002 is field 250 (250 times 8 plus 2). It removes a block instance.
          case 2002: {
            global::Belnoto.Model.V1.RemoveBlockInstance subBuilder = new global::Belnoto.Model.V1.RemoveBlockInstance();
            if (payloadCase_ == PayloadOneofCase.RemoveBlockInstance) {
              subBuilder.MergeFrom(RemoveBlockInstance);
            }
            input.ReadMessage(subBuilder);
            RemoveBlockInstance = subBuilder;
            break;
          }
          // Tag 2010 is field 251. Clip planes take fields 251 to 253.
          case 2010: {
            global::Belnoto.Model.V1.AddClipPlane subBuilder = new global::Belnoto.Model.V1.AddClipPlane();
            if (payloadCase_ == PayloadOneofCase.AddClipPlane) {
              subBuilder.MergeFrom(AddClipPlane);
            }
            input.ReadMessage(subBuilder);
            AddClipPlane = subBuilder;
            break;
          }
          // Tag 2018 is field 252. Repeated UpdateClipPlane fields merge into one.
          case 2018: {
            global::Belnoto.Model.V1.UpdateClipPlane subBuilder = new global::Belnoto.Model.V1.UpdateClipPlane();
            if (payloadCase_ == PayloadOneofCase.UpdateClipPlane) {
              subBuilder.MergeFrom(UpdateClipPlane);
            }
            input.ReadMessage(subBuilder);
            UpdateClipPlane = subBuilder;
            break;
          }
          // Tag 2026 is field 253. It ends the clip-plane entries.
          case 2026: {
            global::Belnoto.Model.V1.RemoveClipPlane subBuilder = new global::Belnoto.Model.V1.RemoveClipPlane();
            if (payloadCase_ == PayloadOneofCase.RemoveClipPlane) {
              subBuilder.MergeFrom(RemoveClipPlane);
            }
            input.ReadMessage(subBuilder);
            RemoveClipPlane = subBuilder;
            break;
          }
          // Tag 2034 is field 254. Scenarios take fields 254 to 256.
          case 2034: {
            global::Belnoto.Model.V1.AddScenario subBuilder = new global::Belnoto.Model.V1.AddScenario();
            if (payloadCase_ == PayloadOneofCase.AddScenario) {
              subBuilder.MergeFrom(AddScenario);
            }
            input.ReadMessage(subBuilder);
            AddScenario = subBuilder;
            break;
          }
          // Tag 2042 is field 255. It merges over a current UpdateScenario payload.
          case 2042: {
            global::Belnoto.Model.V1.UpdateScenario subBuilder = new global::Belnoto.Model.V1.UpdateScenario();
            if (payloadCase_ == PayloadOneofCase.UpdateScenario) {
              subBuilder.MergeFrom(UpdateScenario);
            }
            input.ReadMessage(subBuilder);
            UpdateScenario = subBuilder;
            break;
          }
          // Tag 2050 is field 256, the scenario removal.
          case 2050: {
            global::Belnoto.Model.V1.RemoveScenario subBuilder = new global::Belnoto.Model.V1.RemoveScenario();
            if (payloadCase_ == PayloadOneofCase.RemoveScenario) {
              subBuilder.MergeFrom(RemoveScenario);
            }
            input.ReadMessage(subBuilder);
            RemoveScenario = subBuilder;
            break;
          }
          // Tag 2058 is field 257. Overrides have set and remove entries at 257 and 258.
          case 2058: {
            global::Belnoto.Model.V1.SetOverride subBuilder = new global::Belnoto.Model.V1.SetOverride();
            if (payloadCase_ == PayloadOneofCase.SetOverride) {
              subBuilder.MergeFrom(SetOverride);
            }
            input.ReadMessage(subBuilder);
            SetOverride = subBuilder;
            break;
          }
          // Tag 2066 is field 258. It pairs with SetOverride.
          case 2066: {
            global::Belnoto.Model.V1.RemoveOverride subBuilder = new global::Belnoto.Model.V1.RemoveOverride();
            if (payloadCase_ == PayloadOneofCase.RemoveOverride) {
              subBuilder.MergeFrom(RemoveOverride);
            }
            input.ReadMessage(subBuilder);
            RemoveOverride = subBuilder;
            break;
          }
          // Tag 2082 is field 260. Area loads take fields 260 to 262.
          case 2082: {
            global::Belnoto.Model.V1.AddAreaLoad subBuilder = new global::Belnoto.Model.V1.AddAreaLoad();
            if (payloadCase_ == PayloadOneofCase.AddAreaLoad) {
              subBuilder.MergeFrom(AddAreaLoad);
            }
            input.ReadMessage(subBuilder);
            AddAreaLoad = subBuilder;
            break;
          }
          // Tag 2090 is field 261. An existing UpdateAreaLoad payload is the starting point.
          case 2090: {
            global::Belnoto.Model.V1.UpdateAreaLoad subBuilder = new global::Belnoto.Model.V1.UpdateAreaLoad();
            if (payloadCase_ == PayloadOneofCase.UpdateAreaLoad) {
              subBuilder.MergeFrom(UpdateAreaLoad);
            }
            input.ReadMessage(subBuilder);
            UpdateAreaLoad = subBuilder;
            break;
          }
          // Tag 2098 is field 262. It ends the area-load entries.
          case 2098: {
            global::Belnoto.Model.V1.RemoveAreaLoad subBuilder = new global::Belnoto.Model.V1.RemoveAreaLoad();
            if (payloadCase_ == PayloadOneofCase.RemoveAreaLoad) {
              subBuilder.MergeFrom(RemoveAreaLoad);
            }
            input.ReadMessage(subBuilder);
            RemoveAreaLoad = subBuilder;
            break;
          }
          // Tag 2106 is field 263. Member point loads take fields 263 to 265.
          case 2106: {
            global::Belnoto.Model.V1.AddMemberPointLoad subBuilder = new global::Belnoto.Model.V1.AddMemberPointLoad();
            if (payloadCase_ == PayloadOneofCase.AddMemberPointLoad) {
              subBuilder.MergeFrom(AddMemberPointLoad);
            }
            input.ReadMessage(subBuilder);
            AddMemberPointLoad = subBuilder;
            break;
          }
          // Tag 2114 is field 264. It follows the same-kind merge as above.
          case 2114: {
            global::Belnoto.Model.V1.UpdateMemberPointLoad subBuilder = new global::Belnoto.Model.V1.UpdateMemberPointLoad();
            if (payloadCase_ == PayloadOneofCase.UpdateMemberPointLoad) {
              subBuilder.MergeFrom(UpdateMemberPointLoad);
            }
            input.ReadMessage(subBuilder);
            UpdateMemberPointLoad = subBuilder;
            break;
          }
          // Tag 2122 is field 265, the member-point-load removal.
          case 2122: {
            global::Belnoto.Model.V1.RemoveMemberPointLoad subBuilder = new global::Belnoto.Model.V1.RemoveMemberPointLoad();
            if (payloadCase_ == PayloadOneofCase.RemoveMemberPointLoad) {
              subBuilder.MergeFrom(RemoveMemberPointLoad);
            }
            input.ReadMessage(subBuilder);
            RemoveMemberPointLoad = subBuilder;
            break;
          }
          // Tag 2130 is field 266. Sub-models take fields 266 to 268, with more sub-model entries
          // at 286 to 288.
          case 2130: {
            global::Belnoto.Model.V1.AddSubModel subBuilder = new global::Belnoto.Model.V1.AddSubModel();
            if (payloadCase_ == PayloadOneofCase.AddSubModel) {
              subBuilder.MergeFrom(AddSubModel);
            }
            input.ReadMessage(subBuilder);
            AddSubModel = subBuilder;
            break;
          }
          // Tag 2138 is field 267. UpdateSubModel merges only into UpdateSubModel, not into
          // RenameSubModel or other kinds.
          case 2138: {
            global::Belnoto.Model.V1.UpdateSubModel subBuilder = new global::Belnoto.Model.V1.UpdateSubModel();
            if (payloadCase_ == PayloadOneofCase.UpdateSubModel) {
              subBuilder.MergeFrom(UpdateSubModel);
            }
            input.ReadMessage(subBuilder);
            UpdateSubModel = subBuilder;
            break;
          }
          // Tag 2146 is field 268. It ends this sub-model group.
          case 2146: {
            global::Belnoto.Model.V1.RemoveSubModel subBuilder = new global::Belnoto.Model.V1.RemoveSubModel();
            if (payloadCase_ == PayloadOneofCase.RemoveSubModel) {
              subBuilder.MergeFrom(RemoveSubModel);
            }
            input.ReadMessage(subBuilder);
            RemoveSubModel = subBuilder;
            break;
          }
          // Tag 2154 is field 269. Load sets have import, repin and remove entries at 269 to 271.
          case 2154: {
            global::Belnoto.Model.V1.ImportLoadSet subBuilder = new global::Belnoto.Model.V1.ImportLoadSet();
            if (payloadCase_ == PayloadOneofCase.ImportLoadSet) {
              subBuilder.MergeFrom(ImportLoadSet);
            }
            input.ReadMessage(subBuilder);
            ImportLoadSet = subBuilder;
            break;
          }
          // Tag 2162 is field 270. A held RepinLoadSet is copied in before the new bytes are read.
          case 2162: {
            global::Belnoto.Model.V1.RepinLoadSet subBuilder = new global::Belnoto.Model.V1.RepinLoadSet();
            if (payloadCase_ == PayloadOneofCase.RepinLoadSet) {
              subBuilder.MergeFrom(RepinLoadSet);
            }
            input.ReadMessage(subBuilder);
            RepinLoadSet = subBuilder;
            break;
          }
          // Tag 2170 is field 271. It ends the load-set entries.
          case 2170: {
            global::Belnoto.Model.V1.RemoveLoadSet subBuilder = new global::Belnoto.Model.V1.RemoveLoadSet();
            if (payloadCase_ == PayloadOneofCase.RemoveLoadSet) {
              subBuilder.MergeFrom(RemoveLoadSet);
            }
            input.ReadMessage(subBuilder);
            RemoveLoadSet = subBuilder;
            break;
          }
          // Tag 2178 is field 272. Takedown edges take fields 272 to 274.
          case 2178: {
            global::Belnoto.Model.V1.AddTakedownEdge subBuilder = new global::Belnoto.Model.V1.AddTakedownEdge();
            if (payloadCase_ == PayloadOneofCase.AddTakedownEdge) {
              subBuilder.MergeFrom(AddTakedownEdge);
            }
            input.ReadMessage(subBuilder);
            AddTakedownEdge = subBuilder;
            break;
          }
          // Tag 2186 is field 273. Repeated UpdateTakedownEdge fields accumulate.
          case 2186: {
            global::Belnoto.Model.V1.UpdateTakedownEdge subBuilder = new global::Belnoto.Model.V1.UpdateTakedownEdge();
            if (payloadCase_ == PayloadOneofCase.UpdateTakedownEdge) {
              subBuilder.MergeFrom(UpdateTakedownEdge);
            }
            input.ReadMessage(subBuilder);
            UpdateTakedownEdge = subBuilder;
            break;
          }
          // Tag 2194 is field 274, the takedown-edge removal.
          case 2194: {
            global::Belnoto.Model.V1.RemoveTakedownEdge subBuilder = new global::Belnoto.Model.V1.RemoveTakedownEdge();
            if (payloadCase_ == PayloadOneofCase.RemoveTakedownEdge) {
              subBuilder.MergeFrom(RemoveTakedownEdge);
            }
            input.ReadMessage(subBuilder);
            RemoveTakedownEdge = subBuilder;
            break;
          }
          // Tag 2202 is field 275. Settlement loads take fields 275 to 277.
          case 2202: {
            global::Belnoto.Model.V1.AddSettlementLoad subBuilder = new global::Belnoto.Model.V1.AddSettlementLoad();
            if (payloadCase_ == PayloadOneofCase.AddSettlementLoad) {
              subBuilder.MergeFrom(AddSettlementLoad);
            }
            input.ReadMessage(subBuilder);
            AddSettlementLoad = subBuilder;
            break;
          }
          // Tag 2210 is field 276. It merges over an existing UpdateSettlementLoad.
          case 2210: {
            global::Belnoto.Model.V1.UpdateSettlementLoad subBuilder = new global::Belnoto.Model.V1.UpdateSettlementLoad();
            if (payloadCase_ == PayloadOneofCase.UpdateSettlementLoad) {
              subBuilder.MergeFrom(UpdateSettlementLoad);
            }
            input.ReadMessage(subBuilder);
            UpdateSettlementLoad = subBuilder;
            break;
          }
          // Tag 2218 is field 277. It ends the settlement-load entries.
          case 2218: {
            global::Belnoto.Model.V1.RemoveSettlementLoad subBuilder = new global::Belnoto.Model.V1.RemoveSettlementLoad();
            if (payloadCase_ == PayloadOneofCase.RemoveSettlementLoad) {
              subBuilder.MergeFrom(RemoveSettlementLoad);
            }
            input.ReadMessage(subBuilder);
            RemoveSettlementLoad = subBuilder;
            break;
          }
          // Tag 2226 is field 278. Boundary treatments take fields 278 to 280.
          case 2226: {
            global::Belnoto.Model.V1.AddBoundaryTreatment subBuilder = new global::Belnoto.Model.V1.AddBoundaryTreatment();
            if (payloadCase_ == PayloadOneofCase.AddBoundaryTreatment) {
              subBuilder.MergeFrom(AddBoundaryTreatment);
            }
            input.ReadMessage(subBuilder);
            AddBoundaryTreatment = subBuilder;
            break;
          }
          // Tag 2234 is field 279. The same-kind payload is copied before parsing.
          case 2234: {
            global::Belnoto.Model.V1.UpdateBoundaryTreatment subBuilder = new global::Belnoto.Model.V1.UpdateBoundaryTreatment();
            if (payloadCase_ == PayloadOneofCase.UpdateBoundaryTreatment) {
              subBuilder.MergeFrom(UpdateBoundaryTreatment);
            }
            input.ReadMessage(subBuilder);
            UpdateBoundaryTreatment = subBuilder;
            break;
          }
          // Tag 2242 is field 280. It ends the boundary-treatment entries.
          case 2242: {
            global::Belnoto.Model.V1.RemoveBoundaryTreatment subBuilder = new global::Belnoto.Model.V1.RemoveBoundaryTreatment();
            if (payloadCase_ == PayloadOneofCase.RemoveBoundaryTreatment) {
              subBuilder.MergeFrom(RemoveBoundaryTreatment);
            }
            input.ReadMessage(subBuilder);
            RemoveBoundaryTreatment = subBuilder;
            break;
          }
          // Tag 2250 is field 281. Takedown bases take fields 281 to 283.
          case 2250: {
            global::Belnoto.Model.V1.AddTakedownBasis subBuilder = new global::Belnoto.Model.V1.AddTakedownBasis();
            if (payloadCase_ == PayloadOneofCase.AddTakedownBasis) {
              subBuilder.MergeFrom(AddTakedownBasis);
            }
            input.ReadMessage(subBuilder);
            AddTakedownBasis = subBuilder;
            break;
          }
          // Tag 2258 is field 282. Repeated UpdateTakedownBasis fields merge together.
          case 2258: {
            global::Belnoto.Model.V1.UpdateTakedownBasis subBuilder = new global::Belnoto.Model.V1.UpdateTakedownBasis();
            if (payloadCase_ == PayloadOneofCase.UpdateTakedownBasis) {
              subBuilder.MergeFrom(UpdateTakedownBasis);
            }
            input.ReadMessage(subBuilder);
            UpdateTakedownBasis = subBuilder;
            break;
          }
          // Tag 2266 is field 283, the takedown-basis removal.
          case 2266: {
            global::Belnoto.Model.V1.RemoveTakedownBasis subBuilder = new global::Belnoto.Model.V1.RemoveTakedownBasis();
            if (payloadCase_ == PayloadOneofCase.RemoveTakedownBasis) {
              subBuilder.MergeFrom(RemoveTakedownBasis);
            }
            input.ReadMessage(subBuilder);
            RemoveTakedownBasis = subBuilder;
            break;
          }
          // Tag 2274 is field 284. The line-offset and surface-offset overrides are separate kinds
          // at 284 and 285, so neither merges into the other.
          case 2274: {
            global::Belnoto.Model.V1.SetLineOffsetOverride subBuilder = new global::Belnoto.Model.V1.SetLineOffsetOverride();
            if (payloadCase_ == PayloadOneofCase.SetLineOffsetOverride) {
              subBuilder.MergeFrom(SetLineOffsetOverride);
            }
            input.ReadMessage(subBuilder);
            SetLineOffsetOverride = subBuilder;
            break;
          }
          // Tag 2282 is field 285. It merges only with a held SetSurfaceOffsetOverride.
          case 2282: {
            global::Belnoto.Model.V1.SetSurfaceOffsetOverride subBuilder = new global::Belnoto.Model.V1.SetSurfaceOffsetOverride();
            if (payloadCase_ == PayloadOneofCase.SetSurfaceOffsetOverride) {
              subBuilder.MergeFrom(SetSurfaceOffsetOverride);
            }
            input.ReadMessage(subBuilder);
            SetSurfaceOffsetOverride = subBuilder;
            break;
          }
          // Tag 2290 is field 286. It is the first of three further sub-model entries, at 286 to
          // 288.
          case 2290: {
            global::Belnoto.Model.V1.RenameSubModel subBuilder = new global::Belnoto.Model.V1.RenameSubModel();
            if (payloadCase_ == PayloadOneofCase.RenameSubModel) {
              subBuilder.MergeFrom(RenameSubModel);
            }
            input.ReadMessage(subBuilder);
            RenameSubModel = subBuilder;
            break;
          }
          // Tag 2298 is field 287. Repeated AddSubModelMembers fields fold into one message, so
          // how their contents combine depends on that message's own merge rules.
          case 2298: {
            global::Belnoto.Model.V1.AddSubModelMembers subBuilder = new global::Belnoto.Model.V1.AddSubModelMembers();
            if (payloadCase_ == PayloadOneofCase.AddSubModelMembers) {
              subBuilder.MergeFrom(AddSubModelMembers);
            }
            input.ReadMessage(subBuilder);
            AddSubModelMembers = subBuilder;
            break;
          }
          // Tag 2306 is field 288. It pairs with AddSubModelMembers.
          case 2306: {
            global::Belnoto.Model.V1.RemoveSubModelMembers subBuilder = new global::Belnoto.Model.V1.RemoveSubModelMembers();
            if (payloadCase_ == PayloadOneofCase.RemoveSubModelMembers) {
              subBuilder.MergeFrom(RemoveSubModelMembers);
            }
            input.ReadMessage(subBuilder);
            RemoveSubModelMembers = subBuilder;
            break;
          }
          // Tag 2314 is field 289. SetSurfaceOpenings merges over an existing payload of the same
          // kind.
          case 2314: {
            global::Belnoto.Model.V1.SetSurfaceOpenings subBuilder = new global::Belnoto.Model.V1.SetSurfaceOpenings();
            if (payloadCase_ == PayloadOneofCase.SetSurfaceOpenings) {
              subBuilder.MergeFrom(SetSurfaceOpenings);
            }
            input.ReadMessage(subBuilder);
            SetSurfaceOpenings = subBuilder;
            break;
          }
          // Tag 2322 is field 290. Risers take fields 290 to 292.
          case 2322: {
            global::Belnoto.Model.V1.AddRiser subBuilder = new global::Belnoto.Model.V1.AddRiser();
            if (payloadCase_ == PayloadOneofCase.AddRiser) {
              subBuilder.MergeFrom(AddRiser);
            }
            input.ReadMessage(subBuilder);
            AddRiser = subBuilder;
            break;
          }
          // Tag 2330 is field 291. A held UpdateRiser is the base for the new bytes.
          case 2330: {
            global::Belnoto.Model.V1.UpdateRiser subBuilder = new global::Belnoto.Model.V1.UpdateRiser();
            if (payloadCase_ == PayloadOneofCase.UpdateRiser) {
              subBuilder.MergeFrom(UpdateRiser);
            }
            input.ReadMessage(subBuilder);
            UpdateRiser = subBuilder;
            break;
          }
          // Tag 2338 is field 292. It ends the riser entries.
          case 2338: {
            global::Belnoto.Model.V1.RemoveRiser subBuilder = new global::Belnoto.Model.V1.RemoveRiser();
            if (payloadCase_ == PayloadOneofCase.RemoveRiser) {
              subBuilder.MergeFrom(RemoveRiser);
            }
            input.ReadMessage(subBuilder);
            RemoveRiser = subBuilder;
            break;
          }
          // Tag 2346 is field 293. Framing takes fields 293 to 295.
          case 2346: {
            global::Belnoto.Model.V1.AddFraming subBuilder = new global::Belnoto.Model.V1.AddFraming();
            if (payloadCase_ == PayloadOneofCase.AddFraming) {
              subBuilder.MergeFrom(AddFraming);
            }
            input.ReadMessage(subBuilder);
            AddFraming = subBuilder;
            break;
          }
          // Tag 2354 is field 294. It uses the same-kind merge pattern.
          case 2354: {
            global::Belnoto.Model.V1.UpdateFraming subBuilder = new global::Belnoto.Model.V1.UpdateFraming();
            if (payloadCase_ == PayloadOneofCase.UpdateFraming) {
              subBuilder.MergeFrom(UpdateFraming);
            }
            input.ReadMessage(subBuilder);
            UpdateFraming = subBuilder;
            break;
          }
          // Tag 2362 is field 295, the framing removal.
          case 2362: {
            global::Belnoto.Model.V1.RemoveFraming subBuilder = new global::Belnoto.Model.V1.RemoveFraming();
            if (payloadCase_ == PayloadOneofCase.RemoveFraming) {
              subBuilder.MergeFrom(RemoveFraming);
            }
            input.ReadMessage(subBuilder);
            RemoveFraming = subBuilder;
            break;
          }
          // Tag 2370 is field 296. Gridlines take fields 296 to 298.
          case 2370: {
            global::Belnoto.Model.V1.AddGridline subBuilder = new global::Belnoto.Model.V1.AddGridline();
            if (payloadCase_ == PayloadOneofCase.AddGridline) {
              subBuilder.MergeFrom(AddGridline);
            }
            input.ReadMessage(subBuilder);
            AddGridline = subBuilder;
            break;
          }
          // Tag 2378 is field 297. Repeated UpdateGridline fields combine.
          case 2378: {
            global::Belnoto.Model.V1.UpdateGridline subBuilder = new global::Belnoto.Model.V1.UpdateGridline();
            if (payloadCase_ == PayloadOneofCase.UpdateGridline) {
              subBuilder.MergeFrom(UpdateGridline);
            }
            input.ReadMessage(subBuilder);
            UpdateGridline = subBuilder;
            break;
          }
          // Tag 2386 is field 298. It ends the gridline entries.
          case 2386: {
            global::Belnoto.Model.V1.RemoveGridline subBuilder = new global::Belnoto.Model.V1.RemoveGridline();
            if (payloadCase_ == PayloadOneofCase.RemoveGridline) {
              subBuilder.MergeFrom(RemoveGridline);
            }
            input.ReadMessage(subBuilder);
            RemoveGridline = subBuilder;
            break;
          }
          // Tag 2394 is field 299. Mass entries take fields 299 to 301.
          case 2394: {
            global::Belnoto.Model.V1.AddMass subBuilder = new global::Belnoto.Model.V1.AddMass();
            if (payloadCase_ == PayloadOneofCase.AddMass) {
              subBuilder.MergeFrom(AddMass);
            }
            input.ReadMessage(subBuilder);
            AddMass = subBuilder;
            break;
          }
          // Tag 2402 is field 300 (300 times 8 plus 2). It merges over a held UpdateMass.
          case 2402: {
            global::Belnoto.Model.V1.UpdateMass subBuilder = new global::Belnoto.Model.V1.UpdateMass();
            if (payloadCase_ == PayloadOneofCase.UpdateMass) {
              subBuilder.MergeFrom(UpdateMass);
            }
            input.ReadMessage(subBuilder);
            UpdateMass = subBuilder;
            break;
          }
          // Tag 2410 is field 301, the mass removal.
          case 2410: {
            global::Belnoto.Model.V1.RemoveMass subBuilder = new global::Belnoto.Model.V1.RemoveMass();
            if (payloadCase_ == PayloadOneofCase.RemoveMass) {
              subBuilder.MergeFrom(RemoveMass);
            }
            input.ReadMessage(subBuilder);
            RemoveMass = subBuilder;
            break;
          }
          // Tag 2418 is field 302. Grid series take fields 302 to 304.
          case 2418: {
            global::Belnoto.Model.V1.AddGridSeries subBuilder = new global::Belnoto.Model.V1.AddGridSeries();
            if (payloadCase_ == PayloadOneofCase.AddGridSeries) {
              subBuilder.MergeFrom(AddGridSeries);
            }
            input.ReadMessage(subBuilder);
            AddGridSeries = subBuilder;
            break;
          }
          // Tag 2426 is field 303. An existing UpdateGridSeries is copied in first.
          case 2426: {
            global::Belnoto.Model.V1.UpdateGridSeries subBuilder = new global::Belnoto.Model.V1.UpdateGridSeries();
            if (payloadCase_ == PayloadOneofCase.UpdateGridSeries) {
              subBuilder.MergeFrom(UpdateGridSeries);
            }
            input.ReadMessage(subBuilder);
            UpdateGridSeries = subBuilder;
            break;
          }
          // Tag 2434 is field 304. It ends the grid-series entries.
          case 2434: {
            global::Belnoto.Model.V1.RemoveGridSeries subBuilder = new global::Belnoto.Model.V1.RemoveGridSeries();
            if (payloadCase_ == PayloadOneofCase.RemoveGridSeries) {
              subBuilder.MergeFrom(RemoveGridSeries);
            }
            input.ReadMessage(subBuilder);
            RemoveGridSeries = subBuilder;
            break;
          }
          // Tag 2442 is field 305. Reference documents take fields 305 to 307.
          case 2442: {
            global::Belnoto.Model.V1.AddReferenceDocument subBuilder = new global::Belnoto.Model.V1.AddReferenceDocument();
            if (payloadCase_ == PayloadOneofCase.AddReferenceDocument) {
              subBuilder.MergeFrom(AddReferenceDocument);
            }
            input.ReadMessage(subBuilder);
            AddReferenceDocument = subBuilder;
            break;
          }
          // Tag 2450 is field 306. It follows the same-kind merge pattern.
          case 2450: {
            global::Belnoto.Model.V1.UpdateReferenceDocument subBuilder = new global::Belnoto.Model.V1.UpdateReferenceDocument();
            if (payloadCase_ == PayloadOneofCase.UpdateReferenceDocument) {
              subBuilder.MergeFrom(UpdateReferenceDocument);
            }
            input.ReadMessage(subBuilder);
            UpdateReferenceDocument = subBuilder;
            break;
          }
          // Tag 2458 is field 307, the reference-document removal.
          case 2458: {
            global::Belnoto.Model.V1.RemoveReferenceDocument subBuilder = new global::Belnoto.Model.V1.RemoveReferenceDocument();
            if (payloadCase_ == PayloadOneofCase.RemoveReferenceDocument) {
              subBuilder.MergeFrom(RemoveReferenceDocument);
            }
            input.ReadMessage(subBuilder);
            RemoveReferenceDocument = subBuilder;
            break;
          }
          // Tag 2466 is field 308. SetSurfaceOutline merges only into a held SetSurfaceOutline.
          case 2466: {
            global::Belnoto.Model.V1.SetSurfaceOutline subBuilder = new global::Belnoto.Model.V1.SetSurfaceOutline();
            if (payloadCase_ == PayloadOneofCase.SetSurfaceOutline) {
              subBuilder.MergeFrom(SetSurfaceOutline);
            }
            input.ReadMessage(subBuilder);
            SetSurfaceOutline = subBuilder;
            break;
          }
          // Tag 2530 is field 316 (316 times 8 plus 2). Surface line loads take fields 316 to 318.
          case 2530: {
            global::Belnoto.Model.V1.AddSurfaceLineLoad subBuilder = new global::Belnoto.Model.V1.AddSurfaceLineLoad();
            if (payloadCase_ == PayloadOneofCase.AddSurfaceLineLoad) {
              subBuilder.MergeFrom(AddSurfaceLineLoad);
            }
            input.ReadMessage(subBuilder);
            AddSurfaceLineLoad = subBuilder;
            break;
          }
          // Tag 2538 is field 317. Repeated UpdateSurfaceLineLoad fields merge.
          case 2538: {
            global::Belnoto.Model.V1.UpdateSurfaceLineLoad subBuilder = new global::Belnoto.Model.V1.UpdateSurfaceLineLoad();
            if (payloadCase_ == PayloadOneofCase.UpdateSurfaceLineLoad) {
              subBuilder.MergeFrom(UpdateSurfaceLineLoad);
            }
            input.ReadMessage(subBuilder);
            UpdateSurfaceLineLoad = subBuilder;
            break;
          }
          // Tag 2546 is field 318. It ends the surface-line-load entries.
          case 2546: {
            global::Belnoto.Model.V1.RemoveSurfaceLineLoad subBuilder = new global::Belnoto.Model.V1.RemoveSurfaceLineLoad();
            if (payloadCase_ == PayloadOneofCase.RemoveSurfaceLineLoad) {
              subBuilder.MergeFrom(RemoveSurfaceLineLoad);
            }
            input.ReadMessage(subBuilder);
            RemoveSurfaceLineLoad = subBuilder;
            break;
          }
          // Tag 2554 is field 319. SetLineMemberName is distinct from UpdateLineMember at field
          // 111, so the two never merge with each other.
          case 2554: {
            global::Belnoto.Model.V1.SetLineMemberName subBuilder = new global::Belnoto.Model.V1.SetLineMemberName();
            if (payloadCase_ == PayloadOneofCase.SetLineMemberName) {
              subBuilder.MergeFrom(SetLineMemberName);
            }
            input.ReadMessage(subBuilder);
            SetLineMemberName = subBuilder;
            break;
          }
          // Tag 2642 is field 330. Free point loads take fields 330 to 332.
          case 2642: {
            global::Belnoto.Model.V1.AddFreePointLoad subBuilder = new global::Belnoto.Model.V1.AddFreePointLoad();
            if (payloadCase_ == PayloadOneofCase.AddFreePointLoad) {
              subBuilder.MergeFrom(AddFreePointLoad);
            }
            input.ReadMessage(subBuilder);
            AddFreePointLoad = subBuilder;
            break;
          }
          // Tag 2650 is field 331. A held UpdateFreePointLoad is the merge base.
          case 2650: {
            global::Belnoto.Model.V1.UpdateFreePointLoad subBuilder = new global::Belnoto.Model.V1.UpdateFreePointLoad();
            if (payloadCase_ == PayloadOneofCase.UpdateFreePointLoad) {
              subBuilder.MergeFrom(UpdateFreePointLoad);
            }
            input.ReadMessage(subBuilder);
            UpdateFreePointLoad = subBuilder;
            break;
          }
          // Tag 2658 is field 332. It ends the free-point-load entries.
          case 2658: {
            global::Belnoto.Model.V1.RemoveFreePointLoad subBuilder = new global::Belnoto.Model.V1.RemoveFreePointLoad();
            if (payloadCase_ == PayloadOneofCase.RemoveFreePointLoad) {
              subBuilder.MergeFrom(RemoveFreePointLoad);
            }
            input.ReadMessage(subBuilder);
            RemoveFreePointLoad = subBuilder;
            break;
          }
          // Tag 2666 is field 333. Free line loads take fields 333 to 335, the highest field
          // numbers decoded here.
          case 2666: {
            global::Belnoto.Model.V1.AddFreeLineLoad subBuilder = new global::Belnoto.Model.V1.AddFreeLineLoad();
            if (payloadCase_ == PayloadOneofCase.AddFreeLineLoad) {
              subBuilder.MergeFrom(AddFreeLineLoad);
            }
            input.ReadMessage(subBuilder);
            AddFreeLineLoad = subBuilder;
            break;
          }
          // Tag 2674 is field 334. It merges over an existing UpdateFreeLineLoad.
          case 2674: {
            global::Belnoto.Model.V1.UpdateFreeLineLoad subBuilder = new global::Belnoto.Model.V1.UpdateFreeLineLoad();
            if (payloadCase_ == PayloadOneofCase.UpdateFreeLineLoad) {
              subBuilder.MergeFrom(UpdateFreeLineLoad);
            }
            input.ReadMessage(subBuilder);
            UpdateFreeLineLoad = subBuilder;
            break;
          }
          // Tag 2682 is field 335. Like every payload case, it assigns only after its bytes parse
          // without error.
          case 2682: {
            global::Belnoto.Model.V1.RemoveFreeLineLoad subBuilder = new global::Belnoto.Model.V1.RemoveFreeLineLoad();
            if (payloadCase_ == PayloadOneofCase.RemoveFreeLineLoad) {
              subBuilder.MergeFrom(RemoveFreeLineLoad);
            }
            input.ReadMessage(subBuilder);
            RemoveFreeLineLoad = subBuilder;
            break;
          }
        }
      }
    }
  }
}

#endregion Designer generated code
