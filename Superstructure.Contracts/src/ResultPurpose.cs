namespace Superstructure.Contracts;


/// <summary>Why something needs a result.</summary>
public enum ResultPurpose
{
    /// <summary>Does not say why.</summary>
    Unspecified = 0,

    /// <summary>Limit-state check: deflections, comfort.</summary>
    Deflection,

    /// <summary>Use of the member.</summary>
    MemberDesign,

    /// <summary>Risk of loss of equilibrium of the construction as a whole, or any part of it, including support structures.</summary>
    Stability,

    /// <summary>For calculation of reactions.</summary>
    Reactions,

    /// <summary>For the correct combinations of accidental actions and nominal values of prestressing.</summary>
    Accidental,

    /// <summary>
    /// Fire is the last purpose. Unspecified stays zero, so a default ResultPurpose gives no
    /// reason. Append new purposes after Fire so existing values keep their numbers.
    /// </summary>
    Fire,
}
