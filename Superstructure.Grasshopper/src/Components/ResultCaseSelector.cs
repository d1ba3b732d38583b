/*
 * Lets a definition pick which results the result components read: one load case, all load cases,
 * or a combination of a chosen kind with an envelope side. One abstract component does the work,
 * and two sealed subclasses switch it through the Combinations flag, which decides the inputs
 * registered, the input indices SolveInstance reads and the icon. Each solve reads the model's
 * results, refills the pick input's value list from the current cases, resolves the typed text
 * through ResultSelection.Pick and writes each choice's text as a string to the output tree.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using ShownUnit = Superstructure.Contracts.ShownUnit;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// Choose a load case or a result combination for the result components.
/// </summary>
public abstract class ResultCaseSelector : GH_Component
{
    /// <summary>
    /// Kept so that SolveInstance can refill the pick input's value list with the current names; it
    /// is set when the inputs are registered and stays null until then.
    /// </summary>
    private ChoiceParam? _pick;

    protected abstract bool Combinations { get; }

    protected ResultCaseSelector(string name, string description)
        : base(name, name, description, "Superstructure", Ribbon.Group("Results")) { }

    protected override System.Drawing.Bitmap Icon => Icons.Get(Combinations ? "load_combination" : "load_case");
    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

    /// <summary>
    /// Input order depends on Combinations: Model, Type, Combination, Side (0 to 3) for a
    /// combination selector, and Model, Case (0, 1) for a case selector. SolveInstance reads inputs
    /// by these indices, so any input added or moved here must be matched there.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));

        if (Combinations)
            p.AddParameter(ChoiceInput.Make<ResultKind>("Type", Nicknames.Of("Type"), "Combinations to choose from", ResultSelection.Combinations, ResultKind.Sls));

        // The pick starts with no names; SolveInstance fills them in once the model's results are
        // known.
        var pick = Combinations
            ? new ChoiceParam(System.Array.Empty<string>()) { Name = "Combination", NickName = Nicknames.Of("Combination"), Access = GH_ParamAccess.item, Optional = true, Preferred = "Envelope", Description = "Combination by name or by its number in the app's list, or Envelope. Default: Envelope. Right-click for a value list." }
            : new ChoiceParam(System.Array.Empty<string>()) { Name = "Case", NickName = Nicknames.Of("Load case"), Access = GH_ParamAccess.item, Optional = true, Preferred = "All", Description = "Load case by name or by its number in the app's list, or All. Default: All. Right-click for a value list." };
        _pick = pick;
        p.AddParameter(pick);

        if (Combinations)
            p.AddParameter(ChoiceInput.Make<EnvelopeReduction>("Side", "S", "Side of the envelope", ResultSelection.Sides, EnvelopeReduction.Worst));
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddTextParameter("Result case", Nicknames.Of("Result case"), "Result case for the result components." + (Combinations ? "" : " With All, one per load case, each on its own branch."), GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        Message = "";
        // Ends the solve with no output when either call returns null, that is, when there is no
        // wired model or there are no results to read.
        if (ResultsInput.Handle(this, da, 0) is not { } handle) return;
        if (AppWait.Results(this, handle) is not { } results) return;
        var cases = results.Cases;

        // A case selector reads load cases: the kind passed to the names and pick is the case list.
        var kind = Combinations ? ChoiceInput.Read(this, da, 1, ResultSelection.Combinations).GetValueOrDefault(ResultKind.Sls) : ResultKind.Case;
        // Refilled on every solve, so the right-click value list follows the model's current cases
        // and the kind chosen in Type.
        _pick?.SetNames(ResultSelection.Names(cases, kind));
        string? given = null;
        da.GetData(Combinations ? 2 : 1, ref given);
        // A case selector has no Side input, so Worst is passed to Pick.
        var side = Combinations ? ChoiceInput.Read(this, da, 3, ResultSelection.Sides).GetValueOrDefault() : EnvelopeReduction.Worst;

        var pick = ResultSelection.Pick(cases, kind, given, side);
        if (pick.Warning is not null)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, pick.Warning);
        if (pick.Note is not null)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, pick.Note);
        // Warnings and notes are added before this check, so a pick that matches nothing still
        // says why while leaving the output empty.
        if (pick.Choices.Count == 0) return;

        // Shows the single chosen name, or a count such as "3 load cases" when several are picked.
        Message = pick.Names.Count == 1 ? pick.Names[0] : $"{pick.Names.Count} load cases";

        // One choice on the branch; several, each on its own.
        var path = da.ParameterTargetPath(0);
        // With input path {0} and three choices, the texts land on {0;0}, {0;1} and {0;2}; a
        // single choice stays on {0} itself.
        var output = new GH_Structure<GH_String>();
        if (pick.Choices.Count == 1)
            output.Append(new GH_String(pick.Choices[0].Text), path);
        else
            for (int i = 0; i < pick.Choices.Count; i++)
                output.Append(new GH_String(pick.Choices[i].Text), path.AppendElement(i));

        da.SetDataTree(0, output);
    }
}

/// <summary>
/// Select a load case for the result components, or all of them.
/// </summary>
public sealed class CaseSelectorComponent : ResultCaseSelector
{
    public CaseSelectorComponent() : base("Case", "Select a load case for the result components, or all of them.") { }
    public override Guid ComponentGuid => new("30f1a925-a722-431a-bc72-3b14420a8cb1");
    /// <summary>
    /// False makes this the load-case variant, with the inputs Model and Case and the default All.
    /// </summary>
    protected override bool Combinations => false;
}

/// <summary>
/// Select an SLS, ULS or accidental combination for the result components, or its envelope.
/// </summary>
public sealed class CombinationSelectorComponent : ResultCaseSelector
{
    public CombinationSelectorComponent() : base("Result combination", "Select an SLS, ULS or accidental combination for the result components, or its envelope.") { }
    public override Guid ComponentGuid => new("c8f4a2d6-5b1e-4e73-9a0c-3d7e6f1b8a42");
    /// <summary>
    /// True adds the Type and Side inputs around the Combination pick, which defaults to Envelope.
    /// </summary>
    protected override bool Combinations => true;
}
