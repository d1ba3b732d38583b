using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Belnoto.Model.V1;

namespace Belnoto.Model.V1;

/// <summary>
/// Remove (retract) a boundary treatment.
/// </summary>
[System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
public sealed class RemoveBoundaryTreatment : IMessage<RemoveBoundaryTreatment>, IMessage, IEquatable<RemoveBoundaryTreatment>, IDeepCloneable<RemoveBoundaryTreatment>, IBufferMessage
{
    private static readonly MessageParser<RemoveBoundaryTreatment> _parser = new MessageParser<RemoveBoundaryTreatment>(() => new RemoveBoundaryTreatment());

    private UnknownFieldSet _unknownFields;

    public const int IdFieldNumber = 1;
    private Uuid id_;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageParser<RemoveBoundaryTreatment> Parser => _parser;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => CommandsReflection.Descriptor.MessageTypes[26];

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveBoundaryTreatment()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveBoundaryTreatment(RemoveBoundaryTreatment other) : this()
    {
        id_ = other.id_ != null ? other.id_.Clone() : null;
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemoveBoundaryTreatment Clone()
    {
        return new RemoveBoundaryTreatment(this);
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
    public override bool Equals(object other)
    {
        return Equals(other as RemoveBoundaryTreatment);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RemoveBoundaryTreatment other)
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
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RemoveBoundaryTreatment other)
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
            }
        }
    }
}
