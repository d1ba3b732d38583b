namespace Superstructure.Rhino;

using global::Rhino.Geometry;
using Superstructure.Contracts;

// An analysis plot: one result per surface member, the colouring they share, and an optional plain background.
public sealed record ContourPlot(
    IReadOnlyList<SurfaceResult> Results,
    ContourColours Colours,
    PlainSolids? Plain = null);

// The colour map of a plot with its unit, the joined coloured mesh (built when first asked), its box and its outline.
public sealed record ContourColours(ColourMap Map, string Unit, Lazy<Mesh> Joined, BoundingBox Box, Func<Line[]> Outline)
{
    // The joined coloured surface.
    public Mesh Mesh => Joined.Value;

    // The unit shown with the legend; a utilisation (ratio) axis shows none.
    public string LegendUnit => Map.Axis is ColourAxis.Utilisation ? "" : Unit;
}

// A plain mesh, its edges and the box around them.
public sealed record PlainSolids(Mesh Mesh, Line[] Edges, BoundingBox Box);
