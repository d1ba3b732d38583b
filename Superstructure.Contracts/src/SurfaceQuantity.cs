namespace Superstructure.Contracts;


/// <summary>The results a surface result can be read as, on either face.</summary>
public enum SurfaceQuantity
{
    /// <summary>
    /// UMag is zero. The top, centre and bottom variants are separate members, each with its own
    /// implicit value, so inserting one renumbers every member after it.
    /// </summary>
    UMag = 0,
    Ux,
    Uy,
    Uz,
    RMag,
    Rx,
    Ry,
    Rz,
    VonMisesTop,
    VonMisesCentre,
    VonMisesBottom,
    Nxx,
    Nyy,
    Nxy,
    Qx,
    Qy,
    MxStar,
    MyStar,
    Mxx,
    Myy,
    Mxy,
    Sigma1Top,
    Sigma2Top,
    Sigma1Bottom,
    Sigma2Bottom,
}
