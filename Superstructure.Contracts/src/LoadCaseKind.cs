namespace Superstructure.Contracts;


/// <summary>An Eurocode 0 load-combination generation kind.</summary>
public enum LoadCaseKind
{
    /// <summary>
    /// SelfWeight is zero. The other values are implicit, so add new kinds at the end rather than
    /// reorder.
    /// </summary>
    SelfWeight = 0,
    Permanent,
    Imposed,
    Wind,
    Snow,
    Seismic,
    Temperature,
    Accidental,
    Construction,
}
