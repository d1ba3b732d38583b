using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Belnoto.Model.V1;

/// <summary>
/// Rounded rectangular hollow section; all dimensions in millimetres.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class ProfileRoundedRectangularHollow : IMessage<ProfileRoundedRectangularHollow>, IBufferMessage
{
    private static readonly MessageParser<ProfileRoundedRectangularHollow> _parser =
        new MessageParser<ProfileRoundedRectangularHollow>(() => new ProfileRoundedRectangularHollow());

    private UnknownFieldSet _unknownFields;

    public const int WidthMmFieldNumber = 1;
    private double widthMm_;
    public const int HeightMmFieldNumber = 2;
    private double heightMm_;
    public const int FlatWidthMmFieldNumber = 3;
    private double flatWidthMm_;
    public const int FlatHeightMmFieldNumber = 4;
    private double flatHeightMm_;
    public const int ThicknessMmFieldNumber = 5;
    private double thicknessMm_;
    public const int InnerRadiusMmFieldNumber = 6;
    private double innerRadiusMm_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageParser<ProfileRoundedRectangularHollow> Parser => _parser;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => ProfileReflection.Descriptor.MessageTypes[17];

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ProfileRoundedRectangularHollow()
    {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ProfileRoundedRectangularHollow(ProfileRoundedRectangularHollow other) : this()
    {
        widthMm_ = other.widthMm_;
        heightMm_ = other.heightMm_;
        flatWidthMm_ = other.flatWidthMm_;
        flatHeightMm_ = other.flatHeightMm_;
        thicknessMm_ = other.thicknessMm_;
        innerRadiusMm_ = other.innerRadiusMm_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ProfileRoundedRectangularHollow Clone() => new ProfileRoundedRectangularHollow(this);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double WidthMm
    {
        get => widthMm_;
        set => widthMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double HeightMm
    {
        get => heightMm_;
        set => heightMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double FlatWidthMm
    {
        get => flatWidthMm_;
        set => flatWidthMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double FlatHeightMm
    {
        get => flatHeightMm_;
        set => flatHeightMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double ThicknessMm
    {
        get => thicknessMm_;
        set => thicknessMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double InnerRadiusMm
    {
        get => innerRadiusMm_;
        set => innerRadiusMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other) => Equals(other as ProfileRoundedRectangularHollow);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(ProfileRoundedRectangularHollow other)
    {
        if (ReferenceEquals(other, null)) return false;
        if (ReferenceEquals(other, this)) return true;
        var comparer = ProtobufEqualityComparers.BitwiseDoubleEqualityComparer;
        if (!comparer.Equals(WidthMm, other.WidthMm)) return false;
        if (!comparer.Equals(HeightMm, other.HeightMm)) return false;
        if (!comparer.Equals(FlatWidthMm, other.FlatWidthMm)) return false;
        if (!comparer.Equals(FlatHeightMm, other.FlatHeightMm)) return false;
        if (!comparer.Equals(ThicknessMm, other.ThicknessMm)) return false;
        if (!comparer.Equals(InnerRadiusMm, other.InnerRadiusMm)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        var comparer = ProtobufEqualityComparers.BitwiseDoubleEqualityComparer;
        if (WidthMm != 0D) hash ^= comparer.GetHashCode(WidthMm);
        if (HeightMm != 0D) hash ^= comparer.GetHashCode(HeightMm);
        if (FlatWidthMm != 0D) hash ^= comparer.GetHashCode(FlatWidthMm);
        if (FlatHeightMm != 0D) hash ^= comparer.GetHashCode(FlatHeightMm);
        if (ThicknessMm != 0D) hash ^= comparer.GetHashCode(ThicknessMm);
        if (InnerRadiusMm != 0D) hash ^= comparer.GetHashCode(InnerRadiusMm);
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (WidthMm != 0D)
        {
            output.WriteRawTag(9);
            output.WriteDouble(WidthMm);
        }
        if (HeightMm != 0D)
        {
            output.WriteRawTag(17);
            output.WriteDouble(HeightMm);
        }
        if (FlatWidthMm != 0D)
        {
            output.WriteRawTag(25);
            output.WriteDouble(FlatWidthMm);
        }
        if (FlatHeightMm != 0D)
        {
            output.WriteRawTag(33);
            output.WriteDouble(FlatHeightMm);
        }
        if (ThicknessMm != 0D)
        {
            output.WriteRawTag(41);
            output.WriteDouble(ThicknessMm);
        }
        if (InnerRadiusMm != 0D)
        {
            output.WriteRawTag(49);
            output.WriteDouble(InnerRadiusMm);
        }
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (WidthMm != 0D) size += 1 + 8;
        if (HeightMm != 0D) size += 1 + 8;
        if (FlatWidthMm != 0D) size += 1 + 8;
        if (FlatHeightMm != 0D) size += 1 + 8;
        if (ThicknessMm != 0D) size += 1 + 8;
        if (InnerRadiusMm != 0D) size += 1 + 8;
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(ProfileRoundedRectangularHollow other)
    {
        if (other == null) return;
        if (other.WidthMm != 0D) WidthMm = other.WidthMm;
        if (other.HeightMm != 0D) HeightMm = other.HeightMm;
        if (other.FlatWidthMm != 0D) FlatWidthMm = other.FlatWidthMm;
        if (other.FlatHeightMm != 0D) FlatHeightMm = other.FlatHeightMm;
        if (other.ThicknessMm != 0D) ThicknessMm = other.ThicknessMm;
        if (other.InnerRadiusMm != 0D) InnerRadiusMm = other.InnerRadiusMm;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
                return;
            }
            switch (tag)
            {
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                case 9:
                    WidthMm = input.ReadDouble();
                    break;
                case 17:
                    HeightMm = input.ReadDouble();
                    break;
                case 25:
                    FlatWidthMm = input.ReadDouble();
                    break;
                case 33:
                    FlatHeightMm = input.ReadDouble();
                    break;
                case 41:
                    ThicknessMm = input.ReadDouble();
                    break;
                case 49:
                    InnerRadiusMm = input.ReadDouble();
                    break;
            }
        }
    }
}

/// <summary>
/// Double angle section (two angles back to back); all dimensions in millimetres.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class ProfileDoubleAngle : IMessage<ProfileDoubleAngle>, IBufferMessage
{
    private static readonly MessageParser<ProfileDoubleAngle> _parser =
        new MessageParser<ProfileDoubleAngle>(() => new ProfileDoubleAngle());

    private UnknownFieldSet _unknownFields;

    public const int HeightMmFieldNumber = 1;
    private double heightMm_;
    public const int WidthMmFieldNumber = 2;
    private double widthMm_;
    public const int WebThicknessMmFieldNumber = 3;
    private double webThicknessMm_;
    public const int FlangeThicknessMmFieldNumber = 4;
    private double flangeThicknessMm_;
    public const int BackToBackMmFieldNumber = 5;
    private double backToBackMm_;
    public const int RootRadiusMmFieldNumber = 6;
    private double rootRadiusMm_;
    public const int ToeRadiusMmFieldNumber = 7;
    private double toeRadiusMm_;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageParser<ProfileDoubleAngle> Parser => _parser;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => ProfileReflection.Descriptor.MessageTypes[18];

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ProfileDoubleAngle()
    {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ProfileDoubleAngle(ProfileDoubleAngle other) : this()
    {
        heightMm_ = other.heightMm_;
        widthMm_ = other.widthMm_;
        webThicknessMm_ = other.webThicknessMm_;
        flangeThicknessMm_ = other.flangeThicknessMm_;
        backToBackMm_ = other.backToBackMm_;
        rootRadiusMm_ = other.rootRadiusMm_;
        toeRadiusMm_ = other.toeRadiusMm_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public ProfileDoubleAngle Clone() => new ProfileDoubleAngle(this);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double HeightMm
    {
        get => heightMm_;
        set => heightMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double WidthMm
    {
        get => widthMm_;
        set => widthMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double WebThicknessMm
    {
        get => webThicknessMm_;
        set => webThicknessMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double FlangeThicknessMm
    {
        get => flangeThicknessMm_;
        set => flangeThicknessMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double BackToBackMm
    {
        get => backToBackMm_;
        set => backToBackMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double RootRadiusMm
    {
        get => rootRadiusMm_;
        set => rootRadiusMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public double ToeRadiusMm
    {
        get => toeRadiusMm_;
        set => toeRadiusMm_ = value;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override bool Equals(object other) => Equals(other as ProfileDoubleAngle);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public bool Equals(ProfileDoubleAngle other)
    {
        if (ReferenceEquals(other, null)) return false;
        if (ReferenceEquals(other, this)) return true;
        var comparer = ProtobufEqualityComparers.BitwiseDoubleEqualityComparer;
        if (!comparer.Equals(HeightMm, other.HeightMm)) return false;
        if (!comparer.Equals(WidthMm, other.WidthMm)) return false;
        if (!comparer.Equals(WebThicknessMm, other.WebThicknessMm)) return false;
        if (!comparer.Equals(FlangeThicknessMm, other.FlangeThicknessMm)) return false;
        if (!comparer.Equals(BackToBackMm, other.BackToBackMm)) return false;
        if (!comparer.Equals(RootRadiusMm, other.RootRadiusMm)) return false;
        if (!comparer.Equals(ToeRadiusMm, other.ToeRadiusMm)) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        var comparer = ProtobufEqualityComparers.BitwiseDoubleEqualityComparer;
        if (HeightMm != 0D) hash ^= comparer.GetHashCode(HeightMm);
        if (WidthMm != 0D) hash ^= comparer.GetHashCode(WidthMm);
        if (WebThicknessMm != 0D) hash ^= comparer.GetHashCode(WebThicknessMm);
        if (FlangeThicknessMm != 0D) hash ^= comparer.GetHashCode(FlangeThicknessMm);
        if (BackToBackMm != 0D) hash ^= comparer.GetHashCode(BackToBackMm);
        if (RootRadiusMm != 0D) hash ^= comparer.GetHashCode(RootRadiusMm);
        if (ToeRadiusMm != 0D) hash ^= comparer.GetHashCode(ToeRadiusMm);
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (HeightMm != 0D)
        {
            output.WriteRawTag(9);
            output.WriteDouble(HeightMm);
        }
        if (WidthMm != 0D)
        {
            output.WriteRawTag(17);
            output.WriteDouble(WidthMm);
        }
        if (WebThicknessMm != 0D)
        {
            output.WriteRawTag(25);
            output.WriteDouble(WebThicknessMm);
        }
        if (FlangeThicknessMm != 0D)
        {
            output.WriteRawTag(33);
            output.WriteDouble(FlangeThicknessMm);
        }
        if (BackToBackMm != 0D)
        {
            output.WriteRawTag(41);
            output.WriteDouble(BackToBackMm);
        }
        if (RootRadiusMm != 0D)
        {
            output.WriteRawTag(49);
            output.WriteDouble(RootRadiusMm);
        }
        if (ToeRadiusMm != 0D)
        {
            output.WriteRawTag(57);
            output.WriteDouble(ToeRadiusMm);
        }
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (HeightMm != 0D) size += 1 + 8;
        if (WidthMm != 0D) size += 1 + 8;
        if (WebThicknessMm != 0D) size += 1 + 8;
        if (FlangeThicknessMm != 0D) size += 1 + 8;
        if (BackToBackMm != 0D) size += 1 + 8;
        if (RootRadiusMm != 0D) size += 1 + 8;
        if (ToeRadiusMm != 0D) size += 1 + 8;
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(ProfileDoubleAngle other)
    {
        if (other == null) return;
        if (other.HeightMm != 0D) HeightMm = other.HeightMm;
        if (other.WidthMm != 0D) WidthMm = other.WidthMm;
        if (other.WebThicknessMm != 0D) WebThicknessMm = other.WebThicknessMm;
        if (other.FlangeThicknessMm != 0D) FlangeThicknessMm = other.FlangeThicknessMm;
        if (other.BackToBackMm != 0D) BackToBackMm = other.BackToBackMm;
        if (other.RootRadiusMm != 0D) RootRadiusMm = other.RootRadiusMm;
        if (other.ToeRadiusMm != 0D) ToeRadiusMm = other.ToeRadiusMm;
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    [DebuggerNonUserCode]
    [GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            if ((tag & 7) == 4)
            {
                return;
            }
            switch (tag)
            {
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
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
                case 57:
                    ToeRadiusMm = input.ReadDouble();
                    break;
            }
        }
    }
}
