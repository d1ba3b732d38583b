/*
 * Plots one line-member result quantity as false-colour contours over the members' solids and
 * outputs one result item per face, plus a legend. SolveInstance reads the inputs and asks the app
 * for cross-sections and span fields. It then picks the case or envelope and gets a layout from
 * Lay through the _laid cache. Lay builds every member's faces in parallel and merges them into
 * shared vertex arrays. The _coloured cache colours that layout for the current colour map, so
 * changing only the range or palette reuses the geometry. Pieces without results are returned as
 * bare solids with no values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

public sealed class LineContourComponent : DrawingComponent
{

    /// <summary>
    /// Layout cache, keyed on the inputs the layout is built from. The range and palette are not
    /// part of the key, so changing them only recolours.
    /// </summary>
    private readonly SolveCache<(CrossSectionsView Sections, SpanFieldsView Spans, double Scale, string Branch,
        string Tick,
        string Label,
        EnvelopeReduction? Reduce), Laid> _laid = new();


    /// <summary>
    /// Keyed on the Laid instance itself, so a new layout always misses here even when the colour
    /// key is unchanged.
    /// </summary>
    private readonly SolveCache<(Laid Laid, string Scheme), Coloured> _coloured = new();
    /// <summary>
    /// Offset is the index of the face's first vertex in the merged Laid arrays. LayMember creates
    /// a Face with 0, and Lay sets the real offset.
    /// </summary>
    private sealed record Face(
        SolidPiece Solid,
        int Ring,
        int Edge,
        LineFaceField Field,
        int Offset,
        BoundingBox Box);
    /// <summary>
    /// Merged layout of all faces. Positions holds three floats per vertex, Values holds one per
    /// vertex, and Faces4 holds indices into those merged vertices.
    /// </summary>
    private sealed class Laid
    {
        public required List<Face> Faces;
        public required float[] Positions;
        public required int[] Faces4;
        public required float[] Values;
        public required BoundingBox Box;
        public required Lazy<Line[]> Outline;
        public required List<(SolidPiece Solid, ResultReference Reference, BoundingBox Box)> Bare;
        /// <summary>
        /// Null until the first solve that has bare pieces. SolveInstance then fills BareMesh,
        /// BareEdges and BareBox on the cached instance, so later solves reuse them.
        /// </summary>
        public Mesh BareMesh;
        public Line[] BareEdges = Array.Empty<Line>();
        public BoundingBox BareBox = BoundingBox.Empty;
    }

    /// <summary>
    /// Colours has one entry per vertex, in the same order as Laid.Values, and each face reads its
    /// own slice through Face.Offset.
    /// </summary>
    private sealed class Coloured
    {
        public required int[] Colours;
        public required Mesh Mesh;
    }
    private const int LegendCount = 11;

    public LineContourComponent() : base("Line contour", "Line contour",
        "Plot a line member result as contours on the members' solids.", "Superstructure", Ribbon.Group("Results")) { }

    public override Guid ComponentGuid => new("a3f1c7e2-5b94-4d08-9e6a-2c7d8b41f053");
    protected override Bitmap Icon => Icons.Get("line_contour");
    public override GH_Exposure Exposure => GH_Exposure.quarternary;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddParameter(ResultsInput.CaseParam(
            "the SLS envelope for a deflection, the ULS envelope for the rest, worst magnitude"));
        p.AddParameter(ChoiceInput.Make("Quantity", "Q",
            "Quantity to plot; σx is the axial plus bending stress", ResultQuantities.LineChoice,
            LineQuantity.Sigma));
        p.AddIntervalParameter("Range", "D", "Fixed range, in the unit of the Unit output. Default: automatic.",
            GH_ParamAccess.item);
        // Index 3 is Range; leaving it empty gives the automatic range.
        p[3].Optional = true;
        ColoursInput.Add(this);
        ResultsInput.AddMembers(this, "Line members", "line members");
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        p.AddParameter(new ResultParam(), "Results", "Res",
            "One per face of each member piece. Bakes as a surface, with what was plotted as user text. " +
            "A member with no results along it (a rigid link) is there as its solid.",
            GH_ParamAccess.list);
        p.AddColourParameter("Legend colours", "Lc", "Colours for Grasshopper's Legend, highest value first.",
            GH_ParamAccess.list);
        p.AddTextParameter("Legend tags", "Lt", "Values for Grasshopper's Legend, one per colour, with the unit.",
            GH_ParamAccess.list);
        p.AddTextParameter("Unit", "U", "Unit of the values: mm, kN, kN·m or MPa.", GH_ParamAccess.item);
    }


    protected override void SweepCaches()
    {
        _laid.Sweep();
        _coloured.Sweep();
    }

    /// <summary>
    /// Each early return without a message leaves the outputs empty. The order matters: Tick is
    /// checked for emptiness before the case choice is tested for null.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess da)
    {
        var handle = ResultsInput.Handle(this, da, 0);
        if (handle == null) return;
        if (ChoiceInput.Read<LineQuantity>(this, da, 2, ResultQuantities.LineChoice) is not { } quantity) return;
        var info = ResultQuantities.Lines[quantity];
        var quantityKey = info.Key;
        var range = Interval.Unset;
        // Only a valid interval with positive length is used. Rhino measures Length as T1 − T0, so
        // an interval given as 5 to 0 has length −5 and the automatic range applies instead.
        var want = da.GetData<Interval>(3, ref range) && range.IsValid && range.Length > 0;
        var colours = ColoursInput.Read(this, da, 4);
        var ids = ResultsInput.MemberIds(this, da, 5, handle);
        var clock = SolveClock.Start();
        // The callback asks for cross-sections with no quantity and for span fields of the chosen
        // quantity, both limited to the member ids read above.
        var results = AskAndWait(handle, da, 1, act =>
        {
            Want(handle, ResultWant.CrossSections, null, ids, null);
            Want(handle, ResultWant.SpanFields, quantityKey, ids, act);
        });
        clock?.Mark("the app's answer");
        if (results == null) return;
        var chosen = ResultsInput.Select(this, da, 1, results);
        if (results.Tick.Length == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "No results yet.");
            return;
        }

        if (chosen == null) return;
        var sections = results.CrossSections;
        if (sections == null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                "The cross-sections are not in yet; they come with the next solve.");
            return;
        }

        // An envelope is looked up under the key "envelope" and reduced by its chosen side. A
        // single case uses its id and no reduction.
        var reduce = chosen.Envelope ? (EnvelopeReduction?)chosen.Side : null;
        var caseKey = chosen.Envelope ? "envelope" : chosen.Case.Id;
        if (!results.SpanFields.TryGetValue(caseKey, out var byQuantity) ||
            !byQuantity.TryGetValue(quantityKey, out var spans))
        {
            ResultsInput.Show(this, chosen, info.Own);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, chosen.Envelope
                ? "The envelope's " + info.Name + " along the members is not in yet; it comes with the next solve."
                : "The " + info.Name + " of this case along the members is not in yet; it comes with the next solve.");
            return;
        }

        var shownScale = Envelopes.FoldedOver(spans.Purpose, info.Own);
        ResultsInput.Show(this, chosen, shownScale);
        var shown = ResultUnits.Default.For(quantityKey, spans.Unit);
        var scale = RhinoGeometry.ActiveMetresPerUnit();
        var label = Envelopes.Label(chosen, shownScale);
        var (lowShown, highShown) = spans.Range(reduce.GetValueOrDefault());
        // The tolerance is 1/512 of the value range. For example, values from −10 to 30 give 40 /
        // 512 = 0.078125, which is passed to LineFaces.Stations.
        var tolerance = Math.Abs((double)highShown - lowShown) / 512d;
        // Lay runs only when the cache misses. The tolerance and case id are not part of the key.
        var laid = _laid.Get(
            (sections, spans, scale, handle.Branch, handle.Tick, label, reduce),
            () => Lay(sections, spans, shown, scale, handle, chosen.Case?.Id ?? "", label,
                ResultsInput.Side(chosen), reduce, tolerance));
        clock?.Mark("the faces laid out");
        if (laid.Bare.Count > 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, laid.Bare.Count == 1
                ? "1 member piece has no results along it (a rigid link has none): it is drawn as a plain member, " +
                  "and is in Results without values."
                : $"{laid.Bare.Count} member pieces have no results along them (a rigid link has none): they are " +
                  "drawn as plain members, and are in Results without values.");
            // The bare solids are swept once per cached layout and stored on it.
            if (laid.BareMesh == null)
            {
                var sweep = SectionSweep.Undeformed(laid.Bare.Select(b => b.Solid), scale, true, true);
                laid.BareMesh = RhinoGeometry.BlockMesh(sweep.Rest, sweep.Faces, null, sweep.Normals);
                laid.BareEdges = RhinoGeometry.Lines(sweep.Rest, sweep.Edges);
                laid.BareBox = RhinoGeometry.Box(sweep.Rest);
            }

            Preview.Shaded(laid.BareMesh, laid.BareBox);
            Preview.Lines(laid.BareEdges, laid.BareBox);
        }

        // Testing for any non-surface piece separates "line members exist but none has results
        // here" from "no line members at all". Bare items are still output in either case.
        if (laid.Faces.Count == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                sections.Pieces.Any(p => !p.Surface)
                    ? "No line member has results along it for this case."
                    : "The model has no line members.");
            Outputs.List(da, 0, BareItems(laid, handle));
            return;
        }

        var axis = SurfaceFields.Axis(quantityKey);
        var palette = colours ?? ColourSchemes.GradientStops(ColourSchemes.Named("Viridis"));
        var (low, high) = spans.Range(reduce.GetValueOrDefault());
        float lowGiven, highGiven;
        // The automatic range is converted to the shown unit. A given Range is already in that
        // unit, so it is used as it stands.
        if (!want)
        {
            lowGiven = shown.Show(low);
            highGiven = shown.Show(high);
        }
        else
        {
            lowGiven = (float)range.T0;
            highGiven = (float)range.T1;
        }

        var map = ColourMap.For(palette, lowGiven, highGiven, axis, 1);
        // On a miss, every vertex is coloured at once and one mesh is built from the merged arrays
        // with those colours.
        var coloured = _coloured.Get(
            (laid, SurfaceFields.ColourKey(map)),
            () =>
            {
                var colours = MeshBlocks.RhinoColours(map, laid.Values);
                return new Coloured
                {
                    Colours = colours,
                    Mesh = RhinoGeometry.BlockMesh(laid.Positions, laid.Faces4, colours, null)
                };
            });

        Preview.FalseColour(coloured.Mesh, laid.Box);
        Preview.Outline(() => laid.Outline.Value);
        clock?.Mark("the coloured mesh");

        var kept = new List<SurfaceResultGoo>(laid.Faces.Count);
        for (var i = 0; i < laid.Faces.Count; i++)
        {
            var face = laid.Faces[i];
            // Each face takes a copy of its own slice, so no result shares the cached colour
            // array.
            var span = coloured.Colours.AsSpan(face.Offset, face.Field.Values.Length);
            var faceColours = span.ToArray();
            var result = new SurfaceResult(face.Field.Reference)
            {
                Version = handle,
                LineFace = face.Field,
                Solid = face.Solid,
                Ring = face.Ring,
                Edge = face.Edge,
                Colours = faceColours,
                Map = map,
                Box = face.Box
            };
            SurfaceResults.Hold(result);
            kept.Add(new SurfaceResultGoo(result));
        }

        // Bare pieces come after all faces in the Results list.
        kept.AddRange(BareItems(laid, handle));
        clock?.Mark($"{kept.Count} results");
        Outputs.List(da, 0, kept);
        clock?.Mark("the output");
        clock?.Say(this);
        // Utilisation tags carry no unit.
        var (colors, tags) = ColoursInput.Legend(map, LegendCount, axis == ColourAxis.Utilisation ? "" : shown.Unit);
        Outputs.List(da, 1, colors.Select(c => new GH_Colour(c)));
        Outputs.List(da, 2, tags.Select(t => new GH_String(t)));
        da.SetData(3, shown.Unit);
    }

    /// <summary>
    /// Groups the line pieces by member and lays each group out on its own thread. Each result goes
    /// into that group's slot in done, so the threads need no locking. Because the slots keep group
    /// order, the merged order does not depend on thread scheduling.
    /// </summary>
    private static Laid Lay(CrossSectionsView sections, SpanFieldsView spans, ShownUnit shown, double scale,
        ModelVersion handle, string caseId, string caseName, string side, EnvelopeReduction? reduce, double tolerance)
    {
        var groups = sections.Pieces.Where(p => !p.Surface)
            .GroupBy(p => p.MemberId)
            .Select(g => (Member: g.Key, Solids: g.ToList()))
            .ToList();
        var done = new (List<Face> Faces, List<(SolidPiece Solid, ResultReference Reference, BoundingBox Box)> Bare)[groups.Count];
        Parallel.For(0, groups.Count, g => done[g] =
            LayMember(groups[g].Member, groups[g].Solids, spans, shown, scale, handle, caseId, caseName, side,
                reduce, tolerance));

        var total = 0;
        var quads = 0;
        var kept = 0;
        // The first pass only counts vertices, face indices and faces, so that the merged arrays
        // can be allocated at their exact size.
        foreach (var (partFaces, _) in done)
            foreach (var face in partFaces)
            {
                total += face.Field.Values.Length;
                quads += face.Field.Block.Faces.Length;
                kept++;
            }

        var positions = new float[3 * total];
        var values = new float[total];
        var faces4 = new int[quads];
        var faces = new List<Face>(kept);
        var bare = new List<(SolidPiece Solid, ResultReference Reference, BoundingBox Box)>();
        var at = 0;
        var quad = 0;
        foreach (var part in done)
        {
            bare.AddRange(part.Bare);
            foreach (var face in part.Faces)
            {
                var count = face.Field.Values.Length;
                Array.Copy(face.Field.Positions, 0, positions, 3 * at, 3 * count);
                Array.Copy(face.Field.Values, 0, values, at, count);
                var block = face.Field.Block.Faces;
                // Face indices are local to their face, so they are shifted by the face's first
                // vertex. For example, local index 2 of a face starting at vertex 10 becomes 12.
                for (var i = 0; i < block.Length; i++) faces4[quad + i] = block[i] + at;
                quad += block.Length;
                // Face is a record, so "with" makes a copy carrying the merged offset.
                faces.Add(face with { Offset = at });
                at += count;
            }
        }

        var box = RhinoGeometry.Box(positions);
        return new Laid
        {
            Faces = faces,
            Positions = positions,
            Faces4 = faces4,
            Values = values,
            Box = box,
            Outline = new Lazy<Line[]>(() => faces.SelectMany(f => SurfaceResult.OutlineOf(f.Field)).ToArray()),
            Bare = bare
        };
    }

    /// <summary>
    /// Lays out one member's pieces. Pieces whose segment has a field become faces, one per edge of
    /// each ring. Pieces without a field become bare entries with a bounding box.
    /// </summary>
    private static (List<Face> Faces, List<(SolidPiece Solid, ResultReference Reference, BoundingBox Box)> Bare)
        LayMember(string member, List<SolidPiece> solids, SpanFieldsView spans, ShownUnit shown, double scale,
            ModelVersion handle, string caseId, string caseName, string side, EnvelopeReduction? reduce,
            double tolerance)
    {
        var faces = new List<Face>();
        var bare = new List<(SolidPiece, ResultReference, BoundingBox)>();
        // A member missing from the span fields yields neither faces nor bare entries, so its
        // pieces are left out entirely.
        if (!spans.Members.TryGetValue(member, out var segments)) return (faces, bare);
        var piece = 0;
        foreach (var solid in solids)
        {
            // Every piece, bare or not, takes the next index, so the index matches the piece's
            // position in solids.
            var index = piece++;
            var frame = new LineFrame(solid.PathStart, solid.PathEnd, solid.Up);
            // A piece is bare when its segment index is past the member's segments or that segment
            // has no field.
            if (solid.Segment >= segments.Count || !segments[solid.Segment].HasField)
            {
                // The box covers the points of every outer edge at both path ends, each point
                // multiplied by 1 / scale.
                var box = BoundingBox.Empty;
                for (var e = 0; e < solid.Outer.Count; e++)
                foreach (var (xu, yu) in LineFaces.Points(
                             solid.Outer[e], solid.Outer[(e + 1) % solid.Outer.Count]))
                for (var end = 0; end < 2; end++)
                {
                    var p = frame.Point(end, xu, yu) * (1d / scale);
                    box.Union(new Point3d(p.X, p.Y, p.Z));
                }

                bare.Add((solid, new ResultReference(handle.Branch, handle.Tick, member, caseId, caseName, side,
                    spans.Quantity) { Part = $"{index}" }, box));
                continue;
            }

            var span = segments[solid.Segment];
            // Each interval of the span gets its own station list, built with the shared
            // tolerance.
            var stations = new List<List<double>>(span.Intervals);
            for (var i = 0; i < span.Intervals; i++) stations.Add(LineFaces.Stations(span, i, tolerance));
            // Ring 0 is the outer boundary and any holes follow. The modulo joins each ring's last
            // edge back to its first.
            var rings = new List<IReadOnlyList<SectionEdge>> { solid.Outer };
            rings.AddRange(solid.Holes);
            for (var ring = 0; ring < rings.Count; ring++)
            for (var e = 0; e < rings[ring].Count; e++)
            {
                var reference = new ResultReference(handle.Branch, handle.Tick, member, caseId, caseName, side,
                    spans.Quantity) { Part = $"{index}.{ring}.{e}" };
                var points = LineFaces.Points(rings[ring][e], rings[ring][(e + 1) % rings[ring].Count]);
                var field = new LineFaceField(reference, frame, points, solid.OffsetY, solid.OffsetZ, span, shown,
                    spans.Magnitude, scale, (solid, ring, e), reduce, stations);
                // A field with no values is dropped. It becomes neither a face nor a bare entry.
                if (field.Values.Length == 0) continue;
                faces.Add(new Face(solid, ring, e, field, 0, RhinoGeometry.Box(field.Positions)));
            }
        }

        return (faces, bare);
    }

    /// <summary>
    /// Wraps each bare piece as a result flagged NoValues, with its reference and box, and holds it
    /// the same way as face results.
    /// </summary>
    private static List<SurfaceResultGoo> BareItems(Laid laid, ModelVersion handle)
    {
        var kept = new List<SurfaceResultGoo>(laid.Bare.Count);
        foreach (var (solid, reference, box) in laid.Bare)
        {
            var result = new SurfaceResult(reference)
            {
                Version = handle, Solid = solid, NoValues = true, Box = box
            };
            SurfaceResults.Hold(result);
            kept.Add(new SurfaceResultGoo(result));
        }

        return kept;
    }
}
