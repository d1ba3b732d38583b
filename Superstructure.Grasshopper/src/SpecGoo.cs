using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>A specification, stored in a document as its JSON text</summary>
public abstract class SpecGoo<T> : GH_Goo<T> where T : class
{
	/// <summary>
	/// A parameterless constructor is kept because values are made empty and then filled by Read or
	/// CastFrom.
	/// </summary>
	protected SpecGoo() { }
	protected SpecGoo(T value) : base(value) { }

	public override bool IsValid => Value is not null;
	public override string TypeDescription => "Superstructure " + TypeName.ToLowerInvariant();
	public override string ToString() => Value?.ToString() ?? "null";

	public override bool Write(GH_IO.Serialization.GH_IWriter writer) => SpecSerial.Write(writer, Value);
	public override bool Read(GH_IO.Serialization.GH_IReader reader)
	{
		// Text that does not turn into a T leaves Value null, and Read still reports success, so
		// the goo simply becomes invalid.
		Value = SpecSerial.Read(reader) as T;
		return true;
	}
}

static class SpecSerial
{
	const string Item = "spec";

	public static bool Write(GH_IO.Serialization.GH_IWriter writer, object? value)
	{
		// A null value writes nothing, and Read then gives null because the item is missing.
		if (value is not null) writer.SetString(Item, SpecJson.Write(value));
		return true;
	}

	public static object? Read(GH_IO.Serialization.GH_IReader reader) =>
		reader.ItemExists(Item) ? SpecJson.Read(reader.GetString(Item)) : null;
}

/// <summary>A restraint/release, also taken from a support or an edge support, where a missing one falls
/// back on the six-of of its fixity, or from its name</summary>
public sealed class RestraintReleaseGoo : SpecGoo<RestraintRelease>
{
	public RestraintReleaseGoo() { }
	public RestraintReleaseGoo(RestraintRelease v) : base(v) { }
	public override string TypeName => "Restraint/release";
	public override IGH_Goo Duplicate() => new RestraintReleaseGoo(Value);

	public override bool CastFrom(object? source)
	{
		if (Casts.Spec<RestraintRelease>(source) is RestraintRelease release) { Value = release; return true; }
		// A support is looked for before an edge support, so the first of the two that matches
		// decides the result.
		object? spec = Casts.Spec<SupportSpec>(source) ?? (object?)Casts.Spec<EdgeSupportSpec>(source);
		if (spec is SupportSpec support &&
			(support.Restraint ?? Supports.SixOf.Invoke(support.Fixity)) is RestraintRelease supportLine) { Value = supportLine; return true; }
		if (spec is EdgeSupportSpec edge &&
			(edge.Restraint ?? Supports.SixOf.Invoke(edge.Fixity)) is RestraintRelease edgeLine) { Value = edgeLine; return true; }
		// Text is accepted either as a plain string or wrapped in GH_String; blank text is refused
		// rather than named.
		if (((source as GH_String)?.Value ?? source as string) is { } one
			&& !string.IsNullOrWhiteSpace(one)) { Value = RestraintRelease.Named(one); return true; }
		return false;
	}

	// without a spec entry, the release may be stored by its name as a string
	public override bool Read(GH_IO.Serialization.GH_IReader reader)
	{
		// A stored string is used only when there is no spec entry, so a stored spec always wins.
		if (!reader.ItemExists("spec") && reader.ItemExists("string"))
		{
			Value = RestraintRelease.Named(reader.GetString("string"));
			return true;
		}
		return base.Read(reader);
	}
}

/// <summary>A member's own details, from a member or from a surface</summary>
public sealed class MemberDetailsGoo : SpecGoo<MemberDetails>
{
	public MemberDetailsGoo() { }
	public MemberDetailsGoo(MemberDetails v) : base(v) { }
	public override string TypeName => "Member details";
	public override IGH_Goo Duplicate() => new MemberDetailsGoo(Value);

