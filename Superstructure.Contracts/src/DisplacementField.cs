namespace Superstructure.Contracts;

/// <summary>
/// The displacement of a meshed surface, interpolated over its quadrilaterals
/// (triangles as degenerate quads) laid flat in the plane of the surface. Any point
/// of the surface can be asked for the displacement at that place.
/// </summary>
public sealed class DisplacementField
{
	private readonly Vec3d[] _points;
	private readonly Vec3d[] _displacement;
	private readonly int[] _faces;
	private readonly Vec3d _origin, _u, _v;

	/// <summary>
	/// Bucket grid over the flattened points; each bucket lists the faces whose bounding box
	/// touches it, so a lookup only tests nearby faces.
	/// </summary>
	private readonly double _x0, _y0, _cell;
	private readonly int _nx, _ny;
	private readonly List<int>[] _grid;

	private DisplacementField(Vec3d[] points, Vec3d[] displacement, int[] faces, Vec3d origin, Vec3d u, Vec3d v)
	{
		_points = points;
		_displacement = displacement;
		_faces = faces;
		_origin = origin;
		_u = u;
		_v = v;

		// Seeded with the extremes so the first point sets all four bounds.
		double x0 = double.MaxValue, y0 = double.MaxValue, x1 = double.MinValue, y1 = double.MinValue;
		foreach (var p in points)
		{
			x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y);
			x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y);
		}

		int faceCount = faces.Length / 4;
		// About one cell per face along a side, capped at 256 so the grid has at most 256 × 256
		// buckets; for 100 faces the side is split 10 ways.
		int resolution = Math.Clamp((int)Math.Ceiling(Math.Sqrt(faceCount)), 1, 256);
		// The floor on the cell size stops a zero-extent surface from dividing by zero in Cell.
		_cell = Math.Max(Math.Max(x1 - x0, y1 - y0) / resolution, 1e-9);
		_x0 = x0;
		_y0 = y0;
		// The extra cell keeps the point at the far edge inside the grid before clamping.
		_nx = Math.Max(1, (int)Math.Ceiling((x1 - x0) / _cell) + 1);
		_ny = Math.Max(1, (int)Math.Ceiling((y1 - y0) / _cell) + 1);
		_grid = new List<int>[_nx * _ny];

		for (int f = 0; f < faceCount; f++)
		{
			double a0 = double.MaxValue, a1 = double.MaxValue, b0 = double.MinValue, b1 = double.MinValue;
			for (int i = 0; i < 4; i++)
			{
				int p = faces[4 * f + i];
				// A -1 corner marks a triangle and has no position to add to the box.
				if (p < 0)
					continue;
				a0 = Math.Min(a0, points[p].X);
				a1 = Math.Min(a1, points[p].Y);
				b0 = Math.Max(b0, points[p].X);
				b1 = Math.Max(b1, points[p].Y);
			}
			// A face is listed in every cell its box overlaps, so a point near a cell edge still
			// finds it.
			for (var cx = Cell(a0, _x0, _nx); cx <= Cell(b0, _x0, _nx); cx++)
			{
				for (var cy = Cell(a1, _y0, _ny); cy <= Cell(b1, _y0, _ny); cy++)
				{
					(_grid[cx + _nx * cy] ??= new()).Add(f);
				}
			}
		}
	}

	public int FaceCount => _faces.Length / 4;

	/// <summary>null when the surface has no part with a usable footprint.</summary>
	public static DisplacementField? Of(MeshView mesh, string surfaceId, float[] displacementsM)
	{
		// Reuses the surface's existing block if the mesh has one and builds it from the owned
		// quads and triangles otherwise.
		var block = mesh.Surfaces.FirstOrDefault(b => b.Owner == surfaceId)
			?? MeshBlocks.Build(surfaceId, mesh,
				mesh.QuadOwners.TryGetValue(surfaceId, out var quads) ? quads : Array.Empty<int>(),
				mesh.TriangleOwners.TryGetValue(surfaceId, out var tris) ? tris : Array.Empty<int>());
		if (block.FaceCount == 0)
			return null;

		int n = block.VertexCount;
		var position = new Vec3d[n];
		var displacement = new Vec3d[n];
		for (int i = 0; i < n; i++)
		{
			int vertex = block.Vertices[i];
			position[i] = mesh.Position(vertex);
			// Vertices beyond the end of the displacement array get no displacement rather than
			// throwing.
			displacement[i] = 3 * vertex + 2 < displacementsM.Length
				? new Vec3d(displacementsM[3 * vertex], displacementsM[3 * vertex + 1], displacementsM[3 * vertex + 2])
				: Vec3d.Zero;
		}
		// Cloned because the triangle flag below writes into the face list.
		var faces = (int[])block.Faces.Clone();

		// The frame comes straight from the geometry: the first face with a usable
		// edge and normal sets the plane the field is laid flat in.
		var a = position[faces[0]];
		var axis = Vec3d.Zero;
		var tangent = Vec3d.Zero;
		var normal = Vec3d.Zero;
		for (int f = 0; f < faces.Length / 4 && normal.Length == 0; f++)
		{
			var p = position[faces[4 * f]];
			var edge1 = position[faces[4 * f + 1]] - p;
			var edge2 = position[faces[4 * f + 2]] - p;
			// A zero edge or collinear corners give no usable plane, so the search moves to the
			// next face.
			var n3 = edge1.Cross(edge2).Unit;
			if (n3.Length == 0 || edge1.Length == 0)
				continue;
			a = p;
			axis = n3;
			tangent = edge1.Unit;
			// The normal of the surface crossed with the tangent gives the in-plane second axis,
			// so tangent and this axis are orthonormal.
			normal = axis.Cross(tangent);
		}
		if (normal.Length == 0)
			return null;

		// A degenerate quad records its triangle by repeating the third corner; flag it so
		// interpolation takes the triangle branch and never divides by zero.
		for (int f = 0; f < faces.Length / 4; f++)
			if (faces[4 * f + 3] == faces[4 * f + 2])
				faces[4 * f + 3] = -1;

		var points = new Vec3d[n];
		for (int i = 0; i < n; i++)
		{
			var w = position[i] - a;
			// Flattened coordinates: distance along the tangent and along the in-plane second
			// axis; the out-of-plane part is dropped.
			points[i] = new Vec3d(w.Dot(tangent), w.Dot(normal), 0);
		}
		return new DisplacementField(points, displacement, faces, a, tangent, normal);
	}

	public Vec3d DisplacementAt(Vec3d pointM)
	{
		var w = pointM - _origin;
		double x = w.Dot(_u), y = w.Dot(_v);
		// Points off the grid are clamped to its edge cells.
		var grid = _grid[Cell(x, _x0, _nx) + _nx * Cell(y, _y0, _ny)];
		int best = -1;
		var bestWeights = default((double, double, double, double));
		double bestOut = double.MaxValue;
		void Try(int f)
		{
			var weights = Weights(f, x, y, out var outside);
			// Written as a negated comparison so a NaN distance never becomes the best face.
			if (!(outside < bestOut))
				return;
			bestOut = outside;
			best = f;
			bestWeights = weights;
		}
		if (grid is not null)
			foreach (var f in grid) Try(f);
		// Falls back to scanning every face when the cell holds no face or only faces the point
		// lies outside, so the nearest face still wins.
		if (best < 0 || bestOut > 1e-6)
			for (int f = 0; f < FaceCount; f++) Try(f);

		// Only reached when every face is degenerate.
		if (best < 0)
			return Vec3d.Zero;
		int i = 4 * best;
		var d = _displacement[_faces[i]] * bestWeights.Item1
			+ _displacement[_faces[i + 1]] * bestWeights.Item2
			+ _displacement[_faces[i + 2]] * bestWeights.Item3;
		if (_faces[i + 3] >= 0)
			d += _displacement[_faces[i + 3]] * bestWeights.Item4;
		return d;
	}

	/// <summary>Corner weights of (<paramref name="x"/>, <paramref name="y"/>) in face <paramref name="f"/>,
	/// and how far outside it the point is (zero when inside).</summary>
	private (double, double, double, double) Weights(int f, double x, double y, out double outside)
	{
		int i = 4 * f;
		var p0 = _points[_faces[i]];
		var p1 = _points[_faces[i + 1]];
		var p2 = _points[_faces[i + 2]];

		if (_faces[i + 3] < 0)
		{
			// Triangle.
			double det = (p1.X - p0.X) * (p2.Y - p0.Y) - (p2.X - p0.X) * (p1.Y - p0.Y);
			// A zero-area triangle can place no point, so it ranks last.
			if (Math.Abs(det) < 1e-18)
			{
				outside = double.MaxValue;
				return default;
			}
			double a = ((x - p0.X) * (p2.Y - p0.Y) - (p2.X - p0.X) * (y - p0.Y)) / det;
			double b = ((p1.X - p0.X) * (y - p0.Y) - (x - p0.X) * (p1.Y - p0.Y)) / det;
			double c = 1 - a - b;
			// The distance outside is the most negative barycentric coordinate.
			outside = Math.Max(0, -Math.Min(c, Math.Min(a, b)));
			// Negative weights are clipped and the rest renormalised, so a point outside takes the
			// triangle's edge values instead of extrapolating.
			c = Math.Max(c, 0); a = Math.Max(a, 0); b = Math.Max(b, 0);
			double sum = c + a + b;
			return (c / sum, a / sum, b / sum, 0);
		}

		var p3 = _points[_faces[i + 3]];
		// Invert the bilinear map with Newton steps, starting from the middle of the patch.
		double s = 0.5, t = 0.5;
		for (int iter = 0; iter < 12; iter++)
		{
			// Residual of the bilinear map at (s, t) against the target point.
			double rx = (1 - s) * (1 - t) * p0.X + s * (1 - t) * p1.X + s * t * p2.X + (1 - s) * t * p3.X - x;
			double ry = (1 - s) * (1 - t) * p0.Y + s * (1 - t) * p1.Y + s * t * p2.Y + (1 - s) * t * p3.Y - y;
			double j11 = (1 - t) * (p1.X - p0.X) + t * (p2.X - p3.X);
			double j12 = (1 - t) * (p1.Y - p0.Y) + t * (p2.Y - p3.Y);
			double j21 = (1 - s) * (p3.X - p0.X) + s * (p2.X - p1.X);
			double j22 = (1 - s) * (p3.Y - p0.Y) + s * (p2.Y - p1.Y);
			double det = j11 * j22 - j21 * j12;
			// A singular Jacobian stops the iteration where it is; the outside measure then
			// reports how far off that estimate is.
			if (Math.Abs(det) < 1e-18)
				break;
			double ds = (rx * j22 - ry * j21) / det;
			double dt = (j11 * ry - j12 * rx) / det;
			s -= ds;
			t -= dt;
			if (Math.Abs(ds) + Math.Abs(dt) < 1e-12)
				break;
		}
		// Zero when 0 ≤ s, t ≤ 1; otherwise how far s or t overshoots the unit square.
		outside = Math.Max(Math.Max(-s, s - 1), Math.Max(Math.Max(-t, t - 1), 0));
		if (double.IsNaN(outside))
		{
			outside = double.MaxValue;
			return default;
		}
		// Clamped so a point outside gets the patch's edge values.
		s = Math.Clamp(s, 0, 1);
		t = Math.Clamp(t, 0, 1);
		return ((1 - s) * (1 - t), s * (1 - t), s * t, (1 - s) * t);
	}

	private int Cell(double value, double from, int count)
		=> Math.Clamp((int)Math.Floor((value - from) / _cell), 0, count - 1);
}
