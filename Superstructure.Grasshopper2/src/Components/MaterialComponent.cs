using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Doc;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.UI.Icon;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// One kind of material picked by its grade's name — steel, concrete or timber — carrying the
/// grade's properties where the app's tables have them; left unwired, the kind's suggested grade
/// is used.
/// </summary>
public abstract class GradeComponent : Component
{
    protected GradeComponent(string name, string description)
        : base(Places.Nomen(
            name: name,
            info: description,
            group: "Properties",
            twin: null)) =>
        Threading = ThreadingState.InsideSolution;

    /// <summary>The kind this component builds.</summary>
    protected abstract MaterialKind Kind { get; }

    /// <summary>The suggested grade, used when none is wired in.</summary>
    protected abstract string DefaultGrade { get; }

    /// <summary>A material component read back from IO; offers the latest kept grades.</summary>
    protected GradeComponent(GrasshopperIO.IReader reader) : base(reader)
    {
        // Set again here, as the IO constructor does not go through the one that sets it.
        Threading = ThreadingState.InsideSolution;
        // A record without a text grade input is left without presets.
        if (Parameters is { InputCount: > 0 } && Parameters.Input(0) is TextParameter grade)
            OfferGrades(grade);
    }

    private void OfferGrades(TextParameter grade) =>
        ChoicePresets.Set(grade, AppNames.Grades(KeptTables.Latest(), Kind));

    /// <summary>The app's icon.</summary>
    protected override IIcon IconInternal => Icons.Get(Kind switch
    {
        MaterialKind.Steel => "steel",
        MaterialKind.Timber => "timber",
        _ => "material",
    }) ?? base.IconInternal;

    protected override void AddInputs(InputAdder inputs)
    {
        // This kind's grades are offered from the latest kept tables.
        var grade = inputs.AddText(
            name: "Grade",
            nickname: "Gr",
            description: $"Grade of the {Kind.ToString().ToLowerInvariant()}, by name. Default: {DefaultGrade}.",
            access: global::Grasshopper2.Parameters.Access.Item,
            requirement: global::Grasshopper2.Parameters.Requirement.MustExist);
        grade.Set(DefaultGrade);
        OfferGrades(grade);
    }

    protected override void AddOutputs(OutputAdder outputs) =>
        outputs.AddGeneric(
            name: "Material",
            nickname: Nicknames.Of("Material"),
            description: $"{Kind} material with the grade's properties.",
            access: global::Grasshopper2.Parameters.Access.Item);

    protected override void Process(IDataAccess access)
    {
        // A blank grade counts as unwired, so "  " gives the default grade.
        if (!access.GetItem(0, out string? grade) || string.IsNullOrWhiteSpace(grade))
            grade = DefaultGrade;

        // Neither tables nor a reason why they could not be read yet: nothing to make.
        var tables = AppData.Tables(access, Document, out var read);
        // With the tables still loading and no failure to report, the output stays empty rather
        // than carrying a material without properties.
        if (tables is null && read is null)
            return;

        // A key for this item's material.
        var coverage = access.CoverageOut(0);
        // The key is built from the component, the branch and the item index, so each item gets
        // its own material and keeps it across solutions while its position holds.
        var key = ItemKeys.Position(InstanceId, 0, $"{{{coverage.TwigIndex}}}", coverage.ItemIndex, "material", 0);

        // Tables may be null here when reading failed; a material can still be made, without
        // properties.
        var made = GradeMaterials.Make(key, Kind, grade, tables, out var remark);
        if (made is null)
        {
            access.AddError("Grade", $"Grade: {remark}");
            return;
        }

        // Made without properties: the remark says why, from the read reason.
        if (made.Properties is null)
            access.AddRemark("Grade", GradeMaterials.NoPropertiesYet(read));
        access.SetItem(0, made);
    }

    protected override void PostProcess(Solution solution, FleetingCustomData customData)
    {
        base.PostProcess(solution, customData);

        // Offer the document's grade names once its tables are kept.
        if (Parameters is not { InputCount: > 0 } || Parameters.Input(0) is not TextParameter grade)
            return;
        // Until the document's tables are kept, the grades offered from the latest kept tables
        // stay.
        if (AppData.Kept(Document) is { } tables)
            ChoicePresets.Set(grade, tables.GradeNames(Kind));
    }
}

/// <summary>Steel by grade (EN 1993-1-1).</summary>
[IoId("bae348db-b5bb-45d9-80ca-0a4b722acd76")]
public sealed class SteelComponent : GradeComponent
{
    /// <summary>Steel of the given grade.</summary>
    public SteelComponent()
        : base(
            name: "Steel",
            description: "Create a steel material from its grade (EN 1993-1-1).") { }

    /// <summary>Steel read back from IO.</summary>
    public SteelComponent(GrasshopperIO.IReader reader) : base(reader) { }

    protected override MaterialKind Kind => MaterialKind.Steel;

    protected override string DefaultGrade => "S355";
}

/// <summary>Concrete by strength class (EN 1992-1-1).</summary>
[IoId("9606571d-157b-4cc5-a36b-c7fbb7074a43")]
public sealed class ConcreteComponent : GradeComponent
{
    /// <summary>Concrete of the given grade.</summary>
    public ConcreteComponent()
        : base(
            name: "Concrete",
            description: "Create a concrete material from its strength class (EN 1992-1-1).") { }

    /// <summary>Concrete read back from IO.</summary>
    public ConcreteComponent(GrasshopperIO.IReader reader) : base(reader) { }

    protected override MaterialKind Kind => MaterialKind.Concrete;

    protected override string DefaultGrade => "C30/37";
}

/// <summary>Timber by strength class (EN 338 or EN 14080).</summary>
[IoId("4bd75027-1d48-49c6-a993-a78f041e175e")]
public sealed class TimberComponent : GradeComponent
{
    /// <summary>Timber of the given grade.</summary>
    public TimberComponent()
        : base(
            name: "Timber",
            description: "Create a timber material from its strength class (EN 338 or EN 14080).") { }

    /// <summary>Timber read back from IO.</summary>
    public TimberComponent(GrasshopperIO.IReader reader) : base(reader) { }

    protected override MaterialKind Kind => MaterialKind.Timber;

    protected override string DefaultGrade => "C24";
}

/// <summary>
/// A <see cref="MaterialSpec">material</see> and its <see cref="MaterialPropertiesSpec">properties</see>,
/// passed through the material table.
/// </summary>
[IoId("61301353-fbc5-44e8-90ad-cd43e040867b")]
public sealed class MaterialPropertiesComponent
    : PassThroughComponent<MaterialSpec>
{
    /// <summary>A new material properties component.</summary>
    public MaterialPropertiesComponent() : base(MaterialObject.Table, "Properties") { }

    /// <summary>A material properties component read back from IO.</summary>
    public MaterialPropertiesComponent(IReader reader) : base(reader) { }

    protected override PassThrough<MaterialSpec> Table => MaterialObject.Table;

    /// <summary>The app's icon.</summary>
    protected override string IconName => "material_properties";
}
