/*
 * Holds one override record as a protobuf message and converts it to and from the protobuf binary
 * wire format. The record has four Uuid references, four enum selectors (target kind, mode, field,
 * presence), two doubles and two EndReleases submessages. Writing goes from WriteTo into
 * InternalWriteTo, and CalculateSize must predict the same byte count field by field; reading goes
 * from MergeFrom(CodedInputStream) into InternalMergeFrom, which consumes tags until input ends.
 * Fields at their default (null, zero or Unspecified) are not written, hashed or merged, so on the
 * wire a default value and an unset one look the same. Tags the code does not recognize are kept
 * in _unknownFields and written back out, so a parse-then-write round trip keeps them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Belnoto.Model.V1 {

  #region Messages

  [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
  public sealed class Override: pb::IMessage<Override>
      , pb::IBufferMessage
  {
      /// <summary>
      /// The factory creates an empty Override for each parse, and the parser then fills it through
      /// InternalMergeFrom.
      /// </summary>
      private static readonly pb::MessageParser<Override> _parser = new pb::MessageParser<Override>(() => new Override());
      /// <summary>
      /// Stays null until an unknown tag is parsed or merged in. Equals, GetHashCode, CalculateSize
      /// and InternalWriteTo each check it or pass it along before use.
      /// </summary>
      private pb::UnknownFieldSet _unknownFields;

      public static pb::MessageParser<Override> Parser { get { return _parser; } }

      public static pbr::MessageDescriptor Descriptor {
          // Looks up the descriptor by position 49 in the message list of ArchetypesReflection.
          // The index must stay in step with the order of messages registered there, or reflection
          // and JSON formatting would describe the wrong message.
          get { return global::Belnoto.Model.V1.ArchetypesReflection.Descriptor.MessageTypes[49]; }
      }

      pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
      }

      public Override() {
      }

      /// <summary>
      /// Makes a deep copy: submessages are cloned, so changing the copy's Id, Target or ReleasesA
      /// leaves the source untouched, while enums and doubles are value types and are copied
      /// directly.
      /// </summary>
      public Override(Override other) : this() {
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
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
      }

      public Override Clone() {
          return new Override(this);
      }

      /// <summary>Field number for the "id" field.</summary>
      public const int IdFieldNumber = 1;
      /// <summary>
      /// A null reference means the id is unset; the setter accepts null without checks, and null
      /// fields are skipped on write and in the hash.
      /// </summary>
      private global::Belnoto.Model.V1.Uuid id_;
      public global::Belnoto.Model.V1.Uuid Id {
          get { return id_; }
          set {
              id_ = value;
          }
      }

      /// <summary>Field number for the "scenario" field.</summary>
      public const int ScenarioFieldNumber = 2;
      private global::Belnoto.Model.V1.Uuid scenario_;
      public global::Belnoto.Model.V1.Uuid Scenario {
          get { return scenario_; }
          set {
              scenario_ = value;
          }
      }

      /// <summary>Field number for the "target_kind" field.</summary>
      public const int TargetKindFieldNumber = 3;
      /// <summary>
      /// Starts at Unspecified (0). Because the writer skips 0, Unspecified is never sent, and a
      /// reader that gets no tag 24 keeps this default.
      /// </summary>
      private global::Belnoto.Model.V1.Override.Types.TargetKind targetKind_ = global::Belnoto.Model.V1.Override.Types.TargetKind.Unspecified;
      public global::Belnoto.Model.V1.Override.Types.TargetKind TargetKind {
          get { return targetKind_; }
          set {
              targetKind_ = value;
          }
      }

      /// <summary>Field number for the "target" field.</summary>
      public const int TargetFieldNumber = 4;
      private global::Belnoto.Model.V1.Uuid target_;
      public global::Belnoto.Model.V1.Uuid Target {
          get { return target_; }
          set {
              target_ = value;
          }
      }

      /// <summary>Field number for the "mode" field.</summary>
      public const int ModeFieldNumber = 5;
      private global::Belnoto.Model.V1.Override.Types.Mode mode_ = global::Belnoto.Model.V1.Override.Types.Mode.Unspecified;
      public global::Belnoto.Model.V1.Override.Types.Mode Mode {
          get { return mode_; }
          set {
              mode_ = value;
          }
      }

      /// <summary>Field number for the "value" field.</summary>
      public const int ValueFieldNumber = 6;
      /// <summary>
      /// Zero is the unset value. An explicit 0.0 is not serialized, so after a round trip it
      /// cannot be told apart from a value that was never assigned.
      /// </summary>
      private double value_;
      public double Value {
          get { return value_; }
          set {
              value_ = value;
          }
      }

      /// <summary>Field number for the "scale" field.</summary>
      public const int ScaleFieldNumber = 7;
      private double scale_;
      public double Scale {
          get { return scale_; }
          set {
              scale_ = value;
          }
      }

      /// <summary>Field number for the "field" field.</summary>
      public const int FieldFieldNumber = 8;
      private global::Belnoto.Model.V1.Override.Types.Field field_ = global::Belnoto.Model.V1.Override.Types.Field.Unspecified;
      public global::Belnoto.Model.V1.Override.Types.Field Field {
          get { return field_; }
          set {
              field_ = value;
          }
      }

      /// <summary>Field number for the "ref" field.</summary>
      public const int RefFieldNumber = 9;
      private global::Belnoto.Model.V1.Uuid ref_;
      public global::Belnoto.Model.V1.Uuid Ref {
          get { return ref_; }
          set {
              ref_ = value;
          }
      }

      /// <summary>Field number for the "releases_a" field.</summary>
      public const int ReleasesAFieldNumber = 10;
      /// <summary>
      /// ReleasesA and ReleasesB are independent submessages of the same type. Each one is null
      /// until it is assigned, merged or parsed.
      /// </summary>
      private global::Belnoto.Model.V1.EndReleases releasesA_;
      public global::Belnoto.Model.V1.EndReleases ReleasesA {
          get { return releasesA_; }
          set {
              releasesA_ = value;
          }
      }

      /// <summary>Field number for the "releases_b" field.</summary>
      public const int ReleasesBFieldNumber = 11;
      private global::Belnoto.Model.V1.EndReleases releasesB_;
      public global::Belnoto.Model.V1.EndReleases ReleasesB {
          get { return releasesB_; }
          set {
              releasesB_ = value;
          }
      }

      /// <summary>Field number for the "presence" field.</summary>
      public const int PresenceFieldNumber = 12;
      private global::Belnoto.Model.V1.Override.Types.Presence presence_ = global::Belnoto.Model.V1.Override.Types.Presence.Unspecified;
      public global::Belnoto.Model.V1.Override.Types.Presence Presence {
          get { return presence_; }
          set {
              presence_ = value;
          }
      }

      /// <summary>
      /// Any object that is not an Override, including null, becomes null through the as cast and
      /// so compares unequal.
      /// </summary>
      public override bool Equals(object other) {
          return Equals(other as Override);
      }

      public bool Equals(Override other) {
          if (ReferenceEquals(other, null)) {
              return false;
          }
          if (ReferenceEquals(other, this)) {
              return true;
          }
          // object.Equals counts two null submessages as equal and one null against one set as
          // unequal, and otherwise defers to the submessage's own Equals.
          if (!object.Equals(Id, other.Id)) return false;
          if (!object.Equals(Scenario, other.Scenario)) return false;
          if (TargetKind != other.TargetKind) return false;
          if (!object.Equals(Target, other.Target)) return false;
          if (Mode != other.Mode) return false;
          // Compares the raw bits of the doubles. NaN equals a NaN with identical bits, and 0.0
          // differs from -0.0, unlike the == operator.
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Value, other.Value)) return false;
          if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Scale, other.Scale)) return false;
          if (Field != other.Field) return false;
          if (!object.Equals(Ref, other.Ref)) return false;
          if (!object.Equals(ReleasesA, other.ReleasesA)) return false;
          if (!object.Equals(ReleasesB, other.ReleasesB)) return false;
          if (Presence != other.Presence) return false;
          // Unknown fields take part in equality, so two messages with the same known fields but
          // different preserved unknown data are unequal.
          return Equals(_unknownFields, other._unknownFields);
      }

      /// <summary>
      /// Starts from 1 and XORs in the hash of each non-default field only. This keeps it
      /// consistent with Equals: equal messages have equal known fields and unknown sets, and so
      /// produce the same hash.
      /// </summary>
      public override int GetHashCode() {
          int hash = 1;
          if (id_ != null) hash ^= Id.GetHashCode();
          if (scenario_ != null) hash ^= Scenario.GetHashCode();
          if (TargetKind != global::Belnoto.Model.V1.Override.Types.TargetKind.Unspecified) hash ^= TargetKind.GetHashCode();
          if (target_ != null) hash ^= Target.GetHashCode();
          if (Mode != global::Belnoto.Model.V1.Override.Types.Mode.Unspecified) hash ^= Mode.GetHashCode();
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

      /// <summary>
      /// Produces a JSON-like diagnostic text through the JsonFormatter; the DebuggerDisplay
      /// attribute on the class also shows this string.
      /// </summary>
      public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
      }

      /// <summary>
      /// WriteRawMessage routes into the IBufferMessage.InternalWriteTo implementation below.
      /// </summary>
      public void WriteTo(pb::CodedOutputStream output) {
          output.WriteRawMessage(this);
      }

      /// <summary>
      /// Emits fields in field-number order, each as a one-byte tag of (field number &lt;&lt; 3) |
      /// wire type followed by its payload. For example, Id is field 1, length-delimited (type 2):
      /// 1*8+2 = 10; TargetKind is field 3, varint (type 0): 24; Value is field 6, fixed64 (type
      /// 1): 6*8+1 = 49.
      /// </summary>
      void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          if (id_ != null) {
            output.WriteRawTag(10);
            output.WriteMessage(Id);
          }
          if (scenario_ != null) {
            output.WriteRawTag(18);
            output.WriteMessage(Scenario);
          }
          if (TargetKind != global::Belnoto.Model.V1.Override.Types.TargetKind.Unspecified) {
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
          // The double is written as 8 little-endian bytes after tag 49, and Scale uses tag 57
          // (field 7, fixed64).
          if (Value != 0D) {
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
            output.WriteRawTag(82);
            output.WriteMessage(ReleasesA);
          }
          if (releasesB_ != null) {
            output.WriteRawTag(90);
            output.WriteMessage(ReleasesB);
          }
          if (Presence != global::Belnoto.Model.V1.Override.Types.Presence.Unspecified) {
            output.WriteRawTag(96);
            output.WriteEnum((int) Presence);
          }
          // Unknown fields are appended after all known fields, in the form in which they were
          // read.
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
      }

      /// <summary>
      /// Must agree exactly with InternalWriteTo, because the size is used as the length prefix
      /// when this message is nested. Each present field costs one tag byte, since all field
      /// numbers are 15 or lower, plus its payload. ComputeMessageSize already includes the
      /// submessage's length prefix.
      /// </summary>
      public int CalculateSize() {
          int size = 0;
          if (id_ != null) {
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
            // A double is always fixed-width: 1 tag byte plus 8 data bytes, 9 in total.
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

      /// <summary>
      /// Merging a null message does nothing. Submessages present in other are merged recursively
      /// into this one, creating an empty instance first if needed. Enums and doubles are
      /// overwritten only when other holds a non-default value, so a merge can never reset a field
      /// back to its default.
      /// </summary>
      public void MergeFrom(Override other) {
          if (other == null) {
              return;
          }
          // If both messages hold an Id, the two are combined through Uuid.MergeFrom rather than
          // replaced by other's instance.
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
          // Combines both unknown-field sets, so data preserved in either message survives the
          // merge.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
      }

      /// <summary>
      /// Reads one whole message from the stream and dispatches to InternalMergeFrom. Fields
      /// already set on this instance are kept unless the input overrides them.
      /// </summary>
      public void MergeFrom(pb::CodedInputStream input) {
          input.ReadRawMessage(this);
      }

      /// <summary>
      /// ReadTag returns 0 at end of input, which ends the loop. Known tags fill their fields, and
      /// any other tag goes to _unknownFields, so newer or foreign fields are kept instead of
      /// rejected.
      /// </summary>
      void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
          // Wire type 4 marks the end of a group; returning here lets the caller that opened the
          // group consume it.
          if ((tag & 7) == 4) {
            // Abort on any end group tag.
            return;
          }
          // The default branch comes first, but switch matching does not depend on order: only
          // tags without a case fall into it.
          switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              // A second occurrence of tag 10 merges into the existing Id instead of replacing it,
              // as message fields in the protobuf wire format require.
              case 10: {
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
                // The raw integer is cast straight to the enum, so numbers with no named member
                // are kept as they are and written back unchanged.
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
              // Tag 49 is field 6 with fixed64 wire type. A later occurrence overwrites an earlier
              // one, so the last value in the input wins.
              case 49: {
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
                // Presence is the last known field (12, varint: 12*8+0 = 96). Any tag beyond the
                // known set reaches the default branch.
                Presence = (global::Belnoto.Model.V1.Override.Types.Presence) input.ReadEnum();
                break;
              }
          }
          }
      }

      #region Nested types
      /// <summary>Container for nested types declared in the Override message type.</summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      public static class Types {
          /// <summary>
          /// Selects what kind of item the override's Target refers to. Zero is Unspecified, which
          /// the serializer treats as unset and skips.
          /// </summary>
          public enum TargetKind {
              [pbr::OriginalName("TARGET_KIND_UNSPECIFIED")] Unspecified = 0,
              [pbr::OriginalName("TARGET_KIND_MATERIAL")] Material = 1,
              [pbr::OriginalName("TARGET_KIND_SECTION")] Section = 2,
              [pbr::OriginalName("TARGET_KIND_HINGE")] Hinge = 3,
              [pbr::OriginalName("TARGET_KIND_SUPPORT")] Support = 4,
              [pbr::OriginalName("TARGET_KIND_MATERIAL_SWAP")] MaterialSwap = 5,
              [pbr::OriginalName("TARGET_KIND_LINE_PRESENCE")] LinePresence = 6,
              [pbr::OriginalName("TARGET_KIND_SURFACE_PRESENCE")] SurfacePresence = 7,
          }

          /// <summary>
          /// Mode values are the numbers read and written through the mode field (tag 40); 0 means
          /// no mode was given.
          /// </summary>
          public enum Mode {
              [pbr::OriginalName("MODE_UNSPECIFIED")] Unspecified = 0,
              [pbr::OriginalName("MODE_ABSOLUTE")] Absolute = 1,
              [pbr::OriginalName("MODE_SCALAR")] Scalar = 2,
          }

          /// <summary>
          /// Field values are carried in the field entry (tag 64). Unspecified (0) is skipped on
          /// write and in the hash, like the other enums here.
          /// </summary>
          public enum Field {
              [pbr::OriginalName("FIELD_UNSPECIFIED")] Unspecified = 0,
              [pbr::OriginalName("FIELD_YOUNG_MODULUS")] YoungModulus = 1,
              [pbr::OriginalName("FIELD_POISSON_RATIO")] PoissonRatio = 2,
              [pbr::OriginalName("FIELD_DENSITY")] Density = 3,
          }

          /// <summary>
          /// Presence values are carried in the presence entry (tag 96). Present and Absent are
          /// non-zero, so only they are serialized, hashed and merged.
          /// </summary>
          public enum Presence {
              [pbr::OriginalName("PRESENCE_UNSPECIFIED")] Unspecified = 0,
              [pbr::OriginalName("PRESENCE_PRESENT")] Present = 1,
              [pbr::OriginalName("PRESENCE_ABSENT")] Absent = 2,
          }

      }
      #endregion

  }

  #endregion

}

#endregion Designer generated code
