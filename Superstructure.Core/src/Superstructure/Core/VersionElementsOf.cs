/*
 * Turns a Mirror into one VersionElements value while holding the mirror's SyncRoot lock, and
 * stamps most specs with the given origin version. From walks each mirror dictionary in ordinal
 * key order. It builds lookup tables first (materials, sections, members, surfaces, cases, grid
 * series, gridlines, framings) so that later entities can resolve references by hex key. An entity
 * is dropped when a required reference or node position fails to resolve, while an optional
 * reference just becomes null. Wire values are rescaled on the way: millimetre fields are divided
 * by 1000, and intensities, moments and pressures are multiplied by fixed factors.
 */
using Google.Protobuf;
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>Builds the canonical <see cref="VersionElements"/> from a <see cref="Mirror"/>: <c>From(Mirror, ModelVersion)</c>.</summary>
internal static class VersionElementsOf
{
	/// <summary>
	/// Sorts by ordinal character codes, not culture, so the order is the same on every machine;
	/// for example "B" (0x42) sorts before "a" (0x61).
	/// </summary>
	internal static IEnumerable<KeyValuePair<string, T>> Ordered<T>(Dictionary<string, T> t) => t.OrderBy(kv => kv.Key, StringComparer.Ordinal);

	// ---- VersionElements ------------------------------------------------

	// True when any section's profile is a catalogue size.
	public static bool NamesCatalogueSizes(Mirror m)
	{
		// A section with a null Profile makes the null-conditional yield null, which never equals
		// Catalogue, so it counts as not a catalogue size.
		lock (m.SyncRoot)
			return m.Sections.Values.Any(r => r.Profile?.ShapeCase == Belnoto.Model.V1.Profile.ShapeOneofCase.Catalogue);
	}

	// A catalogue size stored without its label gets the label back from the property tables, matched by
	// catalogue and variant; without tables or a match the profile stays as stored.
	static ProfileSpec Named(ProfileSpec p, PropertyTables? tables)
	{
		// The pattern only passes a Catalogue profile whose Size is non-null and has an empty
		// Label, binding that size; every other profile, including one already labelled, returns
		// untouched.
		if (p is not { Shape: ProfileShape.Catalogue, Size: { Label: "" } size }) return p;
		// Searches all sizes of all catalogue families and takes the first with the same Catalog
		// and Variant; a null tables makes the whole expression null, which fails the `is { } s`
		// test and keeps p.
		return tables?.Catalogue.SelectMany(f => f.Sizes).FirstOrDefault(s => s.Catalog == size.Catalog && s.Variant == size.Variant) is { } s
			? p with { Size = size with { Label = s.Label } }
			: p;
	}

