namespace Superstructure.Contracts;


/// <summary>Whether a scheme is a sequence of stops or a colour band.</summary>
public enum SchemeKind
{
    /// <summary>
    /// Stops is zero, so a default SchemeKind is a sequence of stops.
    /// </summary>
    Stops = 0,
    Mono,
    Diverging,
}
