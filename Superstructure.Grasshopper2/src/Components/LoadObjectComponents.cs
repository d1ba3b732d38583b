/*
 * Defines the two concrete result choosers. Each passes its own texts to ResultCaseSelector and
 * sets Combinations, which the base reads to choose its inputs, icon and the kind of result it
 * picks.
 */
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.UI.Icon;
using GrasshopperIO;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>The load-case chooser. Its output is the text name of a load case.</summary>
[IoId("30f1a925-a722-431a-bc72-3b14420a8cb1")]
public sealed class CaseSelectorComponent : ResultCaseSelector
{
    public CaseSelectorComponent() : base(ResultTexts.CaseSelector) { }
    public CaseSelectorComponent(IReader reader) : base(reader) { }

    /// <summary>
    /// False keeps two inputs, with the name input at index 1, and picks plain load cases.
    /// </summary>
    protected override bool Combinations => false;
}

/// <summary>The load-combination chooser.</summary>
[IoId("c8f4a2d6-5b1e-4e73-9a0c-3d7e6f1b8a42")]
public sealed class CombinationSelectorComponent : ResultCaseSelector
{
    public CombinationSelectorComponent() : base(ResultTexts.CombinationSelector) { }
    public CombinationSelectorComponent(IReader reader) : base(reader) { }

    /// <summary>
    /// True adds the kind and reduction inputs, which moves the name input to index 2.
    /// </summary>
    protected override bool Combinations => true;
}
