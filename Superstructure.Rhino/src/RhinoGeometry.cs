using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Geometry;
using Superstructure.Contracts;
using V = Superstructure.Contracts.Vec3d;

namespace Superstructure.Rhino;

/// <summary>
/// Turns the plugin's geometry into Rhino's and back. The plugin works in metres; Rhino's geometry is read in
/// the active definition's length unit. The conversion is one multiplication by the metres per unit.
///
/// Lines, polylines and open arcs are read as they are; other curves are approximated by straight segments
/// within the tolerance. A circle or an ellipse is read as the box around it and drawn back as an ellipse.
/// </summary>
public static class RhinoGeometry
{
    /// <summary>The active definition's metres per length unit.</summary>
    public static double DefinitionMetresPerUnit { get; set; } = 1;

    /// <summary>The active definition's closing distance in metres.</summary>
    public static double DefinitionToleranceM { get; set; } = SettingsSpec.Default.ToleranceM;

    /// <summary>How many metres one length unit of the given unit system is.</summary>
    public static double MetresPerUnit(UnitSystem units) => RhinoMath.UnitScale(units, UnitSystem.Meters);

    /// <summary>The active definition's conversion factor, in metres per unit.</summary>
    public static double ActiveMetresPerUnit() => DefinitionMetresPerUnit;

    /// <summary>The tolerance, given in metres, as Rhino's own measurements read it.</summary>
    public static double Tolerance(double scale) => DefinitionToleranceM / scale;

    /// <summary>Takes the active definition's measurements, before any commit.</summary>
    public static void UseDefinition(SettingsSpec settings)
    {
        // The scale and the tolerance are taken together, so Tolerance(scale) divides the new
        // tolerance by the new unit.
        DefinitionMetresPerUnit = settings.MetresPerLength;
        DefinitionToleranceM = settings.ToleranceM;
    }

    /// <summary>
    /// The active document's metres per unit, or null when there is none.
    /// </summary>
    public static double? DocumentMetresPerUnit() => RhinoDoc.ActiveDoc == null
        ? (double?)null
        : MetresPerUnit(RhinoDoc.ActiveDoc.ModelUnitSystem);

    /// <summary>How the document's unit and the definition's disagree, or null when they agree.</summary>
    public static string DocumentUnitRemark(SettingsSpec settings)
    {
        var document = DocumentMetresPerUnit();
        // Units agree when they differ by at most one part in a billion, relative to the
        // definition's unit; with no document the remark is always given.
        if (document.HasValue && Math.Abs(document.Value - settings.MetresPerLength) <= 1e-9 * settings.MetresPerLength)
            return null;
        return $"Geometry is read in {settings.Length}, the definition's length unit; the Rhino document is "
             + $"in {DocumentUnitName()}. Change Length in Settings to read it in the document's unit.";
    }

    private static string DocumentUnitName() => RhinoDoc.ActiveDoc?.ModelUnitSystem switch
    {
        UnitSystem.Millimeters => "mm",
        UnitSystem.Centimeters => "cm",
        UnitSystem.Meters => "m",
        UnitSystem.Feet => "ft",
        UnitSystem.Inches => "in",
        { } other => other.ToString().ToLowerInvariant(),
        null => "no unit",
    };

    public static V ToMetres(this Point3d p, double scale) => new(p.X * scale, p.Y * scale, p.Z * scale);
    public static V ToMetres(this Vector3d v, double scale) => new(v.X * scale, v.Y * scale, v.Z * scale);
    public static Point3d ToPoint(this V m, double scale) => new(m.X / scale, m.Y / scale, m.Z / scale);
    public static Vector3d ToVector(this V m, double scale) => new(m.X / scale, m.Y / scale, m.Z / scale);

