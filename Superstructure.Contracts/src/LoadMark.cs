using System;
using System.Collections.Generic;
using System.Linq;

namespace Superstructure.Contracts;

/// <summary>How loads are drawn: their glyphs, the strokes of their marks and where their labels stand.</summary>
public static class LoadMark
{
    /// <summary>The least length of an arrow's tail, in pixels.</summary>
    public const double FloorPx = 18.0;

    /// <summary>The length of an arrowhead's barbs, in pixels.</summary>
    public const double HeadPx = 9.0;

    /// <summary>How far a barb spreads from the shaft, as a share of its length.</summary>
    public const double HeadWidth = 0.6;

    /// <summary>The distance between two arrows in one run, in pixels.</summary>
    public const double SpacingPx = 40.0;

    /// <summary>The length of the longest arrow, as a share of the largest model extent.</summary>
    public const double Fraction = 0.06;

    /// <summary>The fewest arrows a run draws.</summary>
    public const int FewestArrows = 2;

    /// <summary>The most arrows one run draws.</summary>
    public const int MostArrows = 9;

    /// <summary>The segments a line-load span divides into here.</summary>
    public const int SpanLines = 4;

    /// <summary>The barbs of an arrowhead, as a share of the arrow's length.</summary>
    public const double HeadOfLongest = 0.15;

    /// <summary>The part of the arrow that sits under its load, as a share of the longest.</summary>
    public const double FloorOfLongest = 0.3;

    /// <summary>The distance between two arrows in one run, as a share of the longest.</summary>
    public const double SpacingOfLongest = 2.0 / 3.0;

    /// <summary>The length of the strokes that close an arrow's back, as a share of the longest.</summary>
    public const double OutlineOfLongest = 0.08333333333333333;

    /// <summary>The turn one moment load runs through, in turns.</summary>
    public const double ArcTurn = 0.65;

    /// <summary>The straight strokes that run a moment load's circle.</summary>
    public const int ArcStrokes = 12;

    /// <summary>How see-through a surface-load fill keeps the model behind it.</summary>
    public const double SheetOpacity = 0.12f;

    public const int Most = 800;

    /// <summary>The zoom a tip needs before zooming in steps from the middle mark up to the close-up.</summary>
    public const double NearFromPx = 96.0;

    /// <summary>The zoom at which zooming out steps from the close-up down to the middle mark.</summary>
    public const double NearUntilPx = 80.0;

    /// <summary>The zoom at which zooming out steps from the middle mark down to the long mark.</summary>
    public const double FarFromPx = 24.0;

    /// <summary>The zoom a tip needs before zooming in steps from the long mark up to the middle mark.</summary>
    public const double FarUntilPx = 32.0;

    /// <summary>The floor of the outline that stands in for an arrow at the foot of the diagram.</summary>
    public const double OutlinePx = 5.0;

    /// <summary>How many times larger or smaller than the fitted scale a held scale may be and still be kept.</summary>
    public const double HoldBand = 3.0;

    /// <summary>The detail one zoom asks for: in close it walks up to the near set, far out falls to the far set,
    /// and between the two the middle mark stays until the zoom leaves it.</summary>
    public static LoadZoom Zoom(double largestPx, LoadZoom was)
    {
        // The two bands overlap so that the detail does not flicker at a boundary. Going up to
        // Near needs 96 px, but once Near it holds down to 80. Going down to Far happens below 24
        // px, but once Far it holds until 32. For example, 90 px stays Near if it was Near and
        // stays Middle if it was Middle.
        if (largestPx >= (was == LoadZoom.Near ? NearUntilPx : NearFromPx)) return LoadZoom.Near;
        // 28 px gives Far when the previous detail was Far, and Middle when it was Middle or Near.
        return largestPx < (was == LoadZoom.Far ? FarUntilPx : FarFromPx) ? LoadZoom.Far : LoadZoom.Middle;
    }

