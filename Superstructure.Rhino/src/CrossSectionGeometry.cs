namespace Superstructure.Rhino;

using global::Rhino.DocObjects;
using global::Rhino.Geometry;
using Superstructure.Contracts;

/// <summary>Turns the core's cross-section solid pieces into Rhino solid geometry, in document
/// units and in world position. A section is an extrusion (a profile swept along its run), each
/// hole an inner profile.</summary>
public static class CrossSectionGeometry
{
    /// <summary>The layer root that cross-section solids live under in the document.</summary>
    public const string LayerRoot = "Superstructure cross-sections";

    /// <summary>The layer for one designation, below the root. The path separator is replaced and
    /// the result checked as a valid component name; an invalid one falls back to <c>section</c>.</summary>
    public static string LayerName(string designation)
    {
        // An empty designation gets a readable placeholder; the separator is replaced so the
        // designation stays one layer level instead of nesting.
        var name = (designation.Length > 0 ? designation : "(no designation)").Replace(
            ModelComponent.NamePathSeparator, " ").Trim();
        return ModelComponent.IsValidComponentName(name) ? name : "section";
    }

    /// <summary>The full layer path for one designation, under <see cref="LayerRoot"/>.</summary>
    public static string LayerPath(string designation) =>
        LayerRoot + ModelComponent.NamePathSeparator + LayerName(designation);

    /// <summary>One cross-section solid, scaled to document units and positioned in world
    /// coordinates. <c>null</c> when a profile cannot be built.</summary>
    public static Extrusion? Build(SolidPiece piece, double scale)
    {
        // Only the outer profile decides failure; holes that cannot be built are skipped below.
        var outer = Profile(piece.Outer, scale);
        if (outer is null) return null; // degenerate in-plane profile
        var a = RhinoGeometry.ToPoint(piece.PathStart, scale);
        var b = RhinoGeometry.ToPoint(piece.PathEnd, scale);
        // The run is measured after scaling, so the threshold is in document units.
        if (a.DistanceTo(b) <= 1e-12) return null; // zero-length run, nothing to sweep
        var extrusion = new Extrusion();
        // Up fixes the profile's rotation about the run; a failing frame gives no solid.
        if (!extrusion.SetPathAndUp(a, b, new Vector3d(piece.Up.X, piece.Up.Y, piece.Up.Z))) return null;
        if (!extrusion.SetOuterProfile(outer, true)) return null;
        foreach (var holeRing in piece.Holes)
        {
            var hole = Profile(holeRing, scale);
            if (hole is not null) extrusion.AddInnerProfile(hole);
        }
        return extrusion.IsValid ? extrusion : null;
    }

    /// <summary>One ring as a closed, scaled planar curve in the section's local frame – line
    /// pieces for straight edges, conic pieces for arcs. <c>null</c> when the ring has no valid
    /// closed profile.</summary>
    public static Curve? Profile(IReadOnlyList<SectionEdge> ring, double scale)
    {
        if (ring.Count == 0) return null;
        // A single arc edge has no neighbour to close to, so it is built as the whole closed
        // conic.
        if (ring.Count == 1 && ring[0].Arc) // a hole that is one whole conic ring
        {
            return Whole(ring[0], scale);
        }
        var poly = new PolyCurve();
        for (var i = 0; i < ring.Count; i++)
        {
            var e = ring[i];
            // Edges store only their start point, so each chord ends at the next edge's start; the
            // last edge wraps to the first.
            var next = ring[(i + 1) % ring.Count]; // the next edge starts where this one ends
            var p = new Point3d(e.StartX / scale, e.StartY / scale, 0);
            var q = new Point3d(next.StartX / scale, next.StartY / scale, 0);
            Curve? piece = e.Arc ? ArcPiece(e, scale) : null;
            // Coincident starts add no piece, so a duplicated point adds no zero-length line.
            piece ??= p.DistanceTo(q) > 1e-12 ? new LineCurve(p, q) : null;
            if (piece is not null) poly.Append(piece);
        }
        // Gap tolerance is divided by scale like the coordinates, so it stays 1e-6 in the ring's
        // own units.
        if (!poly.IsClosed) poly.MakeClosed(1e-6 / scale);
        return poly.IsValid && poly.IsClosed ? poly : null;
    }

