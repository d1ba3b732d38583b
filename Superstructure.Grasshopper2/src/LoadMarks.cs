using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Doc;
using Grasshopper2.Types.Colour;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Spike;

namespace Superstructure.Grasshopper2;

/// <summary>The glyphs the loads laid on one element's carrier draw as, for the component that
/// places them.</summary>
internal static class LoadMarks
{
    /// <summary>The glyphs the loads studied at <paramref name="only"/> lay on a member's carrier at
    /// <paramref name="item"/> (or every load when <paramref name="only"/> is <c>null</c>). On a curve:
    /// line and member point loads placed on the member, surface line loads on the curve. On a point:
    /// point loads and settlements at that point. On a surface: surface loads on its sheet. Area loads
    /// go on the polygon a curve or surface bounds.</summary>
    public static List<MarkOn> Of(object item, MetaData meta, double metresPerUnit, double toleranceM,
        string? only = null)
    {
        var marks = new List<MarkOn>();
        void Mark(object? load)
        {
            // Loads that could not be placed come in as null and add no marks.
            if (load is null) return;
            foreach (var glyph in LoadMark.Of(load, metresPerUnit)) marks.Add(new MarkOn(glyph, meta));
        }

        var kind = MemberLoads.CarriedBy(item, meta, out var loads);
        // An item that carries no loads, or none of a known kind, gives an empty list, never null.
        if (kind is LoadedKind.None || loads is null)
            return marks;
        // A null filter keeps every load; otherwise only loads whose key matches exactly.
        var studied = loads.Items.Where(l => only is null || MemberLoads.KeyOf(l) == only).ToList();

        switch (kind)
        {
            case LoadedKind.Curve:
                // The curve the member was built on, as the components place things on it: line and
                // point loads need the member as one Superstructure line to place them.
                var curve = MemberValues.AsCurve(item).DuplicateCurve();
                // Without a member to place on, line and member point loads are skipped, but
                // surface line and area loads are still marked.
                var member = MemberValues.OfCurve(curve, meta, metresPerUnit, toleranceM, out _, out _);
                if (member is not null)
                {
                    var placing = new LoadPlacing(member, meta, metresPerUnit, toleranceM);
                    foreach (var load in studied.OfType<LineLoadSpec>()) Mark(placing.Of(load) is { } l ? l with { Member = member } : null);
                    foreach (var load in studied.OfType<MemberPointLoadSpec>()) Mark(placing.Of(load) is { } m ? m with { Member = member } : null);
                }
                foreach (var load in studied.OfType<SurfaceLineLoadSpec>())
                    Mark(MemberLoads.OnCurve(load, MemberValues.AsCurve(item).DuplicateCurve(), meta, metresPerUnit, toleranceM));
                Area();
                break;

            case LoadedKind.Point:
                // Point loads and settlements take the carrier's point in metres, replacing
                // whatever point they held.
                var point = Superstructure.Rhino.RhinoGeometry.ToMetres((global::Rhino.Geometry.Point3d)ModelEntity.Plain(item), metresPerUnit);
                foreach (var load in studied.OfType<PointLoadSpec>()) Mark(load with { Point = point });
                foreach (var load in studied.OfType<SettlementSpec>()) Mark(load with { Point = point });
                break;

            case LoadedKind.Surface:
                // A surface bounds an area polygon too, so its area loads are marked before its
                // own surface loads.
                Area();
                // A surface's own loads work over its whole sheet.
                var onSurface = studied.OfType<SurfaceLoadSpec>().ToList();
                if (onSurface.Count > 0)
                {
                    // The surface is only built when there is a surface load to place on it.
                    var surface = SurfaceMembers.Of(item, meta, metresPerUnit, toleranceM, out _, out _);
                    if (surface is not null)
                        foreach (var load in onSurface) Mark(load with { Surface = surface });
                }
                break;
        }

        return marks;

        void Area()
        {
            // And its area loads, spread over the polygon the item bounds; nothing when it bounds none.
            var areas = studied.OfType<AreaLoadSpec>().ToList();
            if (areas.Count == 0) return;
            var polygon = SurfaceMembers.AreaPolygon(item, metresPerUnit, toleranceM);
            // Items that bound no polygon skip area loads without marking anything.
            if (polygon is null) return;
            foreach (var load in areas) Mark(load with { Polygon = polygon });
        }
    }
}

