using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>A line member: beam, column or brace.</summary>
public sealed class LineMemberParam : ElementParam<LineMemberGoo>
{
    public LineMemberParam()
        : base("Line member", Nicknames.Of("Line member"),
               "Beam, column or brace. A line, polyline or arc becomes one.",
               new System.Guid("2ef4e1b2-3605-4106-9a1d-d6b7eb1b3e98"), "line_member") { }
}

public sealed class SurfaceMemberParam : ElementParam<SurfaceMemberGoo>
{
    public SurfaceMemberParam()
        : base("Surface member", Nicknames.Of("Surface member"),
               "Slab, wall or plate. A planar surface becomes one.",
               new System.Guid("d77fa3f2-6fb6-47b5-9e7a-d2460f644d2e"), "slab") { }
}

public sealed class NodeParam : ElementParam<NodeGoo>
{
    public NodeParam()
        : base("Node", Nicknames.Of("Node"), "Node. A point becomes one.",
               new System.Guid("cb575b29-6871-4b70-95dc-f0e936348000"), "node") { }
}

public sealed class SupportParam : ElementParam<SupportGoo>
{
    /// <summary>
    /// Unlike its siblings, the nickname is a fixed literal rather than taken from Nicknames.
    /// </summary>
    public SupportParam() : base("Support", "Sp",
        "Point support, edge support or elastic foundation. A transform moves point supports only; the others follow their surface member.",
        new System.Guid("2b54bff9-bdc2-4aa8-86ea-acf14476546e"), "pin_support") { }
}

/// <summary>
/// A support's restraint, or a member's release: six directions each true, false or a spring, as one
/// value. When it has names to choose from, a menu item adds a value list of them.
/// </summary>
public sealed class RestraintReleaseParam : SpecParam<RestraintReleaseGoo>, IListInput
{
    /// <summary>The names a value can be.</summary>
    public System.Collections.Generic.IReadOnlyList<string> Names { get; init; } = [];

    public RestraintReleaseParam()
        : base("Restraint/release", Nicknames.Of("Restraint/release"),
               "Six directions, each true, false or a spring: what a support restrains, or what a member's end releases.",
               new System.Guid("d9e5a06e-9b1e-48fa-83fb-afcd00523b0b"), "restraint_release") { }

    /// <summary>One that already holds the named restraint or release.</summary>
    public static RestraintReleaseParam Holding(System.Collections.Generic.IReadOnlyList<string> names,
                                                string name)
    {
        // Names must be set before the data, since WantsList and the value list both read them.
        var p = new RestraintReleaseParam { Names = names };
        // The persisted value makes WantsList true whenever names were given.
        p.SetPersistentData(new RestraintReleaseGoo(RestraintRelease.Named(name)));
        return p;
    }

    /// <summary>Whether this parameter was read back from a file.</summary>
    public bool Restored { get; private set; }

    /// <summary>
    /// Settable from outside; nothing in this class reads it.
    /// </summary>
    public bool Offered { get; set; }

    /// <summary>
    /// A list is wanted only with names to choose from and a value already held to preselect.
    /// </summary>
    public bool WantsList => Names.Count > 0 && PersistentData.DataCount > 0;

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
        // Set before the base read, so it is true even if reading fails.
        Restored = true;
        return base.Read(reader);
    }

    public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
        base.AppendAdditionalMenuItems(menu);
        // Without names there is nothing to list, so no separator or item is added.
        if (Names.Count == 0) return;
        GH_DocumentObject.Menu_AppendSeparator(menu);
        // Enabled only on an unwired input, since a value list would otherwise compete with an
        // existing source.
        GH_DocumentObject.Menu_AppendItem(menu, "Add value list", (_, _) => ValueListMaker.AddNow(this),
                                  Kind == GH_ParamKind.input && SourceCount == 0);
    }

    public void AddValueList(GH_Document doc, global::Grasshopper.Kernel.Undo.GH_UndoRecord record)
        => ValueListMaker.Add(this, FillList, doc, record);

    /// <summary>
    /// Preselects the word of the first persisted value, or nothing when there is none.
    /// </summary>
    private void FillList(GH_ValueList list)
        => ValueListMaker.Fill(list, Names,
            PersistentData.DataCount > 0 ? PersistentData.get_FirstItem(true)?.Value?.Word : null);
}

/// <summary>Type, rotation, offset, label and the rest of a member's details, as one value.</summary>
public sealed class MemberDetailsParam : SpecParam<MemberDetailsGoo>
{
    public MemberDetailsParam()
        : base("Member details", Nicknames.Of("Member details"),
               "Type, rotation, offset, label and the rest of a member's details.",
               new System.Guid("ebb35be5-a897-4b05-aa88-3c4aa1dd474d"), "line_member") { }
}

/// <summary>A line section or a surface section.</summary>
public sealed class SectionParam : SpecParam<SectionGoo>
{
    /// <summary>
    /// Uses a fixed nickname, unlike most parameters here, which take theirs from Nicknames.
    /// </summary>
    public SectionParam()
        : base("Section", "Sec", "Line section or surface section.",
               new System.Guid("3ad2685c-a9a1-4f45-b275-5a4a82d1c5df"), "section") { }
}

public sealed class ProfileParam : SpecParam<ProfileGoo>
{
    public ProfileParam()
        : base("Profile", Nicknames.Of("Profile"), "Cross-section profile.",
               new System.Guid("5c26e6bc-bf17-4bb9-b65a-cbfd3636cff1"), "profile") { }
}

