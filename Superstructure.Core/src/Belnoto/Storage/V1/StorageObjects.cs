/*
 * Defines two Protocol Buffers message types for storage. TickObject holds a parent hash, a branch
 * id, a tick counter, an ordered list of Command messages, an author id, an intent label, an undo
 * flag and undo/redo references. Snapshot holds a tick hash, an optional Tier1State, a baseline
 * tick hash and a list of blob hashes. Each type is read through its static Parser, which builds
 * an empty instance and fills it in InternalMergeFrom, and written through WriteTo, which reaches
 * InternalWriteTo; CalculateSize must stay in step with that write path. Fields at their default
 * are skipped on write, and tags the parser does not know are kept so they survive a read and
 * rewrite.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Storage.V1 {
  #region Messages

  /// <summary>
  /// A record of one tick: its scalar and bytes fields are immutable values or strings, while
  /// Commands is a mutable list owned by the instance, so copies made with Clone get their own
  /// command list.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class TickObject : pb::IMessage<TickObject>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared by Parser; the factory gives each parse a fresh, all-default instance, so parsing
    /// never reuses state from an earlier message.
    /// </summary>
    private static readonly pb::MessageParser<TickObject> _parser = new pb::MessageParser<TickObject>(() => new TickObject());
    /// <summary>
    /// Holds every field whose tag InternalMergeFrom does not recognise; stays null until the first
    /// such field, and is written back out, compared and hashed along with the known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<TickObject> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the descriptor by position: index 0 of StorageReflection's message types belongs to
      // TickObject and Snapshot uses index 1, so the two indexes must follow the order of the
      // messages in the schema.
      get { return global::Belnoto.Storage.V1.StorageReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TickObject() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TickObject(TickObject other) : this() {
      // ByteString and string values are immutable, so the copy shares them; only the command list
      // and the unknown fields need cloning so that edits to either message do not reach the
      // other.
      parentHash_ = other.parentHash_;
      branchUuid_ = other.branchUuid_;
      tick_ = other.tick_;
      // RepeatedField.Clone also clones each Command message, giving a deep copy of the list.
      commands_ = other.commands_.Clone();
      authorId_ = other.authorId_;
      intentLabel_ = other.intentLabel_;
      isUndo_ = other.isUndo_;
      undoOf_ = other.undoOf_;
      redoOf_ = other.redoOf_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TickObject Clone() {
      return new TickObject(this);
    }

    /// <summary>Field number for the "parent_hash" field.</summary>
    public const int ParentHashFieldNumber = 1;
    /// <summary>
    /// Empty is the default and means the field is absent: it is neither written nor hashed, and
    /// MergeFrom will not copy it over an existing value.
    /// </summary>
    private pb::ByteString parentHash_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString ParentHash {
      get { return parentHash_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, so the field is never null; assign
        // ByteString.Empty to clear it.
        parentHash_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "branch_uuid" field.</summary>
    public const int BranchUuidFieldNumber = 2;
    private pb::ByteString branchUuid_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString BranchUuid {
      get { return branchUuid_; }
      set {
        branchUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "tick" field.</summary>
    public const int TickFieldNumber = 3;
    /// <summary>
    /// Zero is the default, so a tick of 0 is not written and reads back the same as an unset tick.
    /// </summary>
    private ulong tick_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong Tick {
      get { return tick_; }
      set {
        tick_ = value;
      }
    }

    /// <summary>Field number for the "commands" field.</summary>
    public const int CommandsFieldNumber = 4;
    /// <summary>
    /// Tag 34 is field 4 with wire type 2, (4 &lt;&lt; 3) | 2, the length-delimited form; the codec
    /// writes each Command with that tag and its own length prefix, and parses entries back with
    /// Command.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Belnoto.Model.V1.Command> _repeated_commands_codec
        = pb::FieldCodec.ForMessage(34, global::Belnoto.Model.V1.Command.Parser);
    /// <summary>
    /// Readonly and exposed only through the getter, so callers edit the list in place rather than
    /// replacing it; the order of entries is kept on write and on read.
    /// </summary>
    private readonly pbc::RepeatedField<global::Belnoto.Model.V1.Command> commands_ = new pbc::RepeatedField<global::Belnoto.Model.V1.Command>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Belnoto.Model.V1.Command> Commands {
      get { return commands_; }
    }

    /// <summary>Field number for the "author_id" field.</summary>
    public const int AuthorIdFieldNumber = 5;
    private pb::ByteString authorId_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString AuthorId {
      get { return authorId_; }
      set {
        authorId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "intent_label" field.</summary>
    public const int IntentLabelFieldNumber = 6;
    /// <summary>
    /// Empty string is the default; like the bytes fields it is skipped on write and cannot be
    /// cleared through MergeFrom.
    /// </summary>
    private string intentLabel_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string IntentLabel {
      get { return intentLabel_; }
      set {
        intentLabel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "is_undo" field.</summary>
    public const int IsUndoFieldNumber = 7;
    /// <summary>
    /// Only true is written; false is the default and leaves no trace in the encoding.
    /// </summary>
    private bool isUndo_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsUndo {
      get { return isUndo_; }
      set {
        isUndo_ = value;
      }
    }

    /// <summary>Field number for the "undo_of" field.</summary>
    public const int UndoOfFieldNumber = 8;
    private pb::ByteString undoOf_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString UndoOf {
      get { return undoOf_; }
      set {
        undoOf_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "redo_of" field.</summary>
    public const int RedoOfFieldNumber = 9;
    private pb::ByteString redoOf_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString RedoOf {
      get { return redoOf_; }
      set {
        redoOf_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast turns any argument that is not a TickObject into null, which the typed
      // overload answers with false.
      return Equals(other as TickObject);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(TickObject other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // ByteString's inequality operator compares contents, so two distinct instances holding the
      // same bytes count as equal.
      if (ParentHash != other.ParentHash) return false;
      if (BranchUuid != other.BranchUuid) return false;
      if (Tick != other.Tick) return false;
      // RepeatedField equality compares the count and each element in order, so the same commands
      // in a different order make the messages unequal.
      if(!commands_.Equals(other.commands_)) return false;
      if (AuthorId != other.AuthorId) return false;
      if (IntentLabel != other.IntentLabel) return false;
      if (IsUndo != other.IsUndo) return false;
      if (UndoOf != other.UndoOf) return false;
      if (RedoOf != other.RedoOf) return false;
      // Static object.Equals treats two null unknown-field sets as equal and calls the set's own
      // Equals otherwise.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field, so default fields leave the
      // hash unchanged and equal messages, having equal fields, get equal hashes.
      int hash = 1;
      if (ParentHash.Length != 0) hash ^= ParentHash.GetHashCode();
      if (BranchUuid.Length != 0) hash ^= BranchUuid.GetHashCode();
      if (Tick != 0UL) hash ^= Tick.GetHashCode();
      hash ^= commands_.GetHashCode();
      if (AuthorId.Length != 0) hash ^= AuthorId.GetHashCode();
      if (IntentLabel.Length != 0) hash ^= IntentLabel.GetHashCode();
      if (IsUndo != false) hash ^= IsUndo.GetHashCode();
      if (UndoOf.Length != 0) hash ^= UndoOf.GetHashCode();
      if (RedoOf.Length != 0) hash ^= RedoOf.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON text through the library's diagnostic formatter; bytes fields
      // appear as base64.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands the message to the stream, which calls InternalWriteTo below through IBufferMessage.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each field goes out as a one-byte tag, (field << 3) | wire type, then its value: tag 10 is
      // field 1 with length-delimited type 2, so ParentHash is written as 10, a varint length and
      // the raw bytes.
      if (ParentHash.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(ParentHash);
      }
      if (BranchUuid.Length != 0) {
        output.WriteRawTag(18);
        output.WriteBytes(BranchUuid);
      }
      // Tag 24 is field 3 with wire type 0, a plain varint; for a tick of 300 the bytes written
      // are 24, 172, 2.
      if (Tick != 0UL) {
        output.WriteRawTag(24);
        output.WriteUInt64(Tick);
      }
      // Writes nothing when the list is empty, otherwise one tag-34 record per command in list
      // order; it sits between fields 3 and 5 so the output follows field-number order.
      commands_.WriteTo(ref output, _repeated_commands_codec);
      if (AuthorId.Length != 0) {
        output.WriteRawTag(42);
        output.WriteBytes(AuthorId);
      }
      if (IntentLabel.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(IntentLabel);
      }
      // Tag 56 is field 7 as a varint, and true is written as the single byte 1.
      if (IsUndo != false) {
        output.WriteRawTag(56);
        output.WriteBool(IsUndo);
      }
      if (UndoOf.Length != 0) {
        output.WriteRawTag(66);
        output.WriteBytes(UndoOf);
      }
      if (RedoOf.Length != 0) {
        output.WriteRawTag(74);
        output.WriteBytes(RedoOf);
      }
      // Unknown fields go last, in the form they were read, so a message parsed and rewritten
      // keeps data from fields this class does not define.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must count exactly what InternalWriteTo emits, with the same default-value checks; the
      // leading 1 in each term is the one-byte tag, which holds because every field number here is
      // below 16.
      int size = 0;
      if (ParentHash.Length != 0) {
        // ComputeBytesSize adds the varint length prefix to the data length: a 32-byte hash takes
        // 1 + 1 + 32 = 34 bytes.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(ParentHash);
      }
      if (BranchUuid.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(BranchUuid);
      }
      if (Tick != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Tick);
      }
      size += commands_.CalculateSize(_repeated_commands_codec);
      if (AuthorId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(AuthorId);
      }
      if (IntentLabel.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IntentLabel);
      }
      if (IsUndo != false) {
        // One byte of tag plus one byte for the encoded true.
        size += 1 + 1;
      }
      if (UndoOf.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(UndoOf);
      }
      if (RedoOf.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(RedoOf);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(TickObject other) {
      // A null source is ignored rather than rejected.
      if (other == null) {
        return;
      }
      // Only non-default values from other overwrite this message, so merging can set a field but
      // never reset one to empty, zero or false.
      if (other.ParentHash.Length != 0) {
        ParentHash = other.ParentHash;
      }
      if (other.BranchUuid.Length != 0) {
        BranchUuid = other.BranchUuid;
      }
      if (other.Tick != 0UL) {
        Tick = other.Tick;
      }
      // Commands are appended after the existing ones, not replaced, matching how repeated fields
      // combine when two encodings are concatenated.
      commands_.Add(other.commands_);
      if (other.AuthorId.Length != 0) {
        AuthorId = other.AuthorId;
      }
      if (other.IntentLabel.Length != 0) {
        IntentLabel = other.IntentLabel;
      }
      if (other.IsUndo != false) {
        IsUndo = other.IsUndo;
      }
      if (other.UndoOf.Length != 0) {
        UndoOf = other.UndoOf;
      }
      if (other.RedoOf.Length != 0) {
        RedoOf = other.RedoOf;
      }
      // Combines both unknown-field sets; the result stays null when both are null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads from the stream through InternalMergeFrom; fields already set are overwritten or
      // appended to, so the instance is merged into rather than reset.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; fields may arrive in any
      // order and the same tag may repeat.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 marks the end of a group, so this message stops there and leaves the remaining
      // bytes to the caller.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag not listed below, including a known field number sent with an unexpected
            // wire type, is stored as an unknown field instead of failing the parse.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A repeated scalar tag overwrites the earlier value, so the last occurrence in the
            // input wins.
            ParentHash = input.ReadBytes();
            break;
          }
          case 18: {
            BranchUuid = input.ReadBytes();
            break;
          }
          case 24: {
            Tick = input.ReadUInt64();
            break;
          }
          case 34: {
            // Appends every Command found under this tag, so entries spread across several tag-34
            // records all end up in the list.
            commands_.AddEntriesFrom(ref input, _repeated_commands_codec);
            break;
          }
          case 42: {
            AuthorId = input.ReadBytes();
            break;
          }
          case 50: {
            // ReadString decodes the length-delimited bytes as UTF-8.
            IntentLabel = input.ReadString();
            break;
          }
          case 56: {
            IsUndo = input.ReadBool();
            break;
          }
          case 66: {
            UndoOf = input.ReadBytes();
            break;
          }
          case 74: {
            RedoOf = input.ReadBytes();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  ///* Snapshot — materializes a Tier1State at a specific tick_hash, or as a
  ///  delta from a baseline tick. The presence (or absence) of
  ///  baseline_tick_hash distinguishes the two shapes.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class Snapshot : pb::IMessage<Snapshot>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Snapshot follows the same read, write and copy paths as TickObject; what differs is the
    /// nested Tier1State, a message reference that may be null, and a repeated bytes list.
    /// </summary>
    private static readonly pb::MessageParser<Snapshot> _parser = new pb::MessageParser<Snapshot>(() => new Snapshot());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Snapshot> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 in StorageReflection's message types; TickObject holds index 0.
      get { return global::Belnoto.Storage.V1.StorageReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Snapshot() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Snapshot(Snapshot other) : this() {
      tickHash_ = other.tickHash_;
      // State is deep-cloned when present and stays null otherwise, so copies never share a
      // mutable Tier1State.
      state_ = other.state_ != null ? other.state_.Clone() : null;
      baselineTickHash_ = other.baselineTickHash_;
      // ByteString elements are immutable, so cloning the list gives an independent list whose
      // entries can be shared.
      referencedBlobHashes_ = other.referencedBlobHashes_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Snapshot Clone() {
      return new Snapshot(this);
    }

    /// <summary>Field number for the "tick_hash" field.</summary>
    public const int TickHashFieldNumber = 1;
    private pb::ByteString tickHash_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString TickHash {
      get { return tickHash_; }
      set {
        tickHash_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "state" field.</summary>
    public const int StateFieldNumber = 2;
    /// <summary>
    /// Null means no state; unlike the bytes fields its setter accepts null, and presence is tested
    /// with state_ != null throughout.
    /// </summary>
    private global::Belnoto.Model.V1.Tier1State state_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Tier1State State {
      get { return state_; }
      set {
        // Stores the given instance without copying, so later changes to that Tier1State show
        // through this snapshot.
        state_ = value;
      }
    }

    /// <summary>Field number for the "baseline_tick_hash" field.</summary>
    public const int BaselineTickHashFieldNumber = 3;
    /// <summary>
    /// Empty means no baseline; it is written only when it holds bytes.
    /// </summary>
    private pb::ByteString baselineTickHash_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString BaselineTickHash {
      get { return baselineTickHash_; }
      set {
        baselineTickHash_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "referenced_blob_hashes" field.</summary>
    public const int ReferencedBlobHashesFieldNumber = 4;
    /// <summary>
    /// Tag 34 is field 4, length-delimited; each hash is written as its own tag, length and bytes
    /// record.
    /// </summary>
    private static readonly pb::FieldCodec<pb::ByteString> _repeated_referencedBlobHashes_codec
        = pb::FieldCodec.ForBytes(34);
    private readonly pbc::RepeatedField<pb::ByteString> referencedBlobHashes_ = new pbc::RepeatedField<pb::ByteString>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<pb::ByteString> ReferencedBlobHashes {
      get { return referencedBlobHashes_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Snapshot);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Snapshot other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (TickHash != other.TickHash) return false;
      // object.Equals counts two null states as equal and one null state as unequal, then falls
      // back to Tier1State's own Equals.
      if (!object.Equals(State, other.State)) return false;
      if (BaselineTickHash != other.BaselineTickHash) return false;
      if(!referencedBlobHashes_.Equals(other.referencedBlobHashes_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (TickHash.Length != 0) hash ^= TickHash.GetHashCode();
      // Only a present state adds to the hash, in line with Equals treating two null states as
      // equal.
      if (state_ != null) hash ^= State.GetHashCode();
      if (BaselineTickHash.Length != 0) hash ^= BaselineTickHash.GetHashCode();
      hash ^= referencedBlobHashes_.GetHashCode();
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
      if (TickHash.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(TickHash);
      }
      // Tag 18 is field 2 with wire type 2: the nested state goes out as tag, length and its own
      // encoded fields, and an empty but non-null Tier1State is still written, as tag 18 and
      // length 0.
      if (state_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(State);
      }
      if (BaselineTickHash.Length != 0) {
        // Tag 26 is field 3, length-delimited.
        output.WriteRawTag(26);
        output.WriteBytes(BaselineTickHash);
      }
      // An empty list writes nothing; otherwise each hash follows in list order.
      referencedBlobHashes_.WriteTo(ref output, _repeated_referencedBlobHashes_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (TickHash.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(TickHash);
      }
      if (state_ != null) {
        // ComputeMessageSize covers the nested message's size plus its length prefix, matching the
        // write path above.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(State);
      }
      if (BaselineTickHash.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(BaselineTickHash);
      }
      size += referencedBlobHashes_.CalculateSize(_repeated_referencedBlobHashes_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Snapshot other) {
      if (other == null) {
        return;
      }
      if (other.TickHash.Length != 0) {
        TickHash = other.TickHash;
      }
      // The nested state is merged field by field into the existing one; a new Tier1State is made
      // first when this snapshot has none, so the two snapshots never share the instance.
      if (other.state_ != null) {
        if (state_ == null) {
          State = new global::Belnoto.Model.V1.Tier1State();
        }
        State.MergeFrom(other.State);
      }
      if (other.BaselineTickHash.Length != 0) {
        BaselineTickHash = other.BaselineTickHash;
      }
      // Blob hashes from other are appended, so duplicates are kept.
      referencedBlobHashes_.Add(other.referencedBlobHashes_);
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
            TickHash = input.ReadBytes();
            break;
          }
          case 18: {
            // A second tag-18 record merges into the state read so far instead of replacing it, as
            // for concatenated encodings.
            if (state_ == null) {
              State = new global::Belnoto.Model.V1.Tier1State();
            }
            input.ReadMessage(State);
            break;
          }
          case 26: {
            BaselineTickHash = input.ReadBytes();
            break;
          }
          case 34: {
            // Appends each hash, so all tag-34 records accumulate in input order.
            referencedBlobHashes_.AddEntriesFrom(ref input, _repeated_referencedBlobHashes_codec);
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
