/*
 * Protocol Buffers message classes for a double-channel section and for a profile outline made of
 * an outer point list plus a list of voids, each void itself a point list. Each class reads and
 * writes the binary wire format through the buffer paths: WriteTo and MergeFrom(CodedInputStream)
 * hand off to InternalWriteTo and InternalMergeFrom. CalculateSize must give exactly the byte
 * count InternalWriteTo produces. Zero scalars and empty lists are not written, so they read back
 * as defaults. Fields with unrecognised tags are kept in _unknownFields and written back after the
 * known ones.
 */
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Belnoto.Model.V1;

/// Double-channel steel profile: section dimensions and orientation.
[DebuggerDisplay("{ToString(),nq}")]
public sealed class ProfileDoubleChannel :
    IMessage<ProfileDoubleChannel>,
    IEquatable<ProfileDoubleChannel>,
    IDeepCloneable<ProfileDoubleChannel>,
    IBufferMessage
{
    /// <summary>
    /// Field numbers of the schema; each wire tag below is this number shifted left three bits plus
    /// a wire type, e.g. HeightMm tag 9 = (1 &lt;&lt; 3) | 1 for a fixed 64-bit double, and
    /// Orientation tag 56 = (7 &lt;&lt; 3) | 0 for a varint.
    /// </summary>
    public const int HeightMmFieldNumber = 1;
    public const int WidthMmFieldNumber = 2;
    public const int WebThicknessMmFieldNumber = 3;
    public const int FlangeThicknessMmFieldNumber = 4;
    public const int BackToBackMmFieldNumber = 5;
    public const int RootRadiusMmFieldNumber = 6;
    public const int OrientationFieldNumber = 7;

    private static readonly MessageParser<ProfileDoubleChannel> _parser =
        new(() => new ProfileDoubleChannel());

    /// <summary>
    /// Holds fields read with tags this class does not recognise; it stays null until one appears,
    /// and equality, hashing and sizing treat null as none.
    /// </summary>
    private UnknownFieldSet? _unknownFields;

    public static MessageParser<ProfileDoubleChannel> Parser => _parser;

    /// <summary>
    /// Index into the message types of the reflection descriptor; it must match this message's
    /// position there or reflection and the JSON text from ToString describe the wrong message.
    /// </summary>
    public static MessageDescriptor Descriptor => ProfileReflection.Descriptor.MessageTypes[19];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public ProfileDoubleChannel()
    {
    }

    /// <summary>
    /// Copy constructor used by Clone; scalars copy by value and the unknown-field set is cloned so
    /// the copy shares no state with the source.
    /// </summary>
    public ProfileDoubleChannel(ProfileDoubleChannel other) : this()
    {
        HeightMm = other.HeightMm;
        WidthMm = other.WidthMm;
        WebThicknessMm = other.WebThicknessMm;
        FlangeThicknessMm = other.FlangeThicknessMm;
        BackToBackMm = other.BackToBackMm;
        RootRadiusMm = other.RootRadiusMm;
        Orientation = other.Orientation;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    public double HeightMm { get; set; }
    public double WidthMm { get; set; }
    public double WebThicknessMm { get; set; }
    public double FlangeThicknessMm { get; set; }
    public double BackToBackMm { get; set; }
    public double RootRadiusMm { get; set; }
    public uint Orientation { get; set; }

    public ProfileDoubleChannel Clone() => new(this);

    public override bool Equals(object? other) => Equals(other as ProfileDoubleChannel);

    public bool Equals(ProfileDoubleChannel? other)
    {
        if (other is null)
            return false;
        if (ReferenceEquals(other, this))
            return true;

        // Doubles compare by their bit patterns, so a NaN equals an identical NaN while 0.0 and
        // -0.0 are unequal.
        var cmp = ProtobufEqualityComparers.BitwiseDoubleEqualityComparer;
        return cmp.Equals(HeightMm, other.HeightMm)
            && cmp.Equals(WidthMm, other.WidthMm)
            && cmp.Equals(WebThicknessMm, other.WebThicknessMm)
            && cmp.Equals(FlangeThicknessMm, other.FlangeThicknessMm)
            && cmp.Equals(BackToBackMm, other.BackToBackMm)
            && cmp.Equals(RootRadiusMm, other.RootRadiusMm)
            && Orientation == other.Orientation
            && Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode()
    {
        var cmp = ProtobufEqualityComparers.BitwiseDoubleEqualityComparer;
        // XOR of field hashes starting from 1; zero fields are skipped, matching the rule that
        // they are not serialised.
        int hash = 1;
        if (HeightMm != 0d) hash ^= cmp.GetHashCode(HeightMm);
        if (WidthMm != 0d) hash ^= cmp.GetHashCode(WidthMm);
        if (WebThicknessMm != 0d) hash ^= cmp.GetHashCode(WebThicknessMm);
        if (FlangeThicknessMm != 0d) hash ^= cmp.GetHashCode(FlangeThicknessMm);
        if (BackToBackMm != 0d) hash ^= cmp.GetHashCode(BackToBackMm);
        if (RootRadiusMm != 0d) hash ^= cmp.GetHashCode(RootRadiusMm);
        if (Orientation != 0u) hash ^= Orientation.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Diagnostic JSON text, which the DebuggerDisplay attribute on the class shows in the
    /// debugger.
    /// </summary>
    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    /// <summary>
    /// Delegates to the buffer-based writer, which ends up in InternalWriteTo.
    /// </summary>
    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        // A zero value is the default and is omitted, so each field is written only when non-zero,
        // in ascending field-number order.
        if (HeightMm != 0d)
        {
            output.WriteRawTag(9);
            output.WriteDouble(HeightMm);
        }
        if (WidthMm != 0d)
        {
            output.WriteRawTag(17);
            output.WriteDouble(WidthMm);
        }
        if (WebThicknessMm != 0d)
        {
            output.WriteRawTag(25);
            output.WriteDouble(WebThicknessMm);
        }
        if (FlangeThicknessMm != 0d)
        {
            output.WriteRawTag(33);
            output.WriteDouble(FlangeThicknessMm);
        }
        if (BackToBackMm != 0d)
        {
            output.WriteRawTag(41);
            output.WriteDouble(BackToBackMm);
        }
        if (RootRadiusMm != 0d)
        {
            output.WriteRawTag(49);
            output.WriteDouble(RootRadiusMm);
        }
        if (Orientation != 0u)
        {
            output.WriteRawTag(56);
            output.WriteUInt32(Orientation);
        }
        _unknownFields?.WriteTo(ref output);
    }

    public int CalculateSize()
    {
        int size = 0;
        // Each non-zero double costs 9 bytes: one tag byte plus eight fixed bytes.
        if (HeightMm != 0d) size += 9;
        if (WidthMm != 0d) size += 9;
        if (WebThicknessMm != 0d) size += 9;
        if (FlangeThicknessMm != 0d) size += 9;
        if (BackToBackMm != 0d) size += 9;
        if (RootRadiusMm != 0d) size += 9;
        // Orientation costs one tag byte plus its varint length, e.g. 300 needs two varint bytes,
        // giving 3.
        if (Orientation != 0u) size += 1 + CodedOutputStream.ComputeUInt32Size(Orientation);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    public void MergeFrom(ProfileDoubleChannel other)
    {
        if (other is null)
            return;

        // Only non-zero values overwrite, so merging a message whose field is zero keeps this
        // instance's value; a field cannot be cleared through MergeFrom.
        if (other.HeightMm != 0d) HeightMm = other.HeightMm;
        if (other.WidthMm != 0d) WidthMm = other.WidthMm;
        if (other.WebThicknessMm != 0d) WebThicknessMm = other.WebThicknessMm;
        if (other.FlangeThicknessMm != 0d) FlangeThicknessMm = other.FlangeThicknessMm;
        if (other.BackToBackMm != 0d) BackToBackMm = other.BackToBackMm;
        if (other.RootRadiusMm != 0d) RootRadiusMm = other.RootRadiusMm;
        if (other.Orientation != 0u) Orientation = other.Orientation;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads through the buffer-based parser into InternalMergeFrom; fields already set keep their
    /// values unless the input carries them.
    /// </summary>
    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        // ReadTag returns 0 at the end of the input, which ends the loop.
        while ((tag = input.ReadTag()) != 0u)
        {
            // Wire type 4 is an end-group marker; returning here stops at the group's end when
            // this message is parsed inside a group.
            if ((tag & 7u) == 4u)
                return;

            // Tags match whole (field number and wire type), so a known field number arriving with
            // an unexpected wire type falls to default and is kept as an unknown field.
            switch (tag)
            {
                case 9:
                    HeightMm = input.ReadDouble();
                    break;
                case 17:
                    WidthMm = input.ReadDouble();
                    break;
                case 25:
                    WebThicknessMm = input.ReadDouble();
                    break;
                case 33:
                    FlangeThicknessMm = input.ReadDouble();
                    break;
                case 41:
                    BackToBackMm = input.ReadDouble();
                    break;
                case 49:
                    RootRadiusMm = input.ReadDouble();
                    break;
                case 56:
                    Orientation = input.ReadUInt32();
                    break;
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}

/// Profile outline: outer contour plus inner voids.
[DebuggerDisplay("{ToString(),nq}")]
public sealed class ProfilePerimeter :
    IMessage<ProfilePerimeter>,
    IEquatable<ProfilePerimeter>,
    IDeepCloneable<ProfilePerimeter>,
    IBufferMessage
{
    public const int OuterFieldNumber = 1;
    public const int VoidsFieldNumber = 2;

    private static readonly MessageParser<ProfilePerimeter> _parser =
        new(() => new ProfilePerimeter());

    /// <summary>
    /// Codecs carry the wire tag of each repeated message field: 10 = (1 &lt;&lt; 3) | 2 and 18 =
    /// (2 &lt;&lt; 3) | 2, both length-delimited.
    /// </summary>
    private static readonly FieldCodec<ProfilePoint> OuterCodec =
        FieldCodec.ForMessage(10u, ProfilePoint.Parser);

    private static readonly FieldCodec<PerimeterVoid> VoidsCodec =
        FieldCodec.ForMessage(18u, PerimeterVoid.Parser);

    /// <summary>
    /// Readonly lists exposed only through getters; callers edit them in place and cannot replace
    /// them or set them to null.
    /// </summary>
    private readonly RepeatedField<ProfilePoint> outer_ = new();
    private readonly RepeatedField<PerimeterVoid> voids_ = new();
    private UnknownFieldSet? _unknownFields;

    public static MessageParser<ProfilePerimeter> Parser => _parser;

    public static MessageDescriptor Descriptor => ProfileReflection.Descriptor.MessageTypes[20];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public ProfilePerimeter()
    {
    }

    public ProfilePerimeter(ProfilePerimeter other) : this()
    {
        // Cloning the lists also clones their message elements, so edits to the copy's points do
        // not reach the original.
        outer_ = other.outer_.Clone();
        voids_ = other.voids_.Clone();
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    public RepeatedField<ProfilePoint> Outer => outer_;

    public RepeatedField<PerimeterVoid> Voids => voids_;

    public ProfilePerimeter Clone() => new(this);

    public override bool Equals(object? other) => Equals(other as ProfilePerimeter);

    public bool Equals(ProfilePerimeter? other)
    {
        if (other is null)
            return false;
        if (ReferenceEquals(other, this))
            return true;

        // List equality compares element by element in order, so the same points in another order
        // are unequal.
        return outer_.Equals(other.outer_)
            && voids_.Equals(other.voids_)
            && Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Lists always contribute their hash, even when empty, unlike the zero-skipping scalars of the
    /// double-channel message.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 1;
        hash ^= outer_.GetHashCode();
        hash ^= voids_.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        // Each element is written as its own tag, length prefix and body; an empty list writes
        // nothing.
        outer_.WriteTo(ref output, OuterCodec);
        voids_.WriteTo(ref output, VoidsCodec);
        _unknownFields?.WriteTo(ref output);
    }

    public int CalculateSize()
    {
        int size = 0;
        size += outer_.CalculateSize(OuterCodec);
        size += voids_.CalculateSize(VoidsCodec);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    public void MergeFrom(ProfilePerimeter other)
    {
        if (other is null)
            return;

        // Repeated fields append rather than replace: merging a perimeter with 4 outer points into
        // one with 3 yields 7.
        outer_.Add(other.outer_);
        voids_.Add(other.voids_);
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0u)
        {
            if ((tag & 7u) == 4u)
                return;

            switch (tag)
            {
                case 10:
                    // Each occurrence of tag 10 parses one point and appends it, so points spread
                    // across several runs of the field still collect in arrival order.
                    outer_.AddEntriesFrom(ref input, OuterCodec);
                    break;
                case 18:
                    voids_.AddEntriesFrom(ref input, VoidsCodec);
                    break;
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}

/// Single inner void of a profile perimeter.
[DebuggerDisplay("{ToString(),nq}")]
public sealed class PerimeterVoid :
    IMessage<PerimeterVoid>,
    IEquatable<PerimeterVoid>,
    IDeepCloneable<PerimeterVoid>,
    IBufferMessage
{
    public const int OutlineFieldNumber = 1;

    private static readonly MessageParser<PerimeterVoid> _parser =
        new(() => new PerimeterVoid());

    private static readonly FieldCodec<ProfilePoint> OutlineCodec =
        FieldCodec.ForMessage(10u, ProfilePoint.Parser);

    /// <summary>
    /// Ordered point list for this void; the order is preserved through serialisation, merging and
    /// equality.
    /// </summary>
    private readonly RepeatedField<ProfilePoint> outline_ = new();
    private UnknownFieldSet? _unknownFields;

    public static MessageParser<PerimeterVoid> Parser => _parser;

    public static MessageDescriptor Descriptor => ProfileReflection.Descriptor.MessageTypes[21];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public PerimeterVoid()
    {
    }

    public PerimeterVoid(PerimeterVoid other) : this()
    {
        outline_ = other.outline_.Clone();
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    public RepeatedField<ProfilePoint> Outline => outline_;

    public PerimeterVoid Clone() => new(this);

    public override bool Equals(object? other) => Equals(other as PerimeterVoid);

    public bool Equals(PerimeterVoid? other)
    {
        if (other is null)
            return false;
        if (ReferenceEquals(other, this))
            return true;

        return outline_.Equals(other.outline_)
            && Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode()
    {
        int hash = 1;
        hash ^= outline_.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        outline_.WriteTo(ref output, OutlineCodec);
        _unknownFields?.WriteTo(ref output);
    }

    public int CalculateSize()
    {
        // Sum over points of tag, length prefix and encoded point, plus any unknown fields; it
        // must match what InternalWriteTo writes, since an enclosing message uses it as this
        // void's length prefix.
        int size = outline_.CalculateSize(OutlineCodec);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    public void MergeFrom(PerimeterVoid other)
    {
        if (other is null)
            return;

        // Appends the other void's points after this one's instead of replacing them.
        outline_.Add(other.outline_);
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0u)
        {
            if ((tag & 7u) == 4u)
                return;

            // Only tag 10 is known here; every other tag, including field 1 with another wire
            // type, is stored as unknown.
            if (tag == 10u)
                outline_.AddEntriesFrom(ref input, OutlineCodec);
            else
                _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
        }
    }
}
