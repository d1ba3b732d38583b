namespace Superstructure.Contracts;

/// <summary>
/// The static vocabulary tables: each canonical name, its value and the
/// synonyms entry tolerates.
/// </summary>
public static class Choices
{
    /// <summary>No synonyms.</summary>
    private static readonly string[] None = System.Array.Empty<string>();

    /// <summary>
    /// The member type. The canonical name is the English engineering term.
    /// </summary>
    public static readonly Choice<MemberKind> MemberType = new(
        (canon: "beam", value: MemberKind.Beam, syn: None),
        (canon: "column", value: MemberKind.Column, syn: None),
        (canon: "brace", value: MemberKind.Brace, syn: None));

    /// <summary>
    /// The preset support fixities. Entry tolerates "pin" for "pinned".
    /// </summary>
    public static readonly Choice<SupportFixity> Fixity = new(
        (canon: "pinned", value: SupportFixity.Pinned, syn: new[] { "pin" }),
        (canon: "fixed", value: SupportFixity.Fixed, syn: None),
        (canon: "roller X", value: SupportFixity.RollerX, syn: None),
        (canon: "roller Y", value: SupportFixity.RollerY, syn: None),
        (canon: "roller Z", value: SupportFixity.RollerZ, syn: None));

    /// <summary>
    /// The preset fixities on an edge — the pinned / fixed pair, nothing more.
    /// </summary>
    public static readonly Choice<SupportFixity> EdgeFixity = new(
        (canon: "pinned", value: SupportFixity.Pinned, syn: new[] { "pin" }),
        (canon: "fixed", value: SupportFixity.Fixed, syn: None));

    /// <summary>
    /// The indicative section category.
    /// </summary>
    public static readonly Choice<SectionCategory> SectionCategory = new(
        (canon: "beam", value: Contracts.SectionCategory.Beam, syn: None),
        (canon: "column", value: Contracts.SectionCategory.Column, syn: None),
        (canon: "brace", value: Contracts.SectionCategory.Brace, syn: None),
        (canon: "slab", value: Contracts.SectionCategory.Slab, syn: None),
        (canon: "wall",
            value: Contracts.SectionCategory.Wall, syn: None),
        (canon: "plate",
            value: Contracts.SectionCategory.Plate, syn: None),
        (canon: "unspecified", value: Contracts.SectionCategory.Unspecified,
            syn: new[] { "none" }));

    /// <summary>
    /// The load-case kind. "dead" is tolerated for "self weight".
    /// </summary>
    public static readonly Choice<LoadCaseKind> LoadCaseKind = new(
        (canon: "self weight", value: Contracts.LoadCaseKind.SelfWeight,
            syn: new[] { "dead" }),
        (canon: "permanent", value: Contracts.LoadCaseKind.Permanent, syn: None),
        (canon: "imposed", value: Contracts.LoadCaseKind.Imposed, syn: None),
        (canon: "wind", value: Contracts.LoadCaseKind.Wind, syn: None),
        (canon: "snow", value: Contracts.LoadCaseKind.Snow, syn: None),
        (canon: "seismic", value: Contracts.LoadCaseKind.Seismic, syn: None),
        (canon: "temperature",
            value: Contracts.LoadCaseKind.Temperature, syn: None),
        (canon: "accidental",
            value: Contracts.LoadCaseKind.Accidental, syn: None),
        (canon: "construction",
            value: Contracts.LoadCaseKind.Construction, syn: None));

    /// <summary>
    /// The load-combination kind. "sls char" and "sls qp" are tolerated for
    /// the longer names.
    /// </summary>
    public static readonly Choice<CombinationKind> CombinationKind = new(
        (canon: "ULS", value: Contracts.CombinationKind.Uls, syn: None),
        (canon: "ULS STR", value: Contracts.CombinationKind.UlsStr, syn: None),
        (canon: "ULS EQU", value: Contracts.CombinationKind.UlsEqu, syn: None),
        (canon: "ULS GEO", value: Contracts.CombinationKind.UlsGeo, syn: None),
        (canon: "SLS", value: Contracts.CombinationKind.Sls, syn: None),
        (canon: "SLS characteristic",
            value: Contracts.CombinationKind.SlsCharacteristic,
            syn: new[] { "sls char" }),
        (canon: "SLS frequent",
            value: Contracts.CombinationKind.SlsFrequent, syn: None),
        (canon: "SLS quasi-permanent",
            value: Contracts.CombinationKind.SlsQuasiPermanent,
            syn: new[] { "sls qp" }),
        (canon: "accidental", value: Contracts.CombinationKind.Accidental, syn: None),
        (canon: "unspecified", value: Contracts.CombinationKind.Unspecified,
            syn: new[] { "none" }));

