/*
 * Holds one grid series record (an id, a name, a kind, an anchor point, a rotation, four optional
 * bounds and per-axis module and subdivision integers) and moves it to and from the protobuf wire
 * format. Only the four bounds track presence, in bits 1, 2, 4 and 8 of _hasBits0, so a bound set
 * to 0 is still written and merged; every other scalar counts as absent when it is zero or empty.
 * CalculateSize must match InternalWriteTo field by field, because the computed size frames the
 * bytes that are written. InternalMergeFrom reads the same tags that InternalWriteTo writes, and
 * it keeps unrecognised fields in _unknownFields so they are written back out unchanged.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Belnoto.Model.V1;

/// <summary>
/// A labeled grid-line family with an anchor, a rotation, optional bounds and module parameters.
/// </summary>
[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class GridSeries : IMessage<GridSeries>, IMessage, IEquatable<GridSeries>, IDeepCloneable<GridSeries>, IBufferMessage
{
    /// <summary>
    /// Wire field numbers. Each tag in the serializer is the field number shifted left three bits,
    /// plus the wire type. For example, AnchorX is (4 &lt;&lt; 3) | 1 = 33, where 1 marks a fixed
    /// 64-bit double.
    /// </summary>
    public const int IdFieldNumber = 1;
    public const int NameFieldNumber = 2;
    public const int KindFieldNumber = 3;
    public const int AnchorXFieldNumber = 4;
    public const int AnchorYFieldNumber = 5;
    public const int RotationDegFieldNumber = 6;
    public const int BoundMinXFieldNumber = 7;
    public const int BoundMaxXFieldNumber = 8;
    public const int BoundMinYFieldNumber = 9;
    public const int BoundMaxYFieldNumber = 10;
    public const int GridModuleMmXFieldNumber = 11;
    public const int GridSubdivisionsXFieldNumber = 12;
    public const int GridModuleMmYFieldNumber = 13;
    public const int GridSubdivisionsYFieldNumber = 14;

    /// <summary>
    /// Builds empty instances through the parameterless constructor, which the parser then fills by
    /// merging input into them.
    /// </summary>
    private static readonly MessageParser<GridSeries> _parser = new MessageParser<GridSeries>(() => new GridSeries());

    /// <summary>
    /// These are what the bound getters return while the matching presence bit is clear.
    /// </summary>
    private static readonly double BoundMinXDefaultValue = 0d;
    private static readonly double BoundMaxXDefaultValue = 0d;
    private static readonly double BoundMinYDefaultValue = 0d;
    private static readonly double BoundMaxYDefaultValue = 0d;

    private UnknownFieldSet _unknownFields;
    /// <summary>
    /// Presence mask for the optional bounds only: 1 is BoundMinX, 2 is BoundMaxX, 4 is BoundMinY
    /// and 8 is BoundMaxY. The other fields have no presence bit.
    /// </summary>
    private int _hasBits0;
    /// <summary>
    /// A null id_ means no id is set, so it is skipped when writing, hashing and merging.
    /// </summary>
    private Uuid id_;
    private string name_ = "";
    private GridSeriesKind kind_;
    private double anchorX_;
    private double anchorY_;
    private double rotationDeg_;
    private double boundMinX_;
    private double boundMaxX_;
    private double boundMinY_;
    private double boundMaxY_;
    private int gridModuleMmX_;
    private int gridSubdivisionsX_;
    private int gridModuleMmY_;
    private int gridSubdivisionsY_;

    public static MessageParser<GridSeries> Parser => _parser;

    public static MessageDescriptor Descriptor => ArchetypesReflection.Descriptor.MessageTypes[53];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public GridSeries()
    {
    }

    /// <summary>
    /// Copies the presence bits along with every value. The Id is cloned rather than shared, so
    /// changing the copy's Id leaves the source untouched, and the unknown fields are cloned as
    /// well.
    /// </summary>
    public GridSeries(GridSeries other) : this()
    {
        _hasBits0 = other._hasBits0;
        id_ = other.id_ != null ? other.id_.Clone() : null;
        name_ = other.name_;
        kind_ = other.kind_;
        anchorX_ = other.anchorX_;
        anchorY_ = other.anchorY_;
        rotationDeg_ = other.rotationDeg_;
        boundMinX_ = other.boundMinX_;
        boundMaxX_ = other.boundMaxX_;
        boundMinY_ = other.boundMinY_;
        boundMaxY_ = other.boundMaxY_;
        gridModuleMmX_ = other.gridModuleMmX_;
        gridSubdivisionsX_ = other.gridSubdivisionsX_;
        gridModuleMmY_ = other.gridModuleMmY_;
        gridSubdivisionsY_ = other.gridSubdivisionsY_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    public GridSeries Clone() => new GridSeries(this);

    public Uuid Id
    {
        get => id_;
        set => id_ = value;
    }

    public string Name
    {
        get => name_;
        // Rejects null, so name_ is never null and the Name.Length checks elsewhere cannot throw.
        set => name_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public GridSeriesKind Kind
    {
        get => kind_;
        set => kind_ = value;
    }

    public double AnchorX
    {
        get => anchorX_;
        set => anchorX_ = value;
    }

    public double AnchorY
    {
        get => anchorY_;
        set => anchorY_ = value;
    }

    public double RotationDeg
    {
        get => rotationDeg_;
        set => rotationDeg_ = value;
    }

    public double BoundMinX
    {
        // Returns 0 whenever the bit is clear, even if a value was left in boundMinX_ by
        // ClearBoundMinX.
        get => (_hasBits0 & 1) != 0 ? boundMinX_ : BoundMinXDefaultValue;
        set
        {
            _hasBits0 |= 1;
            boundMinX_ = value;
        }
    }

    public bool HasBoundMinX => (_hasBits0 & 1) != 0;

    public void ClearBoundMinX()
    {
        // Clears only the presence bit. The stored double stays in place, but the getter hides it
        // and the serializer skips it.
        _hasBits0 &= ~1;
    }

    public double BoundMaxX
    {
        get => (_hasBits0 & 2) != 0 ? boundMaxX_ : BoundMaxXDefaultValue;
        set
        {
            _hasBits0 |= 2;
            boundMaxX_ = value;
        }
    }

    public bool HasBoundMaxX => (_hasBits0 & 2) != 0;

    public void ClearBoundMaxX()
    {
        _hasBits0 &= ~2;
    }

    public double BoundMinY
    {
        get => (_hasBits0 & 4) != 0 ? boundMinY_ : BoundMinYDefaultValue;
        set
        {
            _hasBits0 |= 4;
            boundMinY_ = value;
        }
    }

    public bool HasBoundMinY => (_hasBits0 & 4) != 0;

    public void ClearBoundMinY()
    {
        _hasBits0 &= ~4;
    }

    public double BoundMaxY
    {
        get => (_hasBits0 & 8) != 0 ? boundMaxY_ : BoundMaxYDefaultValue;
        set
        {
            _hasBits0 |= 8;
            boundMaxY_ = value;
        }
    }

    public bool HasBoundMaxY => (_hasBits0 & 8) != 0;

    public void ClearBoundMaxY()
    {
        _hasBits0 &= ~8;
    }

    public int GridModuleMmX
    {
        get => gridModuleMmX_;
        set => gridModuleMmX_ = value;
    }

    public int GridSubdivisionsX
    {
        get => gridSubdivisionsX_;
        set => gridSubdivisionsX_ = value;
    }

    public int GridModuleMmY
    {
        get => gridModuleMmY_;
        set => gridModuleMmY_ = value;
    }

    public int GridSubdivisionsY
    {
        get => gridSubdivisionsY_;
        set => gridSubdivisionsY_ = value;
    }

    public override bool Equals(object other) => Equals(other as GridSeries);

    public bool Equals(GridSeries other)
    {
        if (other is null)
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }

        // Doubles are compared by their bit pattern, so a NaN equals an identical NaN, while 0.0
        // and -0.0 are unequal.
        var doubles = ProtobufEqualityComparers.BitwiseDoubleEqualityComparer;
        // Bounds are compared through their getters, so an unset bound and a bound explicitly set
        // to 0 compare as equal here, even though their Has flags differ.
        return Equals(Id, other.Id)
            && Name == other.Name
            && Kind == other.Kind
            && doubles.Equals(AnchorX, other.AnchorX)
            && doubles.Equals(AnchorY, other.AnchorY)
            && doubles.Equals(RotationDeg, other.RotationDeg)
            && doubles.Equals(BoundMinX, other.BoundMinX)
            && doubles.Equals(BoundMaxX, other.BoundMaxX)
            && doubles.Equals(BoundMinY, other.BoundMinY)
            && doubles.Equals(BoundMaxY, other.BoundMaxY)
            && GridModuleMmX == other.GridModuleMmX
            && GridSubdivisionsX == other.GridSubdivisionsX
            && GridModuleMmY == other.GridModuleMmY
            && GridSubdivisionsY == other.GridSubdivisionsY
            && Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode()
    {
        var doubles = ProtobufEqualityComparers.BitwiseDoubleEqualityComparer;
        // Starts at 1 and XORs in only the fields that are non-default or present, which are the
        // same fields the serializer would write.
        int hash = 1;
        if (id_ != null) hash ^= Id.GetHashCode();
        if (Name.Length != 0) hash ^= Name.GetHashCode();
        if (Kind != 0) hash ^= Kind.GetHashCode();
        if (AnchorX != 0d) hash ^= doubles.GetHashCode(AnchorX);
        if (AnchorY != 0d) hash ^= doubles.GetHashCode(AnchorY);
        if (RotationDeg != 0d) hash ^= doubles.GetHashCode(RotationDeg);
        if (HasBoundMinX) hash ^= doubles.GetHashCode(BoundMinX);
        if (HasBoundMaxX) hash ^= doubles.GetHashCode(BoundMaxX);
        if (HasBoundMinY) hash ^= doubles.GetHashCode(BoundMinY);
        if (HasBoundMaxY) hash ^= doubles.GetHashCode(BoundMaxY);
        if (GridModuleMmX != 0) hash ^= GridModuleMmX.GetHashCode();
        if (GridSubdivisionsX != 0) hash ^= GridSubdivisionsX.GetHashCode();
        if (GridModuleMmY != 0) hash ^= GridModuleMmY.GetHashCode();
        if (GridSubdivisionsY != 0) hash ^= GridSubdivisionsY.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    public void WriteTo(CodedOutputStream output)
    {
        // WriteRawMessage routes back into InternalWriteTo with a write context.
        output.WriteRawMessage(this);
    }

    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        // Fields are written in ascending field-number order. Tag 10 is field 1 with wire type 2,
        // a length-delimited nested message.
        if (id_ != null)
        {
            output.WriteRawTag(10);
            output.WriteMessage(Id);
        }
        // Tag 18 is field 2, also length-delimited. An empty name is not written at all.
        if (Name.Length != 0)
        {
            output.WriteRawTag(18);
            output.WriteString(Name);
        }
        if (Kind != 0)
        {
            // Tag 24 is field 3 with wire type 0 (varint). The enum is written as its integer
            // value.
            output.WriteRawTag(24);
            output.WriteEnum((int)Kind);
        }
        // A zero anchor or rotation is skipped, so on reading it comes back as the default 0 and
        // nothing is lost.
        if (AnchorX != 0d)
        {
            output.WriteRawTag(33);
            output.WriteDouble(AnchorX);
        }
        if (AnchorY != 0d)
        {
            output.WriteRawTag(41);
            output.WriteDouble(AnchorY);
        }
        if (RotationDeg != 0d)
        {
            output.WriteRawTag(49);
            output.WriteDouble(RotationDeg);
        }
        // Bounds are written whenever their presence bit is set, so an explicit 0 survives a round
        // trip and reads back with HasBoundMinX true.
        if (HasBoundMinX)
        {
            output.WriteRawTag(57);
            output.WriteDouble(BoundMinX);
        }
        if (HasBoundMaxX)
        {
            output.WriteRawTag(65);
            output.WriteDouble(BoundMaxX);
        }
        if (HasBoundMinY)
        {
            output.WriteRawTag(73);
            output.WriteDouble(BoundMinY);
        }
        if (HasBoundMaxY)
        {
            output.WriteRawTag(81);
            output.WriteDouble(BoundMaxY);
        }
        // Zero-valued module and subdivision counts are not written, and on reading they come back
        // as the default 0.
        if (GridModuleMmX != 0)
        {
            output.WriteRawTag(88);
            // SInt32 uses zigzag encoding, so a value of -1 becomes 1 and costs one byte, where a
            // plain negative int32 would take ten.
            output.WriteSInt32(GridModuleMmX);
        }
        if (GridSubdivisionsX != 0)
        {
            output.WriteRawTag(96);
            output.WriteSInt32(GridSubdivisionsX);
        }
        if (GridModuleMmY != 0)
        {
            output.WriteRawTag(104);
            output.WriteSInt32(GridModuleMmY);
        }
        if (GridSubdivisionsY != 0)
        {
            output.WriteRawTag(112);
            output.WriteSInt32(GridSubdivisionsY);
        }
        // Unknown fields are written last, after every known field.
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    public int CalculateSize()
    {
        int size = 0;
        // Each present field costs one tag byte, because every tag here is below 128, plus its
        // payload. A double always takes a fixed 8 bytes.
        if (id_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(Id);
        if (Name.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Name);
        if (Kind != 0) size += 1 + CodedOutputStream.ComputeEnumSize((int)Kind);
        if (AnchorX != 0d) size += 1 + 8;
        if (AnchorY != 0d) size += 1 + 8;
        if (RotationDeg != 0d) size += 1 + 8;
        if (HasBoundMinX) size += 1 + 8;
        if (HasBoundMaxX) size += 1 + 8;
        if (HasBoundMinY) size += 1 + 8;
        if (HasBoundMaxY) size += 1 + 8;
        // The zigzag size depends on the value. For example, 3 encodes as 6 and takes one byte, so
        // the field costs 2 bytes in total.
        if (GridModuleMmX != 0) size += 1 + CodedOutputStream.ComputeSInt32Size(GridModuleMmX);
        if (GridSubdivisionsX != 0) size += 1 + CodedOutputStream.ComputeSInt32Size(GridSubdivisionsX);
        if (GridModuleMmY != 0) size += 1 + CodedOutputStream.ComputeSInt32Size(GridModuleMmY);
        if (GridSubdivisionsY != 0) size += 1 + CodedOutputStream.ComputeSInt32Size(GridSubdivisionsY);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    /// <summary>
    /// A null source changes nothing. Otherwise, fields from other replace this message's values
    /// only where other has them set or non-zero, so zeros in other never erase data here.
    /// </summary>
    public void MergeFrom(GridSeries other)
    {
        if (other == null)
        {
            return;
        }
        if (other.id_ != null)
        {
            // The Id is merged into the existing Uuid rather than replaced, so a partial id in
            // other fills in fields without discarding the ones already present.
            if (id_ == null)
            {
                Id = new Uuid();
            }
            Id.MergeFrom(other.Id);
        }
        if (other.Name.Length != 0) Name = other.Name;
        if (other.Kind != 0) Kind = other.Kind;
        if (other.AnchorX != 0d) AnchorX = other.AnchorX;
        if (other.AnchorY != 0d) AnchorY = other.AnchorY;
        if (other.RotationDeg != 0d) RotationDeg = other.RotationDeg;
        // Bounds merge on presence rather than value, so a bound set to 0 in other overwrites a
        // non-zero bound here.
        if (other.HasBoundMinX) BoundMinX = other.BoundMinX;
        if (other.HasBoundMaxX) BoundMaxX = other.BoundMaxX;
        if (other.HasBoundMinY) BoundMinY = other.BoundMinY;
        if (other.HasBoundMaxY) BoundMaxY = other.BoundMaxY;
        if (other.GridModuleMmX != 0) GridModuleMmX = other.GridModuleMmX;
        if (other.GridSubdivisionsX != 0) GridSubdivisionsX = other.GridSubdivisionsX;
        if (other.GridModuleMmY != 0) GridModuleMmY = other.GridModuleMmY;
        if (other.GridSubdivisionsY != 0) GridSubdivisionsY = other.GridSubdivisionsY;
        // Unknown fields from other are added to this message's own unknown fields.
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(CodedInputStream input)
    {
        // ReadRawMessage dispatches into InternalMergeFrom. Fields already set on this instance
        // stay unless the input overrides them.
        input.ReadRawMessage(this);
    }

    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        // ReadTag returns 0 at the end of the input, which ends the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 marks the end of a group. Stopping here lets this message be read as the
            // body of a group.
            if ((tag & 7) == 4)
            {
                return;
            }
            switch (tag)
            {
                case 10:
                    // If the Id field appears more than once, the occurrences merge into a single
                    // Uuid instead of replacing each other.
                    if (id_ == null)
                    {
                        Id = new Uuid();
                    }
                    input.ReadMessage(Id);
                    break;
                case 18:
                    Name = input.ReadString();
                    break;
                case 24:
                    Kind = (GridSeriesKind)input.ReadEnum();
                    break;
                case 33:
                    AnchorX = input.ReadDouble();
                    break;
                case 41:
                    AnchorY = input.ReadDouble();
                    break;
                case 49:
                    RotationDeg = input.ReadDouble();
                    break;
                // Assigning through the property also sets the presence bit, so a decoded 0 still
                // counts as present.
                case 57:
                    BoundMinX = input.ReadDouble();
                    break;
                case 65:
                    BoundMaxX = input.ReadDouble();
                    break;
                case 73:
                    BoundMinY = input.ReadDouble();
                    break;
                case 81:
                    BoundMaxY = input.ReadDouble();
                    break;
                case 88:
                    // ReadSInt32 reverses the zigzag mapping that WriteSInt32 applied.
                    GridModuleMmX = input.ReadSInt32();
                    break;
                case 96:
                    GridSubdivisionsX = input.ReadSInt32();
                    break;
                case 104:
                    GridModuleMmY = input.ReadSInt32();
                    break;
                case 112:
                    GridSubdivisionsY = input.ReadSInt32();
                    break;
                default:
                    // Tags that match no case, including known field numbers arriving with an
                    // unexpected wire type, are kept as unknown fields rather than dropped.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}