    /// <summary>The marks one load stands on. Glyphs are in lengths; the callers put them in their own unit.</summary>
    public static List<LoadGlyph> Of(object load, double metresPerUnit)
    {
        var glyphs = new List<LoadGlyph>();
        // Positions are divided by metresPerUnit, so callers must pass a positive value. Drawing
        // passes 1, which keeps glyph positions in metres.
        Vec3d Scale(Vec3d metres) => metres * (1.0 / metresPerUnit);
        void Take(LoadShape shape, IReadOnlyList<Vec3d> at, IReadOnlyList<Vec3d> value, LoadQuantity quantity,
            Vec3d? span = null)
        {
            // A load whose every value is zero adds no glyph, so an all-zero load draws nothing
            // and labels nothing.
            if (value.Any(v => v.Length > 0)) glyphs.Add(new LoadGlyph(shape, at, value, quantity) { Span = span });
        }
        switch (load)
        {
            case PointLoadSpec { Point: { } point } p:
                // Forces and moments are scaled by 0.001 here, and settlements by 1000 below.
                // InUnits undoes exactly these factors, so the two places must change together.
                Take(LoadShape.Point, new[] { Scale(point) }, new[] { p.Force * 0.001 }, LoadQuantity.Force);
                // One point load can give two glyphs, a force and a moment, each dropped
                // separately when it is zero.
                Take(LoadShape.Point, new[] { Scale(point) }, new[] { p.Moment * 0.001 }, LoadQuantity.Moment);
                break;
            case SettlementSpec { Point: { } p } s:
                Take(LoadShape.Point, new[] { Scale(p) }, new[] { s.DisplacementM * 1000 }, LoadQuantity.Movement);
                break;
            case MemberPointLoadSpec { Member: { } m } pt:
            {
                var rows = LineGeometry.Rows(m);
                // A member with no rows gives no glyph.
                if (rows.Count == 0) break;
                var (row, at) = LoadSplit.Locate(pt.Position, Fractions(m));
                var (x, y, z) = Axes(rows[row]);
                // The offset is taken in the row's own axes, so it turns with the member.
                var place = new[] { Scale(rows[row].A + (rows[row].B - rows[row].A) * at + x * pt.OffsetM.X
                                          + y * pt.OffsetM.Y + z * pt.OffsetM.Z) };
                Take(LoadShape.Point, place, new[] { pt.Force * 0.001 }, LoadQuantity.Force);
                Take(LoadShape.Point, place, new[] { pt.Moment * 0.001 }, LoadQuantity.Moment);
                break;
            }
            case LineLoadSpec { Member: { } m } l:
            {
                var rows = LineGeometry.Rows(m);
                foreach (var piece in LoadSplit.Pieces(l, Fractions(m)))
                {
                    var row = rows[piece.Row];
                    var (x, y, z) = Axes(row);
                    // Only the Y and Z offsets move a line load. The span ends stay at the piece's
                    // start and end fractions along the row.
                    var d = y * l.OffsetM.Y + z * l.OffsetM.Z;
                    var place = new[]
                    {
                        Scale(row.A + (row.B - row.A) * piece.Start + d),
                        Scale(row.A + (row.B - row.A) * piece.End + d),
                    };
                    // With local axes the value's components run along the member's X, Y and Z;
                    // otherwise they stay global.
                    Vec3d Along(Vec3d v) => (l.Axes == LoadAxes.Local
                        ? x * v.X + y * v.Y + z * v.Z : v) * 0.001;
                    Take(LoadShape.Line, place,
                        new[] { Along(piece.Force), Along(piece.ForceEnd) }, LoadQuantity.Force);
                    Take(LoadShape.Line, place,
                        new[] { Along(piece.Moment), Along(piece.MomentEnd) }, LoadQuantity.Moment);
                }
                break;
            }
            case SurfaceLineLoadSpec { Polyline: { Count: >= 2 } polyline } s:
            {
                // The load runs along the polyline in one direction, its size graded by the distance walked.
                var forceEnd = s.ForceEnd ?? s.Force;
                // The direction comes from the start force, or from the end force when the start
                // is zero.
                var along = s.Force.Length > 1e-12 ? s.Force.Unit
                          : forceEnd.Length > 1e-12 ? forceEnd.Unit : Vec3d.Zero;
                // The flag is true when the two forces do not line up. Then the end size is the
                // end force's full length; otherwise it is its signed projection. Force (0,0,-2)
                // with ForceEnd (0,0,4) gives along (0,0,-1), start 2 and end -4, so the grading
                // crosses zero a third of the way along.
                var parallel = s.Force.Cross(forceEnd).Length > 1e-9 * s.Force.Length * forceEnd.Length;
                var start = s.Force.Dot(along);
                var end = parallel ? forceEnd.Length : forceEnd.Dot(along);
                var length = 0.0;
                for (var i = 0; i + 1 < polyline.Count; i++) length += polyline[i].DistanceTo(polyline[i + 1]);
                var met = 0.0;
                for (var i = 0; i + 1 < polyline.Count; i++)
                {
                    var here = polyline[i].DistanceTo(polyline[i + 1]);
                    // These are fractions of the whole walked length. Segments of 3 and 1 give
                    // 0..0.75 and 0.75..1.
                    var from = length > 0 ? met / length : 0;
                    var to = length > 0 ? (met + here) / length : 1;
                    // The walked length advances before a zero-length segment is skipped, so later
                    // fractions stay right.
                    met += here;
                    if (here <= 0) continue;
                    Take(LoadShape.Line, new[] { Scale(polyline[i]), Scale(polyline[i + 1]) },
                        new[]
                        {
                            along * ((start + (end - start) * from) * 0.001),
                            along * ((start + (end - start) * to) * 0.001),
                        }, LoadQuantity.Force);
                }
                break;
            }
            case AreaLoadSpec { Polygon: { Count: >= 3 } polygon } a:
                // Only a one-way area keeps its span direction; every other span gets null, and no
                // span lines are drawn.
                Take(LoadShape.Area, polygon.Select(Scale).ToList(), new[] { a.Direction.Unit * (a.Pressure * 0.001) },
                    LoadQuantity.Force,
                    a.Span != AreaSpan.OneWay ? (Vec3d?)null : a.SpanDirection);
                break;
            case SurfaceLoadSpec { Surface: { Vertices: { Count: >= 3 } v } } s:
            {
                var normal = MemberTypes.Normal(v);
                // The polygon is lifted along its normal by the offset, and the pressure pushes
                // against that normal.
                Take(LoadShape.Area, v.Select(p => Scale(p + normal * s.OffsetM)).ToList(), new[] { normal * -(s.Pressure * 0.001) },
                    LoadQuantity.Force);
                break;
            }
        }
        return glyphs;
    }

