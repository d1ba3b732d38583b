using Superstructure.Contracts;

// RhinoDoc.ActiveDoc and the held results are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Superstructure.Rhino.Tests;

/// <summary>Model pieces the tests share, in metres.</summary>
internal static class Shapes
{
    /// <summary>A 100 × 200 mm rectangle, anticlockwise about the section's centre.</summary>
    public static IReadOnlyList<SectionEdge> Rectangle() =>
    [
        new(-0.05, -0.1, false), new(0.05, -0.1, false), new(0.05, 0.1, false), new(-0.05, 0.1, false),
    ];

    /// <summary>A 4 m beam along X with the rectangle as its section, Z up.</summary>
    public static SolidPiece Beam(string member = "m1") =>
        new(member, "s1", "RHS 100x200", false, new Vec3d(0, 0, 0), new Vec3d(4, 0, 0), new Vec3d(0, 0, 1),
            Rectangle(), []);
}
