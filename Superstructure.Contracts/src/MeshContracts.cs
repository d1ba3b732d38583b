/*
 * Declares records that carry a fingerprinted mesh snapshot and a matching set of result arrays
 * with colour palettes; positions and displacements are flat float arrays, and the optional
 * init-only collections default to empty instead of null.
 */
namespace Superstructure.Contracts;

public sealed record MeshView(
    ulong Fingerprint,
    float[] PositionsM,
    int[] Edges,
    int[] Quads,
    int[] Triangles,
    IReadOnlyDictionary<string, int[]> EdgeOwners,
    IReadOnlyDictionary<string, int[]> QuadOwners,
    IReadOnlyDictionary<string, int[]> TriangleOwners,
    IReadOnlyDictionary<string, int> Tier1Nodes)
{
    /// <summary>
    /// Positions are packed as x, y, z per vertex, so a 9-float array gives 3; integer division
    /// drops any trailing incomplete triple.
    /// </summary>
    public int VertexCount => PositionsM.Length / 3;

    /// <summary>
    /// Reads the triple at offset 3*i, e.g. i = 2 reads indices 6, 7, 8; an i outside
    /// 0..VertexCount-1 throws from the array indexer.
    /// </summary>
    public Vec3d Position(int i) => new(PositionsM[3 * i], PositionsM[3 * i + 1], PositionsM[3 * i + 2]);

    /// <summary>
    /// Defaulting to an empty array keeps this non-null when an initializer omits it.
    /// </summary>
    public IReadOnlyList<MeshBlock> Surfaces { get; init; } = Array.Empty<MeshBlock>();

    public MeshBlock Whole { get; init; } = MeshBlock.Empty;

    public IReadOnlyList<int[]> MemberChains { get; init; } = Array.Empty<int[]>();

    public IReadOnlyList<string> MemberChainOwners { get; init; } = Array.Empty<string>();
}

public sealed record ScalarField(string Key, string Unit, float[] Values, float Min, float Max)
{
    public IReadOnlyList<PaletteStop> Palette { get; init; } = Array.Empty<PaletteStop>();

    public ResultPurpose EnvelopePurpose { get; init; }
}

public sealed record PaletteStop(float T, float R, float G, float B);

public sealed record MeshArraysView(
    ulong Fingerprint,
    float[] DisplacementsM,
    IReadOnlyDictionary<string, ScalarField> Scalars,
    IReadOnlyList<PaletteStop> Palette)
{
    /// <summary>
    /// Stays empty unless set in an initializer, so readers see zero entries rather than null.
    /// </summary>
    public float[] RotationsRad { get; init; } = Array.Empty<float>();

    public ResultPurpose EnvelopePurpose { get; init; }
}
