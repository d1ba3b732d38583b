/*
 * Reads Rhino curves, breps and solids into the contract shapes used downstream: prisms, closed
 * solids, corner rings, area polygons, load-line corners and planar faces. Each reader has a short
 * overload that passes RhinoGeometry.DefinitionToleranceM and a full one that takes a tolerance in
 * metres. The full readers call a RhinoGeometry routine for the real work and then shape its
 * outcome. A failed read returns null with a warning that starts with the input name. A read that
 * succeeds but carries a reason returns the value with that reason as a remark instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Rhino
{
    public static class ShapeReading
    {
        public static Prism Prism(Brep brep, string input, double scale, out string warning)
        {
            return Prism(brep, input, scale, RhinoGeometry.DefinitionToleranceM, out warning);
        }

        /// <summary>The same reading, judged at the given tolerance in metres.</summary>
        public static Prism Prism(Brep brep, string input, double scale, double toleranceM, out string warning)
        {
            // The reason from PrismOf is read only when no prism comes back, and it goes into the
            // warning.
            var val = RhinoGeometry.PrismOf(brep, scale, toleranceM, out var reason);
            warning = val == null ? $"{input}: {reason}. A solid is a polygon, circle or ellipse swept along a straight line." : null;
            return val;
        }

        /// <summary>A solid read as a prism where it is one, otherwise as a closed mesh.</summary>
        public static object Solid(Brep brep, string input, double scale, out string warning)
        {
            return Solid(brep, input, scale, RhinoGeometry.DefinitionToleranceM, out warning);
        }

        public static object Solid(Brep brep, string input, double scale, double toleranceM, out string warning)
        {
            warning = null;
            // A brep that is not a prism is not an error here, so the prism reason is dropped and
            // the mesh reading decides. The result is either the prism or the mesh, which is why
            // the method returns object.
            var val = RhinoGeometry.PrismOf(brep, scale, toleranceM, out _);
            if (val != null) return val;
            var mesh = RhinoGeometry.SolidMeshOf(brep, scale, out var reason);
            // The warning is set only when both readings fail, and it carries the mesh reason
            // rather than the prism one.
            if (mesh == null) warning = $"{input}: {reason}. A solid is a closed solid.";
            return mesh;
        }

        public static IReadOnlyList<Vec3d> Ring(Curve curve, string input, double scale, out string warning, out string remark)
        {
            return Ring(curve, input, scale, RhinoGeometry.DefinitionToleranceM, out warning, out remark);
        }

        public static IReadOnlyList<Vec3d> Ring(Curve curve, string input, double scale, double toleranceM, out string warning, out string remark)
        {
            warning = remark = null;
            // Corners may return usable corners together with a reason. That reason becomes a
            // non-fatal remark instead of a warning.
            var corners = RhinoGeometry.Corners(curve, scale, toleranceM, out var reason);
            // A ring needs at least three corners. With fewer, a missing reason falls back to the
            // fixed text.
            if (corners == null || corners.Count < 3)
            {
                warning = $"{input}: {reason ?? "the curve has fewer than three corners"}.";
                return null;
            }
            if (reason != null) remark = $"{input}: {reason}.";
            return corners;
        }

        public static IReadOnlyList<Vec3d> AreaPolygon(Curve curve, string input, double scale, out string warning, out string remark)
        {
            return AreaPolygon(curve, input, scale, RhinoGeometry.DefinitionToleranceM, out warning, out remark);
        }

        public static IReadOnlyList<Vec3d> AreaPolygon(Curve curve, string input, double scale, double toleranceM, out string warning, out string remark)
        {
            // Only closed curves are tested for planarity, and an open curve goes straight on to
            // Ring. Dividing the metre tolerance by scale gives the tolerance in the curve's own
            // units.
            if (curve.IsClosed && !curve.IsPlanar(toleranceM / scale))
            {
                warning = $"{input}: the curve is not planar.";
                remark = null;
                return null;
            }
            return Ring(curve, input, scale, toleranceM, out warning, out remark);
        }

        /// <summary>The corners of a load line; an arc is split into straight pieces.</summary>
        public static IReadOnlyList<Vec3d> LoadLine(Curve curve, string input, double scale, out string warning, out string remark)
        {
            return LoadLine(curve, input, scale, RhinoGeometry.DefinitionToleranceM, out warning, out remark);
        }

        public static IReadOnlyList<Vec3d> LoadLine(Curve curve, string input, double scale, double toleranceM, out string warning, out string remark)
        {
            warning = remark = null;
            var corners = RhinoGeometry.MemberPath(curve, scale, toleranceM, out var shape, out var reason, false);
            // A load line needs at least two corners, one straight piece.
            if (corners == null || corners.Count < 2)
            {
                warning = $"{input}: {reason ?? "the curve has no length"}.";
                return null;
            }
            // An arc is returned as the points from LineGeometry.Points, and any reason from
            // MemberPath is not reported. The remark counts pieces as points minus one, so 9
            // points give "taken as 8".
            if (shape == MemberShape.Arc)
            {
                var loaded = LineGeometry.Points(corners, shape);
                remark = $"{input}: a free line load runs along straight pieces; the arc was taken as {loaded.Count - 1}, as an arc member is.";
                return loaded;
            }
            if (reason != null) remark = $"{input}: {reason}.";
            return corners;
        }

        /// <summary>The outline of a surface, as the corners of an area load.</summary>
        public static IReadOnlyList<Vec3d> AreaPolygon(Brep brep, string input, double scale, out string warning, out string remark)
        {
            return AreaPolygon(brep, input, scale, RhinoGeometry.DefinitionToleranceM, out warning, out remark);
        }

        public static IReadOnlyList<Vec3d> AreaPolygon(Brep brep, string input, double scale, double toleranceM, out string warning, out string remark)
        {
            warning = remark = null;
            var outline = RhinoGeometry.Outline(brep, scale, toleranceM, out var note);
            // A failed outline and an outline with fewer than three vertices are both rejected
            // before any round edge is handled.
            if (outline == null || outline.Vertices.Count < 3)
            {
                warning = $"{input}: {note ?? "the surface has fewer than three corners"}.";
                return null;
            }
            var corners = outline.Vertices;
            string creased = null;
            // For an elliptical outline the vertices are replaced by corners read from the outer
            // loop of the first face only. The reason from that reading is kept as creased and
            // goes into the remark.
            if (outline.Ellipse)
            {
                // A round edge is turned into straight edges.
                var edge = brep.Faces[0].OuterLoop?.To3dCurve();
                var loaded = edge == null ? null : RhinoGeometry.Corners(edge, scale, toleranceM, out creased);
                if (loaded == null || loaded.Count < 3)
                {
                    warning = $"{input}: {creased ?? "the round edge could not be turned into straight edges"}.";
                    return null;
                }
                corners = loaded;
            }
            var remarks = new List<string>();
            if (creased != null) remarks.Add(creased);
            if (note != null) remarks.Add(note);
            // Openings found in the outline are dropped from the returned corners and are only
            // mentioned in the remark.
            if (outline.Openings.Count > 0) remarks.Add("an area load has no openings; they are left out");

            // The remark order is the round-edge reason, then the note, then openings.
            if (remarks.Count > 0) remark = $"{input}: {string.Join("; ", remarks)}.";
            return corners;
        }

        public static Brep Face(Curve edge, double scale)
        {
            return Face(edge, scale, RhinoGeometry.DefinitionToleranceM);
        }

        public static Brep Face(Curve edge, double scale, double toleranceM)
        {
            // Only a closed edge can bound a face. Null or open edges give null.
            if (edge == null || !edge.IsClosed) return null;
            // CreatePlanarBreps can give several breps; the first is taken, and null comes back
            // when there are none.
            var breps = Brep.CreatePlanarBreps(edge, toleranceM / scale);
            return breps == null ? null : breps.FirstOrDefault();
        }
    }
}
