using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>A model's unit scale: its settings and the scene's metres per unit.</summary>
public sealed record Units(SettingsSpec Settings, double MetresPerUnit)
{
    /// <summary>
    /// Taken from the settings, in metres; it does not depend on the scene's metres per unit.
    /// </summary>
    public double ToleranceM => Settings.ToleranceM;
}
