#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Model.V1 {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed partial class Command : pb::IMessage<Command>
      , pb::IDeepCloneable<Command>, pb::IBufferMessage {
    /// <summary>
    /// Holds fields read from the wire that this schema does not know, so a command written by a
    /// newer client keeps them when it is cloned or passed on.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Command> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The index is this message's position among the top-level messages of the commands .proto
      // file, so reordering or inserting messages before it in that file changes which descriptor
      // is returned here.
      get { return global::Belnoto.Model.V1.CommandsReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // The interface member forwards to the static descriptor, so code that only holds an
      // IMessage sees the same descriptor as code that uses the type directly.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Command() {
    }

    /// <summary>
    /// Deep copy: the result shares no mutable message with the source, so editing the copy's
    /// payload or id never changes the original, such as a command already stored in history.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Command(Command other) : this() {
      // Id is a message, so it is cloned instead of shared, and a missing id stays null instead of
      // throwing.
      id_ = other.id_ != null ? other.id_.Clone() : null;
      // Client, tick, sequence and schema version are value types and copy by assignment.
      clientId_ = other.clientId_;
      tick_ = other.tick_;
      sequence_ = other.sequence_;
      schemaVersion_ = other.schemaVersion_;
      // Only the active payload case is cloned. When the source has no payload (None), no case
      // matches and the copy also has no payload.
      switch (other.PayloadCase) {
        // Each case clones through its own typed property, which also sets the copy's payload
        // case. A new payload kind needs its own case here, or its copies come out with no
        // payload.
        case PayloadOneofCase.AddNode:
          AddNode = other.AddNode.Clone();
          break;
        case PayloadOneofCase.UpdateNode:
          UpdateNode = other.UpdateNode.Clone();
          break;
        case PayloadOneofCase.RemoveNode:
          RemoveNode = other.RemoveNode.Clone();
          break;
        case PayloadOneofCase.AddLineMember:
          AddLineMember = other.AddLineMember.Clone();
          break;
        case PayloadOneofCase.UpdateLineMember:
          UpdateLineMember = other.UpdateLineMember.Clone();
          break;
        case PayloadOneofCase.RemoveLineMember:
          RemoveLineMember = other.RemoveLineMember.Clone();
          break;
        case PayloadOneofCase.AddSurfaceMember:
          AddSurfaceMember = other.AddSurfaceMember.Clone();
          break;
        case PayloadOneofCase.UpdateSurfaceMember:
          UpdateSurfaceMember = other.UpdateSurfaceMember.Clone();
          break;
        case PayloadOneofCase.RemoveSurfaceMember:
          RemoveSurfaceMember = other.RemoveSurfaceMember.Clone();
          break;
        case PayloadOneofCase.AddSection:
          AddSection = other.AddSection.Clone();
          break;
        case PayloadOneofCase.UpdateSection:
          UpdateSection = other.UpdateSection.Clone();
          break;
        case PayloadOneofCase.RemoveSection:
          RemoveSection = other.RemoveSection.Clone();
          break;
        case PayloadOneofCase.AddMaterial:
          AddMaterial = other.AddMaterial.Clone();
          break;
        case PayloadOneofCase.UpdateMaterial:
          UpdateMaterial = other.UpdateMaterial.Clone();
          break;
        case PayloadOneofCase.RemoveMaterial:
          RemoveMaterial = other.RemoveMaterial.Clone();
          break;
        case PayloadOneofCase.AddNodeLoad:
          AddNodeLoad = other.AddNodeLoad.Clone();
          break;
        case PayloadOneofCase.UpdateNodeLoad:
          UpdateNodeLoad = other.UpdateNodeLoad.Clone();
          break;
        case PayloadOneofCase.RemoveNodeLoad:
          RemoveNodeLoad = other.RemoveNodeLoad.Clone();
          break;
        case PayloadOneofCase.AddMemberLoad:
          AddMemberLoad = other.AddMemberLoad.Clone();
          break;
        case PayloadOneofCase.UpdateMemberLoad:
          UpdateMemberLoad = other.UpdateMemberLoad.Clone();
          break;
        case PayloadOneofCase.RemoveMemberLoad:
          RemoveMemberLoad = other.RemoveMemberLoad.Clone();
          break;
        case PayloadOneofCase.AddSurfaceLoad:
          AddSurfaceLoad = other.AddSurfaceLoad.Clone();
          break;
        case PayloadOneofCase.UpdateSurfaceLoad:
          UpdateSurfaceLoad = other.UpdateSurfaceLoad.Clone();
          break;
        case PayloadOneofCase.RemoveSurfaceLoad:
          RemoveSurfaceLoad = other.RemoveSurfaceLoad.Clone();
          break;
        case PayloadOneofCase.AddAreaLoad:
          AddAreaLoad = other.AddAreaLoad.Clone();
          break;
        case PayloadOneofCase.UpdateAreaLoad:
          UpdateAreaLoad = other.UpdateAreaLoad.Clone();
          break;
        case PayloadOneofCase.RemoveAreaLoad:
          RemoveAreaLoad = other.RemoveAreaLoad.Clone();
          break;
        case PayloadOneofCase.AddMemberPointLoad:
          AddMemberPointLoad = other.AddMemberPointLoad.Clone();
          break;
        case PayloadOneofCase.UpdateMemberPointLoad:
          UpdateMemberPointLoad = other.UpdateMemberPointLoad.Clone();
          break;
        case PayloadOneofCase.RemoveMemberPointLoad:
          RemoveMemberPointLoad = other.RemoveMemberPointLoad.Clone();
          break;
        case PayloadOneofCase.AddNodeSupport:
          AddNodeSupport = other.AddNodeSupport.Clone();
          break;
        case PayloadOneofCase.UpdateNodeSupport:
          UpdateNodeSupport = other.UpdateNodeSupport.Clone();
          break;
        case PayloadOneofCase.RemoveNodeSupport:
          RemoveNodeSupport = other.RemoveNodeSupport.Clone();
          break;
        case PayloadOneofCase.AddSurfaceEdgeSupport:
          AddSurfaceEdgeSupport = other.AddSurfaceEdgeSupport.Clone();
          break;
        case PayloadOneofCase.UpdateSurfaceEdgeSupport:
          UpdateSurfaceEdgeSupport = other.UpdateSurfaceEdgeSupport.Clone();
          break;
        case PayloadOneofCase.RemoveSurfaceEdgeSupport:
          RemoveSurfaceEdgeSupport = other.RemoveSurfaceEdgeSupport.Clone();
          break;
        case PayloadOneofCase.AddLoadCase:
          AddLoadCase = other.AddLoadCase.Clone();
          break;
        case PayloadOneofCase.UpdateLoadCase:
          UpdateLoadCase = other.UpdateLoadCase.Clone();
          break;
        case PayloadOneofCase.RemoveLoadCase:
          RemoveLoadCase = other.RemoveLoadCase.Clone();
          break;
        case PayloadOneofCase.AddLoadCombination:
          AddLoadCombination = other.AddLoadCombination.Clone();
          break;
        case PayloadOneofCase.UpdateLoadCombination:
          UpdateLoadCombination = other.UpdateLoadCombination.Clone();
          break;
        case PayloadOneofCase.RemoveLoadCombination:
          RemoveLoadCombination = other.RemoveLoadCombination.Clone();
          break;
        case PayloadOneofCase.AddBlock:
          AddBlock = other.AddBlock.Clone();
          break;
        case PayloadOneofCase.UpdateBlock:
          UpdateBlock = other.UpdateBlock.Clone();
          break;
        case PayloadOneofCase.RemoveBlock:
          RemoveBlock = other.RemoveBlock.Clone();
          break;
        case PayloadOneofCase.SetModelSettings:
          SetModelSettings = other.SetModelSettings.Clone();
          break;
        case PayloadOneofCase.SetSurfaceMeshOverride:
          SetSurfaceMeshOverride = other.SetSurfaceMeshOverride.Clone();
          break;
        case PayloadOneofCase.AddSavedView:
          AddSavedView = other.AddSavedView.Clone();
          break;
        case PayloadOneofCase.RemoveSavedView:
          RemoveSavedView = other.RemoveSavedView.Clone();
          break;
        case PayloadOneofCase.SetHomeView:
          SetHomeView = other.SetHomeView.Clone();
          break;
        case PayloadOneofCase.AddTag:
          AddTag = other.AddTag.Clone();
          break;
        case PayloadOneofCase.UpdateTag:
          UpdateTag = other.UpdateTag.Clone();
          break;
        case PayloadOneofCase.RemoveTag:
          RemoveTag = other.RemoveTag.Clone();
          break;
        case PayloadOneofCase.AddTagAttachment:
          AddTagAttachment = other.AddTagAttachment.Clone();
          break;
        case PayloadOneofCase.RemoveTagAttachment:
          RemoveTagAttachment = other.RemoveTagAttachment.Clone();
          break;
        case PayloadOneofCase.AddBlockDefinition:
          AddBlockDefinition = other.AddBlockDefinition.Clone();
          break;
        case PayloadOneofCase.UpdateBlockDefinition:
          UpdateBlockDefinition = other.UpdateBlockDefinition.Clone();
          break;
        case PayloadOneofCase.RemoveBlockDefinition:
          RemoveBlockDefinition = other.RemoveBlockDefinition.Clone();
          break;
        case PayloadOneofCase.AddBlockInstance:
          AddBlockInstance = other.AddBlockInstance.Clone();
          break;
        case PayloadOneofCase.UpdateBlockInstance:
          UpdateBlockInstance = other.UpdateBlockInstance.Clone();
          break;
        case PayloadOneofCase.RemoveBlockInstance:
          RemoveBlockInstance = other.RemoveBlockInstance.Clone();
          break;
        case PayloadOneofCase.AddClipPlane:
          AddClipPlane = other.AddClipPlane.Clone();
          break;
        case PayloadOneofCase.UpdateClipPlane:
          UpdateClipPlane = other.UpdateClipPlane.Clone();
          break;
        case PayloadOneofCase.RemoveClipPlane:
          RemoveClipPlane = other.RemoveClipPlane.Clone();
          break;
        case PayloadOneofCase.AddScenario:
          AddScenario = other.AddScenario.Clone();
          break;
        case PayloadOneofCase.UpdateScenario:
          UpdateScenario = other.UpdateScenario.Clone();
          break;
        case PayloadOneofCase.RemoveScenario:
          RemoveScenario = other.RemoveScenario.Clone();
          break;
        case PayloadOneofCase.SetOverride:
          SetOverride = other.SetOverride.Clone();
          break;
        case PayloadOneofCase.RemoveOverride:
          RemoveOverride = other.RemoveOverride.Clone();
          break;
        case PayloadOneofCase.AddSubModel:
          AddSubModel = other.AddSubModel.Clone();
          break;
        case PayloadOneofCase.UpdateSubModel:
          UpdateSubModel = other.UpdateSubModel.Clone();
          break;
        case PayloadOneofCase.RemoveSubModel:
          RemoveSubModel = other.RemoveSubModel.Clone();
          break;
        case PayloadOneofCase.ImportLoadSet:
          ImportLoadSet = other.ImportLoadSet.Clone();
          break;
        case PayloadOneofCase.RepinLoadSet:
          RepinLoadSet = other.RepinLoadSet.Clone();
          break;
        case PayloadOneofCase.RemoveLoadSet:
          RemoveLoadSet = other.RemoveLoadSet.Clone();
          break;
        case PayloadOneofCase.AddTakedownEdge:
          AddTakedownEdge = other.AddTakedownEdge.Clone();
          break;
        case PayloadOneofCase.UpdateTakedownEdge:
          UpdateTakedownEdge = other.UpdateTakedownEdge.Clone();
          break;
        case PayloadOneofCase.RemoveTakedownEdge:
          RemoveTakedownEdge = other.RemoveTakedownEdge.Clone();
          break;
        case PayloadOneofCase.AddSettlementLoad:
          AddSettlementLoad = other.AddSettlementLoad.Clone();
          break;
        case PayloadOneofCase.UpdateSettlementLoad:
          UpdateSettlementLoad = other.UpdateSettlementLoad.Clone();
          break;
        case PayloadOneofCase.RemoveSettlementLoad:
          RemoveSettlementLoad = other.RemoveSettlementLoad.Clone();
          break;
        case PayloadOneofCase.AddBoundaryTreatment:
          AddBoundaryTreatment = other.AddBoundaryTreatment.Clone();
          break;
        case PayloadOneofCase.UpdateBoundaryTreatment:
          UpdateBoundaryTreatment = other.UpdateBoundaryTreatment.Clone();
          break;
        case PayloadOneofCase.RemoveBoundaryTreatment:
          RemoveBoundaryTreatment = other.RemoveBoundaryTreatment.Clone();
          break;
        case PayloadOneofCase.AddTakedownBasis:
          AddTakedownBasis = other.AddTakedownBasis.Clone();
          break;
        case PayloadOneofCase.UpdateTakedownBasis:
          UpdateTakedownBasis = other.UpdateTakedownBasis.Clone();
          break;
        case PayloadOneofCase.RemoveTakedownBasis:
          RemoveTakedownBasis = other.RemoveTakedownBasis.Clone();
          break;
        case PayloadOneofCase.SetLineOffsetOverride:
          SetLineOffsetOverride = other.SetLineOffsetOverride.Clone();
          break;
        case PayloadOneofCase.SetSurfaceOffsetOverride:
          SetSurfaceOffsetOverride = other.SetSurfaceOffsetOverride.Clone();
          break;
        case PayloadOneofCase.RenameSubModel:
          RenameSubModel = other.RenameSubModel.Clone();
          break;
        case PayloadOneofCase.AddSubModelMembers:
          AddSubModelMembers = other.AddSubModelMembers.Clone();
          break;
        case PayloadOneofCase.RemoveSubModelMembers:
          RemoveSubModelMembers = other.RemoveSubModelMembers.Clone();
          break;
        case PayloadOneofCase.SetSurfaceOpenings:
          SetSurfaceOpenings = other.SetSurfaceOpenings.Clone();
          break;
        case PayloadOneofCase.AddRiser:
          AddRiser = other.AddRiser.Clone();
          break;
        case PayloadOneofCase.UpdateRiser:
          UpdateRiser = other.UpdateRiser.Clone();
          break;
        case PayloadOneofCase.RemoveRiser:
          RemoveRiser = other.RemoveRiser.Clone();
          break;
        case PayloadOneofCase.AddFraming:
          AddFraming = other.AddFraming.Clone();
          break;
        case PayloadOneofCase.UpdateFraming:
          UpdateFraming = other.UpdateFraming.Clone();
          break;
        case PayloadOneofCase.RemoveFraming:
          RemoveFraming = other.RemoveFraming.Clone();
          break;
        case PayloadOneofCase.AddGridline:
          AddGridline = other.AddGridline.Clone();
          break;
        case PayloadOneofCase.UpdateGridline:
          UpdateGridline = other.UpdateGridline.Clone();
          break;
        case PayloadOneofCase.RemoveGridline:
          RemoveGridline = other.RemoveGridline.Clone();
          break;
        case PayloadOneofCase.AddMass:
          AddMass = other.AddMass.Clone();
          break;
        case PayloadOneofCase.UpdateMass:
          UpdateMass = other.UpdateMass.Clone();
          break;
        case PayloadOneofCase.RemoveMass:
          RemoveMass = other.RemoveMass.Clone();
          break;
        case PayloadOneofCase.AddGridSeries:
          AddGridSeries = other.AddGridSeries.Clone();
          break;
        case PayloadOneofCase.UpdateGridSeries:
          UpdateGridSeries = other.UpdateGridSeries.Clone();
          break;
        case PayloadOneofCase.RemoveGridSeries:
          RemoveGridSeries = other.RemoveGridSeries.Clone();
          break;
        case PayloadOneofCase.AddReferenceDocument:
          AddReferenceDocument = other.AddReferenceDocument.Clone();
          break;
        case PayloadOneofCase.UpdateReferenceDocument:
          UpdateReferenceDocument = other.UpdateReferenceDocument.Clone();
          break;
        case PayloadOneofCase.RemoveReferenceDocument:
          RemoveReferenceDocument = other.RemoveReferenceDocument.Clone();
          break;
        case PayloadOneofCase.SetSurfaceOutline:
          SetSurfaceOutline = other.SetSurfaceOutline.Clone();
          break;
        case PayloadOneofCase.AddSurfaceLineLoad:
          AddSurfaceLineLoad = other.AddSurfaceLineLoad.Clone();
          break;
        case PayloadOneofCase.UpdateSurfaceLineLoad:
          UpdateSurfaceLineLoad = other.UpdateSurfaceLineLoad.Clone();
          break;
        case PayloadOneofCase.RemoveSurfaceLineLoad:
          RemoveSurfaceLineLoad = other.RemoveSurfaceLineLoad.Clone();
          break;
        case PayloadOneofCase.SetLineMemberName:
          SetLineMemberName = other.SetLineMemberName.Clone();
          break;
        case PayloadOneofCase.AddFreePointLoad:
          AddFreePointLoad = other.AddFreePointLoad.Clone();
          break;
        case PayloadOneofCase.UpdateFreePointLoad:
          UpdateFreePointLoad = other.UpdateFreePointLoad.Clone();
          break;
        case PayloadOneofCase.RemoveFreePointLoad:
          RemoveFreePointLoad = other.RemoveFreePointLoad.Clone();
          break;
        case PayloadOneofCase.AddFreeLineLoad:
          AddFreeLineLoad = other.AddFreeLineLoad.Clone();
          break;
        case PayloadOneofCase.UpdateFreeLineLoad:
          UpdateFreeLineLoad = other.UpdateFreeLineLoad.Clone();
          break;
        case PayloadOneofCase.RemoveFreeLineLoad:
          RemoveFreeLineLoad = other.RemoveFreeLineLoad.Clone();
          break;
      }

      // Unknown fields are copied too, so a clone serializes to the same fields the source would
      // write.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Same as the copy constructor: a full deep copy, not a shallow one.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Command Clone() {
      return new Command(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Null until set. The setter takes null too, and the copy constructor handles a null id.
    /// </summary>
    private global::Belnoto.Model.V1.Uuid id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Uuid Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 2;
    /// <summary>
    /// In proto3 a scalar left at 0 is not written on the wire, so a command read back with 0 here
    /// cannot be told apart from one where the field was never set. The same holds for tick,
    /// sequence and schema version.
    /// </summary>
    private uint clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>Field number for the "tick" field.</summary>
    public const int TickFieldNumber = 3;
    /// <summary>
    /// 64-bit, unlike sequence and schema version, which are 32-bit. Changing the type of any of
    /// these fields changes how stored history decodes.
    /// </summary>
    private ulong tick_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong Tick {
      get { return tick_; }
      set {
        tick_ = value;
      }
    }

    /// <summary>Field number for the "sequence" field.</summary>
    public const int SequenceFieldNumber = 4;
    /// <summary>
    /// Stored as a 32-bit unsigned value. The setter does no range or order check, so any ordering
    /// of sequence numbers must be kept by whoever sets them.
    /// </summary>
    private uint sequence_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint Sequence {
      get { return sequence_; }
      set {
        sequence_ = value;
      }
    }

    /// <summary>Field number for the "schema_version" field.</summary>
    public const int SchemaVersionFieldNumber = 5;
    /// <summary>
    /// The setter takes any value. Nothing in this type checks the version against the payload that
    /// is present.
    /// </summary>
    private uint schemaVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint SchemaVersion {
      get { return schemaVersion_; }
      set {
        schemaVersion_ = value;
      }
    }

    /// <summary>Field number for the "add_node" field.</summary>
    public const int AddNodeFieldNumber = 100;
    /// <summary>
    /// All payload properties share the single payload_ slot. Setting one replaces whichever
    /// payload was set before, so a command carries at most one edit kind.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddNode AddNode {
      // Returns null whenever another case is active, even though payload_ then holds an object of
      // a different type. Reading the wrong property never throws; it yields null.
      get { return payloadCase_ == PayloadOneofCase.AddNode ? (global::Belnoto.Model.V1.AddNode) payload_ : null; }
      set {
        // Setting null here clears the payload and sets the case to None, even if a different kind
        // was active. For example, setting AddNode to null while UpdateNode is active also removes
        // the UpdateNode.
        payload_ = value;
        // The case is set after the slot, so both agree once the setter returns. The slot and the
        // case must always change together for the getters to stay correct.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddNode;
      }
    }

    /// <summary>Field number for the "update_node" field.</summary>
    public const int UpdateNodeFieldNumber = 101;
    /// <summary>
    /// Same one-slot rule as AddNode: setting this replaces any other payload, and setting null
    /// clears the payload.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateNode UpdateNode {
      // Null unless UpdateNode is the active case.
      get { return payloadCase_ == PayloadOneofCase.UpdateNode ? (global::Belnoto.Model.V1.UpdateNode) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateNode;
      }
    }

    /// <summary>Field number for the "remove_node" field.</summary>
    public const int RemoveNodeFieldNumber = 102;
    /// <summary>
    /// Same one-slot rule: a non-null value replaces the current payload, and null clears it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveNode RemoveNode {
      // Null unless RemoveNode is the active case.
      get { return payloadCase_ == PayloadOneofCase.RemoveNode ? (global::Belnoto.Model.V1.RemoveNode) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveNode;
      }
    }

    /// <summary>Field number for the "add_line_member" field.</summary>
    public const int AddLineMemberFieldNumber = 110;
    /// <summary>
    /// Field numbers identify the payload on the wire and in stored history. Renumbering or reusing
    /// any of them makes existing commands decode as a different edit kind or land in unknown
    /// fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.AddLineMember AddLineMember {
      // Null unless AddLineMember is the active case.
      get { return payloadCase_ == PayloadOneofCase.AddLineMember ? (global::Belnoto.Model.V1.AddLineMember) payload_ : null; }
      set {
        payload_ = value;
        // Assigning null sets the case to None no matter which kind was active before.
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddLineMember;
      }
    }

    /// <summary>Field number for the "update_line_member" field.</summary>
    public const int UpdateLineMemberFieldNumber = 111;
    /// <summary>
    /// Same one-slot rule: setting this replaces any other payload kind.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.UpdateLineMember UpdateLineMember {
      // Null unless UpdateLineMember is the active case.
      get { return payloadCase_ == PayloadOneofCase.UpdateLineMember ? (global::Belnoto.Model.V1.UpdateLineMember) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateLineMember;
      }
    }

    /// <summary>Field number for the "remove_line_member" field.</summary>
    public const int RemoveLineMemberFieldNumber = 112;
    /// <summary>
    /// Same one-slot rule: a non-null value replaces the current payload, and null clears it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.RemoveLineMember RemoveLineMember {
      // Null unless RemoveLineMember is the active case.
      get { return payloadCase_ == PayloadOneofCase.RemoveLineMember ? (global::Belnoto.Model.V1.RemoveLineMember) payload_ : null; }
      set {
        payload_ = value;
        payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveLineMember;
      }
    }

    /// <summary>Field number for the "add_surface_member" field.</summary>
    public const int AddSurfaceMemberFieldNumber = 120;
    /// <summary>Field number for the "update_surface_member" field.</summary>
    public const int UpdateSurfaceMemberFieldNumber = 121;
    /// <summary>Field number for the "remove_surface_member" field.</summary>
    public const int RemoveSurfaceMemberFieldNumber = 122;

    /// <summary>Field number for the "add_section" field.</summary>
    public const int AddSectionFieldNumber = 130;
    /// <summary>Field number for the "update_section" field.</summary>
    public const int UpdateSectionFieldNumber = 131;
    /// <summary>Field number for the "remove_section" field.</summary>
    public const int RemoveSectionFieldNumber = 132;

    /// <summary>Field number for the "add_material" field.</summary>
    public const int AddMaterialFieldNumber = 140;
    /// <summary>Field number for the "update_material" field.</summary>
    public const int UpdateMaterialFieldNumber = 141;
    /// <summary>Field number for the "remove_material" field.</summary>
    public const int RemoveMaterialFieldNumber = 142;

    /// <summary>Field number for the "add_node_load" field.</summary>
    public const int AddNodeLoadFieldNumber = 150;
    /// <summary>Field number for the "update_node_load" field.</summary>
    public const int UpdateNodeLoadFieldNumber = 151;
    /// <summary>Field number for the "remove_node_load" field.</summary>
    public const int RemoveNodeLoadFieldNumber = 152;

    /// <summary>Field number for the "add_member_load" field.</summary>
    public const int AddMemberLoadFieldNumber = 160;
    /// <summary>Field number for the "update_member_load" field.</summary>
    public const int UpdateMemberLoadFieldNumber = 161;
    /// <summary>Field number for the "remove_member_load" field.</summary>
    public const int RemoveMemberLoadFieldNumber = 162;

    /// <summary>Field number for the "add_surface_load" field.</summary>
    public const int AddSurfaceLoadFieldNumber = 170;
    /// <summary>Field number for the "update_surface_load" field.</summary>
    public const int UpdateSurfaceLoadFieldNumber = 171;
    /// <summary>Field number for the "remove_surface_load" field.</summary>
    public const int RemoveSurfaceLoadFieldNumber = 172;

    /// <summary>Field number for the "add_area_load" field.</summary>
    public const int AddAreaLoadFieldNumber = 260;
    /// <summary>Field number for the "update_area_load" field.</summary>
    public const int UpdateAreaLoadFieldNumber = 261;
    /// <summary>Field number for the "remove_area_load" field.</summary>
    public const int RemoveAreaLoadFieldNumber = 262;

    /// <summary>Field number for the "add_member_point_load" field.</summary>
    public const int AddMemberPointLoadFieldNumber = 263;
    /// <summary>Field number for the "update_member_point_load" field.</summary>
    public const int UpdateMemberPointLoadFieldNumber = 264;
    /// <summary>Field number for the "remove_member_point_load" field.</summary>
    public const int RemoveMemberPointLoadFieldNumber = 265;

    /// <summary>Field number for the "add_node_support" field.</summary>
    public const int AddNodeSupportFieldNumber = 180;
    /// <summary>Field number for the "update_node_support" field.</summary>
    public const int UpdateNodeSupportFieldNumber = 181;
    /// <summary>Field number for the "remove_node_support" field.</summary>
    public const int RemoveNodeSupportFieldNumber = 182;

    /// <summary>Field number for the "add_surface_edge_support" field.</summary>
    public const int AddSurfaceEdgeSupportFieldNumber = 190;
    /// <summary>Field number for the "update_surface_edge_support" field.</summary>
    public const int UpdateSurfaceEdgeSupportFieldNumber = 191;
    /// <summary>Field number for the "remove_surface_edge_support" field.</summary>
    public const int RemoveSurfaceEdgeSupportFieldNumber = 192;

    /// <summary>Field number for the "add_load_case" field.</summary>
    public const int AddLoadCaseFieldNumber = 200;
    /// <summary>Field number for the "update_load_case" field.</summary>
    public const int UpdateLoadCaseFieldNumber = 201;
    /// <summary>Field number for the "remove_load_case" field.</summary>
    public const int RemoveLoadCaseFieldNumber = 202;

    /// <summary>Field number for the "add_load_combination" field.</summary>
    public const int AddLoadCombinationFieldNumber = 210;
    /// <summary>Field number for the "update_load_combination" field.</summary>
    public const int UpdateLoadCombinationFieldNumber = 211;
    /// <summary>Field number for the "remove_load_combination" field.</summary>
    public const int RemoveLoadCombinationFieldNumber = 212;

    /// <summary>Field number for the "add_block" field.</summary>
    public const int AddBlockFieldNumber = 220;
    /// <summary>Field number for the "update_block" field.</summary>
    public const int UpdateBlockFieldNumber = 221;
    /// <summary>Field number for the "remove_block" field.</summary>
    public const int RemoveBlockFieldNumber = 222;

    /// <summary>Field number for the "set_model_settings" field.</summary>
    public const int SetModelSettingsFieldNumber = 230;
    /// <summary>Field number for the "set_surface_mesh_override" field.</summary>
    public const int SetSurfaceMeshOverrideFieldNumber = 231;

    /// <summary>Field number for the "add_saved_view" field.</summary>
    public const int AddSavedViewFieldNumber = 232;
    /// <summary>Field number for the "remove_saved_view" field.</summary>
    public const int RemoveSavedViewFieldNumber = 233;
    /// <summary>Field number for the "set_home_view" field.</summary>
    public const int SetHomeViewFieldNumber = 234;

    /// <summary>Field number for the "add_tag" field.</summary>
    public const int AddTagFieldNumber = 240;
    /// <summary>Field number for the "update_tag" field.</summary>
    public const int UpdateTagFieldNumber = 241;
    /// <summary>Field number for the "remove_tag" field.</summary>
    public const int RemoveTagFieldNumber = 242;
    /// <summary>Field number for the "add_tag_attachment" field.</summary>
    public const int AddTagAttachmentFieldNumber = 243;
    /// <summary>Field number for the "remove_tag_attachment" field.</summary>
    public const int RemoveTagAttachmentFieldNumber = 244;

    /// <summary>Field number for the "add_block_definition" field.</summary>
    public const int AddBlockDefinitionFieldNumber = 245;
    /// <summary>Field number for the "update_block_definition" field.</summary>
    public const int UpdateBlockDefinitionFieldNumber = 246;
    /// <summary>Field number for the "remove_block_definition" field.</summary>
    public const int RemoveBlockDefinitionFieldNumber = 247;
    /// <summary>Field number for the "add_block_instance" field.</summary>
    public const int AddBlockInstanceFieldNumber = 248;
    /// <summary>Field number for the "update_block_instance" field.</summary>
    public const int UpdateBlockInstanceFieldNumber = 249;
    /// <summary>Field number for the "remove_block_instance" field.</summary>
    public const int RemoveBlockInstanceFieldNumber = 250;

    /// <summary>Field number for the "add_clip_plane" field.</summary>
    public const int AddClipPlaneFieldNumber = 251;
    /// <summary>Field number for the "update_clip_plane" field.</summary>
    public const int UpdateClipPlaneFieldNumber = 252;
    /// <summary>Field number for the "remove_clip_plane" field.</summary>
    public const int RemoveClipPlaneFieldNumber = 253;

    /// <summary>Field number for the "add_scenario" field.</summary>
    public const int AddScenarioFieldNumber = 254;
    /// <summary>Field number for the "update_scenario" field.</summary>
    public const int UpdateScenarioFieldNumber = 255;
    /// <summary>Field number for the "remove_scenario" field.</summary>
    public const int RemoveScenarioFieldNumber = 256;
    /// <summary>Field number for the "set_override" field.</summary>
    public const int SetOverrideFieldNumber = 257;
    /// <summary>Field number for the "remove_override" field.</summary>
    public const int RemoveOverrideFieldNumber = 258;
    /// <summary>Field number for the "add_sub_model" field.</summary>
    public const int AddSubModelFieldNumber = 266;
    /// <summary>Field number for the "update_sub_model" field.</summary>
    public const int UpdateSubModelFieldNumber = 267;
    /// <summary>Field number for the "remove_sub_model" field.</summary>
    public const int RemoveSubModelFieldNumber = 268;
    /// <summary>Field number for the "import_load_set" field.</summary>
    public const int ImportLoadSetFieldNumber = 269;
    /// <summary>Field number for the "repin_load_set" field.</summary>
    public const int RepinLoadSetFieldNumber = 270;
    /// <summary>Field number for the "remove_load_set" field.</summary>
    public const int RemoveLoadSetFieldNumber = 271;
    /// <summary>Field number for the "add_takedown_edge" field.</summary>
    public const int AddTakedownEdgeFieldNumber = 272;
    /// <summary>Field number for the "update_takedown_edge" field.</summary>
    public const int UpdateTakedownEdgeFieldNumber = 273;
    /// <summary>Field number for the "remove_takedown_edge" field.</summary>
    public const int RemoveTakedownEdgeFieldNumber = 274;
    /// <summary>Field number for the "add_settlement_load" field.</summary>
    public const int AddSettlementLoadFieldNumber = 275;
    /// <summary>Field number for the "update_settlement_load" field.</summary>
    public const int UpdateSettlementLoadFieldNumber = 276;
    /// <summary>Field number for the "remove_settlement_load" field.</summary>
    public const int RemoveSettlementLoadFieldNumber = 277;
    /// <summary>Field number for the "add_boundary_treatment" field.</summary>
    public const int AddBoundaryTreatmentFieldNumber = 278;
    /// <summary>Field number for the "update_boundary_treatment" field.</summary>
    public const int UpdateBoundaryTreatmentFieldNumber = 279;
    /// <summary>Field number for the "remove_boundary_treatment" field.</summary>
    public const int RemoveBoundaryTreatmentFieldNumber = 280;
    /// <summary>Field number for the "add_takedown_basis" field.</summary>
    public const int AddTakedownBasisFieldNumber = 281;
    /// <summary>Field number for the "update_takedown_basis" field.</summary>
    public const int UpdateTakedownBasisFieldNumber = 282;
    /// <summary>Field number for the "remove_takedown_basis" field.</summary>
    public const int RemoveTakedownBasisFieldNumber = 283;
    /// <summary>Field number for the "set_line_offset_override" field.</summary>
    public const int SetLineOffsetOverrideFieldNumber = 284;
    /// <summary>Field number for the "set_surface_offset_override" field.</summary>
    public const int SetSurfaceOffsetOverrideFieldNumber = 285;
    /// <summary>Field number for the "rename_sub_model" field.</summary>
    public const int RenameSubModelFieldNumber = 286;
    /// <summary>Field number for the "add_sub_model_members" field.</summary>
    public const int AddSubModelMembersFieldNumber = 287;
    /// <summary>Field number for the "remove_sub_model_members" field.</summary>
    public const int RemoveSubModelMembersFieldNumber = 288;
    /// <summary>Field number for the "set_surface_openings" field.</summary>
    public const int SetSurfaceOpeningsFieldNumber = 289;
    /// <summary>Field number for the "add_riser" field.</summary>
    public const int AddRiserFieldNumber = 290;
    /// <summary>Field number for the "update_riser" field.</summary>
    public const int UpdateRiserFieldNumber = 291;
    /// <summary>Field number for the "remove_riser" field.</summary>
    public const int RemoveRiserFieldNumber = 292;
    /// <summary>Field number for the "add_framing" field.</summary>
    public const int AddFramingFieldNumber = 293;
    /// <summary>Field number for the "update_framing" field.</summary>
    public const int UpdateFramingFieldNumber = 294;
    /// <summary>Field number for the "remove_framing" field.</summary>
    public const int RemoveFramingFieldNumber = 295;
    /// <summary>Field number for the "add_gridline" field.</summary>
    public const int AddGridlineFieldNumber = 296;
    /// <summary>Field number for the "update_gridline" field.</summary>
    public const int UpdateGridlineFieldNumber = 297;
    /// <summary>Field number for the "remove_gridline" field.</summary>
    public const int RemoveGridlineFieldNumber = 298;
    /// <summary>Field number for the "add_mass" field.</summary>
    public const int AddMassFieldNumber = 299;
    /// <summary>Field number for the "update_mass" field.</summary>
    public const int UpdateMassFieldNumber = 300;
    /// <summary>Field number for the "remove_mass" field.</summary>
    public const int RemoveMassFieldNumber = 301;
    /// <summary>Field number for the "add_grid_series" field.</summary>
    public const int AddGridSeriesFieldNumber = 302;
    /// <summary>Field number for the "update_grid_series" field.</summary>
    public const int UpdateGridSeriesFieldNumber = 303;
    /// <summary>Field number for the "remove_grid_series" field.</summary>
    public const int RemoveGridSeriesFieldNumber = 304;
    /// <summary>Field number for the "add_reference_document" field.</summary>
    public const int AddReferenceDocumentFieldNumber = 305;
    /// <summary>Field number for the "update_reference_document" field.</summary>
    public const int UpdateReferenceDocumentFieldNumber = 306;
    /// <summary>Field number for the "remove_reference_document" field.</summary>
    public const int RemoveReferenceDocumentFieldNumber = 307;
    /// <summary>Field number for the "set_surface_outline" field.</summary>
    public const int SetSurfaceOutlineFieldNumber = 308;
    /// <summary>Field number for the "add_surface_line_load" field.</summary>
    public const int AddSurfaceLineLoadFieldNumber = 316;
    /// <summary>Field number for the "update_surface_line_load" field.</summary>
    public const int UpdateSurfaceLineLoadFieldNumber = 317;
    /// <summary>Field number for the "remove_surface_line_load" field.</summary>
    public const int RemoveSurfaceLineLoadFieldNumber = 318;
    /// <summary>Field number for the "set_line_member_name" field.</summary>
    public const int SetLineMemberNameFieldNumber = 319;
    /// <summary>Field number for the "add_free_point_load" field.</summary>
    public const int AddFreePointLoadFieldNumber = 330;
    /// <summary>Field number for the "update_free_point_load" field.</summary>
    public const int UpdateFreePointLoadFieldNumber = 331;
    /// <summary>Field number for the "remove_free_point_load" field.</summary>
    public const int RemoveFreePointLoadFieldNumber = 332;
    /// <summary>Field number for the "add_free_line_load" field.</summary>
    public const int AddFreeLineLoadFieldNumber = 333;
    /// <summary>Field number for the "update_free_line_load" field.</summary>
    public const int UpdateFreeLineLoadFieldNumber = 334;
    /// <summary>Field number for the "remove_free_line_load" field.</summary>
    public const int RemoveFreeLineLoadFieldNumber = 335;

    /// <summary>
    /// Holds the one active payload object, typed only as object. The getters cast it only after
    /// checking payloadCase_, so the two fields must be written together.
    /// </summary>
    private object payload_;
    /// <summary>
    /// Starts as None, so a new command has no payload until one of the payload setters is called.
    /// </summary>
    private PayloadOneofCase payloadCase_ = PayloadOneofCase.None;

  }

  #endregion

}

#endregion Designer generated code
