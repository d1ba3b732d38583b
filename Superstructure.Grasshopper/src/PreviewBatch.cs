/*
 * Gathers preview geometry from items that implement IBatchPreview into one shared Builder, then
 * turns it into a few merged meshes and line arrays plus one bounding box, so like pieces are
 * drawn together. Of is the only way to make a batch; after that, DrawMeshes and DrawWires run on
 * each redraw. DrawWires finishes with supports, slab-edge supports and release marks, whose
 * strokes are laid out anew for every view so they keep a fixed size in pixels. Those layouts
 * write into buffers held on the instance, and the same buffers are reused from one frame to the
 * next.
 */
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
namespace Superstructure.Grasshopper;
/// <summary>Many of one thing, binned so each lot is one draw call
/// rather than a mesh per member.</summary>
public sealed class PreviewBatch
{
	/// <summary>
	/// Keyed by ARGB value and opacity in whole percent, so opacities 0.333 and 0.334 both round to
	/// 33 and share one material; being static, the cache serves every batch.
	/// </summary>
	static readonly Dictionary<(int, int), DisplayMaterial> Materials = new();

	public MemberGroup[] Members { get; }
	public SurfaceGroup[] Surfaces { get; }
	public AxisGroup[] Axes { get; }
	public Mesh? Shaded { get; }
	public Mesh? Coloured { get; }
	public Line[] Lines { get; }
	public Line[] Outlines { get; }
	public Line[] SelectedLines { get; }
	public SupportAt[] Supports { get; }
	public EdgeAt[] EdgeSupports { get; }

	/// <summary>The release marks at member ends, the end each run of marks
	/// belongs to, and how many marks each end carries.</summary>
	public Line[] Releases { get; }
	/// <summary>
	/// ReleaseEnds and ReleaseCounts run in parallel: ReleaseCounts[i] consecutive entries of
	/// Releases belong to ReleaseEnds[i], so the counts sum to the number of release lines.
	/// </summary>
	public Point3d[] ReleaseEnds { get; }
	public int[] ReleaseCounts { get; }
	/// <summary>0.4 m in model units.</summary>
	public double ReleaseStub { get; }

	/// <summary>
	/// Metres per model unit, taken from the builder; it turns the 0.4 m stub into units and turns
	/// support points back into metres for MemberEnds.
	/// </summary>
	public double Scale { get; }
	public Point3d[] Nodes { get; }
	public BoundingBox Box { get; }

	public static int SectionPlace(SectionSpec section) => 0;

	/// <summary>Bin, mesh and union every item's contributions once.</summary>
	public static PreviewBatch Of(IEnumerable<object> items)
	{
		var builder = new Builder();
		// All contributing items write into one builder, which is what lets pieces with an equal
		// key end up in one mesh or line list.
		foreach (var item in items)
			if (item is IBatchPreview batch) batch.AddTo(builder);

		var union = BoundingBox.Empty;
		var members = new List<MemberGroup>();
		var metres = builder.Scale;
		foreach (var (look, pieces) in builder.Solids)
		{
			// Every piece sharing a look is swept in one call, so a single block mesh and edge set
			// stand for the whole lot.
			var sweep = SectionSweep.Undeformed(pieces, metres, true, true);
			// A look whose sweep yields no faces adds neither a group nor any extent to the box.
			if (sweep.Faces.Length == 0) continue;
			members.Add(new(look, sweep.Rest.BlockMesh(sweep.Faces, null, sweep.Normals),
				sweep.Rest.Lines(sweep.Edges)));
			Extend(members[^1].Mesh, ref union);
		}
		var surfaces = builder.Surfaces.Select(s => new SurfaceGroup(
				s.Key, Merge(s.Value.Meshes, normals: true), [.. s.Value.Lines]))
			.ToArray();
		foreach (var s in surfaces)
		{
			Extend(s.Mesh, ref union);
			Extend(s.Outline, ref union);
		}
		var shaded = Merge(builder.Shaded, normals: true);
		var coloured = Merge(builder.Coloured, normals: false);
		Extend(shaded, ref union); Extend(coloured, ref union);
		foreach (var l in builder.Axes.Values) Extend(l, ref union);
		Extend(builder.Lines, ref union);
		Extend(builder.Outlines, ref union);
		Extend(builder.Releases, ref union);
		// Support glyphs are sized per view, so only their anchor points can enter the box.
		foreach (var at in builder.EdgeSupports)
		{
			union.Union(at.A);
			union.Union(at.B);
		}
		foreach (var node in builder.Supports.Select(s => s.At).Concat(builder.Nodes)) union.Union(node);

		return new(builder, members.ToArray(), surfaces, shaded, coloured, union);
	}

