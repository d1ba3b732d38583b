/*
 * Describes the editable fields of a load's details for a load edit: the starting record comes
 * from a factory, and each field reads one value from a LoadDetails record and writes a typed
 * value back. Every setter returns a copy made with `with`, so edits chain without changing the
 * earlier record. A setter throws FieldException when a value has the wrong kind: vectors must be
 * Vec3d, choice text must parse against its Choices list, and places must lie from 0 to 1. A units
 * step runs after editing to turn a plain moment into a moment per length.
 */
namespace Superstructure.Contracts;

/// <summary>
/// How a load edit reads its object: a load's details.
/// </summary>
public static class LoadDetailsObject
{
    /// <summary>
    /// Start and End read as 0 and 1 when unset, and unset Axes and Pattern read as their enums'
    /// defaults. Writing Moment clears PlainMoment, so InUnits leaves a typed moment unscaled. For
    /// a plain moment InUnits multiplies by 1 / MetresPerLength: a moment of 10 with 0.5 metres per
    /// length becomes 20. InUnits also stores MetresPerLength and clears PlainMoment, so applying
    /// it a second time does not rescale the moment.
    /// </summary>
    public static readonly PassThrough<LoadDetails> Table = new PassThrough<LoadDetails>(
        "Load details",
        Nicknames.Of("Load details"),
        "Create or edit load details for a line load, a member point load or an area load on a surface member.",
        () => new LoadDetails(),
        new[]
        {
            new PassField<LoadDetails>("End force", "wE",
                "Force per length at the end of a line load that varies. Default: uniform",
                FieldKind.Vector, d => d.ForceEnd, (d, v) => d with { ForceEnd = v is Vec3d a ? a : throw new FieldException($"\"{v}\" is not a vector.") }) { Unit = Quantity.ForcePerLength },
            Fraction("Start", "t0", "Where a line load starts along its member, 0 to 1. Default: 0", d => d.Start ?? 0, (d, t) => d with { Start = t }),
            Fraction("End", "t1", "Where a line load ends along its member, 0 to 1. Default: 1", d => d.End ?? 1, (d, t) => d with { End = t }),
            new PassField<LoadDetails>("Axes", "Ax",
                "Axes a line load acts in. Projected is global, per horizontal length; local is the member's. Default: Global",
                FieldKind.Choice, d => Choices.Axes.NameOf(d.Axes ?? default),
                (d, v) => d with { Axes = Choices.Axes.Parse(FieldValues.Text(v)) ?? throw new FieldException($"\"{v}\" is not one of {Choices.Axes.Describe()}.") })
            { Choices = Choices.Axes.Names },
            new PassField<LoadDetails>("Moment", "M",
                "Moment per length of a line load, or moment of a member point load, in global axes. Default: none",
                FieldKind.Vector, d => d.Moment,
                (d, v) => d with { Moment = v is Vec3d a ? a : throw new FieldException($"\"{v}\" is not a vector."), PlainMoment = false }) { Unit = Quantity.MomentPerLength },
            new PassField<LoadDetails>("End moment", "ME",
                "Moment per length at the end of a line load that varies. Default: uniform",
                FieldKind.Vector, d => d.MomentEnd,
                (d, v) => d with { MomentEnd = v is Vec3d a ? a : throw new FieldException($"\"{v}\" is not a vector.") }) { Unit = Quantity.MomentPerLength },
            new PassField<LoadDetails>("Offset", Nicknames.Of("Offset"),
                "Offset of the load from its member, in local axes: y and z on a line load, x, y and z on a member point load, z on a surface load. Default: none",
                FieldKind.Vector, d => d.OffsetM, (d, v) => d with { OffsetM = v is Vec3d a ? a : throw new FieldException($"\"{v}\" is not a vector.") })
            { Unit = Quantity.SectionLength },
            new PassField<LoadDetails>("Pattern", "Pat",
                "Pattern of an area load on a surface member. Hydrostatic: full pressure at the lowest point, none at the highest. Default: Uniform",
                FieldKind.Choice, d => Choices.Pattern.NameOf(d.Pattern ?? default),
                (d, v) => d with { Pattern = Choices.Pattern.Parse(FieldValues.Text(v)) ?? throw new FieldException($"\"{v}\" is not one of {Choices.Pattern.Describe()}.") })
            { Choices = Choices.Pattern.Names },
            new PassField<LoadDetails>("In-plane", "IP",
                "Traction of an area load on a surface member, in its plane, on global x and y. Needs a formulation with membrane stiffness. Default: none",
                FieldKind.Vector, d => d.InPlane, (d, v) => d with { InPlane = v is Vec3d a ? a : throw new FieldException($"\"{v}\" is not a vector.") })
            { Unit = Quantity.Pressure },
        })
    {
        // A plain moment is turned into a moment per length of the given units.
        InUnits = (d, units) => d with
        {
            Moment = d.PlainMoment && d.Moment is { } plain ? plain * (1 / units.MetresPerLength) : d.Moment,
            MetresPerLength = units.MetresPerLength,
            PlainMoment = false,
        },
    };

    /// <summary>
    /// A place along the member, from 0 to 1, kept there whatever is typed.
    /// </summary>
    private static PassField<LoadDetails> Fraction(string name, string nickname, string description, Func<LoadDetails, double> get, Func<LoadDetails, double, LoadDetails> set) =>
        new(name, nickname, description, FieldKind.Number, d => get(d), (d, v) =>
        {
            // The typed value is turned into a double before the range check.
            var a = FieldValues.Number(v);
            // The comparisons are negated so that NaN fails both and is rejected along with values
            // outside the range. Both ends count, so 0 and 1 are accepted and 1.2 is rejected. A
            // value in range is handed to set unchanged; one out of range is refused, not clamped.
            return !(a >= 0) || !(a <= 1) ? throw new FieldException("a place along the member is from 0 (its start) to 1 (its end).") : set(d, a);
        });
}
