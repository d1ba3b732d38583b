using GrasshopperIO;
using Superstructure.Contracts;
using Superstructure.Rhino;
using Grasshopper2.Components;


namespace Superstructure.Grasshopper2.Components;

/// The support reactions drawn beside the model, one arrow per restrained direction; a thin wrapper that
/// fixes the quantity choice of <see cref="DiagramComponent"/>.
[IoId("e757eb05-4ce7-4c46-8770-778fd95676f7")]
public sealed class ReactionsComponent : DiagramComponent
{
    public ReactionsComponent()
        : base(ResultTexts.Reactions)
    { }

    /// SuperLink loads a component under the id it was saved with, which is the read constructor, never
    /// the default one.
    public ReactionsComponent(IReader reader)
        : base(reader)
    { }

    /// <summary>
    /// Fixing the quantity drops the choice and member inputs and the members panel.
    /// </summary>
    protected override DiagramQuantity? Fixed => DiagramQuantity.Reactions;

    protected override string IconName => "reactions";
}
