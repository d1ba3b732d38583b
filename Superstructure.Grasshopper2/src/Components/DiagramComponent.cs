/*
 * Draws a load case's internal-force diagram, or its support reaction arrows, as curves with
 * preview shapes. Process reads the model handle, case, quantity, scale and optional member ids.
 * It then asks the solver for reactions, or for span fields plus member forces, and waits for the
 * results. It picks the case or envelope side and builds the drawing through ResultDiagrams and
 * Build. The built drawing is cached in _drawn, which SweepCaches clears, and Carry attaches
 * per-member metadata from _members or _supports before the curves and unit text are written.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Doc;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.Types.Colour;


namespace Superstructure.Grasshopper2.Components;

/// A case's internal-force diagram drawn beside the model, or its reaction arrows when <see cref="Fixed"/>
/// is set.
[IoId("bfbde76c-edc5-4cea-8413-b7f13efb2fa3")]
public class DiagramComponent : DrawingResultComponent
{
    /// <summary>
    /// The default constructor takes the diagram texts; the reactions subclass passes its own texts
    /// through the protected constructor.
    /// </summary>
    public DiagramComponent()
        : this(ResultTexts.Diagram)
    { }

    /// <summary>
    /// The key holds the result object drawn from, the envelope side, the quantity, the scale
    /// input, the metres per unit, the units and the gradient key, so a change in any of them
    /// builds a new drawing.
    /// </summary>
    private readonly SolveCache<(object, EnvelopeReduction?, DiagramQuantity, double, double, ResultUnits, string), Drawn> _drawn = new();
    /// <summary>
    /// Diagram curves take their metadata from _members and reaction arrows take theirs from
    /// _supports; Carry is handed one or the other by Process.
    /// </summary>
    private readonly PlainMetas _members = new(false);
    private readonly PlainMetas _supports = new(true);

    /// SuperLink loads a component under the id it was saved with, which is the read constructor, never
    /// the default one.
    public DiagramComponent(IReader reader)
        : base(reader)
    { }

    protected DiagramComponent(ComponentText text)
        : base(text, "Results")
    { }

    /// Set, this component does not let you choose what to draw; the reactions component fixes this.
    protected virtual DiagramQuantity? Fixed => null;

    /// <summary>
    /// Both input and output layouts come from this text set, so the indices used in AddInputs and
    /// Process depend on whether Fixed is set.
    /// </summary>
    private ComponentText T => Fixed is null ? ResultTexts.Diagram : ResultTexts.Reactions;

    protected override string IconName => "diagram";

    /// <summary>
    /// Reactions are drawn only as forces and moments, so their unit pins leave out Length.
    /// </summary>
    protected override IEnumerable<Quantity> Shown => Fixed is null
        ? [Quantity.Force, Quantity.Moment, Quantity.Length]
        : [Quantity.Force, Quantity.Moment];

    public override IEnumerable<Guid> SupportedPins => [.. base.SupportedPins, DisplayGradientPin.Id];

    /// <summary>
    /// With Fixed unset, the inputs are model 0, case 1, quantity choice 2, scale 3 and member ids
    /// 4; with Fixed set, the scale sits at 2 and there is no id input.
    /// </summary>
    protected override void AddInputs(InputAdder inputs)
    {
        var p = T.Inputs;
        AddModel(inputs);
        AddCase(inputs, p[1]);
        var i = 2;
        // The i++ moves the scale to index 3 only when the choice input exists; Process repeats
        // this same step to stay aligned.
        if (Fixed is null) ChoiceText.Add(inputs, p[i++], ResultQuantities.DiagramChoice, DiagramQuantity.My);
        inputs.AddNumber(p[i].Name, p[i].Nickname, p[i].Text, global::Grasshopper2.Parameters.Access.Item, global::Grasshopper2.Parameters.Requirement.Optional);
        if (Fixed is null) inputs.AddGeneric(p[i + 1].Name, p[i + 1].Nickname, p[i + 1].Text, global::Grasshopper2.Parameters.Access.Twig, global::Grasshopper2.Parameters.Requirement.Optional);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
        var p = T.Outputs;
        outputs.AddCurve(p[0].Name, p[0].Nickname, p[0].Text, global::Grasshopper2.Parameters.Access.Twig);
        outputs.AddText(p[1].Name, p[1].Nickname, p[1].Text, global::Grasshopper2.Parameters.Access.Item);
    }

    protected override void SweepCaches() => _drawn.Sweep();

    protected override void Process(IDataAccess access)
    {
        if (Handle(access) is not { } handle) return;
        var caseText = CaseText(access, CaseIn);
        var i = 2;
        DiagramQuantity quantity;
        if (Fixed is { } fixedValue)
        {
            quantity = fixedValue;
        }
        else if (ChoiceText.Read(access, i++, T.Inputs[2].Name, ResultQuantities.DiagramChoice, DiagramQuantity.My) is { } typed)
        {
            quantity = typed;
        }
        else return;
        // A missing scale reads as 0, and a negative one is clamped to 0, so -2 becomes 0.
        var scaleInput = access.GetItem<double>(i, out var v) ? Math.Max(0.0, v) : 0.0;
        var info = ResultQuantities.Diagrams[quantity];
        var reactions = quantity == DiagramQuantity.Reactions;
        var pinned = PinnedUnits.Read(access, Document, this, handle);
        var units = Units(access, pinned);
        // Gradient stops are taken only when the pin holds a non-null gradient; otherwise the
        // diagram is not coloured.
        var gradient = access.GetItem<Gradient>(DisplayGradientPin.Id, out var displayGradient) && displayGradient is not null ? ContourParts.Stops(displayGradient) : null;
        List<string>? ids = Fixed is null ? ContourParts.MemberIds(access, i + 1, handle, T.Inputs[i + 1].Name, Parameters.Input(i + 1), pinned, true) : null;
        // The callback registers what to ask for: reactions alone, or span fields over the chosen
        // ids plus member forces for this quantity's key.
        var results = AskAndWait(access, handle, caseText, shown =>
        {
            if (reactions) Want(handle, ResultWant.Reactions, null, null, shown);
            else
            {
                Want(handle, ResultWant.SpanFields, null, ids, null);
                Want(handle, ResultWant.MemberForces, info.Key, ids, shown);
            }
        });
        if (results is null) return;
        var chosen = Select(access, results, caseText);
        // An empty tick means no solve has delivered results yet, which gets its own remark apart
        // from a missing case.
        if (results.Tick.Length == 0) { access.AddRemark("No results", "No results yet."); return; }
        if (chosen is null) return;
        // The side is kept only for envelopes, so a single case always keys and draws with no
        // side.
        EnvelopeReduction? side = chosen.Envelope ? chosen.Side : null;
        object keyed;
        Func<DiagramDrawing> draw;
        if (reactions)
        {
            IEnumerable<(string, Vec3d)> rows;
            Show(access, chosen, info.Own);
            if (chosen.Envelope)
            {
                // An empty envelope list is read as not yet delivered rather than as a model with
                // no supports.
                if (results.EnvelopeReactions.Count == 0) { access.AddRemark("Not in yet", "The reaction envelope is not in yet; it comes with the next solve."); return; }
                keyed = results.EnvelopeReactions;
                // Each row pairs a node id with the force vector that Envelopes.Side picks from
                // the maximum and minimum for the chosen side.
                rows = results.EnvelopeReactions.Select(r => (r.NodeId, Envelopes.Side(r.ForceMax, r.ForceMin, chosen.Side)));
                if (results.EnvelopeReactions.Any(r => r.MomentMax.Length > 1 || r.MomentMin.Length > 1))
                    access.AddRemark("Moments", "Reaction moments are not drawn; Reactions values lists them.");
            }
            else if (results.Reactions.TryGetValue(chosen.Case.Id, out var single))
            {
                keyed = single;
                rows = single.Select(r => (r.NodeId, r.ForceN));
                if (single.Any(r => r.MomentNm.Length > 1)) access.AddRemark("Moments", "Reaction moments are not drawn; Reactions values lists them.");
            }
            else { access.AddRemark("Not in yet", "The reactions of this case are not in yet; they come with the next solve."); return; }
            // The drawing is deferred so that it runs only when the cache has no entry for this
            // key.
            draw = () => ResultDiagrams.Reactions(results.Nodes, rows, scaleInput, units);
        }
        else
        {
            // Envelope span fields are stored under the fixed key "envelope"; single cases use
            // their case id.
            var fieldKey = chosen.Envelope ? "envelope" : chosen.Case.Id;
            if (!results.SpanFields.TryGetValue(fieldKey, out var map) || !map.TryGetValue(info.Key, out var spans))
            {
                Show(access, chosen, info.Own);
                access.AddRemark("Not in yet", DrawnResultTexts.NoActions(info.Name, chosen.Envelope));
                return;
            }
            Show(access, chosen, Envelopes.FoldedOver(spans.Purpose, info.Own));
            var sections = results.CrossSections;
            if (sections is null) { access.AddRemark("Not in yet", "The cross-sections are not in yet; they come with the next solve."); return; }
            // The drawing needs at least one piece that is not a surface; a model of only surfaces
            // gets a warning instead.
            if (!sections.Pieces.Any(p => !p.Surface)) { access.AddWarning("No line members", "The model has no line members."); return; }
            keyed = (sections, spans);
            draw = () => ResultDiagrams.Actions(sections.Pieces, spans, quantity, side, scaleInput, units);
        }
        var scale = pinned.MetresPerUnit;
        // The build runs only on a cache miss, and it converts the drawing with the pinned metres
        // per unit.
        var drawn = _drawn.Get((keyed, side, quantity, scaleInput, scale, units, GradientKey(gradient)), () => Build(draw(), scale, quantity, gradient));
        if (drawn is null) { access.AddRemark("Nothing to draw", DrawnResultTexts.NothingToDraw(info.Name)); return; }
        if (drawn.Drawing.Unfielded > 0) access.AddRemark("Not drawn", DrawnResultTexts.Unfielded(drawn.Drawing.Unfielded, reactions));
        // Carry runs on every solve but does its work again only when the metadata dictionary it
        // is handed changes.
        Carry(drawn, reactions ? _supports.Of(Document, handle, scale) : _members.Of(Document, handle, scale), info.Name);
        // Each output curve is stamped with the model version so downstream components can find
        // the pinned units.
        if (Document is { } document)
            foreach (var carried in drawn.Curves)
                ModelOutputs.CarryVersion(carried, handle, document);
        foreach (var shape in drawn.Shapes) access.CustomData.Add(shape);
        access.SetTwig(0, drawn.Curves, drawn.Metas);
        access.SetItem(1, drawn.Drawing.Unit);
    }

    /// <summary>
    /// Stops are joined in invariant format, so stops (0,255,0,0) and (1,0,0,255) give
    /// "0,255,0,0|1,0,0,255" whatever the culture.
    /// </summary>
    private static string GradientKey(IReadOnlyList<PaletteStop>? gradient) => gradient is null ? "" : string.Join("|", gradient.Select(s => FormattableString.Invariant($"{s.T},{s.R},{s.G},{s.B}")));

    /// <summary>
    /// Turns the drawn polylines into curves, diagram lines and per-line tints, with all three
    /// arrays indexed alike; a null drawing gives null.
    /// </summary>
    private static Drawn? Build(DiagramDrawing? drawing, double units, DiagramQuantity quantity, IReadOnlyList<PaletteStop>? gradient)
    {
        if (drawing is null) return null;
        Func<double, Rgb>? colour = null;
        // The map is built only when some polyline carries values, since Min and Max would throw
        // on an empty list.
        if (gradient is not null && drawing.Polylines.Any(p => p.Values.Length != 0))
        {
            var values = drawing.Polylines.SelectMany(p => p.Values).ToList();
            // The colour range runs over every value of every polyline; values from -5 to 12 span
            // the whole gradient on a signed axis.
            var map = ColourMap.For(gradient, values.Min(), values.Max(), ColourAxis.Signed);
            colour = v => map.Colour((float)v);
        }
        var n = drawing.Polylines.Count;
        var curves = new PolylineCurve[n];
        var lines = new DiagramLine[n];
        var tints = new List<PreviewScene.Tint>[n];
        var all = BoundingBox.Empty;
        for (var i = 0; i < n; i++)
        {
            var row = drawing.Polylines[i];
            var polyline = DiagramTints.PolylineOf(row, units);
            curves[i] = new(polyline);
            lines[i] = new(drawing, i, curves[i]);
            var tint = new DiagramTints();
            tint.Add(row, polyline, units, quantity, ref all, curve: false, ticks: true, colour);
            tints[i] = tint.Tints();
        }
        return new() { Drawing = drawing, Curves = curves, Lines = lines, Tints = tints, Colour = colour };
    }

    private static void Carry(Drawn drawn, Dictionary<string, MetaData> metas, string quantity)
    {
        // Returning early keeps the metadata and shapes built for the same dictionary reference.
        if (drawn.Metas is not null && ReferenceEquals(drawn.MetasOf, metas)) return;
        var carried = new MetaData[drawn.Lines.Length];
        var shapes = new List<ShapeToDraw>(2 * carried.Length);
        for (var i = 0; i < carried.Length; i++)
        {
            var line = drawn.Lines[i];
            // Each line's metadata starts from its member's entry and is then stamped with this
            // quantity.
            var meta = carried[i] = DiagramValues.Carried(ContourDrawing.Of(metas, line.Line.Member), line, quantity);
            // Arrows are coloured by their first value when a gradient is set.
            if (drawn.Colour is not null && line.Line.Arrow && line.Line.Values.Length != 0)
            {
                var c = drawn.Colour(line.Line.Values[0]);
                meta = carried[i] = DiagramValues.Lines(meta, c);
            }
            foreach (var tint in drawn.Tints[i])
            {
                // A tint can add a line shape, a fill shape, both or neither.
                if (tint.Lines.Length != 0) shapes.Add(new(tint.Lines, DiagramValues.Lines(meta, tint.Colour)));
                if (tint.Fill is { } mesh) shapes.Add(new(mesh, DiagramValues.Fill(meta, tint.Colour)));
            }
        }
        // MetasOf is written together with Metas so that the early return above sees a matching
        // pair.
        drawn.MetasOf = metas;
        drawn.Metas = carried;
        drawn.Shapes = shapes.ToArray();
    }

    /// A drawn diagram: what the outputs are cut from and what the pictures are built of. <see cref="Metas"/>
    /// and <see cref="Shapes"/> are filled when the outputs are written, not at build time.
    private sealed class Drawn
    {
        public required DiagramDrawing Drawing;
        public required PolylineCurve[] Curves;
        public required DiagramLine[] Lines;
        /// Each line's part of the diagram, already in the picture's units.
        public required List<PreviewScene.Tint>[] Tints;
        /// Set, the line pictures are coloured along the display gradient.
        public Func<double, Rgb>? Colour;
        /// <summary>
        /// MetasOf is the dictionary that Metas was built from, and Carry compares it by reference.
        /// </summary>
        public Dictionary<string, MetaData>? MetasOf;
        public MetaData[]? Metas;
        /// <summary>
        /// Shapes has no initial value; Carry fills it on its first run.
        /// </summary>
        public ShapeToDraw[] Shapes;
    }
}
