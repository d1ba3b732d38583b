using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper;

/// <summary>What the open definitions will lay out, so a Line endpoint the user has left unplugged can be taken from a member already laid out in the same place.</summary>
internal static class MemberEnds
{
    private sealed class Table
    {
        public int Version;
        public readonly Dictionary<Guid, List<Dictionary<(long, long, long), (int, Vec3d)>>> ByModel = new();
    }

    /// <summary>
    /// The weak table drops a document's ends once that document is collected.
    /// </summary>
    private static readonly ConditionalWeakTable<GH_Document, Table> Tables = new();

    /// <summary>Rounding to a whole millimetre decides which ends are one node.</summary>
    private static (long, long, long) Cell(Vec3d p) => ((long) Math.Round(p.X * 1000), (long) Math.Round(p.Y * 1000), (long) Math.Round(p.Z * 1000));

    /// <summary>The member ends each option set of a model will lay out, replacing what was recorded for that model before.</summary>
    public static void Set(GH_Document? doc, Guid model, IEnumerable<IEnumerable<MemberSpec>> options)
    {
        var list = new List<Dictionary<(long, long, long), (int, Vec3d)>>();
        foreach (var opts in options)
        {
            var ends = new Dictionary<(long, long, long), (int, Vec3d)>();
            foreach (var row in opts.SelectMany(LineGeometry.Rows))
                foreach (var (at, away) in new[] { (row.A, row.B), (row.B, row.A) })
                    ends[Cell(at)] = ends.TryGetValue(Cell(at), out var prior) ? (prior.Item1 + 1, prior.Item2) : (1, away - at);
            list.Add(ends);
        }
        // Tables are keyed by the top-level document, so nested definitions share one table.
        var table = Tables.GetValue(DocumentNamespace.Top(doc!), _ => new Table());
        // Version changes on every replacement, so readers can tell that the recorded ends have
        // moved.
        lock (table) { table.ByModel[model] = list; table.Version++; }
    }

    public static void Forget(GH_Document? doc, Guid model)
    {
        if (Tables.TryGetValue(DocumentNamespace.Top(doc!), out var table))
            lock (table) if (table.ByModel.Remove(model)) table.Version++;
    }

    public static int Version(GH_Document? doc) =>
        doc != null && Tables.TryGetValue(DocumentNamespace.Top(doc), out var t) ? t.Version : 0;

    /// <summary>The direction of the member meeting a free end within a millimetre, when exactly one member end lies around there in one of the recorded option sets.
    /// A place where several member ends meet gives no answer.</summary>
    public static bool Single(GH_Document? doc, Vec3d at, out Vec3d into)
    {
        into = Vec3d.Zero;
        if (doc is null || !Tables.TryGetValue(DocumentNamespace.Top(doc), out var table)) return false;
        var (cx, cy, cz) = Cell(at);
        lock (table)
        {
            foreach (var options in table.ByModel.Values.SelectMany(o => o))
            {
                int hits = 0;
                // A point on a rounding boundary can fall in a neighbouring cell, so all 27 cells
                // around it are searched. The reach is therefore up to about 1.5 mm on each axis,
                // not exactly one.
                for (long i = -1; i <= 1; i++)
                    for (long j = -1; j <= 1; j++)
                        for (long k = -1; k <= 1; k++)
                            if (options.TryGetValue((cx + i, cy + j, cz + k), out var end))
                            {
                                hits += end.Item1;
                                into = end.Item2; // only meaningful if hits ends up 1
                            }
                // Each option set is judged on its own, and the first set with a single non-zero
                // direction wins. A zero-length member never counts as a match.
                if (hits == 1 && into.Length > 1e-9) return true;
            }
        }
        // A direction seen in a set with several hits is reset here, so callers never see it.
        into = Vec3d.Zero;
        return false;
    }
}
