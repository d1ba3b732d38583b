// Stands in for the Superstructure app's results publisher: for each subscription at a solved tick,
// the pushes of its family, built from the Analysis of the submitted model.
using System.Security.Cryptography;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Belnoto.Sync.V1;
using Google.Protobuf;
using static Superstructure.App.AppState;

namespace Superstructure.App;

public static class Pushes
{
    static readonly string[] Actions = ["N", "Vy", "Vz", "T", "My", "Mz"];
    const int MeshSegments = 8;

    static Uuid Id(string hex) => new() { Value = ByteString.CopyFrom(Convert.FromHexString(hex)) };

    static ulong Fingerprint(IEnumerable<double> values, IEnumerable<string> ids)
    {
        using var h = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        foreach (var v in values) h.AppendData(BitConverter.GetBytes(v));
        foreach (var i in ids) h.AppendData(System.Text.Encoding.UTF8.GetBytes(i));
        return BitConverter.ToUInt64(h.GetHashAndReset(), 0);
    }

    /// <summary>The cases a subscription asks: the named ones, else every load case (and the
    /// combinations when it includes them); none when it asks the envelope only.</summary>
    static List<CaseDef> CasesOf(Subscription s, Analysis a)
    {
        if (s.NoCases) return [];
        if (s.Cases.Count > 0)
        {
            var named = s.Cases.Select(Hex).ToHashSet(StringComparer.Ordinal);
            return a.Cases.Where(c => named.Contains(c.Hex)).ToList();
        }
        return a.Cases.Where(c => !c.Combination || s.IncludeCombinations).ToList();
    }

    static IEnumerable<MemberDef> MembersOf(Subscription s, Analysis a)
    {
        if (s.Entities.Count == 0) return a.Members;
        var asked = s.Entities.Select(Hex).ToHashSet(StringComparer.Ordinal);
        return a.Members.Where(m => asked.Contains(m.Hex));
    }

    /// <summary>The surface members a subscription asks: those it names, else all.</summary>
    static IEnumerable<SurfaceDef> SurfacesOf(Subscription s, Analysis a)
    {
        if (s.Entities.Count == 0) return a.Surfaces;
        var asked = s.Entities.Select(Hex).ToHashSet(StringComparer.Ordinal);
        return a.Surfaces.Where(x => asked.Contains(x.Hex));
    }

    static IEnumerable<string> NodesOf(Subscription s, Analysis a, CaseResult r)
    {
        if (s.Entities.Count == 0) return r.Reactions.Keys;
        var ms = MembersOf(s, a).ToList();
        return ms.SelectMany(m => new[] { m.A, m.B }).Distinct().Where(r.Reactions.ContainsKey);
    }

