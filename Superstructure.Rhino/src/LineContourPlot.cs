using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Rhino;

/// <summary>
/// Plots a result quantity along the line members as coloured faces swept around their cross-sections.
/// </summary>
/// <remarks>
/// The faces' shape does not depend on the colour map, only their colours do, so the two are cached apart:
/// the layout is keyed on the sections, the span fields, the unit, the scale, the model version, the case
/// and the envelope side, and the colours on the layout and the colour map. Each face is named
/// <c>piece.ring.edge</c>.
/// </remarks>
public sealed class LineContourPlot
{
    readonly SolveCache<(CrossSectionsView, SpanFieldsView, ShownUnit, double, string, string, string, EnvelopeReduction?), Laid> _laid = new();
    readonly SolveCache<(Laid, string), Coloured> _coloured = new();

    /// <summary>
    /// Sweeps both caches.
    /// </summary>
    public void Sweep()
    {
        _laid.Sweep();
        _coloured.Sweep();
    }

    /// <summary>
    /// Asks for the cross-sections, and for the span fields of the shown quantity and case.
    /// </summary>
    public static void Ask(ResultAsker asker, ModelVersion handle, Guid id, QuantityInfo info, IReadOnlyList<string> ids, ResultCaseAsk shown)
    {
        asker.Want(handle, id, ResultWant.CrossSections, null, ids, null);
        asker.Want(handle, id, ResultWant.SpanFields, info.Key, ids, shown);
    }

