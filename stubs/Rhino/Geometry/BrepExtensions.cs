// Stands in for the Rhino brep and surface members that the Rhino3dm package lacks (Brep.CreatePlanarBreps,
// Brep.CapPlanarHoles, Brep.JoinBreps, BrepFaceList.SplitKinkyFaces, Surface.CreateExtrusion).
namespace Rhino.Geometry;

using Rhino.Geometry.Collections;

public static class BrepExtensions
{
    extension(Brep)
    {
        public static Brep[]? CreatePlanarBreps(Curve inputLoop, double tolerance) =>
            Brep.CreatePlanarBreps(new[] { inputLoop }, tolerance);

        /// <summary>
        /// Planar faces bounded by closed curves in one plane: a curve inside another is a hole in it, a curve
        /// inside a hole is the outline of another face. Null when no closed planar curve is given.
        /// </summary>
        public static Brep[]? CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            var loops = inputLoops.Where(c => c != null && c.IsClosed).ToList();
            if (loops.Count == 0 || !loops[0].TryGetPlane(out var plane, tolerance)) return null;
            loops = loops.Where(c => c.IsInPlane(plane, tolerance)).ToList();
            var polygons = loops.Select(c => Polygon(c, plane, tolerance)).ToList();
            var depth = loops.Select((_, i) =>
                Enumerable.Range(0, loops.Count).Count(j => j != i && Sampling.Inside(polygons[j], polygons[i][0]))).ToList();
            var result = new List<Brep>();
            for (var i = 0; i < loops.Count; i++)
            {
                if (depth[i] % 2 != 0) continue;
                var holes = Enumerable.Range(0, loops.Count)
                    .Where(j => depth[j] == depth[i] + 1 && Sampling.Inside(polygons[i], polygons[j][0]))
                    .Select(j => loops[j]).ToList();
                if (PlanarFace(plane, loops[i], holes) is { } face) result.Add(face);
            }
            return result.Count == 0 ? null : result.ToArray();
        }

