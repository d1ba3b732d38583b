using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Doc;
using Grasshopper2.UI.Icon;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Takes a load case and its fields, and gives the case - a pass-through.
/// </summary>
[IoId("3f6c1a52-7d04-4b8e-a2c9-5e81d07b4c13")]
public sealed class LoadCaseComponent : PassThroughComponent<LoadCaseSpec>
{
    /// <summary>
    /// All fields and their checks come from the load case table; the component adds only its place
    /// and icon.
    /// </summary>
    public LoadCaseComponent() : base(LoadCaseObject.Table, "Loads") { }

    public LoadCaseComponent(IReader reader) : base(reader) { }

    protected override PassThrough<LoadCaseSpec> Table => LoadCaseObject.Table;

    protected override string IconName => "load_case";
}
