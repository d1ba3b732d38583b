using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using System.Drawing;

namespace Superstructure.Grasshopper.Components;

/// <summary>Get the properties of a model: its sections and its materials.</summary>
/// <inheritdoc cref="GetComponent"/>
public sealed class PropertiesComponent : GetComponent {
    /// <inheritdoc />
    public PropertiesComponent() : base("Get properties", "Ppt",
        "Get the sections and materials of a model.") {
    }

    /// <inheritdoc />
    public override System.Guid ComponentGuid => new System.Guid("6a1d7e93-2b48-4c0f-9e57-d84b3c16a2f9");
    /// <inheritdoc />
    protected override System.Drawing.Bitmap Icon => Icons.Get("get_properties");

    /// <inheritdoc />
    protected override GroupParam Group => new PropertiesParam();

    /// <inheritdoc />
    protected override System.Collections.Generic.IReadOnlyList<GetKind> Kinds =>
    [
        new(() => new SectionParam(), "Sections", "Sec", "Line sections and surface sections.", Is<SectionGoo>),
        new(() => new MaterialParam(), "Materials", Nicknames.Of("Material"), "Materials.", Is<MaterialGoo>),
    ];
}