    /// <summary>
    /// How an affected area concentrates a surface's load.
    /// </summary>
    public static readonly Choice<AreaSpan> Span = new(
        (canon: "tributary", value: AreaSpan.Tributary, syn: None),
        (canon: "one-way", value: AreaSpan.OneWay, syn: None));

    /// <summary>
    /// An imposed load's occupancy category (EN 1991-1-1). The canonical
    /// name is the category itself; entry tolerates the bare letter.
    /// </summary>
    public static readonly Choice<ImposedCategory> ImposedCategory = new(
        (canon: "none", value: Contracts.ImposedCategory.None,
            syn: new[] { "unspecified" }),
        (canon: "A residential", value: Contracts.ImposedCategory.A, syn: new[] { "a" }),
        (canon: "B public", value: Contracts.ImposedCategory.B, syn: new[] { "b" }),
        (canon: "C congregation",
            value: Contracts.ImposedCategory.C, syn: new[] { "c" }),
        (canon: "D shopping",
            value: Contracts.ImposedCategory.D, syn: new[] { "d" }),
        (canon: "E storage", value: Contracts.ImposedCategory.E, syn: new[] { "e" }),
        (canon: "F traffic up to 30 kN",
            value: Contracts.ImposedCategory.F, syn: new[] { "f" }),
        (canon: "G traffic up to 160 kN",
            value: Contracts.ImposedCategory.G, syn: new[] { "g" }),
        (canon: "H roof", value: Contracts.ImposedCategory.H, syn: new[] { "h" }),
        (canon: "G2 traffic over 160 kN",
            value: Contracts.ImposedCategory.G2, syn: new[] { "g2" }),
        (canon: "I roof over A/B/G",
            value: Contracts.ImposedCategory.IAbg, syn: new[] { "i abg" }),
        (canon: "I roof over C/D/F",
            value: Contracts.ImposedCategory.ICdf, syn: new[] { "i cdf" }),
        (canon: "I roof over E", value: Contracts.ImposedCategory.IE, syn: new[] { "i e" }),
        (canon: "K roof, services",
            value: Contracts.ImposedCategory.K, syn: new[] { "k" }),
        (canon: "S1 stairs to A1/B1",
            value: Contracts.ImposedCategory.S1, syn: new[] { "s1" }),
        (canon: "S2 stairs, tribune",
            value: Contracts.ImposedCategory.S2, syn: new[] { "s2" }),
        (canon: "S3 stairs, C to G",
            value: Contracts.ImposedCategory.S3Cg, syn: new[] { "s3 cg" }),
        (canon: "S3 stairs, H to K",
            value: Contracts.ImposedCategory.S3Hk, syn: new[] { "s3 hk" }),
        (canon: "T terrace, balcony",
            value: Contracts.ImposedCategory.T, syn: new[] { "t" }));

    /// <summary>
    /// A surface load's axes.
    /// </summary>
    public static readonly Choice<LoadAxes> Axes = new(
        (canon: "global", value: LoadAxes.Global, syn: None),
        (canon: "projected", value: LoadAxes.Projected, syn: None),
        (canon: "local", value: LoadAxes.Local, syn: None));

    /// <summary>
    /// A surface load's pattern.
    /// </summary>
    public static readonly Choice<SurfacePattern> Pattern = new(
        (canon: "uniform", value: SurfacePattern.Uniform, syn: None),
        (canon: "hydrostatic", value: SurfacePattern.Hydrostatic, syn: None));

    /// <summary>
    /// A grid axis's kind. Entry tolerates "z" for a
    /// <see cref="GridAxisKind.Level"/> axis, "circle" for a radius and
    /// "ray" for an angle.
    /// </summary>
    public static readonly Choice<GridAxisKind> GridAxis = new(
        (canon: "X", value: GridAxisKind.X, syn: None),
        (canon: "Y", value: GridAxisKind.Y, syn: None),
        (canon: "Level", value: GridAxisKind.Level, syn: new[] { "z" }),
        (canon: "Radius", value: GridAxisKind.Radius, syn: new[] { "circle" }),
        (canon: "Angle", value: GridAxisKind.Angle, syn: new[] { "ray" }));
}
