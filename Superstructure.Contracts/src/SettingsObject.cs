using System;

namespace Superstructure.Contracts;

/// <summary>
///     Settings. What a model's numbers mean: the unit for each measurement, and how close
///     two points must be to be the same place. The world is metres and newtons; every unit
///     chosen here converts to SI, so the solver never changes.
///     The tolerance is shown in Length and kept in metres.
/// </summary>
public static class SettingsObject
{
    /// <summary>One unit-valued field: its menu is the table for its quantity.</summary>
    private static PassField<SettingsSpec> Unit(string name, string nickname, Quantity q,
        Func<SettingsSpec, string> get, Func<SettingsSpec, string, SettingsSpec> set,
        string of = null)
    {
        // The setter passes the typed value through Pick against the current menu, so a stored
        // unit is always one the table lists at the time of the edit.
        var field = new PassField<SettingsSpec>(name, nickname,
            $"Unit of {of ?? name.ToLowerInvariant()}. Default: {SettingsSpec.Default.UnitOf(q)}",
            FieldKind.Choice, spec => get(spec), (spec, value) => set(spec, FieldValues.Pick(value, UnitTable.Names(q))))
        {
            // The menu offers what the table offers now, read again each time it is shown.
            Choices = UnitTable.Names(q),
            LiveChoices = () => UnitTable.Names(q)
        };
        // Returned as built; callers add it to the Table in the order the component shows its
        // fields.
        return field;
    }

    /// <summary>
    ///  The field's name carries the Length unit, because what it is measured in changes with
    ///  that choice and the default does not track it: in metres the 1 mm default is 0.001, and
    ///  writing that with Length set to mm is reading thousandths of a millimetre.
    /// </summary>
    public static string ToleranceName(SettingsSpec s) => "Tolerance [" + s.Length + "]";

    /// <summary>
    /// Field order here is the order shown: Length precedes Tolerance, so a tolerance typed in the
    /// same edit is scaled by the Length already set.
    /// </summary>
    public static readonly PassThrough<SettingsSpec> Table = new(
        "Settings", "Set", "Create or edit the definition's units and snap tolerance. Geometry is read in the Length unit, whatever the Rhino document's unit.",
        () => SettingsSpec.Default,
        Unit("Length", "L", Quantity.Length, s => s.Length, (s, v) => s with { Length = v }),
        Unit("Force", "F", Quantity.Force, s => s.Force, (s, v) => s with { Force = v }),
        Unit("Moment", "M", Quantity.Moment, s => s.Moment, (s, v) => s with { Moment = v }),
        Unit("Stress", "σ", Quantity.Stress, s => s.Stress, (s, v) => s with { Stress = v }),
        Unit("Displacement", "u", Quantity.Displacement, s => s.Displacement, (s, v) => s with { Displacement = v }),
        // Not Length: a profile's width, height, thickness and offsets are dimensions of the
        // cross-section, chosen apart from the definition's length unit.
        Unit("Section length", "SL", Quantity.SectionLength, s => s.SectionLength, (s, v) => s with { SectionLength = v },
            of: "cross sections: profile dimensions, thicknesses and section offsets"),
        new PassField<SettingsSpec>("Tolerance", "t",
            "Snap tolerance, in the Length unit: member ends, supports and loads within it share a node. Default: 1 mm",
            FieldKind.Number, s => s.ToleranceM / s.MetresPerLength,
            (s, v) =>
            {
                // The value is in the current Length unit: 5 with Length "mm" stores 0.005 m.
                double value = FieldValues.Number(v);
                // Written as a negated comparison so NaN fails as well as zero and negatives.
                if (!(value > 0)) throw new FieldException("must be more than zero.");
                // ToleranceStated marks that the tolerance was typed rather than left at the
                // default.
                return s with { ToleranceM = value * s.MetresPerLength, ToleranceStated = true };
            }))
    { ComponentName = "Model settings" };
}
