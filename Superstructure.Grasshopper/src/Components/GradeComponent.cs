/*
 * Builds a steel, concrete or timber material from a grade name. The Grade input is a dropdown
 * whose items come from the grade table cached for the document. SolveInstance gets the tables
 * through AppData.Tables, which reads them once per document and caches them. It refreshes the
 * dropdown once tables exist, then hands the name, the kind and the tables (possibly null) to
 * GradeMaterials.Make. Each subclass supplies only its kind, default grade, names and GUID.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// A steel, concrete or timber material from its grade, and the grade's properties with it.
/// One grade component per kind: the grade names come from the app's table, read at solve time
/// and cached per document; with no tables the material carries the grade's name.
/// </summary>
public abstract class GradeComponent : GH_Component
{
    /// <summary>
    /// Chooses which grade list Names reads, the icon, and the kind named in the parameter
    /// descriptions.
    /// </summary>
    protected abstract MaterialKind Kind { get; }
    protected abstract string DefaultGrade { get; }

    protected GradeComponent(string name, string description)
        : base(name, name, description, "Superstructure", Ribbon.Group("Properties")) { }

    /// <summary>
    /// Concrete has no stem of its own and takes the generic "material" icon.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => Icons.Get(Kind switch
    {
        MaterialKind.Steel => "steel", MaterialKind.Timber => "timber", _ => "material",
    });
    public override GH_Exposure Exposure => GH_Exposure.primary;

    /// <summary>
    /// Reads only the cache through AppData.Kept and never starts a read, so the dropdown is empty
    /// until a solve has cached this document's tables.
    /// </summary>
    IReadOnlyList<string> Names()
    {
        var tables = AppData.Kept(OnPingDocument());
        var list = tables?.Grades(Kind);
        return list is null ? [] : list.Grades.Select(g => g.Name).ToList();
    }

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        var grade = new ChoiceParam(Names)
        {
            Name = "Grade",
            NickName = "Gr",
            Access = GH_ParamAccess.item,
            Description = $"Grade of the {Kind.ToString().ToLowerInvariant()}, by name. Default: {DefaultGrade}.",
        };
        // Persistent data makes an unconnected Grade input yield the default grade.
        grade.SetPersistentData(new GH_String(DefaultGrade));
        grade.Optional = true;
        p.AddParameter(grade);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
        => p.AddParameter(new MaterialParam(), "Material", Nicknames.Of("Material"), $"{Kind} material with the grade's properties.", GH_ParamAccess.item);

    protected override void SolveInstance(IGH_DataAccess da)
    {
        string? name = null;
        // The result of GetData is ignored: name stays null when nothing is read, and DefaultGrade
        // is substituted when Make is called.
        da.GetData(0, ref name);
        var tables = AppData.Tables(this, out var why);
        // The refresh comes after Tables, because Names reads the cache that Tables fills;
        // refreshing earlier would show the old, possibly empty, list.
        if (tables is not null) (Params.Input[0] as ChoiceParam)?.RefreshLists();

        var key = ComponentKeys.For(this, da, 0, "material");
        // With no tables and a wait still open, the solve ends with no output and no message
        // instead of building a material without the table.
        if (tables is null && AppWait.Unanswered(this)) return;
        var spec = GradeMaterials.Make(key, Kind, name ?? DefaultGrade, tables, out var why2);
        if (spec is null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Grade: " + why2); return; }

        // Null properties mean the grade was not resolved from a table. The remark depends on
        // whether Tables gave a reason for failing.
        if (spec.Properties is null)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, why is null
                ? "Reading the app's grade table; the grade's properties come from it."
                : "The app's grade table could not be read (" + why + "); the grade's properties come from the app when the model is built.");
        da.SetData(0, new MaterialGoo(spec));
    }
}

/// <summary>A steel material (EN 1993-1-1) from its grade.</summary>
public sealed class SteelComponent : GradeComponent
{
    public SteelComponent() : base("Steel", "Create a steel material from its grade (EN 1993-1-1).") { }
    protected override MaterialKind Kind => MaterialKind.Steel;
    protected override string DefaultGrade => "S355";
    public override Guid ComponentGuid => new("bae348db-b5bb-45d9-80ca-0a4b722acd76");
}

/// <summary>A concrete material (EN 1992-1-1) from its strength class.</summary>
public sealed class ConcreteComponent : GradeComponent
{
    public ConcreteComponent() : base("Concrete", "Create a concrete material from its strength class (EN 1992-1-1).") { }
    protected override MaterialKind Kind => MaterialKind.Concrete;
    protected override string DefaultGrade => "C30/37";
    public override Guid ComponentGuid => new("9606571d-157b-4cc5-a36b-c7fbb7074a43");
}

/// <summary>A timber material (EN 338 or EN 14080) from its strength class.</summary>
public sealed class TimberComponent : GradeComponent
{
    public TimberComponent() : base("Timber", "Create a timber material from its strength class (EN 338 or EN 14080).") { }
    protected override MaterialKind Kind => MaterialKind.Timber;
    protected override string DefaultGrade => "C24";
    public override Guid ComponentGuid => new("4bd75027-1d48-49c6-a993-a78f041e175e");
}
