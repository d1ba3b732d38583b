namespace Superstructure.Contracts;

/// <summary>The kind of load combination a result was solved for.</summary>
public enum CombinationKind
{
    /// <summary>
    /// Unspecified is 0, the default of this enum.
    /// </summary>
    Unspecified,
    Sls,
    Uls,
    Accidental,
    SlsCharacteristic,
    SlsFrequent,
    SlsQuasiPermanent,
    UlsEqu,
    UlsStr,
    UlsGeo,
}