    /// <summary>
    /// The contour plot along the line members.
    ///
    /// What is <i>laid out</i> along a member — which pieces get faces, and their positions and values — is
    /// cached apart from the colours, so a different colour map recolours the layout that is already there.
    /// </summary>
    public ContourPlot Plot(
        ModelVersion handle,
        ResultsView results,
        ResultSelection chosen,
        QuantityInfo info,
        IReadOnlyList<PaletteStop>? gradient,
        (float Minimum, float Maximum)? range,
        double scale,
        ResultUnits units,
        List<ResultNote> notes,
        out string? label,
        Action<string>? mark = null)
    {
        label = null;
        string quantity = info.Key;

        // Without cross-sections nothing can be swept, so no plot is returned at all.
        if (results.CrossSections is not { } sections)
        {
            notes.Add(ResultNote.Remark(
                "Not plotted", "The cross-sections are not in yet; they come with the next solve."));
            return null;
        }

        // Null unless an envelope is chosen. Ordinary cases have no side to reduce over.
        var reduce = chosen.Envelope ? chosen.Side : (EnvelopeReduction?)null;
        var caseName = chosen.Envelope ? "envelope" : chosen.Case.Id;

        if (!results.SpanFields.TryGetValue(caseName, out var byQuantity) || !byQuantity.TryGetValue(quantity, out var spans))
        {
            // The label is set even when nothing is plotted, so the caller can still show which
            // case was asked for.
            label = Envelopes.Label(chosen, info.Own);
            if (ResultCaseInput.FoldNote(chosen, info.Own) is { } fold) notes.Add(fold);
            notes.Add(ResultNote.Remark("Not plotted",
                chosen.Envelope
                    ? $"The envelope's {info.Name} along the members is not in yet; it comes with the next solve."
                    : $"The {info.Name} of this case along the members is not in yet; it comes with the next solve."));
            return null;
        }

        var folded = Envelopes.FoldedOver(spans.Purpose, info.Own);
        label = Envelopes.Label(chosen, folded);
        if (ResultCaseInput.FoldNote(chosen, folded) is { } asked) notes.Add(asked);
        var shown = units.For(quantity, spans.Unit);
        var caseName_ = label;

        // A non-envelope case reads the range with the default reduction, since there is no chosen
        // side.
        var (minimum, maximum) = spans.Range(reduce ?? default);

        // The tolerance is 1/512 of the span between the extremes, used to place the stations that
        // cut the faces. For a range of -10 to 30 it is 40 / 512 = 0.078125. When minimum equals
        // maximum it is zero.
        var tolerance = Math.Abs((double)maximum - minimum) / 512;
        // The layout is keyed on the label rather than the case id, and on the branch and tick, so
        // a new model version or a different case lays out again. Only the colours are left to the
        // second cache.
        var laid = _laid.Get((sections, spans, shown, scale, handle.Branch, handle.Tick, caseName_, reduce),
            () => Lay(sections, spans, shown, scale, handle, chosen.Case?.Id ?? "", caseName_, ResultCaseInput.Side(chosen), reduce, tolerance));
        mark?.Invoke("the faces laid out");

        if (laid.Bare.Count > 0)
        {
            notes.Add(ResultNote.Remark("Drawn plain", laid.Bare.Count == 1
                ? "1 member piece has no results along it (a rigid link has none): it is drawn as a plain member, and is in Results without values."
                : $"{laid.Bare.Count} member pieces have no results along them (a rigid link has none): they are drawn as plain members, and are in Results without values."));

            // The plain solids are built once and stored on the cached layout, so later plots with
            // the same layout reuse them.
            if (laid.Plain is null)
            {
                var bare = SectionSweep.Undeformed(laid.Bare.Select(b => b.Solid), scale, true, true);
                laid.Plain = new PlainSolids(
                    RhinoGeometry.BlockMesh(bare.Rest, bare.Faces, null, bare.Normals),
                    RhinoGeometry.Lines(bare.Rest, bare.Edges),
                    RhinoGeometry.Box(bare.Rest));
            }
        }

        if (laid.Faces.Count == 0)
        {
            notes.Add(ResultNote.Warning(
                "Nothing to plot",
                sections.Pieces.Any(p => !p.Surface)
                    ? "No line member has results along it for this case."
                    : "The model has no line members."));

            // Pieces without fields still get their results and plain solids even when nothing can
            // be coloured.
            return new ContourPlot(BareResults(laid, handle), null, laid.Plain);
        }

        var axis = SurfaceFields.Axis(quantity);
        var stops = gradient ?? ColourSchemes.GradientStops(ColourSchemes.Named("Viridis"));
        // A given range is used as is. Without one, the extremes are turned into the shown unit
        // first.
        var (min, max) = range ?? (shown.Show(minimum), shown.Show(maximum));
        var map = ColourMap.For(stops, min, max, axis, 1f);

        // Coloured once per layout and colour map; each face's colours are cut from the joined mesh's.
        var coloured = _coloured.Get((laid, SurfaceFields.ColourKey(map)), () =>
        {
            var values = MeshBlocks.RhinoColours(map, laid.Values);
            // Each face's colours are the slice of the joined colours starting at its offset, with
            // one colour per value.
            var faceColours = laid.Faces.Select(face => values.AsSpan(face.Offset, face.Field.Values.Length).ToArray()).ToArray();
            return new Coloured
            {
                Joined = new Lazy<Mesh>(() => RhinoGeometry.BlockMesh(laid.Positions, laid.Faces4, values, null)),
                FaceColours = faceColours,
                Faces = laid.Faces.Select((face, f) => new Lazy<Mesh>(() => RhinoGeometry.BlockMesh(face.Field.Positions, face.Field.Block.Faces, faceColours[f], null))).ToArray(),
            };
        });
        mark?.Invoke("the coloured mesh");

        // One result per face, each with its own mesh.
        var results_ = new List<SurfaceResult>(laid.Faces.Count + laid.Bare.Count);
        for (int f = 0; f < laid.Faces.Count; f++)
        {
            var face = laid.Faces[f];
            var result = new SurfaceResult(face.Field.Reference)
            {
                Version = handle,
                LineFace = face.Field,
                Solid = face.Solid,
                Ring = face.Ring,
                Edge = face.Edge,
                Colours = coloured.FaceColours[f],
                Kept = coloured.Faces[f],
                Map = map,
                Box = face.Box,
            };

            // Each face result is held, as the plain ones are in BareResults.
            SurfaceResults.Hold(result);
            results_.Add(result);
        }

        results_.AddRange(BareResults(laid, handle));
        mark?.Invoke($"{results_.Count} results");

        // The outline's lazy is taken from the layout so the callback reads the same layout that
        // was plotted.
        var outline = laid.Outline;
        return new ContourPlot(results_,
            new ContourColours(map, shown.Unit, coloured.Joined, laid.Box, () => outline.Value),
            laid.Plain);
    }

