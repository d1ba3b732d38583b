namespace Superstructure.Grasshopper2.Components;

using System.Collections.Generic;
using System.Linq;

using global::Grasshopper2.Components;
using global::Grasshopper2.Data;
using global::Grasshopper2.Parameters;
using GrasshopperIO;

using Superstructure.Contracts;

/// <summary>
/// This class is the response component that shows member forces.
/// </summary>
[IoId("bc18834e-c83d-468a-bbcf-223abf6b29a5")] // A stable on-disk id for the plugin
public sealed class MemberForcesComponent : ResultComponent
{
	#region // Fields

	/// <summary>
	/// It is used to get the names of the inputs and outputs.
	/// </summary>
	private static readonly ComponentText T = ResultTexts.MemberForces;

	#endregion

	#region // Constructors

	/// <summary>
	/// Initializes a new instance of <see cref="MemberForcesComponent"/> class.
	/// </summary>
	public MemberForcesComponent() : base(T, "Results") { }

	/// <summary>
	/// Initializes a new instance of <see cref="MemberForcesComponent"/> class.
	/// That is used when the file is loaded.
	/// </summary>
	/// <param name="reader">It is used to load the file.</param>
	public MemberForcesComponent(IReader reader) : base(reader) { }

	#endregion

	#region // Properties

	/// <inheritdoc/>
	protected override string IconName =>
		"member_forces"; // Used for the design and icons of the component

	/// <inheritdoc/>
	protected override IEnumerable<Quantity> Shown =>
		new[] { Quantity.Force, Quantity.Moment }; // It is used to show the lines on the borders

	/// <inheritdoc/>
	protected override ComponentText NamedOutputs =>
		T; // Used to get the names of inputs and outputs

	#endregion

	#region // Methods

	/// <inheritdoc/>
	protected override void AddInputs(InputAdder inputs)
	{
		// Input 0 is the model and input 1 the load case, so the member, value and scale inputs
		// use indices 2 to 4 in Process.
		var inputText = T.Inputs; // Get the names of the inputs
		AddModel(inputs);
		AddCase(inputs, inputText[1]);
		// Member: the members whose forces to show.
		inputs.AddGeneric(inputText[2].Name, inputText[2].Nickname, inputText[2].Text,
			Access.Twig, Requirement.MayBeMissing);
		// Value: whether to show member forces, moments, or both.
		ChoiceText.Add(inputs, inputText[3], ResultValues.Show, ValueShow.All);
		// Scale: an optional factor for the units, 1 when it is missing.
		inputs.AddNumber(inputText[4].Name, inputText[4].Nickname, inputText[4].Text,
			Access.Item, Requirement.MayBeMissing);
	}

	/// <inheritdoc/>
	protected override void AddOutputs(OutputAdder outputs)
	{
		var outputText = T.Outputs; // Get the names of the outputs
		// Outputs 0 to 6 are number trees and Process fills them in the same order, so this count
		// must match the one used there.
		for (int member = 0; member < 7; member++) // Add the outputs that are numbers
			outputs.AddNumber(outputText[member].Name, outputText[member].Nickname,
				outputText[member].Text, Access.Tree);
		// Output 7 holds the governing case names and is only filled when governor names exist.
		outputs.AddText(outputText[7].Name, outputText[7].Nickname, outputText[7].Text,
			Access.Tree); // Add the output that are texts
	}

	/// <inheritdoc/>
	protected override void Process(IDataAccess access)
	{
		var handle = Handle(access); // Get the local model file
		if (handle is null)
			return;

		var expression = CaseText(access, CaseIn); // Get the expression of the load case
		var (members, ids) = LineMembers(access, 2, handle, T.Inputs[2].Name); // Get the members that are lines
		var showText = ChoiceText.Read(access, 3, T.Inputs[3].Name, ResultValues.Show,
			ValueShow.All); // Get if the Value is Forces, Moments or Both
		if (showText is not { } show)
			return;

		// The pins are read first so their warnings come before the ones raised by reading the
		// units or the results.
		var pinned = PinnedUnits.Read(access, Document, this, handle); // Read the pins before any warnings
		var units = Units(access, pinned); // Get the selected units
		static double Scale(IDataAccess access, Units pinned) // The unit scale factor
		{
			var hasFactor = access.GetItem(4, out double factor);
			// A given factor is multiplied by the metres per unit, so a factor of 2 with
			// millimetres pinned gives 2 × 0.001 = 0.002, while a missing factor gives 1 with no
			// unit conversion.
			return hasFactor ? factor * pinned.MetresPerUnit : 1;
		}
		double scale = Scale(access, pinned); // Read the factor once before any warnings
		var results = AskAndWait(access, handle, expression, // Ask file and wait for results
			chosen => Want(handle, ResultWant.MemberForces, members: ids, chosen: chosen));
		if (results is null)
			return;

		// An empty Tick means the model has not been solved yet, so the component stops with a
		// remark instead of showing empty trees.
		if (results.Tick.Length == 0) // Error when there are no results yet.
		{
			access.AddRemark("No results", "No results yet.");
			return;
		}

		var result = Select(access, results, expression); // Get member forces according to Case
		if (result is null)
			return;

		// The borders are drawn before the values are read, so they still show even when the table
		// gives back only a note.
		Show(access, result, ResultKind.Uls); // Show the borders based on Case

		var values = MemberForceTable.Read(results, result, show, scale, ids,
			out var note); // Read the member values
		if (values is null)
		{
			Say(access, [note]); // Say a note when values is null
			return;
		}

		// When other members share a node with the searched ones,
		// read their results too to calculate the member ends.
		if (values.Bare.Count > 0)
		{
			// Members that share a node with the chosen ones are asked for separately, and their
			// results are needed before the member ends can be found.
			Want(handle, ResultWant.MemberEnds, members: values.Bare, chosen: ResultCaseAsk.Of(result));
			// If the second wait gives nothing, the first results are used, so the ends are worked
			// out from whatever is already there.
			var more = AppWait.Results(access, handle, InstanceId) ?? results;
			values.AddEnds(more, result);
		}

		var groups = MemberForceTable.Order(handle, members, values.Members); // Save the results in a new tables
		Say(access, values.EndNotes(groups)); // Give the notes on the member ends
		var govern = values.GovernorNames(results, result);
		var branches = values.Branches(groups, govern, units); // Give the values for each member and reaction

		// Each member gets its own path, {b.Index}, so all seven number outputs share the same
		// branch layout.
		var paths = new Paths(branches.Select(b => new Path(b.Index)).ToArray()); // Save each member in a different path
		for (int member = 0; member < 7; member++) // Get the numbers values for each components
			access.SetTree(member, Garden.TreeFromArrays(paths,
				branches.Select(b => b.Values[member]).ToArray()));
		if (govern is null)
			return;

		// The governing names are split into six sub-branches per member, {b.Index;k} for k = 0 to
		// 5, one for each force or moment component.
		var labels = branches.SelectMany(b => Enumerable.Range(0, 6).Select(k
				=> new { Path = new Path(b.Index, k), Names = b.Governing[k] })).ToList();
		// Save the governing names for each component
		access.SetTree(7, Garden.TreeFromArrays(new Paths(labels.Select(l => l.Path).ToArray()),
			labels.Select(l => l.Names).ToArray()));
	}

	#endregion
}
