using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Belnoto.Model.V1;

namespace Belnoto.Model.V1;

[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class UpdateTakedownBasis : IMessage<UpdateTakedownBasis>, IMessage, IEquatable<UpdateTakedownBasis>, IDeepCloneable<UpdateTakedownBasis>, IBufferMessage
{
    private static readonly MessageParser<UpdateTakedownBasis> _parser = new MessageParser<UpdateTakedownBasis>(() => new UpdateTakedownBasis());

    private UnknownFieldSet _unknownFields;

    public const int IdFieldNumber = 1;
    private Uuid id_;

    public const int TargetKindFieldNumber = 2;
    private TakedownEdge.Types.VertexKind targetKind_;

    public const int TargetFieldNumber = 3;
    private Uuid target_;

    public const int MethodFieldNumber = 4;
    private TakedownEdge.Types.Method method_;

    public const int EnvelopeFieldNumber = 5;
    private bool envelope_;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageParser<UpdateTakedownBasis> Parser => _parser;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => CommandsReflection.Descriptor.MessageTypes[28];

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public UpdateTakedownBasis()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public UpdateTakedownBasis(UpdateTakedownBasis other) : this()
    {
        id_ = other.id_ != null ? other.id_.Clone() : null;
        targetKind_ = other.targetKind_;
        target_ = other.target_ != null ? other.target_.Clone() : null;
        method_ = other.method_;
        envelope_ = other.envelope_;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public UpdateTakedownBasis Clone()
    {
        return new UpdateTakedownBasis(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Uuid Id
    {
        get { return id_; }
        set { id_ = value; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TakedownEdge.Types.VertexKind TargetKind
    {
        get { return targetKind_; }
        set { targetKind_ = value; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Uuid Target
    {
        get { return target_; }
        set { target_ = value; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public TakedownEdge.Types.Method Method
    {
        get { return method_; }
        set { method_ = value; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Envelope
    {
        get { return envelope_; }
        set { envelope_ = value; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as UpdateTakedownBasis);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(UpdateTakedownBasis other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (!object.Equals(Id, other.Id))
        {
            return false;
        }
        if (TargetKind != other.TargetKind)
        {
            return false;
        }
        if (!object.Equals(Target, other.Target))
        {
            return false;
        }
        if (Method != other.Method)
        {
            return false;
        }
        if (Envelope != other.Envelope)
        {
            return false;
        }
        return object.Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (id_ != null)
        {
            hash ^= Id.GetHashCode();
        }
        if (TargetKind != default(TakedownEdge.Types.VertexKind))
        {
            hash ^= TargetKind.GetHashCode();
        }
        if (target_ != null)
        {
            hash ^= Target.GetHashCode();
        }
        if (Method != default(TakedownEdge.Types.Method))
        {
            hash ^= Method.GetHashCode();
        }
        if (Envelope)
        {
            hash ^= Envelope.GetHashCode();
        }
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return JsonFormatter.ToDiagnosticString(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (id_ != null)
        {
            output.WriteRawTag(10);
            output.WriteMessage(Id);
        }
        if (TargetKind != default(TakedownEdge.Types.VertexKind))
        {
            output.WriteRawTag(16);
            output.WriteEnum((int)TargetKind);
        }
        if (target_ != null)
        {
            output.WriteRawTag(26);
            output.WriteMessage(Target);
        }
        if (Method != default(TakedownEdge.Types.Method))
        {
            output.WriteRawTag(32);
            output.WriteEnum((int)Method);
        }
        if (Envelope)
        {
            output.WriteRawTag(40);
            output.WriteBool(Envelope);
        }
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(ref output);
        }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        if (id_ != null)
        {
            size += 1 + CodedOutputStream.ComputeMessageSize(Id);
        }
        if (TargetKind != default(TakedownEdge.Types.VertexKind))
        {
            size += 1 + CodedOutputStream.ComputeEnumSize((int)TargetKind);
        }
        if (target_ != null)
        {
            size += 1 + CodedOutputStream.ComputeMessageSize(Target);
        }
        if (Method != default(TakedownEdge.Types.Method))
        {
            size += 1 + CodedOutputStream.ComputeEnumSize((int)Method);
        }
        if (Envelope)
        {
            size += 1 + 1;
        }
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(UpdateTakedownBasis other)
    {
        if (other == null)
        {
            return;
        }
        if (other.id_ != null)
        {
            if (id_ == null)
            {
                Id = new Uuid();
            }
            Id.MergeFrom(other.Id);
        }
        if (other.TargetKind != default(TakedownEdge.Types.VertexKind))
        {
            TargetKind = other.TargetKind;
        }
        if (other.target_ != null)
        {
            if (target_ == null)
            {
                Target = new Uuid();
            }
            Target.MergeFrom(other.Target);
        }
        if (other.Method != default(TakedownEdge.Types.Method))
        {
            Method = other.Method;
        }
        if (other.Envelope)
        {
            Envelope = other.Envelope;
        }
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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
                case 10:
                    if (id_ == null)
                    {
                        Id = new Uuid();
                    }
                    input.ReadMessage(Id);
                    break;
                case 16:
                    TargetKind = (TakedownEdge.Types.VertexKind)input.ReadEnum();
                    break;
                case 26:
                    if (target_ == null)
                    {
                        Target = new Uuid();
                    }
                    input.ReadMessage(Target);
                    break;
                case 32:
                    Method = (TakedownEdge.Types.Method)input.ReadEnum();
                    break;
                case 40:
                    Envelope = input.ReadBool();
                    break;
            }
        }
    }
}