    public static List<ResultsPush> For(Subscription s, Analysis a)
    {
        var list = new List<ResultsPush>();
        ResultsPush P(ResultFamily f) { var p = new ResultsPush { Family = f }; list.Add(p); return p; }
        switch (s.Family)
        {
            case ResultFamily.Cases:
                var cases = new ResultCases { Edition = (ulong)a.Cases.Count };
                uint number = 0;
                foreach (var c in a.Cases)
                {
                    var rc = new ResultCase { Id = c.Id.Clone(), Name = c.Name, Combination = c.Combination, Number = ++number,
                        Group = !c.Combination ? CaseGroup.Case : c.ComboKind.ToString().Contains("Sls", StringComparison.OrdinalIgnoreCase) ? CaseGroup.Sls
                            : c.ComboKind.ToString().Contains("Acc", StringComparison.OrdinalIgnoreCase) ? CaseGroup.Accidental : CaseGroup.Uls };
                    rc.Purposes.Add(rc.Group == CaseGroup.Sls ? CasePurpose.Deflection : CasePurpose.MemberDesign);
                    cases.Cases.Add(rc);
                }
                P(ResultFamily.Cases).Cases = cases;
                break;
            case ResultFamily.Deflections:
            case ResultFamily.MemberForces:
            case ResultFamily.Reactions:
                foreach (var c in CasesOf(s, a))
                {
                    var r = a.Results[c.Hex];
                    var set = new ResultSet { LoadCase = c.Id.Clone(), CaseStatus = ResultCaseStatus.Ok };
                    set.Notices.AddRange(r.Notices.Select(n => new ResultNotice { Severity = ResultNoticeSeverity.Warning, Text = n }));
                    foreach (var m in MembersOf(s, a))
                    {
                        var mr = r.Members[m.Hex];
                        if (s.Family == ResultFamily.MemberForces)
                            for (var i = 0; i < m.Stations.Length; i++)
                                set.MemberForces.Add(new ElementForces { Member = m.Row.Id.Clone(), Position = m.Stations[i],
                                    Force = new Vec3 { X = mr.Actions[0][i], Y = mr.Actions[1][i], Z = mr.Actions[2][i] },
                                    Moment = new Vec3 { X = mr.Actions[3][i] * 1000, Y = mr.Actions[4][i] * 1000, Z = mr.Actions[5][i] * 1000 } });
                    }
                    if (s.Family == ResultFamily.Deflections)
                        foreach (var m in MembersOf(s, a))
                        {
                            var mr = r.Members[m.Hex];
                            foreach (var (node, i) in new[] { (m.A, 0), (m.B, m.Stations.Length - 1) })
                                if (!set.Deflection.Any(d => Hex(d.Node) == node))
                                    set.Deflection.Add(new NodeDisplacement { Node = Id(node),
                                        Translation = (Analysis.Displacement(m, mr, i) * 1000).Wire(), Rotation = Analysis.Rotation(m, mr, i).Wire() });
                        }
                    if (s.Family == ResultFamily.Reactions)
                        foreach (var node in NodesOf(s, a, r))
                        {
                            var (f, mo) = r.Reactions[node];
                            set.Reactions.Add(new ResultReaction { Node = Id(node), Force = f.Wire(), Moment = (mo * 1000).Wire() });
                        }
                    P(s.Family).Set = set;
                }
                break;
            case ResultFamily.Mesh:
                P(ResultFamily.Mesh).Mesh = Mesh(a, s);
                // The whole mesh comes with its nodes' displacements under every case, combination
                // and envelope side, for the deformed mesh drawn on it.
                if (!s.PerMember)
                    list.AddRange(For(new Subscription { Family = ResultFamily.MeshArrays, IncludeCombinations = true, Envelope = true }, a));
                break;
            case ResultFamily.MeshArrays:
                var mesh = Mesh(a, s);
                foreach (var c in CasesOf(s, a))
                {
                    var r = a.Results[c.Hex];
                    var arr = Arrays(a, s, mesh, m => r.Members[m.Hex], sd => r.Pressures[sd.Hex], c.Combination && c.ComboKind.ToString().Contains("Sls") ? CasePurpose.Deflection : CasePurpose.Unspecified);
                    arr.LoadCase = c.Id.Clone();
                    P(ResultFamily.MeshArrays).Arrays = arr;
                }
                if (s.Envelope && s.Cases.Count == 0)
                    foreach (var side in new[] { EnvelopeSide.Max, EnvelopeSide.Min })
                    {
                        var extreme = Extreme(a, side);
                        // A slab's side is the case that loads it most (Max) or least (Min).
                        double Pressure(SurfaceDef sd)
                        {
                            var qs = a.Cases.Select(c => a.Results[c.Hex].Pressures[sd.Hex]).OrderBy(Math.Abs).DefaultIfEmpty().ToList();
                            return side == EnvelopeSide.Max ? qs[^1] : qs[0];
                        }
                        var arr = Arrays(a, s, mesh, m => extreme[m.Hex], Pressure, CasePurpose.Deflection);
                        arr.Side = side;
                        P(ResultFamily.MeshArrays).Arrays = arr;
                    }
                break;
            case ResultFamily.Envelope:
                P(ResultFamily.Envelope).Envelope = Envelope(s, a);
                break;
            case ResultFamily.CrossSections:
                P(ResultFamily.CrossSections).CrossSections = CrossSections(s, a);
                break;
            case ResultFamily.SpanFields:
                foreach (var q in s.Quantities.Distinct())
                {
                    foreach (var c in CasesOf(s, a))
                        if (Span(s, a, q, [c]) is { } sf) { sf.LoadCase = c.Id.Clone(); P(ResultFamily.SpanFields).SpanFields = sf; }
                    if (s.Envelope && s.Cases.Count == 0 && a.Cases.Count > 0 && Span(s, a, q, a.Cases) is { } env)
                    { env.Envelope = true; env.Curves = 2; P(ResultFamily.SpanFields).SpanFields = env; }
                }
                break;
            case ResultFamily.BeamShapes:
                foreach (var c in CasesOf(s, a))
                {
                    var shapes = new BeamShapes { LoadCase = c.Id.Clone() };
                    var r = a.Results[c.Hex];
                    uint edge = 0;
                    foreach (var m in a.Members)
                    {
                        var sm = new ShapeMember { Member = m.Row.Id.Clone() };
                        var mr = r.Members[m.Hex];
                        for (var i = 0; i + 1 < m.Stations.Length; i++, edge++)
                        {
                            var (p0, p1) = (m.Pa + (m.Pb - m.Pa) * m.Stations[i], m.Pa + (m.Pb - m.Pa) * m.Stations[i + 1]);
                            var e = new ElementShape { Edge = edge };
                            e.RestM.AddRange(new[] { p0.X, p0.Y, p0.Z, p1.X, p1.Y, p1.Z }.Select(v => (float)v));
                            e.Axes.AddRange(new[] { m.Ex, m.Ey, m.Ez }.SelectMany(v => new[] { v.X, v.Y, v.Z }).Select(v => (float)v));
                            e.KnotsM.AddRange([0f, (float)((p1 - p0).Length)]);
                            foreach (var (p, k) in new[] { (p0, i), (p1, i + 1) })
                            {
                                var at = p + Analysis.Displacement(m, mr, k);
                                e.PositionM.AddRange([(float)at.X, (float)at.Y, (float)at.Z]);
                                var rot = Analysis.Rotation(m, mr, k);
                                e.RotationRad.AddRange([(float)rot.X, (float)rot.Y, (float)rot.Z]);
                            }
                            sm.Elements.Add(e);
                        }
                        if (s.Entities.Count == 0 || s.Entities.Any(x => Hex(x) == m.Hex)) shapes.Members.Add(sm);
                    }
                    P(ResultFamily.BeamShapes).Shapes = shapes;
                }
                break;
            default:
                // A family this app does not compute: the entry is answered with nothing in it.
                P(s.Family);
                break;
        }
        return list;
    }