    static List<(double Start, double End)> Fractions(MemberSpec m)
        => LineGeometry.RowFractions(m).Select(f => (f.A, f.B)).ToList();

    /// <summary>A member's own axis, the perpendicular its local Z makes with it, and its local Z.</summary>
    static (Vec3d X, Vec3d Y, Vec3d Z) Axes(MemberRow row)
    {
        var x = (row.B - row.A).Unit;
        var z = row.LocalZ.Unit;
        return (x, z.Cross(x), z);
    }

    /// <summary>The scale held from before while it stays within <see cref="HoldBand"/> of the fitted one either
    /// way; otherwise the fitted one.</summary>
    public static double Hold(double held, double fit)
        => fit > 0 && (held <= 0 || held > HoldBand * fit || fit > HoldBand * held) ? fit : held;

    /// <summary>The extent a diagram is fitted to: the diagonal of the box around every load of it and the model.
    /// <paramref name="most"/> is the largest force.</summary>
    static double Extent(IReadOnlyList<LoadGlyph> glyphs, double oneMetre, IEnumerable<Vec3d>? model, out double most)
    {
        most = 0;
        var lo = new Vec3d(double.MaxValue, double.MaxValue, double.MaxValue);
        var hi = new Vec3d(double.MinValue, double.MinValue, double.MinValue);
        void Span(Vec3d p)
        {
            lo = new Vec3d(Math.Min(lo.X, p.X), Math.Min(lo.Y, p.Y), Math.Min(lo.Z, p.Z));
            hi = new Vec3d(Math.Max(hi.X, p.X), Math.Max(hi.Y, p.Y), Math.Max(hi.Z, p.Z));
        }
        foreach (var p in model ?? Array.Empty<Vec3d>()) Span(p);
        foreach (var g in glyphs)
        {
            foreach (var p in g.At) Span(p);
            // Only forces set the largest value, so moments and settlements never change an
            // arrow's size.
            if (g.Quantity == LoadQuantity.Force) foreach (var f in g.Value) most = Math.Max(most, f.Length);
        }
        var extent = (hi - lo).Length;
        // With no spread in the points, as with a lone point load, the extent falls back to one
        // metre, so Longest is 0.06 of a metre.
        return extent > 1e-3 * oneMetre ? extent : oneMetre;
    }

