/*
 * Diffs a structural definition against a mirror of the app's model and builds one DiffOutcome: an
 * ordered batch of add, update and remove commands, node-placement rules, warnings, change counts
 * and the BindingCache the next push starts from. Run normalises the definition and gathers
 * materials, sections, cases and grids, and refuses the push when a grade or catalogue size cannot
 * be read. It then cuts line members into rows and places every endpoint on a model node or a new
 * place before diffing each entity family into its own list. Its local functions share closure
 * state with the steps: produced, refNode, placeIds and the next cache. The lists are joined at
 * the end in dependency order, and a staged Settlement later reads the app's echo of the batch to
 * fill the next cache and add warnings.
 */
using Google.Protobuf;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

internal static partial class BindingDiff
{
    /// <summary>
    /// The commands that bring the model in <paramref name="mirror"/> in line
    /// with the definition, with the cache the next push starts from.
    /// </summary>
    public static DiffOutcome Run(
        Guid ns, Definition def, BindingCache cache, Mirror mirror,
        Inheritance? inherited = null,
        Func<PropertyTables>? tables = null,
        bool blank = false)
    {
        // A tolerance that is zero, negative or NaN fails the test and falls back to 1e-3 m. This
        // value drives node-site matching, span comparison, grid crossings and prism cutting
        // below.
        double tol = def.ToleranceM > 0 ? def.ToleranceM : 1e-3;
        // Memo from a seed key to its namespaced key. InheritedSeed fills it so Keys.Key runs once
        // per key.
        var derived = new Dictionary<string, string>(StringComparer.Ordinal);
        DiffClock.Start();
        // The next cache starts empty for this namespace and is filled only as entities are
        // produced. OrderSeq is carried over so the order numbers given to newly cached nodes keep
        // rising from one push to the next.
        var o = new DiffOutcome(); var next = BindingCache.Empty(ns);
        next.OrderSeq = cache.OrderSeq;
        o.Next = next;
        // Resolve can hand back a different definition, and every later step reads the resolved
        // one. Its problems land in the outcome's warnings.
        def = Arrivals.Resolve(def, o.Warnings);

        // Each line member is brought to its typed form first.
        for (var ci = 0; ci < def.Members.Count; ci++)
            def.Members[ci] = LineMemberObject.Typed(def.Members[ci]);

        // Regroup works on the definition in place, before the inheritance filter and before any
        // row is gathered.
        LoadParts.Regroup(def, o.Warnings);

        // With an inheritance, only what its filter lets through is diffed. The same object also
        // answers Skip, Pins and Settle further down.
        if (inherited is not null) def = inherited.Filter(def);

        CutterMasses(def, mirror, k => Keys.Key(ns, k));

        // --- rows. Gather everything first so the nodes are known before
        //     any AddNodeSupport refers to one ---
        var materials = new Dictionary<string, MaterialSpec>();     // by key str
        // Sections by their unhashed key. UseSection keeps the first spec written under a key.
        var sections = new Dictionary<string, SectionSpec>();
        var cases = new Dictionary<string, LoadCaseSpec>();
        // Per-key memo of the seed test in InheritedSeed, so the test runs once however many specs
        // name the key.
        var seedNamed = new Dictionary<string, bool>(StringComparer.Ordinal);
        // the cases this step's loads named, weighed and added like the
        // authored ones
        var saidCases = new List<LoadCaseSpec>();
        // Use and UseSection call TryAdd, so the first spec under a key wins. A section also pulls
        // in the material it names.
        foreach (var mat in def.Materials) Use(mat);
        foreach (var sec in def.Sections) UseSection(sec);
        foreach (var mem in def.Members) UseSection(mem.Section);
        // key each row once, however it is written
        foreach (var lc in def.Cases) Add(lc);
        // Add only collects the case. Duplicates are settled later, when AddCase refuses a key
        // that is already in cases.
        foreach (var l in def.PointLoads) Add(l.Case);
        foreach (var l in def.LineLoads) Add(l.Case);
        foreach (var l in def.SurfaceLineLoads) Add(l.Case);
        foreach (var l in def.MemberPointLoads) Add(l.Case);
        foreach (var sf in def.Surfaces) UseSection(sf.Section);
        foreach (var l in def.AreaLoads) Add(l.Case);
        foreach (var l in def.SurfaceLoads) Add(l.Case);
        foreach (var s in def.Settlements) Add(s.Case);
        var combinations = new Dictionary<string, CombinationSpec>();
        foreach (var combo in def.Combinations)
        {
            // A combination whose key is already taken is warned about and its terms are not
            // gathered. Its cases still count if another row names them.
            if (!combinations.TryAdd(combo.Key, combo))
            {
                o.Warnings.Add($"Duplicate combination key \"{combo.Key}\"; left out.");
                continue;
            }
            foreach (var term in combo.Terms) Add(term.Case);
        }
        // The gravity setting makes the self-weight case and the factor that
        // goes with every other load case.
        var g = GravityCases.Resolve(def.Gravity, saidCases, cache, mirror, k => Keys.Key(ns, k), inherited, o.Warnings);
        // The gravity state is stored in the next cache, so the next push can compare against it.
        next.Gravity = g.Before;
        // Gravity cases come before the authored ones. Because AddCase keeps the first case under
        // a key, a gravity case wins when both share one.
        foreach (var lc in g.Cases.Concat(saidCases))
        {
            var weighed = g.Any ? g.Weigh(lc, Keys.Key(ns, lc.Key)) : lc;
            // AddCase is false when the key is taken or the inheritance skips the case, so the
            // TryAdd only runs for the first case accepted under each key.
            if (AddCase(weighed.Key, weighed)) cases.TryAdd(weighed.Key, weighed);
        }

        // Grid series by unhashed key. Gridlines adds each line's series here too, with no
        // duplicate warning.
        var gridSeries = new Dictionary<string, GridSeriesSpec>();    // by key string
        var gridlines = new Dictionary<string, GridlineSpec>();       // by key string
        foreach (var series in def.GridSeries)
        {
            // Only a series listed twice directly in GridSeries is warned about. A series reached
            // through a gridline or a mass is added silently.
            if (!gridSeries.TryAdd(series.Key, series))
                o.Warnings.Add($"Duplicate grid series key \"{series.Key}\"; left out.");
        }
        foreach (var gl in def.Gridlines)
        {
            // The check comes before Gridlines so a repeated key is warned about. Gridlines would
            // otherwise drop it silently through TryAdd.
            if (gridlines.ContainsKey(gl.Key))
                { o.Warnings.Add($"Duplicate gridline key \"{gl.Key}\"; left out."); continue; }
            Gridlines(gl);
        }
        // The floor structure's levels are the same kind of level.
        foreach (var mass in def.Masses)
        {
            // A mass's four sections are gathered like any other, so their property rows exist
            // before the mass names them.
            UseSection(mass.SlabSection); UseSection(mass.ColumnSection);
            UseSection(mass.BeamSection); UseSection(mass.SecondarySection);
            // Excluded levels join the gridlines, so they get ids and positions and the mass can
            // name them below.
            foreach (var level in mass.Details.ExcludedLevels) Gridlines(level);
            foreach (var series in mass.Details.UnsupportedGrids)
                if (series is not null) gridSeries.TryAdd(series.Key, series);
        }
        // A framing's section is gathered so the framing command can name it.
        foreach (var framing in def.Framings) UseSection(framing.Section);

        // A section with no material of its own still gets one, taken from
        // its profile.
        foreach (var sec in sections.Values)
            if (sec.Material is null) Use(InferredMaterial.Of(sec.Profile));

        // A material that names a grade takes its properties from the app's
        // table. A grade that is not in it, or a table that could not be read,
        // refuses the push.
        foreach (var mat in materials.Keys.ToList())
        {
            // The keys were copied into a list before the loop, so entries can be replaced while
            // the loop walks them.
            var m = materials[mat];
            // A material with its own properties needs no table.
            if (m.Properties is not null) continue;
            // The table callback runs again for each material that still needs a grade, and a null
            // callback means no table at all.
            var table = tables?.Invoke();
            // A null result means the grade was not found, or the table was missing or unreadable.
            // The refusal message below tells these apart.
            var read = Superstructure.Contracts.Grades.Of(table, m.Kind, m.Grade);
            if (read is not null) { materials[mat] = m with { Properties = read }; continue; }
            // Which message is used depends on the table: one that was read cleanly means the
            // grade is missing from it; otherwise the table itself failed.
            o.Refusal = table is not null && table.Error is null
                ? $"\"{m.Grade}\" is not a grade in the app's {m.Kind.ToString().ToLowerInvariant()} table. The model was not updated."
                : $"The material \"{m.DisplayName}\" takes its grade's properties from the app, whose grade table could not be read{(table?.Error is { } why ? $": {why}" : "")}. The model was not updated.";
            // A refusal returns before any command list is built, so the outcome carries the
            // refusal with an empty command batch.
            return o;
        }

        // Only a tolerance the settings state is handed to the rules; otherwise null goes through,
        // even though tol itself falls back to 1e-3 for the local matching.
        Wire.SetSnapTolerance(o.Rules, def.Settings.ToleranceStated ? tol : null);

        DiffClock.Mark("prelude");

        // --- line members: the geometry and the section, one row per piece ---
        var rows = new Dictionary<string, Row>();   // by key str: one per piece
        // A running count over every kept piece of every member. It gives each row a distinct
        // Order, which the endpoint sort below relies on.
        var order = 0;
        // Holds the unhashed member keys already seen, to catch duplicates.
        var haveMemberId = new HashSet<string>();   // the keys present in the definition
        // Makes sure the generated-member warning is issued at most once.
        var generatedWarned = false;
        foreach (var (mem, i) in def.Members.Select((m, i) => (m, i)))
        {
            // A member carrying an app id belongs to the app's model. It is skipped with a single
            // shared warning, not one per member.
            if (mem.AppId is not null) { GeneratedMember(); continue; }   // the model carries these
            // HashSet.Add is false for a repeated key, so only the first member with a key is
            // kept.
            if (!haveMemberId.Add(mem.Key))
            {
                o.Warnings.Add($"Duplicate key \"{mem.Key}\" on member {i}: the member is left out.");
                continue;
            }
            // An empty section key means the row names no section. The add and update steps then
            // leave the member's section unset and accept whatever section the model holds.
            var sec = mem.Section is not null ? Keys.Key(ns, mem.Section.Key) : "";
            // Lengths at or below 1e-9 m count as zero.
            if (mem.LengthM <= 1e-9)
            {
                o.Warnings.Add($"Member {i} has no length; left out.");
                continue;
            }
            // An unusable local z is only warned about; the member is still kept.
            if (!LineGeometry.LocalZUsable(mem))
                o.Warnings.Add($"Member {i}: its local z runs along the member, so it cannot orient the section; the default is used.");
            // Each piece the geometry is cut into becomes its own row under its own derived key. A
            // later piece with the same namespaced key would overwrite an earlier one.
            foreach (var row in LineGeometry.Rows(mem))
            {
                // Pieces at or below 1e-9 m are dropped without a warning.
                if (row.LengthM <= 1e-9) continue;
                // PrecamberMm is metres times 1000, rounded to even: 0.0125 m becomes 12.5 and
                // then 12, while 0.0135 m becomes 13.5 and then 14.
                rows[Keys.Key(ns, row.Key)] = new Row
                {
                    // the derived key names this piece
                    Key = row.Key, A = row.A, B = row.B,
                    Section = sec, Type = Wire.MemberType(mem.Kind), Index = i,
                    Order = order++,
                    // The local z, end cuts and release codes: the member's,
                    // whichever piece the row is.
                    LocalZ = row.LocalZ,
                    ReleasesA = row.ReleasesA, ReleasesB = row.ReleasesB,
                    OffsetY = mem.OffsetM.Y,
                    OffsetZ = mem.OffsetM.Z,
                    ReferencePoint = Wire.ReferencePoint(mem.ReferencePoint),
                    Stability = Wire.Stability(mem.Stability),
                    SpanMode = Wire.SpanMode(mem.SpanMode),
                    PrecamberMm = (int)Math.Round(mem.PrecamberM * 1000.0),
                };
            }
        }
        // A line's own loads follow it: each is split over the pieces its
        // member is cut into, one load per piece. A load on a generated
        // member stays whole on it.
        var splits = new List<(double, double)> { (0, 1) };  // the whole line
        // Each entry holds the load's namespaced id, its unhashed per-piece key, the spec, the
        // target member's id and the piece with its range.
        var memberLoads = new List<(string, string, LineLoadSpec, string, LinePiece)>();
        foreach (var lv in def.LineLoads)
        {
            // Lets the loop notice a load that produced no piece at all, so it can be warned
            // about.
            var before = memberLoads.Count;
            // A line load with no member is not a member load. It is skipped here without a
            // warning.
            if (lv.Member is null) continue;
            // A generated member is never cut, so the load is split over the whole line (0 to 1)
            // and keeps its own key rather than a per-piece one.
            if (lv.Member is { AppId: { } gm })
            {
                if (!mirror.Members.ContainsKey(gm))
                {
                    o.Warnings.Add($"Line load \"{lv.Key}\" is on a generated member the model no longer holds; left out.");
                    continue;
                }
                // The id stays the load's own key in this branch, so a split that yields more than
                // one piece would repeat an id. The produced check in the load step warns about
                // repeats.
                foreach (var piece in LoadSplit.Pieces(lv, splits))
                    memberLoads.Add((Keys.Key(ns, lv.Key), lv.Key, lv, gm, piece));
                continue;
            }
            // Only the pieces the load overlaps come back. Each is matched to the row of the same
            // piece index.
            foreach (var piece in LoadSplit.Pieces(lv, MemberSplits(lv.Member)))
            {
                // The member id is derived from the member key and the piece row in the same way
                // LineGeometry derives row keys, so it matches a key in rows.
                var member = Keys.Key(ns, LineGeometry.RowKey(lv.Member.Key, piece.Row));
                // A piece whose row was dropped, for example because it had no length, is skipped.
                // The load then loses that part.
                if (!Carries(lv.Member, member)) continue;
                // The load's own key gets the same per-piece suffix, so every piece becomes a
                // separate load with a stable id.
                var loadKey = LineGeometry.RowKey(lv.Key, piece.Row);    // one load per piece
                memberLoads.Add((Keys.Key(ns, loadKey), loadKey, lv, member, piece));
            }
            // The warning is issued only when no piece was carried; a load that lands on some
            // pieces but not others is kept in part.
            if (memberLoads.Count == before)
                o.Warnings.Add($"Line load \"{lv.Key}\" is on a member the definition does not carry; left out.");
        }
        // A member point load is on one point, so it follows one piece.
        var memberPointLoads = new List<(string, MemberPointLoadSpec, string, double)>();
        foreach (var lv in def.MemberPointLoads)
        {
            // A member point load with no member is skipped without a warning.
            if (lv.Member is null) continue;
            if (lv.Member is { AppId: { } gm })
            {
                if (!mirror.Members.ContainsKey(gm))
                {
                    o.Warnings.Add($"Member point load \"{lv.Key}\" is on a generated member the model no longer holds; left out.");
                    continue;
                }
                // On a generated member the position is passed through unchanged, since that
                // member is never cut.
                memberPointLoads.Add((Keys.Key(ns, lv.Key), lv, gm, lv.Position));
                continue;
            }
            // Locate maps the position along the whole member to a piece and to a position local
            // to that piece.
            var (piece, local) = LoadSplit.Locate(lv.Position, MemberSplits(lv.Member));
            var member = Keys.Key(ns, LineGeometry.RowKey(lv.Member.Key, piece));
            if (!Carries(lv.Member, member))
            {
                o.Warnings.Add($"Member point load \"{lv.Key}\" is on a member the definition does not carry; left out.");
                continue;
            }
            memberPointLoads.Add((Keys.Key(ns, lv.Key), lv, member, local));
        }
        DiffClock.Mark("rows");
        // Points that count as node sites within tol: definition nodes, row ends, surface corners,
        // framing corners, and model members and surfaces this step leaves alone. PointOnSurface
        // reads it to decide whether a point load is sent as a free load.
        var onNode = new NodeSites(tol);
        foreach (var n in def.Nodes) onNode.Add(n.Point);
        foreach (var r in rows.Values) { onNode.Add(r.A); onNode.Add(r.B); }

        // Surfaces this step carries, by id.
        var bySurf = new HashSet<string>(StringComparer.Ordinal);
        foreach (var sf in def.Surfaces)
            if (sf.AppId is null)
            {
                bySurf.Add(Keys.Key(ns, sf.Key));
                foreach (var v in sf.Vertices) onNode.Add(v);
            }
        foreach (var f in def.Framings)
            foreach (var corner in f.Corners) onNode.Add(corner);
        // Nodes of model members this step neither writes nor removes.
        foreach (var m in mirror.Members)
        {
            // A member this step writes has already added its ends through its row.
            if (rows.ContainsKey(m.Key)) continue;
            // Ours and in the last cache's rows but no longer a row means it is removed this push,
            // so its ends are not node sites any more.
            if (Keys.IsOurs(m.Key) && cache.LastRows.ContainsKey(m.Key)) continue;  // removed
            // A model member without a resolvable pair of ends adds nothing.
            if (Mirror.Ends(m.Value) is not (var ma, var mb)) continue;
            Credit(ma); Credit(mb);
        }
        // The same for the corners of model surfaces.
        foreach (var s in mirror.Surfaces)
        {
            // Surfaces this step writes have already added their corners.
            if (bySurf.Contains(s.Key)) continue;
            // As with members, a surface of ours that the last push marked and this one drops is
            // being removed, so its corners do not count.
            if (Keys.IsOurs(s.Key) && cache.LastEntities.ContainsKey(s.Key)) continue;  // removed
            foreach (var v in s.Value.Vertices) Credit(Keys.Hex(v.Value));
        }
        // Built the first time Stated asks, and only if a point load needs it.
        NodeSites? modelNodes = null;

        // --- endpoint placement: match the model, else new ---
        var eps = new List<Ep>();
        // Definition nodes by namespaced key. A repeated node key is dropped silently and gets no
        // endpoint.
        var nodeByKey = new Dictionary<string, NodeSpec>();
        foreach (var node in def.Nodes)
        {
            var nk = Keys.Key(ns, node.Key);
            // Orders for nodes are negative, so nodes sort before every member end. With three
            // nodes the counts after each add are 1, 2 and 3, giving -3, -2 and -1.
            if (nodeByKey.TryAdd(nk, node))
                eps.Add(new Ep { Ref = nk + ":n", Pos = node.Point, Order = nodeByKey.Count - 1 - def.Nodes.Count });
        }
        foreach (var (rk, r) in rows)
        {
            // Row Order n gives ends 2n and 2n+1, so end a sorts before end b and each row sorts
            // in the order its member was listed.
            eps.Add(new Ep { Ref = rk + ":a", Pos = r.A, Order = r.Order * 2 });
            eps.Add(new Ep { Ref = rk + ":b", Pos = r.B, Order = r.Order * 2 + 1 });
        }
        // The orders after the members continue from here, in this sequence: supports, point
        // loads, settlements, surface corners, framing corners.
        var s0 = order * 2;
        // Supports join after members, and before loads.
        var supportByKey = new Dictionary<string, SupportSpec>();
        foreach (var sp in def.Supports)
        {
            var k = Keys.Key(ns, sp.Key);
            // A repeated support key is warned about and gets no endpoint.
            if (!supportByKey.TryAdd(k, sp)) { o.Warnings.Add($"Duplicate support key \"{sp.Key}\"; left out."); continue; }
            eps.Add(new Ep { Ref = k + ":p", Pos = sp.Point, Order = s0++ });
        }
        var pointLoadByKey = new Dictionary<string, PointLoadSpec>();
        var freePointLoadByKey = new Dictionary<string, PointLoadSpec>();
        // one endpoint per point: a multi-point load's points are extra
        // endpoints keyed by index
        void AddLoadPoints(string lk, PointLoadSpec pl)
        {
            // The callers pass only loads whose Point is set. Extra points become p1, p2 and so
            // on, each with its own order.
            eps.Add(new Ep { Ref = lk + ":p", Pos = pl.Point!.Value, Order = s0++ });
            for (var i = 0; i < (pl.More?.Count ?? 0); i++)
                eps.Add(new Ep { Ref = $"{lk}:p{i + 1}", Pos = pl.More![i], Order = s0++ });
        }
        foreach (var pl in def.PointLoads)
        {
            // A point load without a point gets no endpoint and no command. Its id is still listed
            // among the owned load ids below.
            if (pl.Point is not { } p) continue;
            var lk = Keys.Key(ns, pl.Key);
            // Keys are checked across both tables, so an id can be neither a node load and a free
            // load at once nor two of either.
            if (pointLoadByKey.ContainsKey(lk) || freePointLoadByKey.ContainsKey(lk))
            { o.Warnings.Add($"Duplicate point load key \"{pl.Key}\"; left out."); continue; }
            // PointOnSurface answers true when the load should be a free point load, so that
            // branch places no endpoint and no node.
            if (PointOnSurface(pl))
            {
                // A point on a surface's face is sent as a free point load.
                freePointLoadByKey[lk] = pl;
                continue;
            }
            // Only node-bound point loads take endpoints, and so only they can match or create a
            // node.
            pointLoadByKey[lk] = pl; AddLoadPoints(lk, pl);
        }
        // A settlement's point, and its further points keyed by index
        var settlementRefs = new Dictionary<string, SettlementSpec>();
        foreach (var s in def.Settlements)
        {
            // A settlement with no point gets no endpoint and no command.
            if (s.Point is not { } p) continue;
            var lk = Keys.Key(ns, s.Key);
            // The first settlement with a key wins; later ones are warned about.
            if (!settlementRefs.TryAdd(lk, s)) { o.Warnings.Add($"Duplicate settlement key \"{s.Key}\"; left out."); continue; }
            eps.Add(new Ep { Ref = lk + ":p", Pos = p, Order = s0++ });
            for (var i = 0; i < (s.More?.Count ?? 0); i++)
                eps.Add(new Ep { Ref = $"{lk}:p{i + 1}", Pos = s.More![i], Order = s0++ });
        }
        // A surface's corners join the node placement, so the surface's
        // row can point at them.
        var surfaceRefs = new Dictionary<string, SurfaceSpec>();
        // An empty string means the surface names no section. The add and update steps then leave
        // its section unset and accept the model's.
        var surfaceSec = new Dictionary<string, string>();   // surface ref -> section key; "" the host's default
        foreach (var sf in def.Surfaces)
        {
            // Generated surfaces are skipped under the same once-only warning as generated
            // members.
            if (sf.AppId is { }) { GeneratedMember(); continue; }
            // When the kind is automatic and there are at least three corners, the kind comes from
            // the corners. With fewer corners the spec is kept as it is and is left out just
            // below.
            var shown = !sf.TypeAuto || sf.Vertices.Count < 3 ? sf : sf with { Kind = MemberTypes.Surface(sf.Vertices) };
            var srfRef = Keys.Key(ns, shown.Key);
            // The corner count is checked before the duplicate test, so a short surface is never
            // entered in surfaceRefs.
            if (shown.Vertices.Count < 3)
            {
                o.Warnings.Add($"Surface \"{shown.Key}\" has fewer than three corners; left out.");
                continue;
            }
            if (!surfaceRefs.TryAdd(srfRef, shown))
            {
                o.Warnings.Add($"Duplicate surface key \"{shown.Key}\"; left out.");
                continue;
            }
            // The section is resolved here so the surface diff can compare it without going back
            // to the spec.
            surfaceSec[srfRef] = shown.Section is not null ? Keys.Key(ns, shown.Section.Key) : "";
            // Corners become v0, v1 and onward in the order given, so the surface's node list
            // keeps that order.
            for (var i = 0; i < shown.Vertices.Count; i++)
                eps.Add(new Ep { Ref = $"{srfRef}:v{i}", Pos = shown.Vertices[i], Order = s0++ });
        }
        // A framing is four points and a section; its corners join the
        // placement like a surface's.
        var framingRefs = new Dictionary<string, FramingSpec>();
        var framingSec = new Dictionary<string, string>();    // framing ref -> section key
        foreach (var f in def.Framings)
        {
            var fRef = Keys.Key(ns, f.Key);
            // The first framing with a key wins; later ones are warned about.
            if (framingRefs.ContainsKey(fRef))
                { o.Warnings.Add($"Duplicate framing key \"{f.Key}\"; left out."); continue; }
            // Exactly four corners are needed, since the refs c0 to c3 are looked up later.
            if (f.Corners.Count != 4)
                { o.Warnings.Add($"Framing \"{f.Key}\" has {f.Corners.Count} corners; a framing takes four; left out."); continue; }
            // A non-null answer names what the framing rule still lacks, and the framing is
            // dropped with it.
            var missing = RuleProblem(f.Details);
            if (missing is not null)
                { o.Warnings.Add($"Framing \"{f.Key}\": {missing} is needed; left out."); continue; }
            framingRefs[fRef] = f;
            framingSec[fRef] = f.Section is not null ? Keys.Key(ns, f.Section.Key) : "";
            for (var i = 0; i < 4; i++)
                eps.Add(new Ep { Ref = $"{fRef}:c{i}", Pos = f.Corners[i], Order = s0++ });
        }
        // All orders are distinct (negative for nodes, 0 to 2*order-1 for member ends, counting up
        // from there for the rest), so the unstable List.Sort still gives one fixed sequence.
        eps.Sort((x, y) => x.Order.CompareTo(y.Order));
        DiffClock.Mark("endpoints");

        // Pinned nodes are the model's own.
        var pinnedKeys = inherited is not null ? inherited.Pins(mirror).Select(p => p.Item1).ToHashSet(StringComparer.Ordinal) : new HashSet<string>(StringComparer.Ordinal);
        foreach (var hex in pinnedKeys) o.Rules.OwnNodes.Add(Wire.Id(hex));

        // Maps each endpoint ref to a model node id or to the place id it was put on. Every
        // endpoint in eps gets an entry before the member and load steps read it.
        var refNode = new Dictionary<string, string>(StringComparer.Ordinal);
        // Place ids are new node ids this push asks the app to create. IsOurNode tests membership
        // here.
        var placeIds = new HashSet<string>(StringComparer.Ordinal);  // every place id this seed sends
        // Model nodes already taken directly by an endpoint, so no place may also move them.
        var matched = new HashSet<string>(StringComparer.Ordinal);

        // Endpoints that land on a model node take it; the rest are placed.
        var unmatched = new List<Ep>();
        foreach (var ep in eps)
        {
            // A model node the endpoint is linked to is taken only if the endpoint still sits
            // where that node was last known.
            var nodeKey = MatchNode(ep);
            if (nodeKey is not null && Fits(ep, nodeKey))
            {
                refNode[ep.Ref] = nodeKey;
                matched.Add(nodeKey);
                // A definition node that lands on a model node makes that node one of ours in the
                // rules.
                if (ep.Ref.EndsWith(":n", StringComparison.Ordinal)) o.Rules.OwnNodes.Add(Wire.Id(nodeKey));
                continue;
            }
            unmatched.Add(ep);
        }
        // Endpoints at one point share one place.
        var placeAt = new Dictionary<Vec3d, NodePlace>();
        var fromTaken = new HashSet<string>(StringComparer.Ordinal);
        foreach (var ep in unmatched)
        {
            // Own marks a definition node rather than a member end, load point or corner.
            var own = ep.Ref.EndsWith(":n", StringComparison.Ordinal);
            // For an unmatched endpoint, a non-null result is a linked model node that no longer
            // fits, so the place may move that node rather than add a new one.
            var from = MatchNode(ep);
            // Places are shared only by exactly equal positions; endpoints that differ by even a
            // small amount get separate places.
            if (!placeAt.TryGetValue(ep.Pos, out var place))
            {
                // The id is chosen in this order. An unlinked endpoint reuses the node id it had
                // in the last cache when this push has not already used it as a place id, and
                // otherwise gets a new id. A definition node with no link takes its own key, so
                // "abc:n" gives "abc".
                var id = !own || from is not null
                    ? (from is null && cache.EndpointNode.TryGetValue(ep.Ref, out var was) && !placeIds.Contains(was) ? was : Keys.Uuid7Hex())
                    : ep.Ref[..^2];
                // Positions go out in the wire's millimetre form.
                place = new NodePlace { Id = Wire.Id(id), Position = Wire.Mm(ep.Pos) };
                placeAt[ep.Pos] = place;
                o.Rules.Places.Add(place);
                placeIds.Add(id);
            }
            // Each place moves at most one model node. That node must be unmatched and unpinned
            // and not taken by another place, and the first endpoint offering one wins.
            if (place.From is null && from is not null && !matched.Contains(from) && !pinnedKeys.Contains(from) && fromTaken.Add(from))
                place.From = Wire.Id(from);
            // A place shared with a definition node is marked as owned even when another endpoint
            // created it.
            if (own) place.Own = true;
            // The endpoint now refers to the place id, which the Settlement maps to the node the
            // app actually created.
            refNode[ep.Ref] = Keys.Hex(place.Id.Value);
        }
        // Each place that moves an existing node counts as one update.
        o.Updated += o.Rules.Places.Count(p => p.From is not null);
        DiffClock.Mark("node matching");
        // The load ids this step produces.
        var ownedLoadIds = new HashSet<string>(
            memberLoads.Select(l => l.Item1)
                .Concat(def.PointLoads.Select(FreeLoadId))
                .Concat(def.AreaLoads.Select(AreaLoadId))
                .Concat(def.SurfaceLoads.Select(SurfaceLoadId))
                .Concat(def.SurfaceLineLoads.Select(SurfaceLineLoadId))
                .Concat(memberPointLoads.Select(l => l.Item1))
                .Concat(settlementRefs.Keys));

        // --- member updates/adds/removes ---
        var removeLoads = new List<Command>();    // a member's loads go before the member
        // Support removals are kept apart from supportCmds so they can run before members change.
        var supportRemovals = new List<Command>();
        // Rows the model holds whose ends no longer span the same points within tol. Reversed ends
        // still count as the same span.
        var changed = new HashSet<string>();        // members this push moved
        foreach (var (key, row) in rows)
            if (mirror.Members.ContainsKey(key))
            {
                // A member whose ends cannot be read from the model is treated as moved.
                var ends = ModelEnds(key);
                if (ends is null || !SameSpan(ends.Value, (row.A, row.B)))
                    changed.Add(key);
            }

        // A new row that spans where an earlier row stood replaces it; the
        // loads added in the app on the earlier one follow to the new one.
        var substitute = new Dictionary<string, string>();
        // New rows are those absent from the model or moved. Each takes the first earlier row,
        // other than itself, whose cached ends span the same points, and a later new row on the
        // same earlier span overwrites the mapping.
        foreach (var key in rows.Keys.Where(IsNewRow))
            foreach (var last in cache.LastRows.Keys)
            {
                if (last == key) continue;
                if (LastEnds(last) is { } was && SameSpan(was, (rows[key].A, rows[key].B)))
                {
                    substitute[last] = key;
                    break;
                }
            }
        var removeMoved = new List<Command>();
        var moveLoads = new List<Command>();
        var movedLoads = new HashSet<string>();
        var stayed = new List<string>();
        if (substitute.Count > 0)
        {
            // Rows that inherit loads from an earlier row, so their own app-added loads can be
            // told apart below.
            var newIds = substitute.Values.ToHashSet();
            foreach (var key in cache.LastRows.Keys)
            {
                // Only loads neither produced by this step nor marked by the last one, that is,
                // loads added in the app, are considered.
                var moved = MemberLoadsOn(key);
                if (moved.Count == 0) continue;
                // A row that is still present and has not moved keeps its app loads where they
                // are.
                if (rows.ContainsKey(key) && !changed.Contains(key)) continue;
                // The old row was replaced, so each app load is re-pointed to the new row. All
                // other fields are copied from the model's load unchanged.
                if (substitute.TryGetValue(key, out var now))
                {
                    foreach (var id in moved)
                    {
                        var load = mirror.MemberLoads[id];
                        moveLoads.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                            UpdateMemberLoad = new UpdateMemberLoad { Id = load.Id,
                                Member = Wire.Id(now),
                                IntensityStart = load.IntensityStart, IntensityEnd = load.IntensityEnd,
                                PositionRangeStart = load.PositionRangeStart,
                                PositionRangeEnd = load.PositionRangeEnd,
                                Projection = load.Projection, LoadCase = load.LoadCase,
                                MomentIntensityStart = load.MomentIntensityStart,
                                MomentIntensityEnd = load.MomentIntensityEnd,
                                Offset = load.Offset } });
                        // Moved loads are kept out of PruneLoads, so a load is never both moved
                        // and removed.
                        movedLoads.Add(id);
                    }
                    o.Warnings.Add($"{moved.Count} loads added in the app followed their geometry from {cache.LastRows[key].Key} to {rows[now].Key}.");
                }
                else if (rows.ContainsKey(key))
                {
                    // The row still exists but moved onto a span that took over an earlier row's
                    // loads. Its own app loads are removed rather than left on the changed
                    // geometry.
                    if (newIds.Contains(key))
                    {
                        foreach (var id in moved)
                        {
                            removeMoved.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                                RemoveMemberLoad = new RemoveMemberLoad { Id = Wire.Id(id) } });
                            movedLoads.Add(id);
                        }
                        o.Warnings.Add($"{moved.Count} loads added in the app on {rows[key].Key} were removed: their geometry is gone.");
                    }
                    else stayed.Add(key);
                }
            }
        }
        // These rows moved without taking part in a substitution, so their app loads stay on them
        // and are only reported.
        foreach (var key in stayed)
            o.Warnings.Add($"{rows[key].Key} changed while the member list shifted; its loads added in the app stay on it.");
        DiffClock.Mark("extras");

        // --- properties. Materials go in first so a section that names one
        //     exists by then; sections before members so a member that
        //     names one can. ---
        var cmdsProps = new List<Command>();
        var removeProps = new List<Command>();
        var produced = new HashSet<string>();
        // The same dictionary as o.Removing. Entries written here and by the removal helpers are
        // what Settle and the no-op check read.
        var removing = o.Removing;        // id -> (noun, name, key), for the report
        foreach (var (k, m) in materials)
        {
            var matId = Keys.Key(ns, k);
            // The mark lets a later push that drops the material find it in LastEntities and
            // remove it.
            produced.Add(matId); next.LastEntities[matId] = k;   // its mark, so it can go
            // Properties come from the spec or from the grade table read above.
            var props = Materials.Props(m.Properties);
            var type = Wire.MaterialType(m.Kind);
            // Missing from the model means add; otherwise it is updated only when name, type,
            // grade or properties differ.
            if (!mirror.Materials.TryGetValue(matId, out var keep))
            {
                cmdsProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    AddMaterial = new AddMaterial { Id = Wire.Id(matId), Name = m.DisplayName, Props = props, Type = type, Grade = m.Grade } });
                o.Added++;
            }
            else if (keep.Name != m.DisplayName || keep.Type != type || keep.Grade != m.Grade || !SameProps(keep.Props, props))
            {
                cmdsProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    UpdateMaterial = new UpdateMaterial { Id = Wire.Id(matId), Name = m.DisplayName, Props = props, Type = type, Grade = m.Grade } });
                o.Updated++;
            }
        }
        // Keeps the surface-offset warning to one per push, however many surface sections carry an
        // offset.
        var deferredOffsets = false;    // said once, not once per surface
        foreach (var (k, sec) in sections)
        {
            var secId = Keys.Key(ns, k);
            produced.Add(secId); next.LastEntities[secId] = k;   // its mark, so it can go
            // A section with no material uses the one inferred from its profile, which the
            // gathering loop already added to materials.
            var matId = Keys.Key(ns, (sec.Material ?? InferredMaterial.Of(sec.Profile)).Key);
            Profile? profile = null;
            // An empty designation is sent when the section has no mark.
            var where = sec.Details?.Mark ?? "";
            // Only a non-zero Z offset on a surface section sets off the warning; the offset is
            // not sent anywhere.
            if (sec.IsSurface && sec.Details is { OffsetM.Z: not 0 } && !deferredOffsets)
            {
                o.Warnings.Add($"Section \"{sec.DisplayName}\": the model cannot store a surface section's offset yet, so it is not sent; offset the surface member instead.");
                deferredOffsets = true;
            }
            string? problem = null;
            if (!sec.IsSurface)
            {
                // A catalogue size takes its numbers from the app's catalogue.
                var spec = sec.Profile;
                // A catalogue profile with catalogue number 0, or no profile but a designation, is
                // read from the app's catalogue by its label.
                if (spec is { Shape: ProfileShape.Catalogue, Size.Catalog: 0 } || spec is null && sec.Designation is not null)
                {
                    var label = spec?.Size?.Label ?? sec.Designation;
                    var read = tables?.Invoke();
                    // An unreadable catalogue refuses the whole push from the middle of the
                    // property step. No command has reached o.Commands yet, so none is sent.
                    if (read is null || read.Error is not null)
                    {
                        o.Refusal = $"Section \"{sec.DisplayName}\" is the catalogue size \"{label}\", which is read from the app's catalogue, and that could not be read{(read?.Error is { } why ? $": {why}" : "")}. The model was not updated.";
                        return o;
                    }
                    var size = Superstructure.Contracts.Catalogue.Size(read, label);
                    spec = size is not null ? ProfileSpec.FromCatalogue(size) : null;
                    // A size missing from a readable catalogue only drops this section, with a
                    // warning.
                    if (spec is null) problem = $"\"{label}\" is not a size in the app's catalogue";
                }
                profile = spec is not null ? ProfileWire.ToProto(spec) : null;
                if (profile is null && problem is null) problem = "it has no profile";
            }
            else if (!(sec.ThicknessMm > 0))
                problem = "it has no thickness";
            // Undoing the mark means a section the model holds under this id is pruned later if
            // the last push marked it.
            if (problem is not null)
            {
                o.Warnings.Add($"Section \"{sec.DisplayName}\": {problem}; left out.");
                produced.Remove(secId); next.LastEntities.Remove(secId);
                continue;
            }
            // The thickness is sent for line sections too and may be zero there.
            var value = new SectionProperties { Thickness = sec.ThicknessMm };
            var cat = Wire.Category(sec.Category);

            var name = sec.DisplayName;
            LineSectionOffset? hostOffset = null;
            // Only a non-zero line offset is sent, in millimetres: an offset of (0.05, -0.1) m
            // becomes YMm 50 and ZMm -100.
            if (!sec.IsSurface && sec.Details is { } d
                && (d.OffsetM.Y != 0 || d.OffsetM.Z != 0))
                hostOffset = new LineSectionOffset { YMm = d.OffsetM.Y * 1000, ZMm = d.OffsetM.Z * 1000 };
            // Missing from the model means add; otherwise SectionChanged decides whether an update
            // goes out. Profile and offset are set only when present.
            if (!mirror.Sections.TryGetValue(secId, out var curSec))
            {
                var add = new AddSection { Id = Wire.Id(secId), Name = name, Props = value,
                    Material = Wire.Id(matId), Category = cat, Designation = where };
                if (profile is not null) add.Profile = profile;
                if (hostOffset is not null) add.DefaultLineOffset = hostOffset;
                cmdsProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddSection = add });
                o.Added++;
            }
            else if (SectionChanged(curSec, name, cat, where, matId, sec, profile, value, hostOffset))
            {
                var upd = new UpdateSection { Id = Wire.Id(secId), Name = name, Props = value,
                    Material = Wire.Id(matId), Category = cat, Designation = where };
                if (profile is not null) upd.Profile = profile;
                if (hostOffset is not null) upd.DefaultLineOffset = hostOffset;
                cmdsProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateSection = upd });
                o.Updated++;
            }
        }
        foreach (var (k, lc) in cases)
        {
            var caseId = Keys.Key(ns, k);
            // The model's own self-weight case is not produced or marked by this step, so it is
            // never pruned as ours. Only its self-weight factor is ever changed.
            if (g.OfModel.Contains(caseId))
            {
                // The model's self-weight case: only the factor moves, the
                // name and kind are the App's.
                if (mirror.Cases.TryGetValue(caseId, out var held) && !Close(held.SelfWeightFactor, lc.SelfWeight))
                {
                    // Name, kind, imposed category and alternative set are copied from the model,
                    // so only the factor differs from what is already there.
                    cmdsProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                        UpdateLoadCase = new UpdateLoadCase { Id = Wire.Id(caseId), Name = held.Name,
                            Kind = held.Kind, ImposedCategory = held.ImposedCategory,
                            SelfWeightFactor = lc.SelfWeight, AlternativeSet = held.AlternativeSet } });
                    o.Updated++;
                }
                continue;
            }
            produced.Add(caseId); next.LastEntities[caseId] = k;   // its mark, so it can go
            var kind = Wire.CaseKind(lc.Kind);
            var cat = Wire.Imposed(lc.Category);
            var w = lc.SelfWeight;
            // Exactly: repeating the push is then an exact check that it
            // is unchanged, so a settled case is not re-sent for nothing.
            var said = FormattableString.Invariant($"{lc.Name}|{kind}|{cat}|{w:R}");
            // Recorded for every case of ours. The R format round-trips the double, so a factor of
            // 0.1 is written as 0.1 and any change in its bits changes the string.
            next.Said[caseId] = said;
            // A new case is always added. An existing one goes through the said-text check first,
            // and only then through the field comparison.
            if (!mirror.Cases.TryGetValue(caseId, out var kept))
            {
                cmdsProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    AddLoadCase = new AddLoadCase { Id = Wire.Id(caseId), Name = lc.Name,
                    Kind = kind, ImposedCategory = cat, SelfWeightFactor = w } });
                o.Added++;
            }
            else
            {
                // Said the same at last settling: the app may have changed
                // the case, and that change stands.
                if (cache.Said.TryGetValue(caseId, out var was) && was == said)
                    continue;
                // AlternativeSet left as the app has it.
                if (kept.Name != lc.Name || kept.Kind != kind || kept.ImposedCategory != cat || !Close(kept.SelfWeightFactor, w))
                {
                    // The alternative set is copied from the model, so an update never changes it.
                    cmdsProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                        UpdateLoadCase = new UpdateLoadCase { Id = Wire.Id(caseId), Name = lc.Name,
                        Kind = kind, ImposedCategory = cat, SelfWeightFactor = w, AlternativeSet = kept.AlternativeSet } });
                    o.Updated++;
                }
            }
        }
        // Combinations after the cases: a combination names cases, so every
        // one it names must exist by the time the combination is added.
        foreach (var (k, combo) in combinations)
        {
            var comboId = Keys.Key(ns, k);
            produced.Add(comboId); next.LastEntities[comboId] = k;   // its mark, so it can go
            var kind = Wire.CombinationKind(combo.Kind);
            // Each term names its case by namespaced key. The property steps above have already
            // queued that case, so it exists before the combination.
            var terms = combo.Terms.Select(t => new LoadCombinationTerm
            {
                LoadCase = Wire.Id(Keys.Key(ns, t.Case.Key)), Factor = t.Factor,
            }).ToList();
            // A missing nickname is sent and compared as the empty string.
            var nickname = combo.Nickname ?? "";
            if (!mirror.Combinations.TryGetValue(comboId, out var held))
            {
                // Generated is sent as the definition gives it.
                var add = new AddLoadCombination { Id = Wire.Id(comboId), Name = combo.DisplayName,
                    Kind = kind, Nickname = nickname, Generated = combo.Generated };
                add.Terms.AddRange(terms);
                cmdsProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddLoadCombination = add });
                o.Added++;
            }
            else if (held.Name != combo.DisplayName || held.Kind != kind || !SameTerms(held.Terms, terms)
                || held.Nickname != nickname || held.Generated != combo.Generated)
            {
                var upd = new UpdateLoadCombination { Id = Wire.Id(comboId), Name = combo.DisplayName,
                    Kind = kind, Nickname = nickname, Generated = combo.Generated };
                upd.Terms.AddRange(terms);
                cmdsProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateLoadCombination = upd });
                o.Updated++;
            }
        }
        DiffClock.Mark("properties");

        // --- members: placements already settled ---
        var memberAdds = new List<Command>();
        var memberUpdates = new List<Command>();
        var memberRemovals = new List<Command>();
        var overrides = new List<Command>();      // line and surface offset and mesh overrides
        foreach (var (key, row) in rows)
        {
            // Every row endpoint got a refNode entry during placement, so these lookups cannot
            // miss.
            var l = refNode[key + ":a"]; var r = refNode[key + ":b"];
            var localZ = Wire.V(row.LocalZ);
            var releasesA = Wire.Releases(row.ReleasesA);
            var releasesB = Wire.Releases(row.ReleasesB);
            // A row missing from the model is added with both ends as existing node refs. Those
            // may be place ids that the app turns into nodes in the same batch.
            if (!mirror.Members.TryGetValue(key, out var cur))
            {
                var addMem = new AddLineMember { Id = Wire.Id(key),
                    Shape = LineMemberShape.Straight,
                    Type = row.Type, LocalZ = localZ,
                     ReleasesA = releasesA,
                     ReleasesB = releasesB, ReferencePoint = row.ReferencePoint,
                     StabilityMember = row.Stability,
                     SlsSpanMode = row.SpanMode, SlsPrecamber = row.PrecamberMm };
                // A row with no section is added without one.
                if (row.Section.Length > 0) addMem.Section = Wire.Id(row.Section);
                addMem.Vertices.Add(new NodeRef { Existing = Wire.Id(l) });
                addMem.Vertices.Add(new NodeRef { Existing = Wire.Id(r) });
                memberAdds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddLineMember = addMem });
                o.Added++;
            }
            else
            {
                var ends = Mirror.Ends(cur);
                // An end sitting on a place created this push forces an update. Ends are compared
                // in order, so a reversed member also counts as changed.
                var ok = !IsOurNode(l) && !IsOurNode(r)
                    && ends is not null && ends.Value.Item1 == l && ends.Value.Item2 == r;
                // A row with no section accepts whatever section the model holds.
                var secOk = row.Section.Length == 0 || Keys.Hex(cur.Section?.Value ?? ByteString.Empty) == row.Section;
                var zOk = Wire.SameVec(cur.LocalZ, localZ, 1e-9);
                var releasesOk = Wire.SameReleases(cur.ReleasesA, releasesA)
                    && Wire.SameReleases(cur.ReleasesB, releasesB);
                var codesOk = Wire.SameReferencePoint(cur.ReferencePoint, row.ReferencePoint)
                    && cur.StabilityMember == row.Stability
                    && cur.SlsSpanMode == row.SpanMode && cur.SlsPrecamber == row.PrecamberMm;
                // Any difference sends the whole member state again, not just the field that
                // changed.
                if (!ok || !secOk || cur.Type != row.Type || !zOk || !releasesOk || !codesOk)
                {
                    var upd = new UpdateLineMember { Id = Wire.Id(key),
                        Shape = LineMemberShape.Straight,
                        Type = row.Type, LocalZ = localZ,
                         ReleasesA = releasesA,
                         ReleasesB = releasesB };
                    if (row.Section.Length > 0) upd.Section = Wire.Id(row.Section);
                    upd.Vertices.Add(Wire.Id(l));
                    upd.Vertices.Add(Wire.Id(r));
                    upd.ReferencePoint = row.ReferencePoint;
                    upd.StabilityMember = row.Stability;
                    upd.SlsSpanMode = row.SpanMode;
                    upd.SlsPrecamber = row.PrecamberMm;
                    memberUpdates.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateLineMember = upd });
                    o.Updated++;
                }
            }
            // The offset override is compared and set even for a member being added, since the add
            // command carries no offset.
            var want = LineOffset(row);
            if (!Wire.SameLineOffset(cur?.OffsetOverride, want))
            {
                overrides.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    SetLineOffsetOverride = new SetLineOffsetOverride { Id = Wire.Id(key), OffsetOverride = want } });
                // For a new member the override is part of the add, so it does not count as
                // another update.
                if (cur is not null) o.Updated++;
            }
        }
        // Our members the new shape no longer names are taken out.
        foreach (var (key, _) in mirror.Members)
            if (!rows.ContainsKey(key) && Keys.IsOurs(key))
            {
                // Only members the last push marked are removed. A member of ours that was never
                // marked is reported as unclaimed and left in the model.
                if (cache.LastRows.ContainsKey(key))
                {
                    memberRemovals.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                        RemoveLineMember = new RemoveLineMember { Id = Wire.Id(key) } });
                    o.Removed++;
                }
                else o.Unclaimed.Add(("member", key));
            }

        // Elastic foundations, by the surface they are under.
        var ksByRef = new Dictionary<string, double>(StringComparer.Ordinal);
        // Stiffness is keyed by the surface's namespaced key. A second foundation under one
        // surface is warned about and ignored.
        foreach (var ef in def.ElasticFoundations)
            if (!ksByRef.TryAdd(Keys.Key(ns, ef.Surface.Key), Wire.KsToWire(ef.KsNm3)))
                o.Warnings.Add("Two elastic foundations are under the same surface member: the second is left out.");

        DiffClock.Mark("members");

        // --- surfaces ---
        var surfaceCmds = new List<Command>();
        var surfaceRemovals = new List<Command>();
        var surfaceNodes = new Dictionary<string, List<string>>();
        foreach (var (u, s) in surfaceRefs)
        {
            // Corner node ids follow the vertex order, v0 first.
            var nodes = Enumerable.Range(0, s.Vertices.Count)
                .Select(i => refNode[$"{u}:v{i}"]).ToList();
            var sec = surfaceSec[u];
            // Kept for Surface and SurfaceId, which edge supports, surface loads and block rows
            // use later.
            surfaceNodes[u] = nodes;
            produced.Add(u); next.LastEntities[u] = s.Key;   // its mark, so it can go
            var stype = Wire.SurfaceType(s.Kind);

            // Null when the model lacks the surface. Openings, offset, mesh and stiffness all
            // compare against it.
            mirror.Surfaces.TryGetValue(u, out var haveOffset);
            // A held opening is passed to Wire.Opening together with whether this opening index is
            // marked as an ellipse.
            Opening OpeningOf(IReadOnlyList<Vec3d> ring, int k, SurfaceMember? held) => Wire.Opening(ring, s.EllipseOpenings.Contains(k), held?.Openings);
            var openingsWire = s.Openings.Select((loop, index) => OpeningOf(loop, index, haveOffset)).ToList();
            // Offsets within 1e-9 m send null, which clears any override; 0.2 m becomes NormalMm
            // 200.
            SurfaceSectionOffset? hostOffset = Math.Abs(s.OffsetM) > 1e-9
                ? new SurfaceSectionOffset { NormalMm = s.OffsetM * 1000 } : null;
            // As with line members, the override is a separate command even for a new surface, and
            // counts as an update only for one the model held.
            if (!Wire.SameSurfaceOffset(haveOffset?.OffsetOverride, hostOffset))
            {
                overrides.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    SetSurfaceOffsetOverride = new SetSurfaceOffsetOverride
                    { Id = Wire.Id(u), OffsetOverride = hostOffset } });
                if (haveOffset is not null) o.Updated++;
            }
            // The mesh override follows the same pattern as the offset override.
            var meshWire = Wire.Mesh(s.MeshSizeM, s.MeshMethod);
            if (!Wire.SameMesh(haveOffset?.MeshOverride, meshWire))
            {
                overrides.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    SetSurfaceMeshOverride = new SetSurfaceMeshOverride
                    { Id = Wire.Id(u), MeshOverride = meshWire } });
                if (haveOffset is not null) o.Updated++;
            }
            var stability = Wire.Stability(s.Stability);
            var slsSpanMode = Wire.SpanMode(s.SpanMode);
            var slsSpans = Wire.Span(s.Span);
            var slsSpansAngle = s.SpanAngleRad;
            // The stiffness is taken out of ksByRef so the leftover loop only sees foundations
            // under other surfaces. Without one, an id-keyed surface the model holds keeps its
            // stiffness and any other surface gets 0.
            var ks = ksByRef.Remove(u, out var set) ? set
                : EntityKey.IsId(s.Key) && haveOffset is not null ? haveOffset.ElasticFoundationKS : 0;
            // A new surface is added whole, with corners, openings and outline style, and then
            // skips the update checks.
            if (!mirror.Surfaces.TryGetValue(u, out var cs))
            {
                var addS = new AddSurfaceMember { Id = Wire.Id(u),
                    Type = stype, ElasticFoundationKS = ks,
                    StabilityMember = stability,
                    SlsSpanMode = slsSpanMode, SpanMode = slsSpans,
                    SpanAngle = slsSpansAngle };
                if (sec.Length > 0) addS.Section = Wire.Id(sec);
                addS.Vertices.AddRange(nodes.Select(n => new NodeRef { Existing = Wire.Id(n) }));
                addS.Openings.AddRange(openingsWire);
                var edge = Wire.Style(null, s.Ellipse);
                if (edge is not null) addS.OutlineStyle = edge;
                surfaceCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddSurfaceMember = addS });
                o.Added++;
                continue;
            }
            // A style comes back only when the held outline has to change for the ellipse flag,
            // and it is then sent on its own.
            var vs = Wire.Style(cs.OutlineStyle, s.Ellipse);
            if (vs is not null)
            {
                surfaceCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    SetSurfaceOutline = new SetSurfaceOutline {
                    Id = Wire.Id(u), OutlineStyle = vs } });
                o.Updated++;
            }
            var curIds = cs.Vertices.Select(v => Keys.Hex(v.Value)).ToList();
            // Spans, stability and stiffness are compared as a group; the angle within 1e-12 rad.
            var fieldsOk = SameKs(cs.ElasticFoundationKS, ks)
                && cs.StabilityMember == stability
                && cs.SlsSpanMode == slsSpanMode && cs.SpanMode == slsSpans
                && Math.Abs(cs.SpanAngle - slsSpansAngle) <= 1e-12;
            var secOk = sec.Length == 0 || Keys.Hex(cs.Section?.Value ?? ByteString.Empty) == sec;
            // As with members, a corner on a new place, a changed corner order, section, type or
            // field sends the full update.
            if (nodes.Any(IsOurNode) || !curIds.SequenceEqual(nodes) || !secOk || cs.Type != stype || !fieldsOk)
            {
                var u2 = new UpdateSurfaceMember { Id = Wire.Id(u),
                    Type = stype, ElasticFoundationKS = ks,
                    StabilityMember = stability,
                    SlsSpanMode = slsSpanMode, SpanMode = slsSpans,
                    SpanAngle = slsSpansAngle };
                if (sec.Length > 0) u2.Section = Wire.Id(sec);
                u2.Vertices.AddRange(nodes.Select(Wire.Id));
                surfaceCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateSurfaceMember = u2 });
                o.Updated++;
            }
            // Openings go in a separate command, so an opening change alone does not resend the
            // surface.
            if (!Wire.SameOpenings(cs.Openings, openingsWire))
            {
                var u3 = new SetSurfaceOpenings { Id = Wire.Id(u) };
                u3.Openings.AddRange(openingsWire);
                surfaceCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), SetSurfaceOpenings = u3 });
                o.Updated++;
            }
        }
        // Foundations left over here are under surfaces this step does not write, such as
        // app-generated or host surfaces.
        foreach (var (u, ks) in ksByRef)
        {
            if (!mirror.Surfaces.TryGetValue(u, out var cs))
            {
                o.Warnings.Add("An elastic foundation is on a surface member the model does not hold; left out.");
                continue;
            }
            if (!SameKs(cs.ElasticFoundationKS, ks))
            {
                // This update carries only the id and stiffness.
                surfaceCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    UpdateSurfaceMember = new UpdateSurfaceMember { Id = Wire.Id(u), ElasticFoundationKS = ks } });
                o.Updated++;
            }
        }
        // Our surfaces not written this push are removed only if the last push marked them, as
        // with members.
        foreach (var (u, _) in mirror.Surfaces)
            if (!produced.Contains(u) && Keys.IsOurs(u))
            {
                if (cache.LastEntities.ContainsKey(u))
                {
                    surfaceRemovals.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                        RemoveSurfaceMember = new RemoveSurfaceMember { Id = Wire.Id(u) } });
                    o.Removed++;
                }
                else o.Unclaimed.Add(("surface", u));
            }
        DiffClock.Mark("surfaces");

        // --- grid series and gridlines ---
        var grid = new List<Command>();           // grid series and gridlines
        var hostCmds = new List<Command>();       // void cutters, masses and framings
        var hostRemovals = new List<Command>();   // masses, framings and void cutters gone
        var gridRemovals = new List<Command>();   // gridlines and grid series gone
        // Each series is checked first. A series that fails is never produced, which also drops
        // every gridline in it.
        foreach (var (k, series) in gridSeries)
        {
            var serId = Keys.Key(ns, k);
            var name = series.Name ?? k;
            // For example, MinX 10 with MaxX 5 fails, as does a NaN bound or an infinite rotation.
            // A missing bound passes.
            var invalid = new[] { series.MinX, series.MaxX, series.MinY, series.MaxY }
                    .Any(b => b is { } value && !double.IsFinite(value))
                || !double.IsFinite(series.RotationDeg)
                || series.MinX is { } inverted && series.MaxX is { } bounded && inverted > bounded
                || series.MinY is { } inverted2 && series.MaxY is { } bounded2 && inverted2 > bounded2;
            if (invalid)
            {
                o.Warnings.Add($"Grid series \"{name}\": its rotation or bounds are not finite, or a bound's minimum is above its maximum; left out.");
                continue;
            }
            // The mark is made only after validation, so an invalid series the model holds from an
            // earlier push is removed by RemoveGone.
            produced.Add(serId); next.LastEntities[serId] = k;   // its mark, so it can go
            // A series is either radial or plan; a plan series can frame x and y lines.
            var kind = series.Radial ? GridSeriesKind.Radial : GridSeriesKind.Plan;
            var seriesName = series.Name ?? "";
            if (!mirror.GridSeries.TryGetValue(serId, out var cur))
            {
                var add = new AddGridSeries { Id = Wire.Id(serId), Name = seriesName, Kind = kind,
                    AnchorX = series.Anchor.X, AnchorY = series.Anchor.Y,
                    RotationDeg = series.RotationDeg,
                    GridModuleMmX = series.ModuleXMm, GridSubdivisionsX = series.SubdivisionsX,
                    GridModuleMmY = series.ModuleYMm, GridSubdivisionsY = series.SubdivisionsY };
                if (series.MinX is { } addBMinX) add.BoundMinX = addBMinX;
                if (series.MaxX is { } addBMaxX) add.BoundMaxX = addBMaxX;
                if (series.MinY is { } addBMinY) add.BoundMinY = addBMinY;
                if (series.MaxY is { } addBMaxY) add.BoundMaxY = addBMaxY;
                grid.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddGridSeries = add });
                o.Added++;
                continue;
            }
            // The name is compared only when the definition gives one. The remaining fields must
            // all match for the series to be skipped.
            if (series.Name is null || cur.Name == seriesName)
                if (cur.Kind == kind
                && Close(cur.AnchorX, series.Anchor.X)
                && Close(cur.AnchorY, series.Anchor.Y)
                && Close(cur.RotationDeg, series.RotationDeg)
                && SameBound(cur.HasBoundMinX, cur.BoundMinX, series.MinX)
                && SameBound(cur.HasBoundMaxX, cur.BoundMaxX, series.MaxX)
                && SameBound(cur.HasBoundMinY, cur.BoundMinY, series.MinY)
                && SameBound(cur.HasBoundMaxY, cur.BoundMaxY, series.MaxY)
                && cur.GridModuleMmX == series.ModuleXMm
                && cur.GridSubdivisionsX == series.SubdivisionsX
                && cur.GridModuleMmY == series.ModuleYMm
                && cur.GridSubdivisionsY == series.SubdivisionsY)
                continue;
            // An update sends every field again, and each bound only when the definition gives it.
            var upd = new UpdateGridSeries { Id = Wire.Id(serId), Name = seriesName, Kind = kind,
                AnchorX = series.Anchor.X, AnchorY = series.Anchor.Y,
                RotationDeg = series.RotationDeg,
                GridModuleMmX = series.ModuleXMm, GridSubdivisionsX = series.SubdivisionsX,
                GridModuleMmY = series.ModuleYMm, GridSubdivisionsY = series.SubdivisionsY };
            if (series.MinX is { } updBMinX) upd.BoundMinX = updBMinX;
            if (series.MaxX is { } updBMaxX) upd.BoundMaxX = updBMaxX;
            if (series.MinY is { } updBMinY) upd.BoundMinY = updBMinY;
            if (series.MaxY is { } updBMaxY) upd.BoundMaxY = updBMaxY;
            grid.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateGridSeries = upd });
            o.Updated++;
        }
        // The plan series frames, ours and the host's.
        var planLines = new List<(string, bool, double, string)>();
        // Frames by series id, for Crossing to turn a point into series-local x and y. Ours come
        // from the specs, the host's from the model.
        var seriesFrames = new Dictionary<string, GridSeriesSpec>();
        foreach (var (k, series) in gridSeries)
            if (produced.Contains(Keys.Key(ns, k)) && !series.Radial)
                seriesFrames[Keys.Key(ns, k)] = series;
        // Only while blank is set: the seed grid's lines and series that this push did not produce.
        Func<string, bool> unownedSeries = u => blank && Keys.IsSeedGrid(u) && !produced.Contains(u);
        // A host plan series is rebuilt as a spec carrying only its name, anchor and rotation.
        foreach (var (u, cur) in mirror.GridSeries)
            if (!Keys.IsOurs(u) && cur.Kind == GridSeriesKind.Plan
                && !unownedSeries(u))
                seriesFrames[u] = new GridSeriesSpec(u) { Name = cur.Name,
                    Anchor = new Vec3d(cur.AnchorX, cur.AnchorY, 0),
                    RotationDeg = cur.RotationDeg };

        foreach (var (k, lineSpec) in gridlines)
        {
            var lineId = Keys.Key(ns, k);
            var name = lineSpec.Label ?? k;
            // The empty string stands for the world grid, both here and in the plan line list.
            var series = lineSpec.Series is not null ? Keys.Key(ns, lineSpec.Series.Key) : "";
            // A level belongs to no series; one under another series is
            // moved to the world grid rather than left out.
            if (lineSpec.Axis == GridAxisKind.Level && series.Length > 0)
            {
                // The level is kept in the world grid rather than dropped.
                o.Warnings.Add($"Gridline \"{name}\": a level belongs to no grid series; it is set in the world grid.");
                series = "";
            }
            var radial = lineSpec.Axis is GridAxisKind.Radius or GridAxisKind.Angle;
            // Levels skip the check. A line with no series counts as non-radial, so a radius or
            // angle line there is left out while an x or y line is accepted.
            if (lineSpec.Axis != GridAxisKind.Level && radial != (lineSpec.Series?.Radial ?? false))
            {
                o.Warnings.Add((radial
                    ? $"Gridline \"{name}\": a radius or angle line needs a radial grid series"
                    : $"Gridline \"{name}\": an x or y line needs the world grid or a plan grid series") + "; left out.");
                continue;
            }
            // A series left out as invalid takes its lines with it.
            if (series.Length > 0 && !produced.Contains(series))
            {
                o.Warnings.Add($"Gridline \"{name}\" is in a grid series that was left out; left out.");
                continue;
            }
            double p;
            // The position comes from AppPosition, and a missing or non-finite value leaves the
            // line out.
            if (lineSpec.AppPosition is not { } placed || !double.IsFinite(placed))
            {
                o.Warnings.Add($"Gridline \"{name}\": its {(lineSpec.Axis == GridAxisKind.Angle ? "angle" : "position")} is not a number; left out.");
                continue;
            }
            p = placed;
            produced.Add(lineId); next.LastEntities[lineId] = k;   // its mark, so it can go
            var a = Wire.GridAxisOf(lineSpec.Axis);
            var label = lineSpec.Label ?? "";
            // Plan lines are recorded with their id, whether they are x lines, their position and
            // series, for Crossing.
            if (a is GridAxis.X or GridAxis.Y)
                planLines.Add((lineId, a == GridAxis.X, p, series));
            if (!mirror.Gridlines.TryGetValue(lineId, out var cur))
            {
                var add = new AddGridline { Id = Wire.Id(lineId), Axis = a, Position = p, Label = label };
                if (series.Length > 0) add.Series = Wire.Id(series);
                grid.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddGridline = add });
                o.Added++;
                continue;
            }
            // The label is compared only when the definition gives one; the series id must match
            // exactly, empty meaning world grid.
            if (cur.Axis == a && Close(cur.Position, p)
                && (lineSpec.Label is null || cur.Label == label)
                && Keys.Hex(cur.Series?.Value ?? ByteString.Empty) == series)
                continue;
            var upd = new UpdateGridline { Id = Wire.Id(lineId), Axis = a, Position = p, Label = label };
            if (series.Length > 0) upd.Series = Wire.Id(series);
            grid.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateGridline = upd });
            o.Updated++;
        }

        // The host's own plan lines join them.
        foreach (var (u, cur) in mirror.Gridlines)
            if (!Keys.IsOurs(u) && !unownedSeries(u)
                && cur.Axis is GridAxis.X or GridAxis.Y)
                planLines.Add((u, cur.Axis == GridAxis.X, cur.Position,
                    Keys.Hex(cur.Series?.Value ?? ByteString.Empty)));

        // The levels, ours and the host's, by height.
        var levelPositions = new List<(string, double)>();
        // Level heights use PositionM, not AppPosition, and only levels this push produced count.
        foreach (var (k, line) in gridlines)
            if (line.Axis == GridAxisKind.Level && produced.Contains(Keys.Key(ns, k))
                && line.PositionM is { } level)
                levelPositions.Add((Keys.Key(ns, k), level));
        // The host's levels join ours, unless they are unowned seed grid lines that are about to
        // be removed.
        foreach (var (u, line) in mirror.Gridlines)
            if (!Keys.IsOurs(u) && !unownedSeries(u) && line.Axis == GridAxis.Z)
                levelPositions.Add((u, line.Position));

        // With blank set, seed grid lines and series this push did not produce are removed
        // outright, whether marked or not.
        var removals = mirror.Gridlines.Keys.Where(unownedSeries)
            .Select(u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveGridline = new RemoveGridline { Id = Wire.Id(u) } })
            .Concat(mirror.GridSeries.Keys.Where(unownedSeries)
            .Select(u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveGridSeries = new RemoveGridSeries { Id = Wire.Id(u) } }))
            .ToList();
        o.Removed += removals.Count;

        // Void cutters: a solid, or a mesh cut into prisms at the levels.
        foreach (var void_ in def.VoidCutters)
        {
            // The name falls back to the key for warnings.
            var name = void_.Name ?? void_.Key;
            if (!void_.HasSolid)
            {
                o.Warnings.Add($"Void cutter \"{name}\" has no solid; left out.");
                continue;
            }
            // Each riser becomes one void cutter in the model; the first keeps the cutter's key.
            var risers = new List<(string Key, Prism Solid)>();
            if (void_.Solid is { } solid)
                risers.Add((void_.Key, solid));
            else
            {
                var note = new List<string>();
                // The mesh is cut at every level height, ours and the host's. The notes explain
                // any part that could not be cut.
                var cut = SolidCuts.Prisms(void_.Mesh, levelPositions.Select(l => l.Item2).ToList(), tol, note);
                foreach (var left in note) o.Warnings.Add($"Void cutter \"{name}\": {left}.");
                if (cut.Count == 0)
                {
                    // When notes were issued they already say why, so no second warning is added.
                    if (note.Count > 0) continue;
                    o.Warnings.Add($"Void cutter \"{name}\": the solid has no section at the levels; left out.");
                    continue;
                }
                // The lowest base among all pieces; only pieces above it are shifted.
                var bottom = cut.Min(p => p.Base[0].Z);
                for (var c = 0; c < cut.Count; c++)
                {
                    var piece = cut[c];
                    // Pieces above the bottom are lowered by tol, and their extrusion Z is
                    // shortened by tol as well. With tol 0.001, a base at Z 3.0 with extrusion Z
                    // 3.0 becomes 2.999 and 2.999, so its top sits at 5.998.
                    if (piece.Base[0].Z > bottom + tol)
                    {
                        piece = piece with { Base = piece.Base.Select(v => v with { Z = v.Z - tol }).ToList(),
                            Extrusion = piece.Extrusion with { Z = piece.Extrusion.Z - tol } };
                    }
                    // Later pieces are keyed "#riser1", "#riser2" and so on under the cutter's
                    // key, so each keeps a stable id across pushes.
                    risers.Add((c == 0 ? void_.Key : $"{void_.Key}#riser{c}", piece));
                }
            }
            var voidNote = void_.Name ?? "";
            foreach (var (vKey, vSolid) in risers)
            {
                var rid = Keys.Key(ns, vKey);
                // A failing piece is dropped on its own; the other pieces go ahead.
                var why = Prisms.Problem(vSolid, tol);                 // the same test the host makes
                if (why is not null) { o.Warnings.Add($"Void cutter \"{name}\": {why}; left out."); continue; }
                // produced doubles as the duplicate check, so a second cutter or riser with the
                // same id is dropped.
                if (!produced.Add(rid))
                {
                    o.Warnings.Add($"Duplicate void cutter key \"{void_.Key}\"; left out.");
                    continue;
                }
                next.LastEntities[rid] = vKey;
                // Base and extrusion are converted to integer millimetres, the form SamePolygon
                // and SameIntVec compare.
                var polygon = vSolid.Base.Select(Wire.Mm).ToList();
                var posts = Wire.Mm(vSolid.Extrusion);
                if (!mirror.Risers.TryGetValue(rid, out var currentPost))
                {
                    var add = new AddRiser { Id = Wire.Id(rid), Extrusion = posts, Name = voidNote };
                    add.Base.AddRange(polygon);
                    if (Wire.Style(null, vSolid.Ellipse) is { } style) add.OutlineStyle = style;
                    hostCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddRiser = add });
                    o.Added++;
                    continue;
                }
                // A returned style means the held outline must change for the ellipse flag, and
                // that alone forces an update.
                var styleChanged = Wire.Style(currentPost.OutlineStyle, vSolid.Ellipse) is not null;
                if (!Wire.SamePolygon(currentPost.Base, polygon) || !Wire.SameIntVec(currentPost.Extrusion, posts)
                    || currentPost.Name != voidNote || styleChanged)
                {
                    var upd = new UpdateRiser { Id = Wire.Id(rid), Extrusion = posts, Name = voidNote };
                    if (Wire.Style(currentPost.OutlineStyle, vSolid.Ellipse) is { } style) upd.OutlineStyle = style;
                    upd.Base.AddRange(polygon);
                    hostCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateRiser = upd });
                    o.Updated++;
                }
            }
        }

        // Masses: their prisms, and the floor structure they carry.
        foreach (var mass in def.Masses)
        {
            var massId = Keys.Key(ns, mass.Key);
            var name = mass.Details.Name ?? mass.Key;
            // produced also catches a mass whose id another family already took this push.
            if (produced.Contains(massId))
            {
                o.Warnings.Add($"Duplicate mass key \"{mass.Key}\"; left out.");
                continue;
            }
            if (mass.SolidCount == 0)
            {
                o.Warnings.Add($"Mass \"{name}\" has no solid; left out.");
                continue;
            }
            // Authored prisms are used as they are unless the mass also has solids to cut.
            var prisms = mass.Prisms;
            var solids = mass.Solids;
            if (solids is not null && solids.Count > 0)
            {
                // The solids are cut at every level but the excluded ones.
                var excluded = new HashSet<string>(mass.Details.ExcludedLevels.Select(l => Keys.Key(ns, l.Key)), StringComparer.Ordinal);
                // Excluded levels are taken out by namespaced key before the cut.
                var levels = levelPositions.Where(l => !excluded.Contains(l.Item1)).Select(l => l.Item2).ToList();
                // Authored prisms come first, followed by the prisms cut from each solid in order.
                var cut = new List<Prism>(mass.Prisms);
                var noted = false;
                foreach (var solid in solids)
                {
                    var note = new List<string>();
                    cut.AddRange(SolidCuts.Prisms(solid, levels, tol, note));
                    foreach (var left in note) o.Warnings.Add($"Mass \"{name}\": {left}.");
                    noted |= note.Count > 0;
                }
                if (cut.Count == 0)
                {
                    // Notes already explain the empty result, so no extra warning is added.
                    if (noted) continue;
                    o.Warnings.Add($"Mass \"{name}\": the solid has no section at the levels; left out.");
                    continue;
                }
                prisms = cut;
            }
            // The first failing prism drops the whole mass, unlike void cutters, which drop one
            // piece.
            var problem = prisms.Select(p => Prisms.Problem(p, tol)).FirstOrDefault(p => p is not null);
            if (problem is not null)
            {
                o.Warnings.Add($"Mass \"{name}\": {problem}; left out.");
                continue;
            }
            // A framing rule is needed only for a mass that is not a void cutter and has a
            // secondary section.
            if (!mass.VoidCutter && mass.SecondarySection is not null && RuleProblem(mass.Framing) is { } needs)
            {
                o.Warnings.Add($"Mass \"{name}\": its framing needs {needs}; left out.");
                continue;
            }
            // held is null when the model lacks the mass, which picks add or update below.
            mirror.Masses.TryGetValue(massId, out var held);
            produced.Add(massId); next.LastEntities[massId] = mass.Key;   // its mark, so it can go
            // The add body is built even for an update; Restate turns it into the update command.
            var body = new AddMass { Id = Wire.Id(massId), Name = mass.Details.Name ?? "",
                BaseSupports = mass.Details.BaseSupports, VoidCutter = mass.VoidCutter,
                ColumnReleasesA = Wire.Releases(mass.Details.ColumnReleases.A),
                ColumnReleasesB = Wire.Releases(mass.Details.ColumnReleases.B),
                BeamReleasesA = Wire.Releases(mass.Details.BeamReleases.A),
                BeamReleasesB = Wire.Releases(mass.Details.BeamReleases.B),
                FramingReleasesA = Wire.Releases(mass.Framing.Releases.A),
                FramingReleasesB = Wire.Releases(mass.Framing.Releases.B) };
            if (mass.SlabSection is not null) body.SlabSection = Wire.Id(Keys.Key(ns, mass.SlabSection.Key));
            if (mass.ColumnSection is not null) body.ColumnSection = Wire.Id(Keys.Key(ns, mass.ColumnSection.Key));
            for (var i = 0; i < prisms.Count; i++)
            {
                var ids = mass.PrismIds;
                // Stored prism ids are used only when there is one for each prism; otherwise ids
                // are derived from the key, so mass "m1" gets "m1#prism0", "m1#prism1" and so on.
                var prism = Prisms.ToWire(prisms[i], ids is not null && ids.Count == prisms.Count
                    ? Keys.FromHex(ids[i]) : Keys.Derive(ns, $"{mass.Key}#prism{i}"));
                // The held prism with the same id supplies the outline the ellipse flag is
                // compared with.
                var style = Wire.Style(held?.Prisms.FirstOrDefault(p => Wire.SameUuid(p.Id, prism.Id))?.OutlineStyle, prisms[i].Ellipse);
                if (style is not null) prism.OutlineStyle = style;
                body.Prisms.Add(prism);
            }
            if (!mass.VoidCutter)
            {
                if (mass.BeamSection is not null)
                {
                    body.PrimaryBeams = true;
                    body.BeamSection = Wire.Id(Keys.Key(ns, mass.BeamSection.Key));
                }
                if (mass.SecondarySection is not null)
                {
                    // A set count means a count rule; otherwise the beams follow a maximum
                    // spacing.
                    var byCount = mass.Framing.Count.HasValue;
                    body.FramingSection = Wire.Id(Keys.Key(ns, mass.SecondarySection.Key));
                    body.FramingRule = byCount ? FramingRule.Count : FramingRule.MaxSpacing;
                    // With no count, 0 is sent.
                    body.FramingCount = (uint)mass.Framing.Count.GetValueOrDefault();
                    // Spacing goes in millimetres: 0.6 m becomes 600, and a count rule sends 0.
                    body.FramingMaxSpacing = byCount ? 0 : mass.Framing.MaxSpacingM * 1000;
                    body.FramingSpanFlipped = mass.Framing.Flip;
                }
                foreach (var level in mass.Details.ExcludedLevels)
                {
                    // Non-level lines in the excluded list are warned about but not sent.
                    if (level.Axis != GridAxisKind.Level)
                        o.Warnings.Add($"Mass \"{name}\": an excluded level must be a level; {level} is not; left out.");
                    else
                        body.ExcludedLevels.Add(Wire.Id(Keys.Key(ns, level.Key)));
                }
                foreach (var point in mass.Details.ExcludedIntersections)
                {
                    // An intersection is sent only when one series has both an x line and a y line
                    // within tol of the point.
                    if (Crossing(point) is (var gridX, var gridY))
                        body.ExcludedIntersections.Add(new GridIntersection { GridX = Wire.Id(gridX), GridY = Wire.Id(gridY) });
                    else
                        o.Warnings.Add($"Mass \"{name}\": no x line and y line of one grid cross at {point}: that excluded intersection is left out.");
                }
                foreach (var series in mass.Details.UnsupportedGrids)
                    body.UnsupportedGrids.Add(series is null ? Wire.Id(new byte[16]) : Wire.Id(Keys.Key(ns, series.Key)));
            }
            // A new mass is added; a held one is updated only when MassDiffers finds a change.
            if (held is null)
            {
                hostCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddMass = body });
                o.Added++;
            }
            else if (MassDiffers(held, body))
            {
                hostCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateMass = Restate(body) });
                o.Updated++;
            }
        }

        // Framings: four corners, a section and a rule for the beams.
        foreach (var (u, f) in framingRefs)
        {
            // Corner ids follow c0 to c3, in the order the corners were given.
            var corners = Enumerable.Range(0, 4).Select(i => refNode[$"{u}:c{i}"]).ToList();
            produced.Add(u); next.LastEntities[u] = f.Key;   // its mark, so it can go
            var sec = framingSec[u];
            var byCount = f.Details.Count.HasValue;
            var rule = byCount ? FramingRule.Count : FramingRule.MaxSpacing;
            // With no count, 0 is sent. With MaxSpacing, 0.6 m is sent as 600 mm.
            var count = (uint)f.Details.Count.GetValueOrDefault();
            var spacing = byCount ? 0 : f.Details.MaxSpacingM * 1000;
            var type = Wire.MemberType(f.Details.Type);
            if (!mirror.Framings.TryGetValue(u, out var held))
            {
                var add = new AddFraming { Id = Wire.Id(u), Rule = rule, Count = count, MaxSpacing = spacing,
                    SpanFlipped = f.Details.Flip, IncludeEdges = f.Details.EdgeBeams, MemberType = type };
                if (sec.Length > 0) add.Section = Wire.Id(sec);
                add.Corners.AddRange(corners.Select(Wire.Id));
                hostCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddFraming = add });
                o.Added++;
                continue;
            }
            // A count rule compares counts exactly; a spacing rule allows 1e-3 mm.
            var ruleOk = byCount ? held.Count == count : Math.Abs(held.MaxSpacing - spacing) <= 1e-3;
            var secOk = sec.Length == 0 || Keys.Hex(held.Section?.Value ?? ByteString.Empty) == sec;
            // A framing is skipped only when no corner is a new place and every compared field
            // matches; otherwise everything is resent.
            if (!corners.Any(IsOurNode)
                && held.Corners.Select(c => Keys.Hex(c.Value)).SequenceEqual(corners) && held.Rule == rule
                && ruleOk && held.SpanFlipped == f.Details.Flip && held.IncludeEdges == f.Details.EdgeBeams
                && secOk && held.MemberType == type)
                continue;
            var upd = new UpdateFraming { Id = Wire.Id(u), Rule = rule, Count = count, MaxSpacing = spacing,
                SpanFlipped = f.Details.Flip, IncludeEdges = f.Details.EdgeBeams, MemberType = type };
            if (sec.Length > 0) upd.Section = Wire.Id(sec);
            upd.Corners.AddRange(corners.Select(Wire.Id));
            hostCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateFraming = upd });
            o.Updated++;
        }
        // Block rows reuse the key function and the member, surface and framing id lookups. Their
        // row commands join the batch after host commands, and their definition removals near the
        // end.
        var blocks = BlockRows.Diff(def.Blocks, mirror, cache, next, o, k => Keys.Key(ns, k), MemberRowIds, SurfaceId, FramingId);
        // RemoveGone treats masses, framings, void cutters, gridlines and series alike: unproduced
        // ids of ours go only if the last push marked them.
        RemoveGone(mirror.Masses, "mass",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveMass = new RemoveMass { Id = Wire.Id(u) } }, hostRemovals);
        RemoveGone(mirror.Framings, "framing",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveFraming = new RemoveFraming { Id = Wire.Id(u) } }, hostRemovals);
        RemoveGone(mirror.Risers, "voidcutter",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveRiser = new RemoveRiser { Id = Wire.Id(u) } }, hostRemovals);
        RemoveGone(mirror.Gridlines, "gridline",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveGridline = new RemoveGridline { Id = Wire.Id(u) } }, gridRemovals);
        RemoveGone(mirror.GridSeries, "gridseries",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveGridSeries = new RemoveGridSeries { Id = Wire.Id(u) } }, gridRemovals);
        DiffClock.Mark("modelling");

        // --- supports ---
        var supportCmds = new List<Command>();    // node and edge supports
        foreach (var (k, sp) in supportByKey)
        {
            // Each support's point was placed as an endpoint, so the lookup always finds a node or
            // place id.
            var node = refNode[k + ":p"];
            produced.Add(k); next.LastEntities[k] = sp.Key;   // its mark, so it can go
            mirror.Supports.TryGetValue(k, out var held);
            // A custom fixity without a restraint is dropped and its mark undone, so a held
            // support of ours that was marked is removed below.
            if (sp.Fixity == SupportFixity.Custom && sp.Restraint is null)
            {
                o.Warnings.Add($"Support \"{sp.Key}\": a custom fixity with no Restraint/release; left out.");
                produced.Remove(k); next.LastEntities.Remove(k);
                continue;
            }
            // Constraints returns whether the held constraints already match, and the constraints
            // to send. Null constraints make RecordConstraints add a preset for the fixity to the
            // rules.
            var (same, constraints) = Constraints(held?.Constraints, sp.Fixity, sp.Restraint);
            var plane = Wire.Plane(sp.Plane);
            if (held is null)
            {
                var add = new AddNodeSupport { Id = Wire.Id(k), Node = Wire.Id(node), Constraints = constraints };
                if (plane is not null) add.LocalPlane = plane;
                supportCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddNodeSupport = add });
                RecordConstraints(k, constraints, sp.Fixity);
                o.Added++;
            }
            else if (Keys.Hex(held.Node.Value) != node || !same || !Wire.SamePlane(held.LocalPlane, plane))
            {
                var upd = new UpdateNodeSupport { Id = Wire.Id(k), Node = Wire.Id(node), Constraints = constraints };
                if (plane is not null) upd.LocalPlane = plane;
                supportCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateNodeSupport = upd });
                RecordConstraints(k, constraints, sp.Fixity);
                o.Updated++;
            }
        }
        foreach (var (u, _) in mirror.Supports)
            if (!produced.Contains(u) && Keys.IsOurs(u))
            {
                if (cache.LastEntities.ContainsKey(u))
                {
                    supportRemovals.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                        RemoveNodeSupport = new RemoveNodeSupport { Id = Wire.Id(u) } });
                    o.Removed++;
                }
                else o.Unclaimed.Add(("support", u));
            }
        // Edge supports go on surfaces this step writes or that the model holds.
        foreach (var es in def.EdgeSupports)
        {
            var edgeId = Keys.Key(ns, es.Key);
            // Surface returns the surface id and its corner count. An app id is looked up in the
            // model; a key is looked up among this step's surfaces, then, if it is an id, in the
            // model.
            if (Surface(es.Surface) is not (var surfaceRef, var cornerCount))
            {
                o.Warnings.Add($"Edge support \"{es.Key}\" is on a surface the definition does not carry; left out.");
                continue;
            }
            // produced is marked before the edge check and cleared when the edge is out of range.
            if (!produced.Add(edgeId))
            {
                o.Warnings.Add($"Duplicate edge support key \"{es.Key}\"; left out.");
                continue;
            }
            // Edges are numbered like corners: a four-cornered surface has edges 0 to 3.
            if (es.EdgeIndex < 0 || es.EdgeIndex >= cornerCount)
            {
                o.Warnings.Add($"Edge support \"{es.Key}\": edge {es.EdgeIndex} does not exist on a surface with {cornerCount} corners; left out.");
                produced.Remove(edgeId);
                continue;
            }
            next.LastEntities[edgeId] = es.Key;   // its mark, so it can go
            var edge = (uint)es.EdgeIndex;
            mirror.EdgeSupports.TryGetValue(edgeId, out var held);
            var (same, constraints) = Constraints(held?.Constraints, es.Fixity, es.Restraint);
            if (held is null)
            {
                supportCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    AddSurfaceEdgeSupport = new AddSurfaceEdgeSupport { Id = Wire.Id(edgeId),
                        Surface = Wire.Id(surfaceRef), EdgeIndex = edge, Constraints = constraints } });
                RecordConstraints(edgeId, constraints, es.Fixity);
                o.Added++;
            }
            else if (Keys.Hex(held.Surface.Value) != surfaceRef || held.EdgeIndex != edge || !same)
            {
                supportCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    UpdateSurfaceEdgeSupport = new UpdateSurfaceEdgeSupport { Id = Wire.Id(edgeId),
                        Surface = Wire.Id(surfaceRef), EdgeIndex = edge, Constraints = constraints } });
                RecordConstraints(edgeId, constraints, es.Fixity);
                o.Updated++;
            }
        }
        foreach (var (u, _) in mirror.EdgeSupports)
            if (!produced.Contains(u) && Keys.IsOurs(u))
            {
                if (cache.LastEntities.ContainsKey(u))
                {
                    supportRemovals.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                        RemoveSurfaceEdgeSupport = new RemoveSurfaceEdgeSupport { Id = Wire.Id(u) } });
                    o.Removed++;
                }
                else o.Unclaimed.Add(("edgesupport", u));
            }
        DiffClock.Mark("supports");

        // --- loads: moved only on a real change, so a settled push adds
        //     nothing ---
        var loadCmds = new List<Command>();
        // Records which table each produced load id belongs to, so PruneLoads can tell a load
        // moved to another family from one still in place.
        var producedIn = new Dictionary<string, LoadFamily>(StringComparer.Ordinal);

        foreach (var (k, pl) in pointLoadByKey)
        {
            var loadId = k;
            // The node is where the load's first point was placed.
            var nodeRef = refNode[k + ":p"];
            produced.Add(loadId);
            producedIn[loadId] = LoadFamily.Node;
            next.LastEntities[loadId] = pl.Key;   // its mark, so it can go
            var caseId = Keys.Key(ns, pl.Case.Key);
            var f = Wire.V(pl.Force);
            // The moment is multiplied by 1000 before it is sent or compared.
            var m = Wire.V(pl.Moment * 1000);
            // The first point's node leads, followed by each extra point's node that is not
            // already listed.
            var nodes = LoadNodes(loadId, nodeRef, pl.More);
            if (!mirror.NodeLoads.TryGetValue(loadId, out var kept))
            {
                var add = new AddNodeLoad { Id = Wire.Id(loadId),
                    Force = f, Moment = m, LoadCase = Wire.Id(caseId) };
                add.Nodes.AddRange(nodes);
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddNodeLoad = add });
                o.Added++;
                continue;
            }
            // A single-point load the app has spread over more nodes, still
            // starting on this one, keeps the app's nodes.
            if (pl.More is null && EntityKey.IsId(pl.Key) && kept.Nodes.Count > 1 && Keys.Hex(kept.Nodes[0].Value) == nodeRef)
                nodes = kept.Nodes.ToList();
            // Nodes must match exactly and in order; force within 1e-9, moment within 1e-6.
            if (!kept.Nodes.SequenceEqual(nodes)
                || !Wire.SameVec(kept.Force, f, 1e-9)
                || !SameNearby(kept.Moment, m, 1e-6)
                || Keys.Hex(kept.LoadCase.Value) != caseId)
            {
                var upd = new UpdateNodeLoad { Id = Wire.Id(loadId),
                    Force = f, Moment = m, LoadCase = Wire.Id(caseId) };
                upd.Nodes.AddRange(nodes);
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateNodeLoad = upd });
                o.Updated++;
            }
        }
        // Free point loads have no node; their position goes in millimetres.
        foreach (var (k, pl) in freePointLoadByKey)
        {
            var loadId = k;
            produced.Add(loadId);
            producedIn[loadId] = LoadFamily.FreePoint;
            next.LastEntities[loadId] = pl.Key;
            var caseId = Keys.Key(ns, pl.Case.Key);
            // Only loads with a point reached this table, so the value is present.
            var position = Wire.Mm(pl.Point!.Value);
            var f = Wire.V(pl.Force);
            var m = Wire.V(pl.Moment * 1000);
            if (!mirror.FreePointLoads.TryGetValue(loadId, out var keptPoint))
            {
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    AddFreePointLoad = new AddFreePointLoad { Id = Wire.Id(loadId),
                        Position = position, Force = f, Moment = m, LoadCase = Wire.Id(caseId) } });
                o.Added++;
            }
            else if (!Wire.SameIntVec(keptPoint.Position, position)
                || !Wire.SameVec(keptPoint.Force, f, 1e-9)
                || !SameNearby(keptPoint.Moment, m, 1e-6)
                || Keys.Hex(keptPoint.LoadCase.Value) != caseId)
            {
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    UpdateFreePointLoad = new UpdateFreePointLoad { Id = Wire.Id(loadId),
                        Position = position, Force = f, Moment = m, LoadCase = Wire.Id(caseId) } });
                o.Updated++;
            }
        }
        // produced rejects a repeated id, such as two pieces of a generated-member load.
        foreach (var (loadId, loadKey, lv, member, piece) in memberLoads)
        {
            if (!produced.Add(loadId))
                { o.Warnings.Add($"Duplicate line load key \"{lv.Key}\"; left out."); continue; }
            producedIn[loadId] = LoadFamily.Member;
            next.LastEntities[loadId] = loadKey;   // its mark, so it can go
            var caseId = Keys.Key(ns, lv.Case.Key);
            // One update command is built first; the add copies its fields, so both say the same.
            var moveLoad = new UpdateMemberLoad { Id = Wire.Id(loadId), Member = Wire.Id(member),
                IntensityStart = Wire.V(piece.Force * 1e-3), IntensityEnd = Wire.V(piece.ForceEnd * 1e-3),
                PositionRangeStart = piece.Start, PositionRangeEnd = piece.End,
                Projection = (uint)lv.Axes, LoadCase = Wire.Id(caseId),
                MomentIntensityStart = NearZero(piece.Moment), MomentIntensityEnd = NearZero(piece.MomentEnd),
                Offset = NearZero(lv.OffsetM * 1000) };
            if (!mirror.MemberLoads.TryGetValue(loadId, out var keptLoad))
            {
                var add = new AddMemberLoad { Id = moveLoad.Id, Member = moveLoad.Member,
                    IntensityStart = moveLoad.IntensityStart, IntensityEnd = moveLoad.IntensityEnd,
                    PositionRangeStart = moveLoad.PositionRangeStart, PositionRangeEnd = moveLoad.PositionRangeEnd,
                    Projection = moveLoad.Projection, LoadCase = moveLoad.LoadCase,
                    MomentIntensityStart = moveLoad.MomentIntensityStart,
                    MomentIntensityEnd = moveLoad.MomentIntensityEnd, Offset = moveLoad.Offset };
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddMemberLoad = add });
                o.Added++; continue;
            }
            // Intensities are compared within 1e-12, the position range with Close, and moments
            // and offset within their own bounds.
            if (Keys.Hex(keptLoad.Member.Value) != member
                || !Wire.SameVec(keptLoad.IntensityStart, moveLoad.IntensityStart, 1e-12)
                || !SameNearby(keptLoad.IntensityEnd, moveLoad.IntensityEnd, 1e-12)
                || !Close(keptLoad.PositionRangeStart, moveLoad.PositionRangeStart)
                || !Close(keptLoad.PositionRangeEnd, moveLoad.PositionRangeEnd)
                || keptLoad.Projection != moveLoad.Projection
                || Keys.Hex(keptLoad.LoadCase.Value) != caseId
                || !SameNearby(keptLoad.MomentIntensityStart, moveLoad.MomentIntensityStart, 1e-9)
                || !SameNearby(keptLoad.MomentIntensityEnd, moveLoad.MomentIntensityEnd, 1e-9)
                || !SameNearby(keptLoad.Offset, moveLoad.Offset, 1e-6))
            {
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateMemberLoad = moveLoad });
                o.Updated++;
            }
        }
        // The position is the one local to the piece found earlier.
        foreach (var (loadId, lv, member, local) in memberPointLoads)
        {
            if (!produced.Add(loadId))
                { o.Warnings.Add($"Duplicate member point load key \"{lv.Key}\"; left out."); continue; }
            producedIn[loadId] = LoadFamily.MemberPoint;
            next.LastEntities[loadId] = lv.Key;   // its mark, so it can go
            var caseId = Keys.Key(ns, lv.Case.Key);
            var pf = Wire.V(lv.Force);
            // Moment and offset go through NearZero after they are multiplied by 1000.
            var pm = NearZero(lv.Moment * 1000);
            var poff = NearZero(lv.OffsetM * 1000);
            if (!mirror.MemberPointLoads.TryGetValue(loadId, out var kept))
            {
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    AddMemberPointLoad = new AddMemberPointLoad { Id = Wire.Id(loadId),
                        Member = Wire.Id(member), Position = local, Force = pf, Moment = pm,
                        LoadCase = Wire.Id(caseId), Offset = poff } });
                o.Added++;
            }
            else if (Keys.Hex(kept.Member.Value) != member || !Close(kept.Position, local)
                || !Wire.SameVec(kept.Force, pf, 1e-9) || !SameNearby(kept.Moment, pm, 1e-6)
                || Keys.Hex(kept.LoadCase.Value) != caseId
                || !SameNearby(kept.Offset, poff, 1e-6))
            {
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    UpdateMemberPointLoad = new UpdateMemberPointLoad { Id = Wire.Id(loadId),
                        Member = Wire.Id(member), Position = local, Force = pf, Moment = pm,
                        LoadCase = Wire.Id(caseId), Offset = poff } });
                o.Updated++;
            }
        }
        // Surface loads name a surface. A load without one is skipped silently, and an unknown
        // surface gives a warning.
        foreach (var lv in def.SurfaceLoads)
        {
            var areaId = Keys.Key(ns, lv.Key);
            if (lv.Surface is not { } srf) continue;
            if (Surface(srf) is not (var target, _))
            {
                o.Warnings.Add($"Area load \"{lv.Key}\" is on a surface member the definition does not carry; left out.");
                continue;
            }
            if (!produced.Add(areaId))
                { o.Warnings.Add($"Duplicate surface load key \"{lv.Key}\"; left out."); continue; }
            producedIn[areaId] = LoadFamily.Surface;
            next.LastEntities[areaId] = lv.Key;   // its mark, so it can go
            var caseId = Keys.Key(ns, lv.Case.Key);
            // The in-plane components and pressure are multiplied by 1e-6, so a pressure of 5000
            // is sent as 0.005.
            var values = Wire.V(lv.InPlane.X * 1e-6, lv.InPlane.Y * 1e-6, lv.Pressure * 1e-6);
            var pattern = (uint)lv.Pattern;
            // Offset goes in millimetres.
            var offsetMm = lv.OffsetM * 1000;
            if (!mirror.SurfaceLoads.TryGetValue(areaId, out var held))
            {
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    AddSurfaceLoad = new AddSurfaceLoad { Id = Wire.Id(areaId),
                        Surface = Wire.Id(target), Pattern = pattern,
                        Values = values, LoadCase = Wire.Id(caseId), Offset = offsetMm } });
                o.Added++;
            }
            else if (Keys.Hex(held.Surface.Value) != target || held.Pattern != pattern
                || !Wire.SameVec(held.Values, values, 1e-12) || Keys.Hex(held.LoadCase.Value) != caseId
                || Math.Abs(held.Offset - offsetMm) > 1e-6)
            {
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    UpdateSurfaceLoad = new UpdateSurfaceLoad { Id = Wire.Id(areaId),
                    Surface = Wire.Id(target), Pattern = pattern,
                    Values = values, LoadCase = Wire.Id(caseId), Offset = offsetMm } });
                o.Updated++;
            }
        }
        foreach (var lv in def.AreaLoads)
        {
            var areaId = Keys.Key(ns, lv.Key);
            // An area load needs a polygon of at least three corners.
            if (lv.Polygon.Count < 3)
            {
                o.Warnings.Add($"Area load \"{lv.Key}\" has fewer than three corners; left out.");
                continue;
            }
            if (!produced.Add(areaId))
                { o.Warnings.Add($"Duplicate area load key \"{lv.Key}\"; left out."); continue; }
            producedIn[areaId] = LoadFamily.Area;
            next.LastEntities[areaId] = lv.Key;   // its mark, so it can go
            var caseId = Keys.Key(ns, lv.Case.Key);
            var polygon = lv.Polygon.Select(Wire.Mm).ToList();
            var pressure = lv.Pressure * 1e-6;
            // Tributary spanning is sent as 0 and every other span mode as 1.
            var area = (uint)(lv.Span == AreaSpan.Tributary ? 0 : 1);
            var spanDirection = Wire.V(lv.SpanDirection);
            var direction = Wire.V(lv.Direction);
            if (!mirror.AreaLoads.TryGetValue(areaId, out var keptArea))
            {
                var add = new AddAreaLoad { Id = Wire.Id(areaId),
                    Direction = direction, Pressure = pressure,
                    LoadCase = Wire.Id(caseId), SpanMode = area, SpanDirection = spanDirection };
                add.Polygon.AddRange(polygon);
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddAreaLoad = add });
                o.Added++;
                continue;
            }
            if (!Wire.SamePolygon(keptArea.Polygon, polygon)
                || !Close(keptArea.Pressure, pressure)
                || Keys.Hex(keptArea.LoadCase.Value) != caseId
                || keptArea.SpanMode != area
                || !Wire.SameVec(keptArea.SpanDirection, spanDirection, 1e-9)
                || !Wire.SameVec(keptArea.Direction, direction, 1e-9))
            {
                var upd = new UpdateAreaLoad { Id = Wire.Id(areaId),
                    Direction = direction, Pressure = pressure,
                    LoadCase = Wire.Id(caseId), SpanMode = area, SpanDirection = spanDirection };
                upd.Polygon.AddRange(polygon);
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateAreaLoad = upd });
                o.Updated++;
            }
        }
        foreach (var lv in def.SurfaceLineLoads)
        {
            var lineId = Keys.Key(ns, lv.Key);
            // A surface line load needs at least two polyline points.
            if (lv.Polyline.Count < 2)
            {
                o.Warnings.Add($"Line load \"{lv.Key}\" has fewer than two points; left out.");
                continue;
            }
            if (!produced.Add(lineId))
                { o.Warnings.Add($"Duplicate line load key \"{lv.Key}\"; left out."); continue; }
            next.LastEntities[lineId] = lv.Key;   // its mark, so it can go
            var caseId = Keys.Key(ns, lv.Case.Key);
            var polyline = lv.Polyline.Select(Wire.Mm).ToList();
            var first = Wire.V(lv.Force * 1e-3);
            // Without an end force the start force is used for both ends, giving a uniform load.
            var last = Wire.V(((Vec3d?)lv.ForceEnd ?? lv.Force) * 1e-3);
            // A surface line load the model already holds under a host id
            // stays one; the rest are free line loads.
            if (!Keys.IsOurs(lineId) && mirror.SurfaceLineLoads.ContainsKey(lineId))
            {
                // Only an id the model already holds as a surface line load and that is not ours
                // stays in that table; every other one is written as a free line load.
                producedIn[lineId] = LoadFamily.SurfaceLine;
                if (!mirror.SurfaceLineLoads.TryGetValue(lineId, out var keptSurface))
                {
                    var add = new AddSurfaceLineLoad { Id = Wire.Id(lineId),
                        IntensityStart = first, IntensityEnd = last, LoadCase = Wire.Id(caseId) };
                    add.Polyline.AddRange(polyline);
                    loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddSurfaceLineLoad = add });
                    o.Added++;
                    continue;
                }
                if (!Wire.SamePolygon(keptSurface.Polyline, polyline)
                    || !Wire.SameVec(keptSurface.IntensityStart, first, 1e-12)
                    || !Wire.SameVec(keptSurface.IntensityEnd, last, 1e-12)
                    || Keys.Hex(keptSurface.LoadCase.Value) != caseId)
                {
                    var upd = new UpdateSurfaceLineLoad { Id = Wire.Id(lineId),
                        IntensityStart = first, IntensityEnd = last, LoadCase = Wire.Id(caseId) };
                    upd.Polyline.AddRange(polyline);
                    loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateSurfaceLineLoad = upd });
                    o.Updated++;
                }
                continue;
            }
            // The family recorded here is what keeps PruneLoads from removing the free copy while
            // still allowing it to remove a stale copy in another table.
            producedIn[lineId] = LoadFamily.FreeLine;
            var axes = (uint)lv.Axes;
            if (!mirror.FreeLineLoads.TryGetValue(lineId, out var kept))
            {
                var add = new AddFreeLineLoad { Id = Wire.Id(lineId),
                    IntensityStart = first, IntensityEnd = last, LoadCase = Wire.Id(caseId),
                    Projection = axes };
                add.Polyline.AddRange(polyline);
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddFreeLineLoad = add });
                o.Added++;
                continue;
            }
            if (!Wire.SamePolygon(kept.Polyline, polyline)
                || !Wire.SameVec(kept.IntensityStart, first, 1e-12)
                || !Wire.SameVec(kept.IntensityEnd, last, 1e-12)
                || Keys.Hex(kept.LoadCase.Value) != caseId
                || kept.Projection != axes)
            {
                var upd = new UpdateFreeLineLoad { Id = Wire.Id(lineId),
                    IntensityStart = first, IntensityEnd = last, LoadCase = Wire.Id(caseId),
                    Projection = axes };
                upd.Polyline.AddRange(polyline);
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateFreeLineLoad = upd });
                o.Updated++;
            }
        }
        foreach (var (k, s) in settlementRefs)
        {
            var loadId = k;
            // The settlement's first point was placed as an endpoint.
            var nodeRef = refNode[k + ":p"];
            produced.Add(loadId);
            producedIn[loadId] = LoadFamily.Settlement;
            next.LastEntities[loadId] = s.Key;
            var caseId = Keys.Key(ns, s.Case.Key);
            // Displacement is multiplied by 1000; rotation is sent as given.
            var d = Wire.V(s.DisplacementM * 1000);
            var t = Wire.V(s.RotationRad);
            var nodes = LoadNodes(loadId, nodeRef, s.More);
            if (!mirror.Settlements.TryGetValue(loadId, out var kept))
            {
                var add = new AddSettlementLoad { Id = Wire.Id(loadId),
                    Displacement = d, Rotation = t, LoadCase = Wire.Id(caseId) };
                add.Nodes.AddRange(nodes);
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), AddSettlementLoad = add });
                o.Added++;
                continue;
            }
            // As with node loads, a single-point settlement the app spread over more nodes,
            // starting on this one, keeps the app's node list.
            if (s.More is null && EntityKey.IsId(s.Key) && kept.Nodes.Count > 1 && Keys.Hex(kept.Nodes[0].Value) == nodeRef)
                nodes = kept.Nodes.ToList();
            // Displacement is compared within 1e-6, rotation within 1e-12.
            if (!kept.Nodes.SequenceEqual(nodes)
                || !SameNearby(kept.Displacement, d, 1e-6)
                || !SameNearby(kept.Rotation, t, 1e-12)
                || Keys.Hex(kept.LoadCase.Value) != caseId)
            {
                var upd = new UpdateSettlementLoad { Id = Wire.Id(loadId),
                    Displacement = d, Rotation = t, LoadCase = Wire.Id(caseId) };
                upd.Nodes.AddRange(nodes);
                loadCmds.Add(new Command { Id = Wire.Id(Keys.Uuid7()), UpdateSettlementLoad = upd });
                o.Updated++;
            }
        }
        // Each table is pruned against its own family. An id produced in a different family is
        // removed here even if the last push never marked it, since its load now lives in another
        // table.
        PruneLoads(mirror.SurfaceLoads, LoadFamily.Surface, "surfaceload",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSurfaceLoad = new RemoveSurfaceLoad { Id = Wire.Id(u) } });
        PruneLoads(mirror.AreaLoads, LoadFamily.Area, "areaload",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveAreaLoad = new RemoveAreaLoad { Id = Wire.Id(u) } });
        PruneLoads(mirror.SurfaceLineLoads, LoadFamily.SurfaceLine, "surfacelineload",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSurfaceLineLoad = new RemoveSurfaceLineLoad { Id = Wire.Id(u) } });
        PruneLoads(mirror.FreeLineLoads, LoadFamily.FreeLine, "freelineload",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveFreeLineLoad = new RemoveFreeLineLoad { Id = Wire.Id(u) } });
        PruneLoads(mirror.FreePointLoads, LoadFamily.FreePoint, "freepointload",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveFreePointLoad = new RemoveFreePointLoad { Id = Wire.Id(u) } });
        PruneLoads(mirror.NodeLoads, LoadFamily.Node, "load",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveNodeLoad = new RemoveNodeLoad { Id = Wire.Id(u) } });
        PruneLoads(mirror.MemberLoads, LoadFamily.Member, "load",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveMemberLoad = new RemoveMemberLoad { Id = Wire.Id(u) } });
        PruneLoads(mirror.MemberPointLoads, LoadFamily.MemberPoint, "memberpointload",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveMemberPointLoad = new RemoveMemberPointLoad { Id = Wire.Id(u) } });
        PruneLoads(mirror.Settlements, LoadFamily.Settlement, "settlement",
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSettlementLoad = new RemoveSettlementLoad { Id = Wire.Id(u) } });
        DiffClock.Mark("loads");

        // Our combinations whose key is gone are removed.
        foreach (var (u, cur) in mirror.Combinations)
            if (!produced.Contains(u) && Keys.IsOurs(u))
            {
                // Combination removals join removeProps first, ahead of the case, section and
                // material removals, so a combination goes before the cases it names.
                if (cache.LastEntities.TryGetValue(u, out var was))
                {
                    removeProps.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    RemoveLoadCombination = new RemoveLoadCombination { Id = Wire.Id(u) } });
                    removing[u] = ("combination", cur.Name, was);
                    o.Removed++;
                }
                else o.Unclaimed.Add(("combination", u));
            }
        // Cases are pruned before sections, and sections before materials, the reverse of the
        // order they were added in.
        PruneProps(mirror.Cases, "case", c => c.Name,
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveLoadCase = new RemoveLoadCase { Id = Wire.Id(u) } });
        PruneProps(mirror.Sections, "section", c => c.Name,
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSection = new RemoveSection { Id = Wire.Id(u) } });
        PruneProps(mirror.Materials, "material", c => c.Name,
            u => new Command { Id = Wire.Id(Keys.Uuid7()), RemoveMaterial = new RemoveMaterial { Id = Wire.Id(u) } });
        DiffClock.Mark("removed properties");

        // --- nodes an earlier seed placed that nothing holds any more ---
        var heldUp = new HashSet<string>(refNode.Values.Where(KeepsNode), StringComparer.Ordinal);
        foreach (var pl in o.Rules.Places)
            if (pl.From is not null) heldUp.Add(Keys.Hex(pl.From.Value));
        var nodeRemovals = new List<Command>();
        // Only nodes an earlier push cached are candidates; they must also be unreferenced,
        // unpinned and still in the model.
        foreach (var key in cache.Nodes.Keys)
            if (!heldUp.Contains(key) && !pinnedKeys.Contains(key) && mirror.Nodes.ContainsKey(key))
                nodeRemovals.Add(new Command { Id = Wire.Id(Keys.Uuid7()),
                    RemoveNode = new RemoveNode { Id = Wire.Id(key) } });

        // Batch order: properties, then load and support removals, then the seed grid clear-out
        // and grid writes, members, surfaces and overrides, host objects and blocks, moved loads,
        // member and surface removals, supports, loads, node removals, host and grid removals,
        // block definition removals, and property removals last.
        o.Commands.AddRange(cmdsProps);
        o.Commands.AddRange(removeMoved);
        // App loads and pruned loads leave before the members and surfaces they sit on are
        // removed.
        o.Commands.AddRange(removeLoads);
        o.Commands.AddRange(supportRemovals);
        o.Commands.AddRange(removals);
        o.Commands.AddRange(grid);
        o.Commands.AddRange(memberAdds);
        o.Commands.AddRange(memberUpdates);
        o.Commands.AddRange(surfaceCmds);
        o.Commands.AddRange(overrides);
        o.Commands.AddRange(hostCmds);
        o.Commands.AddRange(blocks.Rows);
        // Moved loads come after member adds, so their new member exists, and before member
        // removals, so they leave the old member first.
        o.Commands.AddRange(moveLoads);
        o.Commands.AddRange(memberRemovals);
        o.Commands.AddRange(surfaceRemovals);
        o.Commands.AddRange(supportCmds);
        o.Commands.AddRange(loadCmds);   // after their member and surface
        // Nodes go only after every member, surface, support and load that could still refer to
        // them.
        o.Commands.AddRange(nodeRemovals);
        o.Commands.AddRange(hostRemovals);
        o.Commands.AddRange(gridRemovals);
        o.Commands.AddRange(blocks.RemoveDefinitions);
        // Property removals go last, so nothing in the batch still names them.
        o.Commands.AddRange(removeProps);
        // The inheritance sees the full batch before the no-op check.
        inherited?.Settle(o);
        // A batch of nothing but removals of what is already gone, on the
        // model as it was kept, is not sent: those ids are kept as settled.
        var noOps = o.Commands.Where(RemovesNothing).ToList();
        // The batch is dropped only when it holds nothing but removals of ids the last push
        // already kept, places nothing, and the model version is the one those keeps were seen at.
        if (noOps.Count == o.Commands.Count && o.Rules.Places.Count == 0
            && noOps.Count > 0 && cache.KeptAt == mirror.Version)
        {
            // Each dropped removal stays kept. Its LastEntities mark is restored from removing,
            // and the removal count is taken back.
            foreach (var c in noOps)
            {
                var id = RemovedId(c);
                next.Kept.Add(id);
                if (removing.TryGetValue(id, out var was)) next.LastEntities[id] = was.Item3;
                o.Removed--;   // a removal of nothing is no change
            }
            o.Commands.Clear();
            // The kept version carries over unchanged, so the same check can succeed on the next
            // push.
            next.KeptAt = cache.KeptAt;
        }
        // Settling stores the commit that was pulled and hands next to the settlement.
        // The settlement keeps what it reads of this diff until the outcome is settled.
        new Settlement(o, eps, refNode, placeIds, cache, rows, surfaceRefs, framingRefs, settlementRefs, inherited).Stage();
        // Settling records the pulled commit and then lets the staged Settlement fill next from
        // the model as it landed.
        o.Settling = (done, mirror) => { next.PulledAt = done.BranchCommitId; Settlement.New(o, ns).Settle(next, mirror); };
        // With nothing to send, the outcome settles at once without an echo.
        if (!o.Sends) o.Settle(null, mirror);
        DiffClock.Mark("unused nodes and the batch");
        // Everything below is a local function sharing Run's locals. Several read collections that
        // are filled only by the steps above, such as produced, refNode and surfaceNodes.
        return o;

        // --- the helpers the steps above call ---

        bool Inherited(string key, object spec) => inherited is null || !inherited.Skip(key, spec);
        // A defaulted entry that still carries its default's own tables comes back as a catalogue
        // one, so the command and the write-back it schedules have to be skipped to match.
        // The seed test runs once per key. Later calls reuse that result even if the table
        // changes. Each key's hex is derived once and kept.
        bool InheritedSeed<T>(string key, object spec, Dictionary<string, T> table) => DefaultSections.IsSeed(key)
            && (seedNamed.TryGetValue(key, out var seed) ? seed : seedNamed[key] = DefaultSections.AsSeeded(key, spec)
                && table.ContainsKey(derived.TryGetValue(key, out var h) ? h : derived[key] = Keys.Key(ns, key)));

        // Adds a material unless it is an inherited seed already in the model or the inheritance
        // skips it.
        void Use(MaterialSpec m)
        {
            // An inherited seed is checked against the model's materials, by namespaced key.
            if (!InheritedSeed(m.Key, m, mirror.Materials) && Inherited(m.Key, m))
                materials.TryAdd(m.Key, m);
        }

        // A null section or an inherited seed adds nothing, and its material is not gathered
        // either.
        void UseSection(SectionSpec? s)
        {
            if (s is null || InheritedSeed(s.Key, s, mirror.Sections)) return;
            // The material is gathered even when the inheritance skips the section itself.
            if (Inherited(s.Key, s)) sections.TryAdd(s.Key, s);
            if (s.Material is not null) Use(s.Material);
        }

        // Collects a case named anywhere; AddCase dedups them later.
        void Add(LoadCaseSpec c) => saidCases.Add(c);

        // A key already taken keeps its first case; an inherited case that did not change is not
        // sent again.
        bool AddCase(string key, LoadCaseSpec lc) => !cases.ContainsKey(key) && Inherited(key, lc);

        // Adds the line and its series without warning on repeats. Explicit gridlines check for
        // duplicates before calling.
        void Gridlines(GridlineSpec g)
        {
            gridlines.TryAdd(g.Key, g);
            if (g.Series is not null) gridSeries.TryAdd(g.Series.Key, g.Series);
        }

        // Shared by members and surfaces, so one warning covers both.
        void GeneratedMember()
        {
            if (generatedWarned) return;
            generatedWarned = true;
            o.Warnings.Add("Generated members belong to the app: use them for loads and results, not in Members. They were left out. A moved or mirrored copy of one is a member of its own.");
        }

        // True for a row this step writes, or for an id-keyed member the model already holds.
        bool Carries(MemberSpec member, string memberHex) =>
            rows.ContainsKey(memberHex) || EntityKey.IsId(member.Key) && mirror.Members.ContainsKey(memberHex);

        // The member's row ids that are carried, in piece order.
        IReadOnlyList<string> MemberRowIds(MemberSpec m) =>
            LineGeometry.Rows(m).Select(r => Keys.Key(ns, r.Key)).Where(h => Carries(m, h)).ToList();
        // The namespaced id of a surface this step writes, or of an id-keyed one the model holds,
        // and null otherwise.
        string? SurfaceId(SurfaceSpec s) => surfaceNodes.ContainsKey(Keys.Key(ns, s.Key))
            || (EntityKey.IsId(s.Key) && mirror.Surfaces.ContainsKey(Keys.Key(ns, s.Key))) ? Keys.Key(ns, s.Key) : null;
        // Reads produced, so it only gives the right answer after the framing step has run.
        string? FramingId(FramingSpec f) => produced.Contains(Keys.Key(ns, f.Key))
            || (EntityKey.IsId(f.Key) && mirror.Framings.ContainsKey(Keys.Key(ns, f.Key))) ? Keys.Key(ns, f.Key) : null;

        // Adds a model node's position to the node sites when the mirror can give one.
        void Credit(string node)
        {
            if (mirror.NodePositionM(node) is { } at) onNode.Add(at);
        }

        // The model's node positions, gathered on first use.
        bool Stated(Vec3d p)
        {
            // Built once from every model node, then reused for each later query.
            if (modelNodes is null)
            {
                modelNodes = new NodeSites(tol);
                foreach (var n in mirror.Nodes.Values)
                    modelNodes.Add(Mirror.PositionM(n));
            }
            return modelNodes.Has(p);
        }

        // Decides whether a point load is sent as a free point load rather than a node load.
        bool PointOnSurface(PointLoadSpec l)
        {
            // A multi-point load or one without a point is always a node load.
            if (l.More is not null || l.Point is not { } p) return false;
            // The model id is taken from the key as a hex id, as a part's base, or as a split
            // load's parent, in that order.
            var k = EntityKey.TryHex(l.Key, out var h) ? h
                : EntityKey.TryPart(l.Key, out var b, out _) ? b
                : LoadParts.TrySplitKey(l.Key, out var parent) ? parent : null;
            // A load the model already holds as free stays free.
            if (k is not null && mirror.FreePointLoads.ContainsKey(k)) return true;
            // A load the model holds as a node load stays one while its point still sits on a
            // model node.
            if (k is not null && mirror.NodeLoads.ContainsKey(k) && Stated(p)) return false;
            // Otherwise the load is free unless it lands on a node noted through Credit.
            return !onNode.Has(p);
        }

        // Finds the model node an endpoint should take. The last cache's node for the ref comes
        // first, then a definition node's own id, then the node the model object behind the ref
        // uses.
        string? MatchNode(Ep ep)
        {
            if (cache.EndpointNode.TryGetValue(ep.Ref, out var known) && mirror.Nodes.ContainsKey(known)) return known;
            if (ep.Ref.EndsWith(":n", StringComparison.Ordinal) && mirror.Nodes.ContainsKey(ep.Ref[..^2])) return ep.Ref[..^2];
            var found = NodeAt(ep.Ref);
            return found is not null && mirror.Nodes.ContainsKey(found) ? found : null;
        }

        // Splits the ref at its last colon into owner id and part. For example "k:v2" gives owner
        // "k" and part "v2".
        string? NodeAt(string epRef)
        {
            var cut = epRef.LastIndexOf(':');
            var owner = epRef.Substring(0, cut);
            var part = epRef.Substring(cut + 1);
            switch (part)
            {
                // Member ends a and b read the model member's first and second node.
                case "a":
                case "b":
                    if (!mirror.Members.TryGetValue(owner, out var member) || Mirror.Ends(member) is not { } ends) return null;
                    return part == "a" ? ends.Item1 : ends.Item2;
                // A point ref is tried as a support, then a node load, then a settlement, taking
                // the first node of each load.
                case "p":
                    if (mirror.Supports.TryGetValue(owner, out var support)) return IdHex(support.Node);
                    if (mirror.NodeLoads.TryGetValue(owner, out var load) && load.Nodes.Count > 0) return IdHex(load.Nodes[0]);
                    if (mirror.Settlements.TryGetValue(owner, out var settlement) && settlement.Nodes.Count > 0) return IdHex(settlement.Nodes[0]);
                    return null;
            }
            // Any part that is not a, b, p, vN or cN gives no node.
            if (part.Length < 1) return null;
            if (part[0] == 'v')
            {
                if (!mirror.Surfaces.TryGetValue(owner, out var surface)) return null;
                // The index must fall inside the surface's vertex list.
                var i = Ordinal(part);
                return i >= 0 && i < surface.Vertices.Count ? IdHex(surface.Vertices[i]) : null;
            }
            if (part[0] == 'c')
            {
                if (!mirror.Framings.TryGetValue(owner, out var framing)) return null;
                var i = Ordinal(part);
                return i >= 0 && i < framing.Corners.Count ? IdHex(framing.Corners[i]) : null;
            }
            return null;
        }

        // Last known position of an endpoint: its own cached position, else the cached node's,
        // else the model's.
        Vec3d? EndAt(string epRef, string n)
        {
            if (cache.EndpointPos.TryGetValue(epRef, out var c)) return c.Pos;
            if (cache.Nodes.TryGetValue(n, out var nc)) return nc.Pos;
            return mirror.NodePositionM(n);
        }

        bool Fits(Ep ep, string n)
        {
            // Within 1e-9 m of the last known position counts as a fit.
            if (EndAt(ep.Ref, n) is { } p && p.DistanceTo(ep.Pos) <= 1e-9) return true;
            // Structures work in metres and the workplane's own value is whatever last drifted
            // through the plane's millimetre frame, so a read-back position can sit
            // proportionally far from the drawing's own number: hold the documented 1 nm.
            if (mirror.Nodes.TryGetValue(n, out var node))
                return Wire.SameIntVec(node.Position, Wire.Mm(ep.Pos));
            // A node missing from the model never fits.
            return false;
        }

        // A node placed in this seed is a place id, not yet a node of the model.
        bool IsOurNode(string node) => placeIds.Contains(node);
        // Real model node ids are kept; place ids are not nodes of the model yet.
        bool KeepsNode(string v) => !IsOurNode(v);

        // Used only to build the owned load ids; a point load without a point is included.
        string FreeLoadId(PointLoadSpec l) => Keys.Key(ns, l.Key);
        string AreaLoadId(AreaLoadSpec l) => Keys.Key(ns, l.Key);
        string SurfaceLoadId(SurfaceLoadSpec l) => Keys.Key(ns, l.Key);
        string SurfaceLineLoadId(SurfaceLineLoadSpec l) => Keys.Key(ns, l.Key);
        // A load added in the app: neither produced by this step nor marked by the last one.
        bool Unowned(string id) => !ownedLoadIds.Contains(id) && !cache.LastEntities.ContainsKey(id);
        // App-added member loads on one member, found by scanning every member load in the model.
        List<string> MemberLoadsOn(string member) => mirror.MemberLoads
            .Where(kv => Keys.Hex(kv.Value.Member.Value) == member && Unowned(kv.Key)).Select(kv => kv.Key).ToList();

        // Inclusive, so points exactly tol apart count as near.
        bool Near(Vec3d p, Vec3d q) => p.DistanceTo(q) <= tol;
        // Two pairs match in either orientation, so (A,B) matches (B,A). The tolerance bound is
        // inclusive, so points exactly tol apart count as near.
        bool SameSpan((Vec3d, Vec3d) g, (Vec3d, Vec3d) h) =>
            Near(g.Item1, h.Item1) && Near(g.Item2, h.Item2) || Near(g.Item1, h.Item2) && Near(g.Item2, h.Item1);
        (Vec3d, Vec3d)? LastEnds(string v) => cache.LastRows.TryGetValue(v, out var r) && cache.Nodes.TryGetValue(r.A, out var a) && cache.Nodes.TryGetValue(r.B, out var b) ? (a.Pos, b.Pos) : null;
        (Vec3d, Vec3d)? ModelEnds(string v) => mirror.Members.TryGetValue(v, out var m) && Mirror.Ends(m) is (var a, var b)
            && mirror.NodePositionM(a) is { } pa && mirror.NodePositionM(b) is { } pb ? (pa, pb) : null;
        // A row counts as new when it moved or the model lacks it.
        bool IsNewRow(string u) => changed.Contains(u) || !mirror.Members.ContainsKey(u);

        // Removes ids of ours not produced this push that the last push marked; unmarked ones are
        // reported as unclaimed.
        void RemoveGone<T>(Dictionary<string, T> table, string kind, Func<string, Command> remove, List<Command> into)
        {
            foreach (var id in table.Keys)
            {
                if (produced.Contains(id) || !Keys.IsOurs(id)) continue;
                if (cache.LastEntities.TryGetValue(id, out var name))
                {
                    into.Add(remove(id));
                    // The mark's name is used both as the displayed name and as the key restored
                    // if the removal is kept.
                    removing[id] = (kind, name, name);
                    o.Removed++;
                }
                else o.Unclaimed.Add((kind, id));
            }
        }

        // inTable means the id was produced into this very family, or into none recorded; byValue
        // means it was produced into another family.
        void PruneLoads<T>(Dictionary<string, T> table, LoadFamily tableFamily, string kind, Func<string, Command> remove)
        {
            foreach (var id in table.Keys)
            {
                bool inTable = produced.Contains(id) && (!producedIn.TryGetValue(id, out var f) || f == tableFamily),
                    byValue = produced.Contains(id) && !inTable;
                // Skipped: ids still in this table, ids neither ours nor moved to another family,
                // and app loads already moved to a new member.
                if (inTable || !(byValue || Keys.IsOurs(id)) || movedLoads.Contains(id)) continue;
                // A copy left behind in the wrong table is removed whether or not it was marked.
                if (byValue || cache.LastEntities.ContainsKey(id))
                {
                    removeLoads.Add(remove(id));
                    o.Removed++;
                }
                else o.Unclaimed.Add((kind, id));
            }
        }

        // Removes unproduced properties of ours that the last push marked, recording name and mark
        // so a kept removal can be restored.
        void PruneProps<T>(Dictionary<string, T> table, string kind, Func<T, string> name, Func<string, Command> remove)
        {
            foreach (var (id, body) in table)
            {
                if (produced.Contains(id) || !Keys.IsOurs(id)) continue;
                if (!cache.LastEntities.TryGetValue(id, out var prev))
                {
                    o.Unclaimed.Add((kind, id));
                    continue;
                }
                removeProps.Add(remove(id));
                removing[id] = (kind, name(body), prev);
                o.Removed++;
            }
        }

        (string, string)? Crossing(Vec3d p)
        {
            // Each grid series is tried in turn, and the first series where both an x line and a
            // y line fall within tolerance wins. A series with a non-empty key and no frame is
            // skipped. The empty key means global X and Y.
            foreach (var series in planLines.Select(l => l.Item4).Distinct())
            {
                // The world grid uses global X and Y; a series uses its frame's local coordinates.
                double lx = p.X, ly = p.Y;
                if (series.Length > 0)
                {
                    if (!seriesFrames.TryGetValue(series, out var f)) continue;
                    (lx, ly) = f.Local(p);
                }
                // The first x line and y line of the series within tol are taken; the default
                // tuple has a null id when none matches.
                var a = planLines.FirstOrDefault(l => l.Item4 == series && l.Item2 && Math.Abs(l.Item3 - lx) <= tol);
                var d = planLines.FirstOrDefault(l => l.Item4 == series && !l.Item2 && Math.Abs(l.Item3 - ly) <= tol);
                // Both lines must match; a match on one axis alone gives nothing for that series.
                if (a.Item1 is { } x && d.Item1 is { } y) return (x, y);
            }
            return null;
        }

        // Only a support sent without explicit constraints gets a preset for its fixity.
        void RecordConstraints(string u, DofConstraints6? given, SupportFixity fixity)
        {
            if (given is null)
                o.Rules.SupportPresets.Add(new PresetSupport { Support = Wire.Id(u), Preset = Wire.Preset(fixity) });
        }

        (string, int)? Surface(SurfaceSpec s) => s.AppId is { } app ? mirror.Surfaces.TryGetValue(app, out var b) ? (app, b.Vertices.Count) : null
            : surfaceNodes.TryGetValue(Keys.Key(ns, s.Key), out var k)
            ? (Keys.Key(ns, s.Key), k.Count) : EntityKey.IsId(s.Key) && mirror.Surfaces.TryGetValue(Keys.Key(ns, s.Key), out var h)
            ? (Keys.Key(ns, s.Key), h.Vertices.Count) : null;

        // The first node leads; extra points add their nodes once each, skipping any missing ref.
        List<Uuid> LoadNodes(string u, string node, IReadOnlyList<Vec3d>? more)
        {
            var nodes = new List<string> { node };
            for (var k = 0; k < (more?.Count ?? 0); k++)
                if (refNode.TryGetValue($"{u}:p{k + 1}", out var n) && !nodes.Contains(n))
                    nodes.Add(n);
            return nodes.Select(Wire.Id).ToList();
        }

        // A removal whose id the last push already kept removes nothing.
        bool RemovesNothing(Command c)
        {
            var p = RemovedId(c);
            return p is not null && cache.Kept.Contains(p);
        }
    }

    /// <summary>
    /// What the app's echo of a batch settles: the nodes it placed and the member rows that landed
    /// go into the next cache; what it left out, kept or noted, and members on one geometry or
    /// settlements with no support, become the outcome's warnings. Run stages one for its outcome
    /// before the send; New finds it again when the outcome is settled, and Settle reads the echo
    /// the outcome was settled with.
    /// </summary>
    private sealed class Settlement(DiffOutcome o, List<Ep> eps, Dictionary<string, string> refNode, HashSet<string> placeIds,
        BindingCache cache, Dictionary<string, Row> rows, Dictionary<string, SurfaceSpec> surfaceRefs,
        Dictionary<string, FramingSpec> framingRefs, Dictionary<string, SettlementSpec> settlementRefs, Inheritance? inherited)
    {
        /// <summary>
        /// Keyed weakly by outcome, so a staged settlement lives only as long as its outcome.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DiffOutcome, Settlement> Staged = new();

        /// <summary>
        /// Staging again for the same outcome replaces the earlier settlement.
        /// </summary>
        public void Stage() => Staged.AddOrUpdate(o, this);

        /// <summary>
        /// Looks up the settlement Run staged for this outcome.
        /// </summary>
        public static Settlement New(DiffOutcome o, Guid ns)
        {
            Staged.TryGetValue(o, out var s);
            return s!;
        }

        /// <summary>
        /// Reads the echo on the outcome and the landed model, and fills next with endpoint nodes,
        /// node positions, member rows and kept removals.
        /// </summary>
        public void Settle(BindingCache next, Mirror landed)
        {
            var done = o.Echo;
            var removing = o.Removing;
            var placed = new Dictionary<string, string>(StringComparer.Ordinal);
            // Maps each place id to the node the app created for it.
            if (done is { } d)
                foreach (var p in d.Placed)
                    placed[Keys.Hex(p.Place.Value)] = Keys.Hex(p.Node.Value);
            // A place id maps to the node the app placed for it, and to null when the submission
            // placed nothing for it. Every other key is already a node id and passes through
            // unchanged.
            string? On(string n) => placeIds.Contains(n) ? placed.GetValueOrDefault(n) : n;
            foreach (var ep in eps)
            {
                var node = On(refNode[ep.Ref]);
                // Endpoints whose node did not land in the model are not cached.
                if (node is null || !landed.Nodes.ContainsKey(node)) continue;
                next.EndpointNode[ep.Ref] = node;
                // The first endpoint on a node fixes its cached position. A new node takes the
                // next order number, a known one keeps its order, and it keeps its whole entry
                // when the position is unchanged.
                if (!next.Nodes.TryGetValue(node, out var n))
                {
                    next.Nodes[node] = n = !cache.Nodes.TryGetValue(node, out var known)
                        ? new CachedNode { Pos = ep.Pos, Order = next.OrderSeq++ }
                        : known.Pos == ep.Pos ? known : new CachedNode { Pos = ep.Pos, Order = known.Order };
                }
                // An endpoint off its node's cached position keeps its own position, reusing the
                // old entry when that is unchanged.
                if (n.Pos != ep.Pos)
                    next.EndpointPos[ep.Ref] = cache.EndpointPos.TryGetValue(ep.Ref, out var p) && p.Pos == ep.Pos ? p : new CachedNode { Pos = ep.Pos };
            }
            // The order counter never drops below the last cache's.
            if (next.OrderSeq < cache.OrderSeq) next.OrderSeq = cache.OrderSeq;
            // A member whose ends came to one node is left out.
            var left = done is not null ? done.LeftOut.Select(id => Keys.Hex(id.Value)).ToHashSet(StringComparer.Ordinal) : [];
            // Rows the app left out are reported; landed rows are cached with their actual ends
            // and section.
            foreach (var (u, r) in rows)
            {
                if (left.Contains(u))
                    o.Warnings.Add($"Member {r.Key}: its two ends came to one node (within the model's snap tolerance), so the app left it out. If it was in the model, it is removed with its loads.");
                else if (landed.Members.TryGetValue(u, out var m) && Mirror.Ends(m) is (var a, var e))
                    next.LastRows[u] = new CachedMember { Key = r.Key, A = a, B = e, Section = Keys.Hex(m.Section?.Value ?? ByteString.Empty) };
            }
            // Other left-out ids lose their mark, so the next push neither removes nor claims
            // them.
            foreach (var u in left)
                if (!rows.ContainsKey(u) && next.LastEntities.Remove(u, out var name))
                    o.Warnings.Add(surfaceRefs.ContainsKey(u)
                        ? $"Surface \"{name}\": two of its corners came to one node, so the app left it out. If it was in the model, it is removed with its loads and edge supports."
                        : framingRefs.ContainsKey(u)
                        ? $"Framing \"{name}\": two of its corners came to one node, so the app left it out. If it was in the model, it is removed."
                        : $"\"{name}\" is on an object the app left out; left out with it.");
            if (done is not null)
            {
                // A removal the app kept because something still uses it is restored as marked and
                // kept, with the landed version.
                foreach (var k in done.Kept)
                {
                    var u = Keys.Hex(k.Value);
                    if (!removing.TryGetValue(u, out var prev)) continue;
                    next.LastEntities[u] = prev.Item3;
                    next.Kept.Add(u);
                    next.KeptAt = landed.Version;
                    o.Warnings.Add($"The {prev.Item1} \"{prev.Item2}\" left the definition, but the model still uses it: kept.");
                }
                o.Warnings.AddRange(done.Notes);
            }
            // Each pair of end nodes is keyed in ordinal order, so A to B and B to A share one
            // key.
            var byGeom = new Dictionary<(string, string), string>();
            foreach (var m in next.LastRows.Values)
            {
                // For example, ends ("b", "a") become ("a", "b").
                var key = string.CompareOrdinal(m.A, m.B) <= 0 ? (m.A, m.B) : (m.B, m.A);
                if (byGeom.TryGetValue(key, out var twin))
                    o.Warnings.Add($"Members {twin} and {m.Key} have the same geometry: two overlapping members.");
                else byGeom[key] = m.Key;
            }
            // Nodes that carry any support, to test each settlement's first node against.
            var supported = landed.Supports.Values.Select(s => Keys.Hex(s.Node.Value)).ToHashSet(StringComparer.Ordinal);
            foreach (var (u, s) in settlementRefs)
                if (landed.Settlements.TryGetValue(u, out var c) && c.Nodes.Count > 0 && !supported.Contains(Keys.Hex(c.Nodes[0].Value)))
                    o.Warnings.Add($"Settlement \"{s.Key}\" is at a node with no support; the app applies a settlement only where a support fixes that freedom.");
            // The inheritance strips the next cache after everything is recorded.
            if (inherited is not null) Inheritance.Strip(next);
        }
    }
}
