using System.Linq;
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Doc;
using Grasshopper2.Parameters.Standard;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// A profile of a catalogue size: a family and a size from the app's tables. The size is given by
/// its label (<c>IPE 300</c>) or within its family (<c>300</c>).
/// </summary>
[IoId("94519841-4f63-4bab-a9e2-3d5ab7868408")]
public sealed class CatalogueProfileComponent : Component
{
    /// <summary>The default family.</summary>
    private const string DefaultFamily = "IPE";
    /// <summary>
    /// Given as a full label, so it resolves whatever family is wired.
    /// </summary>
    private const string DefaultSize = "IPE 300";

    /// <summary>The family whose sizes are offered.</summary>
    private string _family = DefaultFamily;

    public CatalogueProfileComponent()
        : base(Places.Nomen(
            name: "Catalogue",
            info: "Create a profile from the app's catalogue: a family, then a size.",
            group: "Profiles",
            twin: null)) =>
        Threading = ThreadingState.InsideSolution;

    // Presets are not read back with the document, so offer the kept names again, and the sizes
    // of the kept family when the size has none.
    public CatalogueProfileComponent(IReader reader) : base(reader)
    {
        Threading = ThreadingState.InsideSolution;
        // Older or altered records may lack the two text inputs; then no presets are offered.
        if (Parameters is not { InputCount: > 1 }
            || Parameters.Input(0) is not TextParameter family
            || Parameters.Input(1) is not TextParameter size)
            return;

        ChoicePresets.Set(family, AppNames.Families(KeptTables.Latest()));
        // Sizes already offered are kept; they are rebuilt only when none came back.
        if (size.Presets.Count > 0)
            return;

        // The family is taken from the first stored value; with none stored, the default family is
        // used.
        _family = FamilyOf(family.PersistentData.AllItems.FirstOrDefault());
        ChoicePresets.Set(size, AppNames.Sizes(KeptTables.Latest(), _family));
    }

    /// <summary>
    /// Null means nothing given, so the default applies; blank text gives no family; otherwise the
    /// value is trimmed, so " IPE " offers the IPE sizes.
    /// </summary>
    private static string? FamilyOf(string? given) =>
        given is null ? DefaultFamily : string.IsNullOrWhiteSpace(given) ? null : given.Trim();

    /// <summary>The app's icon.</summary>
    protected override global::Grasshopper2.UI.Icon.IIcon IconInternal =>
        Icons.Get("catalogue_profile_icon_10x10@2x") ?? base.IconInternal;

    protected override void AddInputs(global::Grasshopper2.Components.InputAdder inputs)
    {
        var family = inputs.AddText(
            name: "Family",
            nickname: "Fa",
            description: $"Family, such as IPE, HE B, UB or W. Default: {DefaultFamily}.",
            access: global::Grasshopper2.Parameters.Access.Item,
            requirement: global::Grasshopper2.Parameters.Requirement.MustExist);
        // Values are set before the presets are offered, so the default sizes match the default
        // family.
        family.Set(DefaultFamily);

        var size = inputs.AddText(
            name: "Size",
            nickname: "Sz",
            description: $"Size in the family, by its label: \"{DefaultSize}\", or \"300\" in its family. Default: {DefaultSize}.",
            access: global::Grasshopper2.Parameters.Access.Item,
            requirement: global::Grasshopper2.Parameters.Requirement.MustExist);
        size.Set(DefaultSize);

        Offer(family, size, KeptTables.Latest());
    }

    protected override void AddOutputs(global::Grasshopper2.Components.OutputAdder outputs) =>
        outputs.AddGeneric(
            name: "Profile",
            nickname: Nicknames.Of("Profile"),
            description: "Profile of the catalogue size.",
            access: global::Grasshopper2.Parameters.Access.Item);

    /// <summary>Offers the tables' families and the current family's sizes.</summary>
    private void Offer(PropertyTables tables)
    {
        if (Parameters is not { InputCount: > 1 }
            || Parameters.Input(0) is not TextParameter family
            || Parameters.Input(1) is not TextParameter size)
            return;

        Offer(family, size, tables);
    }

    private void Offer(TextParameter family, TextParameter size, PropertyTables tables)
    {
        ChoicePresets.Set(family, AppNames.Families(tables));
        ChoicePresets.Set(size, AppNames.Sizes(tables, _family));
    }

    protected override void Process(IDataAccess access)
    {
        // A missing or null value falls back to the default; a blank one is passed on as given.
        if (!access.GetItem(0, out string? family) || family is null)
            family = DefaultFamily;

        if (!access.GetItem(1, out string? size) || size is null)
            size = DefaultSize;

        // The size's presets follow the family.
        _family = FamilyOf(family);

        // The app's tables; none when they could not be read, which is said below.
        var tables = AppData.Tables(access, Document, out var read);

        // Made before the tables are checked, so a size can still be made while the tables are
        // unreadable and is looked up later.
        var made = CatalogueProfiles.Make(family, size, tables, out var remark);
        if (made is null)
        {
            access.AddError("Not made", remark ?? "Not a catalogue size.");
            return;
        }

        // No read reason means the tables are still loading, which is not a failure.
        if (tables is null)
            access.AddRemark("Remark", read is not null
                ? $"The app's catalogue could not be read ({read}); the size is looked up there when the model is built."
                : "Reading the app's catalogue.");
        access.SetItem(0, made);
    }

    protected override void PostProcess(Solution solution, FleetingCustomData customData)
    {
        base.PostProcess(solution, customData);

        // The document's tables, else the latest kept ones.
        Offer(AppData.Kept(Document) ?? KeptTables.Latest());
    }
}
