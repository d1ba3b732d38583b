namespace Superstructure.Rhino;

using global::Rhino.Geometry;
using Superstructure.Contracts;

/// <summary>Deformed model geometry: tessellate the element curves into line segments, chain them
/// into NURBS member curves, and build the section surfaces, shell meshes and morphed surfaces. All
/// in document units except the displacement field, which is metres and scaled here.</summary>
public static class DeformedGeometry
{
    /// <summary>Sub-segments drawn per curved polynomial piece.</summary>
    public const int SamplesPerElement = 8;

    /// <summary>
    /// Flattens every run of every member into one element list; member order follows the
    /// dictionary.
    /// </summary>
    public static Line[] Lines(Contracts.DeformedModel model, double scale, double metresPerUnit,
        int samples = SamplesPerElement) =>
        Lines([.. model.Members.Values.SelectMany(runs => runs).SelectMany(run => run.Elements)], scale, metresPerUnit,
            samples);

    /// <summary>The tessellation of a set of element curves, <paramref name="samples"/> sub-segments per
    /// polynomial piece; a piece of degree 1 or less is a single segment.</summary>
    public static Line[] Lines(IReadOnlyList<ElementCurve> elements, double scale, double metresPerUnit,
        int samples = SamplesPerElement)
    {
        // Capacity is a guess; pieces of degree 1 or less add only one line each.
        var lines = new List<Line>(elements.Count * samples);
        foreach (var element in elements)
        foreach (var piece in element.Pieces)
        {
            var n = piece.Degree <= 1 ? 1 : samples; // a chord has no deflection to resolve
            var prev = RhinoGeometry.ToPoint(element.PointAt(piece.T0, scale), metresPerUnit);
            for (var i = 1; i <= n; i++)
            {
                // Parameters are spaced evenly: with T0 = 0, T1 = 2 and 8 samples, points fall
                // every 0.25.
                var next = RhinoGeometry.ToPoint(element.PointAt(piece.T0 + ((piece.T1 - piece.T0) * i / n), scale),
                    metresPerUnit);
                lines.Add(new Line(prev, next));
                prev = next;
            }
        }
        return [.. lines];
    }

    /// <summary>One element's own deformed centreline as a single NURBS curve (document units).</summary>
    public static NurbsCurve? ElementCurveOf(ElementCurve element, double scale, double metresPerUnit) =>
        MemberCurveOf([element], scale, metresPerUnit);

    /// <summary>The NURBS curve (document units) chaining one or more element polynomials into one
    /// structural member, built from the member's control net, or <c>null</c> if building or
    /// validation fails.</summary>
    public static NurbsCurve? MemberCurveOf(IReadOnlyList<ElementCurve> elements, double scale, double metresPerUnit)
    {
        var net = MemberNet.Of(elements, scale);
        if (net is null) return null;
        // Order is degree + 1; a cubic net gives order 4.
        var curve = new NurbsCurve(3, false, net.Degree + 1, net.Points.Length);
        // Knots are divided by metresPerUnit like the points, so the parameter stays
        // arc-length-like in document units.
        for (var k = 0; k < net.Knots.Length; k++) curve.Knots[k] = net.Knots[k] / metresPerUnit;
        for (var i = 0; i < net.Points.Length; i++)
            curve.Points.SetPoint(i, RhinoGeometry.ToPoint(net.Points[i], metresPerUnit));
        return curve.IsValid ? curve : null;
    }

