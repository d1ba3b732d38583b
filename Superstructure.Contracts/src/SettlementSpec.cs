namespace Superstructure.Contracts;

using System.Text.Json.Serialization;

/// <summary>Settlement: a support's prescribed motion, as a displacement and a rotation.</summary>
public sealed record SettlementSpec(
    string Key,
    Vec3d? Point,
    LoadCaseSpec Case,
    Vec3d DisplacementM,
    Vec3d RotationRad)
{
    /// <summary>Positions to prescribe this motion at, beyond <see cref="Point"/>.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyList<Vec3d>? More { get; init; }
    /// <summary>
    /// Excluded from JSON, like the origin and arrival fields.
    /// </summary>
    [JsonIgnore] public SettlementSpec? Whole { get; init; }
    [JsonIgnore] public ModelVersion? Origin { get; init; }
    [JsonIgnore] public Arrival? At { get; init; }
    /// <summary>
    /// Reports only the displacement magnitude in millimetres, e.g. a length of 0.0125 m prints
    /// 12.5 mm; rotation is left out.
    /// </summary>
    public override string ToString() => $"Settlement {DisplacementM.Length * 1e3:0.##} mm, {Case.Name}";
}
