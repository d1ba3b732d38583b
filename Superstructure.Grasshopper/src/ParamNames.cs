using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;

namespace Superstructure.Grasshopper;

/// <summary>
/// Renaming a parameter while its document is solving would change it in the middle of that solution. Apply the change
/// once the enclosing solution has finished; an instance outside any definition (a panel on the canvas) is not solved and
/// keeps the direct path.
/// </summary>
internal static class ParamNames
{
    private static readonly object Gate = new();
    private static readonly Dictionary<IGH_Param, string> Due = new(ReferenceEqualityComparer.Instance);
    private static readonly HashSet<GH_Document> Watched = new(ReferenceEqualityComparer.Instance);

    public static void Rename(IGH_Param p, string name)
    {
        if (p.Name == name) return;
        var doc = p.OnPingDocument();
        // Only a document in the middle of its Process step defers the rename. Every other state
        // renames straight away.
        if (doc is null || doc.SolutionState != GH_ProcessStep.Process) { p.Name = name; return; }
        lock (Gate)
        {
            // A second rename before the solution ends overwrites the first, so only the last name
            // is applied.
            Due[p] = name;
            if (Watched.Add(doc)) doc.SolutionEnd += Apply; // one subscription per document, removed again in Apply
        }
    }

    private static void Apply(object sender, GH_SolutionEventArgs e)
    {
        List<(IGH_Param, string)> changes;
        lock (Gate)
        {
            // The entries are copied under the lock and applied outside it, so renames that this
            // triggers can re-enter Rename without deadlocking.
            changes = Due.Select(kv => (kv.Key, kv.Value)).ToList();
            Due.Clear();
            // The entries queued for every document are applied here, not just those of the
            // sender.
            if (sender is GH_Document doc && Watched.Remove(doc)) doc.SolutionEnd -= Apply;
        }
        var any = false;
        foreach (var (p, name) in changes)
        {
            if (p.Name == name) continue;
            p.Name = name;
            p.Attributes?.GetTopLevel?.ExpireLayout(); // so the label drawn on the canvas is refreshed
            any = true;
        }
        if (any) Instances.RedrawCanvas();
    }
}