	/// <summary>
	/// tables is only used to restore missing catalogue labels on section profiles. The result gets
	/// SnapToleranceM from the model settings, or null when the mirror has none.
	/// </summary>
	public static VersionElements From(Mirror m, ModelVersion origin, PropertyTables? tables = null)
	{
		// A null Extrusion falls back to a default-constructed IntVec3. Each base point and the
		// extrusion are converted through Wire.M.
		Prism PrismOf(VolumePrism p) => new([..p.Base.Select(Wire.M)], Wire.M(p.Extrusion ?? new IntVec3())) { Ellipse = Wire.IsEllipse(p.OutlineStyle) };
		// The whole read runs inside this lock, so any other code that locks the same SyncRoot
		// waits until every collection below has been copied into specs.
		lock (m.SyncRoot)
		{
		// A null id gives null; otherwise the node lookup by hex key can itself return null, and
		// callers skip on either.
		Vec3d? NodeAt(Uuid? id) => id != null ? m.NodePositionM(Keys.Hex(id.Value)) : null;

		// Materials first — sections resolve against them by ID.
		var materialById = new Dictionary<string, MaterialSpec>();
		// Name is kept only when non-empty and different from the grade; a material named "S355"
		// with grade "S355" gets a null Name.
		foreach (var (id, md) in m.Materials.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			var kind = Wire.MaterialKindOf(md.Type);
			materialById[id] = new MaterialSpec(EntityKey.Of(id), kind, md.Grade, Materials.FromProto(md.Props)) { Origin = origin, Name = md.Name.Length > 0 && md.Name != md.Grade ? md.Name : null };
		}

		var sections = new Dictionary<string, SectionSpec>();
		// The local function reads the dictionary at call time, so it resolves only sections
		// already added; every caller below runs after the section loop has finished.
		SectionSpec? SectionOf(Uuid? id) => id != null && sections.TryGetValue(Keys.Hex(id.Value), out var sec) ? sec : null;
		foreach (var (id, sd) in m.Sections.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// An unresolved material reference leaves material null, but the section is still
			// emitted.
			var material = sd.Material != null && materialById.TryGetValue(Keys.Hex(sd.Material.Value), out var mm) ? mm : null;
			var category = Wire.SectionCategoryOf(sd.Category);
			// Default offset: surfaces take the normal offset, lines the y/z pair; either way it lives in `Details`.
			var zOffset = SectionCategories.IsSurface(category, sd.Profile != null || sd.Designation.Length > 0, sd.Props?.Thickness ?? 0)
				? new Vec3d(0, 0, (sd.DefaultSurfaceOffset?.NormalMm ?? 0) / 1000d)
				: new Vec3d(0, (sd.DefaultLineOffset?.YMm ?? 0) / 1000d, (sd.DefaultLineOffset?.ZMm ?? 0) / 1000d);
			// Props missing gives thickness 0; empty designation and name become null. Example for
			// a line section: DefaultLineOffset YMm 50, ZMm -20 gives the offset (0, 0.05, -0.02).
			sections[id] = new SectionSpec(EntityKey.Of(id), null, Named(ProfileWire.FromProto(sd.Profile), tables), material, category, sd.Props?.Thickness ?? 0) { Origin = origin,
				Details = new(category, zOffset, sd.Designation.Length > 0 ? sd.Designation : null, sd.Name.Length > 0 ? sd.Name : null) };
		}

		var members = new Dictionary<string, MemberSpec>();
		foreach (var (id, pm) in m.Members.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// A member whose ends do not come back as a pair is skipped entirely; it never enters
			// the table that member loads resolve against.
			if (Mirror.Ends(pm) is not (var a, var b)) continue;
			var pa = m.NodePositionM(a); var pb = m.NodePositionM(b);
			// Both end nodes must have positions; otherwise the member and any loads pointing at
			// it drop out.
			if (pa is not { } p0 || pb is not { } p1) continue;
			// A missing or zero LocalZ means no roll.
			var rod = pm.LocalZ;
			// The stored vector is copied as is, with no normalising; only the all-zero case maps
			// to null.
			var roll = rod == null || (rod.X == 0 && rod.Y == 0 && rod.Z == 0) ? (Vec3d?)null : new Vec3d(rod.X, rod.Y, rod.Z);
			// An unresolved section leaves the member with a null section rather than skipping it.
			// The offset override goes from millimetres to metres and falls back to the zero
			// vector when absent; a precamber of 12 becomes 0.012.
			var spec = new MemberSpec(EntityKey.Of(id), p0, p1, Wire.MemberKindOf(pm.Type), SectionOf(pm.Section))
			{ LocalZ = roll, ReleasesA = Wire.ReleasesOf(pm.ReleasesA), ReleasesB = Wire.ReleasesOf(pm.ReleasesB), Origin = origin,
				OffsetM = pm.OffsetOverride is { } o ? new Vec3d(0, o.YMm / 1000d, o.ZMm / 1000d) : default,
				ReferencePoint = Wire.ReferencePointOf(pm.ReferencePoint), Stability = Wire.StabilityOf(pm.StabilityMember),
				SpanMode = Wire.SpanModeOf(pm.SlsSpanMode), PrecamberM = pm.SlsPrecamber / 1000d };
			members[id] = spec;
		}

		var surfaces = new Dictionary<string, SurfaceSpec>();
		foreach (var (id, sm) in m.Surfaces.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// The projection is lazy and is enumerated once by Any and again by the Select below.
			var chain = sm.Vertices.Select(v => m.NodePositionM(Keys.Hex(v.Value)));
			// A surface is dropped when any vertex node fails to resolve, which also drops its
			// foundations, edge supports and surface loads.
			if (chain.Any(c => c == null)) continue;
			var openings = sm.Openings.Select(o => o.Outline.Select(Wire.M).ToList()).ToList();
			// Opening outlines are converted straight through Wire.M, not through node lookups.
			// The normal offset override goes from millimetres to metres, and MeshOf is read twice
			// for its size and method.
			surfaces[id] = new SurfaceSpec(EntityKey.Of(id), chain.Select(c => c!.Value).ToList(), Wire.SurfaceKindOf(sm.Type), SectionOf(sm.Section), openings)
			{ Origin = origin, OffsetM = (sm.OffsetOverride?.NormalMm ?? 0) / 1000d, Ellipse = Wire.IsEllipse(sm.OutlineStyle), EllipseOpenings = Wire.EllipseOpenings(sm.Openings),
				MeshSizeM = Wire.MeshOf(sm.MeshOverride).Item1, MeshMethod = Wire.MeshOf(sm.MeshOverride).Item2,
				Stability = Wire.StabilityOf(sm.StabilityMember), SpanMode = Wire.SpanModeOf(sm.SlsSpanMode), Span = Wire.SpanOf(sm.SpanMode), SpanAngleRad = sm.SpanAngle };
		}

		// Nodes are not filtered: every mirror node is emitted with its position from
		// Mirror.PositionM.
		var nodes = m.Nodes.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => new NodeSpec(EntityKey.Of(kv.Key), Mirror.PositionM(kv.Value)) { Origin = origin }).ToList();

		var supports = new List<SupportSpec>();
		foreach (var (key, ns) in m.Supports.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// A support whose node id is null or has no position is skipped.
			if (NodeAt(ns.Node) is not { } pos) continue;
			// ReadAs and SixOf both read the same Constraints, giving the preset view and the
			// six-component restraint side by side.
			supports.Add(new(EntityKey.Of(key), pos, SupportPresets.ReadAs(ns.Constraints)) { Origin = origin, Plane = Wire.PlaneOf(ns.LocalPlane), Restraint = SupportPresets.SixOf(ns.Constraints) });
		}

		// An elastic foundation for every surface that declares a positive modulus.
		var foundations = surfaces
			.Where(kv => m.Surfaces.TryGetValue(kv.Key, out var s) && s.ElasticFoundationKS > 0)
			.Select(kv => new ElasticFoundationSpec("foundation:" + kv.Key, kv.Value, Wire.KsFromWire(m.Surfaces[kv.Key].ElasticFoundationKS)) { Origin = origin })
			.ToList();

		var edgeSupports = new List<EdgeSupportSpec>();
		foreach (var (key, es) in m.EdgeSupports.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// A support whose surface is gone has nothing to attach to — skip it rather than emit a dangling ref.
			if (es.Surface == null || !surfaces.TryGetValue(Keys.Hex(es.Surface.Value), out var surface)) continue;
			// The edge support holds the resolved surface spec itself, and the edge index is
			// passed through as stored.
			edgeSupports.Add(new(EntityKey.Of(key), surface, (int)es.EdgeIndex, SupportPresets.ReadAs(es.Constraints)) { Origin = origin, Restraint = SupportPresets.SixOf(es.Constraints) });
		}

		// Loads and combinations resolve their case through this table, so it is filled first.
		var cases = new Dictionary<string, LoadCaseSpec>();
		foreach (var (id, cd) in m.Cases.OrderBy(kv => kv.Key, StringComparer.Ordinal))
			cases[id] = Wire.CaseSpec(id, cd) with { Origin = origin };
		var loads = new List<object>();
		// In every load loop below a load whose case id is null or unknown is skipped before
		// anything else is read.
		LoadCaseSpec? CaseOf(Uuid? id) => id != null && cases.TryGetValue(Keys.Hex(id.Value), out var cs) ? cs : null;

		foreach (var (key, nld) in m.NodeLoads.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			if (CaseOf(nld.LoadCase) is not { } cs) continue;
			// Unresolved nodes are filtered out rather than failing the load; the load is skipped
			// only when none remain.
			var pts = nld.Nodes.Select(NodeAt).Where(p => p is not null).Select(p => p!.Value).ToList();
			if (pts.Count == 0) continue;
			// Example with three resolved nodes: the whole has Point p0 and More [p1, p2]. Three
			// parts are emitted with keys Part(key, 0..2), each with its own point, More null and
			// Whole set. The whole itself is not added.
			var whole = new PointLoadSpec(EntityKey.Of(key), pts[0], cs, Wire.Vec(nld.Force)) { Moment = Wire.Vec(nld.Moment) * 1e-3, Origin = origin, More = pts.Count > 1 ? pts.Skip(1).ToList() : null };
			if (pts.Count == 1) loads.Add(whole);
			else loads.AddRange(pts.Select((p, i) => whole with { Key = EntityKey.Part(key, i), Point = p, More = null, Whole = whole }));
		}
		foreach (var (key, md) in m.MemberLoads.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// The load is skipped unless both its case and its member resolve; a member dropped
			// earlier for missing ends takes its loads with it.
			if (CaseOf(md.LoadCase) is not { } cs || md.Member is not { } id || !members.TryGetValue(Keys.Hex(id.Value), out var member)) continue;
			var s = Wire.Vec(md.IntensityStart) * 1000; var e = Wire.Vec(md.IntensityEnd) * 1000;   // kN/m → N/m
			// VecOrNull keeps an absent moment intensity as null, so no moment stays distinct from
			// a zero moment.
			var m0 = VecOrNull(md.MomentIntensityStart); var m1 = VecOrNull(md.MomentIntensityEnd);
			// An end value equal to the start leaves ForceEnd or MomentEnd null, marking a uniform
			// load. Projection 1 selects global axes; any other value gives local. The offset is
			// scaled by 1e-3.
			loads.Add(new LineLoadSpec(EntityKey.Of(key), member, cs, s)
			{
				Origin = origin, ForceEnd = e == s ? null : e,
				Start = md.PositionRangeStart, End = md.PositionRangeEnd,
				Axes = md.Projection switch { 1 => LoadAxes.Global, 2 => LoadAxes.Local, _ => LoadAxes.Local },
				Moment = m0, MomentEnd = m1 == m0 ? null : m1,
				OffsetM = Wire.Vec(md.Offset) * 1e-3
			});
		}
		foreach (var (key, sl) in m.SurfaceLineLoads.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// A polyline needs at least two points to form a line; no projection is read here,
			// unlike free line loads.
			if (CaseOf(sl.LoadCase) is not { } cs || sl.Polyline.Count < 2) continue;
			var s = Wire.Vec(sl.IntensityStart) * 1000; var e = Wire.Vec(sl.IntensityEnd) * 1000;
			loads.Add(new SurfaceLineLoadSpec(EntityKey.Of(key), sl.Polyline.Select(Wire.M).ToList(), cs, s)
			{ Origin = origin, ForceEnd = e == s ? null : e });
		}
		foreach (var (key, pl) in m.FreePointLoads.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// Free point loads carry their own position, so no node lookup is involved; a null
			// position skips the load.
			if (CaseOf(pl.LoadCase) is not { } cs || pl.Position == null) continue;
			loads.Add(new PointLoadSpec(EntityKey.Of(key), Wire.M(pl.Position), cs, Wire.Vec(pl.Force))
			{ Moment = Wire.Vec(pl.Moment) * 1e-3, Origin = origin });
		}
		foreach (var (key, fl) in m.FreeLineLoads.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// Free line loads produce the same spec type as surface line loads and differ only in
			// reading Projection for Axes.
			if (CaseOf(fl.LoadCase) is not { } cs || fl.Polyline.Count < 2) continue;
			var s = Wire.Vec(fl.IntensityStart) * 1000; var e = Wire.Vec(fl.IntensityEnd) * 1000;
			loads.Add(new SurfaceLineLoadSpec(EntityKey.Of(key), fl.Polyline.Select(Wire.M).ToList(), cs, s)
			{ Origin = origin, ForceEnd = e == s ? null : e, Axes = fl.Projection switch { 1 => LoadAxes.Global, 2 => LoadAxes.Local, _ => LoadAxes.Local } });
		}
		foreach (var (key, mp) in m.MemberPointLoads.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// The position along the member is passed through unscaled, while moment and offset
			// are multiplied by 1e-3.
			if (CaseOf(mp.LoadCase) is not { } cs || mp.Member is not { } id || !members.TryGetValue(Keys.Hex(id.Value), out var member)) continue;
			loads.Add(new MemberPointLoadSpec(EntityKey.Of(key), member, cs, mp.Position, Wire.Vec(mp.Force))
			{ Origin = origin, Moment = Wire.Vec(mp.Moment) * 1e-3, OffsetM = Wire.Vec(mp.Offset) * 1e-3 });
		}
		foreach (var (key, al) in m.AreaLoads.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			if (CaseOf(al.LoadCase) is not { } cs) continue;
			// Pressure is multiplied by 1e6. SpanMode 0 is one-way and any other value tributary.
			// A null Direction defaults to (0, 0, -1).
			loads.Add(new AreaLoadSpec(EntityKey.Of(key), al.Polygon.Select(Wire.M).ToList(), cs, al.Pressure * 1e6)
			{ Origin = origin, Span = al.SpanMode == 0 ? AreaSpan.OneWay : AreaSpan.Tributary, SpanDirection = Wire.Vec(al.SpanDirection),
			  Direction = al.Direction == null ? new Vec3d(0, 0, -1) : Wire.Vec(al.Direction) });
		}
		foreach (var (key, sl) in m.SurfaceLoads.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// Both the case and the surface must resolve. A null Values gives zero for all three
			// components, and the offset is multiplied by 1e-3.
			if (CaseOf(sl.LoadCase) is not { } cs || sl.Surface is not { } id || !surfaces.TryGetValue(Keys.Hex(id.Value), out var surface)) continue;
			// Only the Z value gives the normal pressure. X and Y become the in-plane part.
			// Pattern 1 is hydrostatic, and any other value is uniform.
			loads.Add(new SurfaceLoadSpec(EntityKey.Of(key), surface, cs, (sl.Values?.Z ?? 0) * 1e6)
			{ Origin = origin, Pattern = sl.Pattern == 1 ? SurfacePattern.Hydrostatic : SurfacePattern.Uniform,
			  InPlane = new Vec3d((sl.Values?.X ?? 0) * 1e6, (sl.Values?.Y ?? 0) * 1e6, 0), OffsetM = sl.Offset * 1e-3 });
		}
		foreach (var (key, st) in m.Settlements.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			if (CaseOf(st.LoadCase) is not { } cs) continue;
			var pts = st.Nodes.Select(NodeAt).Where(p => p is not null).Select(p => p!.Value).ToList();
			if (pts.Count == 0) continue;
			// Same shaping as a point load above: the first point carries the whole and the rest fan off it.
			var whole = new SettlementSpec(EntityKey.Of(key), pts[0], cs, Wire.Vec(st.Displacement) * 1e-3, Wire.Vec(st.Rotation)) { Origin = origin, More = pts.Count > 1 ? pts.Skip(1).ToList() : null };
			if (pts.Count == 1) loads.Add(whole);
			else loads.AddRange(pts.Select((p, i) => whole with { Key = EntityKey.Part(key, i), Point = p, More = null, Whole = whole }));
		}

		// Combinations after cases (they resolve each term's case); terms whose case is missing are dropped.
		var combinations = new List<CombinationSpec>();
		foreach (var (id, cd) in m.Combinations.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// Example: terms A×1.35, unknown×1.5, B×1.0 keep only A and B. The case list [A, B]
			// and the factor list [1.35, 1.0] below are built from the same filtered terms, so
			// they stay aligned by index.
			var terms = cd.Terms.Where(t => CaseOf(t.LoadCase) != null).ToList();
			combinations.Add(new CombinationSpec(EntityKey.Of(id), cd.Name.Length > 0 ? cd.Name : null, Wire.CombinationKindOf(cd.Kind),
				terms.Select(t => CaseOf(t.LoadCase)!).ToList(), terms.Select(t => t.Factor).ToList())
			{ Origin = origin, Nickname = cd.Nickname.Length > 0 ? cd.Nickname : null, Generated = cd.Generated });
		}

		// Every riser becomes a void cutter, its solid rebuilt from the carried prism.
		var voidCutters = m.Risers.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => new VoidCutterSpec(EntityKey.Of(kv.Key))
		{ Solid = new Prism([.. kv.Value.Base.Select(Wire.M)], Wire.M(kv.Value.Extrusion ?? new IntVec3())) { Ellipse = Wire.IsEllipse(kv.Value.OutlineStyle) }, Name = kv.Value.Name.Length > 0 ? kv.Value.Name : null }).ToList();