    /// <summary>For each member, the result with the largest (Max) or smallest (Min) displacement
    /// magnitude over every case and combination, station by station.</summary>
    static Dictionary<string, MemberResult> Extreme(Analysis a, EnvelopeSide side)
    {
        var map = new Dictionary<string, MemberResult>(StringComparer.Ordinal);
        foreach (var m in a.Members)
        {
            var best = MemberResult.Zero(m.Stations.Length);
            for (var i = 0; i < m.Stations.Length; i++)
            {
                var pick = a.Cases.Select(c => a.Results[c.Hex].Members[m.Hex])
                    .OrderBy(r => Analysis.Displacement(m, r, i).Length).ToList();
                if (pick.Count == 0) continue;
                var r = side == EnvelopeSide.Max ? pick[^1] : pick[0];
                for (var k = 0; k < 3; k++) { best.Disp[k][i] = r.Disp[k][i]; best.Slope[k][i] = r.Slope[k][i]; }
            }
            map[m.Hex] = best;
        }
        return map;
    }

    /// <summary>The unit each mesh quantity is sent in, by its key's start.</summary>
    static string UnitOf(string key) => key[0] switch
    {
        'u' => "m", 'r' => "rad", 'N' or 'Q' => "N/m", 'M' or 'w' => "N·m/m", _ => "Pa",
    };

