namespace Superstructure.Contracts;


/// <summary>Which results are asked for.</summary>
public enum ResultKind
{
    /// <summary>
    /// Case is zero here but one in ResultGroup, so convert between them by name, not by number.
    /// </summary>
    Case = 0,
    Sls,
    Uls,
    Accidental,
}
