using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>The deflected shape for one case or envelope: a vector per node, where each node sits before
/// it moves, the biggest translation and the unit they are shown in.</summary>
public sealed record DeflectionValues(
    IReadOnlyList<Vec3d> Vectors,
    IReadOnlyList<Vec3d> NodesM,
    double Max,
    ShownUnit Unit,
    // The largest deflection of each drawn member and where along the model it was taken.
    IReadOnlyList<double> Along,
    IReadOnlyList<Vec3d> PlacesM,
    // For an envelope, the name of the load case that governs each member; empty otherwise.
    IReadOnlyList<string> Governing)
{
    /// <summary>Asks for everything «Read» needs: the deflections, the mesh displacements, the cross
    /// sections and the span fields.</summary>
    public static void Ask(ResultAsker asker, ModelVersion handle, Guid id, ResultCaseAsk chosen)
    {
        // The cross sections are asked for with no case, so they are fetched alike for every case
        // or envelope; the other three follow the chosen one.
        asker.Want(handle, id, ResultWant.Deflections, null, null, chosen);
        // The field list is passed as a comma-separated string, and «umag» here is the same key
        // the Surfaces table gives «|U|».
        asker.Want(handle, id, ResultWant.MeshArrays, "displacements,umag", null, chosen);
        asker.Want(handle, id, ResultWant.CrossSections, null, null, null);
        asker.Want(handle, id, ResultWant.SpanFields, "ux,uy,uz,umag", null, chosen);
    }

    /// <summary>Reads the deflected shape for the chosen case or envelope, scaled to the displacement unit.
    /// The mesh's own deflections are used where there are any; otherwise the node rows are. Null with
    /// «missing» said when the results are not in yet.</summary>
    public static DeflectionValues? Read(ResultsView results, ResultSelection chosen, ResultUnits units,
        IReadOnlyList<DrawnMember> drawn, out string? missing)
    {
        missing = null;
        var unit = units.Displacement;
        double scale = unit.Scale;
        // The member peaks are read before any early return, so an envelope or case with no node
        // rows still costs this read even though Read then gives null.
        var along = SpanDeflections.AsDrawn(results, chosen, drawn);
        // A peak is stored in metres and shown in the chosen unit, e.g. a peak of 0.012 m with a
        // millimetre scale of 1000 gives 12. An empty list gives 0 rather than letting Max throw.
        double alongMax = along.Count == 0 ? 0 : along.Max(p => p.ValueM) * scale;
        var names = Envelopes.GovernorNames(results.Cases, SpanDeflections.Folded(results, chosen)?.Corners);
        // The envelope's value when one is picked, the chosen case's where not.
        var nodes = MeshDeflections.Read(results, chosen.Case?.Id, chosen.Envelope ? chosen.Side : null);
        // Mesh results, when present, take the place of the node rows entirely. An empty mesh list
        // is still non-null and yields a shape with no vectors and a node maximum of 0.
        if (nodes != null)
        {
            var vectors = nodes.Select(n => n.U * scale).ToList();
            var from = nodes.Select(n => n.At).ToList();
            return CookResult(vectors, from, nodes.Count == 0 ? 0 : nodes.Max(n => n.Magnitude) * scale);
        }

        var composed = new List<(string NodeId, Vec3d U, double Magnitude)>();
        if (chosen.Envelope)
        {
            foreach (var row in results.EnvelopeNodes)
            {
                // For an envelope, the vector is the chosen side of max and min, but the magnitude
                // is always the maximum one whatever side is picked.
                composed.Add((row.NodeId, Envelopes.Side(row.Max, row.Min, chosen.Side), row.MaxMagnitudeM));
            }

            if (composed.Count == 0)
            {
                missing = "The deflection envelope is not in yet; it comes with the next solve.";
                return null;
            }
        }
        else if (results.Deflections.TryGetValue(chosen.Case!.Id, out var rows))
        {
            composed.AddRange(rows.Select(d => (d.NodeId, d.TranslationM, d.TranslationM.Length)));
        }
        else
        {
            missing = "The deflections of this case are not in yet; they come with the next solve.";
            return null;
        }

        // ToDictionary throws if two nodes share an id.
        var placed = results.Nodes.ToDictionary(n => n.Id, n => n.PositionM);
        var vs = new List<Vec3d>(composed.Count);
        var ns = new List<Vec3d>(composed.Count);
        double b = 0;
        foreach (var (id, u, magnitude) in composed)
        {
            // Deflection rows whose node is not in the model are dropped, so the vectors and nodes
            // lists stay paired index by index, and the maximum counts only the nodes that are
            // drawn.
            if (placed.TryGetValue(id, out var at))
            {
                vs.Add(u * scale);
                ns.Add(at);
                // The maximum starts at 0, so with no placed nodes it falls back to the member
                // peak in CookResult.
                b = System.Math.Max(b, magnitude * scale);
            }
        }

        return CookResult(vs, ns, b);

        DeflectionValues CookResult(IReadOnlyList<Vec3d> vectors, IReadOnlyList<Vec3d> nodes, double atNodes)
        {
            // Whichever of the two runs further, the nodes or the members.
            var max = System.Math.Max(atNodes, alongMax);
            var along2 = along.Select(p => p.ValueM * scale).ToList();
            var placesM = along.Select(p => p.AtM).ToList();
            // Governing is filled only for envelopes and then has one entry per member peak. A
            // peak with no governor shows as an empty string, and a governor id with no case name
            // shows as the id itself.
            IReadOnlyList<string> governing = chosen.Envelope
                ? along.Select(p => p.GovernorId == null ? "" : names.GetValueOrDefault(p.GovernorId, p.GovernorId))
                    .ToList() : Array.Empty<string>();
            return new DeflectionValues(vectors, nodes, max, unit, along2, placesM, governing);
        }
    }
}