	PreviewBatch(Builder b, MemberGroup[] members, SurfaceGroup[] surfaces, Mesh? shaded,
		Mesh? coloured, BoundingBox box)
	{
		Members = members;
		Surfaces = surfaces;
		Axes = [.. b.Axes.Select(a => new AxisGroup(a.Key, [.. a.Value]))];
		Shaded = shaded;
		Coloured = coloured;
		Lines = [.. b.Lines];
		Outlines = [.. b.Outlines];
		SelectedLines = [.. b.SelectedLines];
		Supports = [.. b.Supports];
		EdgeSupports = [.. b.EdgeSupports];
		Releases = [.. b.Releases];
		ReleaseEnds = [.. b.ReleaseEnds];
		ReleaseCounts = [.. b.ReleaseCounts];
		Scale = b.Scale;
		// Example: in a millimetre model Scale is 0.001, so the stub is 400 units.
		ReleaseStub = 0.4 / b.Scale;
		Nodes = [.. b.Nodes];
		Box = box;
	}

	internal static Color Ink(Rgb colour) => Color.FromArgb(colour.ToArgb());

	/// <summary>One material per colour and opacity, shared by every preview.</summary>
	internal static DisplayMaterial Material(Rgb colour, float opacity) =>
		Materials.TryGetValue((colour.ToArgb(), (int)MathF.Round(100 * opacity)), out var material)
			? material
			: Materials[((colour.ToArgb(), (int)MathF.Round(100 * opacity)))] =
				new(Ink(colour), 1 - opacity);

	/// <summary>Null for none, the mesh itself for one, else one appended mesh,
	/// with normals computed when asked for and missing.</summary>
	internal static Mesh? Merge(List<Mesh> meshes, bool normals)
	{
		// A single mesh is returned as the same instance, so the batch draws the very mesh that
		// was added to the builder.
		if (meshes.Count == 0) return null;
		if (meshes.Count == 1) return meshes[0];
		var merged = new Mesh();
		merged.Append(meshes);
		// Normals are computed only when asked for and when there is not one per vertex.
		if (normals && merged.Normals.Count != merged.Vertices.Count)
			merged.Normals.ComputeNormals();
		return merged;
	}

	static void Extend(IEnumerable<Line> lines, ref BoundingBox box)
	{
		foreach (var l in lines)
		{
			box.Union(l.From);
			box.Union(l.To);
		}
	}

	static void Extend(Mesh? mesh, ref BoundingBox box)
	{
		if (mesh is not null) box.Union(mesh.GetBoundingBox(false));
	}

	/// <summary>
	/// Members with equal material kind and section number fall into one lot and are drawn with one
	/// mesh.
	/// </summary>
	public readonly record struct Look(MaterialKind Material, int Section);
	public readonly record struct MemberGroup(Look Look, Mesh Mesh, Line[] Edges);
	public readonly record struct AxisGroup(MemberKind Kind, Line[] Lines);
	public readonly record struct SurfaceGroup(SurfaceKind Kind, Mesh Mesh, Line[] Outline);

	/// <summary>Who rests on each slab edge, and where, with a point on the slab's
	/// side of the edge.</summary>
	public readonly record struct EdgeAt(Point3d A, Point3d B, Point3d Interior, bool Clamped);

	/// <summary>
	/// Axis 0, 1 or 2 picks X, Y or Z as the line the roller strokes run along; Turned makes the
	/// glyph hang along Z rather than screen up.
	/// </summary>
	public readonly record struct SupportAt(Point3d At, SupportGlyph Glyph, int Axis, Vector3d X,
		Vector3d Y, Vector3d Z, bool Turned)
	{
		/// <summary>
		/// A pinned glyph in the world frame, with no roller axis and not turned.
		/// </summary>
		public static SupportAt Plain(Point3d at) =>
			new(at, SupportGlyph.Pinned, -1, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, false);
	}

