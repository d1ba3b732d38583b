using Superstructure.Contracts;
using SMesh = global::Rhino.Geometry.Mesh;
using SLine = global::Rhino.Geometry.Line;

namespace Superstructure.Rhino;

/// <summary>Undeformed member shapes as Rhino meshes and lines.</summary>
public static class MemberMeshes
{
    /// <summary>A surface's outline and holes as a triangle mesh and, per ring, the lines between
    /// its points.</summary>
    public static (SMesh, SLine[]) Surface(SurfaceSpec s, double scale)
    {
        // Each ring's drawn points are used both for triangulation and for the outline lines, so
        // the two stay in step.
        var outer = Outlines.Drawn(s.Vertices, s.Ellipse);
        var holes = s.Openings.Select((o, i) => Outlines.Drawn(o, s.EllipseOpenings.Contains(i))).ToList();
        var (positions, indices, normal) = Polygons.Planar(outer, holes);
        var coords = new float[3 * positions.Length];
        var normals = new float[3 * positions.Length];
        // Positions are divided by scale into model units; every vertex takes the same normal
        // because the polygon is planar.
        for (int i = 0; i < positions.Length; i++)
        {
            coords[3 * i] = (float)(positions[i].X / scale);
            coords[3 * i + 1] = (float)(positions[i].Y / scale);
            coords[3 * i + 2] = (float)(positions[i].Z / scale);
            normals[3 * i] = (float)normal.X;
            normals[3 * i + 1] = (float)normal.Y;
            normals[3 * i + 2] = (float)normal.Z;
        }

        // Each triangle as a four-index face with its last corner repeated.
        var faces = new int[indices.Length / 3 * 4];
        // Any trailing one or two indices that don't make a whole triangle are left out.
        for (int f = 0, i = 0; i + 2 < indices.Length; i += 3, f += 4)
        {
            faces[f] = indices[i]; faces[f + 1] = indices[i + 1]; faces[f + 2] = faces[f + 3] = indices[i + 2];
        }

        var mesh = RhinoGeometry.BlockMesh(coords, faces, null, normals);
        // Each ring is closed: modulo joins its last point back to its first.
        var lines = new[] { outer }.Concat(holes).SelectMany(ring => ring.Select((p, i) =>
            new SLine(RhinoGeometry.ToPoint(p, scale), RhinoGeometry.ToPoint(ring[(i + 1) % ring.Count], scale)))).ToArray();
        return (mesh, lines);
    }

    public static (SMesh Mesh, SLine[]) Solid(MemberSpec m, SectionOutlineSpec? outline, double scale)
        => Solid(SolidPlacement.MemberPieces(m, outline), scale);

    /// <summary>A solid's pieces swept undeformed, as a mesh and its edge lines; no mesh when
    /// the sweep has no faces.</summary>
    public static (SMesh? Mesh, SLine[] Lines) Solid(IReadOnlyList<SolidPiece> pieces, double scale)
    {
        // Sweeps are capped, so the solids are closed.
        var line = SectionSweep.Undeformed(pieces, scale);
        // When there are no faces, both the mesh and the edge lines are left empty.
        return line.Faces.Length == 0 ? (null, [])
        : (RhinoGeometry.BlockMesh(line.Rest, line.Faces, null, line.Normals), RhinoGeometry.Lines(line.Rest, line.Edges));
    }
}
