/*
 * Builds two Grasshopper components that read a model version's analysis results and turn them
 * into Rhino geometry and previews. The mesh component outputs one shaded mesh per surface member
 * and the line members as polylines. When the chosen case has displacements at the mesh nodes, it
 * also outputs deformed copies of the surface meshes. The contour component colours the surface
 * members by a chosen result quantity and outputs per-member result objects together with the
 * colours and tags for Grasshopper's Legend. Both components first ask for results and wait for
 * them, then reuse cached geometry keyed by the mesh fingerprint and the document's
 * metres-per-unit scale, so a new solve rebuilds only what changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper.Components;

/// <summary>The whole mesh of a version: the surface meshes, the line members,
/// and the meshes moved by the displacements.</summary>
public sealed class MeshComponent : DrawingComponent
{
    /// <summary>
    /// Rest geometry depends only on the mesh and the unit scale, so a change of case or
    /// amplification reuses it.
    /// </summary>
    private readonly SolveCache<(ulong Mesh, double Scale), Rest> _rest = new();
    /// <summary>
    /// Deformed geometry also depends on the displacements array and the amplification, so both are
    /// part of the key.
    /// </summary>
    private readonly SolveCache<(ulong Mesh, double Scale, float[] Displacements, double Amplification), Moved> _moved = new();

    /// <summary>
    /// Sweeps both caches; the deformed cache holds one entry per displacement set and
    /// amplification seen.
    /// </summary>
    protected override void SweepCaches()
    {
        _rest.Sweep();
        _moved.Sweep();
    }

    public MeshComponent()
        : base("Analysis mesh", "Mesh", "Get the analysis mesh: a mesh per surface member, and the line members as polylines.",
               "Superstructure", Ribbon.Group("Results"))
    {
        // Draws mesh edges in the preview even when the viewport is set to hide them.
        Preview.AlwaysEdges = true;
    }

    public override Guid ComponentGuid => new("7baa652c-69b9-41c3-bb22-18f9bdab3566");
    protected override Bitmap Icon => Icons.Get("mesh");
    // Under the ribbon plot a mesh is an outcome, not a first step.
    public override GH_Exposure Exposure => GH_Exposure.senary;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddParameter(ResultsInput.CaseParam(ResultKind.Sls));
        p.AddNumberParameter("Scale", "S", "Scale of the displacements in the deformed meshes. Default: 1.",
                             GH_ParamAccess.item, 1.0);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager p)
    {
        p.AddMeshParameter("Meshes", "M", "One mesh per surface member.", GH_ParamAccess.list);
        p.AddCurveParameter("Line members", "L", "Line members as polylines of their mesh segments.", GH_ParamAccess.list);
        p.AddMeshParameter("Deformed", "D", "Surface meshes moved by the displacements times the scale.", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        // Input 0 is the model, input 1 the result case and input 2 the displacement
        // amplification.
        ModelVersion? handle = ResultsInput.Handle(this, da, 0);
        if (handle is null) return;
        // Outside the ask's closure: changing it must not ask again.
        double amplification = 1.0;
        // Stays 1.0 if input 2 has no data. The local named scale further down is the
        // metres-per-unit factor, not this value.
        da.GetData(2, ref amplification);
        // The lambda asks for the mesh of the chosen case; a null result means there is nothing to
        // show yet, so the solve ends with no outputs.
        ResultsView? results = AskAndWait(handle, da, 1, chosen => Want(handle, ResultWant.Mesh, null, null, chosen));
        if (results is null) return;

        // An empty tick means the model has never been solved, which is told apart from a solve
        // that left out the mesh.
        if (results.Tick.Length == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "No results yet.");
            return;
        }
        if (results.Mesh is not { } mesh)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "The mesh is not in yet; it comes with the next solve.");
            return;
        }

        // Metres per document unit. In a millimetre document this is 0.001, so a node at 2.5 m is
        // drawn at 2500.
        double scale = RhinoGeometry.ActiveMetresPerUnit();
        // Built once per mesh fingerprint and unit scale. Later solves with the same mesh only
        // re-read the cached meshes, lines and boxes.
        Rest rest = _rest.Get((mesh.Fingerprint, scale), () => BuildRest(mesh, scale));
        Preview.Shaded(rest.Combined, rest.MeshBox);
        Preview.Lines(rest.Segments, rest.LineBox);
        Outputs.List(da, 0, rest.Meshes);
        Outputs.List(da, 1, rest.Lines);
        // The deformed output depends on a case being selected. With no selection, output 2 stays
        // empty and no message is shown.
        ResultSelection? chosen = ResultsInput.Select(this, da, 1, results);
        if (chosen is not null) ResultsInput.Show(this, chosen, ResultKind.Sls);
        string? arraysKey = chosen is null ? null : ResultsInput.ArraysKey(chosen);
        // The displacements are used only if they were computed on this same mesh, matched by
        // fingerprint, and are not empty. Otherwise their node order could not line up with the
        // rest positions.
        if (arraysKey is not null
            && results.Arrays.TryGetValue(arraysKey, out MeshArraysView? arrays)
            && arrays.Fingerprint == mesh.Fingerprint && arrays.DisplacementsM.Length > 0)
        {
            float[] displacements = arrays.DisplacementsM;
            Moved moved = _moved.Get((mesh.Fingerprint, scale, displacements, amplification),
                                     () => BuildMoved(mesh, scale, displacements, amplification));
            Preview.Shaded(moved.Combined, moved.Box);
            Outputs.List(da, 2, moved.Meshes);
        }
        else if (arraysKey is not null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                              "The displacements at the mesh nodes are not in yet; the deformed meshes come with the next solve.");
        }
    }

    /// <summary>A shaded mesh from metres.</summary>
    private static Mesh Shaded(float[] positions, int[] faces)
    {
        // Positions are in metres. Both callers have already divided them by the unit scale before
        // calling this helper.
        Mesh shaded = RhinoGeometry.BlockMesh(positions, faces);
        shaded.Normals.ComputeNormals();
        // Computes normals before Compact so the preview shades smoothly, then trims unused
        // vertices the block mesh may carry.
        shaded.Compact();
        return shaded;
    }

    /// <summary>The rest geometry, for a mesh and its metres-to-unit scale.</summary>
    private static Rest BuildRest(MeshView mesh, double scale)
    {
        // One mesh per surface member, each with its own vertex set, in the order of
        // mesh.Surfaces.
        List<GH_Mesh> meshes = mesh.Surfaces.Select(part =>
        {
            float[] positions = MeshBlocks.Positions(mesh, part, scale);
            return new GH_Mesh(Shaded(positions, part.Faces));
        }).ToList();
        // A single joined mesh of all surfaces is used for the shaded preview, so the viewport
        // draws one mesh instead of one per member.
        MeshBlock blocks = MeshBlocks.Join(mesh.Surfaces);
        float[] combined = MeshBlocks.Positions(mesh, blocks, scale);
        float[] p = mesh.PositionsM;
        // Reads node i from the flat x, y, z array at offsets 3i to 3i+2 and converts metres to
        // document units. With scale 0.001, x = 1.2 m becomes 1200.
        Point3d Vertex(int i) => new(p[3 * i] / scale, p[3 * i + 1] / scale, p[3 * i + 2] / scale);
        List<GH_Curve> lines = new(mesh.MemberChains.Count);
        List<Line> segments = [];
        foreach (int[] chain in mesh.MemberChains)
        {
            Polyline polyline = new(chain.Length);
            foreach (int i in chain) polyline.Add(Vertex(i));
            lines.Add(new GH_Curve(new PolylineCurve(polyline)));
            // A chain of n nodes gives n − 1 preview segments. A one-node chain still yields a
            // polyline output but adds no segment.
            for (int i = 1; i < polyline.Count; i++) segments.Add(new Line(polyline[i - 1], polyline[i]));
        }
        // With no line members the box is Empty, because a bounding box of no points would not
        // describe anything to draw.
        BoundingBox lineBox = segments.Count > 0
            ? new BoundingBox(segments.SelectMany(s => new[] { s.From, s.To })) : BoundingBox.Empty;
        return new Rest
        {
            Meshes = meshes,
            Lines = lines,
            Combined = Shaded(combined, blocks.Faces),
            MeshBox = RhinoGeometry.Box(combined),
            Segments = [.. segments],
            LineBox = lineBox,
        };
    }

    /// <summary>The displaced meshes, for a mesh, its scale and the moves.</summary>
    private static Moved BuildMoved(MeshView mesh, double scale, float[] displacements, double amplification)
    {
        // Mirrors BuildRest for the surfaces only. MeshBlocks.Positions takes the nodal
        // displacements and the amplification alongside the rest positions, and line members are
        // not deformed.
        List<GH_Mesh> meshes = mesh.Surfaces.Select(part => new GH_Mesh(Shaded(
            MeshBlocks.Positions(mesh, part, scale, displacements, amplification), part.Faces))).ToList();
        MeshBlock blocks = MeshBlocks.Join(mesh.Surfaces);
        float[] combined = MeshBlocks.Positions(mesh, blocks, scale, displacements, amplification);
        return new Moved { Meshes = meshes, Combined = Shaded(combined, blocks.Faces), Box = RhinoGeometry.Box(combined) };
    }

    /// <summary>
    /// Cached rest geometry: member meshes and polylines for output, plus the joined mesh, segments
    /// and boxes for the preview.
    /// </summary>
    private sealed class Rest
    {
        public required List<GH_Mesh> Meshes;
        public required List<GH_Curve> Lines;
        public required Mesh Combined;
        public required BoundingBox MeshBox;
        public required Line[] Segments;
        public required BoundingBox LineBox;
    }
    /// <summary>
    /// Cached deformed geometry for one displacement set and amplification.
    /// </summary>
    private sealed class Moved
    {
        public required List<GH_Mesh> Meshes;
        public required Mesh Combined;
        public required BoundingBox Box;
    }
}

/// <summary>A surface result over the plot's mesh, as contours: painted on the member
/// meshes, with the colours and the unit for Grasshopper's own Legend.</summary>
public sealed class ContourComponent : DrawingComponent
{
    /// <summary>
    /// Number of legend entries handed to ColoursInput.Legend for the Legend outputs.
    /// </summary>
    private const int LegendCount = 11;

    // Per solve, bounded by the mesh and the range.
    private readonly SolveCache<(ulong Mesh, double Scale), Template> _templates = new();
    /// <summary>
    /// Keyed by the template instance, so a new mesh or scale, which makes a new template, never
    /// reuses values laid out for the old one.
    /// </summary>
    private readonly SolveCache<(Template, float[] Field), Plotted> _plotted = new();
    /// <summary>
    /// Chained the same way on the plotted instance, plus a key for the colour map. A change of
    /// palette or range recolours without reconverting the values.
    /// </summary>
    private readonly SolveCache<(Plotted, string ColourKey), Coloured> _coloured = new();

    public ContourComponent()
        : base("Contour", "Contour", "Plot a surface result as contours on the surface members.",
               "Superstructure", Ribbon.Group("Results"))
    { }

    public override Guid ComponentGuid => new("4efb7386-a0bb-49e2-8984-3e5a6f614d45");
    protected override Bitmap Icon => Icons.Get("plot_colour");
    public override GH_Exposure Exposure => GH_Exposure.quinary;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));
        p.AddParameter(ResultsInput.CaseParam("the SLS envelope for a deflection, the ULS envelope for the rest, worst magnitude"));
        p.AddParameter(ChoiceInput.Make("Quantity", "Q", "Quantity to plot",
                                        ResultQuantities.SurfaceChoice, SurfaceQuantity.Sigma1Top));
        p.AddIntervalParameter("Range", "D", "Fixed range, in the unit of the Unit output. Default: automatic.", GH_ParamAccess.item);
        // Input 3 is the range, which is optional; with no range the colour map picks its own.
        p[3]!.Optional = true;
        ColoursInput.Add(this);
        ResultsInput.AddMembers(this, "Surface members", "surface members");
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager p)
    {
        p.AddParameter(new ResultParam(), "Results", "Res",
                       "One per surface member. Bakes as a surface, with what was plotted as user text.",
                       GH_ParamAccess.list);
        p.AddColourParameter("Legend colours", "Lc",
                             "Colours for Grasshopper's Legend, highest value first.", GH_ParamAccess.list);
        p.AddTextParameter("Legend tags", "Lt",
                           "Values for Grasshopper's Legend, one per colour, with the unit.", GH_ParamAccess.list);
        p.AddTextParameter("Unit", "U", "Unit of the values: mm, rad, kN/m, kN·m/m or MPa.", GH_ParamAccess.item);
    }

    /// <summary>Contour on change: the mesh, the plotted values and the colouring
    /// are the work that repeats.</summary>
    protected override void SweepCaches()
    {
        // Sweeps all three caches in the chain.
        _templates.Sweep();
        _plotted.Sweep();
        _coloured.Sweep();
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        ModelVersion? handle = ResultsInput.Handle(this, da, 0);
        if (handle is null) return;
        // An unreadable quantity choice ends the solve; ChoiceInput.Read takes the component and
        // is passed it.
        if (ChoiceInput.Read(this, da, 2, ResultQuantities.SurfaceChoice) is not { } choice) return;
        SurfaceQuantity surface = choice;
        QuantityInfo info = ResultQuantities.Surfaces[surface];
        string quantity = info.Key;
        Interval interval = Interval.Unset;
        // A fixed range needs an interval that was given, is valid and has positive length.
        // Interval.Length is T1 − T0, so a reversed range such as (10, 0) falls back to automatic.
        bool fixedRange = da.GetData(3, ref interval) && interval.IsValid && interval.Length > 0;
        IReadOnlyList<PaletteStop>? colours = ColoursInput.Read(this, da, 4);
        List<string>? ids = ResultsInput.MemberIds(this, da, 5, handle);
        ResultsView? results = AskAndWait(handle, da, 1, chosen => Want(handle, ResultWant.SurfaceArrays, quantity, ids, chosen));
        if (results is null) return;
        ResultSelection? chosen = ResultsInput.Select(this, da, 1, results);
        // No selected case means nothing to plot. The "no results" message is shown only when the
        // model has never been solved.
        if (chosen is null)
        {
            if (results.Tick.Length == 0) AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "No results yet.");
            return;
        }
        string arraysKey = ResultsInput.ArraysKey(chosen);
        // Results with no case carry an empty case id in their references.
        string caseId = chosen.Case?.Id ?? "";

        PlotSource? source = SurfaceFields.Read(results, arraysKey, quantity, ResultUnits.Default, out PlotMissing missing);
        // The field could not be read for this case and quantity. The case is still shown, and the
        // reason is raised as a warning or a plain note as the missing info says.
        if (source is null)
        {
            ResultsInput.Show(this, chosen, info.Own);
            AddRuntimeMessage(missing.Warning ? GH_RuntimeMessageLevel.Warning : GH_RuntimeMessageLevel.Blank, missing.Why);
            return;
        }
        MeshView mesh = source.Mesh;
        ScalarField field = source.Field;
        // The kind shown can differ from the quantity's own kind when the field comes from an
        // envelope; the label and the case display both use this folded kind.
        ResultKind shown = Envelopes.FoldedOver(field.EnvelopePurpose, info.Own);
        ResultsInput.Show(this, chosen, shown);
        string purpose = Envelopes.Label(chosen, shown);
        string side = ResultsInput.Side(chosen);
        // Checked after the case is shown, so the component still reports which case it read even
        // when there is nothing to draw.
        if (mesh.Surfaces.Count == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model has no surface members.");
            return;
        }

        PlotSource plottable = source;
        IReadOnlyList<PaletteStop>? palette = colours;
        ColourMap map = SurfaceFields.Colours(
            plottable, palette,
            fixedRange ? new ValueTuple<float, float>((float)interval.T0, (float)interval.T1) : null);
        ColourAxis axis = map.Axis;

        // The rest geometry, once per mesh and scale; the shown values and the
        // colouring on the cached position order.
        double scale = RhinoGeometry.ActiveMetresPerUnit();
        Template template = _templates.Get((mesh.Fingerprint, scale), () => Lay(mesh, scale));
        ShownUnit shown0 = source.Unit;
        // Keyed by the field's values array together with the template, so values from a new solve
        // are converted again on the cached vertex order.
        Plotted plotted = _plotted.Get((template, field.Values), () => Plot(template, field.Values, shown0));
        Coloured coloured = _coloured.Get((plotted, SurfaceFields.ColourKey(map)), () => Colour(template, plotted, map));
        Preview.FalseColour(coloured.Mesh, template.Box);
        Preview.Outline(template.Outline);

        // One result per surface member, in template order, which is mesh.Surfaces order.
        List<SurfaceResultGoo> fields = new(template.Blocks.Length);
        for (int member = 0; member < template.Blocks.Length; member++)
        {
            MeshBlock block = template.Blocks[member];
            // A derived reference: what was plotted goes out with it, so a bake
            // names the expression.
            ResultReference reference = new(handle.Branch, handle.Tick, block.Owner,
                                            caseId, purpose, side, field.Key);
            SurfaceResult result = new(reference)
            {
                Version = handle,
                Field = new SurfaceField(reference, mesh, block, template.Rest[member], scale,
                                         plotted.Values[member], shown0.Unit, template.Outlines[member]),
                // This member's stretch of the cached mesh colours.
                Colours = coloured.MemberColours[member],
                Map = map,
                // A cached walk's outline: paired with the mesh, not a fresh one.
                Outline = template.MemberOutlines[member],
                Box = template.MemberBoxes[member],
            };
            // Each result is passed to SurfaceResults.Hold before it is wrapped for output.
            SurfaceResults.Hold(result);
            fields.Add(new SurfaceResultGoo(result));
        }
        Outputs.List(da, 0, fields);

        (List<System.Drawing.Color> stops, List<string> tags) = ColoursInput.Legend(
            map, LegendCount, axis == ColourAxis.Utilisation ? "" : shown0.Unit);
        Outputs.List(da, 1, stops.Select(c => new GH_Colour(c)));
        Outputs.List(da, 2, tags.Select(t => new GH_String(t)));
        da.SetData(3, shown0.Unit);
    }

    /// <summary>The rest geometry: the member meshes by the document's scale,
    /// and everything a solve should not rebuild.</summary>
    private static Template Lay(MeshView mesh, double scale)
    {
        // Copies mesh.Surfaces into an array, so per-member indices used by the cache entries stay
        // stable.
        MeshBlock[] blocks = [.. mesh.Surfaces];
        float[][] rest = [.. blocks.Select(b => MeshBlocks.Positions(mesh, b, scale))];
        // Each boundary is a flat list of vertex index pairs, local to its member, two entries per
        // edge.
        int[][] outlines = [.. blocks.Select(MeshBlocks.Boundary)];
        int[] offsets = new int[blocks.Length];
        // Start of each member in the joined vertex order, as a running sum of vertex counts.
        // Counts 4, 6 and 5 give offsets 0, 4 and 10.
        for (int i = 1; i < blocks.Length; i++) offsets[i] = offsets[i - 1] + blocks[i - 1].VertexCount;
        MeshBlock joined = MeshBlocks.Join(blocks);
        // The joined positions are the member positions laid end to end. They are paired with
        // joined.Faces for the preview, so Join's vertex order must match this concatenation.
        float[] positions = [.. rest.SelectMany(r => r)];
        Line[][] memberOutlines = new Line[blocks.Length][];
        for (int member = 0; member < blocks.Length; member++)
        {
            float[] block = rest[member];
            int[] outline = outlines[member];
            Line[] lines = new Line[outline.Length / 2];
            for (int edge = 0; edge < lines.Length; edge++)
            {
                // Local vertex index times three gives the x offset into this member's flat
                // position array; an edge (2, 5) reads offsets 6 and 15.
                int from = 3 * outline[2 * edge], to = 3 * outline[2 * edge + 1];
                lines[edge] = new Line(block[from], block[from + 1], block[from + 2],
                                       block[to], block[to + 1], block[to + 2]);
            }
            memberOutlines[member] = lines;
        }
        return new Template
        {
            Blocks = blocks,
            Rest = rest,
            Outlines = outlines,
            MemberOutlines = memberOutlines,
            MemberBoxes = [.. rest.Select(RhinoGeometry.Box)],
            Offsets = offsets,
            Positions = positions,
            Faces = joined.Faces,
            Box = RhinoGeometry.Box(positions),
            Outline = [.. memberOutlines.SelectMany(l => l)],
        };
    }

    /// <summary>The values shown in the view's unit, and joined.</summary>
    private static Plotted Plot(Template template, float[] field, ShownUnit shown)
    {
        // Each member's values are picked from the whole field and converted to the shown unit.
        // Colour slices them by VertexCount, so each slice must have one value per member vertex.
        float[][] values = [.. template.Blocks.Select(block => ResultUnits.Show(MeshBlocks.Values(block, field), shown))];
        // Concatenated in member order, so value k lines up with vertex k of Template.Positions.
        return new Plotted { Values = values, Joined = [.. values.SelectMany(v => v)] };
    }

    /// <summary>The mesh coloured, and cut per member.</summary>
    private static Coloured Colour(Template template, Plotted plotted, ColourMap map)
    {
        // One packed colour per joined vertex, computed once for the whole mesh rather than per
        // member.
        int[] colours = MeshBlocks.RhinoColours(map, plotted.Joined);
        int[][] members = new int[template.Blocks.Length][];
        for (int member = 0; member < members.Length; member++)
            members[member] = colours.AsSpan(template.Offsets[member], template.Blocks[member].VertexCount).ToArray();
        return new Coloured { MemberColours = members, Mesh = RhinoGeometry.BlockMesh(template.Positions, template.Faces, colours) };
    }

    /// <summary>
    /// Geometry that depends only on the mesh and unit scale: per-member rest positions, outlines
    /// and boxes, plus the joined positions, faces, box and outline for the preview.
    /// </summary>
    private sealed class Template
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
    /// <summary>
    /// Converted values per member, and the same values joined in Template.Positions order.
    /// </summary>
    private sealed class Plotted
    {
        public required float[][] Values;
        public required float[] Joined;
    }
    /// <summary>
    /// Colours per member for the result objects, and the false-colour preview mesh built from the
    /// joined colours.
    /// </summary>
    private sealed class Coloured
    {
        public required int[][] MemberColours;
        public required Mesh Mesh;
    }
}