    /// <summary>Length per unit load that makes the largest force <see cref="Fraction"/> of the extent.</summary>
    public static double Fit(IReadOnlyList<LoadGlyph> glyphs, double oneMetre, IEnumerable<Vec3d>? model = null)
    {
        var extent = Extent(glyphs, oneMetre, model, out var most);
        // An extent of 50 with a largest force of 10 gives 0.06 × 50 / 10 = 0.3 per unit load, so
        // that force draws 3 long. With no force the result is 0, and every arrow falls back to
        // its floor.
        return most > 1e-9 ? Fraction * extent / most : 0;
    }

    /// <summary>The length of a diagram's longest arrow, the one a size is drawn off.</summary>
    public static double Longest(IReadOnlyList<LoadGlyph> glyphs, double oneMetre, IEnumerable<Vec3d>? model = null)
        => Fraction * Extent(glyphs, oneMetre, model, out _);

    /// <summary>The strokes one load is drawn in, end to end; <paramref name="px"/> is the length of one pixel.</summary>
    public static void Strokes(List<(Vec3d A, Vec3d B)> into, LoadGlyph g, double perLoad, double px,
        LoadZoom zoom = LoadZoom.Near)
        => Strokes(into, g, perLoad, MarkSizes.Pixels(px), zoom);

    /// <summary>The strokes one load is drawn in. <paramref name="sizes"/> is what a stroke that must keep its
    /// size keeps: the near diagram's sizes in 3-D, the zoom's sizes in 2-D. <paramref name="zoom"/> is the set
    /// those sizes came from.</summary>
    public static void Strokes(List<(Vec3d A, Vec3d B)> into, LoadGlyph g, double perLoad, MarkSizes sizes,
        LoadZoom zoom = LoadZoom.Near)
    {
        var moment = g.Quantity == LoadQuantity.Moment;
        switch (g.Shape)
        {
            case LoadShape.Point:
                if (moment) Arc(into, g.At[0], g.Value[0], sizes);
                else Barbed(into, g.At[0], g.At[0] + Back(g.Value[0], perLoad, sizes), sizes.Head);
                break;
            case LoadShape.Line:
            {
                var at0 = g.At[0];
                var at1 = g.At[1];
                var v0 = g.Value[0];
                var v1 = g.Value[1];
                if (zoom == LoadZoom.Near)
                {
                    // Arrows too short to read are left out; the outline runs through the tails of the load.
                    var least = 0.02 * Math.Max(1, Math.Max(v0.Length, v1.Length));
                    // The run is cut by the spacing and clamped to 2..9 arrows, then truncated. A
                    // run 100 long with spacing 40 gives 3.5, so 3 arrows.
                    var steps = (int)Math.Clamp((at1 - at0).Length / sizes.Spacing + 1, FewestArrows, MostArrows);
                    for (var i = 0; i < steps; i++)
                    {
                        var t = (double)i / (steps - 1);
                        var at = at0 + (at1 - at0) * t;
                        var value = v0 + (v1 - v0) * t;
                        if (value.Length < least) continue;
                        if (moment) Arc(into, at, value, sizes);
                        else Barbed(into, at, at - value * perLoad, sizes.Head);
                    }

                    // Moments draw no outline at any detail.
                    if (moment) break;
                    var floor0 = at0 - v0 * perLoad;
                    var floor1 = at1 - v1 * perLoad;
                    into.Add((at0, floor0));
                    into.Add((floor0, floor1));
                    into.Add((floor1, at1));
                    break;
                }
                // The far detail skips both blocks and keeps only the outline below.
                if (zoom == LoadZoom.Middle)
                {
                    // The middle mark stands at the middle of the load; where the load is nearly none there,
                    // it takes the larger end's value.
                    var at = (at0 + at1) * 0.5;
                    var value = (v0 + v1) * 0.5;
                    // A load that reverses, such as 5 at one end and −5 at the other, is nearly
                    // none at its middle, so the larger end stands in.
                    if (value.Length < 0.02 * Math.Max(1, v0.Length >= v1.Length ? v0.Length : v1.Length))
                        value = v0.Length >= v1.Length ? v0 : v1;
                    if (moment) Arc(into, at, value, sizes);
                    else Barbed(into, at, at + Back(value, perLoad, sizes), sizes.Head);
                }

                if (moment) break;
                // The outline the mark stands on, each end pulled out to at least the pad.
                var pad = zoom == LoadZoom.Middle ? sizes.Floor : sizes.Outline;
                var onTop = v0.Length >= v1.Length ? v0 : v1;
                // An end with no load runs its tail along the larger end's direction, so the
                // outline still closes.
                var floor0Length = Outline(at0, v0, onTop.Unit, perLoad, pad);
                var floor1Length = Outline(at1, v1, onTop.Unit, perLoad, pad);
                into.Add((at0, floor0Length));
                into.Add((floor0Length, floor1Length));
                into.Add((floor1Length, at1));
                break;
            }
            case LoadShape.Area:
            {
                var near = zoom == LoadZoom.Near;
                // Arrows appear only in close. The boundary is lifted by the floor there, and by
                // the outline pad further out.
                var back = Lift(g.Value[0], perLoad, near ? sizes.Floor : sizes.Outline);
                for (var i = 0; i < g.At.Count; i++)
                {
                    if (near) Barbed(into, g.At[i], g.At[i] + back, sizes.Head);
                    // The boundary, at the level the arrows stand on: the load's limit has to read.
                    into.Add((g.At[i] + back, g.At[(i + 1) % g.At.Count] + back));
                }
                if (near && g.Span is { } span) Spanned(into, g.At, span);
                break;
            }
        }
    }

