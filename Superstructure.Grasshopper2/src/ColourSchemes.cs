using System;
using GrasshopperIO;

using Superstructure.Contracts;

namespace Superstructure.Grasshopper2;

/// <summary>
/// A colour scheme as a Grasshopper gradient parameter, its value fixed to
/// the scheme's gradient. One subclass per scheme, each with its own type id
/// and icon.
/// </summary>
public abstract class SchemeGradient
  : global::Grasshopper2.Parameters.Standard.GradientParameter
{
    /// <summary>The scheme's name.</summary>
    protected abstract string Scheme { get; }

    /// <summary>
    /// Constructs the parameter for the built-in scheme of the given name.
    /// </summary>
    protected SchemeGradient(string scheme) : this(Of(scheme)) { }

    /// <summary>
    /// The parameter's name, description and nickname all come from the resolved scheme, and its
    /// value is set once here to that scheme's single gradient, giving one item for Item access.
    /// </summary>
    private SchemeGradient(ColourScheme scheme)
      : base(Places.Nomen(SchemeGradients.Name(scheme),
          SchemeGradients.Description(scheme), "Display", null),
        global::Grasshopper2.Parameters.Access.Item)
    {
        // UserName is set before the value so the parameter shows the scheme's nickname from the
        // start.
        UserName = SchemeGradients.Nickname(scheme);
        // Only this constructor fills the value; the reader constructor leaves the value to
        // whatever the base reconstructor restores from the archive.
        Set(new global::Grasshopper2.Types.Colour.Gradient[]
            { Components.ContourParts.Scheme(scheme) });
    }

    /// <summary>
    /// The reconstructor, for the archive.
    /// </summary>
    protected SchemeGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <summary>
    /// The scheme's icon, drawn as its ramp rather than as the parameter's
    /// own symbol.
    /// </summary>
    protected override global::Grasshopper2.UI.Icon.IIcon IconInternal
      => Icons.Swatch(Of(Scheme)) ?? base.IconInternal;

    /// <summary>
    /// An unknown name throws rather than falling back to some default scheme, so each subclass's
    /// name must match a built-in scheme exactly, spelling and hyphen included; the icon getter
    /// calls this too, so a wrong Scheme would also fail when the icon is drawn.
    /// </summary>
    private static ColourScheme Of(string name)
      => ColourSchemes.Named(name) ?? throw new ArgumentException(
        "No built-in colour scheme named " + name, nameof(name));
}

/// <summary>The Viridis gradient parameter.</summary>
[IoId("d678f124-5789-4fcd-acc6-e8cd1215df8f")]
public sealed class ViridisGradient : SchemeGradient
{
    /// <inheritdoc/>
    public ViridisGradient() : base("Viridis") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public ViridisGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Viridis";
}

/// <summary>The Blue-red gradient parameter.</summary>
[IoId("147819a7-a199-423d-a216-1472c9c52d85")]
public sealed class BlueRedGradient : SchemeGradient
{
    /// <inheritdoc/>
    public BlueRedGradient() : base("Blue-red") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public BlueRedGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Blue-red";
}

/// <summary>The Rainbow gradient parameter.</summary>
[IoId("913182bd-2d48-4e45-a669-92a27bd80635")]
public sealed class RainbowGradient : SchemeGradient
{
    /// <inheritdoc/>
    public RainbowGradient() : base("Rainbow") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public RainbowGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Rainbow";
}

/// <summary>The Thermal gradient parameter.</summary>
[IoId("0249cbdb-9d9a-4e81-95a3-f5e650e7c1c6")]
public sealed class ThermalGradient : SchemeGradient
{
    /// <inheritdoc/>
    public ThermalGradient() : base("Thermal") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public ThermalGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Thermal";
}

/// <summary>The Vivid gradient parameter.</summary>
[IoId("f49a9675-26ec-4fec-9c6c-3030023bffe6")]
public sealed class VividGradient : SchemeGradient
{
    /// <inheritdoc/>
    public VividGradient() : base("Vivid") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public VividGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Vivid";
}

/// <summary>The Muted gradient parameter.</summary>
[IoId("2ae13ba1-484c-495f-a065-814b179e1e55")]
public sealed class MutedGradient : SchemeGradient
{
    /// <inheritdoc/>
    public MutedGradient() : base("Muted") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public MutedGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Muted";
}

/// <summary>The Terrain gradient parameter.</summary>
[IoId("17f21157-f7e8-4c1f-babe-26bfff2e19a0")]
public sealed class TerrainGradient : SchemeGradient
{
    /// <inheritdoc/>
    public TerrainGradient() : base("Terrain") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public TerrainGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Terrain";
}

/// <summary>The Ocean gradient parameter.</summary>
[IoId("44b153dc-b5e6-4f58-a38a-0bc2b8a84301")]
public sealed class OceanGradient : SchemeGradient
{
    /// <inheritdoc/>
    public OceanGradient() : base("Ocean") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public OceanGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Ocean";
}

/// <summary>The Primary gradient parameter.</summary>
[IoId("6e935090-bd8a-4d81-8694-926e576de09c")]
public sealed class PrimaryGradient : SchemeGradient
{
    /// <inheritdoc/>
    public PrimaryGradient() : base("Primary") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public PrimaryGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Primary";
}

/// <summary>The Signed gradient parameter.</summary>
[IoId("abea8a80-4b8c-4208-bfd5-0e3430ef0749")]
public sealed class SignedGradient : SchemeGradient
{
    /// <inheritdoc/>
    public SignedGradient() : base("Signed") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public SignedGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Signed";
}

/// <summary>The Utilisation gradient parameter.</summary>
[IoId("89d54acc-ef12-4cfc-9874-532f14f4b1da")]
public sealed class UtilisationGradient : SchemeGradient
{
    /// <inheritdoc/>
    public UtilisationGradient() : base("Utilisation") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public UtilisationGradient(GrasshopperIO.IReader reader) : base(reader) { }

    /// <inheritdoc/>
    protected override string Scheme => "Utilisation";
}

/// <summary>The Concrete design gradient parameter.</summary>
[IoId("f87fecde-ae5a-44e9-92e6-bd1b9a2cc8c0")]
public sealed class ConcreteDesignGradient : SchemeGradient
{
    /// <inheritdoc/>
    public ConcreteDesignGradient() : base("Concrete design") { }

    /// <summary>Reconstructs the parameter from an archive.</summary>
    public ConcreteDesignGradient(GrasshopperIO.IReader reader) : base(reader)
    { }

    /// <inheritdoc/>
    protected override string Scheme => "Concrete design";
}