		// A mass flagged `VoidCutter` cuts as a stack: its first prism is the solid, the rest stack on it.
		foreach (var (key, mass) in m.Masses.OrderBy(kv => kv.Key, StringComparer.Ordinal))
			if (mass.VoidCutter && mass.Prisms.Count > 0)
				voidCutters.Add(new VoidCutterSpec(EntityKey.Of(key))
				{ Cuts = VoidCuts.Masses, Solid = PrismOf(mass.Prisms[0]), Stack = [..mass.Prisms.Skip(1).Select(PrismOf)],
				  Name = mass.Name.Length > 0 ? mass.Name : null,
				  PrismIds = [..mass.Prisms.Select(p => Keys.Hex(p.Id?.Value ?? ByteString.Empty))] });

		// Gridlines are referenced by id — resolve the series first; a gridline whose series ref dangles gets none.
		var series = new Dictionary<string, GridSeriesSpec>();
		foreach (var (id, gs) in m.GridSeries.OrderBy(kv => kv.Key, StringComparer.Ordinal))
			series[id] = new GridSeriesSpec(EntityKey.Of(id)) { Name = gs.Name, Anchor = new Vec3d(gs.AnchorX, gs.AnchorY, 0), RotationDeg = gs.RotationDeg, Radial = gs.Kind == GridSeriesKind.Radial,
				MinX = gs.HasBoundMinX ? gs.BoundMinX : null, MaxX = gs.HasBoundMaxX ? gs.BoundMaxX : null, MinY = gs.HasBoundMinY ? gs.BoundMinY : null, MaxY = gs.HasBoundMaxY ? gs.BoundMaxY : null,
				ModuleXMm = gs.GridModuleMmX, SubdivisionsX = gs.GridSubdivisionsX, ModuleYMm = gs.GridModuleMmY, SubdivisionsY = gs.GridSubdivisionsY };
		// A null id or one with empty bytes resolves to no series without a lookup.
		GridSeriesSpec? Series(Uuid? id) => id is { Value.Length: > 0 } && series.TryGetValue(Keys.Hex(id.Value), out var s) ? s : null;
		var gridlines = new Dictionary<string, GridlineSpec>();
		foreach (var (id, gl) in m.Gridlines.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			var axis = Wire.GridAxisKindOf(gl.Axis);
			// For an Angle axis the stored position is read as degrees and kept only as radians,
			// with PositionM null; 90 becomes π/2 ≈ 1.5708. Other axes keep the position as
			// PositionM and leave AngleRad null.
			gridlines[id] = new GridlineSpec(EntityKey.Of(id)) { Axis = axis,
				PositionM = axis == GridAxisKind.Angle ? null : gl.Position, AngleRad = axis == GridAxisKind.Angle ? gl.Position * System.Math.PI / 180 : null,
				Label = gl.Label, Series = Series(gl.Series) };
		}