    /// <summary>
    /// A line member's path: two points for a straight curve, the corners of a polyline, three for an arc - a
    /// Rhino arc read back as its start, its mid point and its end. With <paramref name="strict"/> on, anything
    /// else comes back as null with the reason; a whole circle needs splitting into two arcs. With it off, any
    /// other curve is approximated by a polyline and the note says so.
    /// </summary>
    public static List<V> MemberPath(Curve curve, double scale, double toleranceM, out MemberShape shape, out string note,
                                     bool strict = false)
    {
        note = null;
        shape = MemberShape.Straight;
        var tol = toleranceM / scale;

        // Lines are taken first so that two points come back even where the points are within the
        // tolerance; a polyline passes through Dedupe instead.
        if (curve is LineCurve line)
            return new List<V> { ToMetres(line.PointAtStart, scale), ToMetres(line.PointAtEnd, scale) };

        if (curve.TryGetPolyline(out var polyline))
            return Dedupe(polyline, scale, toleranceM);

        // A curve that is straight within the tolerance, such as a NURBS line, keeps only its
        // ends.
        if (curve.IsLinear(tol))
            return new List<V> { ToMetres(curve.PointAtStart, scale), ToMetres(curve.PointAtEnd, scale) };

        // Only an open arc becomes an arc member, because three points cannot describe a whole
        // circle.
        if (!curve.IsClosed && curve.TryGetArc(out var arc, tol))
        {
            shape = MemberShape.Arc;
            return new List<V>
            {
                ToMetres(arc.StartPoint, scale), ToMetres(arc.MidPoint, scale), ToMetres(arc.EndPoint, scale),
            };
        }

        if (strict)
        {
            note = curve.IsClosed && curve.IsArc(tol)
                ? "a whole circle is not a line member; split it into two arcs"
                : "only a line, a polyline or an open arc becomes a line member; "
                + "Line member approximates any other curve by a polyline";
            return null;
        }

        // Everything else is approximated by straight segments within the tolerance; its segments are the path.
        var approximation = curve.ToPolyline(0, 0, 0.1, 0, 0, tol, 0, 0, true);
        if (approximation == null || !approximation.TryGetPolyline(out var approximated))
        {
            note = "the curve could not be turned into straight segments";
            return null;
        }
        // A closed approximated curve counts its closing segment here; Dedupe does not remove the
        // repeated end point.
        note = $"the curve was approximated by a polyline of {approximated.Count - 1} segments";
        return Dedupe(approximated, scale, toleranceM);
    }

    /// <summary>
    /// A line member's description back as Rhino's own geometry, for placing the solve's vertices - an arc
    /// member is a Rhino arc curve through its start, mid point and end.
    /// </summary>
    public static Curve MemberCurve(this MemberSpec m, double scale)
    {
        if (m.Vertices.Count < 2)
            return null;
        if (m.Shape == MemberShape.Arc && m.Vertices.Count == 3)
        {
            // Three collinear or coincident points make an invalid arc, which falls through to a
            // polyline through all three.
            var arc = new Arc(ToPoint(m.Vertices[0], scale), ToPoint(m.Vertices[1], scale), ToPoint(m.Vertices[2], scale));
            if (arc.IsValid) return new ArcCurve(arc);
        }
        // Two vertices give a straight line from the member's ends A and B, not from Vertices.
        return m.Vertices.Count == 2
            ? new LineCurve(ToPoint(m.A, scale), ToPoint(m.B, scale))
            : new PolylineCurve(m.Vertices.Select(v => ToPoint(v, scale)));
    }

    /// <summary>
    /// A ring as Rhino's geometry: an ellipse where it is marked as one and its corners read as an ellipse's
    /// box, otherwise a closed polyline.
    /// </summary>
    public static Curve RingCurve(IReadOnlyList<V> ring, bool ellipse, double scale) =>
        ellipse && Outlines.ReadsAsEllipse(ring) ? EllipseCurve(ring, scale) : ClosedPolyline(ring, scale);

    /// <summary>An outline back as Rhino's own geometry: the ellipse inscribed in the box its ring's corners describe.</summary>
    public static Curve EllipseCurve(IReadOnlyList<V> ring, double scale)
    {
        var corner = ToPoint(ring[0], scale);
        // Half the sides from corner 0 are the ellipse's radii along and across; the ring must
        // have at least four corners in EllipseBox's order.
        var along  = (ToPoint(ring[1], scale) - corner) / 2;
        var across = (ToPoint(ring[3], scale) - corner) / 2;
        var centre = corner + along + across;
        var normal = Vector3d.CrossProduct(along, across);
        normal.Unitize();
        var xform  = Transform.Identity;
        // The columns map the unit circle's x, y and z onto along, across and the unit normal, and
        // its origin onto the centre; a unit circle becomes the ellipse through the box's side
        // midpoints.
        xform.M00 = along.X;  xform.M10 = along.Y;  xform.M20 = along.Z;
        xform.M01 = across.X; xform.M11 = across.Y; xform.M21 = across.Z;
        xform.M02 = normal.X; xform.M12 = normal.Y; xform.M22 = normal.Z;
        xform.M03 = centre.X; xform.M13 = centre.Y; xform.M23 = centre.Z;
        var curve = new Circle(Plane.WorldXY, 1).ToNurbsCurve();
        curve.Transform(xform);
        return curve;
    }