    /// <summary>The run a load's arrow takes back from its tip: the value's own length, at least
    /// <paramref name="floorPx"/> pixels.</summary>
    public static Vec3d Back(Vec3d value, double perLoad, double px, double floorPx = FloorPx)
        => Lift(value, perLoad, floorPx * px);

    /// <summary>The run an arrow sits on, from a zoom's sizes.</summary>
    public static Vec3d Back(Vec3d value, double perLoad, MarkSizes sizes) => Lift(value, perLoad, sizes.Floor);

    static Vec3d Lift(Vec3d value, double perLoad, double least)
    {
        double size = value.Length;
        // Against the load, at least as long as the floor.
        return size > 0 ? value * -(Math.Max(size * perLoad, least) / size) : Vec3d.Zero;
    }

    /// <summary>The tail of an arrow standing at <paramref name="at"/>, at least <paramref name="least"/> back;
    /// where the load is none it runs along <paramref name="along"/>.</summary>
    static Vec3d Outline(Vec3d at, Vec3d v, Vec3d along, double perLoad, double least)
    {
        var length = v.Length;
        var direction = length > 0 ? v * (1.0 / length) : along;
        return at - direction * Math.Max(length * perLoad, least);
    }

    /// <summary>The plane an area load's sheet stands on, if the polygon spans one.</summary>
    public static (Vec3d[] Vertices, int[] Indices, Vec3d Normal)? Sheet(LoadGlyph g)
    {
        if (g.Shape != LoadShape.Area) return null;
        var (vertices, indices, normal) = Polygons.Planar(g.At, []);
        return indices.Length > 0 ? (vertices, indices, normal) : null;
    }

    /// <summary>Where each mark's label stands, with the value that keeps its number.</summary>
    public static void Labels(List<(Vec3d At, double Value)> into, LoadGlyph g, double perLoad, double px,
        LoadZoom zoom = LoadZoom.Near)
    {
        var moment = g.Quantity == LoadQuantity.Moment;
        // In close the label stands at the arrows' tails; further out the outline is pulled to a floor,
        // and the label stands on it.
        double least = zoom switch { LoadZoom.Near => 0, LoadZoom.Middle => FloorPx, _ => OutlinePx } * px;

        // A label stands at an arrow's tail, or beside a moment's circle.
        Vec3d Tail(Vec3d at, Vec3d v, Vec3d larger) => moment
            ? OnArc(at, v.Length > 0 ? v : larger, px)
            : Outline(at, v, larger, perLoad, least);

        switch (g.Shape)
        {
            case LoadShape.Point:
                into.Add((moment ? OnArc(g.At[0], g.Value[0], px) : g.At[0] + Back(g.Value[0], perLoad, px),
                    g.Value[0].Length));
                break;
            case LoadShape.Line:
            {
                var at0 = g.At[0];
                var at1 = g.At[1];
                var v0 = g.Value[0];
                var v1 = g.Value[1];
                var larger = (v0.Length >= v1.Length ? v0 : v1).Unit;
                // Ends that match within a relative 1e-9 share one label at the middle of the
                // span.
                if ((v0 - v1).Length <= 1e-9 * Math.Max(1, v0.Length))
                {
                    into.Add((Tail((at0 + at1) * 0.5, v0, larger), v0.Length));
                    break;
                }

                into.Add((Tail(at0, v0, larger), v0.Length));
                into.Add((Tail(at1, v1, larger), v1.Length));
                break;
            }
            case LoadShape.Area:
            {
                // The number stands over the middle of the polygon, lifted off its centroid.
                var centre = Vec3d.Zero;
                foreach (var p in g.At) centre += p;
                // The average of the corners, not the area centroid. An area glyph always has at
                // least three corners.
                into.Add((centre * (1.0 / g.At.Count) + Back(g.Value[0], perLoad, px,
                        zoom == LoadZoom.Near ? FloorPx : OutlinePx), g.Value[0].Length));
                break;
            }
        }
    }