		// Mass blocks, snapshotted as declared; the generated framing's frames listed apart.
		var masses = new List<MassSpec>();
		// Every framing by id, so the masses can resolve the ones they generated; `framings` below carries
		// only the un-generated ones.
		var everyFraming = new Dictionary<string, FramingSpec>();
		// Each entry is added together with its MassSpec, so massSource[i] always describes
		// masses[i]; the loop at the end depends on that pairing.
		var massSource = new List<(string Key, Mass Md)>();
		// Ids of the framings the masses generated.
		var generatedFramingIds = new HashSet<string>();
		// This pass covers every mass, including those flagged as void cutters, so a framing they
		// list is still treated as generated.
		foreach (var (key, md) in m.Masses.OrderBy(kv => kv.Key, StringComparer.Ordinal))
			foreach (var g in md.Framings)
				if (g.Framing != null) generatedFramingIds.Add(Keys.Hex(g.Framing.Value));
		foreach (var (key, md) in m.Masses.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			if (md.VoidCutter) continue;   // voids are not masses
			// Any rule other than Unspecified marks the mass as generating framing, which alone
			// lets it carry a secondary section and rule-derived framing details.
			var generated = md.FramingRule != FramingRule.Unspecified;
			massSource.Add((key, md));
			// BeamSection is set only when PrimaryBeams is on. Releases replace those in either
			// the rule details or the default. Excluded levels drop ids with no gridline. An
			// excluded intersection needs both gridlines; it is placed through the X gridline's
			// series when that has one, else at raw (x, y, 0).
			masses.Add(new MassSpec(EntityKey.Of(key), [.. md.Prisms.Select(PrismOf)])
			{ SlabSection = SectionOf(md.SlabSection), ColumnSection = SectionOf(md.ColumnSection),
			  BeamSection = md.PrimaryBeams ? SectionOf(md.BeamSection) : null, SecondarySection = generated ? SectionOf(md.FramingSection) : null,
			// The generated framing's release policy travels on `FramingDetails` with the rest of the rule.
			  Framing = (generated ? Rule(md.FramingRule, md.FramingCount, md.FramingMaxSpacing, md.FramingSpanFlipped) : FramingDetails.Default) with { Releases = Rels(md.FramingReleasesA, md.FramingReleasesB) },
			  Details = new() { Name = md.Name.Length > 0 ? md.Name : null, BaseSupports = md.BaseSupports,
				ExcludedLevels    = [.. md.ExcludedLevels.Select(id => gridlines.GetValueOrDefault(Keys.Hex(id.Value))).OfType<GridlineSpec>()],
				ExcludedIntersections = [.. md.ExcludedIntersections.Select(c => c.GridX != null && c.GridY != null
				&& gridlines.TryGetValue(Keys.Hex(c.GridX.Value), out var gx) && gridlines.TryGetValue(Keys.Hex(c.GridY.Value), out var gy)
					? gx.Series is { } s ? s.World(gx.PositionM ?? 0, gy.PositionM ?? 0) : new Vec3d(gx.PositionM ?? 0, gy.PositionM ?? 0, 0) : (Vec3d?)null).OfType<Vec3d>()],
				UnsupportedGrids = [.. md.UnsupportedGrids.Select(id => id.Value.All(b => b == 0) ? null : Series(id))],
				  ColumnReleases = Rels(md.ColumnReleasesA, md.ColumnReleasesB),
				  BeamReleases = Rels(md.BeamReleasesA, md.BeamReleasesB) } ,
			  PrismIds = [.. md.Prisms.Select(p => Keys.Hex(p.Id?.Value ?? ByteString.Empty))] });
		}

