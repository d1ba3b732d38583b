using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.UI.Icon;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>The result-case chooser: picks load cases or load combinations by name from the
/// current results and outputs their texts.</summary>
public abstract class ResultCaseSelector : Component
{
	protected ResultCaseSelector(ComponentText text)
		: base(Places.Nomen(text.Name, text.Description, "Results", null))
	{
		Threading = ThreadingState.OutOfDocument;
	}

	protected ResultCaseSelector(GrasshopperIO.IReader reader) : base(reader)
	{
		Threading = ThreadingState.OutOfDocument;
	}

	/// <summary>True for the combination selector, which adds a kind and a reduction input.</summary>
	protected abstract bool Combinations { get; }

	private ComponentText T => Combinations ? ResultTexts.CombinationSelector : ResultTexts.CaseSelector;

	/// <summary>The name input's index: 1 for the case selector, 2 for the combination selector.</summary>
	private int PickIn => Combinations ? 2 : 1;

	/// <summary>The case names of the last solution's results, offered as presets on the name input
	/// (PostProcess).</summary>
	private IReadOnlyList<string> _names;

	protected override IIcon IconInternal => Icons.Get(Combinations ? "load_combination" : "load_case") ?? base.IconInternal;

	protected override void AddInputs(InputAdder inputs)
	{
		var pins = T.Inputs;
		inputs.AddGeneric(pins[0].Name, pins[0].Nickname, pins[0].Text, Access.Item);
		if (Combinations) ChoiceText.Add<ResultKind>(inputs, pins[1], ResultSelection.Combinations, ResultKind.Sls);
		var pick = pins[PickIn];
		inputs.AddText(pick.Name, pick.Nickname, pick.Text, Access.Item, Requirement.MustExist);
		if (Combinations) ChoiceText.Add<EnvelopeReduction>(inputs, pins[3], ResultSelection.Sides, EnvelopeReduction.Worst);
	}

	protected override void AddOutputs(OutputAdder outputs)
	{
		var emit = T.Outputs[0];
		outputs.AddText(emit.Name, emit.Nickname, emit.Text, Access.List);
	}

	protected override void Process(IDataAccess access)
	{
		// Cleared first, so an early return leaves no stale label from an earlier pick.
		Label = "";
		var version = ResultComponent.Handle(access);
		if (version == null) return;
		var loaded = AppWait.Results(access, version, InstanceId);
		if (loaded == null) return;
		var cases = loaded.Cases;

		var kind = ResultKind.Case;
		if (Combinations)
		{
			var kindRead = ChoiceText.Read<ResultKind>(access, 1, T.Inputs[1].Name, ResultSelection.Combinations, ResultKind.Sls);
			// A null read means the kind text was not understood and was already reported, so the
			// solution stops.
			if (kindRead is not { } readKind) return;
			kind = readKind;
		}
		// Stored before the name is read, so PostProcess still offers presets when the name is
		// missing or matches nothing.
		_names = ResultSelection.Names(cases, kind);

		// A missing name is passed on as null, leaving Pick to decide what that means and to warn
		// or note.
		var name = access.GetItem(PickIn, out string text) ? text : null;
		var reduction = EnvelopeReduction.Worst;
		if (Combinations)
		{
			if (ChoiceText.Read<EnvelopeReduction>(access, 3, T.Inputs[3].Name, ResultSelection.Sides, EnvelopeReduction.Worst) is not { } reductionRead) return;
			reduction = reductionRead;
		}
		var picked = ResultSelection.Pick(cases, kind, name, reduction);
		if (picked.Warning != null) access.AddWarning(T.Inputs[PickIn].Name, picked.Warning);
		if (picked.Note != null) access.AddRemark(T.Inputs[PickIn].Name, picked.Note);
		// Nothing to output, and any warning or note has already been added.
		if (picked.Choices.Count == 0) return;

		// One branch per picked choice.
		Label = picked.Names.Count == 1 ? picked.Names[0] : $"{picked.Names.Count} load cases";
		// Paths {0}, {1}, … hold one text each; three picks give three branches of one item.
		var paths = new Paths(picked.Choices.Select((_, k) => new[] { k }).Select(k => new Path(k)).ToArray());
		access.SetTree(0, Garden.TreeFromArrays(paths, picked.Choices.Select(c => new[] { c.Text }).ToArray(), null, null));
	}

	/// <summary>Offers the last solution's case names as presets on the name input.</summary>
	protected override void PostProcess(Solution solution, FleetingCustomData customData)
	{
		base.PostProcess(solution, customData);
		// The input count is checked because a component read from a file may have fewer inputs
		// than PickIn needs.
		if (_names is not { } names || Parameters is not { } parameters || parameters.InputCount <= PickIn) return;
		// Presets are set only when the name input is a text parameter.
		if (parameters.Input(PickIn) is TextParameter pick) ChoicePresets.Set(pick, names);
	}
}
