namespace Superstructure.Grasshopper2.Components;

using System.Collections.Generic;
using System.Linq;

using global::Grasshopper2.Components;
using global::Grasshopper2.Parameters;
using GrasshopperIO;

using Superstructure.Contracts;
using Superstructure.Rhino;

/// <summary>
/// This class is the component that shows the reaction values as text.
/// </summary>
[IoId("88b16cc0-1929-438f-91ef-4c788635435b")] // A stable on-disk id for the plugin
public sealed class ReactionsValuesComponent : ResultComponent
{
	#region // Fields

	/// <summary>
	/// It is used to get the names of the inputs and outputs.
	/// </summary>
	private static readonly ComponentText T = ResultTexts.ReactionsValues;

	#endregion

	#region // Constructors

	/// <summary>
	/// Initializes a new instance of <see cref="ReactionsValuesComponent"/> class.
	/// </summary>
	public ReactionsValuesComponent() : base(T, "Results") { }

	/// <summary>
	/// Initializes a new instance of <see cref="ReactionsValuesComponent"/> class.
	/// That is used when the file is loaded.
	/// </summary>
	/// <param name="reader">It is used to load the file.</param>
	public ReactionsValuesComponent(IReader reader) : base(reader) { }

	#endregion

	#region // Properties

	/// <inheritdoc/>
	protected override string IconName =>
		"reactions_values"; // Used for the design and icons of the component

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
		AddModel(inputs);
		AddCase(inputs, T.Inputs[1]);
	}

	/// <inheritdoc/>
	protected override void AddOutputs(OutputAdder outputs)
	{
		var outputText = T.Outputs; // Get the names of the outputs
		outputs.AddVector(outputText[0].Name, outputText[0].Nickname, outputText[0].Text,
			Access.Twig); // Add the output that is vectors that is the Forces
		outputs.AddVector(outputText[1].Name, outputText[1].Nickname, outputText[1].Text,
			Access.Twig); // Add the output that is vectors that is the Moments
		outputs.AddPoint(outputText[2].Name, outputText[2].Nickname, outputText[2].Text,
			Access.Twig); // Add the output that is point that is the NodesM
		outputs.AddVector(outputText[3].Name, outputText[3].Nickname, outputText[3].Text,
			Access.Item); // Add the output that is vector that is the sum
	}

	/// <inheritdoc/>
	protected override void Process(IDataAccess access)
	{
		var handle = Handle(access); // Get the local model file
		if (handle is null)
			return;

		var expression = CaseText(access, CaseIn); // Get the expression of the load case
		// The pins are read before the results are asked for, so their warnings come first.
		var pinned = PinnedUnits.Read(access, Document, this, handle); // Read the pins before any warnings
		var units = Units(access, pinned); // Get the selected units
		var results = AskAndWait(access, handle, expression, // Ask file and wait for results
			chosen => Want(handle, ResultWant.Reactions, chosen: chosen));
		if (results is null)
			return;

		if (results.Tick.Length == 0) // Error when there are no results yet.
		{
			access.AddRemark("No results", "No results yet.");
			return;
		}

		var result = Select(access, results, expression); // Get the reaction values according to Case
		if (result is null)
			return;

		Show(access, result, ResultKind.Uls); // Show the borders based on Case
		var values = ReactionValues.Read(results, result, units, out var note); // Get the Forces and Moments
		if (values is null)
		{
			// A null result means the reactions are not ready yet, so the note is shown as a
			// remark.
			access.AddRemark("Not in yet", note);
			return; // Error when values is null
		}

		if (values.EdgeRemark is { } remark)
			access.AddRemark("Edge supports", remark); // Warn about the edge supports
		// Node positions are converted with the metres per unit of the pinned units, while forces
		// and moments go straight to vectors.
		var scale = pinned.MetresPerUnit;
		// Save the Forces, Moments, the node positions and the Forces total
		access.SetTwig(0, values.Forces.Select(ResultComponent.Vector).ToArray());
		access.SetTwig(1, values.Moments.Select(ResultComponent.Vector).ToArray());
		access.SetTwig(2, values.NodesM.Select(n => n.ToPoint(scale)).ToArray());
		// The total is only set when a sum is given, and otherwise the item output is left empty.
		if (values.Sum is { } sum)
			access.SetItem(3, ResultComponent.Vector(sum));
	}

	#endregion
}
