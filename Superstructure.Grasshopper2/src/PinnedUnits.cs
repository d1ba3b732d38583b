using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Superstructure.Contracts;
using Superstructure.Rhino;
using UnitSystem = Rhino.UnitSystem;

namespace Superstructure.Grasshopper2;

/// <summary>
/// How a Grasshopper 2 component turns its pinned inputs into model units: the length comes from
/// the pinned unit system, every other unit from its own pin, each falling back to the model's
/// settings or the standard default.
/// </summary>
internal static class PinnedUnits
{
    // The asking for the app's tables runs under one lock, so two components never ask at once.
    private static readonly object Asking = new();

    /// <summary>
    /// The pins a component reads its scene-geometry units from: the document's unit system and
    /// its absolute tolerance.
    /// </summary>
    public static readonly Guid[] Geometry = [
        UnitSystemPin.Id, AbsoluteTolerancePin.Id];

    /// <summary>
    /// The units for a component's model, read from the pins the component carries, each falling
    /// back to the model's own settings or else the standard default.
    /// </summary>
    public static Units Read(IDataAccess access, Document? document,
        IPinCushion? component = null, ModelVersion? version = null)
    {
        // With no model version every pin counts as pinned, so all units are read from the
        // component's own inputs; with a version only pins the component actually carries are
        // read.
        bool Pinned(Guid pin) => version is null || (component?.Pins?.IsPinned(pin, out _) ?? false);
        // A missing, null or blank input falls back to the model's or the standard unit;
        // surrounding spaces are trimmed off.
        string Unit(Guid pin, string fallback) =>
            Pinned(pin) && access.GetItem<string>(pin, out var value) && value?.Trim() is { Length: > 0 } trimmed
                ? trimmed : fallback;
        var defaults = version?.Settings ?? SettingsSpec.Default;
        string length;
        double metresPerUnit;
        // The length label and the metres per unit come from the same system, so they always agree
        // with each other.
        if (Pinned(UnitSystemPin.Id))
        {
            var system = LengthSystem(access);
            length = Label(system);
            metresPerUnit = MetresPerUnit(system);
        }
        else
        {
            length = defaults.Length;
            // The model's stored scale wins over the default's, so an unpinned component keeps the
            // length the model was built in.
            metresPerUnit = version?.MetresPerUnit ?? defaults.MetresPerLength;
        }
        // The tolerance here is only a placeholder; both return paths below replace it.
        var units = new SettingsSpec(
            length,
            Unit(ForceUnitPin.Id, defaults.Force),
            Unit(MomentUnitPin.Id, defaults.Moment),
            Unit(StressUnitPin.Id, defaults.Stress),
            Unit(DisplacementUnitPin.Id, defaults.Displacement),
            Unit(SectionLengthUnitPin.Id, defaults.SectionLength),
            0.001,
            false);
        // A unit name that does not parse has the app's tables read, once, under the lock.
        if (!Known(units))
        {
            lock (Asking)
            {
                // Checked again inside the lock, so a component that waited while another read the
                // tables does not read them a second time.
                if (!Known(units))
                {
                    // Only the side effect matters; the returned tables are discarded.
                    AppData.Tables(access, document, out _);
                }
            }
        }
        // Without a pinned tolerance the model's own stands; a pinned one is converted to metres.
        if (!Pinned(AbsoluteTolerancePin.Id))
        {
            return new(units with { ToleranceM = defaults.ToleranceM, ToleranceStated = defaults.ToleranceStated }, metresPerUnit);
        }
        var tolerance = 0.0;
        // The tolerance is read in model units, so with millimetres, 0.5 times 0.001 gives 0.0005
        // m.
        var toleranceStated = access.GetTolerance(ref tolerance);
        return new(
            units with { ToleranceM = tolerance * metresPerUnit, ToleranceStated = toleranceStated },
            metresPerUnit);
    }

