// Stands in for Rhino's SpaceMorph.Morph(GeometryBase), which the Rhino3dm package lacks.
namespace Rhino.Geometry;

public static class SpaceMorphExtensions
{
    extension(SpaceMorph morph)
    {
        /// <summary>
        /// Moves the geometry through the morph in place: every mesh vertex, point, polyline corner and line end,
        /// and every control point of a NURBS curve, refined first (unless structure is preserved) so the curve can
        /// follow the morph between its old control points. Other geometry (breps among them) is not morphed and
        /// gives false.
        /// </summary>
        public bool Morph(GeometryBase geometry)
        {
            switch (geometry)
            {
                case Mesh mesh:
                    for (var i = 0; i < mesh.Vertices.Count; i++)
                        mesh.Vertices.SetVertex(i, morph.MorphPoint(mesh.Vertices[i]));
                    if (mesh.Normals.Count > 0) mesh.Normals.ComputeNormals();
                    return true;
                case Point point:
                    point.Location = morph.MorphPoint(point.Location);
                    return true;
                case PolylineCurve polyline:
                    for (var i = 0; i < polyline.PointCount; i++)
                        polyline.SetPoint(i, morph.MorphPoint(polyline.Point(i)));
                    return true;
                case LineCurve line:
                    var (a, b) = (morph.MorphPoint(line.PointAtStart), morph.MorphPoint(line.PointAtEnd));
                    return line.SetStartPoint(a) && line.SetEndPoint(b);
                case NurbsCurve nurbs:
                    if (!morph.PreserveStructure)
                    {
                        // Each span is cut in four, so the control points sit closer to the curve.
                        var spans = Enumerable.Range(0, nurbs.SpanCount).Select(nurbs.SpanDomain).ToList();
                        foreach (var span in spans)
                            foreach (var f in new[] { 0.25, 0.5, 0.75 })
                                nurbs.Knots.InsertKnot(span.ParameterAt(f), 1);
                    }
                    for (var i = 0; i < nurbs.Points.Count; i++)
                    {
                        var cp = nurbs.Points[i];
                        nurbs.Points.SetPoint(i, morph.MorphPoint(cp.Location), cp.Weight);
                    }
                    return true;
                default:
                    return false;
            }
        }
    }
}
