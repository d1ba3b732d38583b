using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Belnoto.Sync.V1;

[DebuggerDisplay("{ToString(),nq}")]
public sealed class GetRowDigestsResponse : IMessage<GetRowDigestsResponse>, IMessage, IEquatable<GetRowDigestsResponse>, IDeepCloneable<GetRowDigestsResponse>, IBufferMessage
{
	private UnknownFieldSet? _unknownFields;

	public const int AtTickFieldNumber = 1;
	public const int ArchetypesFieldNumber = 2;

	private static readonly MessageParser<GetRowDigestsResponse> _parser = new(() => new GetRowDigestsResponse());
	private static readonly FieldCodec<ArchetypeRowDigests> _repeated_archetypes_codec = FieldCodec.ForMessage(18u, ArchetypeRowDigests.Parser);

	private ByteString atTick_ = ByteString.Empty;
	private readonly RepeatedField<ArchetypeRowDigests> archetypes_ = new();

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageParser<GetRowDigestsResponse> Parser => _parser;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageDescriptor Descriptor => SyncReflection.Descriptor.MessageTypes[48];

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	MessageDescriptor IMessage.Descriptor => Descriptor;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public GetRowDigestsResponse()
	{
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public GetRowDigestsResponse(GetRowDigestsResponse other) : this()
	{
		atTick_ = other.atTick_;
		archetypes_ = other.archetypes_.Clone();
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public GetRowDigestsResponse Clone() => new(this);

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ByteString AtTick
	{
		get => atTick_;
		set => atTick_ = ProtoPreconditions.CheckNotNull(value, nameof(value));
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public RepeatedField<ArchetypeRowDigests> Archetypes => archetypes_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override bool Equals(object? other) => Equals(other as GetRowDigestsResponse);

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public bool Equals(GetRowDigestsResponse? other)
	{
		if (other is null)
			return false;
		if (ReferenceEquals(other, this))
			return true;
		if (AtTick != other.AtTick)
			return false;
		if (!archetypes_.Equals(other.archetypes_))
			return false;
		return Equals(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		var hash = 1;
		if (AtTick.Length != 0)
			hash ^= AtTick.GetHashCode();
		hash ^= archetypes_.GetHashCode();
		if (_unknownFields is not null)
			hash ^= _unknownFields.GetHashCode();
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
		if (AtTick.Length != 0)
		{
			output.WriteRawTag(10);
			output.WriteBytes(AtTick);
		}
		archetypes_.WriteTo(ref output, _repeated_archetypes_codec);
		_unknownFields?.WriteTo(ref output);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		var size = 0;
		if (AtTick.Length != 0)
			size += 1 + CodedOutputStream.ComputeBytesSize(AtTick);
		size += archetypes_.CalculateSize(_repeated_archetypes_codec);
		if (_unknownFields is not null)
			size += _unknownFields.CalculateSize();
		return size;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(GetRowDigestsResponse? other)
	{
		if (other is null)
			return;
		if (other.AtTick.Length != 0)
			AtTick = other.AtTick;
		archetypes_.Add(other.archetypes_);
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
				return;
			switch (tag)
			{
				case 10:
					AtTick = input.ReadBytes();
					break;
				case 18:
					archetypes_.AddEntriesFrom(ref input, _repeated_archetypes_codec);
					break;
				default:
					_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
			}
		}
	}
}

[DebuggerDisplay("{ToString(),nq}")]
public sealed class ResultTriangles : IMessage<ResultTriangles>, IMessage, IEquatable<ResultTriangles>, IDeepCloneable<ResultTriangles>, IBufferMessage
{
	private UnknownFieldSet? _unknownFields;

	public const int PositionsMFieldNumber = 1;
	public const int ColoursRgbaFieldNumber = 2;

	private static readonly MessageParser<ResultTriangles> _parser = new(() => new ResultTriangles());
	private static readonly FieldCodec<float> _repeated_positionsM_codec = FieldCodec.ForFloat(10u);
	private static readonly FieldCodec<uint> _repeated_coloursRgba_codec = FieldCodec.ForFixed32(18u);

	private readonly RepeatedField<float> positionsM_ = new();
	private readonly RepeatedField<uint> coloursRgba_ = new();

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageParser<ResultTriangles> Parser => _parser;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageDescriptor Descriptor => SyncReflection.Descriptor.MessageTypes[49];

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	MessageDescriptor IMessage.Descriptor => Descriptor;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ResultTriangles()
	{
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ResultTriangles(ResultTriangles other) : this()
	{
		positionsM_ = other.positionsM_.Clone();
		coloursRgba_ = other.coloursRgba_.Clone();
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ResultTriangles Clone() => new(this);

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public RepeatedField<float> PositionsM => positionsM_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public RepeatedField<uint> ColoursRgba => coloursRgba_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override bool Equals(object? other) => Equals(other as ResultTriangles);

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public bool Equals(ResultTriangles? other)
	{
		if (other is null)
			return false;
		if (ReferenceEquals(other, this))
			return true;
		if (!positionsM_.Equals(other.positionsM_))
			return false;
		if (!coloursRgba_.Equals(other.coloursRgba_))
			return false;
		return Equals(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		var hash = 1;
		hash ^= positionsM_.GetHashCode();
		hash ^= coloursRgba_.GetHashCode();
		if (_unknownFields is not null)
			hash ^= _unknownFields.GetHashCode();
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
		positionsM_.WriteTo(ref output, _repeated_positionsM_codec);
		coloursRgba_.WriteTo(ref output, _repeated_coloursRgba_codec);
		_unknownFields?.WriteTo(ref output);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		var size = 0;
		size += positionsM_.CalculateSize(_repeated_positionsM_codec);
		size += coloursRgba_.CalculateSize(_repeated_coloursRgba_codec);
		if (_unknownFields is not null)
			size += _unknownFields.CalculateSize();
		return size;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(ResultTriangles? other)
	{
		if (other is null)
			return;
		positionsM_.Add(other.positionsM_);
		coloursRgba_.Add(other.coloursRgba_);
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
				return;
			switch (tag)
			{
				case 10:
				case 13:
					positionsM_.AddEntriesFrom(ref input, _repeated_positionsM_codec);
					break;
				case 18:
				case 21:
					coloursRgba_.AddEntriesFrom(ref input, _repeated_coloursRgba_codec);
					break;
				default:
					_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
			}
		}
	}
}

[DebuggerDisplay("{ToString(),nq}")]
public sealed class ResultPolyline : IMessage<ResultPolyline>, IMessage, IEquatable<ResultPolyline>, IDeepCloneable<ResultPolyline>, IBufferMessage
{
	private UnknownFieldSet? _unknownFields;

	public const int PositionsMFieldNumber = 1;
	public const int ValuesFieldNumber = 2;
	public const int ColourRgbaFieldNumber = 3;

	private static readonly MessageParser<ResultPolyline> _parser = new(() => new ResultPolyline());
	private static readonly FieldCodec<float> _repeated_positionsM_codec = FieldCodec.ForFloat(10u);
	private static readonly FieldCodec<float> _repeated_values_codec = FieldCodec.ForFloat(18u);

	private readonly RepeatedField<float> positionsM_ = new();
	private readonly RepeatedField<float> values_ = new();
	private uint colourRgba_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageParser<ResultPolyline> Parser => _parser;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public static MessageDescriptor Descriptor => SyncReflection.Descriptor.MessageTypes[50];

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	MessageDescriptor IMessage.Descriptor => Descriptor;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ResultPolyline()
	{
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ResultPolyline(ResultPolyline other) : this()
	{
		positionsM_ = other.positionsM_.Clone();
		values_ = other.values_.Clone();
		colourRgba_ = other.colourRgba_;
		_unknownFields = UnknownFieldSet.Clone(other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public ResultPolyline Clone() => new(this);

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public RepeatedField<float> PositionsM => positionsM_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public RepeatedField<float> Values => values_;

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public uint ColourRgba
	{
		get => colourRgba_;
		set => colourRgba_ = value;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override bool Equals(object? other) => Equals(other as ResultPolyline);

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public bool Equals(ResultPolyline? other)
	{
		if (other is null)
			return false;
		if (ReferenceEquals(other, this))
			return true;
		if (!positionsM_.Equals(other.positionsM_))
			return false;
		if (!values_.Equals(other.values_))
			return false;
		if (ColourRgba != other.ColourRgba)
			return false;
		return Equals(_unknownFields, other._unknownFields);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public override int GetHashCode()
	{
		var hash = 1;
		hash ^= positionsM_.GetHashCode();
		hash ^= values_.GetHashCode();
		if (ColourRgba != 0)
			hash ^= ColourRgba.GetHashCode();
		if (_unknownFields is not null)
			hash ^= _unknownFields.GetHashCode();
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
		positionsM_.WriteTo(ref output, _repeated_positionsM_codec);
		values_.WriteTo(ref output, _repeated_values_codec);
		if (ColourRgba != 0)
		{
			output.WriteRawTag(29);
			output.WriteFixed32(ColourRgba);
		}
		_unknownFields?.WriteTo(ref output);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public int CalculateSize()
	{
		var size = 0;
		size += positionsM_.CalculateSize(_repeated_positionsM_codec);
		size += values_.CalculateSize(_repeated_values_codec);
		if (ColourRgba != 0)
			size += 1 + 4;
		if (_unknownFields is not null)
			size += _unknownFields.CalculateSize();
		return size;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("protoc", null)]
	public void MergeFrom(ResultPolyline? other)
	{
		if (other is null)
			return;
		positionsM_.Add(other.positionsM_);
		values_.Add(other.values_);
		if (other.ColourRgba != 0)
			ColourRgba = other.ColourRgba;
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
				return;
			switch (tag)
			{
				case 10:
				case 13:
					positionsM_.AddEntriesFrom(ref input, _repeated_positionsM_codec);
					break;
				case 18:
				case 21:
					values_.AddEntriesFrom(ref input, _repeated_values_codec);
					break;
				case 29:
					ColourRgba = input.ReadFixed32();
					break;
				default:
					_unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
			}
		}
	}
}
