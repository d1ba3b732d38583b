/*
 * Defines two Protocol Buffers message classes that carry serviceability check results: one for a
 * member's deflection against a limit, and one for storey sway against a limit. Each result is
 * tagged with a criterion and a combination name. Each class keeps its values in private backing
 * fields behind properties and writes them in InternalWriteTo, and CalculateSize must count
 * exactly the bytes that method emits. Parsing runs through the static Parser or
 * MergeFrom(CodedInputStream) into InternalMergeFrom. Fields at their default (zero, false, empty
 * string, null message) are neither written nor merged. Unrecognized input is kept in
 * _unknownFields and takes part in writing, equality and hashing.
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
  /// Per-member deflection serviceability check: the deflection of a member
  /// against the limit computed for it, per combination.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ResultDeflectionCheck : pb::IMessage<ResultDeflectionCheck>
      , pb::IBufferMessage
      , pb::IMessage
  {
    /// <summary>
    /// Shared parser for this type; its factory creates an empty instance for each parse, which
    /// InternalMergeFrom then fills.
    /// </summary>
    private static readonly pb::MessageParser<ResultDeflectionCheck> _parser = new pb::MessageParser<ResultDeflectionCheck>(() => new ResultDeflectionCheck());
    /// <summary>
    /// Holds fields read from input that this class does not recognize, so they are written back
    /// out unchanged; it stays null until such a field is seen.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ResultDeflectionCheck> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Picks this message's descriptor by its position in the file-level descriptor's message
      // list, so the index has to match where this message sits in that list.
      get { return global::Belnoto.Sync.V1.SyncReflection.Descriptor.MessageTypes[59]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ResultDeflectionCheck() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ResultDeflectionCheck(ResultDeflectionCheck other) : this() {
      member_ = other.member_ != null ? other.member_.Clone() : null;
      surface_ = other.surface_;
      utilisation_ = other.utilisation_;
      criterion_ = other.criterion_;
      combination_ = other.combination_;
      position_ = other.position_;
      wM_ = other.wM_;
      limitM_ = other.limitM_;
      cantilever_ = other.cantilever_;
      // Unknown fields are cloned as well, so a copy writes out the same unrecognized data as the
      // source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ResultDeflectionCheck Clone() {
      return new ResultDeflectionCheck(this);
    }

    /// <summary>Field number for the "member" field.</summary>
    public const int MemberFieldNumber = 1;
    /// <summary>
    /// Null means the member field is absent; it is the only field in this class where unset and
    /// default can be told apart.
    /// </summary>
    private global::Belnoto.Model.V1.Uuid member_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Uuid Member {
      get { return member_; }
      set {
        member_ = value;
      }
    }

    /// <summary>Field number for the "surface" field.</summary>
    public const int SurfaceFieldNumber = 2;
    /// <summary>
    /// Like the other scalar fields, false counts as unset, so a false Surface is not written and
    /// MergeFrom never copies it over a true value.
    /// </summary>
    private bool surface_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Surface {
      get { return surface_; }
      set {
        surface_ = value;
      }
    }

    /// <summary>Field number for the "utilisation" field.</summary>
    public const int UtilisationFieldNumber = 3;
    private float utilisation_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Utilisation {
      get { return utilisation_; }
      set {
        utilisation_ = value;
      }
    }

    /// <summary>Field number for the "criterion" field.</summary>
    public const int CriterionFieldNumber = 4;
    /// <summary>
    /// Starts as an empty string so Criterion is never null; the setter passes through
    /// CheckNotNull, which throws ArgumentNullException on null.
    /// </summary>
    private string criterion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Criterion {
      get { return criterion_; }
      set {
        criterion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "combination" field.</summary>
    public const int CombinationFieldNumber = 5;
    private string combination_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Combination {
      get { return combination_; }
      set {
        combination_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "position" field.</summary>
    public const int PositionFieldNumber = 6;
    private float position_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Position {
      get { return position_; }
      set {
        position_ = value;
      }
    }

    /// <summary>Field number for the "w_m" field.</summary>
    public const int WMFieldNumber = 7;
    /// <summary>
    /// A value of exactly zero is treated as unset; negative zero also compares equal to 0F, so it
    /// is dropped on write and ignored by MergeFrom too.
    /// </summary>
    private float wM_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float WM {
      get { return wM_; }
      set {
        wM_ = value;
      }
    }

    /// <summary>Field number for the "limit_m" field.</summary>
    public const int LimitMFieldNumber = 8;
    private float limitM_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float LimitM {
      get { return limitM_; }
      set {
        limitM_ = value;
      }
    }

    /// <summary>Field number for the "cantilever" field.</summary>
    public const int CantileverFieldNumber = 9;
    private bool cantilever_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Cantilever {
      get { return cantilever_; }
      set {
        cantilever_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast yields null for an object of any other type, which the typed overload reports
      // as unequal.
      return Equals(other as ResultDeflectionCheck);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ResultDeflectionCheck other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals covers null references: two absent members are equal, while one absent and
      // one present are not.
      if (!object.Equals(Member, other.Member)) return false;
      if (Surface != other.Surface) return false;
      // Floats are compared by bit pattern rather than with ==, so a NaN equals an identical NaN
      // while 0 and negative zero are unequal.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Utilisation, other.Utilisation)) return false;
      if (Criterion != other.Criterion) return false;
      if (Combination != other.Combination) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Position, other.Position)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(WM, other.WM)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(LimitM, other.LimitM)) return false;
      if (Cantilever != other.Cantilever) return false;
      // Unknown fields count too, so two messages with identical known values but different
      // unrecognized data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only non-default fields. For example, a message with only Surface
      // true hashes to 1 ^ true.GetHashCode(), which is 1 ^ 1 = 0.
      int hash = 1;
      if (member_ != null) hash ^= Member.GetHashCode();
      if (Surface != false) hash ^= Surface.GetHashCode();
      if (Utilisation != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Utilisation);
      if (Criterion.Length != 0) hash ^= Criterion.GetHashCode();
      if (Combination.Length != 0) hash ^= Combination.GetHashCode();
      if (Position != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Position);
      if (WM != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(WM);
      if (LimitM != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(LimitM);
      if (Cantilever != false) hash ^= Cantilever.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces a JSON rendering for diagnostics; the DebuggerDisplay attribute on the class
      // shows this string in the debugger.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands the message to the buffer-based writer, which calls InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each field is preceded by its tag, which is the field number shifted left three bits OR'd
      // with the wire type. Member is field 1 with length-delimited type 2, giving (1 << 3) | 2 =
      // 10.
      if (member_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Member);
      }
      if (Surface != false) {
        // Surface is field 2 encoded as a varint (type 0), so its tag is (2 << 3) | 0 = 16.
        output.WriteRawTag(16);
        output.WriteBool(Surface);
      }
      if (Utilisation != 0F) {
        // Utilisation is field 3 as fixed 32-bit (type 5), giving (3 << 3) | 5 = 29; WriteFloat
        // then emits four bytes.
        output.WriteRawTag(29);
        output.WriteFloat(Utilisation);
      }
      if (Criterion.Length != 0) {
        // Criterion is field 4, length-delimited: (4 << 3) | 2 = 34; Combination follows as field
        // 5 with tag 42.
        output.WriteRawTag(34);
        output.WriteString(Criterion);
      }
      if (Combination.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Combination);
      }
      if (Position != 0F) {
        // Position, WM and LimitM are fields 6, 7 and 8 as fixed 32-bit, so their tags are 53, 61
        // and 69.
        output.WriteRawTag(53);
        output.WriteFloat(Position);
      }
      if (WM != 0F) {
        output.WriteRawTag(61);
        output.WriteFloat(WM);
      }
      if (LimitM != 0F) {
        output.WriteRawTag(69);
        output.WriteFloat(LimitM);
      }
      if (Cantilever != false) {
        // Cantilever is field 9 as a varint: (9 << 3) | 0 = 72.
        output.WriteRawTag(72);
        output.WriteBool(Cantilever);
      }
      if (_unknownFields != null) {
        // Unrecognized fields are written after the known ones, in the form they were read.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Has to count exactly the bytes InternalWriteTo produces. Every tag here fits in one byte
      // because field numbers up to 15 encode into a single tag byte.
      int size = 0;
      if (member_ != null) {
        // One tag byte plus ComputeMessageSize, which includes the Uuid's length prefix and its
        // own encoded size.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Member);
      }
      if (Surface != false) {
        // One tag byte plus one varint byte for the bool.
        size += 1 + 1;
      }
      if (Utilisation != 0F) {
        // One tag byte plus four fixed bytes. A message with only Utilisation and Position set is
        // therefore 5 + 5 = 10 bytes.
        size += 1 + 4;
      }
      if (Criterion.Length != 0) {
        // ComputeStringSize counts the UTF-8 byte length plus its varint length prefix. A
        // three-character ASCII criterion adds 1 + 1 + 3 = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Criterion);
      }
      if (Combination.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Combination);
      }
      if (Position != 0F) {
        size += 1 + 4;
      }
      if (WM != 0F) {
        size += 1 + 4;
      }
      if (LimitM != 0F) {
        size += 1 + 4;
      }
      if (Cantilever != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ResultDeflectionCheck other) {
      if (other == null) {
        return;
      }
      if (other.member_ != null) {
        // An existing Uuid is merged into rather than replaced; an empty one is created first if
        // this message has none.
        if (member_ == null) {
          Member = new global::Belnoto.Model.V1.Uuid();
        }
        Member.MergeFrom(other.Member);
      }
      if (other.Surface != false) {
        Surface = other.Surface;
      }
      if (other.Utilisation != 0F) {
        Utilisation = other.Utilisation;
      }
      if (other.Criterion.Length != 0) {
        Criterion = other.Criterion;
      }
      if (other.Combination.Length != 0) {
        Combination = other.Combination;
      }
      if (other.Position != 0F) {
        Position = other.Position;
      }
      if (other.WM != 0F) {
        WM = other.WM;
      }
      if (other.LimitM != 0F) {
        LimitM = other.LimitM;
      }
      if (other.Cantilever != false) {
        Cantilever = other.Cantilever;
      }
      // Unknown fields from both messages are combined rather than one set replacing the other.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Delegates to the buffer-based reader, which calls InternalMergeFrom below.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-limited message,
      // which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag not listed goes to _unknownFields instead of failing. This includes a known
            // field number arriving with an unexpected wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A member field seen again merges into the existing Uuid, while repeated scalar and
            // string fields simply let the last value win.
            if (member_ == null) {
              Member = new global::Belnoto.Model.V1.Uuid();
            }
            input.ReadMessage(Member);
            break;
          }
          case 16: {
            Surface = input.ReadBool();
            break;
          }
          case 29: {
            Utilisation = input.ReadFloat();
            break;
          }
          case 34: {
            Criterion = input.ReadString();
            break;
          }
          case 42: {
            Combination = input.ReadString();
            break;
          }
          case 53: {
            Position = input.ReadFloat();
            break;
          }
          case 61: {
            WM = input.ReadFloat();
            break;
          }
          case 69: {
            LimitM = input.ReadFloat();
            break;
          }
          case 72: {
            Cantilever = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Storey-sway serviceability check: storey drift over height against a design
  /// limit, per combination.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ResultSwayCheck : pb::IMessage<ResultSwayCheck>
      , pb::IBufferMessage
      , pb::IMessage
  {
    /// <summary>
    /// Shared parser for this type, used the same way as in ResultDeflectionCheck.
    /// </summary>
    private static readonly pb::MessageParser<ResultSwayCheck> _parser = new pb::MessageParser<ResultSwayCheck>(() => new ResultSwayCheck());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ResultSwayCheck> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Descriptor lookup by list position, the entry following ResultDeflectionCheck's.
      get { return global::Belnoto.Sync.V1.SyncReflection.Descriptor.MessageTypes[60]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ResultSwayCheck() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ResultSwayCheck(ResultSwayCheck other) : this() {
      utilisation_ = other.utilisation_;
      uM_ = other.uM_;
      heightM_ = other.heightM_;
      limitM_ = other.limitM_;
      criterion_ = other.criterion_;
      combination_ = other.combination_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ResultSwayCheck Clone() {
      return new ResultSwayCheck(this);
    }

    /// <summary>Field number for the "utilisation" field.</summary>
    public const int UtilisationFieldNumber = 1;
    /// <summary>
    /// Field numbers differ from ResultDeflectionCheck: Utilisation is field 1 here, not 3, so its
    /// tag differs even though the property name is the same.
    /// </summary>
    private float utilisation_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float Utilisation {
      get { return utilisation_; }
      set {
        utilisation_ = value;
      }
    }

    /// <summary>Field number for the "u_m" field.</summary>
    public const int UMFieldNumber = 2;
    private float uM_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float UM {
      get { return uM_; }
      set {
        uM_ = value;
      }
    }

    /// <summary>Field number for the "height_m" field.</summary>
    public const int HeightMFieldNumber = 3;
    private float heightM_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float HeightM {
      get { return heightM_; }
      set {
        heightM_ = value;
      }
    }

    /// <summary>Field number for the "limit_m" field.</summary>
    public const int LimitMFieldNumber = 4;
    private float limitM_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float LimitM {
      get { return limitM_; }
      set {
        limitM_ = value;
      }
    }

    /// <summary>Field number for the "criterion" field.</summary>
    public const int CriterionFieldNumber = 5;
    /// <summary>
    /// Empty by default and guarded against null by the setter, as in the other message.
    /// </summary>
    private string criterion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Criterion {
      get { return criterion_; }
      set {
        criterion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "combination" field.</summary>
    public const int CombinationFieldNumber = 6;
    private string combination_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Combination {
      get { return combination_; }
      set {
        combination_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ResultSwayCheck);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ResultSwayCheck other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The four floats use the same bitwise comparison as above, so NaN and negative zero follow
      // those rules here too.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(Utilisation, other.Utilisation)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(UM, other.UM)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(HeightM, other.HeightM)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(LimitM, other.LimitM)) return false;
      if (Criterion != other.Criterion) return false;
      if (Combination != other.Combination) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Only non-default fields enter the hash; a message with everything at default plus no
      // unknown fields hashes to 1.
      if (Utilisation != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(Utilisation);
      if (UM != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(UM);
      if (HeightM != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(HeightM);
      if (LimitM != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(LimitM);
      if (Criterion.Length != 0) hash ^= Criterion.GetHashCode();
      if (Combination.Length != 0) hash ^= Combination.GetHashCode();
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
      // Utilisation is field 1 as fixed 32-bit: (1 << 3) | 5 = 13; UM, HeightM and LimitM follow
      // as fields 2 to 4 with tags 21, 29 and 37.
      if (Utilisation != 0F) {
        output.WriteRawTag(13);
        output.WriteFloat(Utilisation);
      }
      if (UM != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(UM);
      }
      if (HeightM != 0F) {
        output.WriteRawTag(29);
        output.WriteFloat(HeightM);
      }
      if (LimitM != 0F) {
        output.WriteRawTag(37);
        output.WriteFloat(LimitM);
      }
      if (Criterion.Length != 0) {
        // Criterion and Combination are fields 5 and 6, length-delimited: (5 << 3) | 2 = 42 and (6
        // << 3) | 2 = 50.
        output.WriteRawTag(42);
        output.WriteString(Criterion);
      }
      if (Combination.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Combination);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each non-zero float adds 1 + 4 bytes. With all four floats set and both strings empty, the
      // size is 4 × 5 = 20 bytes.
      int size = 0;
      if (Utilisation != 0F) {
        size += 1 + 4;
      }
      if (UM != 0F) {
        size += 1 + 4;
      }
      if (HeightM != 0F) {
        size += 1 + 4;
      }
      if (LimitM != 0F) {
        size += 1 + 4;
      }
      if (Criterion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Criterion);
      }
      if (Combination.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Combination);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ResultSwayCheck other) {
      if (other == null) {
        return;
      }
      if (other.Utilisation != 0F) {
        Utilisation = other.Utilisation;
      }
      if (other.UM != 0F) {
        UM = other.UM;
      }
      if (other.HeightM != 0F) {
        HeightM = other.HeightM;
      }
      if (other.LimitM != 0F) {
        LimitM = other.LimitM;
      }
      if (other.Criterion.Length != 0) {
        Criterion = other.Criterion;
      }
      if (other.Combination.Length != 0) {
        Combination = other.Combination;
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
      // Reads until ReadTag reports the end of input or of the enclosing message.
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unlisted tags, including a listed field number with the wrong wire type, are kept as
            // unknown fields.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 13: {
            Utilisation = input.ReadFloat();
            break;
          }
          case 21: {
            UM = input.ReadFloat();
            break;
          }
          case 29: {
            // Tag 29 here is HeightM, while in ResultDeflectionCheck the same tag carries
            // Utilisation. Bytes parsed with the wrong message's parser would land in different
            // fields without error.
            HeightM = input.ReadFloat();
            break;
          }
          case 37: {
            LimitM = input.ReadFloat();
            break;
          }
          case 42: {
            Criterion = input.ReadString();
            break;
          }
          case 50: {
            Combination = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
