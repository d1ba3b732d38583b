#nullable disable
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Belnoto.Model.V1;

/// <summary>
/// Wire message that replaces the structural mass with new data.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
[DebuggerNonUserCode]
[GeneratedCode("protoc", null)]
public sealed class UpdateMass : IMessage<UpdateMass>, IEquatable<UpdateMass>, IDeepCloneable<UpdateMass>, IBufferMessage
{
    private static readonly MessageParser<UpdateMass> _parser = new(() => new UpdateMass());
    private UnknownFieldSet _unknownFields;

    public static MessageParser<UpdateMass> Parser => _parser;

    public static MessageDescriptor Descriptor => CommandsReflection.Descriptor.MessageTypes[91];

    MessageDescriptor IMessage.Descriptor => Descriptor;

    public UpdateMass()
    {
    }

    public UpdateMass(UpdateMass other) : this()
    {
        id_ = other.id_?.Clone();
        prisms_ = other.prisms_.Clone();
        name_ = other.name_;
        slabSection_ = other.slabSection_?.Clone();
        columnSection_ = other.columnSection_?.Clone();
        baseSupports_ = other.baseSupports_;
        slabs_ = other.slabs_.Clone();
        columns_ = other.columns_.Clone();
        overrides_ = other.overrides_.Clone();
        excludedLevels_ = other.excludedLevels_.Clone();
        excludedIntersections_ = other.excludedIntersections_.Clone();
        unsupportedGrids_ = other.unsupportedGrids_.Clone();
        voidCutter_ = other.voidCutter_;
        columnReleasesA_ = other.columnReleasesA_?.Clone();
        columnReleasesB_ = other.columnReleasesB_?.Clone();
        framingSection_ = other.framingSection_?.Clone();
        framingRule_ = other.framingRule_;
        framingCount_ = other.framingCount_;
        framingMaxSpacing_ = other.framingMaxSpacing_;
        framingSpanFlipped_ = other.framingSpanFlipped_;
        framings_ = other.framings_.Clone();
        primaryBeams_ = other.primaryBeams_;
        beamSection_ = other.beamSection_?.Clone();
        beams_ = other.beams_.Clone();
        floorBlocks_ = other.floorBlocks_.Clone();
        unblockedLevels_ = other.unblockedLevels_.Clone();
        beamReleasesA_ = other.beamReleasesA_?.Clone();
        beamReleasesB_ = other.beamReleasesB_?.Clone();
        framingReleasesA_ = other.framingReleasesA_?.Clone();
        framingReleasesB_ = other.framingReleasesB_?.Clone();
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    public UpdateMass Clone() => new(this);

    // ── Fields ─────────────────────────────────────────────────────

    public const int IdFieldNumber = 1;
    private Uuid id_;
    public Uuid Id
    {
        get => id_;
        set => id_ = value;
    }

    public const int PrismsFieldNumber = 2;
    private static readonly FieldCodec<VolumePrism> _repeated_prisms_codec
        = FieldCodec.ForMessage(18, VolumePrism.Parser);
    private readonly RepeatedField<VolumePrism> prisms_ = new();
    public RepeatedField<VolumePrism> Prisms => prisms_;

    public const int NameFieldNumber = 3;
    private string name_ = "";
    public string Name
    {
        get => name_;
        set => name_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    public const int SlabSectionFieldNumber = 4;
    private Uuid slabSection_;
    public Uuid SlabSection
    {
        get => slabSection_;
        set => slabSection_ = value;
    }

    public const int ColumnSectionFieldNumber = 5;
    private Uuid columnSection_;
    public Uuid ColumnSection
    {
        get => columnSection_;
        set => columnSection_ = value;
    }

    public const int BaseSupportsFieldNumber = 6;
    private bool baseSupports_;
    public bool BaseSupports
    {
        get => baseSupports_;
        set => baseSupports_ = value;
    }

    public const int SlabsFieldNumber = 7;
    private static readonly FieldCodec<GeneratedSlab> _repeated_slabs_codec
        = FieldCodec.ForMessage(58, GeneratedSlab.Parser);
    private readonly RepeatedField<GeneratedSlab> slabs_ = new();
    public RepeatedField<GeneratedSlab> Slabs => slabs_;

    public const int ColumnsFieldNumber = 8;
    private static readonly FieldCodec<GeneratedColumn> _repeated_columns_codec
        = FieldCodec.ForMessage(66, GeneratedColumn.Parser);
    private readonly RepeatedField<GeneratedColumn> columns_ = new();
    public RepeatedField<GeneratedColumn> Columns => columns_;

    public const int OverridesFieldNumber = 9;
    private static readonly FieldCodec<CellOverride> _repeated_overrides_codec
        = FieldCodec.ForMessage(74, CellOverride.Parser);
    private readonly RepeatedField<CellOverride> overrides_ = new();
    public RepeatedField<CellOverride> Overrides => overrides_;

    public const int ExcludedLevelsFieldNumber = 10;
    private static readonly FieldCodec<Uuid> _repeated_excludedLevels_codec
        = FieldCodec.ForMessage(82, Uuid.Parser);
    private readonly RepeatedField<Uuid> excludedLevels_ = new();
    public RepeatedField<Uuid> ExcludedLevels => excludedLevels_;

    public const int ExcludedIntersectionsFieldNumber = 11;
    private static readonly FieldCodec<GridIntersection> _repeated_excludedIntersections_codec
        = FieldCodec.ForMessage(90, GridIntersection.Parser);
    private readonly RepeatedField<GridIntersection> excludedIntersections_ = new();
    public RepeatedField<GridIntersection> ExcludedIntersections => excludedIntersections_;

    public const int UnsupportedGridsFieldNumber = 12;
    private static readonly FieldCodec<Uuid> _repeated_unsupportedGrids_codec
        = FieldCodec.ForMessage(98, Uuid.Parser);
    private readonly RepeatedField<Uuid> unsupportedGrids_ = new();
    public RepeatedField<Uuid> UnsupportedGrids => unsupportedGrids_;

    public const int VoidCutterFieldNumber = 13;
    private bool voidCutter_;
    public bool VoidCutter
    {
        get => voidCutter_;
        set => voidCutter_ = value;
    }

    public const int ColumnReleasesAFieldNumber = 14;
    private EndReleases columnReleasesA_;
    public EndReleases ColumnReleasesA
    {
        get => columnReleasesA_;
        set => columnReleasesA_ = value;
    }

    public const int ColumnReleasesBFieldNumber = 15;
    private EndReleases columnReleasesB_;
    public EndReleases ColumnReleasesB
    {
        get => columnReleasesB_;
        set => columnReleasesB_ = value;
    }

    public const int FramingSectionFieldNumber = 16;
    private Uuid framingSection_;
    public Uuid FramingSection
    {
        get => framingSection_;
        set => framingSection_ = value;
    }

    public const int FramingRuleFieldNumber = 17;
    private FramingRule framingRule_;
    public FramingRule FramingRule
    {
        get => framingRule_;
        set => framingRule_ = value;
    }

    public const int FramingCountFieldNumber = 18;
    private uint framingCount_;
    public uint FramingCount
    {
        get => framingCount_;
        set => framingCount_ = value;
    }

    public const int FramingMaxSpacingFieldNumber = 19;
    private double framingMaxSpacing_;
    public double FramingMaxSpacing
    {
        get => framingMaxSpacing_;
        set => framingMaxSpacing_ = value;
    }

    public const int FramingSpanFlippedFieldNumber = 20;
    private bool framingSpanFlipped_;
    public bool FramingSpanFlipped
    {
        get => framingSpanFlipped_;
        set => framingSpanFlipped_ = value;
    }

    public const int FramingsFieldNumber = 21;
    private static readonly FieldCodec<GeneratedFraming> _repeated_framings_codec
        = FieldCodec.ForMessage(170, GeneratedFraming.Parser);
    private readonly RepeatedField<GeneratedFraming> framings_ = new();
    public RepeatedField<GeneratedFraming> Framings => framings_;

    public const int PrimaryBeamsFieldNumber = 22;
    private bool primaryBeams_;
    public bool PrimaryBeams
    {
        get => primaryBeams_;
        set => primaryBeams_ = value;
    }

    public const int BeamSectionFieldNumber = 23;
    private Uuid beamSection_;
    public Uuid BeamSection
    {
        get => beamSection_;
        set => beamSection_ = value;
    }

    public const int BeamsFieldNumber = 24;
    private static readonly FieldCodec<GeneratedBeam> _repeated_beams_codec
        = FieldCodec.ForMessage(194, GeneratedBeam.Parser);
    private readonly RepeatedField<GeneratedBeam> beams_ = new();
    public RepeatedField<GeneratedBeam> Beams => beams_;

    public const int FloorBlocksFieldNumber = 25;
    private static readonly FieldCodec<GeneratedFloorBlock> _repeated_floorBlocks_codec
        = FieldCodec.ForMessage(202, GeneratedFloorBlock.Parser);
    private readonly RepeatedField<GeneratedFloorBlock> floorBlocks_ = new();
    public RepeatedField<GeneratedFloorBlock> FloorBlocks => floorBlocks_;

    public const int UnblockedLevelsFieldNumber = 26;
    private static readonly FieldCodec<Uuid> _repeated_unblockedLevels_codec
        = FieldCodec.ForMessage(210, Uuid.Parser);
    private readonly RepeatedField<Uuid> unblockedLevels_ = new();
    public RepeatedField<Uuid> UnblockedLevels => unblockedLevels_;

    public const int BeamReleasesAFieldNumber = 27;
    private EndReleases beamReleasesA_;
    public EndReleases BeamReleasesA
    {
        get => beamReleasesA_;
        set => beamReleasesA_ = value;
    }

    public const int BeamReleasesBFieldNumber = 28;
    private EndReleases beamReleasesB_;
    public EndReleases BeamReleasesB
    {
        get => beamReleasesB_;
        set => beamReleasesB_ = value;
    }

    public const int FramingReleasesAFieldNumber = 29;
    private EndReleases framingReleasesA_;
    public EndReleases FramingReleasesA
    {
        get => framingReleasesA_;
        set => framingReleasesA_ = value;
    }

    public const int FramingReleasesBFieldNumber = 30;
    private EndReleases framingReleasesB_;
    public EndReleases FramingReleasesB
    {
        get => framingReleasesB_;
        set => framingReleasesB_ = value;
    }

    // ── Equality ───────────────────────────────────────────────────

    public override bool Equals(object other) => Equals(other as UpdateMass);

    public bool Equals(UpdateMass other)
    {
        if (other is null) return false;
        if (ReferenceEquals(other, this)) return true;
        if (!object.Equals(Id, other.Id)) return false;
        if (!prisms_.Equals(other.prisms_)) return false;
        if (Name != other.Name) return false;
        if (!object.Equals(SlabSection, other.SlabSection)) return false;
        if (!object.Equals(ColumnSection, other.ColumnSection)) return false;
        if (BaseSupports != other.BaseSupports) return false;
        if (!slabs_.Equals(other.slabs_)) return false;
        if (!columns_.Equals(other.columns_)) return false;
        if (!overrides_.Equals(other.overrides_)) return false;
        if (!excludedLevels_.Equals(other.excludedLevels_)) return false;
        if (!excludedIntersections_.Equals(other.excludedIntersections_)) return false;
        if (!unsupportedGrids_.Equals(other.unsupportedGrids_)) return false;
        if (VoidCutter != other.VoidCutter) return false;
        if (!object.Equals(ColumnReleasesA, other.ColumnReleasesA)) return false;
        if (!object.Equals(ColumnReleasesB, other.ColumnReleasesB)) return false;
        if (!object.Equals(FramingSection, other.FramingSection)) return false;
        if (FramingRule != other.FramingRule) return false;
        if (FramingCount != other.FramingCount) return false;
        if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(FramingMaxSpacing, other.FramingMaxSpacing)) return false;
        if (FramingSpanFlipped != other.FramingSpanFlipped) return false;
        if (!framings_.Equals(other.framings_)) return false;
        if (PrimaryBeams != other.PrimaryBeams) return false;
        if (!object.Equals(BeamSection, other.BeamSection)) return false;
        if (!beams_.Equals(other.beams_)) return false;
        if (!floorBlocks_.Equals(other.floorBlocks_)) return false;
        if (!unblockedLevels_.Equals(other.unblockedLevels_)) return false;
        if (!object.Equals(BeamReleasesA, other.BeamReleasesA)) return false;
        if (!object.Equals(BeamReleasesB, other.BeamReleasesB)) return false;
        if (!object.Equals(FramingReleasesA, other.FramingReleasesA)) return false;
        if (!object.Equals(FramingReleasesB, other.FramingReleasesB)) return false;
        return object.Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode()
    {
        int hash = 1;
        if (id_ != null) hash ^= Id.GetHashCode();
        hash ^= prisms_.GetHashCode();
        if (Name.Length != 0) hash ^= Name.GetHashCode();
        if (slabSection_ != null) hash ^= SlabSection.GetHashCode();
        if (columnSection_ != null) hash ^= ColumnSection.GetHashCode();
        if (BaseSupports) hash ^= BaseSupports.GetHashCode();
        hash ^= slabs_.GetHashCode();
        hash ^= columns_.GetHashCode();
        hash ^= overrides_.GetHashCode();
        hash ^= excludedLevels_.GetHashCode();
        hash ^= excludedIntersections_.GetHashCode();
        hash ^= unsupportedGrids_.GetHashCode();
        if (VoidCutter) hash ^= VoidCutter.GetHashCode();
        if (columnReleasesA_ != null) hash ^= ColumnReleasesA.GetHashCode();
        if (columnReleasesB_ != null) hash ^= ColumnReleasesB.GetHashCode();
        if (framingSection_ != null) hash ^= FramingSection.GetHashCode();
        if ((int)FramingRule != 0) hash ^= FramingRule.GetHashCode();
        if (FramingCount != 0) hash ^= FramingCount.GetHashCode();
        if (FramingMaxSpacing != 0d)
            hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(FramingMaxSpacing);
        if (FramingSpanFlipped) hash ^= FramingSpanFlipped.GetHashCode();
        hash ^= framings_.GetHashCode();
        if (PrimaryBeams) hash ^= PrimaryBeams.GetHashCode();
        if (beamSection_ != null) hash ^= BeamSection.GetHashCode();
        hash ^= beams_.GetHashCode();
        hash ^= floorBlocks_.GetHashCode();
        hash ^= unblockedLevels_.GetHashCode();
        if (beamReleasesA_ != null) hash ^= BeamReleasesA.GetHashCode();
        if (beamReleasesB_ != null) hash ^= BeamReleasesB.GetHashCode();
        if (framingReleasesA_ != null) hash ^= FramingReleasesA.GetHashCode();
        if (framingReleasesB_ != null) hash ^= FramingReleasesB.GetHashCode();
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    public override string ToString() => JsonFormatter.ToDiagnosticString(this);

    // ── Serialization ──────────────────────────────────────────────

    public void WriteTo(CodedOutputStream output) => output.WriteRawMessage(this);

    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (id_ != null)
        {
            output.WriteRawTag(10);
            output.WriteMessage(Id);
        }
        prisms_.WriteTo(ref output, _repeated_prisms_codec);
        if (Name.Length != 0)
        {
            output.WriteRawTag(26);
            output.WriteString(Name);
        }
        if (slabSection_ != null)
        {
            output.WriteRawTag(34);
            output.WriteMessage(SlabSection);
        }
        if (columnSection_ != null)
        {
            output.WriteRawTag(42);
            output.WriteMessage(ColumnSection);
        }
        if (BaseSupports)
        {
            output.WriteRawTag(48);
            output.WriteBool(BaseSupports);
        }
        slabs_.WriteTo(ref output, _repeated_slabs_codec);
        columns_.WriteTo(ref output, _repeated_columns_codec);
        overrides_.WriteTo(ref output, _repeated_overrides_codec);
        excludedLevels_.WriteTo(ref output, _repeated_excludedLevels_codec);
        excludedIntersections_.WriteTo(ref output, _repeated_excludedIntersections_codec);
        unsupportedGrids_.WriteTo(ref output, _repeated_unsupportedGrids_codec);
        if (VoidCutter)
        {
            output.WriteRawTag(104);
            output.WriteBool(VoidCutter);
        }
        if (columnReleasesA_ != null)
        {
            output.WriteRawTag(114);
            output.WriteMessage(ColumnReleasesA);
        }
        if (columnReleasesB_ != null)
        {
            output.WriteRawTag(122);
            output.WriteMessage(ColumnReleasesB);
        }
        if (framingSection_ != null)
        {
            output.WriteRawTag(130, 1);
            output.WriteMessage(FramingSection);
        }
        if ((int)FramingRule != 0)
        {
            output.WriteRawTag(136, 1);
            output.WriteEnum((int)FramingRule);
        }
        if (FramingCount != 0)
        {
            output.WriteRawTag(144, 1);
            output.WriteUInt32(FramingCount);
        }
        if (FramingMaxSpacing != 0d)
        {
            output.WriteRawTag(153, 1);
            output.WriteDouble(FramingMaxSpacing);
        }
        if (FramingSpanFlipped)
        {
            output.WriteRawTag(160, 1);
            output.WriteBool(FramingSpanFlipped);
        }
        framings_.WriteTo(ref output, _repeated_framings_codec);
        if (PrimaryBeams)
        {
            output.WriteRawTag(176, 1);
            output.WriteBool(PrimaryBeams);
        }
        if (beamSection_ != null)
        {
            output.WriteRawTag(186, 1);
            output.WriteMessage(BeamSection);
        }
        beams_.WriteTo(ref output, _repeated_beams_codec);
        floorBlocks_.WriteTo(ref output, _repeated_floorBlocks_codec);
        unblockedLevels_.WriteTo(ref output, _repeated_unblockedLevels_codec);
        if (beamReleasesA_ != null)
        {
            output.WriteRawTag(218, 1);
            output.WriteMessage(BeamReleasesA);
        }
        if (beamReleasesB_ != null)
        {
            output.WriteRawTag(226, 1);
            output.WriteMessage(BeamReleasesB);
        }
        if (framingReleasesA_ != null)
        {
            output.WriteRawTag(234, 1);
            output.WriteMessage(FramingReleasesA);
        }
        if (framingReleasesB_ != null)
        {
            output.WriteRawTag(242, 1);
            output.WriteMessage(FramingReleasesB);
        }
        _unknownFields?.WriteTo(ref output);
    }

    public int CalculateSize()
    {
        int size = 0;
        if (id_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(Id);
        size += prisms_.CalculateSize(_repeated_prisms_codec);
        if (Name.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Name);
        if (slabSection_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(SlabSection);
        if (columnSection_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(ColumnSection);
        if (BaseSupports) size += 1 + 1;
        size += slabs_.CalculateSize(_repeated_slabs_codec);
        size += columns_.CalculateSize(_repeated_columns_codec);
        size += overrides_.CalculateSize(_repeated_overrides_codec);
        size += excludedLevels_.CalculateSize(_repeated_excludedLevels_codec);
        size += excludedIntersections_.CalculateSize(_repeated_excludedIntersections_codec);
        size += unsupportedGrids_.CalculateSize(_repeated_unsupportedGrids_codec);
        if (VoidCutter) size += 1 + 1;
        if (columnReleasesA_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(ColumnReleasesA);
        if (columnReleasesB_ != null) size += 1 + CodedOutputStream.ComputeMessageSize(ColumnReleasesB);
        if (framingSection_ != null) size += 2 + CodedOutputStream.ComputeMessageSize(FramingSection);
        if ((int)FramingRule != 0) size += 2 + CodedOutputStream.ComputeEnumSize((int)FramingRule);
        if (FramingCount != 0) size += 2 + CodedOutputStream.ComputeUInt32Size(FramingCount);
        if (FramingMaxSpacing != 0d) size += 2 + 8;
        if (FramingSpanFlipped) size += 2 + 1;
        size += framings_.CalculateSize(_repeated_framings_codec);
        if (PrimaryBeams) size += 2 + 1;
        if (beamSection_ != null) size += 2 + CodedOutputStream.ComputeMessageSize(BeamSection);
        size += beams_.CalculateSize(_repeated_beams_codec);
        size += floorBlocks_.CalculateSize(_repeated_floorBlocks_codec);
        size += unblockedLevels_.CalculateSize(_repeated_unblockedLevels_codec);
        if (beamReleasesA_ != null) size += 2 + CodedOutputStream.ComputeMessageSize(BeamReleasesA);
        if (beamReleasesB_ != null) size += 2 + CodedOutputStream.ComputeMessageSize(BeamReleasesB);
        if (framingReleasesA_ != null) size += 2 + CodedOutputStream.ComputeMessageSize(FramingReleasesA);
        if (framingReleasesB_ != null) size += 2 + CodedOutputStream.ComputeMessageSize(FramingReleasesB);
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    // ── Merging ────────────────────────────────────────────────────

    public void MergeFrom(UpdateMass other)
    {
        if (other == null) return;

        if (other.id_ != null)
        {
            id_ ??= new Uuid();
            Id.MergeFrom(other.Id);
        }
        prisms_.Add(other.prisms_);
        if (other.Name.Length != 0) Name = other.Name;
        if (other.slabSection_ != null)
        {
            slabSection_ ??= new Uuid();
            SlabSection.MergeFrom(other.SlabSection);
        }
        if (other.columnSection_ != null)
        {
            columnSection_ ??= new Uuid();
            ColumnSection.MergeFrom(other.ColumnSection);
        }
        if (other.BaseSupports) BaseSupports = other.BaseSupports;
        slabs_.Add(other.slabs_);
        columns_.Add(other.columns_);
        overrides_.Add(other.overrides_);
        excludedLevels_.Add(other.excludedLevels_);
        excludedIntersections_.Add(other.excludedIntersections_);
        unsupportedGrids_.Add(other.unsupportedGrids_);
        if (other.VoidCutter) VoidCutter = other.VoidCutter;
        if (other.columnReleasesA_ != null)
        {
            columnReleasesA_ ??= new EndReleases();
            ColumnReleasesA.MergeFrom(other.ColumnReleasesA);
        }
        if (other.columnReleasesB_ != null)
        {
            columnReleasesB_ ??= new EndReleases();
            ColumnReleasesB.MergeFrom(other.ColumnReleasesB);
        }
        if (other.framingSection_ != null)
        {
            framingSection_ ??= new Uuid();
            FramingSection.MergeFrom(other.FramingSection);
        }
        if ((int)other.FramingRule != 0) FramingRule = other.FramingRule;
        if (other.FramingCount != 0) FramingCount = other.FramingCount;
        if (other.FramingMaxSpacing != 0d) FramingMaxSpacing = other.FramingMaxSpacing;
        if (other.FramingSpanFlipped) FramingSpanFlipped = other.FramingSpanFlipped;
        framings_.Add(other.framings_);
        if (other.PrimaryBeams) PrimaryBeams = other.PrimaryBeams;
        if (other.beamSection_ != null)
        {
            beamSection_ ??= new Uuid();
            BeamSection.MergeFrom(other.BeamSection);
        }
        beams_.Add(other.beams_);
        floorBlocks_.Add(other.floorBlocks_);
        unblockedLevels_.Add(other.unblockedLevels_);
        if (other.beamReleasesA_ != null)
        {
            beamReleasesA_ ??= new EndReleases();
            BeamReleasesA.MergeFrom(other.BeamReleasesA);
        }
        if (other.beamReleasesB_ != null)
        {
            beamReleasesB_ ??= new EndReleases();
            BeamReleasesB.MergeFrom(other.BeamReleasesB);
        }
        if (other.framingReleasesA_ != null)
        {
            framingReleasesA_ ??= new EndReleases();
            FramingReleasesA.MergeFrom(other.FramingReleasesA);
        }
        if (other.framingReleasesB_ != null)
        {
            framingReleasesB_ ??= new EndReleases();
            FramingReleasesB.MergeFrom(other.FramingReleasesB);
        }
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(CodedInputStream input) => input.ReadRawMessage(this);

    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            // End-group tag: stop reading this message.
            if ((tag & 7) == 4) return;

            switch (tag)
            {
                case 10:
                    id_ ??= new Uuid();
                    input.ReadMessage(Id);
                    break;
                case 18:
                    prisms_.AddEntriesFrom(ref input, _repeated_prisms_codec);
                    break;
                case 26:
                    Name = input.ReadString();
                    break;
                case 34:
                    slabSection_ ??= new Uuid();
                    input.ReadMessage(SlabSection);
                    break;
                case 42:
                    columnSection_ ??= new Uuid();
                    input.ReadMessage(ColumnSection);
                    break;
                case 48:
                    BaseSupports = input.ReadBool();
                    break;
                case 58:
                    slabs_.AddEntriesFrom(ref input, _repeated_slabs_codec);
                    break;
                case 66:
                    columns_.AddEntriesFrom(ref input, _repeated_columns_codec);
                    break;
                case 74:
                    overrides_.AddEntriesFrom(ref input, _repeated_overrides_codec);
                    break;
                case 82:
                    excludedLevels_.AddEntriesFrom(ref input, _repeated_excludedLevels_codec);
                    break;
                case 90:
                    excludedIntersections_.AddEntriesFrom(ref input, _repeated_excludedIntersections_codec);
                    break;
                case 98:
                    unsupportedGrids_.AddEntriesFrom(ref input, _repeated_unsupportedGrids_codec);
                    break;
                case 104:
                    VoidCutter = input.ReadBool();
                    break;
                case 114:
                    columnReleasesA_ ??= new EndReleases();
                    input.ReadMessage(ColumnReleasesA);
                    break;
                case 122:
                    columnReleasesB_ ??= new EndReleases();
                    input.ReadMessage(ColumnReleasesB);
                    break;
                case 130:
                    framingSection_ ??= new Uuid();
                    input.ReadMessage(FramingSection);
                    break;
                case 136:
                    FramingRule = (global::Belnoto.Model.V1.FramingRule)input.ReadEnum();
                    break;
                case 144:
                    FramingCount = input.ReadUInt32();
                    break;
                case 153:
                    FramingMaxSpacing = input.ReadDouble();
                    break;
                case 160:
                    FramingSpanFlipped = input.ReadBool();
                    break;
                case 170:
                    framings_.AddEntriesFrom(ref input, _repeated_framings_codec);
                    break;
                case 176:
                    PrimaryBeams = input.ReadBool();
                    break;
                case 186:
                    beamSection_ ??= new Uuid();
                    input.ReadMessage(BeamSection);
                    break;
                case 194:
                    beams_.AddEntriesFrom(ref input, _repeated_beams_codec);
                    break;
                case 202:
                    floorBlocks_.AddEntriesFrom(ref input, _repeated_floorBlocks_codec);
                    break;
                case 210:
                    unblockedLevels_.AddEntriesFrom(ref input, _repeated_unblockedLevels_codec);
                    break;
                case 218:
                    beamReleasesA_ ??= new EndReleases();
                    input.ReadMessage(BeamReleasesA);
                    break;
                case 226:
                    beamReleasesB_ ??= new EndReleases();
                    input.ReadMessage(BeamReleasesB);
                    break;
                case 234:
                    framingReleasesA_ ??= new EndReleases();
                    input.ReadMessage(FramingReleasesA);
                    break;
                case 242:
                    framingReleasesB_ ??= new EndReleases();
                    input.ReadMessage(FramingReleasesB);
                    break;
                default:
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
            }
        }
    }
}
