/*
 * Draws structural result diagrams in Grasshopper, either member actions along line members or
 * support reactions as arrows, and outputs each drawn polyline as a curve that keeps its values.
 * SolveInstance reads the model, case, quantity, scale and members. It asks for the results it
 * needs, picks a case or an envelope side, and picks the rows to draw. From these it forms a
 * drawing closure and a cache key. Build turns the metre-based polylines into document-unit curves
 * plus colour-grouped strokes and fills for the preview. DiagramLine points back into its drawing
 * by index, and DiagramLineGoo carries it through preview, baking and casts to plain curves.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>A result diagram along the line members, previewed and read out as lines carrying their
/// values, and in the Result group because drawing one shows what is found. The quantity is a
/// choice, or fixed by a component that names it. The reactions are a diagram too, so the arrows
/// recompute with the scale instead of arriving with it fixed.</summary>
public class DiagramComponent : DrawingComponent
{
    /// <summary>
    /// The public constructor gives the general diagram's name; subclasses go through the protected
    /// constructor with their own text.
    /// </summary>
    public DiagramComponent() : this("Diagram", "Diagram", "Draw a diagram along the line members: " +
        "N, Vy, Vz, My, Mz or T, or the reactions.") { }

    /// <summary>
    /// The key holds the source rows (or rows plus cross-sections), the envelope side, the
    /// quantity, the scale input and metres per document unit, so changing any of them rebuilds the
    /// drawing; SweepCaches sweeps it.
    /// </summary>
    readonly SolveCache<(object Source, EnvelopeReduction? Side, DiagramQuantity Quantity, double Scale,
        double MPerUnit), Drawn> _drawn = new();

    protected DiagramComponent(string name, string nickname, string description)
        : base(name, nickname, description, "Superstructure", Ribbon.Group("Results")) { }

    /// <summary>The quantity drawn when given, so a component that is it needs no choice of it.</summary>
    protected virtual DiagramQuantity? Fixed => null;

    public override Guid ComponentGuid => new("bfbde76c-edc5-4cea-8413-b7f13efb2fa3");
    protected override System.Drawing.Bitmap Icon => Icons.Get("diagram");
    public override GH_Exposure Exposure => GH_Exposure.quarternary;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddParameter(ResultsInput.CaseParam(ResultKind.Uls));
        // The Quantity input exists only without a fixed quantity, which shifts the indices of
        // later inputs; SolveInstance follows this with its running index.
        if (Fixed is null)
            p.AddParameter(ChoiceInput.Make<DiagramQuantity>("Quantity", "Q",
                "Quantity to draw", ResultQuantities.DiagramChoice, DiagramQuantity.My));

        var scale = p.AddNumberParameter("Scale", "S", "Metres drawn per " +
            (Fixed is null ? "kN or kN·m" : "kN") +
            ". Default: automatic, the largest value drawn 2 m long.", GH_ParamAccess.item);
        p[scale].Optional = true;

        // Like Quantity, the members input is added only without a fixed quantity, so a fixed
        // component has just Model, Case and Scale.
        if (Fixed is null) ResultsInput.AddMembers(this, "Line members", "line members");
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddParameter(new ResultParam(), "Results", "Res",
            Fixed is null ? "One line per member piece or reaction arrow, a curve with its values."
                          : "One line per reaction arrow, a curve with its value.", GH_ParamAccess.list);
        p.AddTextParameter("Unit", "U", Fixed is null
            ? "Unit of the values: kN or kN·m." : "Unit of the values: kN.", GH_ParamAccess.item);
    }

    protected override void SweepCaches() => _drawn.Sweep();

    protected override void SolveInstance(IGH_DataAccess da)
    {
        // Index of the first input after model (0) and case (1): with a Quantity input it is read
        // at 2, leaving 3 for Scale and 4 for members; without one, Scale sits at 2.
        var first = 2;
        ModelVersion? handle = ResultsInput.Handle(this, da, 0);
        if (handle is null) return;

        DiagramQuantity quantity;
        if (Fixed is { } fixedValue) quantity = fixedValue;
        else if (ChoiceInput.Read<DiagramQuantity>(this, da, first++,
                    ResultQuantities.DiagramChoice) is { } picked) quantity = picked;
        else return;

        // Stays 0 when Scale is left empty, and negative input is clamped up to 0.
        var scaleInput = 0.0;
        da.GetData(first, ref scaleInput);
        scaleInput = Math.Max(0, scaleInput);

        // Reactions draw nothing along a line, so they take no members and give back none either.
        var info = ResultQuantities.Diagrams[quantity];
        var reactions = quantity == DiagramQuantity.Reactions;
        // Without a fixed quantity the member ids are read even when Reactions is picked, though
        // the reaction branch does not use them.
        List<string>? ids = Fixed is null ? ResultsInput.MemberIds(this, da, first + 1, handle) : null;

        // The callback names what to fetch: reactions alone for the reaction diagram, otherwise
        // the cross-sections of the chosen members and their span fields for this quantity's key.
        var results = AskAndWait(handle, da, 1, shown =>
        {
            if (reactions)
            {
                Want(handle, ResultWant.Reactions, chosen: shown);
                return;
            }
            Want(handle, ResultWant.CrossSections, members: ids);
            Want(handle, ResultWant.SpanFields, info.Key, ids, chosen: shown);
        });

        if (results is null) return;

        // The empty-tick check comes before the null check on the choice, so "No results yet"
        // shows even when no case can be chosen.
        var chosen = ResultsInput.Select(this, da, 1, results);
        if (results.Tick.Length == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "No results yet.");
            return;
        }
        if (chosen is null) return;

        // The side is kept only for an envelope and is null for a single case, and it takes part
        // in the cache key.
        var side = chosen.Envelope ? (EnvelopeReduction?)chosen.Side : null;
        object key;
        Func<DiagramDrawing?> draw;
        if (reactions)
        {
            ResultsInput.Show(this, chosen, info.Own);
            // The envelope's minimum and maximum are separate columns, so the diagram shows
            // whichever force the chosen side picks.
            IEnumerable<(string NodeId, Vec3d Force)> rows;
            // An envelope reads its own reaction rows, each force taken from its maximum or
            // minimum column by the chosen side.
            if (chosen.Envelope)
            {
                if (results.EnvelopeReactions.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                        "The reaction envelope is not in yet; it comes with the next solve.");
                    return;
                }
                key = results.EnvelopeReactions;
                rows = results.EnvelopeReactions.Select(r =>
                    (r.NodeId, Envelopes.Side(r.ForceMax, r.ForceMin, chosen.Side)));
                // The note is raised when any row carries a moment array longer than one entry.
                if (results.EnvelopeReactions.Any(r =>
                        r.MomentMax.Length > 1 || r.MomentMin.Length > 1)) MomentsNote();
            }
            else if (results.Reactions.TryGetValue(chosen.Case.Id, out var rows2))
            {
                key = rows2;
                rows = rows2.Select(r => (r.NodeId, r.ForceN));
                if (rows2.Any(r => r.MomentNm.Length > 1)) MomentsNote();
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                    "The reactions of this case are not in yet; they come with the next solve.");
                return;
            }
            // The arrows recompute with the scale; the rows they come from are the cache key.
            draw = () => ResultDiagrams.Reactions(results.Nodes, rows, scaleInput, ResultUnits.Default);
        }
        else
        {
            // Span fields are keyed first by "envelope" or the case id, then by the quantity's
            // key; either lookup missing means this data has not arrived.
            if (!results.SpanFields.TryGetValue(chosen.Envelope ? "envelope" : chosen.Case.Id,
                    out var byQuantity) || !byQuantity.TryGetValue(info.Key, out var spans))
            {
                ResultsInput.Show(this, chosen, info.Own);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, chosen.Envelope
                    ? $"The envelope's {info.Name} along the members is not in yet; it comes with the next solve."
                    : $"The {info.Name} of this case along the members is not in yet; it comes with the next solve.");
                return;
            }
            // The case display is set only once the spans are found, because it folds in the
            // spans' purpose.
            ResultsInput.Show(this, chosen, Envelopes.FoldedOver(spans.Purpose, info.Own));

            var solids = results.CrossSections;
            if (solids is null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                    "The cross-sections are not in yet; they come with the next solve.");
                return;
            }

            // At least one piece must be a non-surface piece for there to be anything to draw
            // along.
            if (!solids.Pieces.Any(p => !p.Surface))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model has no line members.");
                return;
            }

            // Cross-sections and spans together form the key, so new member geometry misses the
            // cache even when the values are unchanged.
            key = (solids, spans);
            draw = () => ResultDiagrams.Actions(solids.Pieces, spans, quantity, side, scaleInput, ResultUnits.Default);
        }

        // Metres per active document unit; it is part of the key, so switching document units
        // rebuilds the curves.
        var scale = RhinoGeometry.ActiveMetresPerUnit();
        // Everything the picture is drawn from goes into the key, geometry included, so a moved
        // member is not served the diagram of its old position.
        var drawn = _drawn.Get((key, side, quantity, scaleInput, scale),
            () => Build(draw(), scale, quantity));
        // Build gives null when the drawing closure gives null, which is reported as nothing above
        // the noise floor.
        if (drawn is null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                $"Nothing to draw: no {info.Name} above the app's noise floor for this case.");
            return;
        }
        // Unfielded counts items left out: edge-support reactions for the reaction diagram, or
        // member pieces with no results along them.
        if (drawn.Drawing.Unfielded > 0)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, reactions
                ? $"{drawn.Drawing.Unfielded} reactions of edge supports have no single point and are not drawn."
                : drawn.Drawing.Unfielded == 1
                    ? "1 member piece has no results along it (a rigid link has none) and is not drawn."
                    : $"{drawn.Drawing.Unfielded} member pieces have no results along them " +
                      "(a rigid link has none) and are not drawn.");
        // The preview is drawn from the cached colour groups and box, while the outputs are the
        // cached curves and the drawing's unit.
        Preview.Tinted(drawn.Groups, drawn.Box);
        Outputs.List(da, 0, drawn.Curves);
        da.SetData(1, drawn.Drawing.Unit);
    }

    /// <summary>Says that the reaction moments are left out of the drawing.</summary>
    void MomentsNote() => AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
        "Reaction moments are not drawn; Reactions values lists them.");

    // A cached drawing with its curves and its preview.
    sealed class Drawn
    {
        /// <summary>
        /// The drawing that the curves index into.
        /// </summary>
        public required DiagramDrawing Drawing;
        public required List<DiagramLineGoo> Curves;
        /// <summary>
        /// One entry per colour, with its strokes and optional fill mesh.
        /// </summary>
        public required IReadOnlyList<ResultPreview.Tint> Groups;
        public required BoundingBox Box;
    }

    /// <summary>The polylines of a drawing, in the document's units, plus the tinted lines and fills
    /// for the preview.</summary>
    /// <param name="scale">Metres per active document unit (1 = metres, 0.001 = millimetres).</param>
    static Drawn? Build(DiagramDrawing? drawing, double scale, DiagramQuantity quantity)
    {
        // A null drawing yields a null Drawn, which the caller reports as nothing to draw.
        if (drawing is null) return null;

        var curves = new List<DiagramLineGoo>(drawing.Polylines.Count);
        // Strokes and fills are grouped by colour so the preview gets one tint per colour rather
        // than one per segment.
        var lines = new Dictionary<Rgb, List<Line>>();
        var fills = new Dictionary<Rgb, Mesh>();
        var box = BoundingBox.Empty;

        foreach (var line in drawing.Polylines)
        {
            // Positions come as flat x, y, z triples; the loop stops at the last complete triple,
            // and dividing by scale gives document units, e.g. 2.5 m at scale 0.001 becomes 2500.
            var pos = line.PositionsM;     // XYZ floats in metres.
            var polyline = new Polyline(pos.Length / 3);
            for (var i = 0; i + 2 < pos.Length; i += 3)
                polyline.Add(new Point3d(pos[i] / scale, pos[i + 1] / scale, pos[i + 2] / scale));

            // The curve's index equals its polyline's place in the drawing, because one curve is
            // added per polyline in order.
            curves.Add(new DiagramLineGoo(new DiagramLine(drawing, curves.Count, new PolylineCurve(polyline))));
            if (polyline.Count > 0) box.Union(polyline.BoundingBox);

            // Arrows, and lines whose arc stations do not match the point count, get plain strokes
            // in the quantity's base colour and no fill.
            if (line.Arrow || line.ArcM.Length != polyline.Count)
            {
                for (var i = 1; i < polyline.Count; i++)
                    Stroke(DiagramStyle.Of(quantity), polyline[i - 1], polyline[i]);
                continue;
            }

            for (var i = 1; i < polyline.Count; i++)
            {
                // Each stretch between two samples is coloured from the sample values at its ends.
                double onScale = line.Values[i - 1];
                double to = line.Values[i];
                var colourOn = DiagramStyle.Of(quantity, onScale);
                var colourTo = DiagramStyle.Of(quantity, to);
                // Two samples at the same station mark a jump, so only the stroke is drawn and no
                // flat band is filled.
                if (Math.Abs(line.ArcM[i] - line.ArcM[i - 1]) < 1e-6f)
                {
                    Stroke(colourTo, polyline[i - 1], polyline[i]);
                    continue;
                }

                // a and b lie on the member axis at the two stations, while the polyline points
                // are the offset diagram points.
                var a = At(i - 1);
                var b = At(i);
                if (onScale * to < 0)
                {
                    // The sign changes between the samples, so the stretch splits where the value is zero.
                    var cut = a + (b - a) * (onScale / (onScale - to));
                    var break0 = polyline[i - 1];
                    var break1 = polyline[i];
                    Stroke(colourOn, break0, cut);
                    Stroke(colourTo, cut, break1);
                    // Each half is filled as a triangle from the axis to the diagram point on its
                    // side of the zero.
                    Band(colourOn, new[] { a, cut, break0 });
                    Band(colourTo, new[] { cut, b, break1 });
                }
                else
                {
                    // A stretch starting at exactly zero takes the colour of its far end, so it
                    // matches the value it grows to.
                    var within = onScale != 0 ? colourOn : colourTo;
                    Stroke(within, polyline[i - 1], polyline[i]);
                    // The quad's corners run around its outline: axis start, axis end, diagram
                    // end, diagram start.
                    Band(within, new[] { a, b, polyline[i], polyline[i - 1] });
                }
            }

            // Tick strokes are coloured by the area value that comes with each tick.
            foreach (var (from, to, area) in ResultDiagrams.Ticks(line, 1))
                Stroke(DiagramStyle.Of(quantity, area), Metres(from), Metres(to));

            // The axis ends are added to the box, so the member baseline stays inside it even when
            // the diagram lies to one side.
            box.Union(At(0));
            box.Union(At(polyline.Count - 1));

            // A point on the axis at the sample's arc length in metres, converted to document
            // units.
            Point3d At(int i) => Metres(line.Start + line.Axis * (double)line.ArcM[i]);
        }

        // Each colour seen in strokes or fills gets one tint, with an empty stroke array or a null
        // fill where it has none.
        var groups = lines.Keys.Union(fills.Keys)
            .Select(colour =>
            {
                fills.TryGetValue(colour, out var fill);
                // Normals are computed once the mesh is complete, before it is handed to the
                // preview.
                fill?.Normals.ComputeNormals();
                return new ResultPreview.Tint(colour,
                    lines.TryGetValue(colour, out var strokes) ? strokes.ToArray() : [], fill);
            })
            .ToList();
        return new Drawn { Drawing = drawing, Curves = curves, Groups = groups, Box = box };

        Point3d Metres(Vec3d m) => new(m.X / scale, m.Y / scale, m.Z / scale);

        void Stroke(Rgb colour, Point3d from, Point3d to)
        {
            if (!lines.TryGetValue(colour, out var strokes)) lines[colour] = strokes = [];
            strokes.Add(new Line(from, to));
        }

        // New vertices are appended after the existing ones, so face indices start at the mesh's
        // previous vertex count.
        void Band(Rgb colour, Point3d[] corners)
        {
            if (!fills.TryGetValue(colour, out var mesh)) fills[colour] = mesh = new Mesh();
            var at = mesh.Vertices.Count;
            mesh.Vertices.AddVertices(corners);
            if (corners.Length == 4)
                mesh.Faces.AddFace(at, at + 1, at + 2, at + 3);
            else
                mesh.Faces.AddFace(at, at + 1, at + 2);
        }
    }
}

/// <summary>The reactions drawn as arrows, their magnitudes in kN along the global directions.</summary>
public sealed class ReactionsComponent : DiagramComponent
{
    public ReactionsComponent() : base("Reactions", "Reactions",
        "Draw the support reactions as arrows, one per global force component.") { }

    /// <summary>
    /// Fixing the quantity to reactions removes the Quantity and members inputs and switches the
    /// texts to kN only.
    /// </summary>
    protected override DiagramQuantity? Fixed => DiagramQuantity.Reactions;

    public override Guid ComponentGuid => new("e757eb05-4ce7-4c46-8770-778fd95676f7");
    protected override System.Drawing.Bitmap Icon => Icons.Get("reactions");
    /// <summary>
    /// Shown in the tertiary panel, ahead of the general diagram in the quarternary one.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.tertiary;
}

/// <summary>One curve of a result diagram with its polyline: a member piece along the line, or one
/// reaction as a two-point arrow.</summary>
public sealed class DiagramLine
{
    /// <summary>Index is the line's place among the drawing's polylines.</summary>
    public DiagramLine(DiagramDrawing drawing, int index, PolylineCurve curve)
    {
        // Only the drawing and an index are kept, and Line looks the polyline up on each access.
        Drawing = drawing;
        Index = index;
        Curve = curve;
    }

    /// <summary>The drawing this line came from.</summary>
    public DiagramDrawing Drawing { get; }
    public int Index { get; }
    public DiagramPolyline Line => Drawing.Polylines[Index];
    public PolylineCurve Curve { get; }
}

/// <summary>
/// Grasshopper goo for one diagram line: it previews the curve as wires, bakes it as a curve, and
/// casts to Curve or GH_Curve by duplicating it, while transforms and morphs return a plain
/// GH_Curve without the values.
/// </summary>
public sealed class DiagramLineGoo : GH_GeometricGoo<DiagramLine>, IGH_PreviewData, IGH_BakeAwareData
{
    public DiagramLineGoo() { }
    public DiagramLineGoo(DiagramLine value) : base(value) { }

    public override string TypeName => "Diagram line";
    public override string TypeDescription => "Line of a result diagram, with its values";
    public override bool IsValid => Value != null;

    /// <summary>
    /// For an arrow the first value is shown, or 0 when there are no values.
    /// </summary>
    public override string ToString() => Value is null ? "null"
        : Value.Line.Arrow ? $"Reaction {LegendText.Plain(Value.Line.Values.Length > 0 ? Value.Line.Values[0] : 0)} {Value.Drawing.Unit}"
        : $"Diagram line, {Value.Line.Values.Length} points, {Value.Drawing.Unit}";

    public override BoundingBox Boundingbox => Value?.Curve.GetBoundingBox(true) ?? BoundingBox.Empty;
    public override BoundingBox GetBoundingBox(Transform xform) =>
        Value?.Curve.GetBoundingBox(xform) ?? BoundingBox.Empty;

    /// <summary>
    /// The duplicate wraps the same DiagramLine rather than a copy of it.
    /// </summary>
    public override IGH_GeometricGoo DuplicateGeometry() => new DiagramLineGoo(Value);

    /// <summary>
    /// The curve is duplicated before transforming, so the cached drawing is left unchanged; the
    /// result is a plain curve without the diagram values.
    /// </summary>
    public override IGH_GeometricGoo Transform(Transform xform)
    {
        var dup = Value?.Curve.DuplicateCurve();
        if (dup is null) return null;
        dup.Transform(xform);
        return new GH_Curve(dup);
    }

    public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
    {
        var dup = Value?.Curve.DuplicateCurve();
        if (dup is null) return null;
        xmorph.Morph(dup);
        return new GH_Curve(dup);
    }

    /// <summary>
    /// Curve targets get a duplicated curve; every other target, or a null value, falls back to the
    /// base cast.
    /// </summary>
    public override bool CastTo<Q>(ref Q target)
    {
        object? goo = null;
        if (Value is not null)
        {
            if (typeof(Q).IsAssignableFrom(typeof(GH_Curve)))
                goo = new GH_Curve(Value.Curve.DuplicateCurve());
            else if (typeof(Q).IsAssignableFrom(typeof(Curve)))
                goo = Value.Curve.DuplicateCurve();
        }
        if (goo is null) return base.CastTo(ref target);
        target = (Q)goo;
        return true;
    }

    public BoundingBox ClippingBox => Boundingbox;

    public void DrawViewportWires(GH_PreviewWireArgs args)
    {
        if (Value is not null) args.Pipeline.DrawCurve(Value.Curve, args.Color, args.Thickness);
    }

    /// <summary>
    /// Diagram lines have no surface to shade, so nothing is drawn here.
    /// </summary>
    public void DrawViewportMeshes(GH_PreviewMeshArgs args) { }

    /// <summary>
    /// Baking yields Guid.Empty when there is no value or no document, and falls back to default
    /// attributes when none are given.
    /// </summary>
    public bool BakeGeometry(RhinoDoc doc, ObjectAttributes? att, out Guid obj_guid)
    {
        obj_guid = Value is null || doc is null
            ? Guid.Empty
            : doc.Objects.AddCurve(Value.Curve, att ?? doc.CreateDefaultAttributes());
        return obj_guid != Guid.Empty;
    }
}
