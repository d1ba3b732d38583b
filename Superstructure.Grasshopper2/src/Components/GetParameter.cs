using System;
using System.Collections.Generic;
using System.Linq;
using GrasshopperIO;
using Superstructure.Contracts;
using Superstructure.Rhino;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.UI.Icon;


namespace Superstructure.Grasshopper2.Components;

/// One output of a <see cref="GetComponent"/>: its name, nickname and description.
public sealed record GetKind(string Name, string Nickname, string Description);

/// A component that sorts the model data wired to it onto one output per kind; items of no kind are
/// left out with a warning.
public abstract class GetComponent : Component, IPinCushion
{
    protected abstract string GroupName { get; }
    protected abstract string GroupNickname { get; }
    protected abstract IReadOnlyList<GetKind> Kinds { get; }
    protected abstract string IconName { get; }

    /// A negative result leaves the item out; anything else indexes <see cref="Kinds"/>.
    protected abstract int KindOf(object item, MetaData meta, Units units);

    /// <summary>
    /// Units are pinned the same way as for geometry, so kinds that depend on length are judged in
    /// the model's units.
    /// </summary>
    public IEnumerable<Guid> SupportedPins => PinnedUnits.Geometry;

    protected GetComponent(string name, string description)
        : base(Places.Nomen(name, description, "Model"))
    { }

    /// SuperLink loads a component under the id it was saved with, which is the read constructor, never
    /// the default one.
    protected GetComponent(IReader reader)
        : base(reader)
    { }

    protected override IIcon? IconInternal
        => Icons.Get(IconName) ?? base.IconInternal;

    protected override void AddInputs(InputAdder inputs) => inputs.AddGeneric(
        GroupName, GroupNickname, $"{GroupName} from Model, or a list of your own.", global::Grasshopper2.Parameters.Access.Twig);

    protected override void AddOutputs(OutputAdder outputs)
    {
        foreach (var kind in Kinds)
            outputs.AddGeneric(kind.Name, kind.Nickname, kind.Description, global::Grasshopper2.Parameters.Access.Twig);
    }

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        // Followup lets the outputs keep the metadata of the input items rather than mix it.
        Parameters.MetaMixingBehaviour = global::Grasshopper2.Components.MixingBehaviour.Followup;
    }

    protected override void Process(IDataAccess access)
    {
        // An empty or missing input leaves all outputs unset rather than empty.
        if (!access.GetTwig<object>(0, out var twig) || twig is null || twig.ItemCount <= 0) return;

        access.GetIPears(0, out var pears);
        // The first item that carries a model version gives the units; items without one are
        // passed over.
        var version = pears.Select(p => p is null ? null : ModelOutputs.VersionOf(p.Item)).FirstOrDefault(v => v is not null);
        var units = PinnedUnits.Read(access, Document, this, version);

        var kinds = Kinds;
        var found = kinds.Select(_ => new List<object>()).ToArray();
        var meta = kinds.Select(_ => new List<MetaData>()).ToArray();
        var left = 0;
        foreach (var pear in pears)
        {
            var item = pear is null ? null : pear.Item;
            if (item is null) continue;
            // Items are judged with their own metadata, which may be null.
            var i = KindOf(item, pear!.Meta, units);
            if (i < 0) { left++; continue; }

            // Items are copied so a change downstream does not reach the model data wired in.
            found[i].Add(ModelOutputs.Copy(item));
            meta[i].Add(pear.Meta ?? MetaData.Empty);
        }

        // Every kind is written, empty or not, so each output is cleared when nothing matches.
        for (var i = 0; i < found.Length; i++) access.SetTwig(i, found[i].ToArray(), meta[i].ToArray());

        // Null items are skipped but still count in the total of the message.
        if (left > 0) access.AddWarning(
            "Left out",
            $"{left} of the {pears.Length} items are none of {string.Join(", ", kinds.Select(k => k.Name.ToLowerInvariant()))}; left out.");
    }
}
