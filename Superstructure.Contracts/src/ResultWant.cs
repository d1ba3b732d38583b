namespace Superstructure.Contracts;


/// <summary>What a client asks for on a model version's results.</summary>
public enum ResultWant
{
    /// <summary>
    /// MemberForces is zero. The values are implicit, so add new wants at the end.
    /// </summary>
    MemberForces = 0,
    Mesh,
    MeshArrays,
    CrossSections,
    SurfaceArrays,
    SpanFields,
    BeamShapes,
    SpanEnvelope,
    Deflections,
    Reactions,
    MemberEnds,
}
