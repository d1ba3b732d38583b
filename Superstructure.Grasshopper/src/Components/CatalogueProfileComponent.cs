using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>A profile from the app's section catalogue: a family, then a size of it. The family
/// is a dropdown, and the size lists only the family's sizes, re-read when the family changes.</summary>
public sealed class CatalogueProfileComponent : GH_Component
{
    const string DefaultFamily = "IPE";
    const string DefaultSize = "IPE 300";

    string _family = DefaultFamily;

    public CatalogueProfileComponent()
        : base("Catalogue", "Catalogue", "Create a profile from the app's catalogue: a family, then a size.", "Superstructure", Ribbon.Group("Profiles")) { }

    public override Guid ComponentGuid => new("94519841-4f63-4bab-a9e2-3d5ab7868408");
    protected override System.Drawing.Bitmap Icon => Icons.Profile("catalogue");
    public override GH_Exposure Exposure => GH_Exposure.primary;

    IReadOnlyList<string> Families()
    {
        // Reads only what is already cached, so filling the dropdown never starts a read from the
        // app; before the first solve the list is empty.
        var tables = AppData.Kept(OnPingDocument());
        // Distinct because the catalogue can list one family name more than once.
        return tables?.Catalogue.Select(f => f.Name).Distinct().ToList() ?? (IReadOnlyList<string>)[];
    }

    IReadOnlyList<string> Sizes()
    {
        var tables = AppData.Kept(OnPingDocument());
        // With no family chosen, or a family not in the cached catalogue, the size list is empty.
        return _family is not null && tables?.Family(_family) is { } f
            ? f.Sizes.Select(s => s.Label).ToList() : [];
    }

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        var familyParam = new ChoiceParam(Families) { Name = "Family", NickName = "Fa", Access = GH_ParamAccess.item,
            Description = "Family, such as IPE, HE B, UB or W. Default: IPE.",
        };
        // The defaults are kept as persistent data, so an unwired component still yields IPE 300.
        familyParam.SetPersistentData(new GH_String(DefaultFamily));
        familyParam.Optional = true;
        p.AddParameter(familyParam);
        var sizeParam = new ChoiceParam(Sizes) { Name = "Size", NickName = "Sz", Access = GH_ParamAccess.item,
            Description = "Size in the family, by its label: \"IPE 300\", or \"300\" in its family. Default: IPE 300.",
        };
        sizeParam.SetPersistentData(new GH_String(DefaultSize));
        sizeParam.Optional = true;
        p.AddParameter(sizeParam);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
        => p.AddParameter(new ProfileParam(), "Profile", Nicknames.Of("Profile"), "Profile of the catalogue size.", GH_ParamAccess.item);

    protected override void SolveInstance(IGH_DataAccess da)
    {
        string? family = null;
        string? size = null;
        // A failed read, as when nothing is wired, falls back to the defaults so the component
        // still makes a profile.
        if (!da.GetData(0, ref family)) family = DefaultFamily;
        if (!da.GetData(1, ref size)) size = DefaultSize;
        // Blank becomes null so Sizes lists nothing rather than looking up an empty family name.
        _family = string.IsNullOrWhiteSpace(family) ? null : family.Trim();

        var tables = AppData.Tables(this, out var why);
        // Refreshed only after a read succeeds, so the dropdowns are never cleared when the app is
        // unreachable.
        if (tables is not null)
            foreach (var choice in Params.Input.OfType<ChoiceParam>()) choice.RefreshLists();

        // Make is given null tables when the app cannot be reached; a spec can still come back,
        // with its size looked up when the model is built.
        var spec = CatalogueProfiles.Make(family, size, tables, out var why2);
        if (spec is null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, why2 ?? "Not a catalogue size."); return; }

        // Reached only once spec is valid; a remark, not an error, because the profile is still
        // sent out.
        if (tables is null)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, why is null
                ? "Reading the app's catalogue."
                : "The app's catalogue could not be read (" + why + "); the size is looked up there when the model is built.");
        da.SetData(0, new ProfileGoo(spec));
    }
}

/// <summary>
/// The app's property tables, read through the installed core build (CoreLoader) and cached
/// per document.
/// </summary>
internal static class AppData
{
    /// <summary>
    /// Keyed by document namespace, so each open document keeps its own tables. Entries are never
    /// removed, so tables are read once per namespace.
    /// </summary>
    static readonly Dictionary<System.Guid, PropertyTables> Read = new();
    /// <summary>
    /// Guards Read, which the dropdowns and solves can reach at the same time.
    /// </summary>
    static readonly object Gate = new();

    /// <summary>The tables read for this component's document, or null when they have not been read.
    /// Cached per document, so the editor never blocks.</summary>
    public static PropertyTables Kept(GH_Document doc)
    {
        if (doc is null) return null;
        lock (Gate) return Read.TryGetValue(DocumentNamespace.Of(doc), out var t) ? t : null;
    }

    /// <summary>The app's property tables for this component's document, read through the entry
    /// point of the installed core build (CoreLoader). Returns null, with the reason when there is
    /// one, when the tables cannot be read.</summary>
    public static PropertyTables Tables(GH_Component asker, out string why)
    {
        why = null;
        var doc = asker.OnPingDocument();
        if (doc is null) return null;

        ISessionFactory factory;
        // Loading the core build can throw; its message becomes the reason rather than the
        // exception reaching the solve.
        try { factory = CoreLoader.Factory; }
        catch (System.Exception e) { why = e.Message; return null; }

        var identity = DocumentNamespace.Identity(doc);
        // The lock is held only for the lookup and not during the read, so two solves can both
        // read and the last write wins.
        PropertyTables? cached;
        lock (Gate) Read.TryGetValue(identity.Namespace, out cached);
        if (cached is not null) { UnitTable.Use(cached.Units); return cached; }

        // Returns null with no reason while the app cannot be reached, which callers report as
        // still reading.
        if (!AppWait.ReachApp(asker, factory, identity)) return null;

        // On a Task, not synchronously.
        var read = System.Threading.Tasks.Task.Run(() => factory.PropertyTables(identity, System.Threading.Timeout.InfiniteTimeSpan));
        var tables = AppWait.Value(asker, read, "reading the app's tables", null);
        if (tables is null) return null;
        // Tables the app returns with an error are not cached, so the next solve tries again.
        if (tables.Error is not null) { why = tables.Error; return null; }
        lock (Gate) Read[identity.Namespace] = tables;
        // Tables are cached before their units are applied; a later solve that hits the cache
        // applies them again.
        UnitTable.Use(tables.Units);
        return tables;
    }
}
