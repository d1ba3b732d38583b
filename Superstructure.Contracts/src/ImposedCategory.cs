namespace Superstructure.Contracts;


/// <summary>An imposed load category's subscript letter. `None` means no subscript.</summary>
public enum ImposedCategory
{
    /// <summary>
    /// None is zero, so a default category has no subscript letter.
    /// </summary>
    None = 0,
    A, B, C, D, E, F, G, H,
    G2, IAbg, ICdf, IE, K, S1, S2, S3Cg, S3Hk, T,
}