	public override bool CastFrom(object? source)
	{
		if (Casts.Spec<MemberDetails>(source) is { } direct) { Value = direct; return true; }
		// A member is looked for before a surface.
		object? spec = Casts.Spec<MemberSpec>(source) ?? (object?)Casts.Spec<SurfaceSpec>(source);
		switch (spec)
		{
			case MemberSpec member: Value = MemberDetails.Of(member); return true;
			case SurfaceSpec surface: Value = MemberDetails.Of(surface); return true;
			default: return false;
		}
	}
}

/// <summary>A member's section, on a line or on a surface</summary>
public sealed class SectionGoo : SpecGoo<SectionSpec>
{
	public SectionGoo() { }
	public SectionGoo(SectionSpec v) : base(v) { }
	// what the section is: one on a surface or one on a line
	public override string TypeName => Value?.IsSurface == true ? "Surface section" : "Line section";

	public override bool CastFrom(object? source)
	{
		// a profile on its own is read as the section it makes
		if (source is ProfileGoo { Value: { } profile }) { Value = SectionObjects.FromProfile(profile); return true; }
		return base.CastFrom(source);
	}

	public override IGH_Goo Duplicate() => new SectionGoo(Value);
}

/// <summary>A profile</summary>
public sealed class ProfileGoo : SpecGoo<ProfileSpec>
{
	public ProfileGoo() { }
	public ProfileGoo(ProfileSpec v) : base(v) { }
	public override string TypeName => "Profile";
	public override IGH_Goo Duplicate() => new ProfileGoo(Value);
}

/// <summary>A material</summary>
public sealed class MaterialGoo : SpecGoo<MaterialSpec>
{
	public MaterialGoo() { }
	public MaterialGoo(MaterialSpec v) : base(v) { }
	public override string TypeName => "Material";
	public override IGH_Goo Duplicate() => new MaterialGoo(Value);
}

/// <summary>The details of a section on its own, without a profile inside; also taken from a section</summary>
public sealed class SectionDetailsGoo : SpecGoo<SectionDetailsSpec>
{
	public SectionDetailsGoo() { }
	public SectionDetailsGoo(SectionDetailsSpec v) : base(v) { }
	public override string TypeName => "Section details";
	public override IGH_Goo Duplicate() => new SectionDetailsGoo(Value);

	public override bool CastFrom(object? source)
	{
		object? spec = Casts.Spec<SectionDetailsSpec>(source) ?? (object?)Casts.Spec<SectionSpec>(source);
		switch (spec)
		{
			case SectionDetailsSpec details: Value = details; return true;
			// a section that already says what its category is wins over a leftover default
			case SectionSpec section: Value = (section.Details ?? SectionDetailsSpec.Empty) with { Category = section.Category }; return true;
			default: return false;
		}
	}
}

/// <summary>A load case, taken as it is or built from its name</summary>
public sealed class LoadCaseGoo : SpecGoo<LoadCaseSpec>
{
	public LoadCaseGoo() { }
	public LoadCaseGoo(LoadCaseSpec v) : base(v) { }
	public override string TypeName => "Load case";
	public override IGH_Goo Duplicate() => new LoadCaseGoo(Value);

	public override bool CastFrom(object? source)
	{
		if (Casts.Spec<LoadCaseSpec>(source) is { } direct) { Value = direct; return true; }
		if (((source as GH_String)?.Value ?? source as string) is { } name &&
		    !string.IsNullOrWhiteSpace(name)) { Value = LoadCases.ByName(name); return true; }
		return false;
	}
}

/// <summary>A combination of load cases</summary>
public sealed class CombinationGoo : SpecGoo<CombinationSpec>
{
	public CombinationGoo() { }
	public CombinationGoo(CombinationSpec v) : base(v) { }
	public override string TypeName => "Combination";
	public override IGH_Goo Duplicate() => new CombinationGoo(Value);
}

/// <summary>A load, of whichever kind is recognised as one</summary>
public sealed class LoadGoo : SpecGoo<object>
{
	public LoadGoo() { }
	public LoadGoo(object v) : base(v) { }
	public override string TypeName => "Load";
	/// <summary>
	/// Validity depends on the held value being recognised as a load, not just on it being
	/// non-null.
	/// </summary>
	public override bool IsValid => Loads.IsLoad(Value);
	public override IGH_Goo Duplicate() => new LoadGoo(Value);

