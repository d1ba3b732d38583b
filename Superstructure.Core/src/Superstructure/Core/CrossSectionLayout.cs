using System.Collections.Generic;
using System.Linq;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>
/// Reshapes the view-space solids response into scene data. The scene draws each solid as the
/// extrusion of its contour along its span. Line members sweep their section outline along their
/// segments; surfaces keep their outer boundary as one planar ring and their openings as holes in
/// that same plane, extruded through the surface thickness.
/// </summary>
internal static class CrossSectionLayout
{
    /// <summary>
    /// Lines whose section has no outline, or an outline with no outer ring, yield no pieces, and
    /// surfaces whose normal has zero length are skipped.
    /// </summary>
    public static CrossSectionsView Lay(CrossSections c)
    {
        var pieces = new List<SolidPiece>();
        var outlines = new Dictionary<string, SectionOutline>();
        // A later outline with the same section key replaces an earlier one.
        foreach (var o in c.Sections) outlines[Keys.Hex(o.Section.Value)] = o;
        foreach (var l in c.Lines)
        {
            var section = Keys.Hex(l.Section.Value);
            if (!outlines.TryGetValue(section, out var outline) || outline.Outer is null) continue;
            pieces.AddRange(SolidPlacement.LinePieces(Keys.Hex(l.Member.Value), section,
                outline.Designation, Outline(outline), l.OffsetYM, l.OffsetZM,
                l.Segments.Select(seg => (V(seg.StartM), V(seg.EndM), V(seg.LocalZ)))));
        }
        foreach (var s in c.Surfaces)
        {
            var n = Unit(V(s.Normal));
            if (n.Length == 0) continue;
            // Loops with fewer than three points cannot bound an area and are dropped, so a
            // surface can yield no pieces.
            var loops = s.Loops.Select(l => (Points: Points(l), l.Hole)).Where(l => l.Points.Count >= 3).ToList();
            var holes = loops.Where(l => l.Hole).Select(l => l.Points).ToList();
            foreach (var loop in loops.Where(l => !l.Hole))
            {
                var outer = loop.Points;
                var origin = outer[0];
                var y = Vec3d.Zero;
                // The first point not lying along the normal from the origin sets the in-plane y
                // axis, so repeated leading points are passed over.
                for (int i = 1; i < outer.Count && y.Length == 0; i++) y = Unit(Reject(outer[i] - origin, n));
                // If every point projects onto the origin, the ring has no extent in the plane and
                // is skipped.
                if (y.Length == 0) continue;
                // With y and n both unit length and perpendicular, x is unit length too, so the
                // local coordinates keep metre scale.
                var x = Cross(y, n);
                SectionEdge Local(Vec3d p)
                {
                    var d = p - origin;
                    return Straight(d.Dot(x), d.Dot(y));
                }
                var ring = outer.Select(Local).ToList();
                var outerPolygon = SolidPlacement.Polygon(ring);
                // Only the openings that start inside this outer ring belong to it.
                var voids = holes.Select(h => (IReadOnlyList<SectionEdge>)h.Select(Local).ToList())
                    .Where(h => SolidPlacement.Inside(outerPolygon, h[0].StartX, h[0].StartY)).ToList();
                // The solid is centred on the offset plane: offset 0.1 m and thickness 0.2 m run
                // from 0 to 0.2 m along the normal.
                var start = origin + n * (s.OffsetM - s.ThicknessM / 2);
                pieces.Add(new SolidPiece(Keys.Hex(s.Member.Value), Keys.Hex(s.Section.Value), s.Designation, true,
                    start, start + n * s.ThicknessM, y, ring, voids));
            }
        }
        return new CrossSectionsView(c.Fingerprint, pieces);
    }

    internal static SectionOutlineSpec Outline(SectionOutline o) => new(
        Ring(o.Outer), o.Voids.Select(Ring).ToList());

    /// <summary>
    /// Outline edges come in millimetres and scene edges are in metres, so 250 mm becomes 0.25.
    /// </summary>
    private static IReadOnlyList<SectionEdge> Ring(OutlineRing ring) =>
        ring.Edges.Select(e => new SectionEdge(e.StartYMm / 1000, e.StartZMm / 1000,
            e.Arc, e.CentreYMm / 1000, e.CentreZMm / 1000, e.RxMm / 1000, e.RyMm / 1000,
            e.T0, e.T1)).ToList();

    private static SectionEdge Straight(double x, double y) =>
        new(x, y, false, 0, 0, 0, 0, 0, 0);

    private static List<Vec3d> Points(MaterialLoop l)
    {
        var pts = new List<Vec3d>(l.PositionsM.Count / 3);
        // A trailing one or two coordinates that do not make a full triple are ignored.
        for (int i = 0; i + 2 < l.PositionsM.Count; i += 3) pts.Add(new(l.PositionsM[i], l.PositionsM[i + 1], l.PositionsM[i + 2]));
        return pts;
    }

    private static Vec3d V(Vec3? v) => v is null ? Vec3d.Zero : new(v.X, v.Y, v.Z);
    /// <summary>
    /// Vectors shorter than 1e-12 count as zero, so callers test Length == 0 rather than dividing.
    /// </summary>
    private static Vec3d Unit(Vec3d v) => v.Length < 1e-12 ? Vec3d.Zero : v * (1 / v.Length);

    /// <summary>Rejects a vector from a unit direction, leaving its component in the plane
    /// perpendicular to it.</summary>
    private static Vec3d Reject(Vec3d v, Vec3d n) => v - n * v.Dot(n);

    private static Vec3d Cross(Vec3d a, Vec3d b) => new(
        a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
}