    /// <summary>The cross-section faces as Rhino NURBS surfaces (document units), one per face patch, joined
    /// into a single brep. <c>null</c> when no face is valid or the join fails.</summary>
    public static Brep? SectionBrep(IReadOnlyList<SectionSurface> faces, double metresPerUnit)
    {
        var singles = new List<Brep>(faces.Count);
        foreach (var face in faces)
        {
            var rows = face.Points.GetLength(0);
            var columns = face.Points.GetLength(1);
            // Non-rational only when every weight is within 1e-15 of 1, which picks the overload
            // below.
            var rational = face.Weights.Any(w => Math.Abs(w - 1) > 1e-15);
            var nurbs = NurbsSurface.Create(3, rational, face.DegreeAlong + 1, face.DegreeAcross + 1, rows, columns);
            if (nurbs is null) continue;
            for (var i = 0; i < face.KnotsAlong.Length; i++) nurbs.KnotsU[i] = face.KnotsAlong[i] / metresPerUnit;
            // Across knots are not divided, unlike the along knots.
            for (var j = 0; j < face.KnotsAcross.Length; j++) nurbs.KnotsV[j] = face.KnotsAcross[j]; // dimensionless
            for (var i = 0; i < rows; i++)
            {
                for (var j = 0; j < columns; j++)
                {
                    var point = RhinoGeometry.ToPoint(face.Points[i, j], metresPerUnit);
                    // Weights are indexed by column only, so every row shares the across weights.
                    if (rational) nurbs.Points.SetPoint(i, j, point, face.Weights[j]);
                    else nurbs.Points.SetPoint(i, j, point); // RhinoCommon's non-rational overload
                }
            }
            if (nurbs.IsValid && nurbs.ToBrep() is { } brep) singles.Add(brep);
        }
        if (singles.Count == 0) return null;
        var tolerance = RhinoGeometry.Tolerance(metresPerUnit);
        // Join may leave several pieces; they are appended into one brep instead of dropping any.
        var joined = Brep.JoinBreps(singles, tolerance);
        if (joined is null || joined.Length == 0) return null;
        var brepOut = joined[0];
        for (var i = 1; i < joined.Length; i++) brepOut.Append(joined[i]);
        return brepOut;
    }

    /// <summary>The FEM mesh of a surface block, in document units, posed by the per-vertex
    /// displacements (metres) exaggerated by <paramref name="scale"/>; without displacements it is
    /// the rest shape.</summary>
    public static Mesh SurfaceMesh(MeshView mesh, MeshBlock block, float[]? displacementsM, double scale,
        double metresPerUnit)
    {
        var mesh3 = RhinoGeometry.BlockMesh(
            MeshBlocks.Positions(mesh, block, metresPerUnit, displacementsM, scale), block.Faces, null, null);
        // Normals are recomputed because the posed positions differ from the rest shape.
        mesh3.Normals.ComputeNormals();
        return mesh3;
    }

    /// <summary>The posed shell block, thickened along the run of its owner's surface piece when
    /// there is one with a non-zero run. Returns the positions and face indices, and whether it
    /// was thickened; otherwise the posed surface and its own faces.</summary>
    public static System.ValueTuple<float[], int[], bool> SurfaceSolid(MeshView mesh, MeshBlock block,
        IReadOnlyList<SolidPiece> pieces, double metresPerUnit, float[]? displacementsM, double scale)
    {
        var rest = MeshBlocks.Positions(mesh, block, metresPerUnit, displacementsM, scale);
        // Only the first surface piece owned by this block's owner is used.
        var owner = pieces.FirstOrDefault(p => p.Surface && p.MemberId == block.Owner);
        if (owner is not null && block.VertexCount > 0)
        {
            var axis = owner.PathEnd - owner.PathStart; // the thickening direction
            // The first vertex's rest position, without displacement, is the origin for the
            // thickness offsets.
            var restFirst = MeshBlocks.Positions(mesh, block, metresPerUnit, null, 1);
            var firstVertex = new Vec3d(restFirst[0], restFirst[1], restFirst[2]) * metresPerUnit;
            // Offsets project the run's ends onto the axis: a run from 0 to 0.2 m with the first
            // vertex at 0.1 m gives s0 = -0.1 and s1 = 0.1 before unit conversion.
            var s0 = (owner.PathStart - firstVertex).Dot(axis.Unit) / metresPerUnit; // the run's ends…
            var s1 = (owner.PathEnd - firstVertex).Dot(axis.Unit) / metresPerUnit; // …relative to the first vertex
            // A run under 1e-9 has no usable direction, so the posed surface is returned
            // unthickened.
            if (axis.Length > 1e-9)
            {
                var (positions, faces) = MeshBlocks.Thick(rest, block.Faces, MeshBlocks.Boundary(block), s0, s1, axis.Unit);
                return (positions, faces, true);
            }
        }
        return (rest, block.Faces, false);
    }

