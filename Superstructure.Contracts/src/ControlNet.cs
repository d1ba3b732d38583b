namespace Superstructure.Contracts;

/// <summary>
/// A model's wire skeleton: the structural spine as geometry + connectivity.
/// <see cref="Edges"/> index pairs of <see cref="Vertices"/>; each face is an index ring.
/// Members surface as the edges between distinct vertices (<see cref="EdgePaths"/>);
/// faces as planar outlines (<see cref="FaceOutlines"/>).
/// </summary>
public sealed record ControlNet(IReadOnlyList<Vec3d> Vertices, IReadOnlyList<(int A, int B)> Edges,
	IReadOnlyList<IReadOnlyList<int>> Faces)
{
	/// <summary>Member edges as straight paths. Edges with an out-of-range index or whose ends lie
	/// within <paramref name="toleranceM"/> of each other are skipped.</summary>
	public List<MemberPath> EdgePaths(double toleranceM)
	{
		var paths = new List<MemberPath>(Edges.Count);
		foreach (var (a, b) in Edges)
		{
			// Bad indices are skipped instead of throwing, so a malformed net still yields its
			// valid members.
			if (a < 0 || b < 0 || a >= Vertices.Count || b >= Vertices.Count) continue;
			// A zero-length member would have no direction.
			if (Vertices[a].DistanceTo(Vertices[b]) <= toleranceM) continue;
			paths.Add(new MemberPath([Vertices[a], Vertices[b]], MemberShape.Straight));
		}
		return paths;
	}

	/// <summary>Planar faces as closed surface outlines; non-planar faces are skipped and counted
	/// in <paramref name="notPlanar"/> instead of misdrawn.</summary>
	public List<SurfaceOutline> FaceOutlines(double toleranceM, out int notPlanar)
	{
		notPlanar = 0;
		var surfaces = new List<SurfaceOutline>(Faces.Count);
		foreach (var face in Faces)
		{
			var ring = new List<Vec3d>(face.Count);
			// Consecutive points within tolerance collapse into one, so a repeated index adds no
			// zero-length side.
			foreach (int v in face)
			{
				if (v < 0 || v >= Vertices.Count) continue;
				var p = Vertices[v];
				if (ring.Count > 0 && ring[ring.Count - 1].DistanceTo(p) <= toleranceM) continue;
				ring.Add(p);
			}
			// A ring that repeats its start at the end would otherwise close with a zero-length
			// side.
			if (ring.Count > 1 && ring[0].DistanceTo(ring[ring.Count - 1]) <= toleranceM) ring.RemoveAt(ring.Count - 1);
			// Fewer than three distinct points enclose no area, so such faces are dropped and not
			// counted as non-planar.
			if (ring.Count < 3) continue;
			if (!IsPlanar(ring, toleranceM)) { notPlanar++; continue; }
			surfaces.Add(new SurfaceOutline(ring, []));
		}
		return surfaces;
	}

	/// <summary>Newell-normal planarity test: every vertex within <paramref name="toleranceM"/>
	/// of the plane through the ring's centroid.</summary>
	public static bool IsPlanar(IReadOnlyList<Vec3d> ring, double toleranceM)
	{
		if (ring.Count < 3) return false;
		double nx = 0, ny = 0, nz = 0, cx = 0, cy = 0, cz = 0;
		for (int i = 0; i < ring.Count; i++)
		{
			var p = ring[i]; var q = ring[(i + 1) % ring.Count];
			// Newell sums stay well defined for concave rings, where a single corner's cross
			// product can point the wrong way.
			nx += (p.Y - q.Y) * (p.Z + q.Z);
			ny += (p.Z - q.Z) * (p.X + q.X);
			nz += (p.X - q.X) * (p.Y + q.Y);
			cx += p.X; cy += p.Y; cz += p.Z;
		}
		double len = Math.Sqrt(nx * nx + ny * ny + nz * nz);
		// Every vertex coinciding or lying on one line leaves no plane to test against.
		if (len <= 0) return false; // degenerate (collinear/zero-area) ring
		nx /= len; ny /= len; nz /= len;
		cx /= ring.Count; cy /= ring.Count; cz /= ring.Count;
		foreach (var p in ring)
			if (Math.Abs((p.X - cx) * nx + (p.Y - cy) * ny + (p.Z - cz) * nz) > toleranceM) return false;
		return true;
	}
}
