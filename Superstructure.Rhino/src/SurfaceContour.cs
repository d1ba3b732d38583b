namespace Superstructure.Rhino;

using global::Rhino.Geometry;
using Superstructure.Contracts;

// Contour plots of a quantity over a model's surface members. The mesh layout, the plotted values and the colours are cached separately,
// so a change of colour map recolours the cached values and a change of values reuses the cached layout.
public sealed class SurfaceContour
{
    /// <summary>
    /// The layout depends only on the mesh fingerprint and the scale, so it is reused across
    /// quantities, cases and colour maps.
    /// </summary>
    readonly SolveCache<(ulong, double), Template> _templates = new();
    /// <summary>
    /// Keyed by the layout instance, so values are only reused against the exact layout they were
    /// cut from.
    /// </summary>
    readonly SolveCache<(Template, float[], ShownUnit), Plotted> _plotted = new();
    /// <summary>
    /// The colour key of the map stands in for the map, so two maps with the same key share
    /// colours.
    /// </summary>
    readonly SolveCache<(Plotted, string), Coloured> _coloured = new();

    // Sweeps the three caches.
    public void Sweep()
    {
        _templates.Sweep();
        _plotted.Sweep();
        _coloured.Sweep();
    }

    // Asks for the surface results of one quantity of the model `id` is among, for the chosen case.
    public static void Ask(ResultAsker asker, ModelVersion handle, Guid id, string quantity, IReadOnlyList<string> ids, ResultCaseAsk chosen)
    {
        asker.Want(handle, id, ResultWant.SurfaceArrays, quantity, ids, chosen);
    }

    // The plot of one quantity over the model's surface members. Where the field cannot be read, or the model has no surface members,
    // the reason is added to `notes` and there is no plot. The label is the envelope the quantity was folded over.
    public ContourPlot? Plot(ModelVersion handle, ResultsView results, ResultSelection chosen, QuantityInfo info, IReadOnlyList<PaletteStop> gradient, (float Low, float High)? range, double scale, ResultUnits units, List<ResultNote> notes, out string label)
    {
        string key = info.Key;
        string arraysKey = ResultCaseInput.ArraysKey(chosen);
        string caseId = chosen.Case?.Id ?? "";
        PlotSource? source = SurfaceFields.Read(results, arraysKey, key, units, out PlotMissing missing);
        if (source is null)
        {
            label = Envelopes.Label(chosen, info.Own);
            // The fold note is still added when nothing is plotted, so the reader learns which
            // envelope was asked for.
            if (ResultCaseInput.FoldNote(chosen, info.Own) is { } omitted) { notes.Add(omitted); }
            notes.Add(new ResultNote(missing.Warning ? ResultNoteLevel.Warning : ResultNoteLevel.Remark, "Not plotted", missing.Why));

            return null;
        }

        MeshView mesh = source.Mesh;
        ScalarField field = source.Field;

        // The label and the fold note follow the envelope the field was actually folded over.
        ResultKind foldedOver = Envelopes.FoldedOver(field.EnvelopePurpose, info.Own);
        label = Envelopes.Label(chosen, foldedOver);
        if (ResultCaseInput.FoldNote(chosen, foldedOver) is { } @folded) { notes.Add(@folded); }

        string side = ResultCaseInput.Side(chosen);
        // Checked after the label is set, because the out label must be assigned on every return
        // path.
        if (mesh.Surfaces.Count == 0)
        {
            notes.Add(ResultNote.Warning("Nothing to plot", "The model has no surface members."));

            return null;
        }

        ColourMap map = SurfaceFields.Colours(source, gradient, range);

        // Sharing a layout between plots keeps member order, offsets and joined faces consistent
        // with the cached values and colours built from it.
        Template template = _templates.Get((mesh.Fingerprint, scale), () => Lay(mesh, scale));

        ShownUnit shown = source.Unit;

        Plotted plotted = _plotted.Get((template, field.Values, shown), () => Plot(template, field.Values, shown));
        Coloured coloured = _coloured.Get((plotted, SurfaceFields.ColourKey(map)), () => Colour(template, plotted, map));

        // One result per surface member, each held so a later query can look it up by its reference.
        List<SurfaceResult> surfaces = new(template.Blocks.Length);
        // Every per-member array in the template, plotted values and colours is indexed in the
        // same member order, so m picks matching entries across all three.
        for (int m = 0; m < template.Blocks.Length; m++)
        {
            MeshBlock block = template.Blocks[m];
            ResultReference anchor = new(handle.Branch, handle.Tick, block.Owner, caseId, label, side, field.Key);
            SurfaceResult @this = new(anchor)
            {
                Version = handle,
                Field = new SurfaceField(anchor, mesh, block, template.Rest[m], scale, plotted.Values[m], shown.Unit, template.Outlines[m]),
                Colours = coloured.MemberColours[m],
                Kept = coloured.Members[m],
                Map = map,
                Outline = template.MemberOutlines[m],
                Box = template.MemberBoxes[m],
            };

            // Held before returning so a later lookup by reference finds it even if the plot
            // itself is dropped.
            SurfaceResults.Hold(@this);
            surfaces.Add(@this);
        }

        // Copied to a local so the outline delegate captures only the line array, not the whole
        // template.
        Line[] outline = template.Outline;

        return new ContourPlot(surfaces, new ContourColours(map, shown.Unit, coloured.Joined, template.Box, () => outline));
    }