    /// <summary>One surface result's coordinates ready to carry its colours, the face indices, and
    /// whether they belong to a thickened shell: a field result rides its own block on this mesh,
    /// posed by the displacements; a line-face result is displaced along its member. <c>null</c>
    /// when there are no colours or the fit fails.</summary>
    public static (float[] positions, int[] faces, bool thickened)? Contour(SurfaceResult result,
        MeshView mesh, Contracts.DeformedModel model, float[]? displacementsM, double scale)
    {
        if (result.Colours is null) return null;
        if (result.Field is { } own)
        {
            // A field result needs displacements and a matching block; without either it returns
            // null, not a flat mesh.
            if (displacementsM is null || OwnBlock(mesh, own) is not { } owner) return null;
            return (MeshBlocks.Positions(mesh, owner, own.MetresPerUnit, displacementsM, scale), owner.Faces, true);
        }
        if (result.LineFace is not { } line) return null;
        var positions = new float[line.Positions.Length];
        return model.DisplaceAlongMember(result.Reference.MemberId, line.Positions, scale, line.MetresPerUnit, positions)
            ? (positions, line.Block.Faces, false)
            : null; // a member no run covers: leave it flat
    }

    /// <summary>The field's block on THIS mesh: the field's own block when the mesh is the one it
    /// came from, else the block with the same owner if its counts match and its rest positions
    /// agree – <c>null</c> otherwise.</summary>
    private static MeshBlock? OwnBlock(MeshView mesh, SurfaceField field)
    {
        // Same fingerprint means the same mesh, so the field's block is used directly.
        if (field.Mesh.Fingerprint == mesh.Fingerprint) return field.Block;
        var twin = mesh.Surfaces.FirstOrDefault(b => b.Owner == field.Block.Owner);
        if (twin is null || twin.VertexCount != field.Block.VertexCount || twin.Faces.Length != field.Block.Faces.Length)
            return null;
        var ownRest = MeshBlocks.Positions(mesh, twin, field.MetresPerUnit, null, 1);
        // Relative tolerance 1e-4, floored at 1: a coordinate of 50 may differ by 0.005, one of
        // 0.2 by 0.0001.
        for (var i = 0; i < ownRest.Length; i++)
            if (System.Math.Abs(ownRest[i] - field.RestPositions[i])
                > 1e-4f * System.Math.Max(1f, System.Math.Abs(ownRest[i])))
                return null;
        return twin;
    }

    /// <summary>One surface shown deformed: the design's brep, made deformable, every point carried
    /// by the displacement field and exaggerated by <paramref name="scale"/>. <c>null</c> when no
    /// brep can be built or the morph fails.</summary>
    public static Brep? MorphedSurface(SurfaceSpec spec, DisplacementField field, double scale, double metresPerUnit)
    {
        var brep = RhinoGeometry.SurfaceBrep(spec, metresPerUnit);
        if (brep is null) return null;
        // The morph needs a deformable brep; otherwise NURBS forms may not move.
        brep.MakeDeformable(); // a space morph needs a deformable brep
        var morph = new FieldMorph(field, scale, metresPerUnit)
        {
            Tolerance = RhinoGeometry.Tolerance(metresPerUnit),
            QuickPreview = false,
            PreserveStructure = false,
        };
        // A morph that passes but leaves an invalid brep also gives null.
        return morph.Morph(brep) && brep.IsValid ? brep : null;
    }

    /// <summary>A Rhino space-morph that displaces each point by the field (metres), scaled and
    /// converted to document units (document units in, document units out).</summary>
    private sealed class FieldMorph(DisplacementField field, double scale, double metresPerUnit)
        : SpaceMorph
    {
        public override Point3d MorphPoint(Point3d point)
        {
            var u = field.DisplacementAt(RhinoGeometry.ToMetres(point, metresPerUnit)); // metres
            // The field is sampled in metres; k scales it and turns it back into document units,
            // so scale 10 at 0.001 m per unit moves a 1 mm displacement by 10000 units.
            var k = scale / metresPerUnit;
            return new Point3d(point.X + (k * u.X), point.Y + (k * u.Y), point.Z + (k * u.Z));
        }
    }

}
