namespace Superstructure.Contracts;

/// <summary>
/// One edge of an outline, starting at <see cref="StartX"/>/<see cref="StartY"/>: where
/// <see cref="Arc"/> is <see langword="false"/>, the straight segment to the <em>next</em>
/// edge's start; where it is <see langword="true"/>, an arc with centre
/// <see cref="CentreX"/>/<see cref="CentreY"/>, radii <see cref="Rx"/>/<see cref="Ry"/> and
/// parameters <see cref="T0"/>→<see cref="T1"/>, from <see cref="StartX"/>/<see cref="StartY"/>
/// to the <em>next</em> edge's <see cref="StartX"/>/<see cref="StartY"/>.
/// </summary>
public sealed record SectionEdge(
    double StartX,
    double StartY,
    bool Arc,
    double CentreX = 0,
    double CentreY = 0,
    double Rx = 0,
    double Ry = 0,
    double T0 = 0,
    double T1 = 0);

/// <summary>
/// An outline: the outer edges — anticlockwise — and the openings' edges, each
/// anticlockwise too (the orientation decides inside and hole).
/// </summary>
/// <param name="Outer">The outer contour, anticlockwise.</param>
/// <param name="Voids">The openings' contours, each anticlockwise.</param>
public sealed record SectionOutlineSpec(
    IReadOnlyList<SectionEdge> Outer,
    IReadOnlyList<IReadOnlyList<SectionEdge>> Voids);