		// Framings with four resolved corners and a rule; the generated ones stay out of `framings`.
		var framings = new List<FramingSpec>();
		foreach (var (id, fd) in m.Framings.OrderBy(kv => kv.Key, StringComparer.Ordinal))
		{
			// Each corner is looked up by hex key and may come back null; the list keeps its
			// length so the count check sees every declared corner.
			var corners = fd.Corners.Select(v => m.NodePositionM(Keys.Hex(v.Value))).ToList();
			// A framing needs exactly four resolvable corners and a rule other than Unspecified. Anything
			// else is left out of both framings and everyFraming.
			if (corners.Count != 4 || corners.Any(c => c == null) || fd.Rule == FramingRule.Unspecified) continue;
			// Generated means some mass lists this framing, as collected in the first mass pass.
			var generated = generatedFramingIds.Contains(id);
			// The rule details are extended with the edge-beam flag and the member kind converted
			// from the framing's MemberType.
			var spec = new FramingSpec(EntityKey.Of(id), corners.Select(c => c!.Value).ToList()) { Section = SectionOf(fd.Section), Generated = generated, Details = Rule(fd.Rule, fd.Count, fd.MaxSpacing, fd.SpanFlipped) with { EdgeBeams = fd.IncludeEdges, Type = Wire.MemberKindOf(fd.MemberType) } };
			everyFraming[id] = spec;   // Generated or not — a declared frame the masses read has to resolve too
			// Only framings no mass generated go into the top-level list; generated ones reach the
			// output only through their masses.
			if (!generated) framings.Add(spec);
		}

