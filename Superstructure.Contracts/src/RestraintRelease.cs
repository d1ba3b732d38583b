using System.Linq;
using System.Text.Json.Serialization;
namespace Superstructure.Contracts;
/// What happens at each of a point's six directions: restrained, or released. What
/// happens at a member's end: bound, or open.
///
/// One shape for both. Its form is <c>Dof[6]</c>, in the fixed order <c>Ux Uy Uz Rx Ry
/// Rz</c>, and each direction carries a stiffness: <c>0</c> means released, an infinite
/// one means restrained. That is what a footing's spring is to a wall bottom and a hinged
/// end is to a beam's.
///
/// The record is the platform's, and of one shape: the verb only names what it is for.
public sealed record RestraintRelease(Dof Ux, Dof Uy, Dof Uz, Dof Rx, Dof Ry, Dof Rz)
{
    /// <summary>The record's name to the platform: what it is, not what a caller said.</summary>
    public const string ObjectName = "Restraint/release";

    /// <summary>Six directions, each true, false or a spring: what a support restrains, or what a member's end releases.</summary>
    public const string ParameterText = "Six directions, each true, false or a spring: what a support restrains, or what a member's end releases.";

    /// <summary>The six, in the order that means them.</summary>
    public static readonly System.Collections.Generic.IReadOnlyList<string> Names =
        ["Ux", "Uy", "Uz", "Rx", "Ry", "Rz"];

    /// <summary>Nothing released, nothing restrained: a member's end left running on.</summary>
    public static readonly RestraintRelease None =
        new(Dof.False, Dof.False, Dof.False, Dof.False, Dof.False, Dof.False);

    /// <summary>The word it was named with, when it was given as one; null otherwise.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Word { get; init; }

    /// <summary>A restraint known only by its word: six false's carrying the trimmed word.</summary>
    public static RestraintRelease Named(string word) => None with { Word = word.Trim() };

    /// <summary>
    /// Reads a restraint out of whatever was given: itself, a support's or an edge support's
    /// restraint or fixity, or a word; null for anything else or a blank word.
    /// </summary>
    public static RestraintRelease From(object value) => value switch
    {
        RestraintRelease r => r,
        SupportSpec s => s.Restraint ?? Supports.SixOf(s.Fixity) ?? Named(Choices.Fixity.NameOf(s.Fixity)),
        EdgeSupportSpec e => e.Restraint ?? Supports.SixOf(e.Fixity) ?? Named(Choices.Fixity.NameOf(e.Fixity)),
        string w when !string.IsNullOrWhiteSpace(w) => Named(w),
        _ => null,
    };

    /// <summary>
    /// How it is written: the word it was named with, else the directions that are on and
    /// those on springs, or <c>none</c> when there are neither.
    /// </summary>
    public override string ToString()
    {
        // A restraint built by Named carries six false's, so the word must win here; the
        // directions alone would print "none" and lose what was given.
        if (Word != null) return Word;
        string[] parts =
        [
            Listed(d => d.On, "", ""),
            Listed(d => d.IsSpring, " spring", " springs"),
        ];
        // Each part is null when nothing matches, so only the ones present are joined: on Ux and
        // Rz with a spring on Uy this reads "Ux Rz, Uy spring".
        return parts.Any(p => p != null) ? string.Join(", ", parts.Where(p => p != null)) : "none";
    }

    /// <summary>
    /// Its six, in their order: the ones <see cref="Of(System.Collections.Generic.IReadOnlyList{Dof})"/>
    /// takes back. <see cref="None"/> is six false's.
    /// </summary>
    [JsonIgnore]
    public System.Collections.Generic.IReadOnlyList<Dof> Dofs => [Ux, Uy, Uz, Rx, Ry, Rz];

    /// <summary>Any of it a number, a spring rather than a yes or a no.</summary>
    [JsonIgnore]
    public bool HasSpring => Dofs.Any(d => d.IsSpring);

    /// <summary>Each direction, in the order <see cref="Names"/> gives them.</summary>
    public static RestraintRelease Of(System.Collections.Generic.IReadOnlyList<Dof> d) =>
        new(d[0], d[1], d[2], d[3], d[4], d[5]);

    /// <summary>One direction replaced: the rest kept as they are.</summary>
    public RestraintRelease With(int index, Dof d) =>
        Of(Dofs.Select((have, i) => i == index ? d : have).ToList());

    /// <summary>A member's remembered releases, lifted to the shape a joint uses.</summary>
    public static RestraintRelease Of(Releases r) =>
        Of(new[] { r.X, r.Y, r.Z, r.XX, r.YY, r.ZZ }
            .Select(on => new Dof(on, 0))
            .ToList());

    /// <summary>
    /// What a member's end is set at, as booleans, in the order the decks give them. A
    /// spring is refused: a member's end takes none.
    /// </summary>
    public Releases Released()
    {
        // Releases holds only booleans, so a spring would be lost when read through On; refusing
        // it keeps a stiffness from quietly turning into a plain yes or no.
        if (HasSpring) throw new FieldException(
            "a member's end takes no spring, the app has none there; give true for released or false for fixed.");
        // The booleans go out in Ux Uy Uz Rx Ry Rz order, the same order Of(Releases) reads back,
        // so a round trip keeps each flag in its place.
        return new(Ux.On, Uy.On, Uz.On, Rx.On, Ry.On, Rz.On);
    }

    /// <summary>
    /// A word to type in place of what is here: <c>free</c>, or a list of what is held and
    /// what is on a spring.
    /// </summary>
    public string Held()
    {
        // "restrained" serves for one or several, so one direction reads "Ux restrained" and two
        // read "Ux Uy restrained".
        string[] parts =
        [
            Listed(d => d.On, " restrained", " restrained"),
            Listed(d => d.IsSpring, " on a spring", " on springs"),
        ];
        // The same listing as ToString with other endings: "free" replaces "none" when nothing is
        // held or sprung, and a word given by Named is not used here.
        return parts.Any(p => p != null) ? string.Join(", ", parts.Where(p => p != null)) : "free";
    }

    /// <summary>The names of the directions the flag picks, with the ending for one or several; null when none.</summary>
    private string Listed(System.Func<Dof, bool> which, string one, string several)
    {
        // Names and Dofs share one order, so index i names Dofs[i]; reordering either list would
        // mislabel every direction in the text.
        var got = Enumerable.Range(0, 6).Where(i => which(Dofs[i])).Select(i => Names[i]).ToList();
        // The ending follows the count: one spring on Rz gives "Rz spring", two on Rx and Ry give
        // "Rx Ry springs".
        return got.Count == 0 ? null : string.Join(" ", got) + (got.Count == 1 ? one : several);
    }
}
