/*
 * Two protocol buffer message classes hold the dimensions of I-section profiles as doubles:
 * ProfileIShape has five values for a symmetric section, and ProfileCustomI has six so the top and
 * bottom flanges can differ. Each class has a static MessageParser whose factory makes an empty
 * instance to read into. WriteTo and MergeFrom(CodedInputStream) only pass the message to the
 * stream, and the stream then calls back into InternalWriteTo or InternalMergeFrom. A value of 0.0
 * counts as absent, so writing, sizing, hashing and merging all skip it. Tags the class does not
 * recognise are kept in _unknownFields, so they survive a read followed by a write.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Model.V1 {
  #region Messages
  /// <summary>
  /// IShape I型鋼パラメータ
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ProfileIShape : pb::IMessage<ProfileIShape>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser serves every parse of ProfileIShape; its factory gives each parse a fresh,
    /// all-zero instance to merge the bytes into.
    /// </summary>
    private static readonly pb::MessageParser<ProfileIShape> _parser = new pb::MessageParser<ProfileIShape>(() => new ProfileIShape());
    /// <summary>
    /// Holds wire fields whose tags match no case in InternalMergeFrom. It stays null until the
    /// first such field arrives, so each use either checks for null or goes through an
    /// UnknownFieldSet helper.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ProfileIShape> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Finds this message by its position in ProfileReflection.Descriptor.MessageTypes, so the
      // index must follow the order of that list.
      get { return ProfileReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProfileIShape() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProfileIShape(ProfileIShape other) : this() {
      // The dimension fields are doubles and are copied by value, so later setter calls on the
      // copy leave the source unchanged.
      heightMm_ = other.heightMm_;
      widthMm_ = other.widthMm_;
      flangeThicknessMm_ = other.flangeThicknessMm_;
      webThicknessMm_ = other.webThicknessMm_;
      rootRadiusMm_ = other.rootRadiusMm_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProfileIShape Clone() {
      return new ProfileIShape(this);
    }

    /// <summary>Field number for the "height_mm" field.</summary>
    public const int HeightMmFieldNumber = 1;
    /// <summary>
    /// Starts at 0.0, which the wire format treats as unset, so a height of exactly zero looks the
    /// same as a missing field once serialized.
    /// </summary>
    private double heightMm_;
    /// <summary>
    /// 全高 [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double HeightMm {
      get { return heightMm_; }
      set {
        // The setter does no checking: negative, NaN or infinite values are stored and later
        // written, because only a comparison with 0.0 decides whether a field is emitted.
        heightMm_ = value;
      }
    }

    /// <summary>Field number for the "width_mm" field.</summary>
    public const int WidthMmFieldNumber = 2;
    private double widthMm_;
    /// <summary>
    /// 幅（フランジ幅） [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double WidthMm {
      get { return widthMm_; }
      set {
        widthMm_ = value;
      }
    }

    /// <summary>Field number for the "flange_thickness_mm" field.</summary>
    public const int FlangeThicknessMmFieldNumber = 3;
    private double flangeThicknessMm_;
    /// <summary>
    /// フランジ厚 [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double FlangeThicknessMm {
      get { return flangeThicknessMm_; }
      set {
        flangeThicknessMm_ = value;
      }
    }

    /// <summary>Field number for the "web_thickness_mm" field.</summary>
    public const int WebThicknessMmFieldNumber = 4;
    private double webThicknessMm_;
    /// <summary>
    /// ウェブ厚 [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double WebThicknessMm {
      get { return webThicknessMm_; }
      set {
        webThicknessMm_ = value;
      }
    }

    /// <summary>Field number for the "root_radius_mm" field.</summary>
    public const int RootRadiusMmFieldNumber = 5;
    private double rootRadiusMm_;
    /// <summary>
    /// フィレット（付け根RR） [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double RootRadiusMm {
      get { return rootRadiusMm_; }
      set {
        rootRadiusMm_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A null argument or an object of another type becomes null through the as cast, so the
      // typed overload returns false for it.
      return Equals(other as ProfileIShape);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ProfileIShape other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The comparison uses raw bit patterns instead of ==, so a NaN equals a NaN with the same
      // bits, and 0.0 and -0.0 count as different values.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(HeightMm, other.HeightMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(WidthMm, other.WidthMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(FlangeThicknessMm, other.FlangeThicknessMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(WebThicknessMm, other.WebThicknessMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(RootRadiusMm, other.RootRadiusMm)) return false;
      // Unknown fields take part in equality, so two messages with the same dimensions but
      // different unrecognised data are not equal; the static Equals call also treats two null
      // sets as equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // The hash starts at 1, and the bit hash of each non-zero field is XORed in. XOR ignores
      // order, so heights and widths swapped between two messages give the same hash. A -0.0
      // passes no != 0D test and adds nothing, which is allowed because unequal objects may share
      // a hash.
      if (HeightMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(HeightMm);
      if (WidthMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(WidthMm);
      if (FlangeThicknessMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(FlangeThicknessMm);
      if (WebThicknessMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(WebThicknessMm);
      if (RootRadiusMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(RootRadiusMm);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Returns the JSON diagnostic form, which the DebuggerDisplay attribute on the class also
      // shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // The stream calls InternalWriteTo below with a WriteContext that does the actual byte
      // writing.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is (field number << 3) | 1, where wire type 1 is a fixed 64-bit value: field 1
      // gives 9, field 2 gives 17, and so on up to field 5, which gives 41. A -0.0 fails this
      // test, so it is not written and reads back as 0.0.
      if (HeightMm != 0D) {
        output.WriteRawTag(9);
        output.WriteDouble(HeightMm);
      }
      if (WidthMm != 0D) {
        output.WriteRawTag(17);
        output.WriteDouble(WidthMm);
      }
      if (FlangeThicknessMm != 0D) {
        output.WriteRawTag(25);
        output.WriteDouble(FlangeThicknessMm);
      }
      if (WebThicknessMm != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(WebThicknessMm);
      }
      if (RootRadiusMm != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(RootRadiusMm);
      }
      // Unknown fields are written after the known ones, so a message that was read and then
      // written again keeps the data it did not recognise.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each field that is present costs one tag byte plus eight bytes of double. For example,
      // height 300 and width 150 with the rest zero give 2 × 9 = 18 bytes. This must match
      // InternalWriteTo exactly, because a nested message is written with this size as its length
      // prefix.
      int size = 0;
      if (HeightMm != 0D) {
        size += 1 + 8;
      }
      if (WidthMm != 0D) {
        size += 1 + 8;
      }
      if (FlangeThicknessMm != 0D) {
        size += 1 + 8;
      }
      if (WebThicknessMm != 0D) {
        size += 1 + 8;
      }
      if (RootRadiusMm != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ProfileIShape other) {
      // A null source is ignored, so the merge does nothing and does not throw.
      if (other == null) {
        return;
      }
      // Only non-zero values overwrite, so a merge can never reset a field to zero. For example,
      // this = (300, 150) merged with other = (0, 200) keeps height 300 and takes width 200.
      if (other.HeightMm != 0D) {
        HeightMm = other.HeightMm;
      }
      if (other.WidthMm != 0D) {
        WidthMm = other.WidthMm;
      }
      if (other.FlangeThicknessMm != 0D) {
        FlangeThicknessMm = other.FlangeThicknessMm;
      }
      if (other.WebThicknessMm != 0D) {
        WebThicknessMm = other.WebThicknessMm;
      }
      if (other.RootRadiusMm != 0D) {
        RootRadiusMm = other.RootRadiusMm;
      }
      // The source's unknown fields are added to this message's set, and a set is created if this
      // message has none yet.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Values already present stay unless the input carries that field; the stream calls
      // InternalMergeFrom to do the parsing.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-limited message, and
      // that ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag are the wire type, and 4 marks the end of a group; this only
      // happens when the message sits inside a group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          // Any tag not listed here is stored as an unknown field. This includes a known field
          // number sent with another wire type: field 1 as a varint has tag 8, not 9.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // If a field appears again, the later value overwrites the earlier one, so the last
          // occurrence in the input wins.
          case 9: {
            HeightMm = input.ReadDouble();
            break;
          }
          case 17: {
            WidthMm = input.ReadDouble();
            break;
          }
          case 25: {
            FlangeThicknessMm = input.ReadDouble();
            break;
          }
          case 33: {
            WebThicknessMm = input.ReadDouble();
            break;
          }
          case 41: {
            RootRadiusMm = input.ReadDouble();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// CustomI カスタムI形鋼パラメータ
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ProfileCustomI : pb::IMessage<ProfileCustomI>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The factory gives each parse of ProfileCustomI its own empty instance, in the same way as
    /// the ProfileIShape parser.
    /// </summary>
    private static readonly pb::MessageParser<ProfileCustomI> _parser = new pb::MessageParser<ProfileCustomI>(() => new ProfileCustomI());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ProfileCustomI> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Position 5 in the same descriptor list, right after ProfileIShape at 4; it has to follow
      // the order of ProfileReflection.
      get { return ProfileReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProfileCustomI() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProfileCustomI(ProfileCustomI other) : this() {
      // All six doubles are copied by value, and each top and bottom pair is copied separately
      // because the two flanges are independent.
      heightMm_ = other.heightMm_;
      topFlangeWidthMm_ = other.topFlangeWidthMm_;
      bottomFlangeWidthMm_ = other.bottomFlangeWidthMm_;
      topFlangeThicknessMm_ = other.topFlangeThicknessMm_;
      bottomFlangeThicknessMm_ = other.bottomFlangeThicknessMm_;
      webThicknessMm_ = other.webThicknessMm_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ProfileCustomI Clone() {
      return new ProfileCustomI(this);
    }

    /// <summary>Field number for the "height_mm" field.</summary>
    public const int HeightMmFieldNumber = 1;
    /// <summary>
    /// As with the other class, 0.0 is the unset default, so any dimension left at zero is dropped
    /// from the output.
    /// </summary>
    private double heightMm_;
    /// <summary>
    /// 全高 [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double HeightMm {
      get { return heightMm_; }
      set {
        heightMm_ = value;
      }
    }

    /// <summary>Field number for the "top_flange_width_mm" field.</summary>
    public const int TopFlangeWidthMmFieldNumber = 2;
    private double topFlangeWidthMm_;
    /// <summary>
    /// 上フランジ幅 [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double TopFlangeWidthMm {
      get { return topFlangeWidthMm_; }
      set {
        topFlangeWidthMm_ = value;
      }
    }

    /// <summary>Field number for the "bottom_flange_width_mm" field.</summary>
    public const int BottomFlangeWidthMmFieldNumber = 3;
    private double bottomFlangeWidthMm_;
    /// <summary>
    /// 下フランジ幅 [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double BottomFlangeWidthMm {
      get { return bottomFlangeWidthMm_; }
      set {
        bottomFlangeWidthMm_ = value;
      }
    }

    /// <summary>Field number for the "top_flange_thickness_mm" field.</summary>
    public const int TopFlangeThicknessMmFieldNumber = 4;
    private double topFlangeThicknessMm_;
    /// <summary>
    /// 上フランジ厚 [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double TopFlangeThicknessMm {
      get { return topFlangeThicknessMm_; }
      set {
        topFlangeThicknessMm_ = value;
      }
    }

    /// <summary>Field number for the "bottom_flange_thickness_mm" field.</summary>
    public const int BottomFlangeThicknessMmFieldNumber = 5;
    private double bottomFlangeThicknessMm_;
    /// <summary>
    /// 下フランジ厚 [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double BottomFlangeThicknessMm {
      get { return bottomFlangeThicknessMm_; }
      set {
        bottomFlangeThicknessMm_ = value;
      }
    }

    /// <summary>Field number for the "web_thickness_mm" field.</summary>
    public const int WebThicknessMmFieldNumber = 6;
    private double webThicknessMm_;
    /// <summary>
    /// ウェブ厚 [mm]
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double WebThicknessMm {
      get { return webThicknessMm_; }
      set {
        webThicknessMm_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ProfileCustomI);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ProfileCustomI other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The six fields are compared bit by bit in field-number order, and the first difference
      // returns false without checking the rest.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(HeightMm, other.HeightMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(TopFlangeWidthMm, other.TopFlangeWidthMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(BottomFlangeWidthMm, other.BottomFlangeWidthMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(TopFlangeThicknessMm, other.TopFlangeThicknessMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(BottomFlangeThicknessMm, other.BottomFlangeThicknessMm)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(WebThicknessMm, other.WebThicknessMm)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Zero fields are skipped as in the write path. Because XOR ignores order, swapping top and
      // bottom flange widths between two messages does not change the hash.
      if (HeightMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(HeightMm);
      if (TopFlangeWidthMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(TopFlangeWidthMm);
      if (BottomFlangeWidthMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(BottomFlangeWidthMm);
      if (TopFlangeThicknessMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(TopFlangeThicknessMm);
      if (BottomFlangeThicknessMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(BottomFlangeThicknessMm);
      if (WebThicknessMm != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(WebThicknessMm);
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
      // Tags follow the same formula as above; field 6, the web thickness, gives (6 << 3) | 1 =
      // 49.
      if (HeightMm != 0D) {
        output.WriteRawTag(9);
        output.WriteDouble(HeightMm);
      }
      if (TopFlangeWidthMm != 0D) {
        output.WriteRawTag(17);
        output.WriteDouble(TopFlangeWidthMm);
      }
      if (BottomFlangeWidthMm != 0D) {
        output.WriteRawTag(25);
        output.WriteDouble(BottomFlangeWidthMm);
      }
      if (TopFlangeThicknessMm != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(TopFlangeThicknessMm);
      }
      if (BottomFlangeThicknessMm != 0D) {
        output.WriteRawTag(41);
        output.WriteDouble(BottomFlangeThicknessMm);
      }
      if (WebThicknessMm != 0D) {
        output.WriteRawTag(49);
        output.WriteDouble(WebThicknessMm);
      }
      // Unrecognised fields go out last, after every known tag, just as in ProfileIShape.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // With all six fields non-zero, the size is 6 × 9 = 54 bytes plus any unknown fields. A
      // message whose fields are all zero has size 0.
      int size = 0;
      if (HeightMm != 0D) {
        size += 1 + 8;
      }
      if (TopFlangeWidthMm != 0D) {
        size += 1 + 8;
      }
      if (BottomFlangeWidthMm != 0D) {
        size += 1 + 8;
      }
      if (TopFlangeThicknessMm != 0D) {
        size += 1 + 8;
      }
      if (BottomFlangeThicknessMm != 0D) {
        size += 1 + 8;
      }
      if (WebThicknessMm != 0D) {
        size += 1 + 8;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ProfileCustomI other) {
      if (other == null) {
        return;
      }
      // Each of the six fields copies only when the source value is non-zero, so a partial message
      // can update some flange values and leave the others as they are.
      if (other.HeightMm != 0D) {
        HeightMm = other.HeightMm;
      }
      if (other.TopFlangeWidthMm != 0D) {
        TopFlangeWidthMm = other.TopFlangeWidthMm;
      }
      if (other.BottomFlangeWidthMm != 0D) {
        BottomFlangeWidthMm = other.BottomFlangeWidthMm;
      }
      if (other.TopFlangeThicknessMm != 0D) {
        TopFlangeThicknessMm = other.TopFlangeThicknessMm;
      }
      if (other.BottomFlangeThicknessMm != 0D) {
        BottomFlangeThicknessMm = other.BottomFlangeThicknessMm;
      }
      if (other.WebThicknessMm != 0D) {
        WebThicknessMm = other.WebThicknessMm;
      }
      // Unknown data from both messages is combined rather than replaced.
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
            // Unmatched tags, including known numbers with an unexpected wire type, are stored as
            // unknown fields and not read into a property.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 9: {
            HeightMm = input.ReadDouble();
            break;
          }
          case 17: {
            TopFlangeWidthMm = input.ReadDouble();
            break;
          }
          case 25: {
            BottomFlangeWidthMm = input.ReadDouble();
            break;
          }
          case 33: {
            TopFlangeThicknessMm = input.ReadDouble();
            break;
          }
          case 41: {
            BottomFlangeThicknessMm = input.ReadDouble();
            break;
          }
          // Tag 49 is the only one here beyond the ProfileIShape set, because this message has a
          // sixth field.
          case 49: {
            WebThicknessMm = input.ReadDouble();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
