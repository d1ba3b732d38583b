/*
 * Holds one session response that carries at most one of nine payload messages, kept in a single
 * object slot together with a case tag. The typed properties read and write that slot, so setting
 * one payload replaces whatever was set before. Parsing goes through Parser or MergeFrom into
 * InternalMergeFrom, which reads tags until the input ends and routes unrecognized ones into an
 * unknown-field set. Writing goes through WriteTo into InternalWriteTo, and CalculateSize must
 * report the same byte count that writing produces. Copying, merging, equality and hashing all
 * switch on the case tag, so only the active payload and the preserved unknown fields count.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using sys = global::System;
using scg = global::System.Collections.Generic;
namespace Belnoto.Sync.V1 {

  /// <summary>
  /// The payload is a oneof: kindCase_ names which payload is active and kind_ holds it. The
  /// debugger display shows the JSON text that ToString returns.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class SessionResponse : pb::IMessage<SessionResponse>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Holds fields read from the wire that match none of the nine tags, so they are written back
    /// out and counted in size, equality and hash. It stays null until such a field is met.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>Field number for the "welcome" field.</summary>
    public const int WelcomeFieldNumber = 1;

    /// <summary>Field number for the "sequenced_batch" field.</summary>
    public const int SequencedBatchFieldNumber = 2;

    /// <summary>Field number for the "reject" field.</summary>
    public const int RejectFieldNumber = 3;

    /// <summary>Field number for the "advisory_hash" field.</summary>
    public const int AdvisoryHashFieldNumber = 4;

    /// <summary>Field number for the "branch_created" field.</summary>
    public const int BranchCreatedFieldNumber = 5;

    /// <summary>Field number for the "merge_committed" field.</summary>
    public const int MergeCommittedFieldNumber = 6;

    /// <summary>Field number for the "label_updated" field.</summary>
    public const int LabelUpdatedFieldNumber = 7;

    /// <summary>Field number for the "branch_submitted" field.</summary>
    public const int BranchSubmittedFieldNumber = 8;

    /// <summary>Field number for the "session_moved" field.</summary>
    public const int SessionMovedFieldNumber = 9;
    /// <summary>
    /// Holds the active payload as a plain object and is cast back only when kindCase_ says which
    /// type it is. The setters and ClearKind always change this field and kindCase_ together, and
    /// any new code must do the same.
    /// </summary>
    private object kind_;
    /// <summary>Enum of possible cases for the "kind" oneof.</summary>
    public enum KindOneofCase {
      /// <summary>
      /// None marks that no payload is set. The other values match the field numbers, and
      /// GetHashCode mixes them into the hash as plain ints.
      /// </summary>
      None = 0,
      Welcome = 1,
      SequencedBatch = 2,
      Reject = 3,
      AdvisoryHash = 4,
      BranchCreated = 5,
      MergeCommitted = 6,
      LabelUpdated = 7,
      BranchSubmitted = 8,
      SessionMoved = 9,
    }
    /// <summary>
    /// Defaults to None on a fresh instance, so every typed getter returns null until one setter
    /// runs with a non-null value.
    /// </summary>
    private KindOneofCase kindCase_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public KindOneofCase KindCase {
      get { return kindCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearKind() {
      kindCase_ = KindOneofCase.None;
      kind_ = null;
    }

    /// <summary>
    /// Shared by all callers. Its factory makes an empty instance through the parameterless
    /// constructor, and parsing then fills that instance through MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<SessionResponse> _parser = new pb::MessageParser<SessionResponse>(() => new SessionResponse());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SessionResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the message type at index 8 from the SyncReflection descriptor. The index must match
      // the position of this message in that descriptor's list.
      get { return global::Belnoto.Sync.V1.SyncReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SessionResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SessionResponse(SessionResponse other) : this() {
      switch (other.KindCase) {
        case KindOneofCase.Welcome:
          Welcome = other.Welcome.Clone();
          break;
        case KindOneofCase.SequencedBatch:
          SequencedBatch = other.SequencedBatch.Clone();
          break;
        case KindOneofCase.Reject:
          Reject = other.Reject.Clone();
          break;
        case KindOneofCase.AdvisoryHash:
          AdvisoryHash = other.AdvisoryHash.Clone();
          break;
        case KindOneofCase.BranchCreated:
          BranchCreated = other.BranchCreated.Clone();
          break;
        case KindOneofCase.MergeCommitted:
          MergeCommitted = other.MergeCommitted.Clone();
          break;
        case KindOneofCase.LabelUpdated:
          LabelUpdated = other.LabelUpdated.Clone();
          break;
        case KindOneofCase.BranchSubmitted:
          BranchSubmitted = other.BranchSubmitted.Clone();
          break;
        case KindOneofCase.SessionMoved:
          SessionMoved = other.SessionMoved.Clone();
          break;
      }

      // Unknown fields are copied as well, so a clone writes the same bytes as its source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SessionResponse Clone() {
      return new SessionResponse(this);
    }

    /// <summary>
    /// The getter returns null, rather than throwing, whenever another case is active. Setting null
    /// clears the oneof whatever case was active. For example, with Reject set, Welcome = null
    /// leaves KindCase at None and Reject gone.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.Welcome Welcome {
      get { return kindCase_ == KindOneofCase.Welcome ? (global::Belnoto.Sync.V1.Welcome) kind_ : null; }
      set {
        kind_ = value;
        kindCase_ = value == null ? KindOneofCase.None : KindOneofCase.Welcome;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.SequencedBatch SequencedBatch {
      get { return kindCase_ == KindOneofCase.SequencedBatch ? (global::Belnoto.Sync.V1.SequencedBatch) kind_ : null; }
      set {
        kind_ = value;
        kindCase_ = value == null ? KindOneofCase.None : KindOneofCase.SequencedBatch;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.Reject Reject {
      get { return kindCase_ == KindOneofCase.Reject ? (global::Belnoto.Sync.V1.Reject) kind_ : null; }
      set {
        kind_ = value;
        kindCase_ = value == null ? KindOneofCase.None : KindOneofCase.Reject;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.AdvisoryHash AdvisoryHash {
      get { return kindCase_ == KindOneofCase.AdvisoryHash ? (global::Belnoto.Sync.V1.AdvisoryHash) kind_ : null; }
      set {
        kind_ = value;
        kindCase_ = value == null ? KindOneofCase.None : KindOneofCase.AdvisoryHash;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.BranchCreated BranchCreated {
      get { return kindCase_ == KindOneofCase.BranchCreated ? (global::Belnoto.Sync.V1.BranchCreated) kind_ : null; }
      set {
        kind_ = value;
        kindCase_ = value == null ? KindOneofCase.None : KindOneofCase.BranchCreated;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.MergeCommitted MergeCommitted {
      get { return kindCase_ == KindOneofCase.MergeCommitted ? (global::Belnoto.Sync.V1.MergeCommitted) kind_ : null; }
      set {
        kind_ = value;
        kindCase_ = value == null ? KindOneofCase.None : KindOneofCase.MergeCommitted;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.LabelUpdated LabelUpdated {
      get { return kindCase_ == KindOneofCase.LabelUpdated ? (global::Belnoto.Sync.V1.LabelUpdated) kind_ : null; }
      set {
        kind_ = value;
        kindCase_ = value == null ? KindOneofCase.None : KindOneofCase.LabelUpdated;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.BranchSubmitted BranchSubmitted {
      get { return kindCase_ == KindOneofCase.BranchSubmitted ? (global::Belnoto.Sync.V1.BranchSubmitted) kind_ : null; }
      set {
        kind_ = value;
        kindCase_ = value == null ? KindOneofCase.None : KindOneofCase.BranchSubmitted;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Sync.V1.SessionMoved SessionMoved {
      get { return kindCase_ == KindOneofCase.SessionMoved ? (global::Belnoto.Sync.V1.SessionMoved) kind_ : null; }
      set {
        kind_ = value;
        kindCase_ = value == null ? KindOneofCase.None : KindOneofCase.SessionMoved;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as SessionResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SessionResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Getters return null for inactive cases, so each object.Equals line compares real content
      // only when both sides have that case. A mismatch in which case is set fails at the first
      // line where one side is non-null. Unknown fields are compared last, so equal payloads with
      // different preserved fields are unequal.
      if (!object.Equals(Welcome, other.Welcome)) return false;
      if (!object.Equals(SequencedBatch, other.SequencedBatch)) return false;
      if (!object.Equals(Reject, other.Reject)) return false;
      if (!object.Equals(AdvisoryHash, other.AdvisoryHash)) return false;
      if (!object.Equals(BranchCreated, other.BranchCreated)) return false;
      if (!object.Equals(MergeCommitted, other.MergeCommitted)) return false;
      if (!object.Equals(LabelUpdated, other.LabelUpdated)) return false;
      if (!object.Equals(BranchSubmitted, other.BranchSubmitted)) return false;
      if (!object.Equals(SessionMoved, other.SessionMoved)) return false;
      if (KindCase != other.KindCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the active payload's hash, then the case number, then the
      // unknown fields if there are any. For example, an empty instance with no unknown fields
      // hashes to 1 ^ 0 = 1.
      int hash = 1;
      if (kindCase_ == KindOneofCase.Welcome) hash ^= Welcome.GetHashCode();
      if (kindCase_ == KindOneofCase.SequencedBatch) hash ^= SequencedBatch.GetHashCode();
      if (kindCase_ == KindOneofCase.Reject) hash ^= Reject.GetHashCode();
      if (kindCase_ == KindOneofCase.AdvisoryHash) hash ^= AdvisoryHash.GetHashCode();
      if (kindCase_ == KindOneofCase.BranchCreated) hash ^= BranchCreated.GetHashCode();
      if (kindCase_ == KindOneofCase.MergeCommitted) hash ^= MergeCommitted.GetHashCode();
      if (kindCase_ == KindOneofCase.LabelUpdated) hash ^= LabelUpdated.GetHashCode();
      if (kindCase_ == KindOneofCase.BranchSubmitted) hash ^= BranchSubmitted.GetHashCode();
      if (kindCase_ == KindOneofCase.SessionMoved) hash ^= SessionMoved.GetHashCode();
      hash ^= (int) kindCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Returns the JSON diagnostic form, which is also what the debugger display shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to the library, which calls InternalWriteTo below through IBufferMessage.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tags are precomputed as the field number shifted left 3 bits with wire type 2
      // (length-delimited). For example, field 2 gives 2 × 8 + 2 = 18. Only the branch matching
      // kindCase_ runs, so at most one payload is written.
      if (kindCase_ == KindOneofCase.Welcome) {
        output.WriteRawTag(10);
        output.WriteMessage(Welcome);
      }
      if (kindCase_ == KindOneofCase.SequencedBatch) {
        output.WriteRawTag(18);
        output.WriteMessage(SequencedBatch);
      }
      if (kindCase_ == KindOneofCase.Reject) {
        output.WriteRawTag(26);
        output.WriteMessage(Reject);
      }
      if (kindCase_ == KindOneofCase.AdvisoryHash) {
        output.WriteRawTag(34);
        output.WriteMessage(AdvisoryHash);
      }
      if (kindCase_ == KindOneofCase.BranchCreated) {
        output.WriteRawTag(42);
        output.WriteMessage(BranchCreated);
      }
      if (kindCase_ == KindOneofCase.MergeCommitted) {
        output.WriteRawTag(50);
        output.WriteMessage(MergeCommitted);
      }
      if (kindCase_ == KindOneofCase.LabelUpdated) {
        output.WriteRawTag(58);
        output.WriteMessage(LabelUpdated);
      }
      if (kindCase_ == KindOneofCase.BranchSubmitted) {
        output.WriteRawTag(66);
        output.WriteMessage(BranchSubmitted);
      }
      if (kindCase_ == KindOneofCase.SessionMoved) {
        output.WriteRawTag(74);
        output.WriteMessage(SessionMoved);
      }
      // Preserved unknown fields always follow the payload, whatever their order in the parsed
      // input.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each active payload costs 1 byte for its tag, because every tag here is below 128 and fits
      // in one varint byte. ComputeMessageSize adds the length prefix plus the payload bytes, so a
      // 5-byte payload adds 1 + 1 + 5 = 7. This sum must stay in step with InternalWriteTo.
      int size = 0;
      if (kindCase_ == KindOneofCase.Welcome) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Welcome);
      }
      if (kindCase_ == KindOneofCase.SequencedBatch) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SequencedBatch);
      }
      if (kindCase_ == KindOneofCase.Reject) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Reject);
      }
      if (kindCase_ == KindOneofCase.AdvisoryHash) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AdvisoryHash);
      }
      if (kindCase_ == KindOneofCase.BranchCreated) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(BranchCreated);
      }
      if (kindCase_ == KindOneofCase.MergeCommitted) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MergeCommitted);
      }
      if (kindCase_ == KindOneofCase.LabelUpdated) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LabelUpdated);
      }
      if (kindCase_ == KindOneofCase.BranchSubmitted) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(BranchSubmitted);
      }
      if (kindCase_ == KindOneofCase.SessionMoved) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SessionMoved);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SessionResponse other) {
      if (other == null) {
        return;
      }
      switch (other.KindCase) {
        case KindOneofCase.Welcome:
          if (Welcome == null) {
            Welcome = new global::Belnoto.Sync.V1.Welcome();
          }
          Welcome.MergeFrom(other.Welcome);
          break;
        case KindOneofCase.SequencedBatch:
          if (SequencedBatch == null) {
            SequencedBatch = new global::Belnoto.Sync.V1.SequencedBatch();
          }
          SequencedBatch.MergeFrom(other.SequencedBatch);
          break;
        case KindOneofCase.Reject:
          if (Reject == null) {
            Reject = new global::Belnoto.Sync.V1.Reject();
          }
          Reject.MergeFrom(other.Reject);
          break;
        case KindOneofCase.AdvisoryHash:
          if (AdvisoryHash == null) {
            AdvisoryHash = new global::Belnoto.Sync.V1.AdvisoryHash();
          }
          AdvisoryHash.MergeFrom(other.AdvisoryHash);
          break;
        case KindOneofCase.BranchCreated:
          if (BranchCreated == null) {
            BranchCreated = new global::Belnoto.Sync.V1.BranchCreated();
          }
          BranchCreated.MergeFrom(other.BranchCreated);
          break;
        case KindOneofCase.MergeCommitted:
          if (MergeCommitted == null) {
            MergeCommitted = new global::Belnoto.Sync.V1.MergeCommitted();
          }
          MergeCommitted.MergeFrom(other.MergeCommitted);
          break;
        case KindOneofCase.LabelUpdated:
          if (LabelUpdated == null) {
            LabelUpdated = new global::Belnoto.Sync.V1.LabelUpdated();
          }
          LabelUpdated.MergeFrom(other.LabelUpdated);
          break;
        case KindOneofCase.BranchSubmitted:
          if (BranchSubmitted == null) {
            BranchSubmitted = new global::Belnoto.Sync.V1.BranchSubmitted();
          }
          BranchSubmitted.MergeFrom(other.BranchSubmitted);
          break;
        case KindOneofCase.SessionMoved:
          if (SessionMoved == null) {
            SessionMoved = new global::Belnoto.Sync.V1.SessionMoved();
          }
          SessionMoved.MergeFrom(other.SessionMoved);
          break;
      }

      // Combines both unknown-field sets into this one, creating it if this instance had none.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // The library drives InternalMergeFrom with a parse context. Merging into an instance that
      // already has data keeps it unless the input overrides it.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      // Reads tags until ReadTag returns 0, which marks the end of the input being parsed.
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 is the low three bits of an end-group tag. Returning here leaves the rest of
        // the input unread.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        } else if (tag <= 34U) {
          // The tag ranges (up to 34, up to 50, above) only narrow the comparisons. A tag inside a
          // range that matches none of its values, such as 11 (field 1 with wire type 3), falls
          // out of the if-chain to the unknown-field line.
          if (tag == 10U) {
            // A new payload is built each time. If Welcome is already the active case, its
            // contents are merged in first, so repeated occurrences of field 1 in one input
            // combine rather than replace. Assigning through the setter also switches the case and
            // discards any other payload read earlier.
            global::Belnoto.Sync.V1.Welcome subBuilder = new global::Belnoto.Sync.V1.Welcome();
            if (kindCase_ == KindOneofCase.Welcome) {
              subBuilder.MergeFrom(Welcome);
            }
            input.ReadMessage(subBuilder);
            Welcome = subBuilder;
            continue;
          }
          if (tag == 18U) {
            global::Belnoto.Sync.V1.SequencedBatch subBuilder = new global::Belnoto.Sync.V1.SequencedBatch();
            if (kindCase_ == KindOneofCase.SequencedBatch) {
              subBuilder.MergeFrom(SequencedBatch);
            }
            input.ReadMessage(subBuilder);
            SequencedBatch = subBuilder;
            continue;
          }
          if (tag == 26U) {
            global::Belnoto.Sync.V1.Reject subBuilder = new global::Belnoto.Sync.V1.Reject();
            if (kindCase_ == KindOneofCase.Reject) {
              subBuilder.MergeFrom(Reject);
            }
            input.ReadMessage(subBuilder);
            Reject = subBuilder;
            continue;
          }
          if (tag == 34U) {
            global::Belnoto.Sync.V1.AdvisoryHash subBuilder = new global::Belnoto.Sync.V1.AdvisoryHash();
            if (kindCase_ == KindOneofCase.AdvisoryHash) {
              subBuilder.MergeFrom(AdvisoryHash);
            }
            input.ReadMessage(subBuilder);
            AdvisoryHash = subBuilder;
            continue;
          }
        }
        else if (tag <= 50U) {
          // Fields 5 and 6 use the same build, merge and assign steps, so in the input a later
          // payload of a different kind replaces an earlier one.
          if (tag == 42U) {
            global::Belnoto.Sync.V1.BranchCreated subBuilder = new global::Belnoto.Sync.V1.BranchCreated();
            if (kindCase_ == KindOneofCase.BranchCreated) {
              subBuilder.MergeFrom(BranchCreated);
            }
            input.ReadMessage(subBuilder);
            BranchCreated = subBuilder;
            continue;
          }
          if (tag == 50U) {
            global::Belnoto.Sync.V1.MergeCommitted subBuilder = new global::Belnoto.Sync.V1.MergeCommitted();
            if (kindCase_ == KindOneofCase.MergeCommitted) {
              subBuilder.MergeFrom(MergeCommitted);
            }
            input.ReadMessage(subBuilder);
            MergeCommitted = subBuilder;
            continue;
          }
        }
        else {
          // The remaining tags 58, 66 and 74 belong to fields 7 to 9. Any larger or non-matching
          // tag goes to the unknown-field set.
          if (tag == 58U) {
            global::Belnoto.Sync.V1.LabelUpdated subBuilder = new global::Belnoto.Sync.V1.LabelUpdated();
            if (kindCase_ == KindOneofCase.LabelUpdated) {
              subBuilder.MergeFrom(LabelUpdated);
            }
            input.ReadMessage(subBuilder);
            LabelUpdated = subBuilder;
            continue;
          }
          if (tag == 66U) {
            global::Belnoto.Sync.V1.BranchSubmitted subBuilder = new global::Belnoto.Sync.V1.BranchSubmitted();
            if (kindCase_ == KindOneofCase.BranchSubmitted) {
              subBuilder.MergeFrom(BranchSubmitted);
            }
            input.ReadMessage(subBuilder);
            BranchSubmitted = subBuilder;
            continue;
          }
          if (tag == 74U) {
            global::Belnoto.Sync.V1.SessionMoved subBuilder = new global::Belnoto.Sync.V1.SessionMoved();
            if (kindCase_ == KindOneofCase.SessionMoved) {
              subBuilder.MergeFrom(SessionMoved);
            }
            input.ReadMessage(subBuilder);
            SessionMoved = subBuilder;
            continue;
          }
        }
        // Only tags that no branch consumed reach this line. MergeFieldFrom reads the value of
        // that field and stores it, creating the set on first use, so the field survives a later
        // write.
        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
      }
    }
  }

}

#endregion Designer generated code