	public override bool CastFrom(object? source)
	{
		// Goo is unwrapped to its script value first, so wrapped and bare loads are treated alike.
		object? value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
		if (!Loads.IsLoad(value)) return false;
		Value = value;
		return true;
	}
}

/// <summary>A load's details, taken as they are or from a load</summary>
public sealed class LoadDetailsGoo : SpecGoo<LoadDetails>
{
	public LoadDetailsGoo() { }
	public LoadDetailsGoo(LoadDetails v) : base(v) { }
	public override string TypeName => "Load details";
	public override IGH_Goo Duplicate() => new LoadDetailsGoo(Value);

	public override bool CastFrom(object? source)
	{
		if (Casts.Spec<LoadDetails>(source) is { } direct) { Value = direct; return true; }
		object? value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
		if (!Loads.IsLoad(value)) return false;
		Value = LoadDetails.Of(value);
		return true;
	}
}

/// <summary>A gridline</summary>
public sealed class GridlineGoo : SpecGoo<GridlineSpec>
{
	public GridlineGoo() { }
	public GridlineGoo(GridlineSpec v) : base(v) { }
	public override string TypeName => "Gridline";
	public override IGH_Goo Duplicate() => new GridlineGoo(Value);
}

/// <summary>A series of grid names</summary>
public sealed class GridSeriesGoo : SpecGoo<GridSeriesSpec>
{
	public GridSeriesGoo() { }
	public GridSeriesGoo(GridSeriesSpec v) : base(v) { }
	public override string TypeName => "Grid series";
	public override IGH_Goo Duplicate() => new GridSeriesGoo(Value);
}

/// <summary>A frame's design details, taken as they are or from a framing or a mass</summary>
public sealed class FramingDetailsGoo : SpecGoo<FramingDetails>
{
	public FramingDetailsGoo() { }
	public FramingDetailsGoo(FramingDetails v) : base(v) { }
	public override string TypeName => "Framing details";
	public override IGH_Goo Duplicate() => new FramingDetailsGoo(Value);

	public override bool CastFrom(object? source)
	{
		if (Casts.Spec<FramingDetails>(source) is { } direct) { Value = direct; return true; }
		// A framing is looked for before a mass; from a mass, its framing details are taken.
		switch (Casts.Spec<FramingSpec>(source) ?? (object?)Casts.Spec<MassSpec>(source))
		{
			case FramingSpec framing: Value = framing.Details; return true;
			case MassSpec mass: Value = mass.Framing; return true;
			default: return false;
		}
	}
}

/// <summary>A mass's own details, taken as they are or from a mass</summary>
public sealed class MassDetailsGoo : SpecGoo<MassDetails>
{
	public MassDetailsGoo() { }
	public MassDetailsGoo(MassDetails v) : base(v) { }
	public override string TypeName => "Mass details";
	public override IGH_Goo Duplicate() => new MassDetailsGoo(Value);

	public override bool CastFrom(object? source)
	{
		if (Casts.Spec<MassDetails>(source) is { } direct) { Value = direct; return true; }
		switch (Casts.Spec<MassSpec>(source))
		{
			case MassSpec mass: Value = mass.Details; return true;
			default: return false;
		}
	}
}

/// <summary>Settings, taken as they are or from a model</summary>
public sealed class SettingsGoo : SpecGoo<SettingsSpec>
{
	public SettingsGoo() { }
	public SettingsGoo(SettingsSpec v) : base(v) { }
	public override string TypeName => "Settings";
	public override IGH_Goo Duplicate() => new SettingsGoo(Value);

	public override bool CastFrom(object? source)
	{
		// Only a bare settings value is taken directly here; other settings-bearing sources must
		// be a model goo or a model version.
		if (source is SettingsSpec direct) { Value = direct; return true; }
		// a model is taken for the settings it carries
		switch (source)
		{
			case ModelGoo { Value: { } model }: Value = model.Settings; return true;
			case ModelVersion version: Value = version.Settings; return true;
			default: return false;
		}
	}
}
