/*
 * Exposes the payload of a Command as a one-of. A single object field, payload_, holds whichever
 * payload message was assigned last, and payloadCase_ records which kind that is. Each typed
 * property returns payload_ only when payloadCase_ names its own kind, and returns null otherwise.
 * Each setter writes both fields together, and a null value resets the case to None no matter
 * which kind was held before. PayloadCase reports the current kind, ClearPayload resets both
 * fields, and Equals(object) narrows its argument to Command before passing it to the typed
 * comparison.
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
  /// DebuggerNonUserCode makes the debugger step over this accessor instead of into it, and
  /// GeneratedCode tags it as emitted by protoc. Each payload property below carries the same pair
  /// of attributes and has the same get and set shape.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateScenario UpdateScenario {
    // The case is compared before the cast. If the Command holds, say, a RemoveScenario, this
    // returns null instead of throwing InvalidCastException. The cast relies on payload_ having
    // been stored together with the UpdateScenario case.
    get { return payloadCase_ == PayloadOneofCase.UpdateScenario ? (global::Belnoto.Model.V1.UpdateScenario) payload_ : null; }
    set {
      // The new value replaces whatever payload was held, of any kind. There is one slot for every
      // kind, so assigning here drops an earlier AddMass or RemoveOverride from this Command.
      payload_ = value;
      // Null maps to None rather than to UpdateScenario. After cmd.UpdateScenario = null, this
      // getter returns null and PayloadCase reads None.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateScenario;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveScenario RemoveScenario {
    // A payload of any other kind yields null here, never a cast failure, because the case check
    // fails first.
    get { return payloadCase_ == PayloadOneofCase.RemoveScenario ? (global::Belnoto.Model.V1.RemoveScenario) payload_ : null; }
    set {
      payload_ = value;
      // Example: with cmd.SetOverride = s held, assigning cmd.RemoveScenario = null sets payload_
      // to null and the case to None, so SetOverride now returns null too. A null assignment
      // clears the one-of whichever property it goes through.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveScenario;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.SetOverride SetOverride {
    // Reading SetOverride after RemoveOverride was assigned returns null, since payloadCase_ then
    // holds RemoveOverride. Checking PayloadCase once shows which single property can be non-null,
    // instead of probing each one.
    get { return payloadCase_ == PayloadOneofCase.SetOverride ? (global::Belnoto.Model.V1.SetOverride) payload_ : null; }
    set {
      payload_ = value;
      // payload_ is written before payloadCase_, so the two fields disagree only between these two
      // statements.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetOverride;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveOverride RemoveOverride {
    // Returns null both when no payload is held and when a different kind is held. A null result
    // alone cannot tell those two states apart, but PayloadCase can.
    get { return payloadCase_ == PayloadOneofCase.RemoveOverride ? (global::Belnoto.Model.V1.RemoveOverride) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveOverride;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddSubModel AddSubModel {
    // The object returned is the same instance the setter stored, not a copy. Changes made through
    // it show up in this Command.
    get { return payloadCase_ == PayloadOneofCase.AddSubModel ? (global::Belnoto.Model.V1.AddSubModel) payload_ : null; }
    set {
      payload_ = value;
      // After a non-null assignment, PayloadCase reads AddSubModel and the other payload
      // properties return null, because each of them checks for its own case.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddSubModel;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateSubModel UpdateSubModel {
    // Example: cmd.AddSubModel = a; then cmd.UpdateSubModel = u; leaves payload_ holding u and the
    // case UpdateSubModel. AddSubModel now returns null, and a is no longer referenced by cmd.
    get { return payloadCase_ == PayloadOneofCase.UpdateSubModel ? (global::Belnoto.Model.V1.UpdateSubModel) payload_ : null; }
    set {
      payload_ = value;
      // Assigning the instance already held re-stores the same reference and the same case, so
      // nothing changes.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateSubModel;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveSubModel RemoveSubModel {
    // The getter has no side effects. Reading it never changes payload_ or payloadCase_, even when
    // the case does not match.
    get { return payloadCase_ == PayloadOneofCase.RemoveSubModel ? (global::Belnoto.Model.V1.RemoveSubModel) payload_ : null; }
    set {
      payload_ = value;
      // A null here also clears a payload of another kind, such as a held UpdateSubModel, because
      // both fields are overwritten regardless of the previous case.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveSubModel;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.ImportLoadSet ImportLoadSet {
    // The conditional cast keeps this getter from failing on the object-typed payload_ field,
    // which can hold any of the payload kinds.
    get { return payloadCase_ == PayloadOneofCase.ImportLoadSet ? (global::Belnoto.Model.V1.ImportLoadSet) payload_ : null; }
    set {
      payload_ = value;
      // Once the case is ImportLoadSet, RepinLoadSet and RemoveLoadSet return null until one of
      // them is assigned a non-null value.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.ImportLoadSet;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RepinLoadSet RepinLoadSet {
    // The check is on payloadCase_, not on the runtime type of payload_. The property answers only
    // when the recorded case is RepinLoadSet.
    get { return payloadCase_ == PayloadOneofCase.RepinLoadSet ? (global::Belnoto.Model.V1.RepinLoadSet) payload_ : null; }
    set {
      payload_ = value;
      // Setting a non-null RepinLoadSet while an ImportLoadSet is held switches the case and drops
      // the ImportLoadSet reference.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RepinLoadSet;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveLoadSet RemoveLoadSet {
    // Returns null if no payload has been assigned or if the last payload assigned was of another
    // kind.
    get { return payloadCase_ == PayloadOneofCase.RemoveLoadSet ? (global::Belnoto.Model.V1.RemoveLoadSet) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveLoadSet;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddTakedownEdge AddTakedownEdge {
    // Same one-slot rule: a non-null AddTakedownEdge is visible only through this property and
    // through PayloadCase.
    get { return payloadCase_ == PayloadOneofCase.AddTakedownEdge ? (global::Belnoto.Model.V1.AddTakedownEdge) payload_ : null; }
    set {
      payload_ = value;
      // No validation happens here beyond the null check. Any non-null AddTakedownEdge instance is
      // accepted and stored as given.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddTakedownEdge;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateTakedownEdge UpdateTakedownEdge {
    // Returns the stored UpdateTakedownEdge only while the case still matches. A later non-null
    // assignment to any other payload property makes this return null.
    get { return payloadCase_ == PayloadOneofCase.UpdateTakedownEdge ? (global::Belnoto.Model.V1.UpdateTakedownEdge) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateTakedownEdge;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveTakedownEdge RemoveTakedownEdge {
    get { return payloadCase_ == PayloadOneofCase.RemoveTakedownEdge ? (global::Belnoto.Model.V1.RemoveTakedownEdge) payload_ : null; }
    set {
      payload_ = value;
      // Example: cmd.AddTakedownEdge = e; cmd.RemoveTakedownEdge = null; results in case None, and
      // AddTakedownEdge returns null even though RemoveTakedownEdge was never set.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveTakedownEdge;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddSettlementLoad AddSettlementLoad {
    // As with every accessor here, a mismatched case yields null rather than the payload of the
    // wrong kind.
    get { return payloadCase_ == PayloadOneofCase.AddSettlementLoad ? (global::Belnoto.Model.V1.AddSettlementLoad) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddSettlementLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateSettlementLoad UpdateSettlementLoad {
    get { return payloadCase_ == PayloadOneofCase.UpdateSettlementLoad ? (global::Belnoto.Model.V1.UpdateSettlementLoad) payload_ : null; }
    set {
      payload_ = value;
      // Overwrites both fields in one step, so whatever payload was held before is gone after a
      // non-null UpdateSettlementLoad is assigned.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateSettlementLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveSettlementLoad RemoveSettlementLoad {
    get { return payloadCase_ == PayloadOneofCase.RemoveSettlementLoad ? (global::Belnoto.Model.V1.RemoveSettlementLoad) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveSettlementLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddBoundaryTreatment AddBoundaryTreatment {
    // Returns null unless PayloadCase is AddBoundaryTreatment.
    get { return payloadCase_ == PayloadOneofCase.AddBoundaryTreatment ? (global::Belnoto.Model.V1.AddBoundaryTreatment) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddBoundaryTreatment;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateBoundaryTreatment UpdateBoundaryTreatment {
    get { return payloadCase_ == PayloadOneofCase.UpdateBoundaryTreatment ? (global::Belnoto.Model.V1.UpdateBoundaryTreatment) payload_ : null; }
    set {
      payload_ = value;
      // A null assignment leaves payload_ null and the case None. Both fields then match the state
      // that ClearPayload produces.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateBoundaryTreatment;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveBoundaryTreatment RemoveBoundaryTreatment {
    get { return payloadCase_ == PayloadOneofCase.RemoveBoundaryTreatment ? (global::Belnoto.Model.V1.RemoveBoundaryTreatment) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveBoundaryTreatment;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddTakedownBasis AddTakedownBasis {
    // The getter reads two fields but changes neither.
    get { return payloadCase_ == PayloadOneofCase.AddTakedownBasis ? (global::Belnoto.Model.V1.AddTakedownBasis) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddTakedownBasis;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateTakedownBasis UpdateTakedownBasis {
    get { return payloadCase_ == PayloadOneofCase.UpdateTakedownBasis ? (global::Belnoto.Model.V1.UpdateTakedownBasis) payload_ : null; }
    set {
      payload_ = value;
      // Because the case is derived from the value, the case can never be UpdateTakedownBasis
      // while payload_ is null through this setter.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateTakedownBasis;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveTakedownBasis RemoveTakedownBasis {
    get { return payloadCase_ == PayloadOneofCase.RemoveTakedownBasis ? (global::Belnoto.Model.V1.RemoveTakedownBasis) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveTakedownBasis;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.SetLineOffsetOverride SetLineOffsetOverride {
    // Returns the held SetLineOffsetOverride by reference when the case matches. A
    // SetSurfaceOffsetOverride held instead yields null here.
    get { return payloadCase_ == PayloadOneofCase.SetLineOffsetOverride ? (global::Belnoto.Model.V1.SetLineOffsetOverride) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetLineOffsetOverride;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.SetSurfaceOffsetOverride SetSurfaceOffsetOverride {
    get { return payloadCase_ == PayloadOneofCase.SetSurfaceOffsetOverride ? (global::Belnoto.Model.V1.SetSurfaceOffsetOverride) payload_ : null; }
    set {
      payload_ = value;
      // Switching between the two offset override kinds replaces the payload rather than keeping
      // both, since they share payload_.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetSurfaceOffsetOverride;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RenameSubModel RenameSubModel {
    get { return payloadCase_ == PayloadOneofCase.RenameSubModel ? (global::Belnoto.Model.V1.RenameSubModel) payload_ : null; }
    set {
      payload_ = value;
      // Example: after cmd.RenameSubModel = r, PayloadCase reads RenameSubModel and AddSubModel,
      // UpdateSubModel and RemoveSubModel all return null.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RenameSubModel;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddSubModelMembers AddSubModelMembers {
    // Returns null when the case is RemoveSubModelMembers. The two member-list kinds are
    // distinguished only by payloadCase_.
    get { return payloadCase_ == PayloadOneofCase.AddSubModelMembers ? (global::Belnoto.Model.V1.AddSubModelMembers) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddSubModelMembers;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveSubModelMembers RemoveSubModelMembers {
    get { return payloadCase_ == PayloadOneofCase.RemoveSubModelMembers ? (global::Belnoto.Model.V1.RemoveSubModelMembers) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveSubModelMembers;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.SetSurfaceOpenings SetSurfaceOpenings {
    // The same shared slot serves this property. Reading it costs one comparison and one cast.
    get { return payloadCase_ == PayloadOneofCase.SetSurfaceOpenings ? (global::Belnoto.Model.V1.SetSurfaceOpenings) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetSurfaceOpenings;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddRiser AddRiser {
    get { return payloadCase_ == PayloadOneofCase.AddRiser ? (global::Belnoto.Model.V1.AddRiser) payload_ : null; }
    set {
      payload_ = value;
      // Assigning null here resets the case to None even if UpdateRiser or RemoveRiser was the
      // held kind.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddRiser;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateRiser UpdateRiser {
    get { return payloadCase_ == PayloadOneofCase.UpdateRiser ? (global::Belnoto.Model.V1.UpdateRiser) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateRiser;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveRiser RemoveRiser {
    get { return payloadCase_ == PayloadOneofCase.RemoveRiser ? (global::Belnoto.Model.V1.RemoveRiser) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveRiser;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddFraming AddFraming {
    get { return payloadCase_ == PayloadOneofCase.AddFraming ? (global::Belnoto.Model.V1.AddFraming) payload_ : null; }
    set {
      payload_ = value;
      // A non-null AddFraming makes PayloadCase read AddFraming until the next assignment to any
      // payload property or a call to ClearPayload.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddFraming;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateFraming UpdateFraming {
    get { return payloadCase_ == PayloadOneofCase.UpdateFraming ? (global::Belnoto.Model.V1.UpdateFraming) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateFraming;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveFraming RemoveFraming {
    get { return payloadCase_ == PayloadOneofCase.RemoveFraming ? (global::Belnoto.Model.V1.RemoveFraming) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveFraming;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddGridline AddGridline {
    // Returns null while any other kind, or none, is held.
    get { return payloadCase_ == PayloadOneofCase.AddGridline ? (global::Belnoto.Model.V1.AddGridline) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddGridline;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateGridline UpdateGridline {
    get { return payloadCase_ == PayloadOneofCase.UpdateGridline ? (global::Belnoto.Model.V1.UpdateGridline) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateGridline;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveGridline RemoveGridline {
    get { return payloadCase_ == PayloadOneofCase.RemoveGridline ? (global::Belnoto.Model.V1.RemoveGridline) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveGridline;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddMass AddMass {
    // The instance returned is the one stored, so mutating it changes what this Command carries.
    get { return payloadCase_ == PayloadOneofCase.AddMass ? (global::Belnoto.Model.V1.AddMass) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddMass;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateMass UpdateMass {
    get { return payloadCase_ == PayloadOneofCase.UpdateMass ? (global::Belnoto.Model.V1.UpdateMass) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateMass;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveMass RemoveMass {
    get { return payloadCase_ == PayloadOneofCase.RemoveMass ? (global::Belnoto.Model.V1.RemoveMass) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveMass;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddGridSeries AddGridSeries {
    // Returns null unless the case is exactly AddGridSeries. UpdateGridSeries and RemoveGridSeries
    // do not match here.
    get { return payloadCase_ == PayloadOneofCase.AddGridSeries ? (global::Belnoto.Model.V1.AddGridSeries) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddGridSeries;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateGridSeries UpdateGridSeries {
    get { return payloadCase_ == PayloadOneofCase.UpdateGridSeries ? (global::Belnoto.Model.V1.UpdateGridSeries) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateGridSeries;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveGridSeries RemoveGridSeries {
    get { return payloadCase_ == PayloadOneofCase.RemoveGridSeries ? (global::Belnoto.Model.V1.RemoveGridSeries) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveGridSeries;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddReferenceDocument AddReferenceDocument {
    get { return payloadCase_ == PayloadOneofCase.AddReferenceDocument ? (global::Belnoto.Model.V1.AddReferenceDocument) payload_ : null; }
    set {
      payload_ = value;
      // Stores the reference as given and records AddReferenceDocument. Any previously held
      // payload is dropped.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddReferenceDocument;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateReferenceDocument UpdateReferenceDocument {
    get { return payloadCase_ == PayloadOneofCase.UpdateReferenceDocument ? (global::Belnoto.Model.V1.UpdateReferenceDocument) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateReferenceDocument;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveReferenceDocument RemoveReferenceDocument {
    get { return payloadCase_ == PayloadOneofCase.RemoveReferenceDocument ? (global::Belnoto.Model.V1.RemoveReferenceDocument) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveReferenceDocument;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.SetSurfaceOutline SetSurfaceOutline {
    // The getter never returns a payload of another kind; a mismatched case yields null.
    get { return payloadCase_ == PayloadOneofCase.SetSurfaceOutline ? (global::Belnoto.Model.V1.SetSurfaceOutline) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetSurfaceOutline;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddSurfaceLineLoad AddSurfaceLineLoad {
    get { return payloadCase_ == PayloadOneofCase.AddSurfaceLineLoad ? (global::Belnoto.Model.V1.AddSurfaceLineLoad) payload_ : null; }
    set {
      payload_ = value;
      // Assigning null clears the one-of whatever kind was held, so a held SetSurfaceOutline would
      // also be cleared.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddSurfaceLineLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateSurfaceLineLoad UpdateSurfaceLineLoad {
    get { return payloadCase_ == PayloadOneofCase.UpdateSurfaceLineLoad ? (global::Belnoto.Model.V1.UpdateSurfaceLineLoad) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateSurfaceLineLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveSurfaceLineLoad RemoveSurfaceLineLoad {
    get { return payloadCase_ == PayloadOneofCase.RemoveSurfaceLineLoad ? (global::Belnoto.Model.V1.RemoveSurfaceLineLoad) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveSurfaceLineLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.SetLineMemberName SetLineMemberName {
    get { return payloadCase_ == PayloadOneofCase.SetLineMemberName ? (global::Belnoto.Model.V1.SetLineMemberName) payload_ : null; }
    set {
      payload_ = value;
      // The case is set from the value's nullness alone, so assigning any non-null
      // SetLineMemberName always yields case SetLineMemberName.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.SetLineMemberName;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddFreePointLoad AddFreePointLoad {
    get { return payloadCase_ == PayloadOneofCase.AddFreePointLoad ? (global::Belnoto.Model.V1.AddFreePointLoad) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddFreePointLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateFreePointLoad UpdateFreePointLoad {
    get { return payloadCase_ == PayloadOneofCase.UpdateFreePointLoad ? (global::Belnoto.Model.V1.UpdateFreePointLoad) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateFreePointLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveFreePointLoad RemoveFreePointLoad {
    // Example: cmd.AddFreePointLoad = p; cmd.RemoveFreePointLoad = x; leaves AddFreePointLoad
    // returning null and RemoveFreePointLoad returning x.
    get { return payloadCase_ == PayloadOneofCase.RemoveFreePointLoad ? (global::Belnoto.Model.V1.RemoveFreePointLoad) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveFreePointLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.AddFreeLineLoad AddFreeLineLoad {
    get { return payloadCase_ == PayloadOneofCase.AddFreeLineLoad ? (global::Belnoto.Model.V1.AddFreeLineLoad) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.AddFreeLineLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.UpdateFreeLineLoad UpdateFreeLineLoad {
    get { return payloadCase_ == PayloadOneofCase.UpdateFreeLineLoad ? (global::Belnoto.Model.V1.UpdateFreeLineLoad) payload_ : null; }
    set {
      payload_ = value;
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.UpdateFreeLineLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public global::Belnoto.Model.V1.RemoveFreeLineLoad RemoveFreeLineLoad {
    get { return payloadCase_ == PayloadOneofCase.RemoveFreeLineLoad ? (global::Belnoto.Model.V1.RemoveFreeLineLoad) payload_ : null; }
    set {
      payload_ = value;
      // The last payload accessor follows the same rule: a non-null value sets case
      // RemoveFreeLineLoad and a null value sets case None.
      payloadCase_ = value == null ? PayloadOneofCase.None : PayloadOneofCase.RemoveFreeLineLoad;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PayloadOneofCase PayloadCase {
    // Returns the discriminator directly. None means no payload is held, for example after
    // ClearPayload or after a null is assigned through any payload setter.
    get { return payloadCase_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void ClearPayload() {
    // With the case at None, none of the payload getters can match, so each of them returns null
    // from here on.
    payloadCase_ = PayloadOneofCase.None;
    // Dropping the reference means the held message can no longer be reached through this Command.
    payload_ = null;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // The as cast yields null for an argument that is null or not a Command, and that null is
    // passed on. The result then depends on how the Command overload treats null.
    return Equals(other as Command);
  }
}
#endregion
}
#endregion