    static MeshArrays Arrays(Analysis a, Subscription s, AnalysisMesh mesh, Func<MemberDef, MemberResult> member, Func<SurfaceDef, double> pressure, CasePurpose purpose)
    {
        var arr = new MeshArrays { Fingerprint = mesh.Fingerprint };
        var fields = new Dictionary<string, List<float>>(StringComparer.OrdinalIgnoreCase);
        var count = 0;
        void Put(V3 d, V3 rot, IReadOnlyDictionary<string, double>? values)
        {
            arr.DisplacementsM.AddRange([(float)d.X, (float)d.Y, (float)d.Z]);
            arr.RotationsRad.AddRange([(float)rot.X, (float)rot.Y, (float)rot.Z]);
            var own = values ?? new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
            {
                ["ux"] = d.X, ["uy"] = d.Y, ["uz"] = d.Z, ["umag"] = d.Length, ["rx"] = rot.X, ["ry"] = rot.Y, ["rz"] = rot.Z, ["rmag"] = rot.Length,
            };
            foreach (var q in s.Quantities)
            {
                // A quantity a vertex does not carry (a slab's force on a line member) is zero there.
                if (!fields.TryGetValue(q, out var list)) fields[q] = list = Enumerable.Repeat(0f, count).ToList();
                list.Add((float)own.GetValueOrDefault(q));
            }
            count++;
        }
        foreach (var m in s.PerMember ? [] : a.Members)
        {
            var mr = member(m);
            for (var k = 0; k <= MeshSegments; k++)
            {
                var t = (double)k / MeshSegments;
                var i = Array.FindIndex(m.Stations, x => Math.Abs(x - t) < 1e-9);
                Put(i >= 0 ? Analysis.Displacement(m, mr, i) : default, i >= 0 ? Analysis.Rotation(m, mr, i) : default, null);
            }
        }
        foreach (var sd in SurfacesOf(s, a))
        {
            var q = pressure(sd);
            foreach (var p in sd.Grid().Points) { var (u, r, values) = sd.At(p, q); Put(u, r, values); }
        }
        while (count < (s.PerMember ? mesh.Surfaces.Sum(x => (int)x.VertexCount) : mesh.PositionsM.Count / 3)) Put(default, default, null);
        foreach (var q in s.Quantities.Distinct(StringComparer.OrdinalIgnoreCase))
        {
            // Only the quantities the app knows: a key it has never heard of is left out.
            var known = new[] { "ux", "uy", "uz", "umag", "rx", "ry", "rz", "rmag" }.Contains(q, StringComparer.OrdinalIgnoreCase)
                || (a.Surfaces.FirstOrDefault() is { } any && any.At(any.Origin, 0).Values.ContainsKey(q));
            if (!known || !fields.TryGetValue(q, out var values)) continue;
            var sc = new MeshScalar { Key = q, Unit = UnitOf(q), RangeMin = values.DefaultIfEmpty().Min(), RangeMax = values.DefaultIfEmpty().Max(), EnvelopePurpose = purpose };
            sc.Values.AddRange(values);
            arr.Scalars.Add(sc);
        }
        arr.EnvelopeDisplacementPurpose = purpose;
        // The app's own colours for a plot: blue at the low end, through green, to red.
        arr.Palette.AddRange([new PaletteStop { T = 0, R = 0.12f, G = 0.28f, B = 0.82f }, new PaletteStop { T = 0.5f, R = 0.2f, G = 0.75f, B = 0.35f },
            new PaletteStop { T = 1, R = 0.83f, G = 0.13f, B = 0.12f }]);
        return arr;
    }

