namespace Superstructure.Contracts;

/// <summary>
/// The releases at one end of a member: six letters, <c>x y z xx yy zz</c> in that
/// order, F fixed, R released.
/// </summary>
public sealed record Releases(bool X, bool Y, bool Z, bool XX, bool YY, bool ZZ)
{
	/// <summary>No release, every freedom fixed. What a member gets when none is given.</summary>
	public static readonly Releases None = new(false, false, false, false, false, false);

	/// <summary>
	/// Pinned: released about yy and zz, fixed along every axis and about xx.
	/// </summary>
	public static readonly Releases Pinned = new(false, false, false, false, true, true);

	/// <summary>
	/// The Restraint Type words and the releases each of them stands for.
	/// </summary>
	public static readonly IReadOnlyList<(string Word, Releases Releases)> Named = new[]
	{
		("Fixed", None),
		("Pinned", Pinned),
		("My released", new Releases(false, false, false, false, true, false)),
		("Mz released", new Releases(false, false, false, false, false, true)),
		("Torsion released", new Releases(false, false, false, true, false, false)),
	};

	/// <summary>The Restraint Type words, for a prompt or a grid.</summary>
	public static readonly IReadOnlyList<string> Names = Named.Select(n => n.Word).ToList();

	/// <summary>The six letters, <c>FRFFRF</c>, in x y z xx yy zz order.</summary>
	public string Code => new(new[] { X, Y, Z, XX, YY, ZZ }.Select(r => r ? 'R' : 'F').ToArray());

	/// <summary>Some freedom is released.</summary>
	public bool Any => X || Y || Z || XX || YY || ZZ;

	/// <summary>
	/// The Restraint Type word this matches, one of <see cref="Names"/>, or the six
	/// letters when it matches none of them.
	/// </summary>
	public string Name => Named.FirstOrDefault(n => n.Releases == this).Word ?? Code;

	/// <summary>
	/// A release from text: a Restraint Type word, PIN, or the six letters, in any case.
	/// Null when the text is none of these.
	/// </summary>
	public static Releases? Parse(string? code)
	{
		// Null and blank text reach the length check as an empty string and come back null, never
		// throwing.
		var text = (code ?? "").Trim().ToUpperInvariant();

		// Words are compared uppercased so "pinned" and "PINNED" both match; Named is searched in
		// order, so the first matching word wins.
		foreach (var (word, releases) in Named)
			if (text == word.ToUpperInvariant()) return releases;

		if (text == "PIN") return Pinned;

		// Anything that is not a Restraint Type word or PIN must be exactly six letters, each F or
		// R once uppercased; "frffrf" parses, "FRFFR" and "FRFFRX" give null.
		if (text.Length != 6 || text.Any(ch => !"FR".Contains(ch))) return null;
		// Letter i maps to the i-th freedom in x y z xx yy zz order, so "FFFFRR" equals Pinned.
		return new Releases(text[0] == 'R', text[1] == 'R', text[2] == 'R',
			text[3] == 'R', text[4] == 'R', text[5] == 'R');
	}

	/// <summary>
	/// Operator text into a Releases: a <see cref="RestraintRelease"/>, a Restraint Type
	/// word or the six letters. Text that is none of them throws a message naming the
	/// accepted words.
	/// </summary>
	public static Releases Given(object? value)
	{
		// A RestraintRelease carrying a word is read through that word, so an unknown word throws
		// the same message as unknown text.
		if (value is RestraintRelease restraint)
			return restraint.Word is { } word ? OfName(word) : restraint.Released();

		return OfName(FieldValues.Text(value));
	}

	/// <summary>
	/// The error lists every Restraint Type word, so adding one to Named also updates the message.
	/// </summary>
	private static Releases OfName(string text) => Parse(text)
		?? throw new FieldException($"\"{text}\" is not a Restraint/release, "
			+ $"{string.Join(", ", Names)}, or six letters for x y z xx yy zz, F for fixed and R for released.");

	/// <summary>
	/// The letters when something is released, <c>fixed</c> otherwise.
	/// </summary>
	public override string ToString() => Any ? Code : "fixed";
}
