/*
 * Defines two protocol buffer message classes for the Belnoto.Model.V1 commands. SetOverride
 * carries twelve fields: four Uuid messages, four enums from Override.Types, two doubles and two
 * EndReleases messages. RemoveOverride carries only an Id. Each class reads its wire form in
 * InternalMergeFrom, writes it in InternalWriteTo and sizes it in CalculateSize, and those three
 * must agree on tags and field order. Fields at their default (null, Unspecified or 0) are not
 * written, hashed or merged in. Unrecognized fields are kept in _unknownFields, so a
 * parse-then-write round trip keeps them.
 */
#pragma warning disable 1591, 0612, 3021, 8981, CS0419, CS1574
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Model.V1 {

  /// <summary>
  /// DebuggerDisplay makes the debugger show the diagnostic JSON from ToString instead of the type
  /// name.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class SetOverride : pb::IMessage<SetOverride>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One static parser is shared by every caller of Parser; its factory yields an empty
    /// SetOverride that parsing then fills through MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<SetOverride> _parser = new pb::MessageParser<SetOverride>(() => new SetOverride());
    /// <summary>
    /// Holds fields read with tags this class does not recognize. It stays null until the first
    /// such field arrives, so every use below either checks for null or passes it to
    /// UnknownFieldSet helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SetOverride> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Reads entry 108 of the message-type list in the CommandsReflection file descriptor, so
      // this index is tied to the message's position in that list. Reflection and the JSON
      // formatter take field names from this descriptor.
      get { return global::Belnoto.Model.V1.CommandsReflection.Descriptor.MessageTypes[108]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetOverride() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetOverride(SetOverride other) : this() {
      // The copy constructor deep-copies every message field with Clone, so the copy and the
      // source share no Uuid or EndReleases instance; enums and doubles are plain values.
      id_ = other.id_ != null ? other.id_.Clone() : null;
      scenario_ = other.scenario_ != null ? other.scenario_.Clone() : null;
      targetKind_ = other.targetKind_;
      target_ = other.target_ != null ? other.target_.Clone() : null;
      mode_ = other.mode_;
      value_ = other.value_;
      scale_ = other.scale_;
      field_ = other.field_;
      ref_ = other.ref_ != null ? other.ref_.Clone() : null;
      releasesA_ = other.releasesA_ != null ? other.releasesA_.Clone() : null;
      releasesB_ = other.releasesB_ != null ? other.releasesB_.Clone() : null;
      presence_ = other.presence_;
      // Unknown fields are cloned too, so writing the copy emits the same extra bytes as the
      // source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SetOverride Clone() {
      // Clone is the way to get an independent copy, because the property setters below store the
      // reference they are given.
      return new SetOverride(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// The setter stores the given reference as is, with no copy and no null check. A Uuid assigned
    /// here and later changed by the caller therefore changes this message too. Null means the
    /// field is absent and is skipped when writing.
    /// </summary>
    private global::Belnoto.Model.V1.Uuid id_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Uuid Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "scenario" field.</summary>
    public const int ScenarioFieldNumber = 2;
    private global::Belnoto.Model.V1.Uuid scenario_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Uuid Scenario {
      get { return scenario_; }
      set {
        scenario_ = value;
      }
    }

    /// <summary>Field number for the "target_kind" field.</summary>
    public const int TargetKindFieldNumber = 3;
    /// <summary>
    /// Enum fields start at Unspecified, which is treated as unset: it is not written, not hashed
    /// and not taken from another message during MergeFrom.
    /// </summary>
    private global::Belnoto.Model.V1.Override.Types.TargetKind targetKind_ = global::Belnoto.Model.V1.Override.Types.TargetKind.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Override.Types.TargetKind TargetKind {
      get { return targetKind_; }
      set {
        targetKind_ = value;
      }
    }

    /// <summary>Field number for the "target" field.</summary>
    public const int TargetFieldNumber = 4;
    /// <summary>
    /// Target follows the same rules as Id: the reference is stored directly, and null means
    /// absent.
    /// </summary>
    private global::Belnoto.Model.V1.Uuid target_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Uuid Target {
      get { return target_; }
      set {
        target_ = value;
      }
    }

    /// <summary>Field number for the "mode" field.</summary>
    public const int ModeFieldNumber = 5;
    private global::Belnoto.Model.V1.Override.Types.Mode mode_ = global::Belnoto.Model.V1.Override.Types.Mode.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Override.Types.Mode Mode {
      get { return mode_; }
      set {
        mode_ = value;
      }
    }

    /// <summary>Field number for the "value" field.</summary>
    public const int ValueFieldNumber = 6;
    /// <summary>
    /// Doubles default to 0, and 0 counts as unset, so a Value of exactly 0 never reaches the wire
    /// and a reader sees the same 0 default.
    /// </summary>
    private double value_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Value {
      get { return value_; }
      set {
        value_ = value;
      }
    }

    /// <summary>Field number for the "scale" field.</summary>
    public const int ScaleFieldNumber = 7;
    private double scale_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Scale {
      get { return scale_; }
      set {
        scale_ = value;
      }
    }

    /// <summary>Field number for the "field" field.</summary>
    public const int FieldFieldNumber = 8;
    private global::Belnoto.Model.V1.Override.Types.Field field_ = global::Belnoto.Model.V1.Override.Types.Field.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Override.Types.Field Field {
      get { return field_; }
      set {
        field_ = value;
      }
    }

    /// <summary>Field number for the "ref" field.</summary>
    public const int RefFieldNumber = 9;
    /// <summary>
    /// Ref is a third Uuid field, handled exactly like Id and Target in copy, merge and write.
    /// </summary>
    private global::Belnoto.Model.V1.Uuid ref_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Uuid Ref {
      get { return ref_; }
      set {
        ref_ = value;
      }
    }

    /// <summary>Field number for the "releases_a" field.</summary>
    public const int ReleasesAFieldNumber = 10;
    /// <summary>
    /// ReleasesA and ReleasesB share the EndReleases type but are separate fields, with tags 82 and
    /// 90, and each is copied, merged and compared on its own.
    /// </summary>
    private global::Belnoto.Model.V1.EndReleases releasesA_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.EndReleases ReleasesA {
      get { return releasesA_; }
      set {
        releasesA_ = value;
      }
    }

    /// <summary>Field number for the "releases_b" field.</summary>
    public const int ReleasesBFieldNumber = 11;
    private global::Belnoto.Model.V1.EndReleases releasesB_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.EndReleases ReleasesB {
      get { return releasesB_; }
      set {
        releasesB_ = value;
      }
    }

    /// <summary>Field number for the "presence" field.</summary>
    public const int PresenceFieldNumber = 12;
    private global::Belnoto.Model.V1.Override.Types.Presence presence_ = global::Belnoto.Model.V1.Override.Types.Presence.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Override.Types.Presence Presence {
      get { return presence_; }
      set {
        presence_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast turns any argument that is not a SetOverride into null, which the typed
      // overload then reports as unequal.
      return Equals(other as SetOverride);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SetOverride other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Message fields compare with object.Equals, so two null fields match, while a null field
      // and an empty instance do not.
      if (!object.Equals(Id, other.Id)) return false;
      if (!object.Equals(Scenario, other.Scenario)) return false;
      if (TargetKind != other.TargetKind) return false;
      if (!object.Equals(Target, other.Target)) return false;
      if (Mode != other.Mode) return false;
      // Doubles compare by bit pattern rather than with ==, so a NaN equals a NaN with the same
      // bits, and 0.0 differs from -0.0.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Value, other.Value)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Scale, other.Scale)) return false;
      if (Field != other.Field) return false;
      if (!object.Equals(Ref, other.Ref)) return false;
      if (!object.Equals(ReleasesA, other.ReleasesA)) return false;
      if (!object.Equals(ReleasesB, other.ReleasesB)) return false;
      if (Presence != other.Presence) return false;
      // Unknown fields count as well, so two messages with the same known fields but different
      // unrecognized bytes are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that is not at its default, matching Equals
      // so that equal messages give equal hashes.
      int hash = 1;
      if (id_ != null) hash ^= Id.GetHashCode();
      if (scenario_ != null) hash ^= Scenario.GetHashCode();
      if (TargetKind != global::Belnoto.Model.V1.Override.Types.TargetKind.Unspecified) hash ^= TargetKind.GetHashCode();
      if (target_ != null) hash ^= Target.GetHashCode();
      if (Mode != global::Belnoto.Model.V1.Override.Types.Mode.Unspecified) hash ^= Mode.GetHashCode();
      // Double hashes go through the same bitwise comparer that Equals uses, which keeps the two
      // consistent.
      if (Value != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Value);
      if (Scale != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Scale);
      if (Field != global::Belnoto.Model.V1.Override.Types.Field.Unspecified) hash ^= Field.GetHashCode();
      if (ref_ != null) hash ^= Ref.GetHashCode();
      if (releasesA_ != null) hash ^= ReleasesA.GetHashCode();
      if (releasesB_ != null) hash ^= ReleasesB.GetHashCode();
      if (Presence != global::Belnoto.Model.V1.Override.Types.Presence.Unspecified) hash ^= Presence.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Returns diagnostic JSON text from the protobuf JsonFormatter, meant for display rather
      // than for parsing back.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands this message to the stream, which writes it through InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field number, each preceded by a one-byte tag equal to
      // field number times 8 plus wire type. Id is field 1 with wire type 2 (length-delimited),
      // giving 1*8+2 = 10.
      if (id_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Id);
      }
      if (scenario_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Scenario);
      }
      if (TargetKind != global::Belnoto.Model.V1.Override.Types.TargetKind.Unspecified) {
        // Enums use wire type 0 (varint): field 3 gives 3*8+0 = 24, and the enum is written as its
        // int value.
        output.WriteRawTag(24);
        output.WriteEnum((int) TargetKind);
      }
      if (target_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Target);
      }
      if (Mode != global::Belnoto.Model.V1.Override.Types.Mode.Unspecified) {
        output.WriteRawTag(40);
        output.WriteEnum((int) Mode);
      }
      if (Value != 0D) {
        // Doubles use wire type 1 (fixed 64-bit): field 6 gives 6*8+1 = 49, and field 7 below
        // gives 57.
        output.WriteRawTag(49);
        output.WriteDouble(Value);
      }
      if (Scale != 0D) {
        output.WriteRawTag(57);
        output.WriteDouble(Scale);
      }
      if (Field != global::Belnoto.Model.V1.Override.Types.Field.Unspecified) {
        output.WriteRawTag(64);
        output.WriteEnum((int) Field);
      }
      if (ref_ != null) {
        output.WriteRawTag(74);
        output.WriteMessage(Ref);
      }
      if (releasesA_ != null) {
        // Field 10 as length-delimited gives 10*8+2 = 82, and field 11 below gives 90.
        output.WriteRawTag(82);
        output.WriteMessage(ReleasesA);
      }
      if (releasesB_ != null) {
        output.WriteRawTag(90);
        output.WriteMessage(ReleasesB);
      }
      if (Presence != global::Belnoto.Model.V1.Override.Types.Presence.Unspecified) {
        // Field 12 as a varint gives 12*8+0 = 96. All twelve field numbers are below 16, so every
        // tag in this method fits in one byte.
        output.WriteRawTag(96);
        output.WriteEnum((int) Presence);
      }
      // Unknown fields go last, after all known fields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must add up exactly what InternalWriteTo emits, field by field and under the same default
      // checks; the leading 1 in each step is the one-byte tag.
      int size = 0;
      if (id_ != null) {
        // ComputeMessageSize covers the length prefix plus the nested message bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Id);
      }
      if (scenario_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Scenario);
      }
      if (TargetKind != global::Belnoto.Model.V1.Override.Types.TargetKind.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) TargetKind);
      }
      if (target_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Target);
      }
      if (Mode != global::Belnoto.Model.V1.Override.Types.Mode.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Mode);
      }
      if (Value != 0D) {
        // A double is one tag byte plus eight fixed bytes, so a message with only Value set to 2.5
        // has a size of 1+8 = 9.
        size += 1 + 8;
      }
      if (Scale != 0D) {
        size += 1 + 8;
      }
      if (Field != global::Belnoto.Model.V1.Override.Types.Field.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Field);
      }
      if (ref_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Ref);
      }
      if (releasesA_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReleasesA);
      }
      if (releasesB_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReleasesB);
      }
      if (Presence != global::Belnoto.Model.V1.Override.Types.Presence.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Presence);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SetOverride other) {
      // Merging from null does nothing.
      if (other == null) {
        return;
      }
      // A message field is created locally if missing, and then other.Id is merged into it rather
      // than assigned. This message therefore never holds a reference to the other message's
      // instance.
      if (other.id_ != null) {
        if (id_ == null) {
          Id = new global::Belnoto.Model.V1.Uuid();
        }
        Id.MergeFrom(other.Id);
      }
      if (other.scenario_ != null) {
        if (scenario_ == null) {
          Scenario = new global::Belnoto.Model.V1.Uuid();
        }
        Scenario.MergeFrom(other.Scenario);
      }
      // Scalar fields are copied only when the other's value is not the default, so MergeFrom can
      // never reset a field to Unspecified or 0; to clear one, set it directly.
      if (other.TargetKind != global::Belnoto.Model.V1.Override.Types.TargetKind.Unspecified) {
        TargetKind = other.TargetKind;
      }
      if (other.target_ != null) {
        if (target_ == null) {
          Target = new global::Belnoto.Model.V1.Uuid();
        }
        Target.MergeFrom(other.Target);
      }
      if (other.Mode != global::Belnoto.Model.V1.Override.Types.Mode.Unspecified) {
        Mode = other.Mode;
      }
      if (other.Value != 0D) {
        Value = other.Value;
      }
      if (other.Scale != 0D) {
        Scale = other.Scale;
      }
      if (other.Field != global::Belnoto.Model.V1.Override.Types.Field.Unspecified) {
        Field = other.Field;
      }
      if (other.ref_ != null) {
        if (ref_ == null) {
          Ref = new global::Belnoto.Model.V1.Uuid();
        }
        Ref.MergeFrom(other.Ref);
      }
      if (other.releasesA_ != null) {
        if (releasesA_ == null) {
          ReleasesA = new global::Belnoto.Model.V1.EndReleases();
        }
        ReleasesA.MergeFrom(other.ReleasesA);
      }
      if (other.releasesB_ != null) {
        if (releasesB_ == null) {
          ReleasesB = new global::Belnoto.Model.V1.EndReleases();
        }
        ReleasesB.MergeFrom(other.ReleasesB);
      }
      if (other.Presence != global::Belnoto.Model.V1.Override.Types.Presence.Unspecified) {
        Presence = other.Presence;
      }
      // The unknown fields of both sides are combined by UnknownFieldSet.MergeFrom.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads from the stream through InternalMergeFrom below. Existing contents are merged into,
      // not cleared, so a plain parse needs a fresh instance.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // The low three bits of a tag are the wire type, and wire type 4 closes a group, so the
        // message ends at that point.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default: {
            // Any tag not matched below is stored as unknown rather than rejected, including a
            // known field number that arrives with a different wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          }
          case 10: {
            // If field 1 appears more than once, the later occurrence is merged into the same Uuid
            // instance instead of replacing it.
            if (id_ == null) {
              Id = new global::Belnoto.Model.V1.Uuid();
            }
            input.ReadMessage(Id);
            break;
          }
          case 18: {
            if (scenario_ == null) {
              Scenario = new global::Belnoto.Model.V1.Uuid();
            }
            input.ReadMessage(Scenario);
            break;
          }
          case 24: {
            // The int read is cast straight to the enum with no range check, so numbers the enum
            // does not name are kept as they are and written back unchanged.
            TargetKind = (global::Belnoto.Model.V1.Override.Types.TargetKind) input.ReadEnum();
            break;
          }
          case 34: {
            if (target_ == null) {
              Target = new global::Belnoto.Model.V1.Uuid();
            }
            input.ReadMessage(Target);
            break;
          }
          case 40: {
            Mode = (global::Belnoto.Model.V1.Override.Types.Mode) input.ReadEnum();
            break;
          }
          case 49: {
            // When a scalar tag repeats, the last value read wins.
            Value = input.ReadDouble();
            break;
          }
          case 57: {
            Scale = input.ReadDouble();
            break;
          }
          case 64: {
            Field = (global::Belnoto.Model.V1.Override.Types.Field) input.ReadEnum();
            break;
          }
          case 74: {
            if (ref_ == null) {
              Ref = new global::Belnoto.Model.V1.Uuid();
            }
            input.ReadMessage(Ref);
            break;
          }
          case 82: {
            // A repeated tag 82 merges into the existing ReleasesA, like the other message fields.
            if (releasesA_ == null) {
              ReleasesA = new global::Belnoto.Model.V1.EndReleases();
            }
            input.ReadMessage(ReleasesA);
            break;
          }
          case 90: {
            if (releasesB_ == null) {
              ReleasesB = new global::Belnoto.Model.V1.EndReleases();
            }
            input.ReadMessage(ReleasesB);
            break;
          }
          case 96: {
            Presence = (global::Belnoto.Model.V1.Override.Types.Presence) input.ReadEnum();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// RemoveOverride follows the same pattern as SetOverride but has only field 1, Id, a Uuid; every
  /// other tag ends up in _unknownFields.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class RemoveOverride : pb::IMessage<RemoveOverride>
      , pb::IBufferMessage
  {
    private static readonly pb::MessageParser<RemoveOverride> _parser = new pb::MessageParser<RemoveOverride>(() => new RemoveOverride());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RemoveOverride> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Entry 109 of the same descriptor list, the one right after SetOverride.
      get { return global::Belnoto.Model.V1.CommandsReflection.Descriptor.MessageTypes[109]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveOverride() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveOverride(RemoveOverride other) : this() {
      // Deep-copies Id with Clone and clones the unknown fields, so the copy shares no mutable
      // state with the source.
      id_ = other.id_ != null ? other.id_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveOverride Clone() {
      return new RemoveOverride(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// The setter keeps the reference as given. With Id null and no unknown fields, the message
    /// serializes to zero bytes.
    /// </summary>
    private global::Belnoto.Model.V1.Uuid id_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Belnoto.Model.V1.Uuid Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RemoveOverride);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RemoveOverride other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Two messages are equal when their Ids are equal under object.Equals (both null counts as
      // equal) and their unknown fields match.
      if (!object.Equals(Id, other.Id)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XORs Id's hash into a start value of 1 only when Id is set, so a message with no Id and no
      // unknown fields hashes to 1.
      int hash = 1;
      if (id_ != null) hash ^= Id.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Uses the same tag 10 as SetOverride's Id (field 1, wire type 2), followed by the
      // length-prefixed Uuid.
      if (id_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Id);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (id_ != null) {
        // For an Id whose encoding is n bytes with n below 128, this adds 1 tag byte, 1 length
        // byte and n.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Id);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RemoveOverride other) {
      if (other == null) {
        return;
      }
      // Merges other.Id into a local Uuid, creating one if needed, instead of sharing the other's
      // instance.
      if (other.id_ != null) {
        if (id_ == null) {
          Id = new global::Belnoto.Model.V1.Uuid();
        }
        Id.MergeFrom(other.Id);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default: {
            // Unrecognized tags are kept so that writing this message back reproduces them after
            // Id.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          }
          case 10: {
            // A repeated tag 10 merges into the existing Id rather than replacing it.
            if (id_ == null) {
              Id = new global::Belnoto.Model.V1.Uuid();
            }
            input.ReadMessage(Id);
            break;
          }
        }
      }
    }
  }

}

#endregion
