using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

public abstract class VersionsComponent : GH_Component
{
    /// <summary>
    /// The one name serves as both the name and the nickname.
    /// </summary>
    protected VersionsComponent(string name, string description)
        : base(name, name, description, "Superstructure", Ribbon.Group("Model")) { }

    /// <summary>A count, as a component shows it in its message.</summary>
    protected static string Describe(string what, int count) => $"{count} {what}{(count == 1 ? "" : "s")}";
}