	public sealed class Builder
	{
		public readonly Dictionary<Look, List<SolidPiece>> Solids = [];
		public readonly Dictionary<MemberKind, List<Line>> Axes = [];
		public readonly Dictionary<SurfaceKind, (List<Mesh> Meshes, List<Line> Lines)> Surfaces = [];
		/// <summary>Render meshes of shaded breps.</summary>
		public readonly List<Mesh> Shaded = [];
		public readonly List<Line> Outlines = [];
		/// <summary>Meshes drawn with their own vertex colours.</summary>
		public readonly List<Mesh> Coloured = [];
		public readonly List<Line> Lines = [];
		/// <summary>Drawn only while the preview is selected.</summary>
		public readonly List<Line> SelectedLines = [];
		public readonly List<SupportAt> Supports = [];
		/// <summary>Slab-edge supports, as the edge they rest on.</summary>
		public readonly List<EdgeAt> EdgeSupports = [];
		public readonly List<Point3d> Nodes = [];
		public readonly List<Line> Releases = [];
		public readonly List<Point3d> ReleaseEnds = [];
		public readonly List<int> ReleaseCounts = [];
		/// <summary>
		/// Read once when the builder is made; every point conversion in AddReleases uses it.
		/// </summary>
		public readonly double Scale = RhinoGeometry.ActiveMetresPerUnit();

		public void AddReleases(MemberSpec member)
		{
			var (lines, ends, counts) = ReleaseMark.Of(member);
			// Lines, ends and counts are appended in the order ReleaseMark gives them, which keeps
			// each end's run of marks contiguous in Releases.
			foreach (var (from, to) in lines) Releases.Add(new(from.ToPoint(Scale), to.ToPoint(Scale)));
			foreach (var end in ends) ReleaseEnds.Add(end.ToPoint(Scale));
			ReleaseCounts.AddRange(counts);
		}
		/// <summary>
		/// Counter behind NextSolid: each call prefixes a fresh number, so the same key gives
		/// "0:beam" and then "1:beam".
		/// </summary>
		int solids;
		public string NextSolid(string key) => $"{solids++}:{key}";
		/// <summary>
		/// Creates the list for a look on first request, so later calls with an equal Look append
		/// to the same lot.
		/// </summary>
		public List<SolidPiece> SolidsOf(Look look) =>
			Solids.TryGetValue(look, out var list) ? list : Solids[look] = [];

		public void AddAxis(MemberKind kind, Curve axis)
		{
			if (!Axes.TryGetValue(kind, out var lines)) Axes[kind] = lines = [];
			AddCurve(axis, lines);
		}

		public void AddSurface(SurfaceKind kind, Mesh face, IEnumerable<Line> outline)
		{
			if (!Surfaces.TryGetValue(kind, out var parts)) Surfaces[kind] = parts = ([], []);
			parts.Meshes.Add(face);
			parts.Lines.AddRange(outline);
		}

		public void AddCurve(Curve c) => AddCurve(c, Lines);

		static void AddCurve(Curve c, List<Line> into)
		{
			// A polyline becomes exactly its segments; one with a single point adds nothing.
			if (c.TryGetPolyline(out var poly))
			{
				for (var i = 1; i < poly.Count; i++) into.Add(new(poly[i - 1], poly[i]));
				return;
			}
			// Any other curve is approximated by 32 segments, so an open curve gives 33 parameters
			// including both ends.
			var parameters = c.DivideByCount(32, true);
			// A curve that can't be divided adds no lines.
			if (parameters is null) return;
			for (var i = 1; i < parameters.Length; i++)
				into.Add(new(c.PointAt(parameters[i - 1]), c.PointAt(parameters[i])));
			// Joins the last division point back to the first, so a closed curve is drawn as a
			// complete loop.
			if (c.IsClosed && parameters.Length > 1)
				into.Add(new(c.PointAt(parameters[^1]), c.PointAt(parameters[0])));
		}

		/// <summary>Meshed for shading when asked; its edges always join the outlines.</summary>
		public void AddBrep(Brep brep, bool shaded)
		{
			if (shaded)
			{
				// A brep that fails to mesh still has its edges added to the outlines.
				var meshes = Mesh.CreateFromBrep(brep, MeshingParameters.FastRenderMesh);
				if (meshes is not null) Shaded.AddRange(meshes);
			}
			foreach (var edge in brep.Edges) AddCurve(edge, Outlines);
		}
	}

