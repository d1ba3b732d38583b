/*
 * Turns a SubD into a ControlNet whose positions are in metres, and reads that net's edges as
 * member paths and its faces as surface outlines. Net numbers each distinct vertex id once in
 * traversal order, and edges and faces refer to those numbers. Edges and Faces each build a new
 * net from the SubD on every call and then hand off to the net.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using Superstructure.Contracts;

namespace Superstructure.Rhino
{
    public static class SubDReading
    {
        public const string NotPlanar = "the face is not planar";

        /// <summary>The control net of a SubD, with its corners in metres.</summary>
        public static ControlNet Net(SubD subd, double scale)
        {
            // Maps each SubD vertex id to its index in positions. A repeated id keeps its first
            // index.
            var ids = new Dictionary<uint, int>();
            var positions = new List<Vec3d>(subd.Vertices.Count);
            for (var v = subd.Vertices.First; v != null; v = v.Next)
                if (!ids.ContainsKey(v.Id))
                {
                    ids[v.Id] = positions.Count;
                    positions.Add(RhinoGeometry.ToMetres(v.ControlNetPoint, scale));
                }
            var edges = new List<(int a, int b)>(subd.Edges.Count);
            foreach (var e in subd.Edges)
            {
                var a = e.VertexFrom;
                var b = e.VertexTo;
                // An edge is kept only when both of its ends are present and known. Otherwise it
                // is skipped without notice.
                if (a != null && b != null && ids.TryGetValue(a.Id, out var i) && ids.TryGetValue(b.Id, out var j)) edges.Add((i, j));
            }
            var faces = new List<IReadOnlyList<int>>(subd.Faces.Count);
            foreach (var f in subd.Faces)
            {
                var corners = new List<int>(f.VertexCount);
                for (var i = 0; i < f.VertexCount; i++)
                {
                    var v = f.VertexAt(i);
                    // Unknown or missing corners are left out, so a face can come out with fewer
                    // corners than VertexCount.
                    if (v != null && ids.TryGetValue(v.Id, out var index)) corners.Add(index);
                }
                // Faces left with fewer than three known corners are dropped. For example, a quad
                // with two unknown corners keeps two indices and is not added.
                if (corners.Count >= 3) faces.Add(corners);
            }
            return new ControlNet(positions, edges, faces);
        }

        public static List<MemberPath> Edges(SubD subd, double scale, double toleranceM)
        {
            return Net(subd, scale).EdgePaths(toleranceM);
        }

        public static System.Collections.Generic.List<SurfaceOutline> Faces(SubD subd, double scale, double toleranceM, out int notPlanar)
        {
            return Net(subd, scale).FaceOutlines(toleranceM, out notPlanar);
        }
    }
}