    // The layout of the model's surface members at `scale`: each member's positions and boundary, and the joined positions and faces.
    static Template Lay(MeshView mesh, double scale)
    {
        MeshBlock[] surfaces = [.. mesh.Surfaces];
        float[][] rest = [.. surfaces.Select(block => Contracts.MeshBlocks.Positions(mesh, block, scale))];
        int[][] outlines = [.. surfaces.Select(MeshBlocks.Boundary)];

        // Each member's first vertex in the joined run.
        int[] offsets = new int[surfaces.Length];
        // Offsets are a running sum of vertex counts, e.g. counts 4, 6, 3 give offsets 0, 4, 10;
        // the first stays 0.
        for (int m = 1; m < surfaces.Length; m++) { offsets[m] = offsets[m - 1] + surfaces[m - 1].VertexCount; }
        MeshBlock joined = MeshBlocks.Join(surfaces);
        // The joined positions must follow the same member order as the join, or faces would index
        // the wrong vertices.
        float[] positions = [.. rest.SelectMany(@this => @this)];

        Line[][] memberOutlines = new Line[surfaces.Length][];
        for (int m = 0; m < surfaces.Length; m++) { memberOutlines[m] = RhinoGeometry.Lines(rest[m], outlines[m]); }

        return new()
        {
            Blocks = surfaces,
            Rest = rest,
            Outlines = outlines,
            MemberOutlines = memberOutlines,
            MemberBoxes = [.. rest.Select(RhinoGeometry.Box)],
            Offsets = offsets,
            Positions = positions,
            Faces = joined.Faces,
            Box = RhinoGeometry.Box(positions),
            Outline = [.. memberOutlines.SelectMany(@this => @this)],
        };
    }

    // The field's values at each member's vertices, in the shown unit, per member and joined in the same order.
    static Plotted Plot(Template template, float[] field, ShownUnit shown)
    {
        // Values are converted to the shown unit per member before joining, so both views hold the
        // same numbers.
        float[][] values = [.. template.Blocks.Select(block => ResultUnits.Show(Contracts.MeshBlocks.Values(block, field), shown))];
        return new()
        {
            Values = values,
            Joined = [.. values.SelectMany(@this => @this)],
        };
    }

    /// <summary>
    /// The colours of one plot under one colour map, per member and joined.
    /// </summary>
    static Coloured Colour(Template template, Plotted plotted, ColourMap map)
    {
        // The colours per vertex, once over the joined values, then cut per member by its offset.
        int[] colours = Contracts.MeshBlocks.RhinoColours(map, plotted.Joined);
        int[][] members = new int[template.Blocks.Length][];
        // Each slice is copied, so a member's colours stay apart from the joined array and the
        // other members.
        for (int m = 0; m < members.Length; m++) { members[m] = colours.AsSpan(template.Offsets[m], template.Blocks[m].VertexCount).ToArray(); }

        return new()
        {
            MemberColours = members,
            Joined = new(() => RhinoGeometry.BlockMesh(template.Positions, template.Faces, colours, null)),
            Members = [.. template.Blocks.Select((block, m) => new Lazy<Mesh>(() => RhinoGeometry.BlockMesh(template.Rest[m], block.Faces, members[m], null)))],
        };
    }

    // The layout of one mesh at one scale: per member its block, positions, boundary, outline lines and box, and its offset in the
    // joined run; then the joined positions, faces, box and outline.
    sealed class Template
    {
        public required MeshBlock[] Blocks;
        public required float[][] Rest;
        public required int[][] Outlines;
        public required Line[][] MemberOutlines;
        public required BoundingBox[] MemberBoxes;
        public required int[] Offsets;
        public required float[] Positions;
        public required int[] Faces;
        public required BoundingBox Box;
        public required Line[] Outline;
    }

    // The plotted values per member, and joined in the same order as the joined surface.
    sealed class Plotted
    {
        public required float[][] Values;
        public required float[] Joined;
    }

    // The colours per member, the joined coloured mesh, and one coloured mesh per member, the meshes built when first asked.
    sealed class Coloured
    {
        public required int[][] MemberColours;
        public required Lazy<Mesh> Joined;
        public required Lazy<Mesh>[] Members;
    }
}
