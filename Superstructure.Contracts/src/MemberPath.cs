namespace Superstructure.Contracts;

/// <summary>One line of a member's cross-section path: its vertices and its shape.</summary>
public sealed record MemberPath(
    IReadOnlyList<Vec3d> Vertices,
    MemberShape Shape);

/// <summary>A face's outline, with the voids of its outline as rings of their own.</summary>
public sealed record SurfaceOutline(
    IReadOnlyList<Vec3d> Vertices,
    IReadOnlyList<IReadOnlyList<Vec3d>> Openings)
{
    /// <summary>Whether marked openings are drawn as whole ellipses
    /// (<see cref="Outlines.Drawn"/>).</summary>
    public bool Ellipse { get; init; }

    /// <summary>The positions in <see cref="Openings"/> of the openings marked as
    /// ellipses.</summary>
    public IReadOnlyList<int> EllipseOpenings { get; init; } = Array.Empty<int>();
}

/// <summary>How an opening's outline is read as an ellipse and drawn.</summary>
public static class Outlines
{
    /// <summary>An opening reads as an ellipse when it has four corners that form a
    /// parallelogram, within 0.001 on each axis. Any other ring never reads as one.</summary>
    public static bool ReadsAsEllipse(IReadOnlyList<Vec3d> ring)
    {
        if (ring.Count != 4)
        {
            return false;
        }

        // A parallelogram's diagonals share a midpoint, so p0 + p2 equals p1 + p3. This means the
        // corners must run in order around the ring.
        Vec3d d = ring[0] + ring[2] - ring[1] - ring[3];

        // The tolerance is absolute, 0.001 in the ring's units, and does not scale with the ring's
        // size.
        return Math.Abs(d.X) <= 0.001 && Math.Abs(d.Y) <= 0.001 && Math.Abs(d.Z) <= 0.001;
    }

    /// <summary>The way a ring is drawn: where <paramref name="ellipse"/> is set and the ring
    /// reads as an ellipse (<see cref="ReadsAsEllipse"/>), sixty-four points of the ellipse
    /// inscribed in its corners; the ring as written otherwise.</summary>
    public static IReadOnlyList<Vec3d> Drawn(IReadOnlyList<Vec3d> ring, bool ellipse)
    {
        if (!ellipse || !ReadsAsEllipse(ring))
        {
            return ring;
        }

        // u and v are the half-edges from corner 0. Their sum reaches the centre, and the ellipse
        // touches each edge at its midpoint.
        Vec3d u = (ring[1] - ring[0]) * 0.5;
        Vec3d v = (ring[3] - ring[0]) * 0.5;
        Vec3d center = ring[0] + u + v;

        // Steps of π/32 give 64 points over one full turn. The end point is not repeated.
        return Enumerable.Range(0, 64).Select(k =>
            center + (u * Math.Cos(k * Math.PI / 32)) + (v * Math.Sin(k * Math.PI / 32))).ToList();
    }

    /// <summary>The openings with those at the positions in <paramref name="ellipses"/>
    /// marked as <see cref="EllipseRing"/>; the rest as given.</summary>
    public static IReadOnlyList<IReadOnlyList<Vec3d>> Marked(
        IReadOnlyList<IReadOnlyList<Vec3d>> openings, IReadOnlyList<int> ellipses) =>
        ellipses.Count == 0 ? openings :
        openings.Select((o, i) => ellipses.Contains(i) ? new EllipseRing(o) : o).ToList();

    /// <summary>The positions of the openings marked as <see cref="EllipseRing"/>
    /// (<see cref="SurfaceOutline.EllipseOpenings"/>).</summary>
    public static IReadOnlyList<int> Ellipses(IEnumerable<IReadOnlyList<Vec3d>> openings) =>
        openings.Select((o, i) => o is EllipseRing ? i : -1).Where(i => i >= 0).ToList();
}

/// <summary>An opening's outline marked as an ellipse
/// (<see cref="Outlines.Marked"/>, <see cref="Outlines.Ellipses"/>).</summary>
public sealed class EllipseRing(IEnumerable<Vec3d> corners) : List<Vec3d>(corners);
