using System.Collections.Concurrent;

namespace Superstructure.Contracts;

/// <summary>
/// The outlines of sections, by the section they belong to: the default sections' own, and those
/// the backend has answered with since.
/// </summary>
public static class KnownOutlines
{
    /// <summary>
    /// The key an outline of this section is kept under: its profile written out, or else its
    /// trimmed designation; <c>null</c> for a surface or a section with neither.
    /// </summary>
    public static string? Key(SectionSpec? s) => s is { IsSurface: false } section
        ? section.Profile is { } profile
            ? SpecJson.Write(profile)
            : section.Designation is { Length: > 0 } label
                ? label.Trim()
                : null
        : null;

    /// <summary>
    /// The outline kept for a section, a default section's first, or <c>null</c> when there is none.
    /// </summary>
    public static SectionOutlineSpec? Of(SectionSpec section) => Key(section) is not { } key
        ? null
        : Stored.TryGetValue(key, out SectionOutlineSpec? stored) ? stored
        : Known.TryGetValue(key, out SectionOutlineSpec? computed) ? computed
        : null;

    /// <summary>
    /// The sections with a key that have no outline kept yet, one per key, in the order they are met.
    /// </summary>
    public static List<SectionSpec> Missing(IEnumerable<SectionSpec> sections) =>
    [
        .. sections
            .Where(s => Key(s) is { } key && !Stored.ContainsKey(key) && !Known.ContainsKey(key))
            .GroupBy(Key)
            .Select(g => g.First()),
    ];

    /// <summary>
    /// Asks the backend about each section, one at a time. What comes back is aligned with
    /// <paramref name="sections"/>.
    /// </summary>
    public static List<SectionPropertiesResult> Ask(
        ISessionFactory factory,
        DocumentIdentity document,
        IReadOnlyList<SectionSpec> sections
    ) => [.. sections.Select(s => SectionPropertyOutputs.Ask(factory, document, s))];

    /// <summary>
    /// Keeps the outline of each answer that came back without an error, under its section's key,
    /// and returns the first error among the answers, if there was one.
    /// </summary>
    public static string? Keep(IReadOnlyList<SectionSpec> asked, IReadOnlyList<SectionPropertiesResult> answers)
    {
        // The loop is bounded by both lists, so a short answer list leaves the remaining sections
        // unkept instead of throwing.
        for (int i = 0; i < asked.Count && i < answers.Count; i++)
        {
            // An answer with an error is not kept, so that section stays in Missing and is asked
            // again next time.
            if (answers[i].Error is null && Key(asked[i]) is { } key)
                Known[key] = answers[i].Outline;
        }

        // The first error in answer order is returned. Every answer without an error has already
        // been kept, even when an earlier one failed.
        return answers.Select(a => a.Error).FirstOrDefault(e => e is not null);
    }

    /// <summary>The outlines the backend has answered with.</summary>
    static readonly ConcurrentDictionary<string, SectionOutlineSpec> Known = new(StringComparer.Ordinal);

    /// <summary>The default sections' outlines.</summary>
    static readonly Dictionary<string, SectionOutlineSpec> Stored = DefaultSections.Outlines.ToDictionary(
        o => Key(o.Item1)!,
        o => o.Item2,
        StringComparer.Ordinal
    );
}
