namespace Superstructure.Contracts;


/// <summary>The kind the convenience reads ask for when none is given.</summary>
public static class ResultDefaults
{
    /// <summary>Deflections are drawn from SLS results.</summary>
    public const ResultKind Deflections = ResultKind.Sls;

    /// <summary>A deformed shape is based on SLS results.</summary>
    public const ResultKind DeformedShape = ResultKind.Sls;

    /// <summary>The analysis mesh is read from SLS results.</summary>
    public const ResultKind AnalysisMesh = ResultKind.Sls;

    /// <summary>The diagram reads describe ULS force diagrams.</summary>
    public const ResultKind Diagram = ResultKind.Uls;

    /// <summary>The bending, shear and stress reads describe ULS member forces.</summary>
    public const ResultKind MemberForces = ResultKind.Uls;

    /// <summary>The reactions' default is ULS.</summary>
    public const ResultKind Reactions = ResultKind.Uls;
}
