namespace Superstructure.Contracts;

/// <summary>One quantity's values over one surface member at one version, with the member's rest positions to
/// draw its isolines upon.</summary>
public sealed class SurfaceField : IIsolineSource
{
    public SurfaceField(ResultReference reference, MeshView mesh, MeshBlock block, float[] restPositions,
        double metresPerUnit, float[] values, string unit, int[] outline)
    {
        Reference = reference;
        Mesh = mesh;
        Block = block;
        RestPositions = restPositions;
        MetresPerUnit = metresPerUnit;
        Values = values;
        Unit = unit;
        Outline = outline;
    }

    public ResultReference Reference { get; }
    public MeshView Mesh { get; }
    public MeshBlock Block { get; }
    public float[] RestPositions { get; }

    /// <summary>Metres per one model length unit.</summary>
    public double MetresPerUnit { get; }
    public float[] Values { get; }
    public string Unit { get; }

    /// <summary>The boundary's vertices, in order.</summary>
    public int[] Outline { get; }

    /// <summary>
    /// Keyed by the array objects themselves, so cached isolines follow new arrays, not changed
    /// contents.
    /// </summary>
    public object IsolineKey => (Values, RestPositions);

    /// <summary>
    /// Isolines are drawn on the rest positions, not deformed ones; spacing sets the step between
    /// levels and cap limits how many are made.
    /// </summary>
    public IsolineSet Isolines(double spacing, int cap)
        => Contracts.Isolines.March(RestPositions, Block.Faces, Values, spacing, cap);
}
