/*
 * Defines SessionResponse, a protocol buffers message whose body is a single oneof named msg that
 * holds at most one of 25 sub-message kinds, numbered 1 to 25. The case setters, MsgCase and
 * ClearMsg keep the shared pair msg_ and msgCase_ in step. Every other member branches on msgCase_
 * to decide which one sub-message to copy, compare, hash, size, write or merge. Writing goes
 * through CalculateSize and InternalWriteTo, and parsing through Parser or
 * MergeFrom(CodedInputStream) into InternalMergeFrom, which reads tags until the input ends and
 * keeps tags it does not recognise in _unknownFields so they are written out again.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Loopback.V1 {

  /// <summary>
  /// Shows the JSON text from ToString in the debugger in place of the type name, so the active
  /// oneof case and its contents are visible while stepping.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class SessionResponse : pb::IMessage<SessionResponse>, pb::IBufferMessage {
    /// <summary>
    /// Shared parser whose factory builds an empty SessionResponse each time a parse starts, so
    /// parsing never fills an instance the caller already holds.
    /// </summary>
    private static readonly pb::MessageParser<SessionResponse> _parser = new pb::MessageParser<SessionResponse>(() => new SessionResponse());
    /// <summary>
    /// Holds fields read from the wire whose tags this type does not know. It stays null until
    /// InternalMergeFrom meets such a tag or a merge or copy brings some in, and every member below
    /// that reads it checks for null first or passes it to UnknownFieldSet helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Entry point for turning bytes or streams into a new SessionResponse, for example
    /// SessionResponse.Parser.ParseFrom(bytes); each result starts empty from the factory above and
    /// is then filled by this type's merge code.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SessionResponse> Parser { get { return _parser; } }

    /// <summary>
    /// Reflection description of this message, used by descriptor-driven code such as the JSON
    /// formatting behind ToString.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 87 is this message's position in the message list of the reflection descriptor for
      // the containing proto file; it has to match that list's order, or reflection would describe
      // a different message.
      get { return global::Belnoto.Loopback.V1.LoopbackReflection.Descriptor.MessageTypes[87]; }
    }

    /// <summary>
    /// Explicit IMessage member that returns the same static descriptor, so code holding only the
    /// interface sees the same description as code holding the class.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// A new message has MsgCase None and no unknown fields; CalculateSize gives 0 for it and it
    /// writes no bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SessionResponse() {
    }

    /// <summary>
    /// Deep copy: the active sub-message is cloned, not shared, so later changes to the copy's or
    /// the source's sub-message do not show in the other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SessionResponse(SessionResponse other) : this() {
      // Only the active case is copied; when other has MsgCase None no branch runs and the copy
      // holds no case. Each assignment goes through a case setter, which sets msg_ and msgCase_
      // together.
      switch (other.MsgCase) {
        case MsgOneofCase.Welcome:
          Welcome = other.Welcome.Clone();
          break;
        case MsgOneofCase.Refused:
          Refused = other.Refused.Clone();
          break;
        case MsgOneofCase.Batch:
          Batch = other.Batch.Clone();
          break;
        case MsgOneofCase.Reject:
          Reject = other.Reject.Clone();
          break;
        case MsgOneofCase.Push:
          Push = other.Push.Clone();
          break;
        case MsgOneofCase.FetchDone:
          FetchDone = other.FetchDone.Clone();
          break;
        case MsgOneofCase.OpenDone:
          OpenDone = other.OpenDone.Clone();
          break;
        case MsgOneofCase.Presence:
          Presence = other.Presence.Clone();
          break;
        case MsgOneofCase.UpdateState:
          UpdateState = other.UpdateState.Clone();
          break;
        case MsgOneofCase.ShowWindowDone:
          ShowWindowDone = other.ShowWindowDone.Clone();
          break;
        case MsgOneofCase.GrasshopperBranch:
          GrasshopperBranch = other.GrasshopperBranch.Clone();
          break;
        case MsgOneofCase.RefreshBranchDone:
          RefreshBranchDone = other.RefreshBranchDone.Clone();
          break;
        case MsgOneofCase.MergeBranchDone:
          MergeBranchDone = other.MergeBranchDone.Clone();
          break;
        case MsgOneofCase.EnsureBranchDone:
          EnsureBranchDone = other.EnsureBranchDone.Clone();
          break;
        case MsgOneofCase.SubmitToBranchDone:
          SubmitToBranchDone = other.SubmitToBranchDone.Clone();
          break;
        case MsgOneofCase.FetchVersionDone:
          FetchVersionDone = other.FetchVersionDone.Clone();
          break;
        case MsgOneofCase.RemoveBranchDone:
          RemoveBranchDone = other.RemoveBranchDone.Clone();
          break;
        case MsgOneofCase.PullDone:
          PullDone = other.PullDone.Clone();
          break;
        case MsgOneofCase.SaveVersionDone:
          SaveVersionDone = other.SaveVersionDone.Clone();
          break;
        case MsgOneofCase.SaveVersionAsDone:
          SaveVersionAsDone = other.SaveVersionAsDone.Clone();
          break;
        case MsgOneofCase.VersionInfoDone:
          VersionInfoDone = other.VersionInfoDone.Clone();
          break;
        case MsgOneofCase.RetrieveDone:
          RetrieveDone = other.RetrieveDone.Clone();
          break;
        case MsgOneofCase.VersionNotSolved:
          VersionNotSolved = other.VersionNotSolved.Clone();
          break;
        case MsgOneofCase.SelectScenarioDone:
          SelectScenarioDone = other.SelectScenarioDone.Clone();
          break;
        case MsgOneofCase.VersionLoadStanding:
          VersionLoadStanding = other.VersionLoadStanding.Clone();
          break;
      }

      // Unknown fields are copied as well, so the copy writes out the same unrecognised fields as
      // its source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns a deep copy made by the copy constructor above.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SessionResponse Clone() {
      return new SessionResponse(this);
    }

    /// <summary>
    /// Field number of the first oneof case; it equals the matching MsgOneofCase value, and the tag
    /// 10 used when writing and reading is (1 &lt;&lt; 3) | 2, the field number shifted left three
    /// bits plus wire type 2 for a length-delimited message.
    /// </summary>
    public const int WelcomeFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.LoopbackWelcome Welcome {
      // Reads return null unless this case is active, so a caller can test any case property for
      // null without checking MsgCase first.
      get { return msgCase_ == MsgOneofCase.Welcome ? (global::Belnoto.Loopback.V1.LoopbackWelcome) msg_ : null; }
      set {
        // Storing a non-null value makes this case active and drops whatever sub-message another
        // case held. Storing null clears the whole oneof to None even when a different case was
        // active, because msg_ is overwritten whatever the current case is.
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.Welcome;
      }
    }

    public const int RefusedFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.LoopbackRefused Refused {
      // Same shape as every case property: the cast is only reached when msgCase_ says Refused,
      // which is what keeps it from failing.
      get { return msgCase_ == MsgOneofCase.Refused ? (global::Belnoto.Loopback.V1.LoopbackRefused) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.Refused;
      }
    }

    /// <summary>
    /// Fields 3 and 4 hold types from a separate sync namespace; all the other cases use types from
    /// this message's own namespace.
    /// </summary>
    public const int BatchFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.SequencedBatch Batch {
      get { return msgCase_ == MsgOneofCase.Batch ? (global::Belnoto.Sync.V1.SequencedBatch) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.Batch;
      }
    }

    public const int RejectFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.Reject Reject {
      get { return msgCase_ == MsgOneofCase.Reject ? (global::Belnoto.Sync.V1.Reject) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.Reject;
      }
    }

    /// <summary>
    /// Field 5 has tag (5 &lt;&lt; 3) | 2 = 42, the value matched in InternalMergeFrom and written
    /// in InternalWriteTo.
    /// </summary>
    public const int PushFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.ResultsPush Push {
      get { return msgCase_ == MsgOneofCase.Push ? (global::Belnoto.Loopback.V1.ResultsPush) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.Push;
      }
    }

    public const int FetchDoneFieldNumber = 6;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.FetchDone FetchDone {
      get { return msgCase_ == MsgOneofCase.FetchDone ? (global::Belnoto.Loopback.V1.FetchDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.FetchDone;
      }
    }

    /// <summary>
    /// The property and its MsgOneofCase member are named OpenDone while the stored type is
    /// OpenModelDone; every case check in this file uses the OpenDone name.
    /// </summary>
    public const int OpenDoneFieldNumber = 7;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.OpenModelDone OpenDone {
      get { return msgCase_ == MsgOneofCase.OpenDone ? (global::Belnoto.Loopback.V1.OpenModelDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.OpenDone;
      }
    }

    public const int PresenceFieldNumber = 8;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.Presence Presence {
      get { return msgCase_ == MsgOneofCase.Presence ? (global::Belnoto.Loopback.V1.Presence) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.Presence;
      }
    }

    public const int UpdateStateFieldNumber = 9;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.UpdateState UpdateState {
      get { return msgCase_ == MsgOneofCase.UpdateState ? (global::Belnoto.Loopback.V1.UpdateState) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.UpdateState;
      }
    }

    public const int ShowWindowDoneFieldNumber = 10;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.ShowWindowDone ShowWindowDone {
      get { return msgCase_ == MsgOneofCase.ShowWindowDone ? (global::Belnoto.Loopback.V1.ShowWindowDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.ShowWindowDone;
      }
    }

    public const int GrasshopperBranchFieldNumber = 11;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.GrasshopperBranch GrasshopperBranch {
      get { return msgCase_ == MsgOneofCase.GrasshopperBranch ? (global::Belnoto.Loopback.V1.GrasshopperBranch) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.GrasshopperBranch;
      }
    }

    public const int RefreshBranchDoneFieldNumber = 12;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.RefreshBranchDone RefreshBranchDone {
      get { return msgCase_ == MsgOneofCase.RefreshBranchDone ? (global::Belnoto.Loopback.V1.RefreshBranchDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.RefreshBranchDone;
      }
    }

    public const int MergeBranchDoneFieldNumber = 13;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.MergeBranchDone MergeBranchDone {
      get { return msgCase_ == MsgOneofCase.MergeBranchDone ? (global::Belnoto.Loopback.V1.MergeBranchDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.MergeBranchDone;
      }
    }

    public const int EnsureBranchDoneFieldNumber = 14;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.EnsureBranchDone EnsureBranchDone {
      get { return msgCase_ == MsgOneofCase.EnsureBranchDone ? (global::Belnoto.Loopback.V1.EnsureBranchDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.EnsureBranchDone;
      }
    }

    /// <summary>
    /// Field 15 is the last number whose tag, (15 &lt;&lt; 3) | 2 = 122, is below 128 and so fits
    /// in one byte.
    /// </summary>
    public const int SubmitToBranchDoneFieldNumber = 15;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.SubmitToBranchDone SubmitToBranchDone {
      get { return msgCase_ == MsgOneofCase.SubmitToBranchDone ? (global::Belnoto.Loopback.V1.SubmitToBranchDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.SubmitToBranchDone;
      }
    }

    /// <summary>
    /// Field 16 is the first case whose tag no longer fits in one byte: (16 &lt;&lt; 3) | 2 = 130,
    /// which is 128 or more, so it is written as the two varint bytes 130, 1 and sized with 2 tag
    /// bytes instead of 1.
    /// </summary>
    public const int FetchVersionDoneFieldNumber = 16;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.FetchVersionDone FetchVersionDone {
      get { return msgCase_ == MsgOneofCase.FetchVersionDone ? (global::Belnoto.Loopback.V1.FetchVersionDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.FetchVersionDone;
      }
    }

    public const int RemoveBranchDoneFieldNumber = 17;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.RemoveBranchDone RemoveBranchDone {
      get { return msgCase_ == MsgOneofCase.RemoveBranchDone ? (global::Belnoto.Loopback.V1.RemoveBranchDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.RemoveBranchDone;
      }
    }

    public const int PullDoneFieldNumber = 18;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.PullDone PullDone {
      get { return msgCase_ == MsgOneofCase.PullDone ? (global::Belnoto.Loopback.V1.PullDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.PullDone;
      }
    }

    public const int SaveVersionDoneFieldNumber = 19;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.SaveVersionDone SaveVersionDone {
      get { return msgCase_ == MsgOneofCase.SaveVersionDone ? (global::Belnoto.Loopback.V1.SaveVersionDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.SaveVersionDone;
      }
    }

    public const int SaveVersionAsDoneFieldNumber = 20;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.SaveVersionAsDone SaveVersionAsDone {
      get { return msgCase_ == MsgOneofCase.SaveVersionAsDone ? (global::Belnoto.Loopback.V1.SaveVersionAsDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.SaveVersionAsDone;
      }
    }

    public const int VersionInfoDoneFieldNumber = 21;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.VersionInfoDone VersionInfoDone {
      get { return msgCase_ == MsgOneofCase.VersionInfoDone ? (global::Belnoto.Loopback.V1.VersionInfoDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.VersionInfoDone;
      }
    }

    public const int RetrieveDoneFieldNumber = 22;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.RetrieveDone RetrieveDone {
      get { return msgCase_ == MsgOneofCase.RetrieveDone ? (global::Belnoto.Loopback.V1.RetrieveDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.RetrieveDone;
      }
    }

    public const int VersionNotSolvedFieldNumber = 23;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.VersionNotSolved VersionNotSolved {
      get { return msgCase_ == MsgOneofCase.VersionNotSolved ? (global::Belnoto.Loopback.V1.VersionNotSolved) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.VersionNotSolved;
      }
    }

    public const int SelectScenarioDoneFieldNumber = 24;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.SelectScenarioDone SelectScenarioDone {
      get { return msgCase_ == MsgOneofCase.SelectScenarioDone ? (global::Belnoto.Loopback.V1.SelectScenarioDone) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.SelectScenarioDone;
      }
    }

    /// <summary>
    /// Field 25 is the highest number in the oneof; its tag is (25 &lt;&lt; 3) | 2 = 202.
    /// </summary>
    public const int VersionLoadStandingFieldNumber = 25;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Loopback.V1.VersionLoadStanding VersionLoadStanding {
      get { return msgCase_ == MsgOneofCase.VersionLoadStanding ? (global::Belnoto.Loopback.V1.VersionLoadStanding) msg_ : null; }
      set {
        msg_ = value;
        msgCase_ = value == null ? MsgOneofCase.None : MsgOneofCase.VersionLoadStanding;
      }
    }

    /// <summary>
    /// Single storage slot shared by all 25 case properties. Its runtime type matches msgCase_ as
    /// long as it is only set through those properties or ClearMsg, which is what lets each getter
    /// cast it without a type check.
    /// </summary>
    private object msg_;
    /// <summary>
    /// Names which case of the oneof is set; each non-zero value equals the field number of the
    /// property it stands for, and None (0) means no case is set.
    /// </summary>
    public enum MsgOneofCase {
      None = 0,
      Welcome = 1,
      Refused = 2,
      Batch = 3,
      Reject = 4,
      Push = 5,
      FetchDone = 6,
      OpenDone = 7,
      Presence = 8,
      UpdateState = 9,
      ShowWindowDone = 10,
      GrasshopperBranch = 11,
      RefreshBranchDone = 12,
      MergeBranchDone = 13,
      EnsureBranchDone = 14,
      SubmitToBranchDone = 15,
      FetchVersionDone = 16,
      RemoveBranchDone = 17,
      PullDone = 18,
      SaveVersionDone = 19,
      SaveVersionAsDone = 20,
      VersionInfoDone = 21,
      RetrieveDone = 22,
      VersionNotSolved = 23,
      SelectScenarioDone = 24,
      VersionLoadStanding = 25,
    }
    /// <summary>
    /// Starts at None and is changed only by the case setters and ClearMsg; every branching method
    /// below reads it to pick the one case to handle.
    /// </summary>
    private MsgOneofCase msgCase_ = MsgOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public MsgOneofCase MsgCase {
      get { return msgCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearMsg() {
      msgCase_ = MsgOneofCase.None;
      msg_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Objects of any other type, and null, become null through the as cast and so compare
      // unequal in the typed overload.
      return Equals(other as SessionResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SessionResponse other) {
      // An existing instance is never equal to null.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Comparing an instance with itself returns at once without walking the cases.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Each comparison goes through the getters, which give null for inactive cases, so for every
      // case but the active one both sides give null and object.Equals(null, null) passes; a case
      // active on only one side fails here, and a case active on both is compared through the
      // sub-message's own Equals.
      if (!object.Equals(Welcome, other.Welcome)) return false;
      if (!object.Equals(Refused, other.Refused)) return false;
      if (!object.Equals(Batch, other.Batch)) return false;
      if (!object.Equals(Reject, other.Reject)) return false;
      if (!object.Equals(Push, other.Push)) return false;
      if (!object.Equals(FetchDone, other.FetchDone)) return false;
      if (!object.Equals(OpenDone, other.OpenDone)) return false;
      if (!object.Equals(Presence, other.Presence)) return false;
      if (!object.Equals(UpdateState, other.UpdateState)) return false;
      if (!object.Equals(ShowWindowDone, other.ShowWindowDone)) return false;
      if (!object.Equals(GrasshopperBranch, other.GrasshopperBranch)) return false;
      if (!object.Equals(RefreshBranchDone, other.RefreshBranchDone)) return false;
      if (!object.Equals(MergeBranchDone, other.MergeBranchDone)) return false;
      if (!object.Equals(EnsureBranchDone, other.EnsureBranchDone)) return false;
      if (!object.Equals(SubmitToBranchDone, other.SubmitToBranchDone)) return false;
      if (!object.Equals(FetchVersionDone, other.FetchVersionDone)) return false;
      if (!object.Equals(RemoveBranchDone, other.RemoveBranchDone)) return false;
      if (!object.Equals(PullDone, other.PullDone)) return false;
      if (!object.Equals(SaveVersionDone, other.SaveVersionDone)) return false;
      if (!object.Equals(SaveVersionAsDone, other.SaveVersionAsDone)) return false;
      if (!object.Equals(VersionInfoDone, other.VersionInfoDone)) return false;
      if (!object.Equals(RetrieveDone, other.RetrieveDone)) return false;
      if (!object.Equals(VersionNotSolved, other.VersionNotSolved)) return false;
      if (!object.Equals(SelectScenarioDone, other.SelectScenarioDone)) return false;
      if (!object.Equals(VersionLoadStanding, other.VersionLoadStanding)) return false;
      // Also requires both messages to report the same active case.
      if (MsgCase != other.MsgCase) return false;
      // Unknown fields take part in equality, so two messages with the same known case and
      // contents but different unrecognised wire data compare unequal; object.Equals also covers
      // either side being null.
      return object.Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the active case's hash, so inactive cases, whose getters give
      // null, are never dereferenced here.
      int hash = 1;
      if (msgCase_ == MsgOneofCase.Welcome) hash ^= Welcome.GetHashCode();
      if (msgCase_ == MsgOneofCase.Refused) hash ^= Refused.GetHashCode();
      if (msgCase_ == MsgOneofCase.Batch) hash ^= Batch.GetHashCode();
      if (msgCase_ == MsgOneofCase.Reject) hash ^= Reject.GetHashCode();
      if (msgCase_ == MsgOneofCase.Push) hash ^= Push.GetHashCode();
      if (msgCase_ == MsgOneofCase.FetchDone) hash ^= FetchDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.OpenDone) hash ^= OpenDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.Presence) hash ^= Presence.GetHashCode();
      if (msgCase_ == MsgOneofCase.UpdateState) hash ^= UpdateState.GetHashCode();
      if (msgCase_ == MsgOneofCase.ShowWindowDone) hash ^= ShowWindowDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.GrasshopperBranch) hash ^= GrasshopperBranch.GetHashCode();
      if (msgCase_ == MsgOneofCase.RefreshBranchDone) hash ^= RefreshBranchDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.MergeBranchDone) hash ^= MergeBranchDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.EnsureBranchDone) hash ^= EnsureBranchDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.SubmitToBranchDone) hash ^= SubmitToBranchDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.FetchVersionDone) hash ^= FetchVersionDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.RemoveBranchDone) hash ^= RemoveBranchDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.PullDone) hash ^= PullDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.SaveVersionDone) hash ^= SaveVersionDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.SaveVersionAsDone) hash ^= SaveVersionAsDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.VersionInfoDone) hash ^= VersionInfoDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.RetrieveDone) hash ^= RetrieveDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.VersionNotSolved) hash ^= VersionNotSolved.GetHashCode();
      if (msgCase_ == MsgOneofCase.SelectScenarioDone) hash ^= SelectScenarioDone.GetHashCode();
      if (msgCase_ == MsgOneofCase.VersionLoadStanding) hash ^= VersionLoadStanding.GetHashCode();
      // Mixing in the case number separates equal sub-message hashes under different cases: with
      // sub-hash h, case 1 gives 1 ^ h ^ 1 = h while case 2 gives 1 ^ h ^ 2 = h ^ 3, and an empty
      // message gives 1 ^ 0 = 1.
      hash ^= (int) msgCase_;
      // Unknown fields change the hash only when present, matching their part in Equals.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Gives the JSON form of the message for logs and the debugger display set on the class.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands the stream to the library, which reaches InternalWriteTo below through
      // IBufferMessage.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // At most one of these blocks runs because msgCase_ holds a single value; with None only
      // unknown fields, if any, are written.
      if (msgCase_ == MsgOneofCase.Welcome) {
        // Tag byte 10 is (1 << 3) | 2; WriteMessage then writes the sub-message's length followed
        // by its bytes.
        output.WriteRawTag(10);
        output.WriteMessage(Welcome);
      }
      if (msgCase_ == MsgOneofCase.Refused) {
        output.WriteRawTag(18);
        output.WriteMessage(Refused);
      }
      if (msgCase_ == MsgOneofCase.Batch) {
        output.WriteRawTag(26);
        output.WriteMessage(Batch);
      }
      if (msgCase_ == MsgOneofCase.Reject) {
        output.WriteRawTag(34);
        output.WriteMessage(Reject);
      }
      if (msgCase_ == MsgOneofCase.Push) {
        output.WriteRawTag(42);
        output.WriteMessage(Push);
      }
      if (msgCase_ == MsgOneofCase.FetchDone) {
        output.WriteRawTag(50);
        output.WriteMessage(FetchDone);
      }
      if (msgCase_ == MsgOneofCase.OpenDone) {
        output.WriteRawTag(58);
        output.WriteMessage(OpenDone);
      }
      if (msgCase_ == MsgOneofCase.Presence) {
        output.WriteRawTag(66);
        output.WriteMessage(Presence);
      }
      if (msgCase_ == MsgOneofCase.UpdateState) {
        output.WriteRawTag(74);
        output.WriteMessage(UpdateState);
      }
      if (msgCase_ == MsgOneofCase.ShowWindowDone) {
        output.WriteRawTag(82);
        output.WriteMessage(ShowWindowDone);
      }
      if (msgCase_ == MsgOneofCase.GrasshopperBranch) {
        output.WriteRawTag(90);
        output.WriteMessage(GrasshopperBranch);
      }
      if (msgCase_ == MsgOneofCase.RefreshBranchDone) {
        output.WriteRawTag(98);
        output.WriteMessage(RefreshBranchDone);
      }
      if (msgCase_ == MsgOneofCase.MergeBranchDone) {
        output.WriteRawTag(106);
        output.WriteMessage(MergeBranchDone);
      }
      if (msgCase_ == MsgOneofCase.EnsureBranchDone) {
        output.WriteRawTag(114);
        output.WriteMessage(EnsureBranchDone);
      }
      if (msgCase_ == MsgOneofCase.SubmitToBranchDone) {
        // 122 = (15 << 3) | 2 is the last tag below 128, so field 15 still takes a single tag
        // byte.
        output.WriteRawTag(122);
        output.WriteMessage(SubmitToBranchDone);
      }
      if (msgCase_ == MsgOneofCase.FetchVersionDone) {
        // Field 16's tag 130 needs two varint bytes: the low seven bits, 130 & 127 = 2, plus the
        // continuation bit 128 give the first byte 130, and 130 >> 7 = 1 gives the second.
        output.WriteRawTag(130, 1);
        output.WriteMessage(FetchVersionDone);
      }
      if (msgCase_ == MsgOneofCase.RemoveBranchDone) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(RemoveBranchDone);
      }
      if (msgCase_ == MsgOneofCase.PullDone) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(PullDone);
      }
      if (msgCase_ == MsgOneofCase.SaveVersionDone) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(SaveVersionDone);
      }
      if (msgCase_ == MsgOneofCase.SaveVersionAsDone) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(SaveVersionAsDone);
      }
      if (msgCase_ == MsgOneofCase.VersionInfoDone) {
        output.WriteRawTag(170, 1);
        output.WriteMessage(VersionInfoDone);
      }
      if (msgCase_ == MsgOneofCase.RetrieveDone) {
        output.WriteRawTag(178, 1);
        output.WriteMessage(RetrieveDone);
      }
      if (msgCase_ == MsgOneofCase.VersionNotSolved) {
        output.WriteRawTag(186, 1);
        output.WriteMessage(VersionNotSolved);
      }
      if (msgCase_ == MsgOneofCase.SelectScenarioDone) {
        output.WriteRawTag(194, 1);
        output.WriteMessage(SelectScenarioDone);
      }
      if (msgCase_ == MsgOneofCase.VersionLoadStanding) {
        // (25 << 3) | 2 = 202 is written as 202 & 127 = 74 plus the continuation bit 128, which is
        // 202 again, followed by 202 >> 7 = 1.
        output.WriteRawTag(202, 1);
        output.WriteMessage(VersionLoadStanding);
      }
      // Unrecognised fields are written after the known case, so fields this type cannot read are
      // passed on when the message is re-sent.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // The total has to equal the number of bytes InternalWriteTo emits, since an enclosing
      // message writes this value as the length prefix before those bytes; a message with no case
      // and no unknown fields gives 0.
      int size = 0;
      if (msgCase_ == MsgOneofCase.Welcome) {
        // One byte for the tag of fields 1 to 15, plus ComputeMessageSize, which counts the length
        // prefix and the sub-message body; a Welcome whose body is 5 bytes costs 1 + 1 + 5 = 7
        // bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Welcome);
      }
      if (msgCase_ == MsgOneofCase.Refused) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Refused);
      }
      if (msgCase_ == MsgOneofCase.Batch) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Batch);
      }
      if (msgCase_ == MsgOneofCase.Reject) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Reject);
      }
      if (msgCase_ == MsgOneofCase.Push) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Push);
      }
      if (msgCase_ == MsgOneofCase.FetchDone) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FetchDone);
      }
      if (msgCase_ == MsgOneofCase.OpenDone) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OpenDone);
      }
      if (msgCase_ == MsgOneofCase.Presence) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Presence);
      }
      if (msgCase_ == MsgOneofCase.UpdateState) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UpdateState);
      }
      if (msgCase_ == MsgOneofCase.ShowWindowDone) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ShowWindowDone);
      }
      if (msgCase_ == MsgOneofCase.GrasshopperBranch) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(GrasshopperBranch);
      }
      if (msgCase_ == MsgOneofCase.RefreshBranchDone) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RefreshBranchDone);
      }
      if (msgCase_ == MsgOneofCase.MergeBranchDone) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MergeBranchDone);
      }
      if (msgCase_ == MsgOneofCase.EnsureBranchDone) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(EnsureBranchDone);
      }
      // Field 15 still costs 1 tag byte, matching the single byte 122 written for it.
      if (msgCase_ == MsgOneofCase.SubmitToBranchDone) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SubmitToBranchDone);
      }
      if (msgCase_ == MsgOneofCase.FetchVersionDone) {
        // Fields 16 to 25 have tags from 130 to 202, each at least 128, so each needs 2 tag bytes,
        // matching the two-byte WriteRawTag calls above.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(FetchVersionDone);
      }
      if (msgCase_ == MsgOneofCase.RemoveBranchDone) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RemoveBranchDone);
      }
      if (msgCase_ == MsgOneofCase.PullDone) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PullDone);
      }
      if (msgCase_ == MsgOneofCase.SaveVersionDone) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SaveVersionDone);
      }
      if (msgCase_ == MsgOneofCase.SaveVersionAsDone) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SaveVersionAsDone);
      }
      if (msgCase_ == MsgOneofCase.VersionInfoDone) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(VersionInfoDone);
      }
      if (msgCase_ == MsgOneofCase.RetrieveDone) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(RetrieveDone);
      }
      if (msgCase_ == MsgOneofCase.VersionNotSolved) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(VersionNotSolved);
      }
      if (msgCase_ == MsgOneofCase.SelectScenarioDone) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SelectScenarioDone);
      }
      if (msgCase_ == MsgOneofCase.VersionLoadStanding) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(VersionLoadStanding);
      }
      // Unknown fields count toward the total because InternalWriteTo writes them too.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SessionResponse other) {
      // Merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Follows the other message's case. If this message holds the same case, the other's
      // sub-message is merged field by field into the existing one; if it holds a different case
      // or none, the getter reads null, a fresh instance replaces the old case, and the other's
      // content is merged into that. When other has no case, only unknown fields are merged.
      switch (other.MsgCase) {
        case MsgOneofCase.Welcome:
          if (Welcome == null) {
            Welcome = new global::Belnoto.Loopback.V1.LoopbackWelcome();
          }
          // The other's sub-message object is not stored here; its fields are merged into an
          // instance this message owns, and the same holds for every case below.
          Welcome.MergeFrom(other.Welcome);
          break;
        case MsgOneofCase.Refused:
          if (Refused == null) {
            Refused = new global::Belnoto.Loopback.V1.LoopbackRefused();
          }
          Refused.MergeFrom(other.Refused);
          break;
        case MsgOneofCase.Batch:
          if (Batch == null) {
            Batch = new global::Belnoto.Sync.V1.SequencedBatch();
          }
          Batch.MergeFrom(other.Batch);
          break;
        case MsgOneofCase.Reject:
          if (Reject == null) {
            Reject = new global::Belnoto.Sync.V1.Reject();
          }
          Reject.MergeFrom(other.Reject);
          break;
        case MsgOneofCase.Push:
          if (Push == null) {
            Push = new global::Belnoto.Loopback.V1.ResultsPush();
          }
          Push.MergeFrom(other.Push);
          break;
        case MsgOneofCase.FetchDone:
          if (FetchDone == null) {
            FetchDone = new global::Belnoto.Loopback.V1.FetchDone();
          }
          FetchDone.MergeFrom(other.FetchDone);
          break;
        case MsgOneofCase.OpenDone:
          if (OpenDone == null) {
            OpenDone = new global::Belnoto.Loopback.V1.OpenModelDone();
          }
          OpenDone.MergeFrom(other.OpenDone);
          break;
        case MsgOneofCase.Presence:
          if (Presence == null) {
            Presence = new global::Belnoto.Loopback.V1.Presence();
          }
          Presence.MergeFrom(other.Presence);
          break;
        case MsgOneofCase.UpdateState:
          if (UpdateState == null) {
            UpdateState = new global::Belnoto.Loopback.V1.UpdateState();
          }
          UpdateState.MergeFrom(other.UpdateState);
          break;
        case MsgOneofCase.ShowWindowDone:
          if (ShowWindowDone == null) {
            ShowWindowDone = new global::Belnoto.Loopback.V1.ShowWindowDone();
          }
          ShowWindowDone.MergeFrom(other.ShowWindowDone);
          break;
        case MsgOneofCase.GrasshopperBranch:
          if (GrasshopperBranch == null) {
            GrasshopperBranch = new global::Belnoto.Loopback.V1.GrasshopperBranch();
          }
          GrasshopperBranch.MergeFrom(other.GrasshopperBranch);
          break;
        case MsgOneofCase.RefreshBranchDone:
          if (RefreshBranchDone == null) {
            RefreshBranchDone = new global::Belnoto.Loopback.V1.RefreshBranchDone();
          }
          RefreshBranchDone.MergeFrom(other.RefreshBranchDone);
          break;
        case MsgOneofCase.MergeBranchDone:
          if (MergeBranchDone == null) {
            MergeBranchDone = new global::Belnoto.Loopback.V1.MergeBranchDone();
          }
          MergeBranchDone.MergeFrom(other.MergeBranchDone);
          break;
        case MsgOneofCase.EnsureBranchDone:
          if (EnsureBranchDone == null) {
            EnsureBranchDone = new global::Belnoto.Loopback.V1.EnsureBranchDone();
          }
          EnsureBranchDone.MergeFrom(other.EnsureBranchDone);
          break;
        case MsgOneofCase.SubmitToBranchDone:
          if (SubmitToBranchDone == null) {
            SubmitToBranchDone = new global::Belnoto.Loopback.V1.SubmitToBranchDone();
          }
          SubmitToBranchDone.MergeFrom(other.SubmitToBranchDone);
          break;
        case MsgOneofCase.FetchVersionDone:
          if (FetchVersionDone == null) {
            FetchVersionDone = new global::Belnoto.Loopback.V1.FetchVersionDone();
          }
          FetchVersionDone.MergeFrom(other.FetchVersionDone);
          break;
        case MsgOneofCase.RemoveBranchDone:
          if (RemoveBranchDone == null) {
            RemoveBranchDone = new global::Belnoto.Loopback.V1.RemoveBranchDone();
          }
          RemoveBranchDone.MergeFrom(other.RemoveBranchDone);
          break;
        case MsgOneofCase.PullDone:
          if (PullDone == null) {
            PullDone = new global::Belnoto.Loopback.V1.PullDone();
          }
          PullDone.MergeFrom(other.PullDone);
          break;
        case MsgOneofCase.SaveVersionDone:
          if (SaveVersionDone == null) {
            SaveVersionDone = new global::Belnoto.Loopback.V1.SaveVersionDone();
          }
          SaveVersionDone.MergeFrom(other.SaveVersionDone);
          break;
        case MsgOneofCase.SaveVersionAsDone:
          if (SaveVersionAsDone == null) {
            SaveVersionAsDone = new global::Belnoto.Loopback.V1.SaveVersionAsDone();
          }
          SaveVersionAsDone.MergeFrom(other.SaveVersionAsDone);
          break;
        case MsgOneofCase.VersionInfoDone:
          if (VersionInfoDone == null) {
            VersionInfoDone = new global::Belnoto.Loopback.V1.VersionInfoDone();
          }
          VersionInfoDone.MergeFrom(other.VersionInfoDone);
          break;
        case MsgOneofCase.RetrieveDone:
          if (RetrieveDone == null) {
            RetrieveDone = new global::Belnoto.Loopback.V1.RetrieveDone();
          }
          RetrieveDone.MergeFrom(other.RetrieveDone);
          break;
        case MsgOneofCase.VersionNotSolved:
          if (VersionNotSolved == null) {
            VersionNotSolved = new global::Belnoto.Loopback.V1.VersionNotSolved();
          }
          VersionNotSolved.MergeFrom(other.VersionNotSolved);
          break;
        case MsgOneofCase.SelectScenarioDone:
          if (SelectScenarioDone == null) {
            SelectScenarioDone = new global::Belnoto.Loopback.V1.SelectScenarioDone();
          }
          SelectScenarioDone.MergeFrom(other.SelectScenarioDone);
          break;
        case MsgOneofCase.VersionLoadStanding:
          if (VersionLoadStanding == null) {
            VersionLoadStanding = new global::Belnoto.Loopback.V1.VersionLoadStanding();
          }
          VersionLoadStanding.MergeFrom(other.VersionLoadStanding);
          break;
      }

      // Unknown fields from both sides are combined, keeping the ones this message already had and
      // adding the other's.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reaches InternalMergeFrom below through IBufferMessage; what is read is merged onto what
      // the message already holds instead of starting from empty.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; each tag is the field
      // number shifted left three bits plus the wire type, the same values InternalWriteTo writes.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group; returning here leaves that marker to the code
        // reading the enclosing group instead of treating it as a field of this message.
        if ((tag & 7) == 4) {
          return;
        }
        // Cases match whole tags, so a known field number sent with an unexpected wire type, such
        // as field 1 as a varint with tag 8, matches no case and is kept with the unknown fields.
        switch(tag) {
          default:
            // Keeps the raw field so InternalWriteTo can write it again; the set is created on
            // first use.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Tag 10 is field 1 with wire type 2; the cases that follow step by 8 per field number,
          // up to 202 for field 25.
          case 10: {
            global::Belnoto.Loopback.V1.LoopbackWelcome subBuilder = new global::Belnoto.Loopback.V1.LoopbackWelcome();
            // If this case is already active, its current contents go into the new builder first,
            // so a field repeated in the input merges with its earlier occurrence; a different
            // active case is dropped when the builder is assigned.
            if (msgCase_ == MsgOneofCase.Welcome) {
              subBuilder.MergeFrom(Welcome);
            }
            // Reads the length prefix and parses exactly that many bytes into the builder.
            input.ReadMessage(subBuilder);
            // Assigning through the setter makes this the active case; the earlier sub-message
            // instance is replaced by the builder, not changed.
            Welcome = subBuilder;
            break;
          }
          case 18: {
            global::Belnoto.Loopback.V1.LoopbackRefused subBuilder = new global::Belnoto.Loopback.V1.LoopbackRefused();
            if (msgCase_ == MsgOneofCase.Refused) {
              subBuilder.MergeFrom(Refused);
            }
            input.ReadMessage(subBuilder);
            Refused = subBuilder;
            break;
          }
          case 26: {
            global::Belnoto.Sync.V1.SequencedBatch subBuilder = new global::Belnoto.Sync.V1.SequencedBatch();
            if (msgCase_ == MsgOneofCase.Batch) {
              subBuilder.MergeFrom(Batch);
            }
            input.ReadMessage(subBuilder);
            Batch = subBuilder;
            break;
          }
          case 34: {
            global::Belnoto.Sync.V1.Reject subBuilder = new global::Belnoto.Sync.V1.Reject();
            if (msgCase_ == MsgOneofCase.Reject) {
              subBuilder.MergeFrom(Reject);
            }
            input.ReadMessage(subBuilder);
            Reject = subBuilder;
            break;
          }
          case 42: {
            global::Belnoto.Loopback.V1.ResultsPush subBuilder = new global::Belnoto.Loopback.V1.ResultsPush();
            if (msgCase_ == MsgOneofCase.Push) {
              subBuilder.MergeFrom(Push);
            }
            input.ReadMessage(subBuilder);
            Push = subBuilder;
            break;
          }
          case 50: {
            global::Belnoto.Loopback.V1.FetchDone subBuilder = new global::Belnoto.Loopback.V1.FetchDone();
            if (msgCase_ == MsgOneofCase.FetchDone) {
              subBuilder.MergeFrom(FetchDone);
            }
            input.ReadMessage(subBuilder);
            FetchDone = subBuilder;
            break;
          }
          case 58: {
            global::Belnoto.Loopback.V1.OpenModelDone subBuilder = new global::Belnoto.Loopback.V1.OpenModelDone();
            if (msgCase_ == MsgOneofCase.OpenDone) {
              subBuilder.MergeFrom(OpenDone);
            }
            input.ReadMessage(subBuilder);
            OpenDone = subBuilder;
            break;
          }
          case 66: {
            global::Belnoto.Loopback.V1.Presence subBuilder = new global::Belnoto.Loopback.V1.Presence();
            if (msgCase_ == MsgOneofCase.Presence) {
              subBuilder.MergeFrom(Presence);
            }
            input.ReadMessage(subBuilder);
            Presence = subBuilder;
            break;
          }
          case 74: {
            global::Belnoto.Loopback.V1.UpdateState subBuilder = new global::Belnoto.Loopback.V1.UpdateState();
            if (msgCase_ == MsgOneofCase.UpdateState) {
              subBuilder.MergeFrom(UpdateState);
            }
            input.ReadMessage(subBuilder);
            UpdateState = subBuilder;
            break;
          }
          case 82: {
            global::Belnoto.Loopback.V1.ShowWindowDone subBuilder = new global::Belnoto.Loopback.V1.ShowWindowDone();
            if (msgCase_ == MsgOneofCase.ShowWindowDone) {
              subBuilder.MergeFrom(ShowWindowDone);
            }
            input.ReadMessage(subBuilder);
            ShowWindowDone = subBuilder;
            break;
          }
          case 90: {
            global::Belnoto.Loopback.V1.GrasshopperBranch subBuilder = new global::Belnoto.Loopback.V1.GrasshopperBranch();
            if (msgCase_ == MsgOneofCase.GrasshopperBranch) {
              subBuilder.MergeFrom(GrasshopperBranch);
            }
            input.ReadMessage(subBuilder);
            GrasshopperBranch = subBuilder;
            break;
          }
          case 98: {
            global::Belnoto.Loopback.V1.RefreshBranchDone subBuilder = new global::Belnoto.Loopback.V1.RefreshBranchDone();
            if (msgCase_ == MsgOneofCase.RefreshBranchDone) {
              subBuilder.MergeFrom(RefreshBranchDone);
            }
            input.ReadMessage(subBuilder);
            RefreshBranchDone = subBuilder;
            break;
          }
          case 106: {
            global::Belnoto.Loopback.V1.MergeBranchDone subBuilder = new global::Belnoto.Loopback.V1.MergeBranchDone();
            if (msgCase_ == MsgOneofCase.MergeBranchDone) {
              subBuilder.MergeFrom(MergeBranchDone);
            }
            input.ReadMessage(subBuilder);
            MergeBranchDone = subBuilder;
            break;
          }
          case 114: {
            global::Belnoto.Loopback.V1.EnsureBranchDone subBuilder = new global::Belnoto.Loopback.V1.EnsureBranchDone();
            if (msgCase_ == MsgOneofCase.EnsureBranchDone) {
              subBuilder.MergeFrom(EnsureBranchDone);
            }
            input.ReadMessage(subBuilder);
            EnsureBranchDone = subBuilder;
            break;
          }
          // Tag 122 is field 15, the last case whose tag took one byte on the wire.
          case 122: {
            global::Belnoto.Loopback.V1.SubmitToBranchDone subBuilder = new global::Belnoto.Loopback.V1.SubmitToBranchDone();
            if (msgCase_ == MsgOneofCase.SubmitToBranchDone) {
              subBuilder.MergeFrom(SubmitToBranchDone);
            }
            input.ReadMessage(subBuilder);
            SubmitToBranchDone = subBuilder;
            break;
          }
          // Tag 130 is field 16, the first case whose tag took two bytes on the wire; ReadTag has
          // already decoded those bytes into the single value 130.
          case 130: {
            global::Belnoto.Loopback.V1.FetchVersionDone subBuilder = new global::Belnoto.Loopback.V1.FetchVersionDone();
            if (msgCase_ == MsgOneofCase.FetchVersionDone) {
              subBuilder.MergeFrom(FetchVersionDone);
            }
            input.ReadMessage(subBuilder);
            FetchVersionDone = subBuilder;
            break;
          }
          case 138: {
            global::Belnoto.Loopback.V1.RemoveBranchDone subBuilder = new global::Belnoto.Loopback.V1.RemoveBranchDone();
            if (msgCase_ == MsgOneofCase.RemoveBranchDone) {
              subBuilder.MergeFrom(RemoveBranchDone);
            }
            input.ReadMessage(subBuilder);
            RemoveBranchDone = subBuilder;
            break;
          }
          case 146: {
            global::Belnoto.Loopback.V1.PullDone subBuilder = new global::Belnoto.Loopback.V1.PullDone();
            if (msgCase_ == MsgOneofCase.PullDone) {
              subBuilder.MergeFrom(PullDone);
            }
            input.ReadMessage(subBuilder);
            PullDone = subBuilder;
            break;
          }
          case 154: {
            global::Belnoto.Loopback.V1.SaveVersionDone subBuilder = new global::Belnoto.Loopback.V1.SaveVersionDone();
            if (msgCase_ == MsgOneofCase.SaveVersionDone) {
              subBuilder.MergeFrom(SaveVersionDone);
            }
            input.ReadMessage(subBuilder);
            SaveVersionDone = subBuilder;
            break;
          }
          case 162: {
            global::Belnoto.Loopback.V1.SaveVersionAsDone subBuilder = new global::Belnoto.Loopback.V1.SaveVersionAsDone();
            if (msgCase_ == MsgOneofCase.SaveVersionAsDone) {
              subBuilder.MergeFrom(SaveVersionAsDone);
            }
            input.ReadMessage(subBuilder);
            SaveVersionAsDone = subBuilder;
            break;
          }
          case 170: {
            global::Belnoto.Loopback.V1.VersionInfoDone subBuilder = new global::Belnoto.Loopback.V1.VersionInfoDone();
            if (msgCase_ == MsgOneofCase.VersionInfoDone) {
              subBuilder.MergeFrom(VersionInfoDone);
            }
            input.ReadMessage(subBuilder);
            VersionInfoDone = subBuilder;
            break;
          }
          case 178: {
            global::Belnoto.Loopback.V1.RetrieveDone subBuilder = new global::Belnoto.Loopback.V1.RetrieveDone();
            if (msgCase_ == MsgOneofCase.RetrieveDone) {
              subBuilder.MergeFrom(RetrieveDone);
            }
            input.ReadMessage(subBuilder);
            RetrieveDone = subBuilder;
            break;
          }
          case 186: {
            global::Belnoto.Loopback.V1.VersionNotSolved subBuilder = new global::Belnoto.Loopback.V1.VersionNotSolved();
            if (msgCase_ == MsgOneofCase.VersionNotSolved) {
              subBuilder.MergeFrom(VersionNotSolved);
            }
            input.ReadMessage(subBuilder);
            VersionNotSolved = subBuilder;
            break;
          }
          case 194: {
            global::Belnoto.Loopback.V1.SelectScenarioDone subBuilder = new global::Belnoto.Loopback.V1.SelectScenarioDone();
            if (msgCase_ == MsgOneofCase.SelectScenarioDone) {
              subBuilder.MergeFrom(SelectScenarioDone);
            }
            input.ReadMessage(subBuilder);
            SelectScenarioDone = subBuilder;
            break;
          }
          // Tag 202 is field 25, the last case. When the input carries several different oneof
          // fields, the one read last is kept, because each assignment replaces the previous case.
          case 202: {
            global::Belnoto.Loopback.V1.VersionLoadStanding subBuilder = new global::Belnoto.Loopback.V1.VersionLoadStanding();
            if (msgCase_ == MsgOneofCase.VersionLoadStanding) {
              subBuilder.MergeFrom(VersionLoadStanding);
            }
            input.ReadMessage(subBuilder);
            VersionLoadStanding = subBuilder;
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