    /// <summary>
    /// A closed circle or ellipse read as the four corners of its box (centre ± along ± across), in metres,
    /// running the way the curve runs about its plane - or null for any other curve.
    /// </summary>
    public static List<V> EllipseBox(Curve curve, double scale, double toleranceM)
    {
        if (!curve.IsClosed)
            return null;
        var tol = toleranceM / scale;
        Plane plane;
        Vector3d along, across;
        if (curve.TryGetCircle(out var circle, tol))
        {
            plane = circle.Plane;
            var zAxis = plane.ZAxis;
            // A circle has no own axis in its plane, so world X projected into the plane is taken
            // as along, making the box the same for any parameterisation; if the plane is nearly
            // perpendicular to X, world Y is used instead.
            var xAxis = Vector3d.XAxis - zAxis * (Vector3d.XAxis * zAxis);
            if (xAxis.Length < 0.1)
                xAxis = Vector3d.YAxis - zAxis * (Vector3d.YAxis * zAxis);
            xAxis.Unitize();
            along  = xAxis * circle.Radius;
            across = Vector3d.CrossProduct(zAxis, xAxis) * circle.Radius;
        }
        else if (curve.TryFitEllipse(out var ellipse, tol))
        {
            plane  = ellipse.Plane;
            along  = plane.XAxis * ellipse.Radius1;
            across = plane.YAxis * ellipse.Radius2;
        }
        else
            return null;
        // A circle or ellipse with a radius within the tolerance gives no box.
        if (along.Length <= tol || across.Length <= tol)
            return null;
        // A clockwise curve flips across, so the corners run the way the curve runs about the
        // plane's normal.
        if (curve.ClosedCurveOrientation(plane) == CurveOrientation.Clockwise)
            across = -across;
        var centre = plane.Origin;
        // Corner order is centre −along −across, then +along, then +along +across, then −along
        // +across; EllipseCurve relies on corners 1 and 3 being the sides from corner 0.
        return new[] { centre - along - across, centre + along - across, centre + along + across, centre - along + across }
            .Select(p => ToMetres(p, scale)).ToList();
    }

    /// <summary>
    /// A surface's plate as Rhino's geometry: a planar Brep bounded by its closed outline and each opening -
    /// a ring as a polyline, or, where marked as an ellipse, as an ellipse - with holes where the openings are.
    /// </summary>
    public static Brep SurfaceBrep(this SurfaceSpec s, double scale)
    {
        var oriented = new List<Curve> { RingCurve(s.Vertices, s.Ellipse, scale) };
        oriented.AddRange(s.Openings.Select((o, i) =>
            RingCurve(o, s.EllipseOpenings.Contains(i), scale)));
        var tolerance = Tolerance(scale);
        var breps = Brep.CreatePlanarBreps(oriented, tolerance);
        return breps is { Length: > 0 } ? breps[0] : null;
    }

    /// <summary>A Rhino transform read as an affine one, the translation taken into metres.</summary>
    public static Affine ToAffine(this Transform x, double scale) => new(
        x.M00, x.M01, x.M02, x.M10, x.M11, x.M12, x.M20, x.M21, x.M22,
        new V(x.M03 * scale, x.M13 * scale, x.M23 * scale));

    /// <summary>
    /// A polyline as points in metres, each point within the tolerance of the one before it dropped.
    /// </summary>
    private static List<V> Dedupe(Polyline pl, double scale, double toleranceM)
    {
        var corners = new List<V>(pl.Count);
        foreach (var p in pl)
        {
            var m = ToMetres(p, scale);
            // Only neighbouring points are compared, so a path that returns to an earlier point
            // keeps it.
            if (corners.Count > 0 && corners[^1].DistanceTo(m) <= toleranceM)
                continue;
            corners.Add(m);
        }
        return corners;
    }


