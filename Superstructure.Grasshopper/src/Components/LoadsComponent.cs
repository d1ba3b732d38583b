/*
 * Sets up a GetComponent for a model's loading, grouped under a LoadsParam, with three kinds: load
 * cases, combinations and loads. Each kind pairs its own parameter factory, name, nickname and
 * description with a GetComponent.Is check for its goo type.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>One component for the model's loading: the load cases, the
/// combinations and the loads themselves.</summary>
public sealed class LoadsComponent : GetComponent
{
    public LoadsComponent() : base("Get loads", "Ld", "Get the load cases, combinations and loads of a model.")
    { }

    protected override GroupParam Group => new LoadsParam();

    /// <summary>
    /// A new array is built on each read. Unlike MembersComponent, no kind here casts geometry into
    /// an element, so a value matches only through its goo type.
    /// </summary>
    protected override IReadOnlyList<GetKind> Kinds => new[]
    {
        new GetKind(() => new LoadCaseParam(), "Load cases", Nicknames.Of("Load case"), "Load cases.", GetComponent.Is<LoadCaseGoo>),
        new GetKind(() => new CombinationParam(), "Combinations", Nicknames.Of("Combination"), "Combinations, including those the app generated.", GetComponent.Is<CombinationGoo>),
        new GetKind(() => new LoadParam(), "Loads", Nicknames.Of("Load"), "Point, line, member point and area loads, and settlements.", GetComponent.Is<LoadGoo>)
    };

    public override System.Guid ComponentGuid => new("2d7f8a41-c6e3-4b95-9d10-e3a54b6c8f72");
    protected override System.Drawing.Bitmap Icon => Icons.Get("get_loads");
}