    /// <summary>One face of a cross-section solid as its own brep: ring 0 is the outer boundary,
    /// rings 1.. the holes, edges in ring order; edge <c>k</c> runs to the next edge's start. The
    /// face is the edge curve extruded along the structural run. <c>null</c> when the face has no
    /// valid brep.</summary>
    public static Brep? FaceBrep(SolidPiece piece, int ring, int edge, double scale)
    {
        var rings = new List<IReadOnlyList<SectionEdge>> { piece.Outer };
        rings.AddRange(piece.Holes);
        // Out-of-range ring or edge indices give null, not an exception.
        if (ring < 0 || ring >= rings.Count || edge < 0 || edge >= rings[ring].Count) return null;
        var r = rings[ring];
        Curve? curve;
        if (r.Count == 1 && r[0].Arc)
        {
            curve = Whole(r[0], scale); // a conic hole is one closed curve
        }
        else
        {
            curve = EdgeCurve(r[edge], r[(edge + 1) % r.Count], scale);
        }
        if (curve is null) return null;
        var a = RhinoGeometry.ToPoint(piece.PathStart, scale);
        var along = RhinoGeometry.ToVector(piece.PathEnd - piece.PathStart, scale);
        var up = new Vector3d(piece.Up.X, piece.Up.Y, piece.Up.Z);
        up.Unitize();
        var across = along;
        across.Unitize();
        // The profile's X maps to up × run and its Y to up, so the extruded face lines up with the
        // solid from Build.
        var normal = Vector3d.CrossProduct(up, across); // profile plane → run direction
        curve.Transform(Transform.PlaneToPlane(Plane.WorldXY, new Plane(a, normal, up)));
        return Surface.CreateExtrusion(curve, along)?.ToBrep();
    }

    /// <summary>One ring edge as a planar scaled curve: the conic piece when the edge is an arc
    /// (in the section plane), else the chord towards the next edge's start.</summary>
    private static Curve? EdgeCurve(SectionEdge e, SectionEdge next, double scale)
    {
        if (e.Arc) return ArcPiece(e, scale);
        var p = new Point3d(e.StartX / scale, e.StartY / scale, 0);
        var q = new Point3d(next.StartX / scale, next.StartY / scale, 0);
        return p.DistanceTo(q) > 1e-12 ? new LineCurve(p, q) : null;
    }

    #region conic curves

    /// <summary>A whole conic ring, oriented like <c>t0 → t1</c> (reversed when it descends).</summary>
    private static Curve Whole(SectionEdge e, double scale)
    {
        var plane = new Plane(new Point3d(e.CentreX / scale, e.CentreY / scale, 0), Vector3d.ZAxis);
        // Radii within 1e-12 count as a circle and stay an exact arc; otherwise an ellipse as
        // NURBS.
        Curve curve = Math.Abs(e.Rx - e.Ry) <= 1e-12
            ? new ArcCurve(new Circle(plane, e.Rx / scale)) // circle rings stay exact arcs
            : new Ellipse(plane, e.Rx / scale, e.Ry / scale).ToNurbsCurve();
        if (e.T1 < e.T0) curve.Reverse();
        return curve;
    }

    /// <summary>One arc of a conic ring in its true direction: an exact <see cref="ArcCurve"/>
    /// for a circle, a chord polyline with one point per degree (at least two chords) for an
    /// ellipse.</summary>
    private static Curve ArcPiece(SectionEdge e, double scale)
    {
        var centre = new Point3d(e.CentreX / scale, e.CentreY / scale, 0);
        if (Math.Abs(e.Rx - e.Ry) <= 1e-12)
        {
            // Arc needs an increasing interval, so the angles are sorted and the direction
            // restored by the reverse below.
            var t0 = Math.Min(e.T0, e.T1);
            var t1 = Math.Max(e.T0, e.T1);
            var arc = new Arc(new Circle(new Plane(centre, Vector3d.ZAxis), e.Rx / scale),
                new Interval(t0, t1));
            var curve = new ArcCurve(arc);
            if (e.T1 < e.T0) curve.Reverse();
            return curve;
        }
        // One chord per degree, at least two: a 90° arc (about 1.571 rad) gives 90 chords, a 1°
        // arc gives 2.
        var n = Math.Max(2, (int)Math.Ceiling(Math.Abs(e.T1 - e.T0) / (1 * Math.PI / 180))); // 1°
        var points = new List<Point3d>(n + 1);
        for (var i = 0; i <= n; i++)
        {
            // Stepping from T0 towards T1 keeps the arc's own direction, even when it descends.
            var t = e.T0 + (e.T1 - e.T0) * i / n;
            points.Add(new Point3d((e.CentreX + e.Rx * Math.Cos(t)) / scale,
                (e.CentreY + e.Ry * Math.Sin(t)) / scale, 0));
        }
        return new PolylineCurve(points);
    }

    #endregion
}
