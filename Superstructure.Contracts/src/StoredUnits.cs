using System.Linq;

namespace Superstructure.Contracts;

/// <summary>The quantities a file stores, the unit each is stored in, the label shown by default, and the units it
/// may be shown as, each with its factor from the stored unit.</summary>
public static class StoredUnits
{
    /// <summary>
    /// Each option pairs a label with the factor that turns a stored value into it, so 2.5 m shown
    /// in mm is 2.5 × 1e3 = 2500.
    /// </summary>
    private static UnitQuantity Q(int index, string name, string canonical, string defaultLabel,
        params (string, double)[] options) =>
        new(index, name, canonical, defaultLabel, options.Select(o => new UnitOption(o.Item1, o.Item2)).ToList());

    /// <summary>
    /// Indexes are sparse and fixed; lookups by index must not assume they run from 0 to the count.
    /// </summary>
    public static readonly IReadOnlyList<UnitQuantity> Table =
    [
        Q(0, "Length", "m", "m",
            ("mm", 1e3), ("cm", 1e2), ("m", 1), ("in", 39.37007874015748), ("ft", 3.280839895013123)),
        Q(1, "Section length", "mm", "mm",
            ("mm", 1), ("cm", 0.1), ("m", 1e-3), ("in", 0.03937007874015748)),
        Q(2, "Displacement", "m", "mm",
            ("mm", 1e3), ("cm", 1e2), ("m", 1), ("in", 39.37007874015748)),
        Q(9, "Force", "N", "kN",
            ("N", 1), ("kN", 1e-3), ("MN", 1e-6), ("kip", 0.0002248089439), ("tonf", 0.0001019716213)),
        Q(12, "Moment", "N·m", "kN·m",
            ("N·m", 1), ("kN·m", 1e-3), ("MN·m", 1e-6), ("N·mm", 1e3), ("kip·ft", 0.0007375621493), ("kip·in", 0.008850745792)),
        Q(14, "Stress", "Pa", "MPa",
            ("Pa", 1), ("kPa", 1e-3), ("MPa", 1e-6), ("GPa", 1e-9), ("N/mm²", 1e-6), ("psi", 0.0001450377377), ("ksi", 1.450377377e-7)),
    ];
}