	/// <summary>
	/// Glyph height in screen pixels; each layout divides it by the screen scale at the support.
	/// </summary>
	const double SupportHeight = 18;

	public Line[] SupportStrokes => _marks;
	public Point3d[] SupportWheels => _wheels;
	public Point3d[] SupportFills => _fills;
	public int SupportFilled => _filled;

	/// <summary>
	/// One scratch triangle is reused for every DrawPolygon call rather than a new array per face.
	/// </summary>
	readonly Point3d[] _fill = new Point3d[3];
	int _filled;
	Line[] _marks = [];
	Point3d[] _wheels = [];
	/// <summary>Filled triangles, flattened three points to a face.</summary>
	Point3d[] _fills = [];
	/// <summary>Per support: the direction of the wall a column stands against, or
	/// zero. Recomputed only when the model version changes.</summary>
	public Vector3d[] SupportWalls { get; set; } = [];
	/// <summary>
	/// The model version SupportWalls was computed for; -1 makes the first draw compute it.
	/// </summary>
	int _wallsNoted = -1;

	void DrawSupports(IGH_PreviewArgs args, Color colour, int width)
	{
		var viewport = args.Viewport;
		// Which wall a column stands against only changes with the model,
		// not with a pan or an orbit.
		var version = MemberEnds.Version(args.Document);
		// A length mismatch also forces a rebuild, since SupportWalls can be assigned from
		// outside.
		if (version != _wallsNoted || SupportWalls.Length != Supports.Length)
		{
			_wallsNoted = version;
			SupportWalls = new Vector3d[Supports.Length];
			for (var i = 0; i < Supports.Length; i++)
			{
				var at = Supports[i].At;
				// Only fixed supports look for a wall; a support where Single finds nothing keeps
				// a zero vector, which LayOutSupports reads as having no wall.
				if (Supports[i].Glyph == SupportGlyph.Fixed
					&& MemberEnds.Single(args.Document,
						new(at.X * Scale, at.Y * Scale, at.Z * Scale), out var along))
					SupportWalls[i] = new(along.X, along.Y, along.Z);
			}
		}
		// The camera's X, Y and Z axes serve as screen right, up and toward the viewer;
		// pixelsPerUnit matters only when no viewport is passed.
		LayOutSupports(viewport.CameraX, viewport.CameraY, viewport.CameraZ, viewport, pixelsPerUnit: 1);
		var was = args.Display.DepthMode;
		// Glyphs are drawn over the model, and the previous depth mode is restored afterwards.
		args.Display.DepthMode = DepthMode.AlwaysInFront;
		// _filled counts triangles, each made of three consecutive points in _fills.
		for (var i = 0; i < 3 * _filled; i += 3)
		{
			_fill[0] = _fills[i];
			_fill[1] = _fills[i + 1];
			_fill[2] = _fills[i + 2];
			args.Display.DrawPolygon(_fill, colour, filled: true);
		}
		args.Display.DrawLines(_marks, colour, width);
		if (_wheels.Length != 0)
			args.Display.DrawPoints(_wheels, PointStyle.RoundActivePoint, 6, colour);
		args.Display.DepthMode = was;
	}

