using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>
/// Checks run in order, so each later test can rely on the earlier ones: the planarity test needs a
/// unit normal, which needs a nonzero area.
/// </summary>
internal static class Prisms
{
    /// <summary>Why this solid cannot be modelled, or null when it can.</summary>
    public static string Problem(Prism p, double tol)
    {
        if (p.Base.Count < 3)
            return "the solid's base needs three corners or more";

        // Wraps with the modulo so the closing edge from the last corner back to the first is
        // tested too.
        for (int i = 0; i < p.Base.Count; i++)
            if (p.Base[i].DistanceTo(p.Base[(i + 1) % p.Base.Count]) <= tol)
                return "two neighbouring corners of the solid's base lie within the tolerance";

        var n = Normal(p.Base);
        // Compared against tol squared because the normal is twice the vector area, an area-like
        // quantity; for a 1 mm tolerance a base under about 0.5 square millimetres is rejected.
        if (n.Length <= tol * tol)
            return "the solid's base has no area";
        var u = n.Unit;

        foreach (var v in p.Base)
            if (Math.Abs((v - p.Base[0]).Dot(u)) > tol)
                return "the solid's base is not planar";

        // A sweep lying in the base plane would give a solid with no volume.
        if (Math.Abs(p.Extrusion.Dot(u)) <= tol)
            return "the solid's sweep does not leave the plane of its base";

        return null;
    }

    /// <summary>
    /// The protobuf solid, base wound so its normal points along the sweep.
    /// </summary>
    public static VolumePrism ToWire(Prism p, byte[] id)
    {
        var ring = p.Base.ToList();
        // A negative dot product means the ring winds against the sweep; reversing flips the
        // normal's sign without changing the outline.
        if (Normal(ring).Dot(p.Extrusion) < 0)
            ring.Reverse();

        var w = new VolumePrism { Extrusion = Wire.Mm(p.Extrusion), Id = Wire.Id(id) };
        w.Base.AddRange(ring.Select(Wire.Mm));
        return w;
    }

    /// <summary>
    /// Newell's normal - the sum of the edges' cross products, which is
    /// twice the face's vector area.
    /// </summary>
    private static Vec3d Normal(IReadOnlyList<Vec3d> ring)
    {
        double x = 0, y = 0, z = 0;
        for (int i = 0; i < ring.Count; i++)
        {
            var a = ring[i];
            var b = ring[(i + 1) % ring.Count];
            // Each term pairs a coordinate difference with a sum, so a translated ring gives the
            // same normal.
            x += (a.Y - b.Y) * (a.Z + b.Z);
            y += (a.Z - b.Z) * (a.X + b.X);
            z += (a.X - b.X) * (a.Y + b.Y);
        }
        return new Vec3d(x, y, z);
    }
}
