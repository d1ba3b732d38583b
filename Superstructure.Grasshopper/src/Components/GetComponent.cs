using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Grasshopper.Components;

/// <summary>One kind a <c>Get …</c> component pulls out of its input.</summary>
/// <param name="Param">Builds the output parameter.</param>
/// <param name="Name">Its name.</param>
/// <param name="Nickname">Its nickname.</param>
/// <param name="Description">Shown in the tooltip.</param>
/// <param name="Take">The goo as this kind of thing, or <see langword="null"/>.</param>
public sealed record GetKind(Func<IGH_Param> Param, string Name, string Nickname, string Description, Func<IGH_Goo, IGH_Goo?> Take);

/// <summary>
/// Pulls one kind of thing out of a group or list of things: sections, or materials.
/// </summary>
/// <remarks>
/// It reads a mixed list as well as a group, and skips what is none of its kinds; how many it
/// skipped is reported in a runtime message.
/// </remarks>
public abstract class GetComponent : GH_Component {
    /// <inheritdoc />
    protected GetComponent(string name, string nickname, string description) :
        base(name, nickname, description, "Superstructure", Ribbon.Group("Model")) {}

    /// <summary>The group or list it takes its items from.</summary>
    protected abstract GroupParam Group { get; }
    /// <summary>What it pulls apart. An item none of these is left out and reported.</summary>
    protected abstract IReadOnlyList<GetKind> Kinds { get; }

    /// <inheritdoc />
    public override GH_Exposure Exposure => GH_Exposure.tertiary;

    /// <inheritdoc />
    protected override void RegisterInputParams(GH_InputParamManager p) {
        GroupParam group = Group;
        p.AddParameter(group, group.Name, group.NickName,
            $"{group.Name} from Model, or a list of your own.", GH_ParamAccess.list);
    }

    /// <inheritdoc />
    protected override void RegisterOutputParams(GH_OutputParamManager p) {
        foreach (GetKind kind in Kinds) p.AddParameter(kind.Param(), kind.Name, kind.Nickname, kind.Description, GH_ParamAccess.list);
    }

    /// <inheritdoc />
    protected override void AfterSolveInstance() {
        base.AfterSolveInstance();
        // Runs after the base step, once the outputs of this solve are set.
        SectionOutlines.LearnFrom(this);
    }

    /// <inheritdoc />
    protected override void SolveInstance(IGH_DataAccess da) {
        List<IGH_Goo> items = [];
        if (!da.GetDataList(0, items)) return;

        IReadOnlyList<GetKind> kinds = Kinds;
        // One list per kind, in the order of Kinds, so list i goes to output i as registered.
        List<IGH_Goo>[] taken = kinds.Select(_ => new List<IGH_Goo>()).ToArray();
        int left = 0;
        foreach (IGH_Goo item in items) {
            // Null items are skipped without being counted as left out, though they still count in
            // the total of the message.
            if (item is null) continue;
            bool kept = false;
            // An item goes to the first kind that takes it and to no later kind, so the order of
            // Kinds decides where a match for two kinds ends up.
            for (int i = 0; i < kinds.Count && !kept; i++) {
                if (kinds[i].Take(item) is { } thing) { taken[i].Add(thing); kept = true; }
            }
            if (!kept) left++;
        }
        // Every output is set even when empty, so no output keeps data from an earlier solve.
        for (int i = 0; i < taken.Length; i++) da.SetDataList(i, taken[i]);
        // Example: 10 items of which 3 match no kind gives "3 of the 10 items are none of
        // sections, materials; left out."
        if (left > 0)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                $"{left} of the {items.Count} items are none of {string.Join(", ", kinds.Select(k => k.Name.ToLowerInvariant()))}; left out.");
    }

    /// <summary>The item as a goo of type <typeparamref name="T"/>, or <see langword="null"/>.</summary>
    protected static IGH_Goo? Is<T>(IGH_Goo item) where T : class, IGH_Goo => item as T;
}
