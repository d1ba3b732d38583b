/*
 * Keeps model nodes in a grid of cubic cells at least one tolerance wide, so Has checks only the
 * 27 cells around a point rather than every node Add stored.
 */
using Google.Protobuf;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

internal static partial class BindingDiff
{
    private enum LoadFamily { Node, Member, MemberPoint, Surface, Area, SurfaceLine, Settlement, FreePoint, FreeLine }
}

/// <summary>The nodes already in a model, indexed in cells.</summary>
internal sealed class NodeSites
{
    private readonly double _tol, _cell;
    private readonly Dictionary<(long, long, long), List<Vec3d>> _cells = [];

    /// <summary>
    /// The cell never drops below 1e-6, so a zero tolerance still gives finite cells and only
    /// coinciding nodes match.
    /// </summary>
    public NodeSites(double tol) { _tol = tol; _cell = Math.Max(tol, 1e-6); }

    private (long, long, long) Cell(Vec3d p) => ((long)Math.Floor(p.X / _cell), (long)Math.Floor(p.Y / _cell), (long)Math.Floor(p.Z / _cell));

    public void Add(Vec3d p)
    {
        if (!_cells.TryGetValue(Cell(p), out var list)) { _cells[Cell(p)] = list = []; }
        list.Add(p);
    }

    public bool Has(Vec3d p)
    {
        (long cx, long cy, long cz) = Cell(p);
        // A node within tol differs by at most one cell per axis: with tol 0.01, x 0.0205 (cell 2)
        // finds a node at 0.0195 (cell 1).
        for (long x = -1; x <= 1; x++)
            for (long y = -1; y <= 1; y++)
                for (long z = -1; z <= 1; z++)
                    if (_cells.TryGetValue((cx + x, cy + y, cz + z), out var list))
                        foreach (var q in list)
                        {
                            if (q.DistanceTo(p) <= _tol) { return true; }
                        }
        return false;
    }
}
