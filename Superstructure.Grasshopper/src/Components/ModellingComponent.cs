using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using System.Drawing;

namespace Superstructure.Grasshopper.Components;

/// <summary>Get the modelling of a model: its grid, framings, masses, void cutters and blocks.</summary>
/// <inheritdoc cref="GetComponent"/>
public sealed class ModellingComponent : GetComponent {
    /// <inheritdoc />
    public ModellingComponent() : base("Get modelling", "Mod",
        "Get the grid series, gridlines, framings, masses, void cutters and blocks of a model.") {}

    /// <inheritdoc />
    public override System.Guid ComponentGuid => new System.Guid("e4f09b3c-7a62-4d18-8c95-1b2e6d0f7a34");
    /// <inheritdoc />
    protected override System.Drawing.Bitmap Icon => Icons.Get("get_modelling");

    /// <inheritdoc />
    protected override GroupParam Group => new ModellingParam();

    /// <inheritdoc />
    protected override System.Collections.Generic.IReadOnlyList<GetKind> Kinds =>
    [
        new(() => new GridSeriesParam(), "Grid series", Nicknames.Of("Grid series"), "Grid series.", Is<GridSeriesGoo>),
        new(() => new GridlineParam(), "Gridlines", Nicknames.Of("Gridline"), "Gridlines and levels.", Is<GridlineGoo>),
        new(() => new FramingParam(), "Framings", Nicknames.Of("Framing"), "Framings.", Is<FramingGoo>),
        new(() => new MassParam(), "Masses", Nicknames.Of("Mass"), "Masses.", Is<MassGoo>),
        new(() => new VoidCutterParam(), "Void cutters", Nicknames.Of("Void cutter"), "Void cutters.", Is<VoidCutterGoo>),
        new(() => new BlockParam(), "Blocks", Nicknames.Of("Block"), "Blocks.", Is<BlockGoo>),
    ];
}