	/// <summary>Lays the support glyphs out for a view, each sized so it keeps a
	/// constant height on screen.</summary>
	public void LayOutSupports(Vector3d right, Vector3d up, Vector3d toViewer, RhinoViewport? viewport,
		double pixelsPerUnit)
	{
		// Buffers are sized once from the mix of glyphs; each fixed support reserves six fill
		// points, enough for the two wall-bar triangles, while a plain fixed glyph uses three.
		if (_marks.Length == 0)
		{
			_marks = new Line[Supports.Sum(s => SupportMark.StrokeCount(s.Glyph))];
			_wheels = new Point3d[Supports.Count(s => s.Glyph == SupportGlyph.Roller)];
			_fills = new Point3d[6 * Supports.Count(s => s.Glyph == SupportGlyph.Fixed)];
		}
		var mark = 0;
		var wheel = 0;
		var fill = 0;
		for (var i = 0; i < Supports.Length; i++)
		{
			var support = Supports[i];
			var scale = pixelsPerUnit;
			if (viewport is not null)
			{
				// The scale is pixels per model unit at the support; a failed or non-positive
				// reading falls back to 1 so the size stays finite.
				if (!viewport.GetWorldToScreenScale(support.At, out scale) || scale <= 0) scale = 1;
			}
			// Example: at 0.5 pixels per unit the glyph is 36 units tall, which shows as 18
			// pixels.
			var size = SupportHeight / scale;
			var side = right;
			var upward = up;
			if (support.Turned)
			{
				// Removing the component along toViewer projects Z into the screen plane; if no
				// more than 0.25 of it remains, the support faces the viewer nearly head-on and
				// keeps screen up.
				var z = support.Z - toViewer * (support.Z * toViewer);
				if (z.Length > 0.25 && z.Unitize())
				{
					upward = z;
					side = Vector3d.CrossProduct(upward, toViewer);
				}
			}
			if (support.Glyph == SupportGlyph.Roller)
			{
				_wheels[wheel++] = support.At;
				// Axis 0 picks X and 1 picks Y; any other value picks Z.
				var axis = support.Axis == 0 ? support.X : support.Axis == 1 ? support.Y : support.Z;
				// The two parallel strokes are drawn only when the axis shows enough on screen;
				// otherwise the roller falls through to its ordinary glyph, with its wheel point
				// already stored.
				if ((axis - toViewer * (axis * toViewer)).Length > 0.25)
				{
					var beside = support.Axis == 0 ? support.Y : support.X;
					if (support.Axis == 2)
					{
						// For a Z axis the offset runs at right angles to it on screen; if the
						// axis points at the viewer the cross product can't be unitized and X is
						// used.
						beside = Vector3d.CrossProduct(axis, toViewer);
						if (!beside.Unitize()) beside = support.X;
					}
					var half = axis * (UnitCorners.Item2 * size);
					var offset = beside * (0.4583333333333333 * size);
					_marks[mark++] = new Line(support.At - half + offset, support.At + half + offset);
					_marks[mark++] = new Line(support.At - half - offset, support.At + half - offset);
					// Two zero-length lines are written so this roller still takes four slots in
					// _marks.
					_marks[mark++] = new Line(support.At, support.At);
					_marks[mark++] = new Line(support.At, support.At);
					continue;
				}
			}
			// The bounds check covers a SupportWalls array with fewer entries; a near-zero wall
			// means no wall was found.
			if (support.Glyph == SupportGlyph.Fixed && i < SupportWalls.Length && SupportWalls[i].Length > 1e-9)
			{
				var wall = SupportWalls[i];
				wall.Unitize();
				var inPlane = wall - toViewer * (wall * toViewer);
				if (inPlane.Length > 1e-6 && inPlane.Unitize())
				{
					// The wall strokes are placed in a frame where y runs against the wall
					// direction as seen on screen and x runs across it.
					var along = Vector3d.CrossProduct(toViewer, inPlane);
					var away = -inPlane;
					var strokes = SupportMark.Wall;
					for (var s = 0; s < strokes.Count; s++)
					{
						var (x0, y0, x1, y1) = strokes[s];
						_marks[mark++] = new Line(support.At + along * (x0 * size) + away * (y0 * size),
							support.At + along * (x1 * size) + away * (y1 * size));
					}
					// Unused fixed-glyph slots become zero-length lines, so this support takes
					// exactly StrokeCount(Fixed) slots.
					for (var s = strokes.Count; s < SupportMark.StrokeCount(SupportGlyph.Fixed); s++)
						_marks[mark++] = new Line(support.At, support.At);
					var bar = SupportMark.WallBar;
					// BarCorners splits the bar's four corners into the triangles 0-1-2 and 0-2-3.
					foreach (var corner in BarCorners)
						_fills[fill++] = support.At + along * (bar[corner].Item1 * size)
							+ away * (bar[corner].Item2 * size);
					continue;
				}
			}
			var glyphStrokes = SupportMark.Strokes(support.Glyph);
			for (var s = 0; s < glyphStrokes.Count; s++)
			{
				var (x0, y0, x1, y1) = glyphStrokes[s];
				// Glyph y is subtracted along upward, so a positive y in the stroke tables points
				// down the screen from the support.
				_marks[mark++] = new Line(support.At + side * (x0 * size) - upward * (y0 * size),
					support.At + side * (x1 * size) - upward * (y1 * size));
			}
			if (support.Glyph == SupportGlyph.Fixed)
			{
				_fills[fill++] = support.At;
				// The plain fixed fill is one triangle with its apex at the support and its base
				// one glyph height below.
				_fills[fill++] = support.At + side * (UnitCorners.Item1 * size) - upward * size;
				_fills[fill++] = support.At + side * (UnitCorners.Item2 * size) - upward * size;
			}
		}
		// A wall bar adds two triangles and a plain fixed glyph adds one; the draw loop reads only
		// this many.
		_filled = fill / 3;
	}