/// <summary>The loads' glyphs as they sit on a member's carrier, put where a view shows them.</summary>
internal static class LoadDrawing
{
    /// <summary>The most marks passed on to be drawn at once; above it, an evenly spaced share of them
    /// is drawn.</summary>
    private const double MarkCap = 800;

    /// <summary>Notes the marks to draw in <paramref name="into"/>, with the held stretch grown from
    /// <paramref name="held"/> so it does not leap as marks come and go. Returns the note, or
    /// <c>null</c> when there are no marks.</summary>
    public static LoadsToDraw? Note(FleetingCustomData into, List<MarkOn> marks, double metresPerUnit,
        ref double held)
    {
        // No marks leaves the held stretch untouched and notes nothing.
        if (marks.Count == 0) return null;
        // The held stretch is grown from its last value instead of taken fresh, so glyph sizes do
        // not leap between solutions as marks come and go. The fit works in model units and is
        // turned back to metres.
        held = LoadMark.Hold(held, LoadMark.Fit(Glyphs(marks), 1 / metresPerUnit) * metresPerUnit);
        var noted = new LoadsToDraw(marks, metresPerUnit, held);
        into.Add(noted);
        return noted;
    }

    /// <summary>Adds an already made note to a solution's custom data.</summary>
    public static void Note(IDataAccess access, LoadsToDraw noted) => access.CustomData.Add(noted);

    /// <summary>The glyphs behind a set of marks, in order.</summary>
    private static List<LoadGlyph> Glyphs(IEnumerable<MarkOn> marks) => [.. marks.Select(m => m.Glyph)];

    /// <summary>Draws each mark where it sits: its strokes as lines in the structure line colour, and
    /// a translucent, edgeless sheet where the glyph spreads one out.</summary>
    public static void Show(SolutionData result, DisplayBag bag, Document? doc, CancellationToken token)
    {
        // The marks may arrive in several noted sets.
        var sets = result.CustomData.BagContents.OfType<LoadsToDraw>().ToList();
        int total = sets.Sum(s => s.Marks.Count);
        if (total == 0 || token.IsCancellationRequested) return;
        // Every set is drawn in the first set's units; each mark's scale below is its set's metres
        // per load over this, so sets stay in proportion to each other.
        double metresPerUnit = sets[0].MetresPerUnit;

        // At most about MarkCap marks are passed on, every stride-th one, each with its set's pull
        // relative to the first set's size.
        int stride = (int)((total + MarkCap - 1) / MarkCap);
        var glyphs = new List<(MarkOn Mark, double Scale)>();
        int seen = 0;
        foreach (var set in sets)
            foreach (var mark in set.Marks)
                if (seen++ % stride == 0) glyphs.Add((mark, set.MetresPerLoad / metresPerUnit));

        // One size basis for every drawn glyph, taken from the longest of the marks actually
        // passed on, so thinned-out marks do not change it.
        var glyphSizes = MarkSizes.Of(LoadMark.Longest(Glyphs(glyphs.Select(g => g.Mark)), 1 / metresPerUnit));

        // The look of a mark's parts, met onto the meta the marks are placed with.
        var look = new MarkLook(doc);
        var lines = new List<Pear<global::Rhino.Geometry.Line>>();
        var segments = new List<(Vec3d, Vec3d)>();
        foreach (var (mark, scale) in glyphs)
        {
            // Checked per mark so a long draw stops promptly; whatever was gathered is dropped,
            // and no curves are added.
            if (token.IsCancellationRequested) return; // once one is asked to stop, be done
            // One list is reused for every mark's strokes, so it must be cleared before each one.
            segments.Clear();
            LoadMark.Strokes(segments, mark.Glyph, scale, glyphSizes, LoadZoom.Far);
            var on = look.Lines(mark.On);

            foreach (var (from, to) in segments)
                lines.Add(Pear<global::Rhino.Geometry.Line>.Create(new global::Rhino.Geometry.Line(Point(from), Point(to)), on));

            if (LoadMark.Sheet(mark.Glyph) is { } sheet)
            {
                var (corners, triangles, normal) = sheet;
                // The sheet is shifted by the same offset as the glyph's first value, so it sits
                // with the strokes drawn at this scale.
                var back = LoadMark.Back(mark.Glyph.Value[0], scale, glyphSizes);
                var vertices = new float[corners.Length * 3];
                var normals = new float[vertices.Length];
                for (int v = 0; v < corners.Length; v++)
                {
                    var corner = corners[v] + back;
                    (vertices[3 * v], vertices[3 * v + 1], vertices[3 * v + 2]) = ((float)corner.X, (float)corner.Y, (float)corner.Z);
                    (normals[3 * v], normals[3 * v + 1], normals[3 * v + 2]) = ((float)normal.X, (float)normal.Y, (float)normal.Z);
                }

                // Each triangle as a quad with its last corner doubled.
                var faces = new int[triangles.Length / 3 * 4];
                for (int t = 0; t + 2 < triangles.Length; t += 3)
                {
                    int q = t / 3 * 4;
                    (faces[q], faces[q + 1], faces[q + 2], faces[q + 3]) = (triangles[t], triangles[t + 1], triangles[t + 2], triangles[t + 2]);
                }

                bag.AddMesh(Pear<global::Rhino.Geometry.Mesh>.Create(
                    Superstructure.Rhino.RhinoGeometry.BlockMesh(vertices, faces, null, normals),
                    look.Sheet(mark.On)));
            }
        }

        // All the lines go to the bag in one call rather than one apiece.
        if (lines.Count > 0) bag.AddCurves(lines);
    }

