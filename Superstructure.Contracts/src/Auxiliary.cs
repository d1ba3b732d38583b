using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>The resolved reaction values of one selection, in the display units.
///
/// Decides the rows a selection reports - the selected load case, or with the envelope the
/// chosen side of every reaction's envelope - converts the solver's N and N.m into the chosen
/// units, and sums the forces. A reaction whose node is missing from the node list is left out
/// of the lists and counted in EdgeRows; its force still counts into the sum.</summary>
public sealed record ReactionValues(
    IReadOnlyList<Vec3d> Forces,
    IReadOnlyList<Vec3d> Moments,
    IReadOnlyList<Vec3d> NodesM,
    Vec3d? Sum,
    int EdgeRows)
{
    /// <summary>Null, with the reason in <paramref name="missing"/>, if the reactions of this
    /// selection are not in the loaded results yet.</summary>
    public static ReactionValues Read(ResultsView results, ResultSelection chosen, ResultUnits units,
        out string missing)
    {
        missing = null;
        var fScale = units.Force.Scale;
        var mScale = units.Moment.Scale;

        IReadOnlyList<ReactionRow> rows;
        if (chosen.Envelope)
        {
            // With the envelope each reaction takes the chosen side of its force and moment
            // envelopes separately, so a row's force and moment may come from different load
            // cases.
            rows = results.EnvelopeReactions
                .Select(r => new ReactionRow(r.NodeId,
                    Envelopes.Side(r.ForceMax, r.ForceMin, chosen.Side),
                    Envelopes.Side(r.MomentMax, r.MomentMin, chosen.Side)))
                .ToList();
            // An empty envelope list is treated as not yet solved; a single case is missing only
            // when its key is absent, so an empty case list still yields empty lists and a zero
            // sum.
            if (rows.Count == 0)
            {
                missing = "The reaction envelope is not in yet; it comes with the next solve.";
                return null;
            }
        }
        else if (!results.Reactions.TryGetValue(chosen.Case.Id, out rows))
        {
            missing = "The reactions of this case are not in yet; they come with the next solve.";
            return null;
        }

        // ToDictionary throws if two nodes share an ID.
        var nodes = results.Nodes.ToDictionary(n => n.Id, n => n.PositionM);
        var forces = new List<Vec3d>(rows.Count);
        var moments = new List<Vec3d>(rows.Count);
        var nodesM = new List<Vec3d>(rows.Count);
        var sum = Vec3d.Zero;
        var edge = 0;
        foreach (var row in rows)
        {
            // The scale factors convert the solver's N and N.m into the display units; at a scale
            // of 0.001, 2500 N is shown as 2.5.
            var force = row.ForceN * fScale;
            sum += force;
            // The force is added to the sum before the node lookup, so reactions without a node
            // position still count into the total while being left out of the lists.
            if (!nodes.TryGetValue(row.NodeId, out var position))
            {
                edge++;
                continue;
            }
            forces.Add(force);
            moments.Add(row.MomentNm * mScale);
            nodesM.Add(position);
        }

        // The sum is the case's net reaction; the envelope carries no single-case total.
        return new ReactionValues(forces, moments, nodesM, chosen.Envelope ? null : sum, edge);
    }

    /// <summary>The remark for the reactions the lists above do not show: the reactions of
    /// edge supports are in the sum and nowhere spatial - there is no node point to put them
    /// at.</summary>
    public string EdgeRemark =>
        EdgeRows <= 0
            ? null
            : $"{EdgeRows} reactions of edge supports are in Sum but not in the lists: they have no single point.";
}

/// <summary>One member's values on one curve branch: the values per piece, and the ID of the
/// load case that governs each of them (null where there is none).</summary>
public sealed record MemberForceBranch(int Index, double[][] Values, string[][] Governing);