    /// <summary>The members' own geometry: each line member cut into even edges, and each surface
    /// member's grid (SurfaceDef.Grid). Per member: the asked surface members alone, each a piece of its own.</summary>
    public static AnalysisMesh Mesh(Analysis a, Subscription s)
    {
        var perMember = s.PerMember;
        var mesh = new AnalysisMesh();
        var nodeIndex = new Dictionary<string, uint>(StringComparer.Ordinal);
        foreach (var m in perMember ? [] : a.Members)
        {
            var owner = new MeshOwner { Entity = m.Row.Id.Clone() };
            var first = (uint)(mesh.PositionsM.Count / 3);
            for (var k = 0; k <= MeshSegments; k++)
            {
                var p = m.Pa + (m.Pb - m.Pa) * ((double)k / MeshSegments);
                mesh.PositionsM.AddRange([(float)p.X, (float)p.Y, (float)p.Z]);
                if (k == 0) nodeIndex.TryAdd(m.A, first);
                if (k == MeshSegments) nodeIndex.TryAdd(m.B, first + (uint)k);
                if (k > 0)
                {
                    owner.Elements.Add((uint)(mesh.Edges.Count / 2));
                    mesh.Edges.AddRange([first + (uint)k - 1, first + (uint)k]);
                }
            }
            mesh.EdgeOwners.Add(owner);
        }
        foreach (var sd in SurfacesOf(s, a))
        {
            var (pts, tris) = sd.Grid();
            if (perMember)
            {
                var piece = new MeshSurface { Member = sd.Row.Id.Clone(), VertexCount = (uint)pts.Count };
                foreach (var p in pts) piece.PositionsM.AddRange([(float)p.X, (float)p.Y, (float)p.Z]);
                piece.Triangles.AddRange(tris.Select(i => (uint)i));
                piece.Fingerprint = Fingerprint(piece.PositionsM.Select(v => (double)v), [sd.Hex]);
                mesh.Surfaces.Add(piece);
                continue;
            }
            var first = (uint)(mesh.PositionsM.Count / 3);
            foreach (var p in pts) mesh.PositionsM.AddRange([(float)p.X, (float)p.Y, (float)p.Z]);
            // Each corner node is the mesh point at its place.
            foreach (var v in sd.Row.Vertices)
                if (a.Nodes.TryGetValue(Hex(v), out var n) && pts.FindIndex(p => (p - V3.Mm(n.Position)).Length < 1e-6) is var k and >= 0)
                    nodeIndex.TryAdd(Hex(v), first + (uint)k);
            var owner = new MeshOwner { Entity = sd.Row.Id.Clone() };
            for (var k = 0; k + 2 < tris.Count; k += 3)
            {
                owner.Elements.Add((uint)(mesh.Triangles.Count / 3));
                mesh.Triangles.AddRange([first + (uint)tris[k], first + (uint)tris[k + 1], first + (uint)tris[k + 2]]);
            }
            mesh.TriangleOwners.Add(owner);
        }
        foreach (var (node, i) in nodeIndex) mesh.Tier1Nodes.Add(new MeshNode { Node = Id(node), MeshIndex = i });
        mesh.Fingerprint = perMember ? Fingerprint([], mesh.Surfaces.Select(x => x.Fingerprint.ToString()))
            : Fingerprint(mesh.PositionsM.Select(v => (double)v), a.Members.Select(m => m.Hex).Concat(a.Surfaces.Select(x => x.Hex)));
        return mesh;
    }

