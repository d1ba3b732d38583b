namespace Superstructure.Contracts;

/// <summary>
/// One owner's block of a combined mesh: its vertices and its faces, four indices per face.
/// </summary>
public sealed record MeshBlock(string Owner, int[] Vertices, int[] Faces)
{
    public int VertexCount => Vertices.Length;
    /// <summary>
    /// Faces holds four indices per face, so a length not divisible by four drops the leftover
    /// indices from the count.
    /// </summary>
    public int FaceCount => Faces.Length / 4;

    public static readonly MeshBlock Empty = new("", System.Array.Empty<int>(), System.Array.Empty<int>());
}
