using System;
using System.Collections.Generic;
using System.Linq;
using Superstructure.Contracts;
using Grasshopper2.Components;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.UI.Icon;

namespace Superstructure.Grasshopper2.Components;

// A result component: it asks the host for a model's results and waits for them during its solution.
public abstract class ResultComponent : Component, IPinCushion
{
    /// <summary>
    /// One asker per component instance; Begin and End bracket each solution, and Release runs when
    /// the component leaves its document.
    /// </summary>
    readonly ResultAsker _asker = new();
    /// <summary>
    /// The cases of the last results that arrived, kept after the solution so PostProcess can offer
    /// them on the case input.
    /// </summary>
    IReadOnlyList<CaseInfo>? _cases;
    /// <summary>
    /// Set on every Units call, the fallback included, so output names follow what was last used.
    /// </summary>
    ResultUnits? _units;

    protected const int CaseIn = 1;

    protected abstract string IconName { get; }

    public virtual IEnumerable<Guid> SupportedPins => PinnedUnits.PinsFor(Shown, true);

    protected virtual IEnumerable<Quantity> Shown => [];

    protected virtual ComponentText? NamedOutputs => null;

    // The result units from the settings read; unusable ones fall back to the default.
    protected ResultUnits Units(IDataAccess access, Units read)
    {
        // An unusable unit setting gives a warning and the defaults rather than failing the
        // solution.
        try { return _units = ResultUnits.Of(read.Settings); }
        catch (FieldException e) { access.AddWarning("Units", e.Message); return _units = ResultUnits.Default; }
    }

    protected ResultComponent(ComponentText text, string group = "Results")
        : base(Places.Nomen(text.Name, text.Description, group)) => Hook();

    protected ResultComponent(GrasshopperIO.IReader reader) : base(reader) => Hook();

    void Hook()
    {
        // Registering threading is set in both constructors, so created and deserialised
        // components behave alike.
        Threading = ThreadingState.Registering;
        // A component taken off its document releases what it waits for.
        DocumentChanged += (_, e) =>
        {
            // Only a move from a document to none releases; moving between documents keeps the
            // pending asks.
            if (e.OldDocument is not null && e.NewDocument is null) _asker.Release();
        };
    }

    protected override IIcon? IconInternal => Icons.Get(IconName) ?? base.IconInternal;