        /// <summary>
        /// The breps joined where their open edges meet within the tolerance: one brep per connected group, each
        /// the group's breps appended into one.
        /// </summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            var breps = brepsToJoin.Where(b => b != null).ToList();
            var edges = breps.Select(b => b.DuplicateNakedEdgeCurves(true, true)
                .Select(e => (e.PointAtStart, e.PointAt(e.Domain.Mid), e.PointAtEnd)).ToList()).ToList();
            var group = Enumerable.Range(0, breps.Count).ToArray();
            int Root(int i) => group[i] == i ? i : group[i] = Root(group[i]);
            for (var i = 0; i < breps.Count; i++)
                for (var j = i + 1; j < breps.Count; j++)
                    if (edges[i].Any(a => edges[j].Any(b => a.Item2.DistanceTo(b.Item2) <= tolerance
                        && ((a.Item1.DistanceTo(b.Item1) <= tolerance && a.Item3.DistanceTo(b.Item3) <= tolerance)
                            || (a.Item1.DistanceTo(b.Item3) <= tolerance && a.Item3.DistanceTo(b.Item1) <= tolerance)))))
                        group[Root(j)] = Root(i);
            var joined = new List<Brep>();
            foreach (var members in Enumerable.Range(0, breps.Count).GroupBy(Root))
            {
                var brep = breps[members.First()].DuplicateBrep();
                foreach (var k in members.Skip(1)) brep.Append(breps[k]);
                joined.Add(brep);
            }
            return joined.ToArray();
        }
    }

    extension(Brep b)
    {
        /// <summary>
        /// The brep with every closed planar loop of its open edges capped by a planar face, or null when there is
        /// nothing to cap. A single wall whose two open loops are one outline moved along the plane's normal is
        /// rebuilt as a capped extrusion, so it comes back a closed solid.
        /// </summary>
        public Brep? CapPlanarHoles(double tolerance)
        {
            var naked = b.DuplicateNakedEdgeCurves(true, true);
            if (naked == null || naked.Length == 0) return null;
            var loops = Curve.JoinCurves(naked, tolerance).Where(c => c.IsClosed && c.IsPlanar(tolerance)).ToList();
            if (loops.Count == 0) return null;
            if (b.Faces.Count == 1 && loops.Count == 2 && Prism(b, loops[0], loops[1], tolerance) is { } solid)
                return solid;
            var capped = b.DuplicateBrep();
            var any = false;
            foreach (var loop in loops)
                if (Brep.CreatePlanarBreps(loop, tolerance) is { Length: > 0 } caps)
                {
                    capped.Append(caps[0]);
                    any = true;
                }
            return any ? capped : null;
        }
    }

    extension(BrepFaceList faces)
    {
        /// <summary>
        /// Splits every untrimmed face at the creases inside it where the surface turns by more than
        /// <paramref name="kinkTolerance"/>, each flat part becoming a face of its own.
        /// </summary>
        public bool SplitKinkyFaces(double kinkTolerance, bool compact)
        {
            if (faces.Count == 0) return true;
            var brep = faces[0].Brep;
            for (var i = faces.Count - 1; i >= 0; i--)
            {
                var face = faces[i];
                if (!face.IsSurface) continue;
                var pieces = Split(face.DuplicateSurface(), kinkTolerance);
                if (pieces.Count < 2) continue;
                if (face.OrientationIsReversed)
                    foreach (var p in pieces) p.Reverse(0, true);
                faces.RemoveAt(i);
                foreach (var piece in pieces) brep.Append(Brep.CreateFromSurface(piece));
            }
            if (compact) brep.Compact();
            return true;
        }
    }

    extension(Surface)
    {
        /// <summary>The surface swept by a profile curve moved along a direction.</summary>
        public static Surface? CreateExtrusion(Curve profile, Vector3d direction)
        {
            if (profile == null || direction.IsTiny()) return null;
            var moved = profile.DuplicateCurve();
            moved.Translate(direction);
            return NurbsSurface.CreateRuledSurface(profile, moved);
        }
    }

    private static List<Point2d> Polygon(Curve c, Plane plane, double tolerance)
    {
        var ts = Sampling.Parameters(c, tolerance, 0.1);
        return ts.Take(ts.Count - 1).Select(t =>
        {
            plane.ClosestParameter(c.PointAt(t), out var x, out var y);
            return new Point2d(x, y);
        }).ToList();
    }

    /// <summary>
    /// One planar face: the outline and holes drawn in the world XY plane, extruded upwards with caps, the bottom
    /// cap taken and moved back into the plane.
    /// </summary>
    private static Brep? PlanarFace(Plane plane, Curve outer, List<Curve> holes)
    {
        var toXY = Transform.PlaneToPlane(plane, Plane.WorldXY);
        Curve Flat(Curve c)
        {
            var d = c.DuplicateCurve();
            d.Transform(toXY);
            return d;
        }
        Brep? face;
        if (holes.Count == 0)
            face = Brep.CreateTrimmedPlane(Plane.WorldXY, Flat(outer));
        else
        {
            var extrusion = new Extrusion();
            if (!extrusion.SetPathAndUp(Point3d.Origin, new Point3d(0, 0, 1), Vector3d.YAxis)) return null;
            if (!extrusion.SetOuterProfile(Flat(outer), true)) return null;
            foreach (var hole in holes) extrusion.AddInnerProfile(Flat(hole));
            var solid = extrusion.ToBrep(false);
            var cap = solid?.Faces.FirstOrDefault(f => f.GetBoundingBox(false) is var box
                && Math.Abs(box.Min.Z) < 1e-9 && Math.Abs(box.Max.Z) < 1e-9);
            face = cap == null ? null : solid!.Faces.ExtractFace(cap.FaceIndex);
            // The bottom cap faces down, out of the solid; the face is turned to face along the plane's normal.
            face?.Flip();
        }
        face?.Transform(Transform.PlaneToPlane(Plane.WorldXY, plane));
        return face;
    }

    /// <summary>
    /// A closed extrusion for a wall whose two open loops are one outline moved along the outline's normal, or
    /// null when they are not, or the extrusion does not fill the wall's box.
    /// </summary>
    private static Brep? Prism(Brep wall, Curve a, Curve b, double tolerance)
    {
        if (!a.TryGetPlane(out var plane, tolerance)) return null;
        var boxA = a.GetBoundingBox(false);
        var boxB = b.GetBoundingBox(false);
        var move = boxB.Center - boxA.Center;
        if (Vector3d.CrossProduct(move, plane.ZAxis).Length > tolerance) return null;
        if ((boxA.Min + move).DistanceTo(boxB.Min) > tolerance || (boxA.Max + move).DistanceTo(boxB.Max) > tolerance)
            return null;
        var wallBox = wall.GetBoundingBox(false);
        foreach (var height in new[] { move.Length, -move.Length })
        {
            var extrusion = Extrusion.Create(a, height, true);
            var brep = extrusion?.ToBrep(true);
            if (brep == null) continue;
            var box = brep.GetBoundingBox(false);
            if (box.Min.DistanceTo(wallBox.Min) <= tolerance && box.Max.DistanceTo(wallBox.Max) <= tolerance)
                return brep;
        }
        return null;
    }

    /// <summary>A surface cut at every crease sharper than the angle, in both directions.</summary>
    private static List<Surface> Split(Surface surface, double angle)
    {
        for (var dir = 0; dir < 2; dir++)
        {
            var domain = surface.Domain(dir);
            var across = surface.Domain(1 - dir);
            var t = domain.T0;
            while (surface.GetNextDiscontinuity(dir, Continuity.C1_continuous, t, domain.T1, out var at) && at > t)
            {
                t = at;
                if (at >= domain.T1) break;
                var e = (domain.T1 - domain.T0) * 1e-7;
                var crease = new[] { 0.25, 0.5, 0.75 }.Any(f =>
                {
                    var s = across.ParameterAt(f);
                    var before = dir == 0 ? surface.NormalAt(at - e, s) : surface.NormalAt(s, at - e);
                    var after = dir == 0 ? surface.NormalAt(at + e, s) : surface.NormalAt(s, at + e);
                    return Vector3d.VectorAngle(before, after) > angle;
                });
                if (!crease) continue;
                var parts = surface.Split(dir, at);
                if (parts is not { Length: 2 }) continue;
                var result = Split(parts[0], angle);
                result.AddRange(Split(parts[1], angle));
                return result;
            }
        }
        return [surface];
    }
}
