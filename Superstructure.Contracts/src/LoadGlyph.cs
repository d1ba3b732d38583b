using System;
using System.Collections.Generic;

namespace Superstructure.Contracts;

/// <summary>One applied load as the client paints it, computed on the
/// server: the points it acts at and the vectors it carries.</summary>
/// <param name="Shape">Which kind of load this is.</param>
/// <param name="At">Points the load acts at.</param>
/// <param name="Value">The load's vectors.</param>
/// <param name="Quantity">What the values measure.</param>
public sealed record LoadGlyph(
    LoadShape Shape,
    IReadOnlyList<Vec3d> At,
    IReadOnlyList<Vec3d> Value,
    LoadQuantity Quantity)
{
    /// <summary>Optional extra point for the load; null when unused.</summary>
    public Vec3d? Span { get; init; }
}