    /// <summary>
    /// How many metres one model-length unit is, from the unit system the component reads.
    /// </summary>
    public static double MetresPerUnit(IDataAccess access)
    {
        return MetresPerUnit(LengthSystem(access));
    }

    /// <summary>How many metres one unit of the active document is, or one where there is none.</summary>
    public static double ViewportMetresPerUnit() => RhinoGeometry.DocumentMetresPerUnit() ?? 1;

    /// <summary>
    /// Only the unit system from the input is used; the rest of the general unit settings are
    /// ignored.
    /// </summary>
    private static UnitSystem LengthSystem(IDataAccess access)
    {
        access.GetUnitSystem(out var general);
        return general.System;
    }

    /// <summary>
    /// A document with no units counts as metres, which matches the "m" label given to None and
    /// Unset.
    /// </summary>
    private static double MetresPerUnit(UnitSystem system) =>
        system is UnitSystem.None or UnitSystem.Unset ? 1 : RhinoGeometry.MetresPerUnit(system);

    /// <summary>
    /// Whether the unit symbols name units the carrier recognises.
    /// </summary>
    private static bool Known(SettingsSpec units)
    {
        // A unit symbol that does not parse is found through the exception ToSi throws, not
        // through a return value.
        try
        {
            foreach (var quantity in new[] {
                Quantity.Length, Quantity.Force, Quantity.Moment,
                Quantity.Stress, Quantity.Displacement, Quantity.SectionLength })
            {
                units.ToSi(quantity);
            }
            return true;
        }
        catch (FieldException)
        {
            return false;
        }
    }

    /// <summary>
    /// The pin ids a component actually reads from for the given model rows and derived output
    /// paths: only the conversions the quantity kinds that flow through the component need.
    /// </summary>
    public static IEnumerable<Guid> PinsFor(IEnumerable<Quantity> quantities, bool geometry)
    {
        // A set, so a pin that several quantities need is listed only once.
        var pins = new HashSet<Guid>();
        // A component with geometry outputs reads the length and tolerance pins even with no
        // length row of its own.
        if (geometry)
        {
            pins.Add(UnitSystemPin.Id);
            pins.Add(AbsoluteTolerancePin.Id);
        }
        foreach (var quantity in quantities)
        {
            switch (quantity)
            {
                case Quantity.Length:
                    pins.Add(UnitSystemPin.Id);
                    break;
                case Quantity.Force:
                    pins.Add(ForceUnitPin.Id);
                    break;
                case Quantity.Moment:
                // Moment per angle is read through the moment unit, as its angle carries no unit.
                case Quantity.MomentPerAngle:
                    pins.Add(MomentUnitPin.Id);
                    break;
                case Quantity.Stress:
                    pins.Add(StressUnitPin.Id);
                    break;
                case Quantity.Displacement:
                    pins.Add(DisplacementUnitPin.Id);
                    break;
                case Quantity.SectionLength:
                    pins.Add(SectionLengthUnitPin.Id);
                    break;
                // Force per length and density are derived from force and length, so both pins are needed.
                case Quantity.ForcePerLength or Quantity.Density:
                    pins.Add(ForceUnitPin.Id);
                    pins.Add(UnitSystemPin.Id);
                    break;
                // Moment per length uses the moment unit together with length.
                case Quantity.MomentPerLength:
                    pins.Add(MomentUnitPin.Id);
                    pins.Add(UnitSystemPin.Id);
                    break;
            }
        }
        return pins;
    }

    /// <summary>
    /// The unit symbol a unit system is labelled with.
    /// </summary>
    private static string Label(UnitSystem system) => system switch
    {
        UnitSystem.Millimeters => "mm",
        UnitSystem.Centimeters => "cm",
        UnitSystem.None or UnitSystem.Meters or UnitSystem.Unset => "m",
        UnitSystem.Kilometers => "km",
        UnitSystem.Inches => "in",
        UnitSystem.Feet => "ft",
        // Every other system is labelled with its own name.
        _ => system.ToString().ToLowerInvariant()
    };
}