	static readonly (double, double, double) UnitCorners = SupportMark.Corners(1);

	static readonly int[] BarCorners = [0, 1, 2, 0, 2, 3];

	/// <summary>
	/// Stroke pairs from SupportMark, cleared and refilled on each LayOutEdges call.
	/// </summary>
	readonly List<(Vec3d, Vec3d)> _edgeStrokes = [];
	Line[] _edgeLines = [];
	/// <summary>
	/// _lifted holds the last scaled release lines and _liftedBy the lift they were made with.
	/// </summary>
	Line[] _lifted = [];
	double _liftedBy = 1;

	void DrawEdgeSupports(IGH_PreviewArgs args, Color colour, int width)
	{
		var viewport = args.Viewport;
		var lines = LayOutEdges(viewport.CameraX, viewport.CameraY, viewport.CameraZ, viewport,
			pixelsPerUnit: 1);
		if (lines.Length == 0) return;
		var was = args.Display.DepthMode;
		args.Display.DepthMode = DepthMode.AlwaysInFront;
		args.Display.DrawLines(lines, colour, width);
		args.Display.DepthMode = was;
	}

	/// <summary>Lays the slab-edge strokes out for a view, each edge sized from the
	/// screen scale at its middle so the strokes keep a constant height on screen.</summary>
	public Line[] LayOutEdges(Vector3d right, Vector3d up, Vector3d toViewer, RhinoViewport? viewport,
		double pixelsPerUnit)
	{
		static Vec3d V(Vector3d v) => new(v.X, v.Y, v.Z);
		static Vec3d P(Point3d p) => new(p.X, p.Y, p.Z);
		_edgeStrokes.Clear();
		foreach (var edge in EdgeSupports)
		{
			var scale = pixelsPerUnit;
			if (viewport is not null)
			{
				// Each edge is sized from the scale at its midpoint, so one size applies along the
				// whole edge.
				if (!viewport.GetWorldToScreenScale(edge.A + (edge.B - edge.A) * 0.5, out scale)
					|| scale <= 0) scale = 1;
			}
			SupportMark.EdgeStrokes(_edgeStrokes, P(edge.A), P(edge.B), P(edge.Interior), edge.Clamped,
				V(right), V(up), V(toViewer), SupportHeight / scale);
		}
		// The returned array is reused between calls and reallocated only when the stroke count
		// changes, so a caller must not keep it across layouts.
		if (_edgeLines.Length != _edgeStrokes.Count) _edgeLines = new Line[_edgeStrokes.Count];
		for (var i = 0; i < _edgeLines.Length; i++)
		{
			var (from, to) = _edgeStrokes[i];
			_edgeLines[i] = new Line(from.X, from.Y, from.Z, to.X, to.Y, to.Z);
		}
		return _edgeLines;
	}

	void DrawReleases(IGH_PreviewArgs args, Color colour, int width)
	{
		var viewport = args.Viewport;
		// Parallel views take the first end; DrawWires calls this only when Releases is non-empty.
		var at = ReleaseEnds[0];
		if (viewport.IsPerspectiveProjection)
		{
			var ahead = viewport.CameraDirection;
			ahead.Unitize();
			at = NearestReleaseAhead(viewport.CameraLocation, ahead);
		}
		// Nothing is drawn when the stub would be under 20 pixels at the chosen end; otherwise its
		// pixel length goes to ReleaseMark.Lift to get the scale factor.
		if (!viewport.GetWorldToScreenScale(at, out var scale) || !ReleasesReadableAt(scale)) return;
		var lines = ReleasesLifted(ReleaseMark.Lift(ReleaseStub * scale));
		var was = args.Display.DepthMode;
		args.Display.DepthMode = DepthMode.AlwaysInFront;
		args.Display.DrawLines(lines, colour, width);
		args.Display.DepthMode = was;
	}