    // ── closed outlines: surfaces and openings ──

    /// <summary>
    /// A closed curve's corners in metres, approximated by straight edges where it is no polyline, points
    /// within the tolerance of their neighbour dropped. An open curve, or one that cannot be turned into
    /// straight edges, comes back as null with the reason.
    /// </summary>
    public static List<V> Corners(Curve curve, double scale, double toleranceM, out string note)
    {
        note = null;
        if (!curve.IsClosed)
        {
            note = "the curve is not closed";
            return null;
        }
        if (!curve.TryGetPolyline(out var polyline))
        {
            // The tolerance is the chord's error allowed, so the corners approximate within what the rest uses.
            var approximated = curve.ToPolyline(0, 0, 0.1, 0, 0, toleranceM / scale, 0, 0, true);
            if (approximated == null || !approximated.TryGetPolyline(out polyline))
            {
                note = "the curve could not be turned into straight edges";
                return null;
            }
            note = $"the outline was approximated with {polyline.Count - 1} straight edges";
        }
        var r = new List<V>();
        // A closed polyline repeats its first point at the end; that copy is left out here.
        var n = polyline.IsClosed ? polyline.Count - 1 : polyline.Count;
        for (var i = 0; i < n; i++)
        {
            var m = ToMetres(polyline[i], scale);
            if (r.Count > 0 && r[^1].DistanceTo(m) <= toleranceM)
                continue;
            r.Add(m);
        }
        // After dropping near neighbours, a last point within the tolerance of the first is
        // dropped as well, so the ring never closes on itself.
        if (r.Count > 1 && r[0].DistanceTo(r[^1]) <= toleranceM)
            r.RemoveAt(r.Count - 1);
        return r;
    }

    /// <summary>
    /// A single planar Brep face read as a surface outline: its outer loop and its inner loops as openings,
    /// each loop that is a circle or an ellipse read as its box and marked as an ellipse. Anything else gives
    /// null with the reason.
    /// </summary>
    public static SurfaceOutline Outline(Brep brep, double scale, double toleranceM, out string note)
    {
        var openings = new List<IReadOnlyList<V>>();
        var ellipses = new List<int>();
        var ellipse = false;
        note = null;
        if (brep.Faces.Count != 1)
        {
            note = $"the surface has {brep.Faces.Count} faces; one planar face is expected";
            return null;
        }
        var face = brep.Faces[0];
        if (!face.IsPlanar(toleranceM / scale))
        {
            note = "the face is not planar";
            return null;
        }

        List<V> outer = null;
        foreach (var loop in face.Loops)
        {
            if (loop.To3dCurve() is not { } curve)
                continue;
            string reason = null;
            var read = EllipseBox(curve, scale, toleranceM);
            // A circle or ellipse is read as its box first; only another curve falls back to its
            // corners.
            var corners = read ?? Corners(curve, scale, toleranceM, out reason);
            if (corners == null || corners.Count < 3)
            {
                // Only the first reason is kept; a loop that cannot be read is skipped rather than
                // failing the face.
                note ??= reason;
                continue;
            }
            if (loop.LoopType == BrepLoopType.Outer)
            {
                outer = corners;
                // A later outer loop would replace an earlier one and its ellipse mark.
                ellipse = read != null;
            }
            else if (loop.LoopType == BrepLoopType.Inner)
            {
                if (read != null)
                    ellipses.Add(openings.Count);
                openings.Add(corners);
            }
        }

        if (outer == null)
        {
            note ??= "the face has no outer loop";
            return null;
        }
        return new SurfaceOutline(outer, openings) { Ellipse = ellipse, EllipseOpenings = ellipses };
    }

