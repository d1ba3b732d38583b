using System;
using System.Collections.Generic;

namespace Superstructure.Contracts;

/// <summary>
/// One labeled value to place on a text plane, with its unit.
/// </summary>
public sealed record ValueLabel(double Value, string Unit, TextPlane Plane) : IEquatable<ValueLabel>
{
    /// <summary>Place ABOVE (over) the screen text plane instead of behind it: legend and step-scale labels must
    /// read over the shown surface; structural labels stay behind it. Default behind.</summary>
    public bool Over { get; init; }
}

/// <summary>
/// One facet's contour presentation-data: world positions, wire-unit values, and faces of four indices each (a
/// repeated last index makes a triangle) 0-based into this record's own arrays; <see cref="Unit"/> is the wire unit.
/// </summary>
public sealed record ContourPart(string Member, float[] Positions, float[] Values, int[] Faces, string Unit);

/// <summary>A set of value labels with accompanying notes.</summary>
public sealed record ValueSet(IReadOnlyList<ValueLabel> Labels, IReadOnlyList<string> Notes);
