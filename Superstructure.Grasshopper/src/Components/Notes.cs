using System.Collections.Generic;
using Grasshopper.Kernel;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// Runtime messages gathered while solving, to be put on a component later.
/// </summary>
internal sealed class Notes : List<(GH_RuntimeMessageLevel, string)>
{
    /// <summary>
    /// This overload lets callers pass the level and text without building the tuple.
    /// </summary>
    public void Add(GH_RuntimeMessageLevel level, string text) => Add((level, text));

    /// <summary>Puts each note on the component, unless it already says it.</summary>
    public void To(GH_Component component)
    {
        // The same text can be collected more than once across solves or items. Checking what the
        // component already shows keeps each message single.
        foreach (var (level, text) in this)
            if (!component.RuntimeMessages(level).Contains(text))
                component.AddRuntimeMessage(level, text);
    }
}
