using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grasshopper2.Components;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.UI.Icon;
using GrasshopperIO;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>The line-section setter.</summary>
[IoId("511448fe-3ee7-4234-aed8-5b23970a000d")]
public sealed class LineSectionComponent : PassThroughComponent<SectionSpec>
{
	public LineSectionComponent() : base(SectionObjects.Line, "Properties") { }
	public LineSectionComponent(IReader reader) : base(reader) { }

	protected override PassThrough<SectionSpec> Table => SectionObjects.Line;

	protected override string IconName => "section";
}

/// <summary>The surface-section setter: as the line section's, for the surface spec.</summary>
[IoId("b826202e-3310-411e-867a-ae8534068319")]
public sealed class SurfaceSectionComponent : PassThroughComponent<SectionSpec>
{
	public SurfaceSectionComponent() : base(SectionObjects.Surface, "Properties") { }
	public SurfaceSectionComponent(IReader reader) : base(reader) { }

	protected override PassThrough<SectionSpec> Table => SectionObjects.Surface;

	protected override string IconName => "surface_section";
}

/// <summary>The section-details setter: takes Section details, or a section that it wraps in
/// fresh Section details.</summary>
[IoId("671bea7d-6fd7-48ee-8a31-2d3ed44c0cc5")]
public sealed class SectionDetailsComponent : PassThroughComponent<SectionDetailsSpec>
{
	public SectionDetailsComponent() : base(SectionDetailsObject.Table, "Properties") { }
	public SectionDetailsComponent(IReader reader) : base(reader) { }

	protected override PassThrough<SectionDetailsSpec> Table => SectionDetailsObject.Table;

	protected override string IconName => "section_details";

	// Section details pass as they are; a section is wrapped in Section details.
	protected override SectionDetailsSpec Unwrap(object value, IDataAccess access, out string why)
	{
		why = null;
		// Section details are checked first, so they pass unchanged and are never wrapped again.
		if (value is SectionDetailsSpec { } details) return details;
		if (value is SectionSpec { } section) return SectionDetailsSpec.Of(section);
		why = $"Section details: a {ModelEntity.Plain(value).GetType().Name} is neither Section details nor a section.";
		return null;
	}
}

/// <summary>The section's properties, for a profile, a line or surface section, or a catalogue
/// size, as the solver calculates them; each output is named for the unit settings in force.</summary>
[IoId("d8d7640d-f952-496d-b007-45cb54277613")]
public sealed class SectionPropertiesComponent : Component, IPinCushion
{
	/// <summary>The most answers held before the cache is cleared.</summary>
	private const int Kept = 256;
	/// <summary>The settings read in the last solution, for naming the outputs in PostProcess.</summary>
	private SettingsSpec _fromPins;

	/// <summary>The unit pins this component takes.</summary>
	public IEnumerable<Guid> SupportedPins => PinnedUnits.PinsFor(new[] { Quantity.Length }, false);

	/// <summary>The answers held, keyed by the section's JSON (never an answer on a failed ask).</summary>
	private readonly Dictionary<string, SectionPropertiesResult> _answers = new Dictionary<string, SectionPropertiesResult>(StringComparer.Ordinal);

	public SectionPropertiesComponent() : base(Places.Nomen("Section properties", "Get the properties of a profile or section, calculated as the solver does.", "Properties", null))
	{
		// Runs off the document thread, so the ask for the properties does not block the
		// interface.
		Threading = ThreadingState.OutOfDocument;
	}

	public SectionPropertiesComponent(IReader reader) : base(reader)
	{
		Threading = ThreadingState.OutOfDocument;
	}

	protected override IIcon IconInternal => Icons.Get("section") ?? base.IconInternal;

	protected override void AddInputs(InputAdder inputs)
		=> inputs.AddGeneric("Section", "S", "Profile, line section or surface section, or a catalogue size such as \"IPE 300\".", Access.Item);

	protected override void AddOutputs(OutputAdder outputs)
	{
		// Named for the default settings here; PostProcess renames them for the settings in force.
		foreach (var output in SectionPropertyOutputs.All)
			outputs.AddNumber(output.Name(SettingsSpec.Default), output.Label, output.Description + ".", Access.Item);
	}

	protected override void Process(IDataAccess access)
	{
		var read = PinnedUnits.Read(access, Document, null, null);
		// Kept before any early return, so PostProcess renames the outputs even when the input is
		// empty or wrong.
		_fromPins = read.Settings;
		if (!access.GetItem(0, out object source) || source == null || Document == null) return;
		SectionPropertiesResult answer;
		IReadOnlyList<double?> values;
		// A section as given, a profile wrapped in a section, or a catalogue size name.
		SectionSpec section = source switch
		{
			SectionSpec given => given,
			ProfileSpec profile => new SectionSpec("", null, profile),
			string name when name.Trim().Length > 0 => new SectionSpec("", name.Trim()),
			_ => null,
		};
		if (section == null)
		{
			access.AddWarning("Section", $"Section: a {ValueNames.Of(source)} is not a profile, a section or a catalogue size.");
			return;
		}
		ISessionFactory factory;
		try
		{
			// Reading the factory throws when the core is not loaded; that becomes an error on the
			// component instead of a failed solution.
			factory = CoreLoader.Factory;
		}
		catch (Exception error)
		{
			access.AddError("Not loaded", error.Message);
			return;
		}
		var identity = DocumentNamespace.Identity(Document);
		// The section's JSON is the cache key, so equal sections given as different objects share
		// one answer.
		var key = SpecJson.Write(section);
		if (!_answers.TryGetValue(key, out answer))
		{
			// Waiting for the app is only needed on a cache miss; a held answer is used even when
			// the app is not reached.
			if (!AppWait.ReachApp(access, factory, identity)) return;
			answer = AppWait.Value(access, Task.Run(() => SectionPropertyOutputs.Ask(factory, identity, section)), "calculating the section's properties", session: null);
			// A null answer means the wait gave up and already reported why, so nothing more is
			// added here.
			if (answer == null) return;
			// Only answers without an error are kept, so a failed ask is tried again in the next
			// solution.
			if (answer.Error == null)
			{
				// The cache is emptied whole rather than trimmed, so it never holds more than Kept
				// answers.
				if (_answers.Count >= Kept) _answers.Clear();
				_answers[key] = answer;
			}
		}
		if (answer.Error != null)
		{
			access.AddWarning("Section", "Section: " + answer.Error + ".");
			return;
		}
		// Optional values: a missing one leaves its output empty.
		values = SectionPropertyOutputs.Values(answer, read.Settings);
		for (int index = 0; index < values.Count; index++)
			if (values[index] is { } value) access.SetItem(index, value);
	}

	/// <summary>Renames the outputs for the unit settings read in the last solution.</summary>
	protected override void PostProcess(Solution solution, FleetingCustomData customData)
	{
		base.PostProcess(solution, customData);
		// Nothing to rename until a solution has read the settings.
		if (_fromPins is not { } settings || Parameters == null) return;
		// Bounded by both counts, so a saved component with fewer outputs is renamed only as far
		// as it has them.
		for (int index = 0; index < SectionPropertyOutputs.All.Count && index < Parameters.OutputCount; index++)
		{
			var name = SectionPropertyOutputs.All[index].Name(settings);
			var output = Parameters.Output(index);
			// Renamed only on change, to avoid touching outputs whose names already match.
			if (output.Nomen.Name != name) output.ModifyNameAndInfo(name, null);
		}
	}
}