    /// <summary>Where a moment load's value label stands: off its centre in the circle's plane,
    /// <see cref="FloorPx"/> pixels out.</summary>
    static Vec3d OnArc(Vec3d centre, Vec3d moment, double px)
        => centre + Across(moment.Unit).Y * (FloorPx * px);

    /// <summary>The unit a load's number is given in: force, what force spreads into, or a moment.</summary>
    public static Quantity UnitOf(LoadGlyph g) => g.Quantity switch
    {
        LoadQuantity.Moment => g.Shape == LoadShape.Line ? Quantity.MomentPerLength : Quantity.Moment,
        LoadQuantity.Movement => Quantity.Displacement,
        _ => g.Shape switch
        {
            LoadShape.Line => Quantity.ForcePerLength,
            LoadShape.Area => Quantity.Pressure,
            _ => Quantity.Force,
        },
    };

    /// <summary>A glyph's value in its display unit.</summary>
    public static double InUnits(double value, LoadGlyph g, SettingsSpec s)
        => value * (g.Quantity == LoadQuantity.Movement ? 1.0 / 1000 : 1000) / s.ToSi(UnitOf(g));

    /// <summary>A load's number in its display unit.</summary>
    public static string Text(double value, LoadGlyph g, SettingsSpec s)
        => ResultValues.Text(InUnits(value, g, s), s.UnitOf(UnitOf(g)));

    /// <summary>A load's diagram drawn almost-flat, as the elevation views do: the value's name with it,
    /// a force's above the diagram, settlements included.</summary>
    /// <param name="perLoad">Metres per 1 kN/m (or per 1 kN/m²), fit to the model when left blank.
    /// Pinned by the caller when a picture of another load has to keep to it.</param>
    public static DiagramDrawing? Drawing(object load, SettingsSpec s, double perLoad = 0)
    {
        var glyphs = Of(load, 1);
        // Moments are left out of the flat diagram unless a load has nothing else.
        var shown = glyphs.Where(g => g.Quantity != LoadQuantity.Moment).ToList();
        if (shown.Count == 0) shown = glyphs;
        if (shown.Count == 0) return null;
        // Fitted to the loads alone, since no model points are passed.
        if (perLoad <= 0) perLoad = Fit(glyphs, 1, null);

        var labelled = new List<(Vec3d At, double Value)>();
        var labels = new List<float>();
        foreach (var g in shown)
        {
            var from = labelled.Count;
            Labels(labelled, g, perLoad, 0, LoadZoom.Near);
            // Labels grows in step with labelled, so the i-th number belongs to the i-th place.
            for (var i = from; i < labelled.Count; i++) labels.Add((float)InUnits(labelled[i].Value, g, s));
        }

        var first = shown[0];
        var polyline = new DiagramPolyline(labelled.SelectMany(p => new[] { (float)p.At.X, (float)p.At.Y, (float)p.At.Z })
            .ToArray(), labels.ToArray())
        {
            Placed = true,
            Axis = first.Shape == LoadShape.Line ? (first.At[1] - first.At[0]).Unit : Vec3d.Zero,
            Facing = first.Shape switch
            {
                LoadShape.Point => new Vec3d(0, 0, 1),
                LoadShape.Area => MemberTypes.Normal(first.At),
                _ => Vec3d.Zero,
            },
            Start = labelled[0].At,
        };
        // Labels always adds at least one place for every shown glyph, so Max has values to work
        // on.
        return new DiagramDrawing(new[] { polyline }, new ShownUnit(s.UnitOf(UnitOf(first)), 1), labels.Max(Math.Abs), 1, 0);
    }

