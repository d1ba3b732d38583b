/*
 * Draws the line members and loads wired into a single generic input, and has no outputs. Each
 * Process call reads the pinned units, appends the item's load markers to a list shared across
 * calls, and keeps a solid for an item that reads as a member curve. BeforeProcess empties that
 * list, PostProcess hands a copy of it with the last scale to LoadDrawing.Note, and
 * PopulateDisplay shows the kept solids and the loads. The list and the scale are written under a
 * lock on the list.
 */
using System;
using System.Collections.Generic;
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Display;
using Grasshopper2.Parameters;
using Grasshopper2.UI.Icon;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// Draws the <see cref="MemberSpec">line members</see> wired in as solids of their cross-sections
/// (<see cref="MemberSolids"/>) and their <see cref="LoadSpec">loads</see> as the app draws them.
/// </summary>
[IoId("c1b8a0d4-7e53-4b2f-9a16-5d3f0e8c2b74")]
public sealed class PreviewComponent : Component, IPinCushion
{
    internal const string Description = "Draw the cross-sections of the line members and the loads wired in, as the app does.";

    /// <summary>
    /// Metres per document unit of the last item processed, written with the markers and passed to
    /// LoadDrawing.Note; _held is passed to the same call by reference, which is the only place it
    /// changes.
    /// </summary>
    private double _unit;
    private double _held;

    public IEnumerable<Guid> SupportedPins => PinnedUnits.Geometry;

    /// <summary>The last run's load markers.</summary>
    private readonly List<MarkOn> _marks = [];

    public PreviewComponent()
        : base(Places.Nomen(
            name: "Preview",
            info: Description,
            group: "Display",
            twin: "Cross-sections")) { }

    public PreviewComponent(IReader reader)
        : base(reader) { }

    /// <summary>The app's icon.</summary>
    protected override IIcon IconInternal => Icons.Get("preview") ?? base.IconInternal;

    protected override void AddInputs(InputAdder inputs) =>
        inputs.AddGeneric(
            name: "Shape",
            nickname: "S",
            description: "Anything. Line members among it are drawn as solids and the loads it carries as the app draws them; the rest is not drawn.",
            access: Access.Item,
            requirement: Requirement.MustExist);

    protected override void AddOutputs(OutputAdder outputs) { }

    protected override void BeforeProcess(Solution solution)
    {
        base.BeforeProcess(solution);
        // Process only appends, so without this clear the markers of earlier solutions would be
        // drawn again.
        lock (_marks)
            _marks.Clear();
    }

    protected override void Process(IDataAccess access)
    {
        // A missing or null item adds neither markers nor a solid.
        if (!access.GetIPear(0, out var pear) || pear.Item is not { } item)
            return;

        var meta = pear.Meta ?? MetaData.Empty;
        var units = PinnedUnits.Read(access, Document, this, ModelOutputs.VersionOf(item));
        var scale = units.MetresPerUnit;

        // The loads' markers are gathered for drawing after the solution.
        var marks = LoadMarks.Of(item, meta, scale, units.ToleranceM);
        // The lock guards the shared list against overlapping Process calls, and the scale is set
        // in the same step.
        lock (_marks)
        {
            _marks.AddRange(marks);
            _unit = scale;
        }

        // Markers were already gathered above, so an item that is no member curve still shows its
        // loads.
        if (!MemberValues.CarriesMemberValues(meta) || MemberValues.AsCurve(item) is not { } curve)
            return;

        MemberSpec? member = MemberValues.OfCurve(curve, meta, scale, units.ToleranceM, out _, out _);
        if (member is not null)
            MemberSolids.Keep(access, member, meta, scale);
    }

    protected override void PostProcess(Solution solution, FleetingCustomData customData)
    {
        base.PostProcess(solution, customData);

        List<MarkOn> marks;
        // A copy is taken under the lock so Note works on a snapshot rather than the live list.
        lock (_marks)
            marks = new List<MarkOn>(_marks);
        LoadDrawing.Note(customData, marks, _unit, ref _held);
    }

    protected override void PopulateDisplay(
        SolutionData result,
        DisplayBag bag,
        System.Threading.CancellationToken token)
    {
        MemberSolids.Show(result, bag, token);
        LoadDrawing.Show(result, bag, Document, token);
    }

    /// <summary>The members' solids' bounds as well.</summary>
    public override global::Rhino.Geometry.BoundingBox DisplayBounds() =>
        MemberSolids.Bounds(base.DisplayBounds(), DisplayCache);
}