public sealed class MaterialParam : SpecParam<MaterialGoo>
{
    public MaterialParam()
        : base("Material", Nicknames.Of("Material"), "Material.",
               new System.Guid("dd8d4fd4-d34c-4c78-b77b-43892268997e"), "material") { }
}

/// <summary>Section category, offset, mark and label: what beside a profile a section is made of.</summary>
public sealed class SectionDetailsParam : SpecParam<SectionDetailsGoo>
{
    public SectionDetailsParam()
        : base("Section details", Nicknames.Of("Section details"),
               "Category, offset, mark and label of a section.",
               new System.Guid("daa1a7c8-9d5b-441f-857f-75b6ee6fac1b"), "section") { }
}

/// <summary>A load case, or the name of one.</summary>
public sealed class LoadCaseParam : SpecParam<LoadCaseGoo>
{
    public LoadCaseParam()
        : base("Load case", Nicknames.Of("Load case"), "Load case, or the name of one.",
               new System.Guid("04710bb8-8a98-49a1-8c79-6451cfd25788"), "load_case") { }
}

public sealed class CombinationParam : SpecParam<CombinationGoo>
{
    public CombinationParam()
        : base("Combination", Nicknames.Of("Combination"), "Load combination.",
               new System.Guid("979812c7-997b-4a7c-bdf2-e84c384af197"), "load_combination") { }
}

/// <summary>A point, line, member point or area load, a settlement, or gravity.</summary>
public sealed class LoadParam : SpecParam<LoadGoo>
{
    public LoadParam()
        : base("Load", Nicknames.Of("Load"),
               "Point, line, member point or area load, a settlement, or gravity.",
               new System.Guid("aa7ea11c-cba3-4602-a1b2-500811a5b27c"), "point_load") { }
}

/// <summary>A load's details: varying or partial load, axes, moments, offset and pattern, as one value.</summary>
public sealed class LoadDetailsParam : SpecParam<LoadDetailsGoo>
{
    /// <summary>
    /// Shares the point_load icon with LoadParam, so only name and description set the two apart in
    /// the palette.
    /// </summary>
    public LoadDetailsParam()
        : base("Load details", Nicknames.Of("Load details"),
               "Varying or partial load, axes, moments, offset and pattern of a load.",
               new System.Guid("5b0e2c61-8f3a-4d7e-9a14-c6e0b83f2d95"), "point_load") { }
}

/// <summary>
/// A solid that cuts openings through surface members, or a void through masses.
/// </summary>
public sealed class VoidCutterParam : ElementParam<VoidCutterGoo>
{
    public VoidCutterParam()
        : base("Void cutter", Nicknames.Of("Void cutter"),
               "Solid that cuts openings through surface members, or a void through masses.",
               new System.Guid("eb662e6b-6b8c-4064-8f45-1094f43f3cf8"), "void") { }
}

/// <summary>
/// A mass: solids the app turns into slabs, columns and beams.
/// </summary>
public sealed class MassParam : ElementParam<MassGoo>
{
    public MassParam()
        : base("Mass", Nicknames.Of("Mass"), "Solids the app turns into slabs, columns and beams.",
               new System.Guid("166777f5-2de2-4169-b7c3-25b188f483da"), "massing") { }
}

/// <summary>
/// A framing: a four-sided bay the app lays secondary beams in.
/// </summary>
public sealed class FramingParam : ElementParam<FramingGoo>
{
    public FramingParam()
        : base("Framing", Nicknames.Of("Framing"), "Four-sided bay the app lays secondary beams in.",
               new System.Guid("8c8d37f9-4412-4816-8711-119366118414"), "framing") { }
}

/// <summary>A gridline, or a level: one line of a grid, its spec.</summary>
public sealed class GridlineParam : SpecParam<GridlineGoo>
{
    public GridlineParam()
        : base("Gridline", Nicknames.Of("Gridline"), "Gridline or level.",
               new System.Guid("a48ab4e3-9319-4674-9d2c-60a2228e4a0d"), "gridline") { }
}

/// <summary>A grid series: the local frame gridlines are set out from.</summary>
public sealed class GridSeriesParam : SpecParam<GridSeriesGoo>
{
    public GridSeriesParam()
        : base("Grid series", Nicknames.Of("Grid series"), "Local frame that gridlines are set out from.",
               new System.Guid("182ac7ff-4454-466e-bfb0-c98e856eb12a"), "grid") { }
}

/// <summary>How secondary beams are laid in a framing or a mass, as one value.</summary>
public sealed class FramingDetailsParam : SpecParam<FramingDetailsGoo>
{
    public FramingDetailsParam()
        : base("Framing details", Nicknames.Of("Framing details"),
               "How secondary beams are laid in a framing or a mass.",
               new System.Guid("5d0f7b2e-8c31-4a96-b4d7-2e9a61c3f085"), "framing") { }
}

/// <summary>A mass's options: base supports, exclusions, releases and name, as one value.</summary>
public sealed class MassDetailsParam : SpecParam<MassDetailsGoo>
{
    public MassDetailsParam()
        : base("Mass details", Nicknames.Of("Mass details"),
               "Base supports, exclusions, releases and name of a mass.", new System.Guid("c2a94e61-7f38-4b0d-9e15-a86d3b27f4c9"), "massing") { }
}