    /// <summary>
    /// A planar mesh's outline as read off its naked edges: the longest closed boundary whose corners read is
    /// the outline, the other closed boundaries are openings. The mesh must be planar within the tolerance
    /// (measured in metres); otherwise, or without a closed boundary, null comes back with the reason.
    /// </summary>
    public static List<V> MeshOutline(Mesh mesh, double scale, double toleranceM,
                                      out List<List<V>> openings, out string note)
    {
        openings = new List<List<V>>();
        note = null;

        var points = mesh.Vertices.ToPoint3dArray();
        if (points.Length < 3 || Plane.FitPlaneToPoints(points, out var plane) != PlaneFitResult.Success
            || points.Any(p => Math.Abs(plane.DistanceTo(p)) > toleranceM / scale))
        {
            note = "the mesh is not planar";
            return null;
        }

        // Naked edges as closed polylines, longest first; the first whose corners read is the outline, the
        // rest are openings.
        var loops = mesh.GetNakedEdges()?.Where(l => l.IsClosed).OrderByDescending(l => l.Length).ToList()
                    ?? new List<Polyline>();
        if (loops.Count == 0)
        {
            note = "the mesh has no closed boundary";
            return null;
        }

        List<V> outline = null;
        foreach (var loop in loops)
        {
            var corners = Corners(new PolylineCurve(loop), scale, toleranceM, out var reason);
            if (corners == null || corners.Count < 3)
                note ??= reason;
            else if (outline == null)
                outline = corners;
            else
                openings.Add(corners);
        }
        if (outline == null)
            note ??= "the mesh's boundary has fewer than three corners";
        return outline;
    }

    /// <summary>
    /// The brep as a swept solid - a cross-section moved along a straight line - or null with the reason.
    /// A circular or elliptic cylinder is read first; otherwise every face must be a planar polygon.
    /// </summary>
    public static Prism PrismOf(Brep brep, double scale, double toleranceM, out string note)
    {
        note = null;
        var tol = toleranceM / scale;
        if (!brep.IsSolid)
        {
            note = "it is not a closed solid";
            return null;
        }
        // A cylinder is a swept solid, its two caps its cross sections.
        if (Cylinder(brep, scale, toleranceM) is { } cylinder)
            return cylinder;
        // Faces with kinks are split so that each flat side is a face of its own.
        var solid = brep.DuplicateBrep();
        // Faces are split at kinks sharper than one degree, on a copy, so the caller's brep is
        // left as it is.
        solid.Faces.SplitKinkyFaces(Math.PI / 180, true);
        var sections = new List<List<V>>();
        foreach (var face in solid.Faces)
        {
            // Each face must be a planar polygon without holes; one such face stops the whole
            // reading with its reason.
            if (!face.IsPlanar(tol) || face.Loops.Count != 1)
            {
                note = "a face is curved or has a hole; a solid is a polygon, circle or ellipse swept along a straight line";
                return null;
            }
            var corners = face.OuterLoop.To3dCurve() is { } curve ? Corners(curve, scale, toleranceM, out _) : null;
            if (corners == null || corners.Count < 3)
            {
                note = "a face is not a polygon";
                return null;
            }
            sections.Add(corners);
        }

        // Every face's corners are offered; Prism.OfFaces decides which two are the ends.
        var prism = Prism.OfFaces(sections, toleranceM);
        if (prism == null)
            note = "it is not swept along a straight line: no two faces are one polygon moved along a line, "
                 + "with a flat side on every edge";
        return prism;
    }

