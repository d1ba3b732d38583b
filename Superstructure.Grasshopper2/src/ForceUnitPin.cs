using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using GrasshopperIO;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>Shared machinery for the model's unit settings.</summary>
public abstract class UnitPin : Pin<string>
{
    /// <summary>The quantity this pin sets the unit of.</summary>
    protected abstract Quantity Quantity { get; }

    /// <summary>Seeded with the default unit, so the bare and the built pin agree.</summary>
    protected UnitPin(Nomen nomen, Quantity quantity) : base(nomen)
    {
        // Setting the default at construction means a freshly placed pin and one built with no
        // input both report the same unit.
        Set(SettingsSpec.Default.UnitOf(quantity));
    }

    /// <summary>For reading.</summary>
    protected UnitPin(IReader reader) : base(reader) { }

    /// <inheritdoc/>
    public override IPresets PresetsWeak
    {
        // The presets are filled each time they are asked for, so the choices always list the
        // names UnitTable holds for this quantity.
        get
        {
            Components.ChoicePresets.Set(Presets, UnitTable.Names(Quantity));
            return base.PresetsWeak;
        }
    }

    /// <summary>
    /// All unit pins share this hidden place under Model settings, so they group together and stay
    /// out of the normal component list.
    /// </summary>
    internal static Nomen Named(string name, string info) =>
        Places.Hidden(name, info, "Model", "Model settings");
}

/// <summary>The force unit setting.</summary>
[IoId("d645f377-6512-440f-8a38-3f684a27b371")]
public sealed class ForceUnitPin : UnitPin
{
    /// <summary>Fixed so saved graphs keep working.</summary>
    public static readonly Guid Id = new("d645f377-6512-440f-8a38-3f684a27b371");

    /// <summary>A fresh pin, set to the default.</summary>
    public ForceUnitPin()
        : base(UnitPin.Named("Force unit", "Unit of force. Default: " + SettingsSpec.Default.Force),
               Quantity.Force) { }

    /// <summary>For reading.</summary>
    public ForceUnitPin(IReader reader) : base(reader) { }

    /// <summary>
    /// Must stay equal to the IoId attribute; saved graphs find this pin by that guid, so changing
    /// either breaks loading.
    /// </summary>
    public override Guid PinTypeId => Id;

    /// <inheritdoc/>
    protected override Quantity Quantity => Quantity.Force;

    /// <inheritdoc/>
    protected override IIcon? IconInternal => Icons.Get("force_unit") ?? base.IconInternal;
}

/// <summary>The moment unit setting.</summary>
[IoId("b7bb541b-7583-4677-a341-3a76c203d2ad")]
public sealed class MomentUnitPin : UnitPin
{
    /// <summary>Fixed so saved graphs keep working.</summary>
    public static readonly Guid Id = new("b7bb541b-7583-4677-a341-3a76c203d2ad");

    /// <summary>A fresh pin, set to the default.</summary>
    public MomentUnitPin()
        : base(
            UnitPin.Named("Moment unit", "Unit of moment. Default: " + SettingsSpec.Default.Moment),
            Quantity.Moment)
    { }

    /// <summary>For reading.</summary>
    public MomentUnitPin(IReader reader) : base(reader) { }

    /// <summary>
    /// Must stay equal to the IoId attribute; saved graphs find this pin by that guid.
    /// </summary>
    public override Guid PinTypeId => Id;

    /// <inheritdoc/>
    protected override Quantity Quantity => Quantity.Moment;

    /// <inheritdoc/>
    protected override IIcon? IconInternal => Icons.Get("moment_unit") ?? base.IconInternal;
}

/// <summary>The stress unit setting.</summary>
[IoId("101686ab-c0d1-42ad-9bd2-e198be594059")]
public sealed class StressUnitPin : UnitPin
{
    /// <summary>Fixed so saved graphs keep working.</summary>
    public static readonly Guid Id = new("101686ab-c0d1-42ad-9bd2-e198be594059");

    /// <summary>A fresh pin, set to the default.</summary>
    public StressUnitPin()
        : base(
            UnitPin.Named("Stress unit", "Unit of stress. Default: " + SettingsSpec.Default.Stress),
            Quantity.Stress)
    { }

    /// <summary>For reading.</summary>
    public StressUnitPin(IReader reader) : base(reader) { }

    /// <summary>
    /// Must stay equal to the IoId attribute; saved graphs find this pin by that guid.
    /// </summary>
    public override Guid PinTypeId => Id;

    /// <inheritdoc/>
    protected override Quantity Quantity => Quantity.Stress;

    /// <inheritdoc/>
    protected override IIcon? IconInternal => Icons.Get("stress_unit") ?? base.IconInternal;
}

/// <summary>The displacement unit setting.</summary>
[IoId("394cb3b8-1053-4f4e-8ddf-978d18faf7df")]
public sealed class DisplacementUnitPin : UnitPin
{
    /// <summary>Fixed so saved graphs keep working.</summary>
    public static readonly Guid Id = new("394cb3b8-1053-4f4e-8ddf-978d18faf7df");

    /// <summary>A fresh pin, set to the default.</summary>
    public DisplacementUnitPin()
        : base(
            UnitPin.Named(
                "Displacement unit",
                "Unit of displacement. Default: " + SettingsSpec.Default.Displacement),
            Quantity.Displacement)
    { }

    /// <summary>For reading.</summary>
    public DisplacementUnitPin(IReader reader) : base(reader) { }

    /// <summary>
    /// Must stay equal to the IoId attribute; saved graphs find this pin by that guid.
    /// </summary>
    public override Guid PinTypeId => Id;

    /// <inheritdoc/>
    protected override Quantity Quantity => Quantity.Displacement;

    /// <inheritdoc/>
    protected override IIcon? IconInternal =>
        Icons.Get("displacement_unit") ?? base.IconInternal;
}

/// <summary>The unit of the cross sections' own lengths.</summary>
[IoId("3d287d22-5c00-4c3c-b349-4ea810c0dbcd")]
public sealed class SectionLengthUnitPin : UnitPin
{
    /// <summary>Fixed so saved graphs keep working.</summary>
    public static readonly Guid Id = new("3d287d22-5c00-4c3c-b349-4ea810c0dbcd");

    /// <summary>A fresh pin, set to the default.</summary>
    public SectionLengthUnitPin()
        : base(
            UnitPin.Named(
                "Section length unit",
                "Unit of cross sections: profile dimensions, thicknesses and section offsets. " +
                    "Default: " + SettingsSpec.Default.SectionLength),
            Quantity.SectionLength)
    { }

    /// <summary>For reading.</summary>
    public SectionLengthUnitPin(IReader reader) : base(reader) { }

    /// <summary>
    /// Must stay equal to the IoId attribute; saved graphs find this pin by that guid.
    /// </summary>
    public override Guid PinTypeId => Id;

    /// <inheritdoc/>
    protected override Quantity Quantity => Quantity.SectionLength;

    /// <inheritdoc/>
    protected override IIcon? IconInternal =>
        Icons.Get("section_length_unit") ?? base.IconInternal;
}