    protected ResultAsker Asker => _asker;

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        // Begin runs after the base call, and End runs before the base PostProcess, so the asks
        // span exactly this solution's processing.
        _asker.Begin();
    }

    protected override void PostProcess(Solution solution, FleetingCustomData customData)
    {
        _asker.End();
        base.PostProcess(solution, customData);
        // The case input offers the cases of the last results.
        if (_cases is { } cases && Parameters?.InputCount > CaseIn
            && Parameters.Input(CaseIn) is TextParameter chip)
            ChoicePresets.Set(chip, ResultCaseInput.Presets(cases));

        // Output names follow the units last read.
        if (_units is { } u && NamedOutputs is { } names && Parameters is not null)
        {
            IReadOnlyList<string> count = ResultTexts.OutputNames(names, u);
            // Bounded by both lists, so a names list longer or shorter than the outputs never
            // indexes past either.
            for (int i = 0; i < count.Count && i < Parameters.OutputCount; i++)
                if (Parameters.Output(i).Nomen.Name != count[i]) Parameters.Output(i).ModifyNameAndInfo(count[i]);
        }
    }

    protected static void AddModel(InputAdder inputs) => inputs.AddGeneric(
        ResultTexts.Model.Name, ResultTexts.Model.Nickname, ResultTexts.Model.Text);

    protected static void AddCase(InputAdder inputs, ParamText t) => inputs.AddText(
        t.Name, t.Nickname, t.Text, requirement: Requirement.Optional);

    // The model handle on the first input, or null. A name wired in instead is a model not open here.
    internal static ModelVersion? Handle(IDataAccess access)
    {
        // The out value is read even when GetItem fails, so a string still yields the "Not open"
        // warning.
        if (access.GetItem<object>(0, out object? got) && got is ModelVersion handle) return handle;
        if (got is string dead)
            access.AddWarning("Not open", $"{dead} is not open. Wire it into Model and use the model from there.");
        return null;
    }

    // The case input's text, or null where there is none.
    protected static string? CaseText(IDataAccess access, int index) => access.GetItem(index, out string? text) ? text : null;

    // What a Line input holds: its line members and the ids they stand for; each item that is not
    // a line member is named in a warning and left out.
    protected (List<MemberSpec>? Members, List<string>? Results) LineMembers(IDataAccess access, int index, ModelVersion handle, string name)
    {
        // An empty or missing twig returns two nulls, not empty lists, so callers can tell
        // "nothing wired" from "nothing usable".
        if (!access.GetTwig<object?>(index, out var twig) || twig is not { ItemCount: > 0 }) return (null, null);

        // A model's own line goes through as is; a curve or subd is read as members in the
        // canvas's units, each part keyed by where it arrived from.
        var members = new List<MemberSpec>();
        var unknown = new List<object?>();
        // Source lookup and unit reading are paid for only when some item is a curve or subd;
        // otherwise items are split by type alone.
        if (twig.Items.Any(x => x is not null && (MemberValues.AsCurve(x) is not null || x is global::Rhino.Geometry.SubD)))
            if (SourceTrees.Arrived(Parameters!.Input(index), access.GetITree(index, out var merged) ? merged : null).ToList() is { Count: > 0 } reads)
            {
                // Geometry is read in the canvas's units, so lengths and tolerance are converted
                // to metres here.
                Units units = PinnedUnits.Read(access, Document, this, handle);
                foreach (var (item, arrival, meta) in reads)
                    if (item is MemberSpec spec) members.Add(spec);
                    else
                    {
                        var lines = false;
                        foreach (var read in MemberShapes.Many(item, meta, units.MetresPerUnit, units.ToleranceM))
                            if (read.Spec is MemberSpec s)
                            {
                                // A part number above zero is added to the key so that several
                                // members read from one source get distinct keys.
                                var key = (read.Part > 0 ? arrival with { Part = read.Part } : arrival).Key("member");
                                // A key the member already carries is kept; only an empty key is
                                // replaced by the arrival key.
                                members.Add(s.Key.Length > 0 ? s : s with { Key = key });
                                lines = true;
                            }
                        // An item that yields no line member at all is reported once, not once per
                        // part.
                        if (!lines) unknown.Add(item);
                    }
            }
            else
            {
                // With no arrival records, curves and subds cannot be keyed, so they fall to the
                // warning list with everything else.
                members.AddRange(twig.Items.OfType<MemberSpec>());
                unknown.AddRange(twig.Items.Where(x => x is not null and not MemberSpec));
            }
        else
        {
            members.AddRange(twig.Items.OfType<MemberSpec>());
            unknown.AddRange(twig.Items.Where(x => x is not null and not MemberSpec));
        }

        // A member with an id counts once.
        var seen = new HashSet<string>(StringComparer.Ordinal);
        // Only id keys are deduplicated, first one wins; members with other keys all pass, even
        // when repeated.
        members = [.. members.Where(m => !EntityKey.IsId(m.Key) || seen.Add(m.Key))];
        foreach (var item in unknown) access.AddWarning("Not a line member", $"{name}: a {ValueNames.Of(item)} is not a line member; left out.");
        // The ids come from the deduplicated members, so a repeated id is asked for once.
        return (members, [.. members.SelectMany(m => ResultMembers.Ids(m, handle.Session.Namespace))]);
    }

    // Asks for results for this component.
    protected void Want(ModelVersion handle, ResultWant want, string? quantity = null,
        IReadOnlyList<string>? members = null, ResultCaseAsk? chosen = null) =>
        _asker.Want(handle, InstanceId, want, quantity, members, chosen);

    // Asks for the chosen case's results and waits for them; the cases seen are kept for the case input.
    protected ResultsView? AskAndWait(IDataAccess access, ModelVersion handle, string? item,
        Action<ResultCaseAsk> ask) => AskAndWait(access, handle, v => ResultAsker.Resolve(v, item), ask);

    protected ResultsView? AskAndWait(IDataAccess access, ModelVersion handle, Func<ResultsView, ResultCaseAsk> resolve,
        Action<ResultCaseAsk> ask)
    {
        ResultsView? results = ResultAsker.AskAndWait(handle, InstanceId, resolve, ask,
            () => AppWait.Results(access, handle, InstanceId));
        // Cases are kept only when results arrive; a null result leaves the previous cases on the
        // case input.
        if (results is not null) _cases = results.Cases;
        return results;
    }

    // The chosen case, or null with a warning saying why.
    protected static ResultSelection? Select(IDataAccess access, ResultsView results, string? item)
    {
        ResultSelection? chosen = ResultCaseInput.Select(results, item, out string? why);
        if (why is not null) access.AddWarning("Result case", why);
        return chosen;
    }

    // The label names the selection, and any fold note is reported.
    protected void Show(IDataAccess access, ResultSelection s, ResultKind folded)
    {
        Label = Envelopes.Label(s, folded);
        if (ResultCaseInput.FoldNote(s, folded) is { } note) access.AddRemark(note.Title, note.Text);
    }

    // Reports each note at its level.
    protected static void Say(IDataAccess access, IEnumerable<ResultNote> notes)
    {
        foreach (var note in notes)
            switch (note.Level)
            {
                case ResultNoteLevel.Warning: access.AddWarning(note.Title, note.Text); break;
                case ResultNoteLevel.Error: access.AddError(note.Title, note.Text); break;
                default: access.AddRemark(note.Title, note.Text); break;
            }
    }

    protected static global::Rhino.Geometry.Vector3d Vector(Vec3d v) => new(v.X, v.Y, v.Z);
}