		// Block rows, grouped by their parent mass, then attached to the masses with their generated framings.
		var blocksByParent = new Dictionary<string, List<BlockSpec>>();
		// blocksByParent is passed in empty and then read by mass key below, so the rows Read
		// groups into it are what each mass receives.
		var blocks = BlockRows.Read(m, members, surfaces, everyFraming, origin, blocksByParent);
		for (var i = 0; i < masses.Count; i++)
		{
			var (hex, md) = massSource[i];
			// Listed framings that never entered everyFraming, for example one with only three
			// corners, are silently dropped. A mass without blocks gets an empty list.
			masses[i] = masses[i] with { GeneratedFramings = [.. md.Framings.Select(g => g.Framing != null && everyFraming.TryGetValue(Keys.Hex(g.Framing.Value), out var fs) ? fs : null).OfType<FramingSpec>()],
				GeneratedBlocks = blocksByParent.TryGetValue(hex, out var own) ? own : [] };
		}

		// Materials and sections are emitted whether or not anything references them.
		var v = new VersionElements([.. members.Values], [.. surfaces.Values], nodes, supports, edgeSupports, loads, [.. sections.Values], [.. materialById.Values], null)
		 { ElasticFoundations = foundations, VoidCutters = voidCutters, GridSeries = [.. series.Values], Gridlines = [.. gridlines.Values], Masses = masses, Framings = framings, Blocks = blocks,
			Cases = [.. cases.Values],
			Combinations = combinations };
		// Without model settings the snap tolerance stays null rather than taking a numeric
		// default here.
		return v with { SnapToleranceM = m.ModelSettings == null ? null : Wire.SnapToleranceM(m.ModelSettings) };
		}

		// Count is set only for the Count rule. Spacing goes from millimetres to metres with a 2.0
		// fallback: 1500 gives 1.5, and 0 or a negative value gives 2.0.
		FramingDetails Rule(FramingRule rule, uint count, double spacingMm, bool flipped) => new()
		{
			Count = rule == FramingRule.Count ? (int)count : null,
			MaxSpacingM = spacingMm > 0 ? spacingMm / 1000d : 2.0,
			Flip = flipped,
		};
	}

	/// <summary>
	/// Keeps a missing message as null instead of converting it, so callers can tell absent from
	/// zero.
	/// </summary>
	internal static Vec3d? VecOrNull(Vec3 v) => v == null ? null : Wire.Vec(v);

	/// <summary>
	/// Builds a prism the same way as the PrismOf local function in From, with a null extrusion
	/// replaced by a default IntVec3.
	/// </summary>
	internal static Prism ToPrism(VolumePrism p) => new([..p.Base.Select(Wire.M)], Wire.M(p.Extrusion ?? new IntVec3())) { Ellipse = Wire.IsEllipse(p.OutlineStyle) };

	/// <summary>
	/// Same mapping as the local Rule in From: a count only for the Count rule, and millimetre
	/// spacing in metres with a 2.0 fallback.
	/// </summary>
	internal static FramingDetails FramingRuleDetails(FramingRule rule, uint count, double spacingMm, bool flipped) => new()
	{
		Count     = rule == FramingRule.Count ? (int)count : null,
		MaxSpacingM = spacingMm > 0 ? spacingMm / 1000d : 2.0,
		Flip      = flipped,
	};

	/// <summary>
	/// End A and end B releases are converted independently by Wire.ReleasesOf, and nullable inputs
	/// are handed to it unchanged.
	/// </summary>
	internal static MemberReleases Rels(EndReleases? a, EndReleases? b) => new(Wire.ReleasesOf(a), Wire.ReleasesOf(b));
}
