namespace Superstructure.Grasshopper2.Components;

using System.Collections.Generic;
using System.Linq;

using global::Grasshopper2.Components;
using global::Grasshopper2.Parameters;
using GrasshopperIO;

using Superstructure.Contracts;

using Doc = global::Grasshopper2.Doc;

/// <summary>
/// This class is the component that shows the simplified member formulas as text.
/// </summary>
[IoId("3f8d21c6-5e47-4b9a-a0d3-7c16e9b4f052")] // A stable on-disk id for the plugin
public sealed class MemberFormulasComponent : ResultComponent
{
	#region // Fields

	/// <summary>
	/// It is used to get the names of the inputs and outputs.
	/// </summary>
	private static readonly ComponentText T = ResultTexts.MemberFormulas;

	/// <summary>
	/// The remembered names of the outputs, for the current solution.
	/// </summary>
	private (string Formulas, string Lengths)? _names;

	#endregion

	#region // Constructors

	/// <summary>
	/// Initializes a new instance of <see cref="MemberFormulasComponent"/> class.
	/// </summary>
	public MemberFormulasComponent() : base(T, "Results") { }

	/// <summary>
	/// Initializes a new instance of <see cref="MemberFormulasComponent"/> class.
	/// That is used when the file is loaded.
	/// </summary>
	/// <param name="reader">It is used to load the file.</param>
	public MemberFormulasComponent(IReader reader) : base(reader) { }

	#endregion

	#region // Properties

	/// <inheritdoc/>
	protected override string IconName =>
		"member_formulas"; // Used for the design and icons of the component

	/// <inheritdoc/>
	protected override IEnumerable<Quantity> Shown =>
		new[] { Quantity.Force, Quantity.Moment }; // It is used to show the lines on the borders

	#endregion

	#region // Methods

	/// <inheritdoc/>
	protected override void AddInputs(InputAdder inputs)
	{
		var inputText = T.Inputs; // Get the names of the inputs
		AddModel(inputs);
		// Input 2 is the quantity and input 3 the members, and Process reads them by these same
		// indices.
		AddCase(inputs, inputText[1]);
		// Quantity: the quantity whose formula to show.
		ChoiceText.Add(inputs, inputText[2], ResultQuantities.ForceChoice,
			DiagramQuantity.My);
		// Member: the members whose formulas to show.
		inputs.AddGeneric(inputText[3].Name, inputText[3].Nickname, inputText[3].Text,
			Access.Twig, Requirement.MayBeMissing);
	}

	/// <inheritdoc/>
	protected override void AddOutputs(OutputAdder outputs)
	{
		var outputText = T.Outputs; // Get the names of the outputs
		outputs.AddText(outputText[0].Name, outputText[0].Nickname, outputText[0].Text,
			Access.Twig); // Add the output that is text that is the formula
		outputs.AddInterval(outputText[1].Name, outputText[1].Nickname, outputText[1].Text,
			Access.Twig); // Add the output that is interval
	}

	/// <inheritdoc/>
	protected override void Process(IDataAccess access)
	{
		var handle = Handle(access); // Get the local model file
		if (handle is null)
			return;

		var expression = CaseText(access, CaseIn); // Get the expression of the load case
		var quantityText = ChoiceText.Read(access, 2, T.Inputs[2].Name,
			ResultQuantities.ForceChoice, DiagramQuantity.My); // Get the chosen quantity
		if (quantityText is not { } quantity)
			return;

		// This maps the chosen quantity to the diagram quantity used both in the request and in
		// reading the values.
		var force = ResultQuantities.Diagrams[quantity]; // The quantity that is shown
		var (members, ids) = LineMembers(access, 3, handle, T.Inputs[3].Name); // Get the asked members
		var result = AskAndWait(access, handle, expression, // Ask file and wait for results
			shown => MemberFormulaValues.Ask(Asker, handle, InstanceId, force, ids, shown));
		if (result is null)
			return;

		if (result.Tick.Length == 0) // Error when there are no results yet.
		{
			access.AddRemark("No results", "No results yet.");
			return;
		}

		var shown = Select(access, result, expression); // Get member forces according to Case
		if (shown is null)
			return;

		var pinned = PinnedUnits.Read(access, Document, this, handle); // Read the pins before any warnings
		var units = Units(access, pinned); // Get the selected units
		// Both values are filled in by Read and stay at their defaults until it sets them.
		ResultKind show = default;
		ResultNote note = default;
		var values = MemberFormulaValues.Read(result, shown, force, handle, members, ids, units,
			pinned.MetresPerUnit, out show, out note); // Read the formulas and the end forces
		// The borders follow the kind that Read reported, and they are drawn even when no values
		// come back.
		Show(access, shown, show); // Show the borders based on the formulas' values
		if (values is null)
		{
			Say(access, [note]); // Say a note when values is null
			return;
		}

		// Read the names of the outputs once for each solution.
		_names ??= values.OutputNames(pinned.Settings.UnitOf(Quantity.Length));

		Say(access, values.Notes); // Give the notes about the formulas and showing them
		// Get the simplified formula and length
		access.SetTwig(0, values.Formulas.ToArray(),
			null as global::Grasshopper2.Data.Meta.MetaData[],
			values.Formulas.Select(f => f is null).ToArray());
		// Each length becomes an interval from 0 to l, so a 5 m member gives [0, 5].
		access.SetTwig(1, values.Lengths.Select(l => new global::Rhino.Geometry.Interval(0, l))
			.ToArray(), null as global::Grasshopper2.Data.Meta.MetaData[], null as bool[]);
	}

	/// <inheritdoc/>
	protected override void BeforeProcess(Doc.Solution solution)
	{
		base.BeforeProcess(solution);
		// Clearing the names makes a unit change since the last solution rename the outputs again.
		_names = null; // Read the chosen units again
	}

	/// <inheritdoc/>
	protected override void PostProcess(Doc.Solution solution, Doc.FleetingCustomData customData)
	{
		base.PostProcess(solution, customData);
		// Renaming is only done after the solution, and only when there are names and at least two
		// outputs.
		if (_names is not var (formula, length) || Parameters is not { OutputCount: >= 2 })
			return;

		// The name is only changed when it differs, which avoids needless renames when the unit
		// stays the same.
		if (Parameters.Output(0).Nomen.Name != formula) // A changed unit renames the output
			Parameters.Output(0).ModifyNameAndInfo(formula, null);
		if (Parameters.Output(1).Nomen.Name != length)
			Parameters.Output(1).ModifyNameAndInfo(length, null);
	}

	#endregion
}
