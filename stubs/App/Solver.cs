// Stands in for the Superstructure app's solver, by the simplest rule: each line member is simply
// supported at its two end nodes and carries only its own loads (member loads, member point loads and
// its self-weight); node loads go straight to the supports at their nodes. Each surface member is a
// one-way slab across its shorter extent bent as a cylinder, simply supported along its two long sides, under the normal
// part of its own loads (surface loads, area loads whose middle lies on it, and its self-weight).
// Combinations add their cases' results by their factors. Forces need no stiffness; deflections use
// the material's E and the section's second moments computed from its profile, or the slab's thickness.
using Belnoto.Model.V1;
using static Superstructure.App.AppState;

namespace Superstructure.App;

public readonly record struct V3(double X, double Y, double Z)
{
    public static V3 operator +(V3 a, V3 b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static V3 operator -(V3 a, V3 b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static V3 operator *(V3 a, double k) => new(a.X * k, a.Y * k, a.Z * k);
    public double Dot(V3 b) => X * b.X + Y * b.Y + Z * b.Z;
    public V3 Cross(V3 b) => new(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
    public double Length => Math.Sqrt(Dot(this));
    public V3 Unit => Length < 1e-12 ? default : this * (1 / Length);
    public static V3 Of(Vec3? v) => v == null ? default : new(v.X, v.Y, v.Z);
    public static V3 Mm(IntVec3? p) => p == null ? default : new(p.X / 1000d, p.Y / 1000d, p.Z / 1000d);
    public Vec3 Wire() => new() { X = X, Y = Y, Z = Z };
}

/// <summary>One load case or combination: its id and name, and for a combination its terms.</summary>
public sealed record CaseDef(Uuid Id, string Hex, string Name, bool Combination, List<(string Case, double Factor)> Terms, LoadCaseKind Kind, LoadCombinationKind ComboKind);

public sealed class MemberDef
{
    public required LineMember Row;
    public required string Hex;
    public required string A, B;
    public required V3 Pa, Pb, Ex, Ey, Ez;
    public double L => (Pb - Pa).Length;
    public Props? Props;
    /// <summary>The outline's corners, m, in the outline's own axes: the fibres a stress is read at.</summary>
    public List<(double Y, double Z)> Fibres = [];
    public double E, Density;
    public string SectionHex = "", Designation = "";
    public double[] Stations = [];
}

/// <summary>A surface member laid out in its own plane: local x along its first edge (or its own
/// local x), z its normal; the strip spans x when the x extent is the shorter one.</summary>
public sealed class SurfaceDef
{
    public required SurfaceMember Row;
    public required string Hex;
    public required List<V3> Corners;
    public required V3 Origin, Ex, Ey, Ez;
    public double X0, X1, Y0, Y1;
    public bool SpansX => X1 - X0 <= Y1 - Y0;
    public double Span => SpansX ? X1 - X0 : Y1 - Y0;
    public double Thickness, E, Nu, Density;
    public double D => E * Math.Pow(Thickness, 3) / (12 * (1 - Nu * Nu));
    public double Area => Math.Abs(Corners.Select((p, k) => (p - Corners[0]).Cross(Corners[(k + 1) % Corners.Count] - Corners[0])).Aggregate(default(V3), (a, b) => a + b).Dot(Ez)) / 2;

    /// <summary>The mesh of the surface: a fan from its middle to its corners, each triangle cut
    /// into a grid of smaller ones; points shared between triangles are kept once.</summary>
    public (List<V3> Points, List<int> Triangles) Grid(int n = 4)
    {
        var points = new List<V3>(); var index = new Dictionary<(long, long, long), int>();
        int At(V3 p)
        {
            var key = ((long)Math.Round(p.X * 1e6), (long)Math.Round(p.Y * 1e6), (long)Math.Round(p.Z * 1e6));
            if (!index.TryGetValue(key, out var i)) { i = points.Count; points.Add(p); index[key] = i; }
            return i;
        }
        var c = Corners.Aggregate(default(V3), (a, b) => a + b) * (1.0 / Corners.Count);
        var tris = new List<int>();
        for (var k = 0; k < Corners.Count; k++)
        {
            var (a, b) = (Corners[k], Corners[(k + 1) % Corners.Count]);
            int P(int i, int j) => At(c + (a - c) * ((double)i / n) + (b - a) * ((double)j / n));
            for (var i = 0; i < n; i++)
                for (var j = 0; j <= i; j++)
                {
                    tris.AddRange([P(i, j), P(i + 1, j), P(i + 1, j + 1)]);
                    if (j < i) tris.AddRange([P(i, j), P(i + 1, j + 1), P(i, j + 1)]);
                }
        }
        return (points, tris);
    }

    /// <summary>The strip's values at a point under a normal load q (N/m², along local z): the
    /// displacement (m) and rotation (rad) as vectors, and every surface quantity by its key.</summary>
    public (V3 U, V3 R, Dictionary<string, double> Values) At(V3 p, double q)
    {
        var L = Span;
        var s = Math.Clamp(SpansX ? (p - Origin).Dot(Ex) - X0 : (p - Origin).Dot(Ey) - Y0, 0, L);
        // Sagging is positive: a load against the normal bends the slab's underside into tension.
        // A strip bent into a cylinder: the other way round, the moment is ν times as large.
        var m = -q * s * (L - s) / 2;
        var mo = Nu * m;
        var v = -q * (L / 2 - s);
        var w = D > 0 ? q * s * (L * L * L - 2 * L * s * s + s * s * s) / (24 * D) : 0;
        var slope = D > 0 ? q * (L * L * L - 6 * L * s * s + 4 * s * s * s) / (24 * D) : 0;
        var u = Ez * w;
        var r = SpansX ? Ey * -slope : Ex * slope;
        var t = Thickness > 0 ? Thickness : 1;
        // Stresses at the top face along the span and across it; the bottom face has them turned round.
        var (sx, sy) = (-6 * m / (t * t), -6 * mo / (t * t));
        var (s1, s2) = (Math.Max(sx, sy), Math.Min(sx, sy));
        var mises = Math.Sqrt(sx * sx - sx * sy + sy * sy);
        var values = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
        {
            ["ux"] = u.X, ["uy"] = u.Y, ["uz"] = u.Z, ["umag"] = u.Length,
            ["rx"] = r.X, ["ry"] = r.Y, ["rz"] = r.Z, ["rmag"] = r.Length,
            ["Nxx"] = 0, ["Nyy"] = 0, ["Nxy"] = 0, ["Mxy"] = 0,
            ["Mxx"] = SpansX ? m : mo, ["Myy"] = SpansX ? mo : m,
            ["Qx"] = SpansX ? v : 0, ["Qy"] = SpansX ? 0 : v,
            ["woodArmerX"] = SpansX ? m : mo, ["woodArmerY"] = SpansX ? mo : m,
            ["sigma1Top"] = s1, ["sigma2Top"] = s2, ["sigma1Bot"] = -s2, ["sigma2Bot"] = -s1,
            ["vonMisesTop"] = mises, ["vonMisesCentre"] = 0, ["vonMisesBot"] = mises,
        };
        return (u, r, values);
    }
}

/// <summary>A member's results under one case: the six actions (N, Vy, Vz, T, My, Mz in N and N·m),
/// the local displacements (m) and slopes at its stations, and its end reactions. Between two stations
/// the actions are cubics at most: each span between stations also keeps them at its start (just past
/// a point load there), its thirds and its end, which fix the cubic.</summary>
public sealed class MemberResult
{
    public required double[][] Actions;   // [6][stations]
    public required double[][] Spans;     // [6][4 × (stations - 1)]
    public required double[][] Disp;      // [3][stations] local ux, uy, uz
    public required double[][] Slope;     // [3][stations] torsion 0, about y, about z
    public V3 ForceA, ForceB, MomentA;

    public static MemberResult Zero(int n) => new()
    {
        Actions = Enumerable.Range(0, 6).Select(_ => new double[n]).ToArray(),
        Spans = Enumerable.Range(0, 6).Select(_ => new double[4 * Math.Max(0, n - 1)]).ToArray(),
        Disp = Enumerable.Range(0, 3).Select(_ => new double[n]).ToArray(),
        Slope = Enumerable.Range(0, 3).Select(_ => new double[n]).ToArray(),
    };

    public void Add(MemberResult o, double k)
    {
        for (var i = 0; i < 6; i++) for (var s = 0; s < Actions[i].Length; s++) Actions[i][s] += k * o.Actions[i][s];
        for (var i = 0; i < 6; i++) for (var s = 0; s < Spans[i].Length; s++) Spans[i][s] += k * o.Spans[i][s];
        for (var i = 0; i < 3; i++) for (var s = 0; s < Disp[i].Length; s++) { Disp[i][s] += k * o.Disp[i][s]; Slope[i][s] += k * o.Slope[i][s]; }
        ForceA += o.ForceA * k; ForceB += o.ForceB * k; MomentA += o.MomentA * k;
    }
}

public sealed class CaseResult
{
    public Dictionary<string, MemberResult> Members { get; } = new(StringComparer.Ordinal);
    public Dictionary<string, (V3 Force, V3 Moment)> Reactions { get; } = new(StringComparer.Ordinal);
    /// <summary>Each surface member's normal load, N/m² along its local z.</summary>
    public Dictionary<string, double> Pressures { get; } = new(StringComparer.Ordinal);
    public List<string> Notices { get; } = new();
}

public sealed class Analysis
{
    public const int Segments = 16;
    public Tier1State State { get; }
    public Tables Tables { get; }
    public Dictionary<string, Node> Nodes { get; } = new(StringComparer.Ordinal);
    public List<MemberDef> Members { get; } = new();
    public List<SurfaceDef> Surfaces { get; } = new();
    public List<CaseDef> Cases { get; } = new();
    public Dictionary<string, CaseResult> Results { get; } = new(StringComparer.Ordinal);
    public List<string> Skipped { get; } = new();

    public Analysis(Tier1State s, Tables tables)
    {
        State = s; Tables = tables;
        foreach (var n in s.Nodes) Nodes[Hex(n.Id)] = n;
        var sections = s.Sections.ToDictionary(x => Hex(x.Id), StringComparer.Ordinal);
        var materials = s.Materials.ToDictionary(x => Hex(x.Id), StringComparer.Ordinal);
        foreach (var m in s.LineMembers)
        {
            if (m.Vertices.Count < 2 || !Nodes.TryGetValue(Hex(m.Vertices[0]), out var na) || !Nodes.TryGetValue(Hex(m.Vertices[^1]), out var nb))
            { Skipped.Add($"member {Hex(m.Id)} has no two end nodes; left out of the solve"); continue; }
            var pa = V3.Mm(na.Position); var pb = V3.Mm(nb.Position);
            var ex = (pb - pa).Unit;
            if (ex.Length == 0) { Skipped.Add($"member {Hex(m.Id)} has no length; left out of the solve"); continue; }
            // Local z: the member's own, else world Z (world X for a vertical member), square to the axis.
            var up = V3.Of(m.LocalZ);
            if (up.Length == 0) up = Math.Abs(ex.Z) > 0.999 ? new V3(1, 0, 0) : new V3(0, 0, 1);
            var ez = (up - ex * up.Dot(ex)).Unit;
            var ey = ez.Cross(ex);
            var d = new MemberDef { Row = m, Hex = Hex(m.Id), A = Hex(na.Id), B = Hex(nb.Id), Pa = pa, Pb = pb, Ex = ex, Ey = ey, Ez = ez };
            if (m.Section != null && sections.TryGetValue(Hex(m.Section), out var sec))
            {
                d.SectionHex = Hex(sec.Id);
                d.Designation = sec.Designation.Length > 0 ? sec.Designation : sec.Name;
                if (sec.Profile != null)
                {
                    d.Props = Sections.Of(sec.Profile, tables, out _);
                    d.Fibres = Sections.OutlineOf(sec.Profile, tables)?.Outer.Select(q => (q.Y / 1000, q.Z / 1000)).ToList() ?? [];
                }
                if (sec.Material != null && materials.TryGetValue(Hex(sec.Material), out var mat) && mat.Props != null)
                { d.E = mat.Props.YoungModulus * 1e6; d.Density = mat.Props.Density; }
            }
            Members.Add(d);
        }
        foreach (var sm in s.SurfaceMembers)
        {
            var corners = sm.Vertices.Select(v => Nodes.TryGetValue(Hex(v), out var n) ? V3.Mm(n.Position) : (V3?)null).ToList();
            if (corners.Count < 3 || corners.Any(p => p == null)) { Skipped.Add($"surface member {Hex(sm.Id)} has no three corner nodes; left out of the solve"); continue; }
            var pts = corners.Select(p => p!.Value).ToList();
            var normal = pts.Select((p, k) => p.Cross(pts[(k + 1) % pts.Count])).Aggregate(default(V3), (a, b) => a + b).Unit;
            var ex = V3.Of(sm.LocalX);
            if (ex.Length == 0) ex = pts[1] - pts[0];
            ex = (ex - normal * ex.Dot(normal)).Unit;
            if (normal.Length == 0 || ex.Length == 0) { Skipped.Add($"surface member {Hex(sm.Id)} has no area; left out of the solve"); continue; }
            var sd = new SurfaceDef { Row = sm, Hex = Hex(sm.Id), Corners = pts, Origin = pts[0], Ex = ex, Ey = normal.Cross(ex), Ez = normal };
            sd.X0 = pts.Min(p => (p - sd.Origin).Dot(sd.Ex)); sd.X1 = pts.Max(p => (p - sd.Origin).Dot(sd.Ex));
            sd.Y0 = pts.Min(p => (p - sd.Origin).Dot(sd.Ey)); sd.Y1 = pts.Max(p => (p - sd.Origin).Dot(sd.Ey));
            if (sm.Section != null && sections.TryGetValue(Hex(sm.Section), out var sec))
            {
                sd.Thickness = (sec.Props?.Thickness ?? 0) / 1000;
                if (sec.Material != null && materials.TryGetValue(Hex(sec.Material), out var mat) && mat.Props != null)
                { sd.E = mat.Props.YoungModulus * 1e6; sd.Nu = mat.Props.PoissonRatio; sd.Density = mat.Props.Density; }
            }
            Surfaces.Add(sd);
        }
        foreach (var c in s.LoadCases)
            Cases.Add(new CaseDef(c.Id, Hex(c.Id), c.Name, false, [], c.Kind, LoadCombinationKind.Unspecified));
        foreach (var c in s.LoadCombinations)
            Cases.Add(new CaseDef(c.Id, Hex(c.Id), c.Name, true, c.Terms.Select(t => (Hex(t.LoadCase), t.Factor)).ToList(), LoadCaseKind.Unspecified, c.Kind));

        // Stations: even steps, every point where a point load sits and where a line load starts or
        // ends, so jumps and kinks fall on a station.
        foreach (var d in Members)
        {
            var at = Enumerable.Range(0, Segments + 1).Select(i => (double)i / Segments)
                .Concat(s.MemberPointLoads.Where(p => Hex(p.Member) == d.Hex).Select(p => Math.Clamp(p.Position, 0, 1)))
                .Concat(s.MemberLoads.Where(l => Hex(l.Member) == d.Hex && l.PositionRangeEnd > l.PositionRangeStart)
                    .SelectMany(l => new[] { Math.Clamp(l.PositionRangeStart, 0, 1), Math.Clamp(l.PositionRangeEnd, 0, 1) }));
            d.Stations = at.Select(t => Math.Round(t, 9)).Distinct().OrderBy(t => t).ToArray();
        }
        foreach (var c in Cases.Where(c => !c.Combination)) Results[c.Hex] = SolveCase(c);
        foreach (var c in Cases.Where(c => c.Combination))
        {
            var r = new CaseResult();
            foreach (var d in Members) r.Members[d.Hex] = MemberResult.Zero(d.Stations.Length);
            foreach (var sd in Surfaces) r.Pressures[sd.Hex] = 0;
            foreach (var (cs, k) in c.Terms)
            {
                if (!Results.TryGetValue(cs, out var part)) { r.Notices.Add($"combination {c.Name} names a case the model does not hold"); continue; }
                foreach (var (m, mr) in part.Members) r.Members[m].Add(mr, k);
                foreach (var (sm, q) in part.Pressures) r.Pressures[sm] += k * q;
                foreach (var (n, (f, mo)) in part.Reactions)
                {
                    var (f0, m0) = r.Reactions.TryGetValue(n, out var was) ? was : (default, default);
                    r.Reactions[n] = (f0 + f * k, m0 + mo * k);
                }
            }
            Results[c.Hex] = r;
        }
    }

    V3 Gravity()
    {
        var g = V3.Of(State.ModelSettings?.Gravity);
        // A direction alone (a unit vector) is scaled to 9.81 m/s².
        return g.Length == 0 ? new V3(0, 0, -9.81) : g.Length < 2 ? g.Unit * 9.81 : g;
    }

    CaseResult SolveCase(CaseDef c)
    {
        var r = new CaseResult();
        var row = State.LoadCases.First(x => Hex(x.Id) == c.Hex);
        foreach (var d in Members)
        {
            var L = d.L;
            // Distributed loads as (from, to) in metres with global start and end intensities in N/m.
            var lines = new List<(double S0, double S1, V3 Q0, V3 Q1)>();
            var points = new List<(double S, V3 F, V3 M)>();
            foreach (var ml in State.MemberLoads.Where(x => Hex(x.Member) == d.Hex && Hex(x.LoadCase) == c.Hex))
            {
                var (t0, t1) = ml.PositionRangeEnd > ml.PositionRangeStart ? (ml.PositionRangeStart, ml.PositionRangeEnd) : (0d, 1d);
                lines.Add((t0 * L, t1 * L, V3.Of(ml.IntensityStart) * 1000, V3.Of(ml.IntensityEnd) * 1000));
            }
            foreach (var pl in State.MemberPointLoads.Where(x => Hex(x.Member) == d.Hex && Hex(x.LoadCase) == c.Hex))
                points.Add((Math.Clamp(pl.Position, 0, 1) * L, V3.Of(pl.Force), V3.Of(pl.Moment) * 0.001));
            if (row.SelfWeightFactor != 0)
            {
                if (d.Props != null && d.Density > 0)
                {
                    var w = Gravity() * (row.SelfWeightFactor * d.Density * d.Props.Area * 1e-6);
                    lines.Add((0, L, w, w));
                }
                else r.Notices.Add($"member {d.Hex} has no section area or density, so it carries no self-weight");
            }
            r.Members[d.Hex] = SolveMember(d, lines, points);
        }
        // Surfaces: the normal part of their own loads, and of area loads whose middle lies on them.
        var carried = new HashSet<string>(StringComparer.Ordinal);
        foreach (var sd in Surfaces)
        {
            var q = 0d;
            // A surface load's pressure pushes onto the face its normal leaves, as an area load's pushes down.
            foreach (var sl in State.SurfaceLoads.Where(x => Hex(x.Surface) == sd.Hex && Hex(x.LoadCase) == c.Hex))
            { q -= V3.Of(sl.Values).Z * 1e6; carried.Add(Hex(sl.Id)); }
            foreach (var al in State.AreaLoads.Where(x => Hex(x.LoadCase) == c.Hex && x.Polygon.Count >= 3))
            {
                var middle = al.Polygon.Select(V3.Mm).Aggregate(default(V3), (a, b) => a + b) * (1.0 / al.Polygon.Count);
                if (!Inside(sd, middle)) continue;
                var dir = V3.Of(al.Direction).Length == 0 ? new V3(0, 0, -1) : V3.Of(al.Direction).Unit;
                q += dir.Dot(sd.Ez) * al.Pressure * 1e6;
                carried.Add(Hex(al.Id));
            }
            if (row.SelfWeightFactor != 0)
            {
                if (sd.Thickness > 0 && sd.Density > 0) q += Gravity().Dot(sd.Ez) * row.SelfWeightFactor * sd.Density * sd.Thickness;
                else r.Notices.Add($"surface member {sd.Hex} has no thickness or density, so it carries no self-weight");
            }
            r.Pressures[sd.Hex] = q;
        }
        // Reactions: each member's end forces on its end nodes, and node loads straight to their nodes.
        void React(string node, V3 f, V3 m)
        {
            var (f0, m0) = r.Reactions.TryGetValue(node, out var was) ? was : (default, default);
            r.Reactions[node] = (f0 + f, m0 + m);
        }
        foreach (var d in Members)
        {
            var mr = r.Members[d.Hex];
            React(d.A, mr.ForceA, mr.MomentA);
            React(d.B, mr.ForceB, default);
        }
        // A slab's load goes to its corners in equal parts.
        foreach (var sd in Surfaces)
            foreach (var v in sd.Row.Vertices)
                React(Hex(v), sd.Ez * (-r.Pressures[sd.Hex] * sd.Area / sd.Row.Vertices.Count), default);
        foreach (var nl in State.NodeLoads.Where(x => Hex(x.LoadCase) == c.Hex))
            foreach (var n in nl.Nodes)
                React(Hex(n), V3.Of(nl.Force) * -1, V3.Of(nl.Moment) * -0.001);
        var ignored = State.SurfaceLoads.Count(x => Hex(x.LoadCase) == c.Hex && !carried.Contains(Hex(x.Id)))
            + State.AreaLoads.Count(x => Hex(x.LoadCase) == c.Hex && !carried.Contains(Hex(x.Id)))
            + State.FreePointLoads.Count(x => Hex(x.LoadCase) == c.Hex) + State.FreeLineLoads.Count(x => Hex(x.LoadCase) == c.Hex)
            + State.SurfaceLineLoads.Count(x => Hex(x.LoadCase) == c.Hex) + State.SettlementLoads.Count(x => Hex(x.LoadCase) == c.Hex);
        if (ignored > 0) r.Notices.Add($"{ignored} loads of {c.Name} sit on no member; the stand-in's simple rule does not carry them");
        return r;
    }

    /// <summary>Whether a point lies on the surface: near its plane and within its corners.</summary>
    static bool Inside(SurfaceDef sd, V3 p)
    {
        if (Math.Abs((p - sd.Origin).Dot(sd.Ez)) > 0.01) return false;
        var inside = false;
        var (py, pz) = ((p - sd.Origin).Dot(sd.Ex), (p - sd.Origin).Dot(sd.Ey));
        for (int i = 0, j = sd.Corners.Count - 1; i < sd.Corners.Count; j = i++)
        {
            var (ay, az) = ((sd.Corners[i] - sd.Origin).Dot(sd.Ex), (sd.Corners[i] - sd.Origin).Dot(sd.Ey));
            var (by, bz) = ((sd.Corners[j] - sd.Origin).Dot(sd.Ex), (sd.Corners[j] - sd.Origin).Dot(sd.Ey));
            if ((az > pz) != (bz > pz) && py < (by - ay) * (pz - az) / (bz - az) + ay) inside = !inside;
        }
        return inside;
    }

    // Three-point Gauss: exact for the quadratics integrated here.
    static readonly (double X, double W)[] Gauss = [(-Math.Sqrt(0.6), 5.0 / 9), (0, 8.0 / 9), (Math.Sqrt(0.6), 5.0 / 9)];

    static double Integrate(double a, double b, Func<double, double> f)
        => b <= a ? 0 : Gauss.Sum(g => g.W * f((a + b) / 2 + (b - a) / 2 * g.X)) * (b - a) / 2;

    MemberResult SolveMember(MemberDef d, List<(double S0, double S1, V3 Q0, V3 Q1)> lines, List<(double S, V3 F, V3 M)> points)
    {
        var L = d.L; var n = d.Stations.Length;
        var r = MemberResult.Zero(n);
        static V3 Q((double S0, double S1, V3 Q0, V3 Q1) l, double s) => l.S1 <= l.S0 ? l.Q0 : l.Q0 + (l.Q1 - l.Q0) * ((s - l.S0) / (l.S1 - l.S0));
        // The load left of x, and its first moment about x, as global vectors.
        // With past, a point load at x counts as left of it.
        V3 Left(double x, bool past = false) => lines.Aggregate(default(V3), (acc, l) => acc + new V3(
                Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).X), Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).Y), Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).Z)))
            + points.Where(p => past ? p.S < x + 1e-12 : p.S < x - 1e-12).Aggregate(default(V3), (acc, p) => acc + p.F);
        V3 LeftMoment(double x, bool past = false) => lines.Aggregate(default(V3), (acc, l) => acc + new V3(
                Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).X * (x - s)), Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).Y * (x - s)), Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).Z * (x - s))))
            + points.Where(p => past ? p.S < x + 1e-12 : p.S < x - 1e-12).Aggregate(default(V3), (acc, p) => acc + p.F * (x - p.S));
        var total = Left(L + 1);
        var momentAboutA = lines.Aggregate(default(V3), (acc, l) => acc + new V3(Integrate(l.S0, l.S1, s => Q(l, s).X * s), Integrate(l.S0, l.S1, s => Q(l, s).Y * s), Integrate(l.S0, l.S1, s => Q(l, s).Z * s)))
            + points.Aggregate(default(V3), (acc, p) => acc + p.F * p.S);
        // Transverse reactions from moments about each end; the axial load all goes to end A.
        var fb = momentAboutA * (-1 / L);
        var fa = total * -1 - fb;
        var (fbY, fbZ) = (fb.Dot(d.Ey), fb.Dot(d.Ez));
        var faX = -total.Dot(d.Ex);
        r.ForceA = d.Ey * fa.Dot(d.Ey) + d.Ez * fa.Dot(d.Ez) + d.Ex * faX;
        r.ForceB = d.Ey * fbY + d.Ez * fbZ;
        var torque = points.Aggregate(0d, (acc, p) => acc + p.M.Dot(d.Ex));
        r.MomentA = d.Ex * -torque;
        void Put(double[][] into, int i, double x, bool past)
        {
            var left = Left(x, past); var lm = LeftMoment(x, past);
            var v = fa + left;                       // force of everything left of x
            var m = fa * x + lm;                      // its moment about x
            into[0][i] = -(left.Dot(d.Ex) + faX);
            into[1][i] = v.Dot(d.Ey);
            into[2][i] = v.Dot(d.Ez);
            into[3][i] = points.Where(p => p.S > x + 1e-12).Sum(p => p.M.Dot(d.Ex));
            into[4][i] = m.Dot(d.Ez);
            into[5][i] = m.Dot(d.Ey);
        }
        for (var i = 0; i < n; i++) Put(r.Actions, i, d.Stations[i] * L, false);
        for (var i = 0; i + 1 < n; i++)
        {
            var (x0, x1) = (d.Stations[i] * L, d.Stations[i + 1] * L);
            for (var k = 0; k < 4; k++) Put(r.Spans, 4 * i + k, x0 + (x1 - x0) * k / 3, k == 0);
        }
        // Deflections: the curvature M/EI integrated twice between the two pinned ends; the axial
        // strain N/EA once from end A.
        if (d.Props is { } p && d.E > 0)
        {
            double eiY = d.E * p.Iy * 1e-12, eiZ = d.E * p.Iz * 1e-12, ea = d.E * p.Area * 1e-6;
            (double[] w, double[] slope) Bend(double[] moment, double ei)
            {
                var slope = new double[n]; var w = new double[n];
                for (var i = 1; i < n; i++)
                {
                    var h = (d.Stations[i] - d.Stations[i - 1]) * L;
                    slope[i] = slope[i - 1] + h * (moment[i] + moment[i - 1]) / (2 * ei);
                    w[i] = w[i - 1] + h * (slope[i] + slope[i - 1]) / 2;
                }
                var end = w[n - 1];
                for (var i = 0; i < n; i++) { w[i] -= end * d.Stations[i]; slope[i] -= end / L; }
                return (w, slope);
            }
            var (wz, sz) = Bend(r.Actions[4], eiY);
            var (wy, sy) = Bend(r.Actions[5], eiZ);
            r.Disp[2] = wz; r.Disp[1] = wy; r.Slope[1] = sz.Select(v => -v).ToArray(); r.Slope[2] = sy;
            for (var i = 1; i < n; i++)
                r.Disp[0][i] = r.Disp[0][i - 1] + (d.Stations[i] - d.Stations[i - 1]) * L * (r.Actions[0][i] + r.Actions[0][i - 1]) / (2 * ea);
        }
        return r;
    }

    /// <summary>A member's global displacement (m) at station i under a result.</summary>
    public static V3 Displacement(MemberDef d, MemberResult r, int i) => d.Ex * r.Disp[0][i] + d.Ey * r.Disp[1][i] + d.Ez * r.Disp[2][i];
    public static V3 Rotation(MemberDef d, MemberResult r, int i) => d.Ey * r.Slope[1][i] + d.Ez * r.Slope[2][i];
}
