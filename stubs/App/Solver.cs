// Stands in for the Superstructure app's solver, by the simplest rule: each line member is simply
// supported at its two end nodes and carries only its own loads (member loads, member point loads and
// its self-weight); node loads go straight to the supports at their nodes. Combinations add their
// cases' results by their factors. Forces need no stiffness; deflections use the material's E and
// the section's second moments computed from its profile.
using Belnoto.Model.V1;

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
    public double E, Density;
    public string SectionHex = "", Designation = "";
    public double[] Stations = [];
}

/// <summary>A member's results under one case: the six actions (N, Vy, Vz, T, My, Mz in N and N·m),
/// the local displacements (m) and slopes at its stations, and its end reactions.</summary>
public sealed class MemberResult
{
    public required double[][] Actions;   // [6][stations]
    public required double[][] Disp;      // [3][stations] local ux, uy, uz
    public required double[][] Slope;     // [3][stations] torsion 0, about y, about z
    public V3 ForceA, ForceB, MomentA;

    public static MemberResult Zero(int n) => new()
    {
        Actions = Enumerable.Range(0, 6).Select(_ => new double[n]).ToArray(),
        Disp = Enumerable.Range(0, 3).Select(_ => new double[n]).ToArray(),
        Slope = Enumerable.Range(0, 3).Select(_ => new double[n]).ToArray(),
    };

    public void Add(MemberResult o, double k)
    {
        for (var i = 0; i < 6; i++) for (var s = 0; s < Actions[i].Length; s++) Actions[i][s] += k * o.Actions[i][s];
        for (var i = 0; i < 3; i++) for (var s = 0; s < Disp[i].Length; s++) { Disp[i][s] += k * o.Disp[i][s]; Slope[i][s] += k * o.Slope[i][s]; }
        ForceA += o.ForceA * k; ForceB += o.ForceB * k; MomentA += o.MomentA * k;
    }
}

public sealed class CaseResult
{
    public Dictionary<string, MemberResult> Members { get; } = new(StringComparer.Ordinal);
    public Dictionary<string, (V3 Force, V3 Moment)> Reactions { get; } = new(StringComparer.Ordinal);
    public List<string> Notices { get; } = new();
}

public sealed class Analysis
{
    public const int Segments = 16;
    public Tier1State State { get; }
    public Tables Tables { get; }
    public Dictionary<string, Node> Nodes { get; } = new(StringComparer.Ordinal);
    public List<MemberDef> Members { get; } = new();
    public List<CaseDef> Cases { get; } = new();
    public Dictionary<string, CaseResult> Results { get; } = new(StringComparer.Ordinal);
    public List<string> Skipped { get; } = new();

    static string Hex(Uuid? u) => u == null ? "" : AppState.Hex(u.Value);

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
                if (sec.Profile != null) d.Props = Sections.Of(sec.Profile, tables, out _);
                if (sec.Material != null && materials.TryGetValue(Hex(sec.Material), out var mat) && mat.Props != null)
                { d.E = mat.Props.YoungModulus * 1e6; d.Density = mat.Props.Density; }
            }
            Members.Add(d);
        }
        foreach (var c in s.LoadCases)
            Cases.Add(new CaseDef(c.Id, Hex(c.Id), c.Name, false, [], c.Kind, LoadCombinationKind.Unspecified));
        foreach (var c in s.LoadCombinations)
            Cases.Add(new CaseDef(c.Id, Hex(c.Id), c.Name, true, c.Terms.Select(t => (Hex(t.LoadCase), t.Factor)).ToList(), LoadCaseKind.Unspecified, c.Kind));

        // Stations: even steps, and every point where a point load sits, so jumps fall on a station.
        foreach (var d in Members)
        {
            var at = Enumerable.Range(0, Segments + 1).Select(i => (double)i / Segments)
                .Concat(s.MemberPointLoads.Where(p => Hex(p.Member) == d.Hex).Select(p => Math.Clamp(p.Position, 0, 1)));
            d.Stations = at.Select(t => Math.Round(t, 9)).Distinct().OrderBy(t => t).ToArray();
        }
        foreach (var c in Cases.Where(c => !c.Combination)) Results[c.Hex] = SolveCase(c);
        foreach (var c in Cases.Where(c => c.Combination))
        {
            var r = new CaseResult();
            foreach (var d in Members) r.Members[d.Hex] = MemberResult.Zero(d.Stations.Length);
            foreach (var (cs, k) in c.Terms)
            {
                if (!Results.TryGetValue(cs, out var part)) { r.Notices.Add($"combination {c.Name} names a case the model does not hold"); continue; }
                foreach (var (m, mr) in part.Members) r.Members[m].Add(mr, k);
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
        foreach (var nl in State.NodeLoads.Where(x => Hex(x.LoadCase) == c.Hex))
            foreach (var n in nl.Nodes)
                React(Hex(n), V3.Of(nl.Force) * -1, V3.Of(nl.Moment) * -0.001);
        var ignored = State.SurfaceLoads.Count(x => Hex(x.LoadCase) == c.Hex) + State.AreaLoads.Count(x => Hex(x.LoadCase) == c.Hex)
            + State.FreePointLoads.Count(x => Hex(x.LoadCase) == c.Hex) + State.FreeLineLoads.Count(x => Hex(x.LoadCase) == c.Hex)
            + State.SurfaceLineLoads.Count(x => Hex(x.LoadCase) == c.Hex) + State.SettlementLoads.Count(x => Hex(x.LoadCase) == c.Hex);
        if (ignored > 0) r.Notices.Add($"{ignored} loads of {c.Name} sit on no line member; the stand-in's simple rule does not carry them");
        return r;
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
        V3 Left(double x) => lines.Aggregate(default(V3), (acc, l) => acc + new V3(
                Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).X), Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).Y), Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).Z)))
            + points.Where(p => p.S < x - 1e-12).Aggregate(default(V3), (acc, p) => acc + p.F);
        V3 LeftMoment(double x) => lines.Aggregate(default(V3), (acc, l) => acc + new V3(
                Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).X * (x - s)), Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).Y * (x - s)), Integrate(l.S0, Math.Min(l.S1, x), s => Q(l, s).Z * (x - s))))
            + points.Where(p => p.S < x - 1e-12).Aggregate(default(V3), (acc, p) => acc + p.F * (x - p.S));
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
        for (var i = 0; i < n; i++)
        {
            var x = d.Stations[i] * L;
            var left = Left(x); var lm = LeftMoment(x);
            var v = fa + left;                       // force of everything left of x
            var m = fa * x + lm;                      // its moment about x
            r.Actions[0][i] = -(left.Dot(d.Ex) + faX);
            r.Actions[1][i] = v.Dot(d.Ey);
            r.Actions[2][i] = v.Dot(d.Ez);
            r.Actions[3][i] = points.Where(p => p.S > x + 1e-12).Sum(p => p.M.Dot(d.Ex));
            r.Actions[4][i] = m.Dot(d.Ez);
            r.Actions[5][i] = m.Dot(d.Ey);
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
