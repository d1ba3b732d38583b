using System.Collections.Generic;

namespace Superstructure.Contracts;

/// <summary>A solid's triangulated surface in the model's units: corners, and triangles of corner numbers with their outside on the counter-clockwise side.</summary>
public sealed record SolidMesh(IReadOnlyList<Vec3d> Vertices, IReadOnlyList<int> Triangles)
{
    /// <summary>The solid's name when the reports name it.</summary>
    public override string ToString() => $"Solid of {Triangles.Count / 3} faces";
}