    /// <summary>Two perpendiculars to a direction, and to each other.</summary>
    static (Vec3d X, Vec3d Y) Across(Vec3d d)
    {
        // The reference axis is kept away from d, so the cross product does not vanish: Z unless d
        // is within about 25° of it, X otherwise.
        var y = Math.Abs(d.Z) < 0.9 ? new Vec3d(0, 0, 1).Cross(d) : new Vec3d(1, 0, 0).Cross(d);
        var x = y.Unit;
        return (x, d.Cross(x));
    }

    /// <summary>An arrow from tail to head, its barbs <paramref name="headPx"/> pixels long, each pixel
    /// <paramref name="px"/> long.</summary>
    public static void Arrow(List<(Vec3d A, Vec3d B)> into, Vec3d head, Vec3d tail, double px,
        double headPx = HeadPx)
        => Barbed(into, head, tail, headPx * px);

    static void Barbed(List<(Vec3d A, Vec3d B)> into, Vec3d head, Vec3d tail, double barb)
    {
        var length = head.DistanceTo(tail);
        // A zero-length arrow draws nothing, not even its head.
        if (length <= 0) return;
        into.Add((tail, head));

        var d = (head - tail) * (1.0 / length);
        var (p, q) = Across(d);
        // The barbs are capped at the arrow's length, so a short arrow's head does not reach past
        // its tail.
        Head(into, head, d, p, q, Math.Min(barb, length));
    }

    /// <summary>The strokes that barb an arrowhead at the given tip.</summary>
    static void Head(List<(Vec3d A, Vec3d B)> into, Vec3d tip, Vec3d d, Vec3d p, Vec3d q, double barb)
    {
        var back = tip - d * barb;
        // Barbs spread in two perpendicular planes, so the head reads from any view.
        foreach (var sideways in new[] { p, q })
        {
            into.Add((tip, back - sideways * (HeadWidth * barb)));
            into.Add((tip, back + sideways * (HeadWidth * barb)));
        }
    }

    /// <summary>A circle, turned through <see cref="ArcTurn"/>, and the arrowhead that points it the way the
    /// moment does.</summary>
    static void Arc(List<(Vec3d A, Vec3d B)> into, Vec3d centre, Vec3d moment, MarkSizes sizes)
    {
        var normal = moment.Unit;
        // A zero moment has no plane to turn in and draws nothing.
        if (normal.Length <= 0) return;
        var (x, y) = Across(normal);

        Vec3d Out(double turn) => x * Math.Cos(turn) + y * Math.Sin(turn);

        var radius = sizes.Floor;
        // 0.65 of a turn is 234°, leaving a gap that shows where the arc starts.
        var end = ArcTurn * 2 * Math.PI;
        var first = centre + x * radius;
        for (var i = 1; i <= ArcStrokes; i++)
        {
            var next = centre + Out(end * i / ArcStrokes) * radius;
            into.Add((first, next));
            first = next;
        }

        // The arrowhead along the tangent at the circle's end.
        Head(into, first, y * Math.Cos(end) - x * Math.Sin(end), Out(end), normal, sizes.Head);
    }

    /// <summary>Lines along a span's direction, spread evenly across the polygon, so the way it spans reads.</summary>
    static void Spanned(List<(Vec3d A, Vec3d B)> into, IReadOnlyList<Vec3d> corners, Vec3d span)
    {
        var centre = Vec3d.Zero;
        foreach (var p in corners) centre += p;
        centre *= 1.0 / corners.Count;
        // A vanishing span direction falls back to X.
        var along = span.Length > 1e-4 ? span.Unit : new Vec3d(1, 0, 0);
        var across = along.Cross(new Vec3d(0, 0, 1));
        // A vertical span has no horizontal perpendicular, so Y is taken instead.
        across = across.Length > 1e-4 ? across.Unit : new Vec3d(0, 1, 0);
        var lo = double.MaxValue;
        var hi = double.MinValue;
        var back = double.MaxValue;
        var front = double.MinValue;
        foreach (var p in corners)
        {
            var x = (p - centre).Dot(along);
            var y = (p - centre).Dot(across);
            lo = Math.Min(lo, x);
            hi = Math.Max(hi, x);
            back = Math.Min(back, y);
            front = Math.Max(front, y);
        }
        // Four divisions make five lines, with the first and last on the box's back and front
        // edges.
        for (var i = 0; i <= SpanLines; i++)
        {
            var rung = centre + across * (back + (front - back) * i / SpanLines);
            into.Add((rung + along * lo, rung + along * hi));
        }
    }
}
