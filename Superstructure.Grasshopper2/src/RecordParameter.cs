using Grasshopper2.Data;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using GrasshopperIO;
using Places2 = Superstructure.Grasshopper2.Places;
using Rs = Superstructure.Contracts.RecordParams;
using Rhino;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// Every Superstructure value between components: a parameter that only accepts the matching
/// record, with the record's own icon.
/// </summary>
public abstract class RecordParameter<T> : Parameter<T>
{
    protected abstract RecordParam Record { get; }

    protected RecordParameter(RecordParam record)
        : base(Places2.Nomen(record.Name, record.Description, "Params"), (Access)0)
    {
        // A newly placed parameter is named with the record's nickname.
        UserName = record.Nickname;
    }

    // A parameter loads by having an empty one constructed through this constructor and then
    // reading its state.
    protected RecordParameter(IReader reader) : base(reader) { }

    /// <summary>
    /// A record without its own icon falls back to the base parameter's icon.
    /// </summary>
    protected override IIcon? IconInternal =>
        Icons.Get("param_" + Record.Icon) ?? base.IconInternal;
}

/// <summary>The model box's parameter, whose values are <see cref="ModelVersion"/> records, with its own icon.</summary>
[IoId("8e3f5a1c-2b7d-4c96-a0e4-6d9f1b3c7a52")]
public sealed class ModelParameter : RecordParameter<ModelVersion>
{
    /// <summary>
    /// The parameterless constructor is used for a newly placed parameter; the reader constructor
    /// is used for one loaded from a file.
    /// </summary>
    public ModelParameter() : base(Rs.Model) { }
    public ModelParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.Model;
    // The dark theme gets the lighter variant of the icon.
    protected override IIcon? IconInternal =>
        Icons.Get(global::Grasshopper2.Settings.DarkMode.Value ? "param_superstructure_dark" : "param_superstructure") ?? base.IconInternal;
}

/// <summary>The material box's parameter, whose values are <see cref="MaterialSpec"/> records.</summary>
[IoId("dd8d4fd4-d34c-4c78-b77b-43892268997e")]
public sealed class MaterialParameter : RecordParameter<MaterialSpec>
{
    public MaterialParameter() : base(Rs.Material) { }
    public MaterialParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.Material;
}

/// <summary>The profile box's parameter, whose values are <see cref="ProfileSpec"/> records.</summary>
[IoId("5c26e6bc-bf17-4bb9-b65a-cbfd3636cff1")]
public sealed class ProfileParameter : RecordParameter<ProfileSpec>
{
    public ProfileParameter() : base(Rs.Profile) { }
    public ProfileParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.Profile;
}

/// <summary>The section box's parameter, whose values are <see cref="SectionSpec"/> records.</summary>
[IoId("3ad2685c-a9a1-4f45-b275-5a4a82d1c5df")]
public sealed class SectionParameter : RecordParameter<SectionSpec>
{
    public SectionParameter() : base(Rs.Section) { }
    public SectionParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.Section;
}

/// <summary>The section details box's parameter, whose values are <see cref="SectionDetailsSpec"/> records.</summary>
[IoId("daa1a7c8-9d5b-441f-857f-75b6ee6fac1b")]
public sealed class SectionDetailsParameter : RecordParameter<SectionDetailsSpec>
{
    public SectionDetailsParameter() : base(Rs.SectionDetails) { }
    public SectionDetailsParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.SectionDetails;
}

/// <summary>The block box's parameter, whose values are <see cref="BlockSpec"/> records.</summary>
[IoId("6f0d9a3e-5b27-4c81-9e46-a1c38d7b2f05")]
public sealed class BlockParameter : RecordParameter<BlockSpec>
{
    public BlockParameter() : base(Rs.Block) { }
    public BlockParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.Block;
}

/// <summary>The framing details box's parameter, whose values are <see cref="FramingDetails"/> records.</summary>
[IoId("5d0f7b2e-8c31-4a96-b4d7-2e9a61c3f085")]
public sealed class FramingDetailsParameter : RecordParameter<FramingDetails>
{
    public FramingDetailsParameter() : base(Rs.FramingDetails) { }
    public FramingDetailsParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.FramingDetails;
}

/// <summary>The mass details box's parameter, whose values are <see cref="MassDetails"/> records.</summary>
[IoId("c2a94e61-7f38-4b0d-9e15-a86d3b27f4c9")]
public sealed class MassDetailsParameter : RecordParameter<MassDetails>
{
    public MassDetailsParameter() : base(Rs.MassDetails) { }
    public MassDetailsParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.MassDetails;
}

/// <summary>The member details box's parameter, whose values are <see cref="MemberDetails"/> records.</summary>
[IoId("ebb35be5-a897-4b05-aa88-3c4aa1dd474d")]
public sealed class MemberDetailsParameter : RecordParameter<MemberDetails>
{
    public MemberDetailsParameter() : base(Rs.MemberDetails) { }
    public MemberDetailsParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.MemberDetails;
}

/// <summary>The restraint release box's parameter, whose values are <see cref="RestraintRelease"/> records.</summary>
[IoId("d9e5a06e-9b1e-48fa-83fb-afcd00523b0b")]
public sealed class RestraintReleaseParameter : RecordParameter<RestraintRelease>
{
    public RestraintReleaseParameter() : base(Rs.RestraintRelease) { }
    public RestraintReleaseParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.RestraintRelease;
}

/// <summary>The combination box's parameter, whose values carry <see cref="CombinationSpec"/> records.</summary>
[IoId("979812c7-997b-4a7c-bdf2-e84c384af197")]
public sealed class CombinationParameter : RecordParameter<CombinationSpec>
{
    public CombinationParameter() : base(Rs.Combination) { }
    public CombinationParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.Combination;
}

/// <summary>The load case box's parameter, whose values carry <see cref="LoadCaseSpec"/> records.</summary>
[IoId("04710bb8-8a98-49a1-8c79-6451cfd25788")]
public sealed class LoadCaseParameter : RecordParameter<LoadCaseSpec>
{
    public LoadCaseParameter() : base(Rs.LoadCase) { }
    public LoadCaseParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.LoadCase;
}

/// <summary>The load details box's parameter, whose values carry <see cref="LoadDetails"/> records.</summary>
[IoId("5b0e2c61-8f3a-4d7e-9a14-c6e0b83f2d95")]
public sealed class LoadDetailsParameter : RecordParameter<LoadDetails>
{
    public LoadDetailsParameter() : base(Rs.LoadDetails) { }
    public LoadDetailsParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.LoadDetails;
}

/// <summary>The result box's parameter, whose values are <see cref="SurfaceResult"/> readings.</summary>
[IoId("0c4b8f2e-7a1d-4e59-9b36-5f2d8a6c1e47")]
public sealed class ResultParameter : RecordParameter<SurfaceResult>
{
    public ResultParameter() : base(Rs.Result) { }
    public ResultParameter(IReader reader) : base(reader) { }
    protected override RecordParam Record => Rs.Result;
}
