/*
 * Builds a line member from an optional curve and four optional field inputs, and writes the
 * member back onto the curve's meta data. Process starts from the values the curve already
 * carries, or from the table defaults when there is no path. It applies each supplied field
 * through Apply, then finishes and checks the spec. Finally it writes, marks and id-stamps the
 * meta before outputting the curve and the finished field values. Section names are collected in
 * _asked, which BeforeProcess clears for each solution, and the solids kept for each item feed the
 * display and bounds overrides. ReleaseParameter is the release input, and it offers every release
 * name as a preset.
 */
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Doc;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.Types.Assistant;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using static Superstructure.Rhino.RhinoGeometry;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Takes a curve with a line section, end releases and member details, and gives a line member.
/// </summary>
[IoId("5a350e65-f971-4452-9746-b2c879ff1058")]
public sealed class LineMemberValuesComponent : Component, IPinCushion
{
    public IEnumerable<Guid> SupportedPins => PinnedUnits.Geometry;

    static PassThrough<MemberSpec> Table => LineMemberObject.Table;

    /// <summary>
    /// These are input indices. The output side uses 0 for the curve and 1 + i for field i, which
    /// matches only because TableFields lists the fields in the order SectionAt to DetailsAt.
    /// </summary>
    private const int CurveAt = 0;
    private const int SectionAt = 1;
    private const int StartAt = 2;
    private const int EndAt = 3;
    private const int DetailsAt = 4;
    static readonly string[] TableFields =
        ["Line section", "Release Start", "Release End", "Member details"];

    // The sections asked after in a solution; a name is read once.
    private readonly HashSet<string> _asked = new(StringComparer.Ordinal);

    public LineMemberValuesComponent()
        : base(Places.Nomen(Table.Name, Table.Description, "Members"))
    {
    }

    public LineMemberValuesComponent(IReader reader) : base(reader) { }

    protected override IIcon IconInternal => Icons.Get("line_member") ?? base.IconInternal;

    // A field's name and presentation come from the table.
    static PassField<MemberSpec> Field(string name) =>
        Table.Fields.First(f => f.Name == name);

