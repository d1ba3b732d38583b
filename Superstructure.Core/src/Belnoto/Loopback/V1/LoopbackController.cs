using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Belnoto.Loopback.V1
{
    /// <summary>
    /// Unit names used for displaying model values, e.g. "cm", "N", "N-m", "psi", "mm".
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class DisplayUnits : IMessage<DisplayUnits>, IMessage, IEquatable<DisplayUnits>, IDeepCloneable<DisplayUnits>, IBufferMessage
    {
        private static readonly MessageParser<DisplayUnits> _parser = new MessageParser<DisplayUnits>(() => new DisplayUnits());
        private UnknownFieldSet _unknownFields;

        public const int LengthFieldNumber = 1;
        public const int ForceFieldNumber = 2;
        public const int MomentFieldNumber = 3;
        public const int StressFieldNumber = 4;
        public const int DisplacementFieldNumber = 5;
        public const int SectionLengthFieldNumber = 6;

        private string length_ = "";
        private string force_ = "";
        private string moment_ = "";
        private string stress_ = "";
        private string displacement_ = "";
        private string sectionLength_ = "";

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<DisplayUnits> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => LoopbackReflection.Descriptor.MessageTypes[41];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public DisplayUnits()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public DisplayUnits(DisplayUnits other) : this()
        {
            length_ = other.length_;
            force_ = other.force_;
            moment_ = other.moment_;
            stress_ = other.stress_;
            displacement_ = other.displacement_;
            sectionLength_ = other.sectionLength_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public DisplayUnits Clone()
        {
            return new DisplayUnits(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Length
        {
            get { return length_; }
            set { length_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Force
        {
            get { return force_; }
            set { force_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Moment
        {
            get { return moment_; }
            set { moment_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Stress
        {
            get { return stress_; }
            set { stress_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Displacement
        {
            get { return displacement_; }
            set { displacement_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string SectionLength
        {
            get { return sectionLength_; }
            set { sectionLength_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as DisplayUnits);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(DisplayUnits other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Length != other.Length) return false;
            if (Force != other.Force) return false;
            if (Moment != other.Moment) return false;
            if (Stress != other.Stress) return false;
            if (Displacement != other.Displacement) return false;
            if (SectionLength != other.SectionLength) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Length.Length != 0) hash ^= Length.GetHashCode();
            if (Force.Length != 0) hash ^= Force.GetHashCode();
            if (Moment.Length != 0) hash ^= Moment.GetHashCode();
            if (Stress.Length != 0) hash ^= Stress.GetHashCode();
            if (Displacement.Length != 0) hash ^= Displacement.GetHashCode();
            if (SectionLength.Length != 0) hash ^= SectionLength.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (Length.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Length);
            }
            if (Force.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(Force);
            }
            if (Moment.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(Moment);
            }
            if (Stress.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(Stress);
            }
            if (Displacement.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(Displacement);
            }
            if (SectionLength.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(SectionLength);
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
            if (Length.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Length);
            if (Force.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Force);
            if (Moment.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Moment);
            if (Stress.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Stress);
            if (Displacement.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Displacement);
            if (SectionLength.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(SectionLength);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(DisplayUnits other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Length.Length != 0) Length = other.Length;
            if (other.Force.Length != 0) Force = other.Force;
            if (other.Moment.Length != 0) Moment = other.Moment;
            if (other.Stress.Length != 0) Stress = other.Stress;
            if (other.Displacement.Length != 0) Displacement = other.Displacement;
            if (other.SectionLength.Length != 0) SectionLength = other.SectionLength;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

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
                    case 10:
                        Length = input.ReadString();
                        break;
                    case 18:
                        Force = input.ReadString();
                        break;
                    case 26:
                        Moment = input.ReadString();
                        break;
                    case 34:
                        Stress = input.ReadString();
                        break;
                    case 42:
                        Displacement = input.ReadString();
                        break;
                    case 50:
                        SectionLength = input.ReadString();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Request that a branch exists on the service, optionally forked from its parent.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class EnsureBranch : IMessage<EnsureBranch>, IMessage, IEquatable<EnsureBranch>, IDeepCloneable<EnsureBranch>, IBufferMessage
    {
        private static readonly MessageParser<EnsureBranch> _parser = new MessageParser<EnsureBranch>(() => new EnsureBranch());
        private UnknownFieldSet _unknownFields;

        public const int RequestIdFieldNumber = 1;
        public const int BranchFieldNumber = 2;
        public const int ParentBranchFieldNumber = 3;
        public const int KnownHeadFieldNumber = 4;
        public const int ForkFieldNumber = 5;

        private ulong requestId_;
        private string branch_ = "";
        private string parentBranch_ = "";
        private ByteString knownHead_ = ByteString.Empty;
        private bool fork_;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageParser<EnsureBranch> Parser => _parser;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor => LoopbackReflection.Descriptor.MessageTypes[42];

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor => Descriptor;

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public EnsureBranch()
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public EnsureBranch(EnsureBranch other) : this()
        {
            requestId_ = other.requestId_;
            branch_ = other.branch_;
            parentBranch_ = other.parentBranch_;
            knownHead_ = other.knownHead_;
            fork_ = other.fork_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public EnsureBranch Clone()
        {
            return new EnsureBranch(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ulong RequestId
        {
            get { return requestId_; }
            set { requestId_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string Branch
        {
            get { return branch_; }
            set { branch_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public string ParentBranch
        {
            get { return parentBranch_; }
            set { parentBranch_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public ByteString KnownHead
        {
            get { return knownHead_; }
            set { knownHead_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Fork
        {
            get { return fork_; }
            set { fork_ = value; }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as EnsureBranch);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public bool Equals(EnsureBranch other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (RequestId != other.RequestId) return false;
            if (Branch != other.Branch) return false;
            if (ParentBranch != other.ParentBranch) return false;
            if (KnownHead != other.KnownHead) return false;
            if (Fork != other.Fork) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (RequestId != 0UL) hash ^= RequestId.GetHashCode();
            if (Branch.Length != 0) hash ^= Branch.GetHashCode();
            if (ParentBranch.Length != 0) hash ^= ParentBranch.GetHashCode();
            if (KnownHead.Length != 0) hash ^= KnownHead.GetHashCode();
            if (Fork) hash ^= Fork.GetHashCode();
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (RequestId != 0UL)
            {
                output.WriteRawTag(8);
                output.WriteUInt64(RequestId);
            }
            if (Branch.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(Branch);
            }
            if (ParentBranch.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(ParentBranch);
            }
            if (KnownHead.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteBytes(KnownHead);
            }
            if (Fork)
            {
                output.WriteRawTag(40);
                output.WriteBool(Fork);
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
            if (RequestId != 0UL) size += 1 + CodedOutputStream.ComputeUInt64Size(RequestId);
            if (Branch.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Branch);
            if (ParentBranch.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ParentBranch);
            if (KnownHead.Length != 0) size += 1 + CodedOutputStream.ComputeBytesSize(KnownHead);
            if (Fork) size += 1 + 1;
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(EnsureBranch other)
        {
            if (other == null)
            {
                return;
            }
            if (other.RequestId != 0UL) RequestId = other.RequestId;
            if (other.Branch.Length != 0) Branch = other.Branch;
            if (other.ParentBranch.Length != 0) ParentBranch = other.ParentBranch;
            if (other.KnownHead.Length != 0) KnownHead = other.KnownHead;
            if (other.Fork) Fork = other.Fork;
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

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
                    case 8:
                        RequestId = input.ReadUInt64();
                        break;
                    case 18:
                        Branch = input.ReadString();
                        break;
                    case 26:
                        ParentBranch = input.ReadString();
                        break;
                    case 34:
                        KnownHead = input.ReadBytes();
                        break;
                    case 40:
                        Fork = input.ReadBool();
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}