    /// <param name="Offset">This face's first vertex in <see cref="Laid.Values"/>.</param>
    sealed record Face(
        SolidPiece Solid,
        int Ring,
        int Edge,
        LineFaceField Field,
        int Offset,
        BoundingBox Box
    );

    sealed class Laid
    {
        public required List<Face> Faces;
        public required float[] Positions;
        public required int[] Faces4;
        public required float[] Values;
        public required BoundingBox Box;
        public required Lazy<Line[]> Outline;
        /// <summary>Pieces with no field to colour along.</summary>
        public required List<(SolidPiece Solid, ResultReference Reference, BoundingBox Box)> Bare;
        /// <summary>The plain solids of <see cref="Bare"/>, built the first time they are needed.</summary>
        public PlainSolids Plain;
    }

    /// <summary>The joined coloured mesh, and each face's colours and mesh.</summary>
    sealed class Coloured
    {
        public required Lazy<Mesh> Joined;
        /// <summary>Each face's colours, cut from the joined mesh's at <see cref="Face.Offset"/>.</summary>
        public required int[][] FaceColours;
        public required Lazy<Mesh>[] Faces;
    }

    /// <summary>
    /// Lays the faces out once: every line member's pieces, each edge of each ring a face of its own, joined
    /// into one block mesh with its positions and values.
    /// </summary>
    static Laid Lay(CrossSectionsView sections, SpanFieldsView spans, ShownUnit shown, double scale, ModelVersion handle, string caseId, string caseName, string side, EnvelopeReduction? reduce, double tolerance)
    {
        // The line members' pieces, grouped by member.
        List<(string Member, List<SolidPiece> Solids)> groups = [.. sections.Pieces
            .Where(p => !p.Surface)
            .GroupBy(p => p.MemberId)
            .Select(g => (g.Key, g.ToList()))];

        // Each member is laid out on its own, in parallel.
        var done = new (List<Face> Faces, List<(SolidPiece Solid, ResultReference Reference, BoundingBox Box)> Bare)[groups.Count];
        // Each member writes only its own slot of done, so the parallel loop shares no list. The
        // joined arrays then follow the order of groups, not the order the tasks finish in.
        Parallel.For(0, groups.Count, g => done[g] = LayMember(
            groups[g].Member, groups[g].Solids, spans, shown, scale, handle, caseId, caseName, side, reduce, tolerance));

        // A first pass counts the vertices and block indices so the joined arrays are allocated
        // once, at their exact size, before the copy pass fills them.
        var faceCount = 0;
        var vertexCount = 0;
        var blockCount = 0;
        foreach (var (faces, _) in done)
            foreach (var face in faces)
            {
                vertexCount += face.Field.Values.Length;
                blockCount += face.Field.Block.Faces.Length;
                faceCount++;
            }
        var positions = new float[3 * vertexCount];
        var values = new float[vertexCount];
        var faces4 = new int[blockCount];
        var laid = new List<Face>(faceCount);
        var bare = new List<(SolidPiece Solid, ResultReference Reference, BoundingBox Box)>();

        var vertex = 0;
        var block = 0;
        foreach (var (faces, others) in done)
        {
            bare.AddRange(others);
            foreach (var face in faces)
            {
                // Copied into the joined mesh, its blocks shifted by the face's first vertex.
                var count = face.Field.Values.Length;
                Array.Copy(face.Field.Positions, 0, positions, 3 * vertex, 3 * count);
                Array.Copy(face.Field.Values, 0, values, vertex, count);

                var points = face.Field.Block.Faces;
                // Each face's block indices count from its own first vertex. Shifting them by the
                // running vertex count makes them point into the joined arrays. For example, index
                // 2 of a face starting at vertex 12 becomes 14.
                for (int i = 0; i < points.Length; i++) faces4[block + i] = points[i] + vertex;

                block += points.Length;
                // Faces come out of LayMember with Offset 0. Their real offset is only known here,
                // once the faces before them have been counted, and the colour cutting in Plot
                // relies on it.
                laid.Add(face with { Offset = vertex });
                vertex += count;
            }
        }

        return new Laid
        {
            Faces = laid,
            Positions = positions,
            Faces4 = faces4,
            Values = values,
            Box = RhinoGeometry.Box(positions),
            Outline = new Lazy<Line[]>(() => laid.SelectMany(f => SurfaceResult.OutlineOf(f.Field)).ToArray()),
            Bare = bare,
        };
    }

