using Grasshopper2.Components;
using Grasshopper2.Doc;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>The shape of a section -- it comes from the app, so a component asks for the
/// outlines it is missing and reports when they cannot be had.</summary>
internal static class SectionOutlines
{
    /// <summary>Look up any of <paramref name="sections"/> still unknown, once.</summary>
    public static void Learn(IDataAccess access, Document? doc, IEnumerable<SectionSpec> sections, HashSet<string> asked, bool reached = false)
    {
        // Without a document there is no identity to ask the app with, so nothing is asked and
        // nothing is marked as asked.
        if (doc is null) return;
        List<SectionSpec> missing;
        // Adding the key under the lock marks each section as asked exactly once, even across
        // concurrent solves, so a section that was asked once is never asked again, even if it
        // failed.
        lock (asked)
            missing = KnownOutlines.Missing(sections)
                .Where(s => asked.Add(KnownOutlines.Key(s)))
                .ToList();
        if (missing.Count == 0) return;

        ISessionFactory factory;
        try { factory = CoreLoader.Factory; }
        catch (Exception e)
        {
            access.AddRemark("Not solid", "Sections are not drawn as solids: " + e.Message + '.');
            return;
        }
        var identity = DocumentNamespace.Identity(doc);
        // A caller that has already reached the app passes reached to skip waiting on it a second
        // time.
        if (!reached && !AppWait.ReachApp(access, factory, identity)) return;
        var value = AppWait.Value(
            access, Task.Run(() => KnownOutlines.Ask(factory, identity, missing)), "the app gives the sections' outlines", null);
        if (value is null) return;
        string? unavailable = KnownOutlines.Keep(missing, value);
        if (unavailable is not null)
            access.AddRemark("Not solid", "Sections are not drawn as solids: " + unavailable + '.');
    }
}
