#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using sppr = global::Belnoto.Model.V1;
namespace Belnoto.Model.V1 {

  /// <summary>
  /// * * † : Units are in inches, degrees and kips. 
  /// * They are implied and optional, and only required when retrieving results. 
  /// * 
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class Node : pb::IMessage<Node>, pb::IDeepCloneable<Node>, pb::IBufferMessage {
    private static readonly pb::MessageParser<Node> _parser = new pb::MessageParser<Node>(() => new Node());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Node> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The index is this message's position in the proto file; Node is the first message type and
      // LineMember the second.
      get { return global::Belnoto.Model.V1.ArchetypesReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// *
    /// Class for a node object.
    /// A node is a point in space where degrees of freedom may be defined.
    /// Lines are created between nodes that define the endpoints of the
    /// lines used in Superstructure Pro. When analyzed, the structure
    /// model, as defined by nodes and lines, is discretized into
    /// relatively small cable, beam or compression elements with
    /// interior nodes. These internal nodes are used in the development
    /// of the solution and final analysis output of the model. At the
    /// end of the analysis, the deflections, forces and stresses in the
    /// model are reported at the end point nodes of the lines and are
    /// interpolated to the interior of the lines.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Node() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Node(Node other) : this() {
      // Sub-messages are cloned, so changing the copy's id or position never changes the source
      // node.
      id_ = other.id_ != null ? other.id_.Clone() : null;
      position_ = other.position_ != null ? other.position_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Node Clone() {
      return new Node(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    private sppr::Uuid id_;
    /// <summary>
    /// *
    /// The Unique identifier of the node.
    /// Node references will be named data_id in results (ex: displacement.data_id).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::Uuid Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "position" field.</summary>
    public const int PositionFieldNumber = 2;
    private sppr::IntVec3 position_;
    /// <summary>
    /// *
    /// The 3-dimensional location of the node in space.
    /// By default, the bottom of each tower leg is assigned node 1 at the origin.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::IntVec3 Position {
      get { return position_; }
      set {
        position_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Node);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Node other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two nulls as equal and a null against a set value as unequal, so an
      // unset position differs from a position of all zeros.
      if (!object.Equals(Id, other.Id)) return false;
      if (!object.Equals(Position, other.Position)) return false;
      // Unknown fields take part in equality, so two nodes with the same id and position but
      // different extra data from the wire are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Unset sub-messages are skipped, so two nodes with no id or position hash alike and match
      // Equals.
      if (id_ != null) hash ^= Id.GetHashCode();
      if (position_ != null) hash ^= Position.GetHashCode();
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
      // Tag 10 is field 1, length-delimited: (1 << 3) | 2. An unset id writes nothing at all.
      if (id_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Id);
      }
      if (position_ != null) {
        // Tag 18 is field 2, length-delimited: (2 << 3) | 2.
        output.WriteRawTag(18);
        output.WriteMessage(Position);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (id_ != null) {
        // The 1 is the one-byte tag; ComputeMessageSize adds the length prefix and the body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Id);
      }
      if (position_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Position);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Node other) {
      if (other == null) {
        return;
      }
      // A set id in the other node is merged into the current id, so fields the other one leaves
      // unset keep their values.
      if (other.id_ != null) {
        if (id_ == null) {
          Id = new sppr::Uuid();
        }
        Id.MergeFrom(other.Id);
      }
      if (other.position_ != null) {
        if (position_ == null) {
          Position = new sppr::IntVec3();
        }
        Position.MergeFrom(other.Position);
      }
      // Unknown fields from both nodes are combined, so neither side's unrecognised data is lost.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or the end of the current length-delimited
      // message, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // A wire type of 4 is an end group marker; returning lets an enclosing group reader check
      // it.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unknown tags are kept so that writing the node back does not lose fields added by
            // other writers.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // An existing Uuid is read into rather than replaced, so a repeated id field on the
            // wire is merged into the first one.
            if (id_ == null) {
              Id = new sppr::Uuid();
            }
            input.ReadMessage(Id);
            break;
          }
          case 18: {
            // As with the id, a second position field merges into the first instead of replacing
            // it.
            if (position_ == null) {
              Position = new sppr::IntVec3();
            }
            input.ReadMessage(Position);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// *
  /// This class represents a line in Superstructure Pro, anything that has two
  /// endpoints is a line from the structure solver perspective.
  ///
  /// The line model is used for defining the physical characteristics and the
  /// topological connectivity of all the lines (beams, cables, struts, etc.) in
  /// a structure model.
  ///
  /// It is a significant part (along with Node, defined above) of the Structure
  /// API, which is essentially a syntactic interface to a structure model
  /// database which in turn describes all the structural properties of the
  /// model.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class LineMember : pb::IMessage<LineMember>, pb::IDeepCloneable<LineMember>, pb::IBufferMessage {
    private static readonly pb::MessageParser<LineMember> _parser = new pb::MessageParser<LineMember>(() => new LineMember());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<LineMember> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 must stay in step with the message order in the descriptor; moving this message in
      // the proto file changes it.
      get { return global::Belnoto.Model.V1.ArchetypesReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LineMember() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LineMember(LineMember other) : this() {
      id_ = other.id_ != null ? other.id_.Clone() : null;
      // The vertices list is cloned into a new RepeatedField, so adding to or removing from the
      // copy leaves the source untouched; the Uuid entries themselves are cloned too because they
      // are messages.
      vertices_ = other.vertices_.Clone();
      shape_ = other.shape_;
      section_ = other.section_ != null ? other.section_.Clone() : null;
      type_ = other.type_;
      localZ_ = other.localZ_ != null ? other.localZ_.Clone() : null;
      releasesA_ = other.releasesA_ != null ? other.releasesA_.Clone() : null;
      releasesB_ = other.releasesB_ != null ? other.releasesB_.Clone() : null;
      meshOverride_ = other.meshOverride_ != null ? other.meshOverride_.Clone() : null;
      offsetOverride_ = other.offsetOverride_ != null ? other.offsetOverride_.Clone() : null;
      // Enum and int fields are value types and are simply copied; the string is shared, which is
      // harmless because strings are immutable.
      referencePoint_ = other.referencePoint_;
      stabilityMember_ = other.stabilityMember_;
      slsSpanMode_ = other.slsSpanMode_;
      slsPrecamber_ = other.slsPrecamber_;
      name_ = other.name_;
      // Unknown fields are copied too, so a clone written back out keeps data from fields this
      // version does not define.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public LineMember Clone() {
      return new LineMember(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    private sppr::Uuid id_;
    /// <summary>
    /// *
    /// Unique identifier for the line
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::Uuid Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "vertices" field.</summary>
    public const int VerticesFieldNumber = 2;
    private static readonly pb::FieldCodec<sppr::Uuid> _repeated_vertices_codec
        = pb::FieldCodec.ForMessage(18, sppr::Uuid.Parser);
    private readonly pbc::RepeatedField<sppr::Uuid> vertices_ = new pbc::RepeatedField<sppr::Uuid>();
    /// <summary>
    /// *
    /// Ids of nodes defining the ends of the line
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<sppr::Uuid> Vertices {
      get { return vertices_; }
    }

    /// <summary>Field number for the "shape" field.</summary>
    public const int ShapeFieldNumber = 3;
    /// <summary>
    /// Unspecified is the default and is never written, so an unset shape and an explicit Unspecified
    /// are indistinguishable after a round trip.
    /// </summary>
    private sppr::LineMemberShape shape_ = sppr::LineMemberShape.Unspecified;
    /// <summary>
    /// *
    /// Third dimension interpretation.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::LineMemberShape Shape {
      get { return shape_; }
      set {
        shape_ = value;
      }
    }

    /// <summary>Field number for the "section" field.</summary>
    public const int SectionFieldNumber = 4;
    private sppr::Uuid section_;
    /// <summary>
    /// *
    /// Id of the line section knowledge record
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::Uuid Section {
      get { return section_; }
      set {
        section_ = value;
      }
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 6;
    /// <summary>
    /// Unspecified is the default, so a line with no type writes no tag 48 at all.
    /// </summary>
    private sppr::LineMemberType type_ = sppr::LineMemberType.Unspecified;
    /// <summary>
    /// *
    /// Castability of the line (cable or strut/beam).
    /// Supersedes isCable.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::LineMemberType Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    /// <summary>Field number for the "localZ" field.</summary>
    public const int LocalZFieldNumber = 7;
    private sppr::Vec3 localZ_;
    /// <summary>
    /// *
    /// Triad defining the section axis.
    /// After orientation is applied, the new orientation triad is represented in its (Snapshot) unit
    /// vector components.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::Vec3 LocalZ {
      get { return localZ_; }
      set {
        localZ_ = value;
      }
    }

    /// <summary>Field number for the "releasesA" field.</summary>
    public const int ReleasesAFieldNumber = 8;
    /// <summary>
    /// Null means unset; no tag 66 is written and merges leave the target's releases unchanged.
    /// </summary>
    private sppr::EndReleases releasesA_;
    /// <summary>
    /// *
    /// Free distance at end A (vertices[0])
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::EndReleases ReleasesA {
      get { return releasesA_; }
      set {
        releasesA_ = value;
      }
    }

    /// <summary>Field number for the "releasesB" field.</summary>
    public const int ReleasesBFieldNumber = 9;
    private sppr::EndReleases releasesB_;
    /// <summary>
    /// *
    /// Free distance at end B (vertices[1])
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::EndReleases ReleasesB {
      get { return releasesB_; }
      set {
        releasesB_ = value;
      }
    }

    /// <summary>Field number for the "meshOverride" field.</summary>
    public const int MeshOverrideFieldNumber = 10;
    private sppr::MeshParams meshOverride_;
    /// <summary>
    /// *
    /// Meshing modifiers for this line
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::MeshParams MeshOverride {
      get { return meshOverride_; }
      set {
        meshOverride_ = value;
      }
    }

    /// <summary>Field number for the "offsetOverride" field.</summary>
    public const int OffsetOverrideFieldNumber = 11;
    private sppr::LineSectionOffset offsetOverride_;
    /// <summary>
    /// *
    /// Custom eccentricity (still relative to section) for this line's centerline
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::LineSectionOffset OffsetOverride {
      get { return offsetOverride_; }
      set {
        offsetOverride_ = value;
      }
    }

    /// <summary>Field number for the "referencePoint" field.</summary>
    public const int ReferencePointFieldNumber = 12;
    private sppr::ReferencePoint referencePoint_ = sppr::ReferencePoint.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sppr::ReferencePoint ReferencePoint {
      get { return referencePoint_; }
      set {
        referencePoint_ = value;
      }
    }

    /// <summary>Field number for the "stabilityMember" field.</summary>
    public const int StabilityMemberFieldNumber = 13;
    private int stabilityMember_;
    /// <summary>
    /// *
    /// Stability member classification of line.
    /// A stability member is part of the stability support system of a tower
    /// (otherwise unstable without).
    /// markings: [X, XX, XXX] where more X denotes greater precedence.
    /// 0 - not a stability member, any non zero number denotes otherwise, lowest value has highest priority.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int StabilityMember {
      get { return stabilityMember_; }
      set {
        stabilityMember_ = value;
      }
    }

    /// <summary>Field number for the "slsSpanMode" field.</summary>
    public const int SlsSpanModeFieldNumber = 14;
    private int slsSpanMode_;
    /// <summary>
    /// *
    /// Span mode classification of line.
    /// 0 - not applicable
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int SlsSpanMode {
      get { return slsSpanMode_; }
      set {
        slsSpanMode_ = value;
      }
    }

    /// <summary>Field number for the "slsPrecamber" field.</summary>
    public const int SlsPrecamberFieldNumber = 15;
    private int slsPrecamber_;
    /// <summary>
    /// *
    /// Precamber classification of line
    /// 0 - not applicable
    /// 1 - Apply precamber pre-load factor (Superstructure Usage Guide, Spacer cable terminology in Appendix, section 4.24.2
    ///     Structure Line Models).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int SlsPrecamber {
      get { return slsPrecamber_; }
      set {
        slsPrecamber_ = value;
      }
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 16;
    private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name {
      get { return name_; }
      set {
        // Null is rejected because an unset string is represented by the empty string; the size,
        // hash and write code call Name.Length without a null check.
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as LineMember);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(LineMember other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Id, other.Id)) return false;
      // RepeatedField equality is order-sensitive, so the same two vertices in swapped order make
      // the lines unequal, which matches A and B being distinct ends.
      if(!vertices_.Equals(other.vertices_)) return false;
      if (Shape != other.Shape) return false;
      if (!object.Equals(Section, other.Section)) return false;
      if (Type != other.Type) return false;
      if (!object.Equals(LocalZ, other.LocalZ)) return false;
      if (!object.Equals(ReleasesA, other.ReleasesA)) return false;
      if (!object.Equals(ReleasesB, other.ReleasesB)) return false;
      if (!object.Equals(MeshOverride, other.MeshOverride)) return false;
      if (!object.Equals(OffsetOverride, other.OffsetOverride)) return false;
      if (ReferencePoint != other.ReferencePoint) return false;
      if (StabilityMember != other.StabilityMember) return false;
      if (SlsSpanMode != other.SlsSpanMode) return false;
      if (SlsPrecamber != other.SlsPrecamber) return false;
      if (Name != other.Name) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (id_ != null) hash ^= Id.GetHashCode();
      hash ^= vertices_.GetHashCode();
      // Default values are skipped so that a field left at its default and a field explicitly set
      // to that default hash the same, matching Equals, which compares values only.
      if (Shape != sppr::LineMemberShape.Unspecified) hash ^= Shape.GetHashCode();
      if (section_ != null) hash ^= Section.GetHashCode();
      if (Type != sppr::LineMemberType.Unspecified) hash ^= Type.GetHashCode();
      if (localZ_ != null) hash ^= LocalZ.GetHashCode();
      if (releasesA_ != null) hash ^= ReleasesA.GetHashCode();
      if (releasesB_ != null) hash ^= ReleasesB.GetHashCode();
      if (meshOverride_ != null) hash ^= MeshOverride.GetHashCode();
      if (offsetOverride_ != null) hash ^= OffsetOverride.GetHashCode();
      if (ReferencePoint != sppr::ReferencePoint.Unspecified) hash ^= ReferencePoint.GetHashCode();
      if (StabilityMember != 0) hash ^= StabilityMember.GetHashCode();
      if (SlsSpanMode != 0) hash ^= SlsSpanMode.GetHashCode();
      if (SlsPrecamber != 0) hash ^= SlsPrecamber.GetHashCode();
      if (Name.Length != 0) hash ^= Name.GetHashCode();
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
      if (id_ != null) {
        // Tag 10 is field 1 with wire type 2: (1 << 3) | 2. Each following tag is built the same
        // way from its field number.
        output.WriteRawTag(10);
        output.WriteMessage(Id);
      }
      // Each vertex is written with its own tag 18 and length prefix, and nothing is written when
      // the list is empty.
      vertices_.WriteTo(ref output, _repeated_vertices_codec);
      if (Shape != sppr::LineMemberShape.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Shape);
      }
      if (section_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Section);
      }
      if (Type != sppr::LineMemberType.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Type);
      }
      if (localZ_ != null) {
        output.WriteRawTag(58);
        output.WriteMessage(LocalZ);
      }
      if (releasesA_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(ReleasesA);
      }
      if (releasesB_ != null) {
        output.WriteRawTag(74);
        output.WriteMessage(ReleasesB);
      }
      if (meshOverride_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(MeshOverride);
      }
      if (offsetOverride_ != null) {
        output.WriteRawTag(90);
        output.WriteMessage(OffsetOverride);
      }
      // Unspecified is the default and is never written, so a reader cannot tell an explicit Unspecified
      // from an unset value. MergeFrom likewise never copies Unspecified over another value.
      if (ReferencePoint != sppr::ReferencePoint.Unspecified) {
        output.WriteRawTag(96);
        output.WriteEnum((int) ReferencePoint);
      }
      // Zero means not a stability member and is the proto default, so it is never written;
      // merging a line with zero keeps the target's existing classification.
      if (StabilityMember != 0) {
        output.WriteRawTag(104);
        // SInt32 uses zigzag encoding, so a negative classification costs as little space as a
        // positive one, for example -1 takes one byte where a plain int32 -1 would take ten.
        output.WriteSInt32(StabilityMember);
      }
      if (SlsSpanMode != 0) {
        output.WriteRawTag(112);
        output.WriteSInt32(SlsSpanMode);
      }
      if (SlsPrecamber != 0) {
        output.WriteRawTag(120);
        output.WriteSInt32(SlsPrecamber);
      }
      if (Name.Length != 0) {
        // These raw bytes are the varint encoding of tag 130 (field 16, length-delimited): the low
        // seven bits 0x02 with the continuation bit set give 130, then 1 carries the remaining
        // bit. Changing the field number means changing both bytes and the 2 added in
        // CalculateSize.
        output.WriteRawTag(130, 1);
        output.WriteString(Name);
      }
      // Unknown fields are written last, after the known fields, so data read from a newer writer
      // is passed through rather than dropped.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (id_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Id);
      }
      // Includes one tag byte per vertex plus each entry's length prefix and body; an empty list
      // adds 0.
      size += vertices_.CalculateSize(_repeated_vertices_codec);
      if (Shape != sppr::LineMemberShape.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Shape);
      }
      if (section_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Section);
      }
      if (Type != sppr::LineMemberType.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      if (localZ_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LocalZ);
      }
      if (releasesA_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReleasesA);
      }
      if (releasesB_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReleasesB);
      }
      if (meshOverride_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MeshOverride);
      }
      if (offsetOverride_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(OffsetOverride);
      }
      if (ReferencePoint != sppr::ReferencePoint.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ReferencePoint);
      }
      if (StabilityMember != 0) {
        size += 1 + pb::CodedOutputStream.ComputeSInt32Size(StabilityMember);
      }
      if (SlsSpanMode != 0) {
        size += 1 + pb::CodedOutputStream.ComputeSInt32Size(SlsSpanMode);
      }
      if (SlsPrecamber != 0) {
        size += 1 + pb::CodedOutputStream.ComputeSInt32Size(SlsPrecamber);
      }
      if (Name.Length != 0) {
        // The 2 here is the two-byte tag for field 16, matching the bytes written in
        // InternalWriteTo; every other field in this message has a one-byte tag, hence their 1.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(LineMember other) {
      if (other == null) {
        return;
      }
      // Sub-messages are merged field by field into any existing instance instead of being
      // replaced, so values the other message leaves unset keep their current contents.
      if (other.id_ != null) {
        if (id_ == null) {
          Id = new sppr::Uuid();
        }
        Id.MergeFrom(other.Id);
      }
      // Repeated vertices are appended rather than replaced, so merging two lines that both have
      // vertices gives four or more entries. Callers must clear Vertices first if they want the
      // other message's ends to win.
      vertices_.Add(other.vertices_);
      // Only non-default enum values overwrite, so a merge can never reset Shape back to
      // Unspecified.
      if (other.Shape != sppr::LineMemberShape.Unspecified) {
        Shape = other.Shape;
      }
      if (other.section_ != null) {
        if (section_ == null) {
          Section = new sppr::Uuid();
        }
        Section.MergeFrom(other.Section);
      }
      if (other.Type != sppr::LineMemberType.Unspecified) {
        Type = other.Type;
      }
      if (other.localZ_ != null) {
        if (localZ_ == null) {
          LocalZ = new sppr::Vec3();
        }
        LocalZ.MergeFrom(other.LocalZ);
      }
      if (other.releasesA_ != null) {
        if (releasesA_ == null) {
          ReleasesA = new sppr::EndReleases();
        }
        ReleasesA.MergeFrom(other.ReleasesA);
      }
      if (other.releasesB_ != null) {
        if (releasesB_ == null) {
          ReleasesB = new sppr::EndReleases();
        }
        ReleasesB.MergeFrom(other.ReleasesB);
      }
      if (other.meshOverride_ != null) {
        if (meshOverride_ == null) {
          MeshOverride = new sppr::MeshParams();
        }
        MeshOverride.MergeFrom(other.MeshOverride);
      }
      if (other.offsetOverride_ != null) {
        if (offsetOverride_ == null) {
          OffsetOverride = new sppr::LineSectionOffset();
        }
        OffsetOverride.MergeFrom(other.OffsetOverride);
      }
      if (other.ReferencePoint != sppr::ReferencePoint.Unspecified) {
        ReferencePoint = other.ReferencePoint;
      }
      // A zero in the other message cannot clear a nonzero classification here; only a nonzero
      // value overwrites.
      if (other.StabilityMember != 0) {
        StabilityMember = other.StabilityMember;
      }
      if (other.SlsSpanMode != 0) {
        SlsSpanMode = other.SlsSpanMode;
      }
      if (other.SlsPrecamber != 0) {
        SlsPrecamber = other.SlsPrecamber;
      }
      // An empty name never overwrites an existing one, because empty is the default and counts as
      // unset.
      if (other.Name.Length != 0) {
        Name = other.Name;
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
      // A wire type of 4 marks an end group; returning here hands control back to the caller
      // instead of treating it as a field.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unrecognised tags are kept rather than skipped, so they survive a read and rewrite.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 18: {
            // AddEntriesFrom appends, so a stream holding the vertices field in several places, or
            // parsed into a message that already has vertices, ends up with all of them in order.
            // Code that reads end A and end B from index 0 and 1 depends on that order.
            vertices_.AddEntriesFrom(ref input, _repeated_vertices_codec);
            break;
          }
          case 24: {
            // The raw integer is cast without a range check, so a value unknown to LineMemberShape
            // is kept as is and written back unchanged.
            shape_ = (sppr::LineMemberShape) input.ReadEnum();
            break;
          }
          case 34: {
            if (section_ == null) {
              Section = new sppr::Uuid();
            }
            input.ReadMessage(Section);
            break;
          }
          case 48: {
            type_ = (sppr::LineMemberType) input.ReadEnum();
            break;
          }
          case 58: {
            if (localZ_ == null) {
              LocalZ = new sppr::Vec3();
            }
            input.ReadMessage(LocalZ);
            break;
          }
          case 66: {
            if (releasesA_ == null) {
              ReleasesA = new sppr::EndReleases();
            }
            input.ReadMessage(ReleasesA);
            break;
          }
          case 74: {
            if (releasesB_ == null) {
              ReleasesB = new sppr::EndReleases();
            }
            input.ReadMessage(ReleasesB);
            break;
          }
          case 82: {
            if (meshOverride_ == null) {
              MeshOverride = new sppr::MeshParams();
            }
            input.ReadMessage(MeshOverride);
            break;
          }
          case 90: {
            if (offsetOverride_ == null) {
              OffsetOverride = new sppr::LineSectionOffset();
            }
            input.ReadMessage(OffsetOverride);
            break;
          }
          case 96: {
            // As with the other enums, an out-of-range number is stored as is and survives a round
            // trip.
            referencePoint_ = (sppr::ReferencePoint) input.ReadEnum();
            break;
          }
          case 104: {
            // The value is zigzag decoded, so small negative numbers stay short on the wire: 1
            // becomes 2, -1 becomes 1, -2 becomes 3.
            StabilityMember = input.ReadSInt32();
            break;
          }
          case 112: {
            SlsSpanMode = input.ReadSInt32();
            break;
          }
          case 120: {
            SlsPrecamber = input.ReadSInt32();
            break;
          }
          // Field 16 is the first field whose tag needs two varint bytes: (16 << 3) | 2 = 130,
          // written as the bytes 130, 1. ReadTag returns the decoded value, so the case label is
          // 130 even though the raw bytes differ.
          case 130: {
            Name = input.ReadString();
            break;
          }
          // The id case sits last in the switch but is matched by value, so field order on the
          // wire does not matter here.
          case 10: {
            if (id_ == null) {
              Id = new sppr::Uuid();
            }
            input.ReadMessage(Id);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
