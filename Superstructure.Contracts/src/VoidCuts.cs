namespace Superstructure.Contracts;


/// <summary>What an opening cuts: surfaces or masses.</summary>
public enum VoidCuts
{
    /// <summary>
    /// Surfaces is zero, so a default opening cuts surfaces.
    /// </summary>
    Surfaces = 0,
    Masses,
}
