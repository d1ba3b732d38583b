namespace Superstructure.Contracts;


/// <summary>The plane a support's symbol is drawn in.</summary>
public enum SupportPlaneBase
{
    /// <summary>
    /// XY is zero, so a default SupportPlaneBase is the XY plane.
    /// </summary>
    XY = 0,
    XZ,
    YZ,
}
