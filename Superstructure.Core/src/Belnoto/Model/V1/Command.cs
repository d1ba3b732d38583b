/*
 * Decides whether two Command messages hold the same content. Equals settles the null and
 * same-instance cases first. It then compares five header values (Id, ClientId, Tick, Sequence,
 * SchemaVersion), every payload accessor from AddNode to RemoveFreeLineLoad, which payload case is
 * selected, and finally the retained unknown fields. Each comparison returns false at the first
 * mismatch, so the result is true only when all of them agree. Any payload accessor added to
 * Command needs its own line here, or two commands differing only in that payload could compare
 * equal.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Model.V1 {
#region Messages
public sealed partial class Command : pb::IMessage<Command>
    , pb::IBufferMessage
{
  /// <summary>
  /// Gives value equality against another Command. A null argument yields false before any member
  /// is read. The order of the checks below changes only how early a mismatch is found, not the
  /// answer.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(Command? other) {
    // ReferenceEquals is used here so the null test cannot route through any overloaded equality
    // operator.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    // The same instance compares equal at once, which skips every member comparison below.
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Id goes through object.Equals, which treats two nulls as equal and one null as unequal, and
    // otherwise calls Id's own Equals. So two commands with a null Id on both sides pass this
    // check.
    if (!object.Equals(Id, other.Id)) return false;
    // ClientId, Tick, Sequence and SchemaVersion are compared with !=. For example, two commands
    // alike in every other way but with Sequence 4 and 5 return false at the Sequence line without
    // reading any payload.
    if (ClientId != other.ClientId) return false;
    if (Tick != other.Tick) return false;
    if (Sequence != other.Sequence) return false;
    if (SchemaVersion != other.SchemaVersion) return false;
    // Each payload accessor is also compared with object.Equals, so a pair that is null on both
    // sides passes and a pair that is null on only one side fails. For instance, if both commands
    // carry equal AddNode values and are null everywhere else, every later payload line passes,
    // and the outcome rests on PayloadCase and the unknown fields.
    if (!object.Equals(AddNode, other.AddNode)) return false;
    if (!object.Equals(UpdateNode, other.UpdateNode)) return false;
    if (!object.Equals(RemoveNode, other.RemoveNode)) return false;
    if (!object.Equals(AddLineMember, other.AddLineMember)) return false;
    if (!object.Equals(UpdateLineMember, other.UpdateLineMember)) return false;
    if (!object.Equals(RemoveLineMember, other.RemoveLineMember)) return false;
    if (!object.Equals(AddSurfaceMember, other.AddSurfaceMember)) return false;
    if (!object.Equals(UpdateSurfaceMember, other.UpdateSurfaceMember)) return false;
    if (!object.Equals(RemoveSurfaceMember, other.RemoveSurfaceMember)) return false;
    // Section and material payloads follow the same add, update and remove pattern as nodes and
    // members. Whether nested content is equal is decided by each payload type's own Equals.
    if (!object.Equals(AddSection, other.AddSection)) return false;
    if (!object.Equals(UpdateSection, other.UpdateSection)) return false;
    if (!object.Equals(RemoveSection, other.RemoveSection)) return false;
    if (!object.Equals(AddMaterial, other.AddMaterial)) return false;
    if (!object.Equals(UpdateMaterial, other.UpdateMaterial)) return false;
    if (!object.Equals(RemoveMaterial, other.RemoveMaterial)) return false;
    // Loads on nodes, members, surfaces and areas, and member point loads, each take one add,
    // update and remove triple. A mismatch in any of them ends the comparison.
    if (!object.Equals(AddNodeLoad, other.AddNodeLoad)) return false;
    if (!object.Equals(UpdateNodeLoad, other.UpdateNodeLoad)) return false;
    if (!object.Equals(RemoveNodeLoad, other.RemoveNodeLoad)) return false;
    if (!object.Equals(AddMemberLoad, other.AddMemberLoad)) return false;
    if (!object.Equals(UpdateMemberLoad, other.UpdateMemberLoad)) return false;
    if (!object.Equals(RemoveMemberLoad, other.RemoveMemberLoad)) return false;
    if (!object.Equals(AddSurfaceLoad, other.AddSurfaceLoad)) return false;
    if (!object.Equals(UpdateSurfaceLoad, other.UpdateSurfaceLoad)) return false;
    if (!object.Equals(RemoveSurfaceLoad, other.RemoveSurfaceLoad)) return false;
    if (!object.Equals(AddAreaLoad, other.AddAreaLoad)) return false;
    if (!object.Equals(UpdateAreaLoad, other.UpdateAreaLoad)) return false;
    if (!object.Equals(RemoveAreaLoad, other.RemoveAreaLoad)) return false;
    if (!object.Equals(AddMemberPointLoad, other.AddMemberPointLoad)) return false;
    if (!object.Equals(UpdateMemberPointLoad, other.UpdateMemberPointLoad)) return false;
    if (!object.Equals(RemoveMemberPointLoad, other.RemoveMemberPointLoad)) return false;
    // Support, load case and load combination triples are compared in turn under the same null
    // rules.
    if (!object.Equals(AddNodeSupport, other.AddNodeSupport)) return false;
    if (!object.Equals(UpdateNodeSupport, other.UpdateNodeSupport)) return false;
    if (!object.Equals(RemoveNodeSupport, other.RemoveNodeSupport)) return false;
    if (!object.Equals(AddSurfaceEdgeSupport, other.AddSurfaceEdgeSupport)) return false;
    if (!object.Equals(UpdateSurfaceEdgeSupport, other.UpdateSurfaceEdgeSupport)) return false;
    if (!object.Equals(RemoveSurfaceEdgeSupport, other.RemoveSurfaceEdgeSupport)) return false;
    if (!object.Equals(AddLoadCase, other.AddLoadCase)) return false;
    if (!object.Equals(UpdateLoadCase, other.UpdateLoadCase)) return false;
    if (!object.Equals(RemoveLoadCase, other.RemoveLoadCase)) return false;
    if (!object.Equals(AddLoadCombination, other.AddLoadCombination)) return false;
    if (!object.Equals(UpdateLoadCombination, other.UpdateLoadCombination)) return false;
    if (!object.Equals(RemoveLoadCombination, other.RemoveLoadCombination)) return false;
    if (!object.Equals(AddBlock, other.AddBlock)) return false;
    if (!object.Equals(UpdateBlock, other.UpdateBlock)) return false;
    if (!object.Equals(RemoveBlock, other.RemoveBlock)) return false;
    // The Set accessors from here on have no paired Update here, but they still compare through
    // object.Equals with the same null handling.
    if (!object.Equals(SetModelSettings, other.SetModelSettings)) return false;
    if (!object.Equals(SetSurfaceMeshOverride, other.SetSurfaceMeshOverride)) return false;
    if (!object.Equals(AddSavedView, other.AddSavedView)) return false;
    if (!object.Equals(RemoveSavedView, other.RemoveSavedView)) return false;
    if (!object.Equals(SetHomeView, other.SetHomeView)) return false;
    if (!object.Equals(AddTag, other.AddTag)) return false;
    if (!object.Equals(UpdateTag, other.UpdateTag)) return false;
    if (!object.Equals(RemoveTag, other.RemoveTag)) return false;
    if (!object.Equals(AddTagAttachment, other.AddTagAttachment)) return false;
    if (!object.Equals(RemoveTagAttachment, other.RemoveTagAttachment)) return false;
    if (!object.Equals(AddBlockDefinition, other.AddBlockDefinition)) return false;
    if (!object.Equals(UpdateBlockDefinition, other.UpdateBlockDefinition)) return false;
    if (!object.Equals(RemoveBlockDefinition, other.RemoveBlockDefinition)) return false;
    if (!object.Equals(AddBlockInstance, other.AddBlockInstance)) return false;
    if (!object.Equals(UpdateBlockInstance, other.UpdateBlockInstance)) return false;
    if (!object.Equals(RemoveBlockInstance, other.RemoveBlockInstance)) return false;
    if (!object.Equals(AddClipPlane, other.AddClipPlane)) return false;
    if (!object.Equals(UpdateClipPlane, other.UpdateClipPlane)) return false;
    if (!object.Equals(RemoveClipPlane, other.RemoveClipPlane)) return false;
    // Scenario and override payloads are compared here; SetOverride is paired only with
    // RemoveOverride.
    if (!object.Equals(AddScenario, other.AddScenario)) return false;
    if (!object.Equals(UpdateScenario, other.UpdateScenario)) return false;
    if (!object.Equals(RemoveScenario, other.RemoveScenario)) return false;
    if (!object.Equals(SetOverride, other.SetOverride)) return false;
    if (!object.Equals(RemoveOverride, other.RemoveOverride)) return false;
    if (!object.Equals(AddSubModel, other.AddSubModel)) return false;
    if (!object.Equals(UpdateSubModel, other.UpdateSubModel)) return false;
    if (!object.Equals(RemoveSubModel, other.RemoveSubModel)) return false;
    // Load set accessors are named Import, Repin and Remove rather than add, update and remove,
    // but the comparison rule is unchanged.
    if (!object.Equals(ImportLoadSet, other.ImportLoadSet)) return false;
    if (!object.Equals(RepinLoadSet, other.RepinLoadSet)) return false;
    if (!object.Equals(RemoveLoadSet, other.RemoveLoadSet)) return false;
    if (!object.Equals(AddTakedownEdge, other.AddTakedownEdge)) return false;
    if (!object.Equals(UpdateTakedownEdge, other.UpdateTakedownEdge)) return false;
    if (!object.Equals(RemoveTakedownEdge, other.RemoveTakedownEdge)) return false;
    if (!object.Equals(AddSettlementLoad, other.AddSettlementLoad)) return false;
    if (!object.Equals(UpdateSettlementLoad, other.UpdateSettlementLoad)) return false;
    if (!object.Equals(RemoveSettlementLoad, other.RemoveSettlementLoad)) return false;
    if (!object.Equals(AddBoundaryTreatment, other.AddBoundaryTreatment)) return false;
    if (!object.Equals(UpdateBoundaryTreatment, other.UpdateBoundaryTreatment)) return false;
    if (!object.Equals(RemoveBoundaryTreatment, other.RemoveBoundaryTreatment)) return false;
    if (!object.Equals(AddTakedownBasis, other.AddTakedownBasis)) return false;
    if (!object.Equals(UpdateTakedownBasis, other.UpdateTakedownBasis)) return false;
    if (!object.Equals(RemoveTakedownBasis, other.RemoveTakedownBasis)) return false;
    if (!object.Equals(SetLineOffsetOverride, other.SetLineOffsetOverride)) return false;
    if (!object.Equals(SetSurfaceOffsetOverride, other.SetSurfaceOffsetOverride)) return false;
    if (!object.Equals(RenameSubModel, other.RenameSubModel)) return false;
    if (!object.Equals(AddSubModelMembers, other.AddSubModelMembers)) return false;
    if (!object.Equals(RemoveSubModelMembers, other.RemoveSubModelMembers)) return false;
    if (!object.Equals(SetSurfaceOpenings, other.SetSurfaceOpenings)) return false;
    if (!object.Equals(AddRiser, other.AddRiser)) return false;
    if (!object.Equals(UpdateRiser, other.UpdateRiser)) return false;
    if (!object.Equals(RemoveRiser, other.RemoveRiser)) return false;
    if (!object.Equals(AddFraming, other.AddFraming)) return false;
    if (!object.Equals(UpdateFraming, other.UpdateFraming)) return false;
    if (!object.Equals(RemoveFraming, other.RemoveFraming)) return false;
    if (!object.Equals(AddGridline, other.AddGridline)) return false;
    if (!object.Equals(UpdateGridline, other.UpdateGridline)) return false;
    if (!object.Equals(RemoveGridline, other.RemoveGridline)) return false;
    if (!object.Equals(AddMass, other.AddMass)) return false;
    if (!object.Equals(UpdateMass, other.UpdateMass)) return false;
    if (!object.Equals(RemoveMass, other.RemoveMass)) return false;
    if (!object.Equals(AddGridSeries, other.AddGridSeries)) return false;
    if (!object.Equals(UpdateGridSeries, other.UpdateGridSeries)) return false;
    if (!object.Equals(RemoveGridSeries, other.RemoveGridSeries)) return false;
    if (!object.Equals(AddReferenceDocument, other.AddReferenceDocument)) return false;
    if (!object.Equals(UpdateReferenceDocument, other.UpdateReferenceDocument)) return false;
    if (!object.Equals(RemoveReferenceDocument, other.RemoveReferenceDocument)) return false;
    // SetSurfaceOutline and SetLineMemberName sit among the load triples and compare the same way
    // as their neighbours.
    if (!object.Equals(SetSurfaceOutline, other.SetSurfaceOutline)) return false;
    if (!object.Equals(AddSurfaceLineLoad, other.AddSurfaceLineLoad)) return false;
    if (!object.Equals(UpdateSurfaceLineLoad, other.UpdateSurfaceLineLoad)) return false;
    if (!object.Equals(RemoveSurfaceLineLoad, other.RemoveSurfaceLineLoad)) return false;
    if (!object.Equals(SetLineMemberName, other.SetLineMemberName)) return false;
    if (!object.Equals(AddFreePointLoad, other.AddFreePointLoad)) return false;
    if (!object.Equals(UpdateFreePointLoad, other.UpdateFreePointLoad)) return false;
    if (!object.Equals(RemoveFreePointLoad, other.RemoveFreePointLoad)) return false;
    if (!object.Equals(AddFreeLineLoad, other.AddFreeLineLoad)) return false;
    if (!object.Equals(UpdateFreeLineLoad, other.UpdateFreeLineLoad)) return false;
    if (!object.Equals(RemoveFreeLineLoad, other.RemoveFreeLineLoad)) return false;
    // The selected payload case is compared as a value in its own right. The result therefore
    // depends on which case each command reports, not only on the accessor values above.
    if (PayloadCase != other.PayloadCase) return false;
    // The last step compares the retained _unknownFields. This call resolves to the static
    // two-argument object.Equals, so two nulls are equal and a value on only one side makes the
    // commands unequal.
    return Equals(_unknownFields, other._unknownFields);
  }
}

#endregion

}

#endregion Designer generated code