    static EnvelopeResults Envelope(Subscription s, Analysis a)
    {
        var env = new EnvelopeResults();
        var combos = a.Cases.Where(c => c.Combination).ToList();
        env.CombinationsTotal = combos.Count;
        env.CombinationsFolded = combos.Count;
        foreach (var c in combos) env.Corners.Add(new EnvelopeCorner { Id = c.Id.Clone(), Label = c.Name });
        // The peak: the largest displacement of any member station under any case.
        double peak = 0; CaseDef? governor = null; string? peakNode = null;
        foreach (var c in a.Cases)
            foreach (var m in a.Members)
            {
                var mr = a.Results[c.Hex].Members[m.Hex];
                for (var i = 0; i < m.Stations.Length; i++)
                {
                    var d = Analysis.Displacement(m, mr, i).Length;
                    if (d > peak) { peak = d; governor = c; peakNode = m.Stations[i] < 0.5 ? m.A : m.B; }
                }
            }
        env.PeakMagnitudeM = peak;
        if (governor != null) env.PeakGovernor = governor.Id.Clone();
        if (peakNode != null) env.PeakNode = Id(peakNode);
        var parts = s.Quantities.ToHashSet(StringComparer.Ordinal);
        var members = MembersOf(s, a).ToList();
        if (parts.Contains("members"))
            foreach (var m in members)
            {
                var em = new EnvelopeMember { Member = m.Row.Id.Clone() };
                for (var i = 0; i < m.Stations.Length; i++)
                {
                    var st = new EnvelopeStation { Position = m.Stations[i] };
                    for (var k = 0; k < 6; k++)
                    {
                        var vals = a.Cases.Select(c => a.Results[c.Hex].Members[m.Hex].Actions[k][i] * (k >= 3 ? 1000 : 1)).DefaultIfEmpty().ToList();
                        st.Max.Add(vals.Max()); st.Min.Add(vals.Min());
                    }
                    em.Stations.Add(st);
                }
                env.Members.Add(em);
            }
        var nodes = s.Entities.Count == 0 ? a.Members.SelectMany(m => new[] { m.A, m.B }).Distinct().ToList()
            : members.SelectMany(m => new[] { m.A, m.B }).Distinct().ToList();
        if (parts.Contains("reactions"))
            foreach (var n in nodes)
            {
                var rs = a.Cases.Select(c => a.Results[c.Hex].Reactions.TryGetValue(n, out var r) ? r : default).ToList();
                if (rs.Count == 0) continue;
                V3 Max(Func<(V3 F, V3 M), V3> f, bool max) => new(
                    max ? rs.Max(r => f(r).X) : rs.Min(r => f(r).X), max ? rs.Max(r => f(r).Y) : rs.Min(r => f(r).Y), max ? rs.Max(r => f(r).Z) : rs.Min(r => f(r).Z));
                env.Reactions.Add(new EnvelopeReaction { Node = Id(n), ForceMax = Max(r => r.F, true).Wire(), ForceMin = Max(r => r.F, false).Wire(),
                    MomentMax = (Max(r => r.M, true) * 1000).Wire(), MomentMin = (Max(r => r.M, false) * 1000).Wire() });
            }
        if (parts.Contains("nodes"))
            foreach (var n in nodes)
            {
                // Member ends rest on their supports under this rule: their displacement is each
                // member's own end value.
                var at = a.Members.Where(m => m.A == n || m.B == n).SelectMany(m => a.Cases.Select(c =>
                    (c, d: Analysis.Displacement(m, a.Results[c.Hex].Members[m.Hex], m.A == n ? 0 : m.Stations.Length - 1)))).ToList();
                if (at.Count == 0) continue;
                var top = at.MaxBy(x => x.d.Length);
                env.Nodes.Add(new EnvelopeNode { Node = Id(n), MaxMagnitudeM = top.d.Length, Governor = top.c.Id.Clone(),
                    DispMax = new V3(at.Max(x => x.d.X), at.Max(x => x.d.Y), at.Max(x => x.d.Z)).Wire(),
                    DispMin = new V3(at.Min(x => x.d.X), at.Min(x => x.d.Y), at.Min(x => x.d.Z)).Wire() });
            }
        return env;
    }

