using System.Collections.Concurrent;
using Grasshopper.Kernel;
using Superstructure.Contracts;
using Superstructure.Grasshopper.Components;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper;

/// <summary>The <i>solid</i> outline of every section, asked of the app once and kept for later redraws.</summary>
internal static class SectionOutlines
{
    /// <summary>The <i>solid</i> outline per section key, asked once and kept.</summary>
    private static readonly ConcurrentDictionary<string, SectionOutlineSpec> Known = new(StringComparer.Ordinal);

    /// <summary>What names a section for the outline it asks about: the serialised <i>profile</i>, else the
    /// trimmed <i>designation</i>; null for a surface section or one with neither.</summary>
    private static string Key(SectionSpec s) => s is not { IsSurface: false } ? null
        : s.Profile is { } profile ? SpecJson.Write(profile)
        : s.Designation is { Length: > 0 } d ? d.Trim() : null;

    /// <summary>The table's value for this section — <c>null</c> until it has been asked.</summary>
    public static SectionOutlineSpec Of(SectionSpec section)
        => Key(section) is { } k && Known.TryGetValue(k, out var box) ? box : null;

    /// <summary>Asks for the solid outlines of the sections in a component's outputs, then expires the
    /// outputs' previews; a failure is reported on the component.</summary>
    public static void LearnFrom(GH_Component c)
    {
        // Sections from every output are gathered first, so a single request covers the whole
        // component.
        var mentioned = new List<SectionSpec>();
        foreach (var p in c.Params.Output)
            foreach (var goo in p.VolatileData.AllData(true))
            {
                object spec = goo is LineMemberGoo line ? line.Value
                    : goo is BlockGoo block ? block.Value
                    : null;
                Collect(spec, mentioned);
            }
        // With no section mentioned there is no request and no preview expiry.
        if (mentioned.Count == 0) return;

        var failed = Learn(c, mentioned);
        // Previews are expired even when a section failed, so sections that were learned are
        // redrawn as solids.
        foreach (var p in c.Params.Output) (p as IPreviewBatched)?.ExpirePreview();
        if (failed is not null) c.AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
            $"Sections are not drawn as solids: {failed}.");
    }

    private static void Collect(object spec, List<SectionSpec> into)
    {
        switch (spec)
        {
            // A member adds its section once per occurrence; duplicates are removed by key in
            // Learn.
            case MemberSpec m: into.Add(m.Section); return;
            case BlockSpec b:
                // Blocks are walked recursively, so a block inside a block also gives up its
                // members' sections.
                foreach (var bm in b.Members) Collect(bm.Value, into);
                return;
        }
    }

    /// <summary>Asks for the solid outline of every distinct section in <paramref name="sections"/> not yet
    /// known, stores the answers in <see cref="Known"/>, and returns the first failure — or <c>null</c>.</summary>
    public static string Learn(GH_Component asker, IEnumerable<SectionSpec> sections)
    {
        var document = asker.OnPingDocument();
        if (document is null) return null;
        // One section per key is asked for; sections without a key, and keys already known, are
        // skipped.
        var missing = (from s in sections where Key(s) is { } k && !Known.ContainsKey(k) group s by Key(s) into g select g.First()).ToList();
        if (missing.Count == 0) return null;

        ISessionFactory factory;
        // A failure to load the factory is returned as the error message rather than thrown to the
        // component.
        try { factory = CoreLoader.Factory; }
        catch (Exception e) { return e.Message; }
        var identity = DocumentNamespace.Identity(document);

        // If the app cannot be reached, nothing is reported as a failure, and a later call asks
        // again.
        if (!AppWait.ReachApp(asker, factory, identity)) return null;

        var answers = AppWait.Value(asker,
            Task.Run(() => missing.Select(s => SectionPropertyOutputs.Ask(factory, identity, s)).ToList()),
            "reading the sections' outlines");
        // A null answer list means the wait gave no result, and nothing is stored.
        if (answers is null) return null;

        // Answers line up with missing by index. A failed section is not stored, so it is asked
        // for again next time.
        for (var i = 0; i < missing.Count; i++)
            if (answers[i].Error is null) Known[Key(missing[i])] = answers[i].Outline;

        return answers.Select(a => a.Error).FirstOrDefault(e => e is not null);
    }
}
