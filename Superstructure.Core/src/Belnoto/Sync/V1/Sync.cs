/*
 * Defines two Protocol Buffers message classes for the Belnoto.Sync.V1 package.
 * FetchMergeSourceResponse carries divergence and target-head bytes, lists of ticks, merge
 * conflicts and planned commands, and an already-present count. GenerateCombinationsRequest
 * carries an optional Tier1State and a reset flag. Each class reads and writes the protobuf wire
 * format through the IBufferMessage hooks: WriteTo hands the message to the output stream, which
 * calls back into InternalWriteTo, and MergeFrom(CodedInputStream) likewise ends in
 * InternalMergeFrom. CalculateSize must count exactly the bytes InternalWriteTo emits, both skip
 * fields holding their default value, and unrecognised fields are kept in _unknownFields and
 * written back out so they survive a read-write round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Sync.V1 {

  #region Messages
  /// <summary>
  /// DebuggerDisplay makes the debugger show ToString(), the JSON diagnostic form, without quotes,
  /// and implementing IBufferMessage lets the buffer-based write and parse paths below be used.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class FetchMergeSourceResponse : pb::IMessage<FetchMergeSourceResponse>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory builds a fresh empty message for each parse, so parsed instances
    /// never share state.
    /// </summary>
    private static readonly pb::MessageParser<FetchMergeSourceResponse> _parser = new pb::MessageParser<FetchMergeSourceResponse>(() => new FetchMergeSourceResponse());
    /// <summary>
    /// Stays null until a field with an unrecognised tag is read or merged in; each use below
    /// either tests for null or goes through UnknownFieldSet helpers that accept null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<FetchMergeSourceResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 34 picks this message's descriptor from the message types registered in
      // SyncReflection; it must match this type's position there, or reflection and JSON
      // formatting would describe the wrong message.
      get { return global::Belnoto.Sync.V1.SyncReflection.Descriptor.MessageTypes[34]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FetchMergeSourceResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FetchMergeSourceResponse(FetchMergeSourceResponse other) : this() {
      // ByteString is immutable, so the byte fields can share the source's instance, while the
      // repeated fields are cloned so that adding to or removing from the copy's lists leaves the
      // source's lists unchanged.
      divergence_ = other.divergence_;
      ticks_ = other.ticks_.Clone();
      targetHead_ = other.targetHead_;
      conflicts_ = other.conflicts_.Clone();
      alreadyPresent_ = other.alreadyPresent_;
      plannedCommands_ = other.plannedCommands_.Clone();
      // Cloning the unknown fields keeps them with the copy, so writing the copy emits the same
      // bytes as writing the original.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public FetchMergeSourceResponse Clone() {
      return new FetchMergeSourceResponse(this);
    }

    /// <summary>Field number for the "divergence" field.</summary>
    public const int DivergenceFieldNumber = 1;
    /// <summary>
    /// Starts as an empty ByteString rather than null, so the Length checks below need no null
    /// test; an empty value counts as unset and is never written.
    /// </summary>
    private pb::ByteString divergence_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Divergence {
      get { return divergence_; }
      set {
        // A null value throws ArgumentNullException here, which keeps the non-null invariant that
        // InternalWriteTo, CalculateSize and GetHashCode rely on.
        divergence_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ticks" field.</summary>
    public const int TicksFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 shifted left by three bits with wire type 2 (length-delimited): (2
    /// &lt;&lt; 3) | 2 = 18, and each TickObject is written as its own tagged, length-prefixed
    /// entry.
    /// </summary>
    private static readonly pb::FieldCodec<global::Belnoto.Storage.V1.TickObject> _repeated_ticks_codec
        = pb::FieldCodec.ForMessage(18, global::Belnoto.Storage.V1.TickObject.Parser);
    /// <summary>
    /// Read-only and exposed only through a getter, so callers can change the list's contents but
    /// can never replace it or set it to null.
    /// </summary>
    private readonly pbc::RepeatedField<global::Belnoto.Storage.V1.TickObject> ticks_ = new pbc::RepeatedField<global::Belnoto.Storage.V1.TickObject>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Belnoto.Storage.V1.TickObject> Ticks {
      get { return ticks_; }
    }

    /// <summary>Field number for the "target_head" field.</summary>
    public const int TargetHeadFieldNumber = 3;
    private pb::ByteString targetHead_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString TargetHead {
      get { return targetHead_; }
      set {
        targetHead_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "conflicts" field.</summary>
    public const int ConflictsFieldNumber = 4;
    /// <summary>
    /// Tag 34 = (4 &lt;&lt; 3) | 2, one length-delimited entry per MergeConflict.
    /// </summary>
    private static readonly pb::FieldCodec<global::Belnoto.Sync.V1.MergeConflict> _repeated_conflicts_codec
        = pb::FieldCodec.ForMessage(34, global::Belnoto.Sync.V1.MergeConflict.Parser);
    private readonly pbc::RepeatedField<global::Belnoto.Sync.V1.MergeConflict> conflicts_ = new pbc::RepeatedField<global::Belnoto.Sync.V1.MergeConflict>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Belnoto.Sync.V1.MergeConflict> Conflicts {
      get { return conflicts_; }
    }

    /// <summary>Field number for the "already_present" field.</summary>
    public const int AlreadyPresentFieldNumber = 5;
    /// <summary>
    /// Zero is the default and is not written to the wire, so a receiver cannot tell a count of
    /// zero from an absent one.
    /// </summary>
    private uint alreadyPresent_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint AlreadyPresent {
      get { return alreadyPresent_; }
      set {
        alreadyPresent_ = value;
      }
    }

    /// <summary>Field number for the "planned_commands" field.</summary>
    public const int PlannedCommandsFieldNumber = 6;
    /// <summary>
    /// Tag 50 = (6 &lt;&lt; 3) | 2, one length-delimited entry per planned Command.
    /// </summary>
    private static readonly pb::FieldCodec<global::Belnoto.Model.V1.Command> _repeated_plannedCommands_codec
        = pb::FieldCodec.ForMessage(50, global::Belnoto.Model.V1.Command.Parser);
    private readonly pbc::RepeatedField<global::Belnoto.Model.V1.Command> plannedCommands_ = new pbc::RepeatedField<global::Belnoto.Model.V1.Command>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Belnoto.Model.V1.Command> PlannedCommands {
      get { return plannedCommands_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast turns an object of any other type into null, which the typed overload reports
      // as unequal.
      return Equals(other as FetchMergeSourceResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(FetchMergeSourceResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // ByteString compares by content, so equal bytes held in different buffers still count as
      // equal.
      if (Divergence != other.Divergence) return false;
      // RepeatedField equality compares length and each element in order, so the same ticks in a
      // different order make the messages unequal.
      if(!ticks_.Equals(other.ticks_)) return false;
      if (TargetHead != other.TargetHead) return false;
      if(!conflicts_.Equals(other.conflicts_)) return false;
      if (AlreadyPresent != other.AlreadyPresent) return false;
      if(!plannedCommands_.Equals(other.plannedCommands_)) return false;
      // Unknown fields take part as well, so two messages differing only in unrecognised data are
      // not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Fields at their default value add nothing to the XOR-combined hash, matching how they are
      // left off the wire.
      if (Divergence.Length != 0) hash ^= Divergence.GetHashCode();
      hash ^= ticks_.GetHashCode();
      if (TargetHead.Length != 0) hash ^= TargetHead.GetHashCode();
      hash ^= conflicts_.GetHashCode();
      if (AlreadyPresent != 0) hash ^= AlreadyPresent.GetHashCode();
      hash ^= plannedCommands_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below with a write context over the
      // stream's buffer.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are emitted in ascending field number; tag 10 is (1 << 3) | 2, and WriteBytes then
      // adds a varint length prefix followed by the bytes.
      if (Divergence.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(Divergence);
      }
      // Writes nothing for an empty list, otherwise one tag-18 entry per tick.
      ticks_.WriteTo(ref output, _repeated_ticks_codec);
      if (TargetHead.Length != 0) {
        output.WriteRawTag(26);
        output.WriteBytes(TargetHead);
      }
      conflicts_.WriteTo(ref output, _repeated_conflicts_codec);
      if (AlreadyPresent != 0) {
        // Tag 40 = (5 << 3) | 0, wire type 0 for a varint; a count of 300, for example, needs two
        // varint bytes, so field 5 costs three bytes in all.
        output.WriteRawTag(40);
        output.WriteUInt32(AlreadyPresent);
      }
      plannedCommands_.WriteTo(ref output, _repeated_plannedCommands_codec);
      // Unknown fields go last, after every known field, in the form they were read.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must equal exactly what InternalWriteTo writes, since an enclosing message uses this value
      // as this message's length prefix.
      int size = 0;
      if (Divergence.Length != 0) {
        // The leading 1 is the tag byte; all field numbers here are below 16, so every tag fits in
        // one byte. ComputeBytesSize covers the length prefix plus the data, so 5 bytes of
        // divergence give 1 + 1 + 5 = 7.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Divergence);
      }
      size += ticks_.CalculateSize(_repeated_ticks_codec);
      if (TargetHead.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(TargetHead);
      }
      size += conflicts_.CalculateSize(_repeated_conflicts_codec);
      if (AlreadyPresent != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(AlreadyPresent);
      }
      size += plannedCommands_.CalculateSize(_repeated_plannedCommands_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(FetchMergeSourceResponse other) {
      // Merging from null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // A non-default scalar or bytes value in other overwrites this one, a default value in other
      // leaves this one untouched, and repeated fields are appended rather than replaced.
      if (other.Divergence.Length != 0) {
        Divergence = other.Divergence;
      }
      // Appends other's ticks after the existing ones, so merging the same source twice lists its
      // ticks twice.
      ticks_.Add(other.ticks_);
      if (other.TargetHead.Length != 0) {
        TargetHead = other.TargetHead;
      }
      conflicts_.Add(other.conflicts_);
      if (other.AlreadyPresent != 0) {
        AlreadyPresent = other.AlreadyPresent;
      }
      plannedCommands_.Add(other.plannedCommands_);
      // The helper copes with either side being null and returns the combined set.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage runs InternalMergeFrom below over the stream, so reading into a non-empty
      // message merges into it rather than replacing it.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length-limited message, which
      // ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 marks the end of a group, so parsing stops and control returns to the
        // caller.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Any unrecognised tag, including a known field number arriving with an unexpected
            // wire type, is stored in _unknownFields instead of causing a failure.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If field 1 appears more than once, the last occurrence wins.
            Divergence = input.ReadBytes();
            break;
          }
          case 18: {
            // Each tag-18 occurrence adds one TickObject, so entries scattered through the input
            // accumulate in the order read.
            ticks_.AddEntriesFrom(ref input, _repeated_ticks_codec);
            break;
          }
          case 26: {
            TargetHead = input.ReadBytes();
            break;
          }
          case 34: {
            conflicts_.AddEntriesFrom(ref input, _repeated_conflicts_codec);
            break;
          }
          case 40: {
            // Tag 40 carries the count as a varint and, like the bytes fields, a later occurrence
            // overwrites an earlier one.
            AlreadyPresent = input.ReadUInt32();
            break;
          }
          case 50: {
            plannedCommands_.AddEntriesFrom(ref input, _repeated_plannedCommands_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Follows the same read, write and merge pattern as the response class above, with one embedded
  /// message field and one bool.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class GenerateCombinationsRequest : pb::IMessage<GenerateCombinationsRequest>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<GenerateCombinationsRequest> _parser = new pb::MessageParser<GenerateCombinationsRequest>(() => new GenerateCombinationsRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<GenerateCombinationsRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 35 selects this message's descriptor, the entry after FetchMergeSourceResponse's 34
      // in SyncReflection.
      get { return global::Belnoto.Sync.V1.SyncReflection.Descriptor.MessageTypes[35]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GenerateCombinationsRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GenerateCombinationsRequest(GenerateCombinationsRequest other) : this() {
      // Clones the state when present, so the copy owns a separate Tier1State; null stays null,
      // meaning the field is absent.
      state_ = other.state_ != null ? other.state_.Clone() : null;
      reset_ = other.reset_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public GenerateCombinationsRequest Clone() {
      return new GenerateCombinationsRequest(this);
    }

    /// <summary>Field number for the "state" field.</summary>
    public const int StateFieldNumber = 1;
    /// <summary>
    /// Null means the state field is absent, and unlike the byte fields above the setter accepts
    /// null, which clears the field.
    /// </summary>
    private global::Belnoto.Model.V1.Tier1State state_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Tier1State State {
      get { return state_; }
      set {
        state_ = value;
      }
    }

    /// <summary>Field number for the "reset" field.</summary>
    public const int ResetFieldNumber = 2;
    private bool reset_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Reset {
      get { return reset_; }
      set {
        reset_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as GenerateCombinationsRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(GenerateCombinationsRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals handles null on either side: two nulls are equal, one null is not, and
      // otherwise Tier1State's own Equals compares contents.
      if (!object.Equals(State, other.State)) return false;
      if (Reset != other.Reset) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (state_ != null) hash ^= State.GetHashCode();
      // False is the default and adds nothing to the hash, just as it is never written.
      if (Reset != false) hash ^= Reset.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // A present state is written even when empty, as tag 10 followed by a length of 0, so its
      // presence survives a round trip.
      if (state_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(State);
      }
      if (Reset != false) {
        // Tag 16 = (2 << 3) | 0, a varint, so true is encoded as the single byte 1.
        output.WriteRawTag(16);
        output.WriteBool(Reset);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (state_ != null) {
        // One tag byte plus ComputeMessageSize, which counts the length prefix and the nested
        // message's own CalculateSize.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(State);
      }
      if (Reset != false) {
        // One tag byte plus one byte for the value, since a bool varint always takes a single
        // byte.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(GenerateCombinationsRequest other) {
      if (other == null) {
        return;
      }
      // A present state in other is merged field by field into this one, creating an empty
      // Tier1State first if needed, rather than replacing the reference; a null state in other
      // leaves this one unchanged.
      if (other.state_ != null) {
        if (state_ == null) {
          State = new global::Belnoto.Model.V1.Tier1State();
        }
        State.MergeFrom(other.State);
      }
      // Merging can only move Reset from false to true; a false in other never clears a true here.
      if (other.Reset != false) {
        Reset = other.Reset;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Repeated occurrences of field 1 merge into the same Tier1State instead of the last
            // one replacing it, following protobuf rules for embedded messages.
            if (state_ == null) {
              State = new global::Belnoto.Model.V1.Tier1State();
            }
            input.ReadMessage(State);
            break;
          }
          case 16: {
            // Any nonzero varint reads as true.
            Reset = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