    static CrossSections CrossSections(Subscription s, Analysis a)
    {
        var cs = new CrossSections();
        var done = new HashSet<string>(StringComparer.Ordinal);
        foreach (var m in MembersOf(s, a).Where(m => m.SectionHex.Length > 0))
        {
            var sec = a.State.Sections.First(x => Hex(x.Id) == m.SectionHex);
            if (done.Add(m.SectionHex) && sec.Profile != null && Outline(sec, a) is { } o) cs.Sections.Add(o);
            var line = new LineSolid { Member = m.Row.Id.Clone(), Section = sec.Id.Clone(),
                OffsetYM = (sec.DefaultLineOffset?.YMm ?? 0) / 1000, OffsetZM = (sec.DefaultLineOffset?.ZMm ?? 0) / 1000 };
            line.Segments.Add(new LineSegment { StartM = m.Pa.Wire(), EndM = m.Pb.Wire(), LocalZ = m.Ez.Wire() });
            cs.Lines.Add(line);
        }
        foreach (var sd in a.Surfaces)
        {
            var sm = sd.Row;
            var sec = sm.Section != null ? a.State.Sections.FirstOrDefault(x => Hex(x.Id) == Hex(sm.Section)) : null;
            var solid = new SurfaceSolid { Member = sm.Id.Clone(), Normal = sd.Ez.Wire(), ThicknessM = sd.Thickness };
            if (sec != null) { solid.Section = sec.Id.Clone(); solid.Designation = sec.Designation.Length > 0 ? sec.Designation : sec.Name; }
            var loop = new MaterialLoop();
            foreach (var p in sd.Corners) loop.PositionsM.AddRange([p.X, p.Y, p.Z]);
            solid.Loops.Add(loop);
            foreach (var op in sm.Openings)
            {
                var hole = new MaterialLoop { Hole = true };
                foreach (var q in op.Outline) { var p = V3.Mm(q); hole.PositionsM.AddRange([p.X, p.Y, p.Z]); }
                solid.Loops.Add(hole);
            }
            cs.Surfaces.Add(solid);
        }
        cs.Fingerprint = Fingerprint(cs.Lines.SelectMany(l => new[] { l.Segments[0].StartM.X, l.Segments[0].EndM.X, l.Segments[0].StartM.Z, l.Segments[0].EndM.Z }),
            cs.Sections.Select(x => x.Designation + x.Outer.Edges.Count));
        return cs;
    }

    public static SectionOutline? Outline(Section sec, Analysis a) => Outline(sec.Profile, a.Tables, sec.Id, sec.Designation.Length > 0 ? sec.Designation : sec.Name);

    public static SectionOutline? Outline(Profile profile, Tables tables, Uuid? id, string designation)
    {
        if (Sections.OutlineOf(profile, tables) is not { } o || o.Outer.Count < 3) return null;
        static OutlineRing Ring(List<(double Y, double Z)> pts)
        {
            var r = new OutlineRing();
            r.Edges.AddRange(pts.Select(p => new OutlineEdge { StartYMm = p.Y, StartZMm = p.Z }));
            return r;
        }
        var so = new SectionOutline { Designation = designation, Outer = Ring(o.Outer) };
        if (id != null) so.Section = id.Clone();
        so.Voids.AddRange(o.Voids.Select(Ring));
        return so;
    }

    /// <summary>The cubic through four values at the start, thirds and end of [t0, t1], as its
    /// coefficients in powers of t, lowest first.</summary>
    static float[] Cubic(double t0, double t1, double[] y)
    {
        var x = new[] { t0, t0 + (t1 - t0) / 3, t0 + 2 * (t1 - t0) / 3, t1 };
        // Newton's divided differences, then the Newton form multiplied out.
        var d = (double[])y.Clone();
        for (var j = 1; j < 4; j++) for (var i = 3; i >= j; i--) d[i] = (d[i] - d[i - 1]) / (x[i] - x[i - j]);
        var c = new[] { d[3], 0, 0, 0 };
        for (var i = 2; i >= 0; i--)
        {
            for (var k = 3; k > 0; k--) c[k] = c[k - 1] - x[i] * c[k];
            c[0] = -x[i] * c[0] + d[i];
        }
        return c.Select(v => (float)v).ToArray();
    }