    /// <summary>
    /// A circular or elliptic cylinder as Rhino's brep reads: exactly two plane faces with one loop each, both
    /// circles or ellipses, one the other's translate, and side faces whose sampled points lie on the cylinder
    /// between them. Anything else is null.
    /// </summary>
    private static Prism Cylinder(Brep brep, double scale, double toleranceM)
    {
        var tol = toleranceM / scale;
        var caps = brep.Faces.Where(f => f.IsPlanar(tol)).ToList();
        // Exactly two planar faces, each without a hole, and at least one side face; a box-shaped
        // solid has six planar faces and falls through to the polygon reading.
        if (caps.Count != 2 || brep.Faces.Count < 3 || caps.Any(f => f.Loops.Count != 1))
            return null;
        var cut = caps.Select(f => f.OuterLoop.To3dCurve() is { } c ? EllipseBox(c, scale, toleranceM) : null).ToList();
        static V Centre(List<V> hd) => (hd[0] + hd[2]) * 0.5;
        if (cut[0] is not { } first || cut[1] is not { } second)
            return null;
        // The lower cap by centre height becomes the base, so the sweep points up; centres within
        // the tolerance in height keep the order the faces came in.
        var (low, high) = Centre(second).Z < Centre(first).Z - toleranceM ? (second, first) : (first, second);
        var sweep = Centre(high) - Centre(low);
        // Two caps joined by the same translate: every corner of the low one moved along the sweep is a corner
        // of the high one.
        if (low.Any(p => high.All(q => q.DistanceTo(p + sweep) > 2 * toleranceM)))
            return null;
        // Each sampled point of a side face must lie on the cylinder: its coordinates along the low cap's axes,
        // taken across the sweep, lie on the unit circle.
        var centre = Centre(low);
        // The low cap's half axes: corner 0 to corner 1 is the full along side, corner 0 to corner
        // 3 the full across side, so halving gives the radii.
        var radial1 = (low[1] - low[0]) * 0.5;
        var radial2 = (low[3] - low[0]) * 0.5;
        // The triple product of the two radii and the sweep; near zero the three are nearly
        // coplanar, the solve below would divide by almost nothing, so the brep is not read as a
        // cylinder.
        var det = radial1.Dot(radial2.Cross(sweep));
        if (Math.Abs(det) < 1e-12)
            return null;
        foreach (var face in brep.Faces.Where(f => caps.All(c => c.FaceIndex != f.FaceIndex)))
        {
            var domain1 = face.Domain(0);
            var domain2 = face.Domain(1);
            // Samples a 7 × 4 grid over each side face's domain, corners included; a side bulging
            // only between samples passes.
            for (var i = 0; i <= 6; i++)
            for (var j = 0; j <= 3; j++)
            {
                var d = ToMetres(face.PointAt(domain1.ParameterAt(i / 6.0), domain2.ParameterAt(j / 3.0)), scale) - centre;
                // Cramer's rule: d written as u·radial1 + v·radial2 + w·sweep, and only u and v
                // kept, so a point anywhere along the sweep still reads on the unit circle.
                var u = d.Dot(radial2.Cross(sweep)) / det;
                var v = d.Dot(sweep.Cross(radial1)) / det;
                // The miss from the unit circle is scaled by the larger radius to become a
                // distance in metres; with a 0.5 m radius and u² + v² = 1.02², the miss is 0.01 m.
                if (Math.Abs(Math.Sqrt(u * u + v * v) - 1) * Math.Max(radial1.Length, radial2.Length) > 2 * toleranceM)
                    return null;
            }
        }
        return new Prism(low, sweep) { Ellipse = true };
    }

    /// <summary>
    /// The solid as a closed triangle mesh in metres, meshed with Rhino's default parameters, welded and turned
    /// to triangles - or null with the reason.
    /// </summary>
    public static SolidMesh SolidMeshOf(Brep brep, double scale, out string note)
    {
        note = null;
        if (!brep.IsSolid)
        {
            note = "it is not a closed solid";
            return null;
        }
        var meshes = Mesh.CreateFromBrep(brep, MeshingParameters.Default);
        if (meshes == null || meshes.Length == 0)
        {
            note = "Rhino made no mesh of it";
            return null;
        }
        var mesh = new Mesh();
        foreach (var part in meshes) mesh.Append(part);
        // Welds vertices at the same point, ignoring normals and texture coordinates, so the
        // appended pieces close into one mesh.
        mesh.Vertices.CombineIdentical(true, true);
        mesh.Faces.ConvertQuadsToTriangles();
        // Triangles collapsed by welding are removed before the closed check and the index copy.
        mesh.Faces.CullDegenerateFaces();
        mesh.Compact();
        if (!mesh.IsClosed)
        {
            note = "Rhino's mesh of it is not closed";
            return null;
        }
        var vertices = mesh.Vertices.ToPoint3dArray().Select(p => ToMetres(p, scale)).ToList();
        var triangles = new List<int>(mesh.Faces.Count * 3);
        foreach (var face in mesh.Faces)
        {
            triangles.Add(face.A);
            triangles.Add(face.B);
            triangles.Add(face.C);
        }
        return new SolidMesh(vertices, triangles);
    }

