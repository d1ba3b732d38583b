namespace Superstructure.Contracts;

/// Field conversion and the field definitions shared by the modelling types.
internal static class ModellingFields
{
	/// The world grid's name.
	public const string WorldGrid = "Main grid";

	/// <summary>
	/// Every value that is not a line SectionSpec throws, null included, so this never actually
	/// returns null.
	/// </summary>
	public static SectionSpec? LineSection(object? v) => v switch
	{
		SectionSpec s when !s.IsSurface => s,
		SectionSpec => throw new FieldException("a surface section is for slabs and walls; give a Line section."),
		_ => throw new FieldException($"\"{v}\" is not a Line section."),
	};

	public static SectionSpec? SurfaceSection(object? v) => v switch
	{
		SectionSpec s when s.IsSurface => s,
		SectionSpec => throw new FieldException("a line section is for beams and columns; give a Surface section."),
		_ => throw new FieldException($"\"{v}\" is not a Surface section."),
	};

	/// <summary>
	/// A single value, including null, becomes a one-item sequence; only an
	/// IEnumerable&lt;object&gt; is passed through as it stands, so a list of value types is also
	/// wrapped whole.
	/// </summary>
	public static IEnumerable<object> Items(object? v) => v is IEnumerable<object> e ? e : new object[] { v! };

	public static int Whole(object? v)
	{
		var n = FieldValues.Number(v);
		// Allows a drift of 1e-9 so that 3.0000000001 counts as 3, while 2.5 is rejected.
		if (Math.Abs(n - Math.Round(n)) > 1e-9) throw new FieldException($"{n} is not a whole number.");
		return (int)Math.Round(n);
	}

	/// Text, resolving to null when it is blank - a Name can be cleared.
	public static string? Text(object? v)
	{
		// Surrounding spaces are dropped, so "  " clears the field to null and " Core " is stored
		// as "Core".
		var t = FieldValues.Text(v).Trim();
		return t.Length > 0 ? t : null;
	}

	public static bool IsWorldGrid(object? v)
	{
		// Only a string can name the world grid; any other value, even one whose text reads
		// "main", returns false.
		if (v is not string) return false;
		var t = FieldValues.Text(v).Trim().ToLowerInvariant();
		return t is "main grid" or "main" or "world" or "world grid";
	}

	/// A text field that is null when blank.
	public static PassField<T> Name<T>(string description, Func<T, string?> get, Func<T, string?, T> set) where T : class =>
		new("Name", "N", description, FieldKind.Text, get, (x, v) => set(x, Text(v)));
}