    /// <summary>One member's faces, and its pieces to draw plain.</summary>
    static (List<Face> Faces, List<(SolidPiece Solid, ResultReference Reference, BoundingBox Box)> Bare) LayMember(
        string member, List<SolidPiece> solids, SpanFieldsView spans, ShownUnit shown, double scale, ModelVersion handle, string caseId, string caseName, string side, EnvelopeReduction? reduce, double tolerance)
    {
        var laid = new List<Face>();
        var bare = new List<(SolidPiece Solid, ResultReference Reference, BoundingBox Box)>();
        // A member with no span fields yields neither faces nor plain pieces, so it is neither
        // coloured nor noted as drawn plain.
        if (!spans.Members.TryGetValue(member, out var pieces)) return (laid, bare);

        int index = 0;
        foreach (var solid in solids)
        {
            // The piece index counts every solid of the member, plain or not, so the names stay
            // the same whichever pieces have fields.
            var piece = index++;
            var frame = new LineFrame(solid.PathStart, solid.PathEnd, solid.Up);

            // No field along this piece: it is kept to be drawn plain.
            if (solid.Segment >= pieces.Count || !pieces[solid.Segment].HasField)
            {
                // Its bounds, from the outer ring at both ends.
                var box = BoundingBox.Empty;
                for (int r = 0; r < solid.Outer.Count; r++)
                    foreach (var (t, q) in LineFaces.Points(solid.Outer[r], solid.Outer[(r + 1) % solid.Outer.Count]))
                        for (int end = 0; end < 2; end++)
                        {
                            // Positions are divided by the scale so the plain piece's bounds are
                            // in the same units as the faces.
                            var p = frame.Point(end, t, q) * (1 / scale);
                            box.Union(new Point3d(p.X, p.Y, p.Z));
                        }

                bare.Add((solid, new ResultReference(handle.Branch, handle.Tick, member, caseId, caseName, side, spans.Quantity)
                {
                    Part = $"{piece}",
                }, box));
                continue;
            }

            var span = pieces[solid.Segment];

            // The stations of each interval, where the faces are cut.
            var cuts = new List<List<double>>(span.Intervals);
            for (int interval = 0; interval < span.Intervals; interval++)
                cuts.Add(LineFaces.Stations(span, interval, tolerance));

            // The outer ring and the holes, each edge a face of its own.
            var rings = new List<IReadOnlyList<SectionEdge>> { solid.Outer };
            rings.AddRange(solid.Holes);

            for (int r = 0; r < rings.Count; r++)
                for (int i = 0; i < rings[r].Count; i++)
                {
                    // Named piece.ring.edge.
                    var reference = new ResultReference(handle.Branch, handle.Tick, member, caseId, caseName, side, spans.Quantity)
                    {
                        Part = $"{piece}.{r}.{i}",
                    };

                    var points = LineFaces.Points(rings[r][i], rings[r][(i + 1) % rings[r].Count]);
                    var field = new LineFaceField(reference, frame, points, solid.OffsetY, solid.OffsetZ, span, shown, spans.Magnitude, scale,
                        (solid, r, i),
                        reduce,
                        cuts);

                    // A face with no vertices is dropped altogether. It is not kept among the
                    // plain pieces.
                    if (field.Values.Length == 0) continue;
                    laid.Add(new Face(solid, r, i, field, 0, RhinoGeometry.Box(field.Positions)));
                }
        }

        return (laid, bare);
    }

    /// <summary>
    /// Results without values for the pieces drawn plain.
    /// </summary>
    static List<SurfaceResult> BareResults(Laid laid, ModelVersion handle)
    {
        var held = new List<SurfaceResult>(laid.Bare.Count);
        foreach (var (solid, reference, box) in laid.Bare)
        {
            var result = new SurfaceResult(reference)
            {
                Version = handle,
                Solid = solid,
                NoValues = true,
                Box = box,
            };

            SurfaceResults.Hold(result);
            held.Add(result);
        }

        return held;
    }
}
