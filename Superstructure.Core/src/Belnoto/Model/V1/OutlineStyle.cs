/*
 * Defines three protobuf messages, each nested in the next: CornerTreatment holds one corner's
 * vertex, kind and size; OutlineStyle holds a shape and an ordered list of CornerTreatment
 * entries; Opening holds a list of IntVec3 outline points and an optional OutlineStyle. Each class
 * serialises through the Google.Protobuf buffer API. The public WriteTo and
 * MergeFrom(CodedInputStream) calls hand off to the explicit InternalWriteTo and InternalMergeFrom
 * methods. Writing and sizing recurse from Opening down to CornerTreatment. Scalar fields at their
 * default value are left off the wire, and unrecognised fields are kept so they can be written
 * back out.
 */
#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;

namespace Belnoto.Model.V1 {

  /// <summary>
  /// One corner entry with three scalar fields. A field left at zero or Unspecified is not written,
  /// so after a read it cannot be told apart from a field that was never set.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class CornerTreatment : pb::IMessage<CornerTreatment>
      , pb::IBufferMessage
  {
    /// <summary>
    /// A single parser is shared by all callers; its factory builds a fresh empty CornerTreatment
    /// for each parse, which the read path then fills.
    /// </summary>
    private static readonly pb::MessageParser<CornerTreatment> _parser = new pb::MessageParser<CornerTreatment>(() => new CornerTreatment());
    /// <summary>
    /// Holds fields whose tags InternalMergeFrom does not recognise. It stays null until such a
    /// field is read or merged in, and it is written after the known fields so the unrecognised
    /// data survives a round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<CornerTreatment> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::Reflection.MessageDescriptor Descriptor {
      // The index 2 ties this class to the third message type in the ArchetypesReflection
      // descriptor. If that index and the descriptor order disagree, reflection and JSON
      // formatting would describe the wrong message.
      get { return global::Belnoto.Model.V1.ArchetypesReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CornerTreatment() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CornerTreatment(CornerTreatment other) : this() {
      // All three fields are value types, so plain assignment copies them; only the unknown-field
      // set goes through Clone, so the copy does not share it.
      vertex_ = other.vertex_;
      kind_ = other.kind_;
      size_ = other.size_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public CornerTreatment Clone() {
      return new CornerTreatment(this);
    }

    /// <summary>Field number for the "vertex" field.</summary>
    public const int VertexFieldNumber = 1;
    private uint vertex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public uint Vertex {
      get { return vertex_; }
      set {
        vertex_ = value;
      }
    }

    /// <summary>Field number for the "kind" field.</summary>
    public const int KindFieldNumber = 2;
    /// <summary>
    /// Unspecified is the default and counts as "unset" in every check below: hashing, writing,
    /// sizing and merging.
    /// </summary>
    private global::Belnoto.Model.V1.CornerKind kind_ = global::Belnoto.Model.V1.CornerKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Belnoto.Model.V1.CornerKind Kind {
      get { return kind_; }
      set {
        kind_ = value;
      }
    }

    /// <summary>Field number for the "size" field.</summary>
    public const int SizeFieldNumber = 3;
    private int size_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Size {
      get { return size_; }
      set {
        size_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CornerTreatment);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(CornerTreatment other) {
      // A null argument gives false and the same reference gives true. Otherwise each field is
      // compared, then the unknown fields, so two messages that differ only in unrecognised data
      // are unequal.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Vertex != other.Vertex) return false;
      if (Kind != other.Kind) return false;
      if (Size != other.Size) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field. Skipping defaults gives two
      // equal messages the same hash whether a field is zero or was never touched.
      int hash = 1;
      if (Vertex != 0) hash ^= Vertex.GetHashCode();
      if (Kind != global::Belnoto.Model.V1.CornerKind.Unspecified) hash ^= Kind.GetHashCode();
      if (Size != 0) hash ^= Size.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below through IBufferMessage, so both
      // entry points produce the same bytes.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag byte is the field number shifted left three bits, OR the wire type: 8 is field 1
      // as a varint, 16 is field 2 and 24 is field 3. Fields go out in number order, and only when
      // they are non-default.
      if (Vertex != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(Vertex);
      }
      if (Kind != global::Belnoto.Model.V1.CornerKind.Unspecified) {
        output.WriteRawTag(16);
        // The enum is written as its integer value, so a numeric value with no named member still
        // round-trips.
        output.WriteEnum((int) Kind);
      }
      if (Size != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(Size);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Must match InternalWriteTo field for field: one byte per tag plus the varint length of the
      // value. For example, Vertex 5 gives 1+1 = 2, and Size -1 gives 1+10 = 11 because a negative
      // int32 is a ten-byte varint, for a total of 13.
      int size = 0;
      if (Vertex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Vertex);
      }
      if (Kind != global::Belnoto.Model.V1.CornerKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Kind);
      }
      if (Size != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Size);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(CornerTreatment other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite. A merge therefore cannot reset a field to zero or
      // Unspecified; the setter must be used for that.
      if (other.Vertex != 0) {
        Vertex = other.Vertex;
      }
      if (other.Kind != global::Belnoto.Model.V1.CornerKind.Unspecified) {
        Kind = other.Kind;
      }
      if (other.Size != 0) {
        Size = other.Size;
      }
      // Unknown fields from the other message are added to this message's set, which is created if
      // it was null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage drives InternalMergeFrom. Reading into an instance that already holds data
      // merges into it instead of clearing it first.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the current message or input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 closes a group. Returning here leaves that tag for whatever reader opened
        // the group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Any tag not matched below goes into the unknown fields instead of being dropped.
            // This includes a known field number sent with a different wire type, since each case
            // matches the whole tag.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            Vertex = input.ReadUInt32();
            break;
          }
          case 16: {
            // ReadEnum returns an int, and the cast accepts values that have no named CornerKind
            // member.
            Kind = (global::Belnoto.Model.V1.CornerKind) input.ReadEnum();
            break;
          }
          case 24: {
            // If the field appears more than once, each read overwrites the last, so the final
            // value in the stream wins.
            Size = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Outline shape plus an ordered list of corner entries. Each entry is encoded as a nested,
  /// length-delimited CornerTreatment under field 2.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class OutlineStyle : pb::IMessage<OutlineStyle>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<OutlineStyle> _parser = new pb::MessageParser<OutlineStyle>(() => new OutlineStyle());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<OutlineStyle> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::Reflection.MessageDescriptor Descriptor {
      // Index 3 must match this message's position in the ArchetypesReflection descriptor, just as
      // index 2 does for CornerTreatment.
      get { return global::Belnoto.Model.V1.ArchetypesReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public OutlineStyle() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public OutlineStyle(OutlineStyle other) : this() {
      shape_ = other.shape_;
      // Clone gives the copy its own RepeatedField, so adding or removing corners on one instance
      // leaves the other's list unchanged.
      corners_ = other.corners_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public OutlineStyle Clone() {
      return new OutlineStyle(this);
    }

    /// <summary>Field number for the "shape" field.</summary>
    public const int ShapeFieldNumber = 1;
    private global::Belnoto.Model.V1.OutlineShape shape_ = global::Belnoto.Model.V1.OutlineShape.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Belnoto.Model.V1.OutlineShape Shape {
      get { return shape_; }
      set {
        shape_ = value;
      }
    }

    /// <summary>Field number for the "corners" field.</summary>
    public const int CornersFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with wire type 2 (length-delimited). The writing, sizing and reading of
    /// corners all use this one codec, so the three agree, and elements are parsed with
    /// CornerTreatment.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Belnoto.Model.V1.CornerTreatment> _repeated_corners_codec
        = pb::FieldCodec.ForMessage(18, global::Belnoto.Model.V1.CornerTreatment.Parser);
    /// <summary>
    /// Readonly and never null. Corners returns the list itself, so callers change the contents in
    /// place rather than assigning a new list.
    /// </summary>
    private readonly pbc::RepeatedField<global::Belnoto.Model.V1.CornerTreatment> corners_ = new pbc::RepeatedField<global::Belnoto.Model.V1.CornerTreatment>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Belnoto.Model.V1.CornerTreatment> Corners {
      get { return corners_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as OutlineStyle);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(OutlineStyle other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Shape != other.Shape) return false;
      // Lists are equal only with the same count and equal elements in the same order.
      if(!corners_.Equals(other.corners_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (Shape != global::Belnoto.Model.V1.OutlineShape.Unspecified) hash ^= Shape.GetHashCode();
      // The list's hash is always included, even when it is empty, unlike the default-skipped
      // Shape.
      hash ^= corners_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Shape != global::Belnoto.Model.V1.OutlineShape.Unspecified) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Shape);
      }
      // Each corner is written as tag 18, a length, then that corner's own bytes; an empty list
      // writes nothing.
      corners_.WriteTo(ref output, _repeated_corners_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Shape != global::Belnoto.Model.V1.OutlineShape.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Shape);
      }
      // Adds the tag, length prefix and body size of each corner, matching what the codec writes.
      size += corners_.CalculateSize(_repeated_corners_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(OutlineStyle other) {
      if (other == null) {
        return;
      }
      if (other.Shape != global::Belnoto.Model.V1.OutlineShape.Unspecified) {
        Shape = other.Shape;
      }
      // Appends the other message's corners after this one's without removing duplicates, so
      // merging the same source twice doubles the list.
      corners_.Add(other.corners_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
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
          case 8: {
            Shape = (global::Belnoto.Model.V1.OutlineShape) input.ReadEnum();
            break;
          }
          case 18: {
            // Each occurrence of tag 18 adds one element at the end. Corners scattered through the
            // stream are collected in the order they arrive.
            corners_.AddEntriesFrom(ref input, _repeated_corners_codec);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// An opening described by an ordered list of IntVec3 outline points (field 1) and an optional
  /// OutlineStyle (field 2). A null OutlineStyle means the style is absent.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class Opening : pb::IMessage<Opening>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<Opening> _parser = new pb::MessageParser<Opening>(() => new Opening());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<Opening> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::Reflection.MessageDescriptor Descriptor {
      // Index 4 must match this message's position in the ArchetypesReflection descriptor.
      get { return global::Belnoto.Model.V1.ArchetypesReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pb::Reflection.MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public Opening() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public Opening(Opening other) : this() {
      outline_ = other.outline_.Clone();
      // A null style stays null in the copy; otherwise the copy gets its own OutlineStyle through
      // Clone, so later changes to one style do not show in the other.
      outlineStyle_ = other.outlineStyle_ != null ? other.outlineStyle_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public Opening Clone() {
      return new Opening(this);
    }

    /// <summary>Field number for the "outline" field.</summary>
    public const int OutlineFieldNumber = 1;
    private static readonly pb::FieldCodec<global::Belnoto.Model.V1.IntVec3> _repeated_outline_codec
        = pb::FieldCodec.ForMessage(10, global::Belnoto.Model.V1.IntVec3.Parser);
    private readonly pbc::RepeatedField<global::Belnoto.Model.V1.IntVec3> outline_ = new pbc::RepeatedField<global::Belnoto.Model.V1.IntVec3>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Belnoto.Model.V1.IntVec3> Outline {
      get { return outline_; }
    }

    /// <summary>Field number for the "outline_style" field.</summary>
    public const int OutlineStyleFieldNumber = 2;
    /// <summary>
    /// This message-typed field tracks presence through null. Unlike the scalars above, an empty
    /// style and a missing style are different states.
    /// </summary>
    private global::Belnoto.Model.V1.OutlineStyle outlineStyle_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Belnoto.Model.V1.OutlineStyle OutlineStyle {
      get { return outlineStyle_; }
      set {
        outlineStyle_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Opening);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(Opening other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!outline_.Equals(other.outline_)) return false;
      // object.Equals treats two nulls as equal. A null style and an empty, non-null style compare
      // unequal.
      if (!object.Equals(OutlineStyle, other.OutlineStyle)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= outline_.GetHashCode();
      // A null style adds nothing to the hash; a present style adds its own hash even if it is
      // empty.
      if (outlineStyle_ != null) hash ^= OutlineStyle.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Outline points are written first, as tag 10 plus a length-delimited IntVec3 each, then the
      // style, keeping field-number order.
      outline_.WriteTo(ref output, _repeated_outline_codec);
      if (outlineStyle_ != null) {
        // The style is written whenever it is non-null, even if it is empty (tag 18 then length
        // 0), so its presence survives a round trip.
        output.WriteRawTag(18);
        output.WriteMessage(OutlineStyle);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += outline_.CalculateSize(_repeated_outline_codec);
      if (outlineStyle_ != null) {
        // One byte for the tag plus ComputeMessageSize, which counts the length prefix and the
        // body. For example, an empty OutlineStyle costs 1 + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OutlineStyle);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(Opening other) {
      if (other == null) {
        return;
      }
      // Outline points from the other message are appended after this one's.
      outline_.Add(other.outline_);
      // The style merges field by field rather than being replaced. It is created here if missing,
      // then OutlineStyle.MergeFrom overwrites Shape when the other shape is non-default and
      // appends the other corners.
      if (other.outlineStyle_ != null) {
        if (outlineStyle_ == null) {
          OutlineStyle = new global::Belnoto.Model.V1.OutlineStyle();
        }
        OutlineStyle.MergeFrom(other.OutlineStyle);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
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
            outline_.AddEntriesFrom(ref input, _repeated_outline_codec);
            break;
          }
          case 18: {
            // A second occurrence of field 2 merges into the style already read rather than
            // replacing it.
            if (outlineStyle_ == null) {
              OutlineStyle = new global::Belnoto.Model.V1.OutlineStyle();
            }
            // ReadMessage reads the length prefix, limits parsing to that many bytes, then fills
            // OutlineStyle through its own InternalMergeFrom.
            input.ReadMessage(OutlineStyle);
            break;
          }
        }
      }
    }

  }

}

#endregion
