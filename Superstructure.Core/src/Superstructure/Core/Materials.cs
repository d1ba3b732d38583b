using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

// The spec holds E in pascals, the proto carries it in megapascals; Poisson's ratio and
// density (kilograms per cubic metre) pass through as they are.
public static class Materials
{
    /// <summary>
    /// For example 2.1e11 Pa for steel goes out as 210000 MPa.
    /// </summary>
    public static MaterialProperties Props(MaterialPropertiesSpec p) => new()
    {
        YoungModulus = p.EPa / 1e6, PoissonRatio = p.Nu, Density = p.DensityKgM3,
    };

    /// <summary>
    /// A null proto gives all zeros; 210000 MPa comes back as 2.1e11 Pa.
    /// </summary>
    public static MaterialPropertiesSpec FromProto(MaterialProperties p) =>
        new((p?.YoungModulus ?? 0) * 1e6, p?.PoissonRatio ?? 0, p?.Density ?? 0);
}