    /// <summary>One quantity along the members, a cubic between each two stations (the forces and
    /// stresses exact, the displacements straight between stations): per case one curve, for the
    /// envelope a max and a min curve.</summary>
    static SpanFields? Span(Subscription s, Analysis a, string quantity, List<CaseDef> cases)
    {
        var action = Array.IndexOf(Actions, quantity);
        var disp = Array.IndexOf(new[] { "ux", "uy", "uz", "umag" }, quantity);
        var sigma = quantity == "sigma";
        if (action < 0 && disp < 0 && !sigma) return null;
        var envelope = cases.Count > 1 || (s.Envelope && s.Cases.Count == 0 && cases.Count == a.Cases.Count && cases.Count > 1);
        var sf = new SpanFields { Quantity = quantity, Order = 4, Curves = 1, Magnitude = quantity == "umag",
            Unit = action >= 3 ? "N·m" : action >= 0 ? "N" : sigma ? "Pa" : "m" };
        float lo = float.MaxValue, hi = float.MinValue;
        foreach (var m in MembersOf(s, a))
        {
            // The value at point k (start, thirds, end) of span i.
            double Value(CaseDef c, int i, int k, out double b, out double cz)
            {
                var r = a.Results[c.Hex].Members[m.Hex];
                b = 0; cz = 0;
                if (action >= 0) return r.Spans[action][4 * i + k];
                if (sigma)
                {
                    if (m.Props is not { } p) return 0;
                    // Bending stress varies across the section: My on z, Mz on y.
                    b = -r.Spans[5][4 * i + k] / (p.Iz * 1e-12); cz = r.Spans[4][4 * i + k] / (p.Iy * 1e-12);
                    // Read about the centroid: the outline's own axes may sit elsewhere.
                    return r.Spans[0][4 * i + k] / (p.Area * 1e-6) - b * p.Cy / 1000 - cz * p.Cz / 1000;
                }
                double D(int j) { var d = Analysis.Displacement(m, r, j); return disp switch { 0 => d.X, 1 => d.Y, 2 => d.Z, _ => d.Length }; }
                return D(i) + (D(i + 1) - D(i)) * k / 3;
            }
            var piece = new Belnoto.Loopback.V1.SpanPiece();
            var st = m.Stations;
            for (var i = 0; i + 1 < st.Length; i++)
            {
                if (i + 1 < st.Length - 1) piece.TEnd.Add((float)st[i + 1]);
                foreach (var curve in envelope ? new[] { true, false } : new[] { true })
                {
                    // One curve: the case's own value, or the envelope's max or min side.
                    (double V, double B, double C) At(int k)
                    {
                        var vals = cases.Select(c => { var v = Value(c, i, k, out var b, out var cz); return (v, b, cz); }).ToList();
                        return envelope ? (curve ? vals.MaxBy(x => x.v) : vals.MinBy(x => x.v)) : vals[0];
                    }
                    var at = Enumerable.Range(0, 4).Select(At).ToArray();
                    piece.A.AddRange(Cubic(st[i], st[i + 1], at.Select(x => x.V).ToArray()));
                    if (sigma)
                    {
                        piece.B.AddRange(Cubic(st[i], st[i + 1], at.Select(x => x.B).ToArray()));
                        piece.C.AddRange(Cubic(st[i], st[i + 1], at.Select(x => x.C).ToArray()));
                    }
                    // A stress ranges over the section's fibres; the rest is one value.
                    foreach (var (y, z) in sigma && m.Fibres.Count > 0 ? m.Fibres : [(0d, 0d)])
                        foreach (var (v, b, c) in at)
                        {
                            var f = v + b * y + c * z;
                            lo = Math.Min(lo, (float)f); hi = Math.Max(hi, (float)f);
                        }
                }
            }
            var sm = new SpanMember { Member = m.Row.Id.Clone() };
            sm.Pieces.Add(piece);
            sf.Members.Add(sm);
        }
        if (lo <= hi) { sf.RangeMin = lo; sf.RangeMax = hi; }
        return sf;
    }
}
