namespace Superstructure.Contracts;


/// <summary>The specs' result scopes.</summary>
public enum ResultGroup
{
    /// <summary>
    /// Unspecified takes zero here, so Case is one in ResultGroup but zero in ResultKind.
    /// </summary>
    Unspecified = 0,
    Case,
    Sls,
    Uls,
    Accidental,
    Other,
    Corner,
}
