/*
 * Overlays the fields that are set in one Command onto another Command, following the usual
 * protobuf merge rules. MergeFrom first copies the other command's header fields (identifier,
 * client number, tick, sequence and schema version) when they are present or nonzero. It then uses
 * the other command's active payload case to pick exactly one nested message to merge into, and
 * finally folds in unknown fields. This instance's properties are changed in place, and the other
 * command is never stored here. A zero scalar or an absent message in the source leaves the
 * target's value alone, so a merge can add or overwrite data but cannot clear it.
 */
namespace Belnoto.Model.V1
{
    public sealed partial class Command
    {
        /// <summary>
        /// Merges other into this command in place. The identifier and the payload are combined
        /// recursively through their own MergeFrom. The scalar header fields take other's value
        /// only when it is nonzero, and unknown fields are combined by the library. Example: this
        /// has ClientId 3, Tick 40, Sequence 9; other has ClientId 0, Tick 41, Sequence 0;
        /// afterwards this has ClientId 3, Tick 41, Sequence 9. A null argument makes the call a
        /// no-op rather than an error.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Command other) {
          // A null source means there is nothing to merge. Returning early leaves every field
          // unchanged, including the payload and unknown fields, and keeps the code below from
          // dereferencing other.
          if (other == null) {
            return;
          }
          // The test reads other's backing field, so the identifier is merged only when other
          // actually carries one. When other has no Id, this command's Id stays as it is, whether
          // it is present or absent.
          if (other.id_ != null) {
            // When this command has no identifier yet, an empty Uuid is created first. The merge
            // below then writes into an object owned by this command instead of taking over
            // other's object, and the result is a copy of other's identifier.
            if (id_ == null) {
              Id = new global::Belnoto.Model.V1.Uuid();
            }
            // How a partly filled identifier here combines with other's is decided inside
            // Uuid.MergeFrom. This method only makes sure there is a target to merge into.
            Id.MergeFrom(other.Id);
          }
          // Zero is treated as "not set" for the scalar header fields. A zero ClientId in other
          // therefore cannot reset this command's ClientId to zero; clearing it takes a direct
          // assignment to the property, not a merge.
          if (other.ClientId != 0) {
            ClientId = other.ClientId;
          }
          // Tick is an unsigned 64-bit value, hence the 0UL comparison. Any nonzero tick replaces
          // the current one, with no check of which is larger. For example, merging a source with
          // Tick 95 into a command with Tick 120 leaves Tick at 95.
          if (other.Tick != 0UL) {
            Tick = other.Tick;
          }
          // Sequence follows the same nonzero rule. Sequence 0 in other keeps the existing value,
          // while Sequence 5 in other over 12 here gives 5.
          if (other.Sequence != 0) {
            Sequence = other.Sequence;
          }
          // SchemaVersion is copied only when nonzero. A source that carries no version keeps this
          // command's version, so after a merge the version can come from a different command than
          // the payload does.
          if (other.SchemaVersion != 0) {
            SchemaVersion = other.SchemaVersion;
          }
          // Only other's active payload case is examined, and at most one branch runs, so the
          // order of the labels does not matter. If other's case matches no label, as when it
          // holds no payload, the switch does nothing and this command's current payload stays as
          // it is.
          switch (other.PayloadCase) {
            // Every branch below takes the same three steps. It reads this command's property of
            // the same kind, creates an empty instance if that reads null, and merges other's
            // payload into it. The property reads null when this command holds no payload or holds
            // one of a different kind. A payload of the same kind is therefore combined field by
            // field, while a payload of a different kind is replaced.
            case PayloadOneofCase.AddNode:
              // Example: this holds an AddNode and other holds an AddNode, so the existing
              // instance is kept and other's fields are merged into it. If this held a RemoveNode
              // instead, AddNode reads null here and a fresh AddNode is assigned. The oneof then
              // reports AddNode and the RemoveNode is gone.
              if (AddNode == null) {
                AddNode = new global::Belnoto.Model.V1.AddNode();
              }
              // Merging into an instance owned by this command, rather than assigning
              // other.AddNode, means the two commands do not share the same AddNode object
              // afterwards.
              AddNode.MergeFrom(other.AddNode);
              break;
            // When both commands hold an UpdateNode, their contents are combined. Which value wins
            // where both set the same field is decided by UpdateNode.MergeFrom, not here.
            case PayloadOneofCase.UpdateNode:
              if (UpdateNode == null) {
                UpdateNode = new global::Belnoto.Model.V1.UpdateNode();
              }
              UpdateNode.MergeFrom(other.UpdateNode);
              break;
            // Example across kinds: this holds an UpdateNode and other holds a RemoveNode. The
            // assignment of a new RemoveNode switches the payload case, so the result carries only
            // a RemoveNode built from other's, and the earlier update is discarded.
            case PayloadOneofCase.RemoveNode:
              if (RemoveNode == null) {
                RemoveNode = new global::Belnoto.Model.V1.RemoveNode();
              }
              RemoveNode.MergeFrom(other.RemoveNode);
              break;
            // The line member kinds follow the node pattern. Add, update and remove are separate
            // payload cases, so merging one into a command that holds another replaces it rather
            // than combining the two.
            case PayloadOneofCase.AddLineMember:
              if (AddLineMember == null) {
                AddLineMember = new global::Belnoto.Model.V1.AddLineMember();
              }
              AddLineMember.MergeFrom(other.AddLineMember);
              break;
            case PayloadOneofCase.UpdateLineMember:
              if (UpdateLineMember == null) {
                UpdateLineMember = new global::Belnoto.Model.V1.UpdateLineMember();
              }
              UpdateLineMember.MergeFrom(other.UpdateLineMember);
              break;
            // If this command has no payload at all, this branch gives it a RemoveLineMember
            // copied from other's. A merge into an empty Command therefore carries over the
            // payload kind as well as its content.
            case PayloadOneofCase.RemoveLineMember:
              if (RemoveLineMember == null) {
                RemoveLineMember = new global::Belnoto.Model.V1.RemoveLineMember();
              }
              RemoveLineMember.MergeFrom(other.RemoveLineMember);
              break;
            case PayloadOneofCase.AddSurfaceMember:
              if (AddSurfaceMember == null) {
                AddSurfaceMember = new global::Belnoto.Model.V1.AddSurfaceMember();
              }
              AddSurfaceMember.MergeFrom(other.AddSurfaceMember);
              break;
            case PayloadOneofCase.UpdateSurfaceMember:
              if (UpdateSurfaceMember == null) {
                UpdateSurfaceMember = new global::Belnoto.Model.V1.UpdateSurfaceMember();
              }
              UpdateSurfaceMember.MergeFrom(other.UpdateSurfaceMember);
              break;
            case PayloadOneofCase.RemoveSurfaceMember:
              if (RemoveSurfaceMember == null) {
                RemoveSurfaceMember = new global::Belnoto.Model.V1.RemoveSurfaceMember();
              }
              RemoveSurfaceMember.MergeFrom(other.RemoveSurfaceMember);
              break;
            // The merge is structural only. When both commands hold an AddSection, their fields
            // combine whatever each section describes, and nothing in this method compares the
            // two.
            case PayloadOneofCase.AddSection:
              if (AddSection == null) {
                AddSection = new global::Belnoto.Model.V1.AddSection();
              }
              AddSection.MergeFrom(other.AddSection);
              break;
            case PayloadOneofCase.UpdateSection:
              if (UpdateSection == null) {
                UpdateSection = new global::Belnoto.Model.V1.UpdateSection();
              }
              UpdateSection.MergeFrom(other.UpdateSection);
              break;
            case PayloadOneofCase.RemoveSection:
              if (RemoveSection == null) {
                RemoveSection = new global::Belnoto.Model.V1.RemoveSection();
              }
              RemoveSection.MergeFrom(other.RemoveSection);
              break;
            // Every payload kind needs its own case in this switch. A kind with no case here falls
            // through without being merged, and this command's payload then stays unchanged.
            case PayloadOneofCase.AddMaterial:
              if (AddMaterial == null) {
                AddMaterial = new global::Belnoto.Model.V1.AddMaterial();
              }
              AddMaterial.MergeFrom(other.AddMaterial);
              break;
            case PayloadOneofCase.UpdateMaterial:
              if (UpdateMaterial == null) {
                UpdateMaterial = new global::Belnoto.Model.V1.UpdateMaterial();
              }
              UpdateMaterial.MergeFrom(other.UpdateMaterial);
              break;
            case PayloadOneofCase.RemoveMaterial:
              if (RemoveMaterial == null) {
                RemoveMaterial = new global::Belnoto.Model.V1.RemoveMaterial();
              }
              RemoveMaterial.MergeFrom(other.RemoveMaterial);
              break;
            // Worked trace: this has Tick 10 and an AddNodeLoad; other has Tick 0 and an
            // UpdateNodeLoad. Tick stays 10 because other's is zero, and the payload becomes a
            // copy of the UpdateNodeLoad, because AddNodeLoad and UpdateNodeLoad are different
            // cases.
            case PayloadOneofCase.AddNodeLoad:
              if (AddNodeLoad == null) {
                AddNodeLoad = new global::Belnoto.Model.V1.AddNodeLoad();
              }
              AddNodeLoad.MergeFrom(other.AddNodeLoad);
              break;
            case PayloadOneofCase.UpdateNodeLoad:
              if (UpdateNodeLoad == null) {
                UpdateNodeLoad = new global::Belnoto.Model.V1.UpdateNodeLoad();
              }
              UpdateNodeLoad.MergeFrom(other.UpdateNodeLoad);
              break;
            case PayloadOneofCase.RemoveNodeLoad:
              if (RemoveNodeLoad == null) {
                RemoveNodeLoad = new global::Belnoto.Model.V1.RemoveNodeLoad();
              }
              RemoveNodeLoad.MergeFrom(other.RemoveNodeLoad);
              break;
            case PayloadOneofCase.AddMemberLoad:
              if (AddMemberLoad == null) {
                AddMemberLoad = new global::Belnoto.Model.V1.AddMemberLoad();
              }
              AddMemberLoad.MergeFrom(other.AddMemberLoad);
              break;
            case PayloadOneofCase.UpdateMemberLoad:
              if (UpdateMemberLoad == null) {
                UpdateMemberLoad = new global::Belnoto.Model.V1.UpdateMemberLoad();
              }
              UpdateMemberLoad.MergeFrom(other.UpdateMemberLoad);
              break;
            case PayloadOneofCase.RemoveMemberLoad:
              if (RemoveMemberLoad == null) {
                RemoveMemberLoad = new global::Belnoto.Model.V1.RemoveMemberLoad();
              }
              RemoveMemberLoad.MergeFrom(other.RemoveMemberLoad);
              break;
            // The surface, area and member-point load kinds below repeat the same get,
            // create-if-null and merge steps. A change to how one kind merges belongs in that
            // kind's own MergeFrom, not in this switch.
            case PayloadOneofCase.AddSurfaceLoad:
              if (AddSurfaceLoad == null) {
                AddSurfaceLoad = new global::Belnoto.Model.V1.AddSurfaceLoad();
              }
              AddSurfaceLoad.MergeFrom(other.AddSurfaceLoad);
              break;
            case PayloadOneofCase.UpdateSurfaceLoad:
              if (UpdateSurfaceLoad == null) {
                UpdateSurfaceLoad = new global::Belnoto.Model.V1.UpdateSurfaceLoad();
              }
              UpdateSurfaceLoad.MergeFrom(other.UpdateSurfaceLoad);
              break;
            case PayloadOneofCase.RemoveSurfaceLoad:
              if (RemoveSurfaceLoad == null) {
                RemoveSurfaceLoad = new global::Belnoto.Model.V1.RemoveSurfaceLoad();
              }
              RemoveSurfaceLoad.MergeFrom(other.RemoveSurfaceLoad);
              break;
            case PayloadOneofCase.AddAreaLoad:
              if (AddAreaLoad == null) {
                AddAreaLoad = new global::Belnoto.Model.V1.AddAreaLoad();
              }
              AddAreaLoad.MergeFrom(other.AddAreaLoad);
              break;
            case PayloadOneofCase.UpdateAreaLoad:
              if (UpdateAreaLoad == null) {
                UpdateAreaLoad = new global::Belnoto.Model.V1.UpdateAreaLoad();
              }
              UpdateAreaLoad.MergeFrom(other.UpdateAreaLoad);
              break;
            case PayloadOneofCase.RemoveAreaLoad:
              if (RemoveAreaLoad == null) {
                RemoveAreaLoad = new global::Belnoto.Model.V1.RemoveAreaLoad();
              }
              RemoveAreaLoad.MergeFrom(other.RemoveAreaLoad);
              break;
            case PayloadOneofCase.AddMemberPointLoad:
              if (AddMemberPointLoad == null) {
                AddMemberPointLoad = new global::Belnoto.Model.V1.AddMemberPointLoad();
              }
              AddMemberPointLoad.MergeFrom(other.AddMemberPointLoad);
              break;
            case PayloadOneofCase.UpdateMemberPointLoad:
              if (UpdateMemberPointLoad == null) {
                UpdateMemberPointLoad = new global::Belnoto.Model.V1.UpdateMemberPointLoad();
              }
              UpdateMemberPointLoad.MergeFrom(other.UpdateMemberPointLoad);
              break;
            case PayloadOneofCase.RemoveMemberPointLoad:
              if (RemoveMemberPointLoad == null) {
                RemoveMemberPointLoad = new global::Belnoto.Model.V1.RemoveMemberPointLoad();
              }
              RemoveMemberPointLoad.MergeFrom(other.RemoveMemberPointLoad);
              break;
            // For support payloads, as for all the others, only the single payload case set in
            // other is touched. Header fields merged above are not affected by which branch runs.
            case PayloadOneofCase.AddNodeSupport:
              if (AddNodeSupport == null) {
                AddNodeSupport = new global::Belnoto.Model.V1.AddNodeSupport();
              }
              AddNodeSupport.MergeFrom(other.AddNodeSupport);
              break;
            case PayloadOneofCase.UpdateNodeSupport:
              if (UpdateNodeSupport == null) {
                UpdateNodeSupport = new global::Belnoto.Model.V1.UpdateNodeSupport();
              }
              UpdateNodeSupport.MergeFrom(other.UpdateNodeSupport);
              break;
            case PayloadOneofCase.RemoveNodeSupport:
              if (RemoveNodeSupport == null) {
                RemoveNodeSupport = new global::Belnoto.Model.V1.RemoveNodeSupport();
              }
              RemoveNodeSupport.MergeFrom(other.RemoveNodeSupport);
              break;
            case PayloadOneofCase.AddSurfaceEdgeSupport:
              if (AddSurfaceEdgeSupport == null) {
                AddSurfaceEdgeSupport = new global::Belnoto.Model.V1.AddSurfaceEdgeSupport();
              }
              AddSurfaceEdgeSupport.MergeFrom(other.AddSurfaceEdgeSupport);
              break;
            case PayloadOneofCase.UpdateSurfaceEdgeSupport:
              if (UpdateSurfaceEdgeSupport == null) {
                UpdateSurfaceEdgeSupport = new global::Belnoto.Model.V1.UpdateSurfaceEdgeSupport();
              }
              UpdateSurfaceEdgeSupport.MergeFrom(other.UpdateSurfaceEdgeSupport);
              break;
            case PayloadOneofCase.RemoveSurfaceEdgeSupport:
              if (RemoveSurfaceEdgeSupport == null) {
                RemoveSurfaceEdgeSupport = new global::Belnoto.Model.V1.RemoveSurfaceEdgeSupport();
              }
              RemoveSurfaceEdgeSupport.MergeFrom(other.RemoveSurfaceEdgeSupport);
              break;
            // Load cases and load combinations follow the same pattern. Merging an
            // UpdateLoadCombination into a command holding an UpdateLoadCase replaces the payload,
            // because they are distinct cases.
            case PayloadOneofCase.AddLoadCase:
              if (AddLoadCase == null) {
                AddLoadCase = new global::Belnoto.Model.V1.AddLoadCase();
              }
              AddLoadCase.MergeFrom(other.AddLoadCase);
              break;
            case PayloadOneofCase.UpdateLoadCase:
              if (UpdateLoadCase == null) {
                UpdateLoadCase = new global::Belnoto.Model.V1.UpdateLoadCase();
              }
              UpdateLoadCase.MergeFrom(other.UpdateLoadCase);
              break;
            case PayloadOneofCase.RemoveLoadCase:
              if (RemoveLoadCase == null) {
                RemoveLoadCase = new global::Belnoto.Model.V1.RemoveLoadCase();
              }
              RemoveLoadCase.MergeFrom(other.RemoveLoadCase);
              break;
            case PayloadOneofCase.AddLoadCombination:
              if (AddLoadCombination == null) {
                AddLoadCombination = new global::Belnoto.Model.V1.AddLoadCombination();
              }
              AddLoadCombination.MergeFrom(other.AddLoadCombination);
              break;
            case PayloadOneofCase.UpdateLoadCombination:
              if (UpdateLoadCombination == null) {
                UpdateLoadCombination = new global::Belnoto.Model.V1.UpdateLoadCombination();
              }
              UpdateLoadCombination.MergeFrom(other.UpdateLoadCombination);
              break;
            case PayloadOneofCase.RemoveLoadCombination:
              if (RemoveLoadCombination == null) {
                RemoveLoadCombination = new global::Belnoto.Model.V1.RemoveLoadCombination();
              }
              RemoveLoadCombination.MergeFrom(other.RemoveLoadCombination);
              break;
            // When both commands hold an AddBlock, their contents are combined, as with the other
            // add kinds.
            case PayloadOneofCase.AddBlock:
              if (AddBlock == null) {
                AddBlock = new global::Belnoto.Model.V1.AddBlock();
              }
              AddBlock.MergeFrom(other.AddBlock);
              break;
            case PayloadOneofCase.UpdateBlock:
              if (UpdateBlock == null) {
                UpdateBlock = new global::Belnoto.Model.V1.UpdateBlock();
              }
              UpdateBlock.MergeFrom(other.UpdateBlock);
              break;
            case PayloadOneofCase.RemoveBlock:
              if (RemoveBlock == null) {
                RemoveBlock = new global::Belnoto.Model.V1.RemoveBlock();
              }
              RemoveBlock.MergeFrom(other.RemoveBlock);
              break;
            // SetModelSettings has no matching add or remove kind here. Two commands that both
            // hold it combine their settings, and any other payload in this command is replaced by
            // it.
            case PayloadOneofCase.SetModelSettings:
              if (SetModelSettings == null) {
                SetModelSettings = new global::Belnoto.Model.V1.SetModelSettings();
              }
              SetModelSettings.MergeFrom(other.SetModelSettings);
              break;
            case PayloadOneofCase.SetSurfaceMeshOverride:
              if (SetSurfaceMeshOverride == null) {
                SetSurfaceMeshOverride = new global::Belnoto.Model.V1.SetSurfaceMeshOverride();
              }
              SetSurfaceMeshOverride.MergeFrom(other.SetSurfaceMeshOverride);
              break;
            // Saved views have only add and remove kinds in this switch, with no update case.
            // SetHomeView below is a separate kind again.
            case PayloadOneofCase.AddSavedView:
              if (AddSavedView == null) {
                AddSavedView = new global::Belnoto.Model.V1.AddSavedView();
              }
              AddSavedView.MergeFrom(other.AddSavedView);
              break;
            case PayloadOneofCase.RemoveSavedView:
              if (RemoveSavedView == null) {
                RemoveSavedView = new global::Belnoto.Model.V1.RemoveSavedView();
              }
              RemoveSavedView.MergeFrom(other.RemoveSavedView);
              break;
            case PayloadOneofCase.SetHomeView:
              if (SetHomeView == null) {
                SetHomeView = new global::Belnoto.Model.V1.SetHomeView();
              }
              SetHomeView.MergeFrom(other.SetHomeView);
              break;
            case PayloadOneofCase.AddTag:
              if (AddTag == null) {
                AddTag = new global::Belnoto.Model.V1.AddTag();
              }
              AddTag.MergeFrom(other.AddTag);
              break;
            case PayloadOneofCase.UpdateTag:
              if (UpdateTag == null) {
                UpdateTag = new global::Belnoto.Model.V1.UpdateTag();
              }
              UpdateTag.MergeFrom(other.UpdateTag);
              break;
            case PayloadOneofCase.RemoveTag:
              if (RemoveTag == null) {
                RemoveTag = new global::Belnoto.Model.V1.RemoveTag();
              }
              RemoveTag.MergeFrom(other.RemoveTag);
              break;
            // Tag attachments are separate payload kinds from the tags themselves. An
            // AddTagAttachment from other therefore replaces an AddTag held here instead of
            // merging into it.
            case PayloadOneofCase.AddTagAttachment:
              if (AddTagAttachment == null) {
                AddTagAttachment = new global::Belnoto.Model.V1.AddTagAttachment();
              }
              AddTagAttachment.MergeFrom(other.AddTagAttachment);
              break;
            case PayloadOneofCase.RemoveTagAttachment:
              if (RemoveTagAttachment == null) {
                RemoveTagAttachment = new global::Belnoto.Model.V1.RemoveTagAttachment();
              }
              RemoveTagAttachment.MergeFrom(other.RemoveTagAttachment);
              break;
            case PayloadOneofCase.AddBlockDefinition:
              if (AddBlockDefinition == null) {
                AddBlockDefinition = new global::Belnoto.Model.V1.AddBlockDefinition();
              }
              AddBlockDefinition.MergeFrom(other.AddBlockDefinition);
              break;
            case PayloadOneofCase.UpdateBlockDefinition:
              if (UpdateBlockDefinition == null) {
                UpdateBlockDefinition = new global::Belnoto.Model.V1.UpdateBlockDefinition();
              }
              UpdateBlockDefinition.MergeFrom(other.UpdateBlockDefinition);
              break;
            case PayloadOneofCase.RemoveBlockDefinition:
              if (RemoveBlockDefinition == null) {
                RemoveBlockDefinition = new global::Belnoto.Model.V1.RemoveBlockDefinition();
              }
              RemoveBlockDefinition.MergeFrom(other.RemoveBlockDefinition);
              break;
            // The block definition and block instance kinds are distinct from AddBlock,
            // UpdateBlock and RemoveBlock above. A merge between those families swaps the payload
            // rather than combining it.
            case PayloadOneofCase.AddBlockInstance:
              if (AddBlockInstance == null) {
                AddBlockInstance = new global::Belnoto.Model.V1.AddBlockInstance();
              }
              AddBlockInstance.MergeFrom(other.AddBlockInstance);
              break;
            case PayloadOneofCase.UpdateBlockInstance:
              if (UpdateBlockInstance == null) {
                UpdateBlockInstance = new global::Belnoto.Model.V1.UpdateBlockInstance();
              }
              UpdateBlockInstance.MergeFrom(other.UpdateBlockInstance);
              break;
            case PayloadOneofCase.RemoveBlockInstance:
              if (RemoveBlockInstance == null) {
                RemoveBlockInstance = new global::Belnoto.Model.V1.RemoveBlockInstance();
              }
              RemoveBlockInstance.MergeFrom(other.RemoveBlockInstance);
              break;
            case PayloadOneofCase.AddClipPlane:
              if (AddClipPlane == null) {
                AddClipPlane = new global::Belnoto.Model.V1.AddClipPlane();
              }
              AddClipPlane.MergeFrom(other.AddClipPlane);
              break;
            case PayloadOneofCase.UpdateClipPlane:
              if (UpdateClipPlane == null) {
                UpdateClipPlane = new global::Belnoto.Model.V1.UpdateClipPlane();
              }
              UpdateClipPlane.MergeFrom(other.UpdateClipPlane);
              break;
            case PayloadOneofCase.RemoveClipPlane:
              if (RemoveClipPlane == null) {
                RemoveClipPlane = new global::Belnoto.Model.V1.RemoveClipPlane();
              }
              RemoveClipPlane.MergeFrom(other.RemoveClipPlane);
              break;
            // Scenario kinds are handled the same way. A fresh empty instance is created only when
            // this command does not already hold the same scenario kind.
            case PayloadOneofCase.AddScenario:
              if (AddScenario == null) {
                AddScenario = new global::Belnoto.Model.V1.AddScenario();
              }
              AddScenario.MergeFrom(other.AddScenario);
              break;
            case PayloadOneofCase.UpdateScenario:
              if (UpdateScenario == null) {
                UpdateScenario = new global::Belnoto.Model.V1.UpdateScenario();
              }
              UpdateScenario.MergeFrom(other.UpdateScenario);
              break;
            case PayloadOneofCase.RemoveScenario:
              if (RemoveScenario == null) {
                RemoveScenario = new global::Belnoto.Model.V1.RemoveScenario();
              }
              RemoveScenario.MergeFrom(other.RemoveScenario);
              break;
            // SetOverride and RemoveOverride are the only override kinds here. Each is merged only
            // into a payload of exactly the same kind.
            case PayloadOneofCase.SetOverride:
              if (SetOverride == null) {
                SetOverride = new global::Belnoto.Model.V1.SetOverride();
              }
              SetOverride.MergeFrom(other.SetOverride);
              break;
            case PayloadOneofCase.RemoveOverride:
              if (RemoveOverride == null) {
                RemoveOverride = new global::Belnoto.Model.V1.RemoveOverride();
              }
              RemoveOverride.MergeFrom(other.RemoveOverride);
              break;
            // The sub-model add, update and remove kinds below are separate cases from
            // RenameSubModel, AddSubModelMembers and RemoveSubModelMembers further down. An
            // UpdateSubModel held here is replaced, not combined, when other carries a
            // RenameSubModel.
            case PayloadOneofCase.AddSubModel:
              if (AddSubModel == null) {
                AddSubModel = new global::Belnoto.Model.V1.AddSubModel();
              }
              AddSubModel.MergeFrom(other.AddSubModel);
              break;
            case PayloadOneofCase.UpdateSubModel:
              if (UpdateSubModel == null) {
                UpdateSubModel = new global::Belnoto.Model.V1.UpdateSubModel();
              }
              UpdateSubModel.MergeFrom(other.UpdateSubModel);
              break;
            case PayloadOneofCase.RemoveSubModel:
              if (RemoveSubModel == null) {
                RemoveSubModel = new global::Belnoto.Model.V1.RemoveSubModel();
              }
              RemoveSubModel.MergeFrom(other.RemoveSubModel);
              break;
            // The load set kinds use import, repin and remove as their three cases in place of
            // add, update and remove. They still follow the same create-if-null and merge steps.
            case PayloadOneofCase.ImportLoadSet:
              if (ImportLoadSet == null) {
                ImportLoadSet = new global::Belnoto.Model.V1.ImportLoadSet();
              }
              ImportLoadSet.MergeFrom(other.ImportLoadSet);
              break;
            case PayloadOneofCase.RepinLoadSet:
              if (RepinLoadSet == null) {
                RepinLoadSet = new global::Belnoto.Model.V1.RepinLoadSet();
              }
              RepinLoadSet.MergeFrom(other.RepinLoadSet);
              break;
            case PayloadOneofCase.RemoveLoadSet:
              if (RemoveLoadSet == null) {
                RemoveLoadSet = new global::Belnoto.Model.V1.RemoveLoadSet();
              }
              RemoveLoadSet.MergeFrom(other.RemoveLoadSet);
              break;
            // Takedown edges, settlement loads, boundary treatments and takedown bases each have
            // their own add, update and remove cases, handled identically below.
            case PayloadOneofCase.AddTakedownEdge:
              if (AddTakedownEdge == null) {
                AddTakedownEdge = new global::Belnoto.Model.V1.AddTakedownEdge();
              }
              AddTakedownEdge.MergeFrom(other.AddTakedownEdge);
              break;
            case PayloadOneofCase.UpdateTakedownEdge:
              if (UpdateTakedownEdge == null) {
                UpdateTakedownEdge = new global::Belnoto.Model.V1.UpdateTakedownEdge();
              }
              UpdateTakedownEdge.MergeFrom(other.UpdateTakedownEdge);
              break;
            case PayloadOneofCase.RemoveTakedownEdge:
              if (RemoveTakedownEdge == null) {
                RemoveTakedownEdge = new global::Belnoto.Model.V1.RemoveTakedownEdge();
              }
              RemoveTakedownEdge.MergeFrom(other.RemoveTakedownEdge);
              break;
            case PayloadOneofCase.AddSettlementLoad:
              if (AddSettlementLoad == null) {
                AddSettlementLoad = new global::Belnoto.Model.V1.AddSettlementLoad();
              }
              AddSettlementLoad.MergeFrom(other.AddSettlementLoad);
              break;
            case PayloadOneofCase.UpdateSettlementLoad:
              if (UpdateSettlementLoad == null) {
                UpdateSettlementLoad = new global::Belnoto.Model.V1.UpdateSettlementLoad();
              }
              UpdateSettlementLoad.MergeFrom(other.UpdateSettlementLoad);
              break;
            case PayloadOneofCase.RemoveSettlementLoad:
              if (RemoveSettlementLoad == null) {
                RemoveSettlementLoad = new global::Belnoto.Model.V1.RemoveSettlementLoad();
              }
              RemoveSettlementLoad.MergeFrom(other.RemoveSettlementLoad);
              break;
            case PayloadOneofCase.AddBoundaryTreatment:
              if (AddBoundaryTreatment == null) {
                AddBoundaryTreatment = new global::Belnoto.Model.V1.AddBoundaryTreatment();
              }
              AddBoundaryTreatment.MergeFrom(other.AddBoundaryTreatment);
              break;
            case PayloadOneofCase.UpdateBoundaryTreatment:
              if (UpdateBoundaryTreatment == null) {
                UpdateBoundaryTreatment = new global::Belnoto.Model.V1.UpdateBoundaryTreatment();
              }
              UpdateBoundaryTreatment.MergeFrom(other.UpdateBoundaryTreatment);
              break;
            case PayloadOneofCase.RemoveBoundaryTreatment:
              if (RemoveBoundaryTreatment == null) {
                RemoveBoundaryTreatment = new global::Belnoto.Model.V1.RemoveBoundaryTreatment();
              }
              RemoveBoundaryTreatment.MergeFrom(other.RemoveBoundaryTreatment);
              break;
            case PayloadOneofCase.AddTakedownBasis:
              if (AddTakedownBasis == null) {
                AddTakedownBasis = new global::Belnoto.Model.V1.AddTakedownBasis();
              }
              AddTakedownBasis.MergeFrom(other.AddTakedownBasis);
              break;
            case PayloadOneofCase.UpdateTakedownBasis:
              if (UpdateTakedownBasis == null) {
                UpdateTakedownBasis = new global::Belnoto.Model.V1.UpdateTakedownBasis();
              }
              UpdateTakedownBasis.MergeFrom(other.UpdateTakedownBasis);
              break;
            case PayloadOneofCase.RemoveTakedownBasis:
              if (RemoveTakedownBasis == null) {
                RemoveTakedownBasis = new global::Belnoto.Model.V1.RemoveTakedownBasis();
              }
              RemoveTakedownBasis.MergeFrom(other.RemoveTakedownBasis);
              break;
            // SetLineOffsetOverride and SetSurfaceOffsetOverride are separate cases from
            // SetOverride above. Merging one over another replaces the payload.
            case PayloadOneofCase.SetLineOffsetOverride:
              if (SetLineOffsetOverride == null) {
                SetLineOffsetOverride = new global::Belnoto.Model.V1.SetLineOffsetOverride();
              }
              SetLineOffsetOverride.MergeFrom(other.SetLineOffsetOverride);
              break;
            case PayloadOneofCase.SetSurfaceOffsetOverride:
              if (SetSurfaceOffsetOverride == null) {
                SetSurfaceOffsetOverride = new global::Belnoto.Model.V1.SetSurfaceOffsetOverride();
              }
              SetSurfaceOffsetOverride.MergeFrom(other.SetSurfaceOffsetOverride);
              break;
            case PayloadOneofCase.RenameSubModel:
              if (RenameSubModel == null) {
                RenameSubModel = new global::Belnoto.Model.V1.RenameSubModel();
              }
              RenameSubModel.MergeFrom(other.RenameSubModel);
              break;
            // AddSubModelMembers and RemoveSubModelMembers are separate cases. A command holding
            // one that is merged with a command holding the other ends up with the other's payload
            // only.
            case PayloadOneofCase.AddSubModelMembers:
              if (AddSubModelMembers == null) {
                AddSubModelMembers = new global::Belnoto.Model.V1.AddSubModelMembers();
              }
              AddSubModelMembers.MergeFrom(other.AddSubModelMembers);
              break;
            case PayloadOneofCase.RemoveSubModelMembers:
              if (RemoveSubModelMembers == null) {
                RemoveSubModelMembers = new global::Belnoto.Model.V1.RemoveSubModelMembers();
              }
              RemoveSubModelMembers.MergeFrom(other.RemoveSubModelMembers);
              break;
            // SetSurfaceOpenings is a single-kind case. A matching payload here is merged, and
            // anything else is replaced by a copy of other's.
            case PayloadOneofCase.SetSurfaceOpenings:
              if (SetSurfaceOpenings == null) {
                SetSurfaceOpenings = new global::Belnoto.Model.V1.SetSurfaceOpenings();
              }
              SetSurfaceOpenings.MergeFrom(other.SetSurfaceOpenings);
              break;
            case PayloadOneofCase.AddRiser:
              if (AddRiser == null) {
                AddRiser = new global::Belnoto.Model.V1.AddRiser();
              }
              AddRiser.MergeFrom(other.AddRiser);
              break;
            case PayloadOneofCase.UpdateRiser:
              if (UpdateRiser == null) {
                UpdateRiser = new global::Belnoto.Model.V1.UpdateRiser();
              }
              UpdateRiser.MergeFrom(other.UpdateRiser);
              break;
            case PayloadOneofCase.RemoveRiser:
              if (RemoveRiser == null) {
                RemoveRiser = new global::Belnoto.Model.V1.RemoveRiser();
              }
              RemoveRiser.MergeFrom(other.RemoveRiser);
              break;
            case PayloadOneofCase.AddFraming:
              if (AddFraming == null) {
                AddFraming = new global::Belnoto.Model.V1.AddFraming();
              }
              AddFraming.MergeFrom(other.AddFraming);
              break;
            case PayloadOneofCase.UpdateFraming:
              if (UpdateFraming == null) {
                UpdateFraming = new global::Belnoto.Model.V1.UpdateFraming();
              }
              UpdateFraming.MergeFrom(other.UpdateFraming);
              break;
            case PayloadOneofCase.RemoveFraming:
              if (RemoveFraming == null) {
                RemoveFraming = new global::Belnoto.Model.V1.RemoveFraming();
              }
              RemoveFraming.MergeFrom(other.RemoveFraming);
              break;
            // Gridlines, masses and grid series each have their own add, update and remove cases,
            // all handled the same way as the node kinds near the top.
            case PayloadOneofCase.AddGridline:
              if (AddGridline == null) {
                AddGridline = new global::Belnoto.Model.V1.AddGridline();
              }
              AddGridline.MergeFrom(other.AddGridline);
              break;
            case PayloadOneofCase.UpdateGridline:
              if (UpdateGridline == null) {
                UpdateGridline = new global::Belnoto.Model.V1.UpdateGridline();
              }
              UpdateGridline.MergeFrom(other.UpdateGridline);
              break;
            case PayloadOneofCase.RemoveGridline:
              if (RemoveGridline == null) {
                RemoveGridline = new global::Belnoto.Model.V1.RemoveGridline();
              }
              RemoveGridline.MergeFrom(other.RemoveGridline);
              break;
            case PayloadOneofCase.AddMass:
              if (AddMass == null) {
                AddMass = new global::Belnoto.Model.V1.AddMass();
              }
              AddMass.MergeFrom(other.AddMass);
              break;
            case PayloadOneofCase.UpdateMass:
              if (UpdateMass == null) {
                UpdateMass = new global::Belnoto.Model.V1.UpdateMass();
              }
              UpdateMass.MergeFrom(other.UpdateMass);
              break;
            case PayloadOneofCase.RemoveMass:
              if (RemoveMass == null) {
                RemoveMass = new global::Belnoto.Model.V1.RemoveMass();
              }
              RemoveMass.MergeFrom(other.RemoveMass);
              break;
            case PayloadOneofCase.AddGridSeries:
              if (AddGridSeries == null) {
                AddGridSeries = new global::Belnoto.Model.V1.AddGridSeries();
              }
              AddGridSeries.MergeFrom(other.AddGridSeries);
              break;
            case PayloadOneofCase.UpdateGridSeries:
              if (UpdateGridSeries == null) {
                UpdateGridSeries = new global::Belnoto.Model.V1.UpdateGridSeries();
              }
              UpdateGridSeries.MergeFrom(other.UpdateGridSeries);
              break;
            case PayloadOneofCase.RemoveGridSeries:
              if (RemoveGridSeries == null) {
                RemoveGridSeries = new global::Belnoto.Model.V1.RemoveGridSeries();
              }
              RemoveGridSeries.MergeFrom(other.RemoveGridSeries);
              break;
            // Reference document kinds follow the same pattern. Holding an AddReferenceDocument
            // here does not change how an UpdateReferenceDocument from other is treated: it
            // replaces the add.
            case PayloadOneofCase.AddReferenceDocument:
              if (AddReferenceDocument == null) {
                AddReferenceDocument = new global::Belnoto.Model.V1.AddReferenceDocument();
              }
              AddReferenceDocument.MergeFrom(other.AddReferenceDocument);
              break;
            case PayloadOneofCase.UpdateReferenceDocument:
              if (UpdateReferenceDocument == null) {
                UpdateReferenceDocument = new global::Belnoto.Model.V1.UpdateReferenceDocument();
              }
              UpdateReferenceDocument.MergeFrom(other.UpdateReferenceDocument);
              break;
            case PayloadOneofCase.RemoveReferenceDocument:
              if (RemoveReferenceDocument == null) {
                RemoveReferenceDocument = new global::Belnoto.Model.V1.RemoveReferenceDocument();
              }
              RemoveReferenceDocument.MergeFrom(other.RemoveReferenceDocument);
              break;
            // SetSurfaceOutline is separate from SetSurfaceOpenings and UpdateSurfaceMember. Each
            // of these merges only into a payload of exactly the same kind.
            case PayloadOneofCase.SetSurfaceOutline:
              if (SetSurfaceOutline == null) {
                SetSurfaceOutline = new global::Belnoto.Model.V1.SetSurfaceOutline();
              }
              SetSurfaceOutline.MergeFrom(other.SetSurfaceOutline);
              break;
            case PayloadOneofCase.AddSurfaceLineLoad:
              if (AddSurfaceLineLoad == null) {
                AddSurfaceLineLoad = new global::Belnoto.Model.V1.AddSurfaceLineLoad();
              }
              AddSurfaceLineLoad.MergeFrom(other.AddSurfaceLineLoad);
              break;
            case PayloadOneofCase.UpdateSurfaceLineLoad:
              if (UpdateSurfaceLineLoad == null) {
                UpdateSurfaceLineLoad = new global::Belnoto.Model.V1.UpdateSurfaceLineLoad();
              }
              UpdateSurfaceLineLoad.MergeFrom(other.UpdateSurfaceLineLoad);
              break;
            case PayloadOneofCase.RemoveSurfaceLineLoad:
              if (RemoveSurfaceLineLoad == null) {
                RemoveSurfaceLineLoad = new global::Belnoto.Model.V1.RemoveSurfaceLineLoad();
              }
              RemoveSurfaceLineLoad.MergeFrom(other.RemoveSurfaceLineLoad);
              break;
            // SetLineMemberName is separate from UpdateLineMember, so a rename in other replaces
            // an update held here rather than being combined with it.
            case PayloadOneofCase.SetLineMemberName:
              if (SetLineMemberName == null) {
                SetLineMemberName = new global::Belnoto.Model.V1.SetLineMemberName();
              }
              SetLineMemberName.MergeFrom(other.SetLineMemberName);
              break;
            case PayloadOneofCase.AddFreePointLoad:
              if (AddFreePointLoad == null) {
                AddFreePointLoad = new global::Belnoto.Model.V1.AddFreePointLoad();
              }
              AddFreePointLoad.MergeFrom(other.AddFreePointLoad);
              break;
            case PayloadOneofCase.UpdateFreePointLoad:
              if (UpdateFreePointLoad == null) {
                UpdateFreePointLoad = new global::Belnoto.Model.V1.UpdateFreePointLoad();
              }
              UpdateFreePointLoad.MergeFrom(other.UpdateFreePointLoad);
              break;
            case PayloadOneofCase.RemoveFreePointLoad:
              if (RemoveFreePointLoad == null) {
                RemoveFreePointLoad = new global::Belnoto.Model.V1.RemoveFreePointLoad();
              }
              RemoveFreePointLoad.MergeFrom(other.RemoveFreePointLoad);
              break;
            // The free line load kinds are the last group in this switch. They follow the same
            // per-kind rule as the free point load kinds above them.
            case PayloadOneofCase.AddFreeLineLoad:
              if (AddFreeLineLoad == null) {
                AddFreeLineLoad = new global::Belnoto.Model.V1.AddFreeLineLoad();
              }
              AddFreeLineLoad.MergeFrom(other.AddFreeLineLoad);
              break;
            case PayloadOneofCase.UpdateFreeLineLoad:
              if (UpdateFreeLineLoad == null) {
                UpdateFreeLineLoad = new global::Belnoto.Model.V1.UpdateFreeLineLoad();
              }
              UpdateFreeLineLoad.MergeFrom(other.UpdateFreeLineLoad);
              break;
            // This is the last label. Once it runs, or once no label has matched, control reaches
            // the unknown-field merge, which runs in every case past the null check.
            case PayloadOneofCase.RemoveFreeLineLoad:
              if (RemoveFreeLineLoad == null) {
                RemoveFreeLineLoad = new global::Belnoto.Model.V1.RemoveFreeLineLoad();
              }
              RemoveFreeLineLoad.MergeFrom(other.RemoveFreeLineLoad);
              break;
          }

          // Unknown fields from other are combined with this command's last of all, whichever
          // payload case ran. The library call accepts a null set on either side and returns the
          // set to keep, which is why the result is assigned back to _unknownFields.
          _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }
    }
}