    /// <summary>A solid's triangles back as Rhino's own geometry - a mesh turned into a brep.</summary>
    public static Brep MeshBrep(SolidMesh s, double scale)
    {
        var mesh = new Mesh();
        foreach (var v in s.Vertices)
            mesh.Vertices.Add(ToPoint(v, scale));
        // Trailing indices that make no full triangle are ignored.
        for (var i = 0; i + 2 < s.Triangles.Count; i += 3)
            mesh.Faces.AddFace(s.Triangles[i], s.Triangles[i + 1], s.Triangles[i + 2]);
        mesh.Normals.ComputeNormals();
        mesh.Compact();
        return Brep.CreateFromMesh(mesh, true);
    }

    /// <summary>
    /// Prisms and meshed solids as one brep: the prisms' breps first, each meshed solid's brep appended.
    /// A piece that gives no brep is left out rather than failing the whole model.
    /// </summary>
    public static Brep SolidsBrep(IEnumerable<Prism> prisms, IEnumerable<SolidMesh> solids, double scale)
    {
        var r = PrismsBrep(prisms, scale);
        // Meshed solids are appended after the prisms; a null list of solids counts as none.
        foreach (var s in solids ?? Array.Empty<SolidMesh>())
            if (MeshBrep(s, scale) is { } piece)
            {
                if (r == null) r = piece; else r.Append(piece);
            }
        return r;
    }

    /// <summary>A prism as Rhino geometry: its base extruded along its sweep, the ends capped - one brep.</summary>
    public static Brep PrismBrep(Prism p, double scale)
    {
        if (p.Base.Count < 3)
            return null;
        var wall = Surface.CreateExtrusion(RingCurve(p.Base, p.Ellipse, scale), ToVector(p.Extrusion, scale));
        var brep = wall?.ToBrep();
        var tolerance = Tolerance(scale);
        // If capping fails, the uncapped extrusion is kept rather than nothing.
        return brep?.CapPlanarHoles(tolerance) ?? brep;
    }

    /// <summary>Prisms as one Brep, each prism's brep appended to the first.</summary>
    public static Brep PrismsBrep(IEnumerable<Prism> prisms, double scale)
    {
        Brep result = null;
        foreach (var p in prisms)
            if (PrismBrep(p, scale) is { } brep)
            {
                if (result == null)
                    result = brep;
                else
                    result.Append(brep);
            }
        return result;
    }

    /// <summary>A ring as Rhino geometry: a closed polyline, its first point repeated at the end.</summary>
    public static PolylineCurve ClosedPolyline(IReadOnlyList<V> points, double scale)
    {
        var polyline = PolylineOf(points, scale);
        if (polyline.Count > 0)
            polyline.Add(polyline[0]);
        return new PolylineCurve(polyline);
    }

    /// <summary>Points in metres as an open Rhino polyline, in the document's units.</summary>
    public static Polyline PolylineOf(IReadOnlyList<V> points, double scale) =>
        new(points.Select(p => ToPoint(p, scale)));

    /// <summary>
    /// Rendered geometry as one Rhino mesh, from flat xyz positions, four indices per face, and optionally
    /// one colour per vertex and xyz normals.
    /// </summary>
    public static Mesh BlockMesh(this float[] positions, int[] faces, int[] colours = null, float[] normals = null)
    {
        // Normals must match positions float for float, one xyz normal per vertex.
        if (normals != null && normals.Length != positions.Length)
            throw new ArgumentException(
                $"{normals.Length / 3} normals for {positions.Length / 3} vertices", nameof(normals));
        return BlockMesh(positions.Length / 3, faces, colours, normals != null,
            (v, n) =>
            {
                // Copies whole xyz triples only: for 10 floats, 10 / 3 * 3 = 9 are copied, three
                // vertices.
                Marshal.Copy(positions, 0, v, positions.Length / 3 * 3);
                if (normals != null)
                    Marshal.Copy(normals, 0, n, normals.Length / 3 * 3);
            });
    }