	/// <summary>The release marks scaled about their ends; reused while the lift stays
	/// within 5% of the last one.</summary>
	public Line[] ReleasesLifted(double lift)
	{
		// A lift of about 1 returns the marks as built, without copying.
		if (lift <= 1.0001) return Releases;
		// Example: lines made at a lift of 2.0 are reused for any lift from 1.9 to 2.1, since 2.1
		// / 2 - 1 = 0.05.
		if (_lifted.Length == Releases.Length && Math.Abs(lift / _liftedBy - 1) <= 0.05) return _lifted;
		if (_lifted.Length != Releases.Length) _lifted = new Line[Releases.Length];
		var next = 0;
		// next walks Releases while ReleaseCounts[i] says how many lines belong to ReleaseEnds[i];
		// with an end at the origin and a lift of 2, a line from (1,0,0) to (1,1,0) becomes
		// (2,0,0) to (2,2,0).
		for (var i = 0; i < ReleaseEnds.Length; i++)
		{
			var end = ReleaseEnds[i];
			for (var k = 0; k < ReleaseCounts[i]; k++, next++)
				_lifted[next] = new Line(end + (Releases[next].From - end) * lift,
					end + (Releases[next].To - end) * lift);
		}
		_liftedBy = lift;
		return _lifted;
	}

	/// <summary>
	/// Example: a 400-unit stub at 0.05 pixels per unit is 20 pixels, just enough to draw.
	/// </summary>
	public bool ReleasesReadableAt(double pixelsPerUnit) => ReleaseStub * pixelsPerUnit >= 20;

	/// <summary>The release end closest in front of the eye, or the first one if none is.</summary>
	public Point3d NearestReleaseAhead(Point3d eye, Vector3d ahead)
	{
		var nearest = ReleaseEnds[0];
		var best = double.MaxValue;
		foreach (var end in ReleaseEnds)
		{
			// Depth is the distance along the view direction; ends at or behind the eye are
			// skipped.
			var depth = (end - eye) * ahead;
			if (depth > 0 && depth < best)
			{
				best = depth;
				nearest = end;
			}
		}
		return nearest;
	}

	public void DrawMeshes(IGH_PreviewArgs args, bool selected)
	{
		// Every shaded mesh uses Grasshopper's material for the selection state, while Coloured
		// keeps its vertex colours in both states.
		var material = selected ? args.ShadeMaterial_Selected : args.ShadeMaterial;
		foreach (var member in Members) args.Display.DrawMeshShaded(member.Mesh, material);
		foreach (var surface in Surfaces) args.Display.DrawMeshShaded(surface.Mesh, material);
		if (Shaded is not null) args.Display.DrawMeshShaded(Shaded, material);
		if (Coloured is not null) args.Display.DrawMeshFalseColors(Coloured);
	}

	public void DrawWires(IGH_PreviewArgs args, bool selected)
	{
		var colour = selected ? args.WireColour_Selected : args.WireColour;
		var width = args.DefaultCurveThickness;
		foreach (var axis in Axes) args.Display.DrawLines(axis.Lines, colour, width);
		if (Lines.Length != 0) args.Display.DrawLines(Lines, colour, width);
		foreach (var surface in Surfaces) args.Display.DrawLines(surface.Outline, colour, width);
		foreach (var member in Members) args.Display.DrawLines(member.Edges, colour, width);
		if (Outlines.Length != 0) args.Display.DrawLines(Outlines, colour, width);
		if (selected && SelectedLines.Length != 0) args.Display.DrawLines(SelectedLines, colour, width);
		// The screen-sized overlays come last, and each switches to always-in-front drawing only
		// while it runs.
		if (Releases.Length != 0) DrawReleases(args, colour, width);
		if (Supports.Length != 0) DrawSupports(args, colour, width);
		if (EdgeSupports.Length != 0) DrawEdgeSupports(args, colour, width);
		if (Nodes.Length != 0)
		{
			var attributes = args.Display.DisplayPipelineAttributes;
			args.Display.DrawPoints(Nodes, attributes.PointStyle, attributes.PointRadius, colour);
		}
	}
}