    protected override void AddInputs(InputAdder inputs)
    {
        inputs.AddCurve(
            Table.Name,
            Table.Nickname,
            Table.ObjectInputText,
            Access.Item,
            Requirement.Optional);

        // The loop order here creates inputs 1 to 4 in the order that the index constants assume.
        foreach (var fieldName in TableFields)
        {
            var fieldDef = Field(fieldName);
            // Releases get a parameter that offers the release names.
            if (fieldName is "Release Start" or "Release End")
            {
                inputs.Add(new ReleaseParameter(fieldDef), Requirement.Optional);
            }
            else
            {
                inputs.AddGeneric(
                    fieldDef.Name,
                    fieldDef.Nickname,
                    fieldDef.InputText,
                    Access.Item,
                    Requirement.Optional);
            }
        }
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
        outputs.AddCurve(
            Table.Name,
            Table.Nickname,
            Table.ObjectOutputText,
            Access.Item);

        // Outputs follow the same order, so field i lands at output 1 + i in Process.
        foreach (var fieldName in TableFields)
        {
            var outDef = Field(fieldName);
            outputs.AddGeneric(
                outDef.Name,
                outDef.Nickname,
                outDef.OutputText,
                Access.Item);
        }
    }

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        // This is set before every solution, ahead of any Process call.
        Parameters.MetaMixingBehaviour = MixingBehaviour.MatchBranches;
        // Clearing under the lock gives each solution an empty record of the sections that have
        // been asked after.
        lock (_asked)
        {
            _asked.Clear();
        }
    }

    protected override void Process(IDataAccess access)
    {
        // The member's values ride the meta data of the curve.
        var isCurve = access.GetIPearWithCurveAssistant(CurveAt, out var curve, out var assistant)
            && curve.Item is not null;
        var value = isCurve
            ? curve.Meta ?? MetaData.Empty
            : MetaData.Empty;
        // Path overwrites this value only when there is a curve input.
        var shape = MemberShape.Straight;

        var units = PinnedUnits.Read(access, Document);
        // The path is null when there is no curve, or when the curve gave fewer than two points.
        var path = isCurve ? Path(access, curve.Item, assistant, units, out shape) : null;
        // Without a path the member starts from the defaults; with one, from what the curve carries.
        var spec = path is null ? Table.Create() : MemberValues.Read(value, path, shape, null);

        foreach (var (index, fieldName) in new (int, string)[]
                     {
                         (SectionAt, TableFields[0]),
                         (StartAt, TableFields[1]),
                         (EndAt, TableFields[2]),
                         (DetailsAt, TableFields[3])
                     })
        {
            // Only non-null values change the spec. An empty input keeps the value carried by the
            // curve or the default.
            if (access.GetItem<object>(index, out var given) && given is not null)
            {
                spec = Apply(access, Field(fieldName), spec, given);
            }
        }

        var messages = new List<string>();
        // Finish collects its messages into the list, and each one becomes a warning. A non-null
        // Complete note then stops this item before any output is set.
        var result = Table.Finish(spec, messages);
        foreach (var message in messages)
        {
            access.AddWarning("Warning", message);
        }
        var note = Table.Complete?.Invoke(result);
        if (note is not null)
        {
            access.AddWarning("Not made", note);
            return;
        }
        var remark = Table.Note?.Invoke(result);
        if (remark is not null)
        {
            access.AddRemark("Remark", remark);
        }

        // Each step returns new meta built on the previous one: first the values, then the kind
        // mark, then the piece id.
        value = MemberValues.Write(value, result);
        value = MemberValues.Mark(value, result.Kind);
        value = MemberValues.PieceMark(value, MemberId(access));
        // Without a curve input the member is still output, as a null item carrying the meta.
        access.SetItem(CurveAt, isCurve ? curve.Item : null, value);

        for (var i = 0; i < TableFields.Length; i++)
        {
            // A field that gives null leaves its output empty for this item.
            var fieldGot = Field(TableFields[i]).Get(result);
            if (fieldGot is not null)
            {
                access.SetItem(1 + i, fieldGot);
            }
        }

        SectionOutlines.Learn(access, Document, [result.Section], _asked);

        // The solids kept here are what PopulateDisplay and DisplayBounds draw on.
        MemberSolids.Keep(access, result, value, units.MetresPerUnit);
    }

    protected override void PopulateDisplay(SolutionData result, DisplayBag bag,
        CancellationToken token) => MemberSolids.Show(result, bag, token);

    public override BoundingBox DisplayBounds() =>
        MemberSolids.Bounds(base.DisplayBounds(), DisplayCache);

    // A curve is read as a member path in metres; anything else by its end points.
    private static IReadOnlyList<Vec3d> Path(IDataAccess access, object item,
        ICurveAssistant assistant, Units units, out MemberShape shape)
    {
        shape = MemberShape.Straight;
        var tolerance = units.ToleranceM;
        var metresPerUnit = units.MetresPerUnit;

        // A reason with no points is a warning, while a reason alongside points is only a remark.
        if (Geometry.Curve(item) is { } curve)
        {
            string reason = null;
            var pts = Superstructure.Rhino.RhinoGeometry.MemberPath(curve, metresPerUnit,
                tolerance, out shape, out reason);
            if (reason is not null)
            {
                if (pts is null)
                {
                    access.AddWarning("Curve", $"Curve: {reason}");
                }
                else
                {
                    access.AddRemark("Curve", $"Curve: {reason}");
                }
            }
            // A path needs at least two points.
            if (pts is not null && pts.Count >= 2)
            {
                return pts;
            }
            // MemberPath may already have set a shape before the path was rejected, so the shape
            // is reset here.
            shape = MemberShape.Straight;
            return null;
        }

        // Items that are not curves always give exactly two points, taken from the assistant's end
        // points and converted with the same metres-per-unit.
        Point3d first = default, second = default;
        assistant.GetEndPoints(item, ref first, ref second);
        return [first.ToMetres(metresPerUnit), second.ToMetres(metresPerUnit)];
    }

    private static MemberSpec Apply(IDataAccess access, PassField<MemberSpec> field, MemberSpec spec, object givenObject)
    {
        // A FieldException raises an error when Fault is set and a warning otherwise. The partial
        // spec is used if the exception carries one; otherwise the spec is left unchanged, so the
        // remaining fields still apply.
        try
        {
            return field.Set(spec, givenObject);
        }
        catch (FieldException e)
        {
            var message = $"{field.Name}: {e.Message}";
            if (e.Fault)
            {
                access.AddError("Not made", message);
            }
            else
            {
                access.AddWarning("Warning", message);
            }

            if (e.Partial is MemberSpec rebuilt)
            {
                return rebuilt;
            }
            return spec;
        }
    }

    // An id from the component and the item's place in the output.
    private Guid MemberId(IDataAccess access)
    {
        // The id depends on this component's instance id and on the item's twig and item index in
        // output 0.
        var at = access.CoverageOut(CurveAt);
        return MemberValues.IdAt(InstanceId, at.TwigIndex, at.ItemIndex);
    }
}

[IoId("e323ad81-477f-400c-8f5b-4a17a5a73052")]
public sealed class ReleaseParameter : GenericParameter
{
    private readonly Presets<string> _presets = new();

    protected override IIcon IconInternal =>
        Icons.Get("param_" + RecordParams.RestraintRelease.Icon) ?? base.IconInternal;

    /// <summary>
    /// The parameterless constructor builds from the Release Start field.
    /// </summary>
    public ReleaseParameter()
        : this(LineMemberObject.Table.Fields.First(f => f.Name == "Release Start"))
    {
    }

    public ReleaseParameter(PassField<MemberSpec> f)
        : base(new Nomen(f.Name, f.InputText, "Superstructure", Ribbon.Group("Members"), 0, Rank.Hidden), Access.Item)
    {
        UserName = f.Nickname;
        Offer();
    }

    public ReleaseParameter(IReader reader) : base(reader)
    {
        // Both constructors call Offer, so a parameter read back from a file offers the release
        // names too.
        Offer();
    }

    private void Offer()
    {
        foreach (var name in Releases.Names)
        {
            // Each release name is added as a preset whose value is the name itself.
            _presets.Add(name, "", name);
        }
    }

    public override IPresets PresetsWeak => _presets;
}
