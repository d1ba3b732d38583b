/*
 * Splits a line load running along a chain of members into pieces, one per member it overlaps, and
 * maps a position along the chain to a member and a local position. Each member is given as a
 * (Start, End) fraction of the whole run, in order. Pieces intersects these with the load's own
 * Start and End; Locate walks them until the position falls inside one.
 */
using System.Text.Json.Serialization;

namespace Superstructure.Contracts;

/// <summary>
/// Row is the member's index in the fractions list; Start and End are fractions along that member,
/// and the vectors are the load's values at those two points.
/// </summary>
public readonly record struct LinePiece(int Row, double Start, double End, Vec3d Force, Vec3d ForceEnd,
    Vec3d Moment, Vec3d MomentEnd);

/// <summary>How a role's pieces partition the load, along its own direction.</summary>
public static class LoadSplit
{
    private const double Slack = 1e-12;

    public static List<LinePiece> Pieces(LineLoadSpec l, IReadOnlyList<(double Start, double End)> fractions)
    {
        var result = new List<LinePiece>();
        // A missing ForceEnd makes the force uniform; a missing MomentEnd takes Moment, or zero if
        // that is missing too.
        var ForceStart = l.Force;
        var ForceEnd = l.ForceEnd ?? l.Force;
        var MomentStart = l.Moment ?? Vec3d.Zero;
        var MomentEnd = l.MomentEnd ?? l.Moment ?? Vec3d.Zero;
        var span = l.End - l.Start;

        // Interpolates in run coordinates; a load of near-zero length has no slope, so the start
        // value is returned rather than dividing by zero.
        Vec3d At(Vec3d start, Vec3d end, double position) =>
            span > Slack ? start + (end - start) * ((position - l.Start) / span) : start;

        for (var member = 0; member < fractions.Count; member++)
        {
            var (mStart, mEnd) = fractions[member];
            var overlapStart = Math.Max(mStart, l.Start);
            var overlapEnd = Math.Min(mEnd, l.End);
            // With members (0, 0.5) and (0.5, 1) and a load from 0.2 to 0.8, member 0 gets 0.4 to
            // 1 and member 1 gets 0 to 0.6, both with the value halfway between the load's ends at
            // 0.5.
            if (mEnd - mStart <= Slack || overlapEnd - overlapStart <= Slack)
                continue;
            result.Add(new LinePiece(
                member,
                Clamp((overlapStart - mStart) / (mEnd - mStart)),
                Clamp((overlapEnd - mStart) / (mEnd - mStart)),
                At(ForceStart, ForceEnd, overlapStart), At(ForceStart, ForceEnd, overlapEnd),
                At(MomentStart, MomentEnd, overlapStart), At(MomentStart, MomentEnd, overlapEnd)));
        }

        return result;
    }

    /// <summary>The member a position along the run falls in, and where along that member.</summary>
    public static (int Member, double Position) Locate(double position, IReadOnlyList<(double Start, double End)> fractions)
    {
        for (var member = 0; member < fractions.Count; member++)
        {
            var (start, end) = fractions[member];
            // Position 0.7 in those members gives member 1 at 0.4; a position past the last end
            // lands on the last member, clamped to 1.
            if (position <= end + Slack || member == fractions.Count - 1)
                return (member, end - start > Slack ? Clamp((position - start) / (end - start)) : 0);
        }

        // Reached only with an empty list.
        return (0, position);
    }

    private static double Clamp(double t) => Math.Min(1, Math.Max(0, t));
}
