namespace Superstructure.Contracts;

/// <summary>
/// Isolines of a scalar function over a surface's domain.
/// <para>
/// Grasshopper exposes isotrim at one parameter at a time, and it is the only way to get a box
/// iso off a surface. These are the contours of a field sampled on a grid, level by level,
/// so one component maps the whole range of values an output spans before the user moves a thing.
/// </para>
/// </summary>
public sealed record Isoline(double Level, float[] Points, bool Closed)
{
    /// <summary>Points are x, y, z triples, so <c>Points.Length</c> is three times this.</summary>
    public int PointCount => Points.Length / 3;
}

/// <summary>
/// Refused carries a reason when no lines were produced; Empty has neither lines nor a reason.
/// </summary>
public sealed record IsolineSet(IReadOnlyList<Isoline> Lines, string? Refused = null)
{
    /// <summary>
    /// No lines and no reason given.
    /// </summary>
    public static readonly IsolineSet Empty = new((Array.Empty<Isoline>()));
}