    private static global::Rhino.Geometry.Point3d Point(Vec3d p) => new(p.X, p.Y, p.Z);

    /// <summary>What the parts of a load mark are drawn with: the document's standard curve colour
    /// (gray when there is none) on the lines at a stroke of one, and the same colour translucent on
    /// the sheets with no edges drawn. Each is merged onto a mark's own meta, once per meta.</summary>
    private sealed class MarkLook
    {
        public MarkLook(Document? doc)
        {
            // The standard curve colour, or gray when the document has none.
            Eto.Drawing.Color colour = doc?.Display.Guises?.Standard.Curves.Colour ?? Eto.Drawing.Colors.Gray;
            _lines = MetaData.Empty
                .Add(StandardNames.Display.Colour, Colour.FromRgb(colour.R, colour.G, colour.B, 1f))
                .Add(StandardNames.Display.Stroke, 1d);
            _sheet = MetaData.Empty
                .Add(StandardNames.Display.Diffuse, Colour.FromRgb(colour.R, colour.G, colour.B, 0.12f))
                .Add(StandardNames.Display.WeldedThickness, 0d)
                .Add(StandardNames.Display.NakedThickness, 0d);
        }

        public MetaData Lines(MetaData on) => Of(on).Lines;
        public MetaData Sheet(MetaData on) => Of(on).Sheet;

        private (MetaData Lines, MetaData Sheet) Of(MetaData on)
        {
            // Looks are cached by the meta's reference, not its contents, so marks sharing one
            // meta instance reuse one merged pair, and equal but distinct metas are each merged
            // once.
            if (_made.TryGetValue(on, out var made)) return made;
            // The sheet's base drops the mark's own colour so the translucent diffuse colour set
            // below is not overridden by it; the lines keep the whole meta.
            var base_ = on.Get<Colour>(StandardNames.Display.Colour, out var own) ? on.Remove(OnlyColour) : on;
            made = (on.Merge(_lines, MergeBehaviour.Greedy),
                (base_ ?? MetaData.Empty).Merge(_sheet, MergeBehaviour.Greedy));
            _made[on] = made;
            return made;
        }

        private readonly MetaData _lines, _sheet;
        private readonly Dictionary<MetaData, (MetaData, MetaData)> _made
            = new(ReferenceEqualityComparer.Instance);
        private static readonly MetaName[] OnlyColour = [StandardNames.Display.Colour];
    }
}