    /// <summary>
    /// A mesh built straight into Rhino's arrays: faces as four vertex indices each, colours one packed int32
    /// per vertex; the positions (and normals, when asked for) are written by <paramref name="write"/>.
    /// </summary>
    public static unsafe Mesh BlockMesh(int vertexCount, int[] faces, int[] colours, bool withNormals, Action<IntPtr, IntPtr> write)
    {
        // Faces are always four indices each, a triangle repeating its last index; a trailing 1 to
        // 3 entries of faces are ignored.
        const int stride = 4;
        var mesh = new Mesh();
        var faceCount = faces.Length / 4;
        // An empty input gives an empty mesh rather than a failure; the counts must be set before
        // the lock, because the arrays it hands out are only as long as the counts.
        if (vertexCount == 0 || faceCount == 0)
            return mesh;
        if (colours != null && colours.Length != vertexCount)
            throw new ArgumentException($"{colours.Length} colours for {vertexCount} vertices", nameof(colours));
        mesh.Vertices.Count = vertexCount;
        if (withNormals) mesh.Normals.Count = vertexCount;
        mesh.Faces.Count = faceCount;
        if (colours != null) mesh.VertexColors.Count = vertexCount;
        using (var access = mesh.GetUnsafeLock(true))
        {
            var points = access.VertexPoint3fArray(out var n);
            var tris = access.FacesArray(out var m);
            // The lock's arrays are written straight through pointers, so a length that differs
            // from the counts set above would write past Rhino's memory; the check throws before
            // any copy.
            if (n != vertexCount || m != faceCount)
                throw new InvalidOperationException($"the mesh took {n} vertices and {m} faces, not {vertexCount} and {faceCount}");
            var normalsPtr = IntPtr.Zero;
            if (withNormals)
            {
                normalsPtr = (IntPtr)access.NormalVector3fArray(out var count);
                if (count != vertexCount)
                    throw new InvalidOperationException($"the mesh took {count} normals, not {vertexCount}");
            }
            // Copies stride × faceCount ints, the whole face array as four indices per face;
            // Rhino's face record is taken to be four int32s in the same order.
            Marshal.Copy(faces, 0, (IntPtr)tris, stride * faceCount);
            if (colours != null)
            {
                var cols = access.VertexColorsArray(out var count);
                if (count != vertexCount)
                    throw new InvalidOperationException($"the mesh took {count} colours, not {vertexCount}");
                // Each colour is one packed int32 per vertex, copied as is with no channel
                // reordering.
                Marshal.Copy(colours, 0, (IntPtr)cols, vertexCount);
            }
            // The caller writes positions and normals last, while the lock still holds; normalsPtr
            // is zero when normals were not asked for.
            write((IntPtr)points, normalsPtr);
        }
        return mesh;
    }

    /// <summary>Edges as index pairs (2·edge, 2·edge+1) into a flat xyz array, as Rhino lines.</summary>
    public static Line[] Lines(this float[] positions, int[] edges)
    {
        var lines = new Line[edges.Length / 2];
        for (var i = 0; i < lines.Length; i++)
        {
            // Each edge indexes vertices, so a vertex's x is at three times its index; an index of
            // 4 reads positions 12 to 14.
            var a = 3 * edges[2 * i];
            var b = 3 * edges[2 * i + 1];
            lines[i] = new Line(positions[a], positions[a + 1], positions[a + 2],
                positions[b], positions[b + 1], positions[b + 2]);
        }
        return lines;
    }

    /// <summary>The axis-aligned box of a flat xyz array, or an empty box.</summary>
    public static BoundingBox Box(this float[] positions)
    {
        if (positions.Length < 3)
            return BoundingBox.Empty;
        var x0 = positions[0]; var y0 = positions[1]; var z0 = positions[2];
        var x1 = x0; var y1 = y0; var z1 = z0;
        // A trailing one or two floats that make no full point are ignored.
        for (var i = 3; i + 2 < positions.Length; i += 3)
        {
            x0 = Math.Min(x0, positions[i]); x1 = Math.Max(x1, positions[i]);
            y0 = Math.Min(y0, positions[i + 1]); y1 = Math.Max(y1, positions[i + 1]);
            z0 = Math.Min(z0, positions[i + 2]); z1 = Math.Max(z1, positions[i + 2]);
        }
        return new BoundingBox(x0, y0, z0, x1, y1, z1);
    }
}
