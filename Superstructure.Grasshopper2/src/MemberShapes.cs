using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// What the item would make the read produce, and with how much carried.
/// </summary>
internal static class MemberShapes
{
    // A SubD yields one shape per face where its meta carries surface values, and one
    // line member per edge otherwise; anything else yields its one shape.
    public static IReadOnlyList<ItemShape> Many(
        object item, MetaData meta, double scale, double toleranceM)
    {
        // Only a SubD splits into several shapes; any other item, wrapped or plain, yields exactly
        // one.
        if (ModelEntity.Plain(item) is not SubD s)
            return new[] { Of(item, meta, scale, toleranceM) };

        var shapes = new List<ItemShape>();
        // Without carried values the shapes read against empty meta, so no member values leak in
        // from null.
        var carried = meta != null && MemberValues.Carries(meta);
        var carriedMeta = carried ? meta : MetaData.Empty;

        if (carried && MemberValues.CarriesSurfaceValues(meta))
        {
            var net = SubDReading.Net(s, scale);

            // One shape per face, its part the face's own number; a face without an outline says why.
            for (var i = 0; i < net.Faces.Count; i++)
            {
                var read = (net with { Faces = [net.Faces[i]] }).FaceOutlines(toleranceM, out var notPlanar);
                shapes.Add(read.Count > 0
                    ? new ItemShape(ShapeKind.SurfaceMember, SurfaceMembers.OfOutline(read[0], carriedMeta), Values: carried, Part: i + 1)
                    : new ItemShape(ShapeKind.SurfaceMember, Why: notPlanar > 0 ? SubDReading.NotPlanar : "the face encloses no area", Values: carried, Part: i + 1));
            }

            return shapes;
        }

        var edges = SubDReading.Edges(s, scale, toleranceM);
        for (var i = 0; i < edges.Count; i++)
        {
            // Each edge is read with the same meta, so every line member from one SubD carries the
            // same values.
            var spec = MemberValues.Read(carriedMeta, edges[i].Vertices, edges[i].Shape);
            var curve = new LineCurve(RhinoGeometry.ToPoint(edges[i].Vertices[0], scale),
                RhinoGeometry.ToPoint(edges[i].Vertices[1], scale));

            // Parts count from one, matching the face parts above.
            shapes.Add(new ItemShape(ShapeKind.LineMember, spec, Values: carried, Curve: curve, Part: i + 1));
        }

        return shapes;
    }

    public static ItemShape Of(object item, MetaData meta, double scale, double toleranceM)
    {
        // Read the plain geometry, so a wrapped point reads as the point it is.
        if (ModelEntity.Plain(item) is Point3d point)
        {
            var at = RhinoGeometry.ToMetres(point, scale);

            // A point whose meta reads as a support is a support before anything else, and keeps
            // the identity as a support.
            if (meta != null && SupportValues.Read(meta, at) is { } read)
            {
                var (support, origin) = ModelOutputs.Identity(item, EntityKind.Support);
                return new ItemShape(ShapeKind.Support, read with { Key = support, Origin = origin }, Point: at);
            }

            // The node identity is taken before the load test, since an empty key there is part of
            // what marks the point as a load.
            var (node, nodeOrigin) = ModelOutputs.Identity(item, EntityKind.Node);

            // A point the meta was phrased for a load to carry is no node, and says so
            // rather than falling through to read as one.
            if (meta != null && node.Length == 0 && NodeValues.Name(meta) == null
                && !MemberValues.CarriesMemberValues(meta)
                && MemberLoads.Of(item, meta) is { } loads && loads.Points.Any() && !loads.Settlements.Any())
                return new ItemShape(ShapeKind.FreeLoad, Point: at);

            return new ItemShape(ShapeKind.Node,
                new NodeSpec(node, at) { Origin = nodeOrigin, Name = NodeValues.Name(meta) }, Point: at);
        }

        // Meta that carries modelling values but no member values names no member.
        if (ModellingValues.Carries(meta, null) && !MemberValues.CarriesMemberValues(meta))
            return default;

        // A surface reads its own plane into a section, where a curve reads its spine into
        // two nodes: tested before the line.
        if (SurfaceMembers.IsSurface(item))
        {
            // A null list when there is no meta, so nothing is gathered as unread where nothing
            // was carried.
            var unread = meta == null ? null : new List<(string, string)>();
            var spec = SurfaceMembers.Of(item, meta, scale, toleranceM, out var axial, out var why, unread);
            return new ItemShape(ShapeKind.SurfaceMember, spec, why, axial, unread);
        }

        if (MemberValues.AsCurve(item) is { } c)
        {
            // Beam loads phrase themselves in values, so the stream this member receives is
            // the only witness to them; the model the member builds would say "no carried
            // values" and stay unloaded without it.
            if (meta != null && !MemberValues.CarriesMemberValues(meta)
                && MemberLoads.Of(item, meta) is { Items.Count: > 0 })
                return new ItemShape(ShapeKind.FreeLoad, Curve: c);

            var unread = meta == null ? null : new List<(string, string)>();
            var spec = MemberValues.OfCurve(c, meta, scale, toleranceM, out var carried, out var why, unread);
            return new ItemShape(ShapeKind.LineMember, spec, why, carried, unread, c);
        }

        // Anything that is neither point, surface nor curve reads as the default shape.
        return default;
    }
}
