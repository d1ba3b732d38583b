/*
 * Reads a model's results for one chosen load case or envelope and outputs the six internal forces
 * along line members as Grasshopper trees. SolveInstance asks the app for member forces, picks the
 * reading places on each member from its span fields, and asks again for end forces for members
 * that have no span data. Order then groups members into lines, one output branch each, and each
 * reading's place on its member is mapped onto that line's 0 to 1 parameter. Governing combination
 * names are filled in only for an envelope.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

public sealed class MemberForcesComponent : AskingComponent
{
    public MemberForcesComponent() : base(
        "Member forces", "Forces", "Get the internal forces along the line members.",
        "Superstructure", Superstructure.Contracts.Ribbon.Group("Results")) { }

    public override Guid ComponentGuid => new("bc18834e-c83d-468a-bbcf-223abf6b29a5");

    protected override Bitmap? Icon => Icons.Get("member_forces");
    public override GH_Exposure Exposure => GH_Exposure.quarternary;

    protected override void RegisterInputParams(GH_InputParamManager p)
    {
        p.AddParameter(ModelParam.Named("Model to read."));

        p.AddParameter(ResultsInput.CaseParam(ResultKind.Uls));
        p.AddParameter(new LineMemberParam(), "Line members", Nicknames.Of("Line member"),
            "Only these line members, one branch each. Default: all.", GH_ParamAccess.list);

        var values = ResultValues.Inputs;
        p.AddParameter(ChoiceInput.Make(values[1].Item1, values[1].Item2, "Where" +
            " the values are read: where each force is largest and smallest (Peaks), the ends, turning" +
            " points and jumps (Turns), at a spacing (Interval), or all of those and the zero crossings (All)",
            ResultValues.Show, ValueShow.All));
        p.AddNumberParameter(values[2].Item1, values[2].Item2, "Distance between values along a member," +
            " in the length unit. Interval only. Default: 1 m.", GH_ParamAccess.item);

        // An empty member list means all members, and an unset interval keeps the default set in
        // SolveInstance.
        p[2].Optional = true;
        p[4].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager p)
    {
        var F = Superstructure.Contracts.ResultUnits.Kilonewton;
        var M = Superstructure.Contracts.ResultUnits.KilonewtonMetre;

        p.AddNumberParameter(ResultsInput.WithUnit("N", F), "N",
            "Axial force. One branch per member, the six forces read at the" +
            " same places.", GH_ParamAccess.tree);
        p.AddNumberParameter(ResultsInput.WithUnit("Vy", F), "Vy", "Shear along local y.",
            GH_ParamAccess.tree);
        p.AddNumberParameter(ResultsInput.WithUnit("Vz", F), "Vz", "Shear along local z.",
            GH_ParamAccess.tree);

        p.AddNumberParameter(ResultsInput.WithUnit("T", M), "T", "Torsion.",
            GH_ParamAccess.tree);
        p.AddNumberParameter(ResultsInput.WithUnit("My", M), "My", "Bending about local y.",
            GH_ParamAccess.tree);
        p.AddNumberParameter(ResultsInput.WithUnit("Mz", M), "Mz", "Bending about local z.",
            GH_ParamAccess.tree);

        p.AddNumberParameter("Parameters", "t", "Parameter of each value along the" +
            " member, 0 at its start to 1 at its end.", GH_ParamAccess.tree);
        p.AddTextParameter("Governing", "G", "Combination governing each force at each value," +
            " one branch per member and force. Envelope only.",
            GH_ParamAccess.tree);
    }

    protected override void SolveInstance(IGH_DataAccess da)
    {
        var doc = OnPingDocument();
        var handle = ResultsInput.Handle(this, da, 0);
        if (handle is null) return;

        var members = new List<LineMemberGoo>();
        da.GetDataList(2, members);
        var valuesShow = ChoiceInput.Read(this, da, 3, ResultValues.Show) ?? ValueShow.All;
        var metresPerLength = DefinitionSettings.Of(doc).MetresPerLength;
        // The default interval is 1 m in model length units, e.g. 0.001 metres per length
        // (millimetres) gives 1000; GetData leaves it unchanged when input 4 is empty.
        var interval = 1.0 / metresPerLength;
        da.GetData(4, ref interval);

        var ids = ResultsInput.MemberIds(this, da, 2, handle);

        var clock = SolveClock.Start();
        // Asks the app for member forces of the wanted ids and the chosen case, then waits; a null
        // reply ends the solve with nothing output.
        var results = this.AskAndWait(handle, da, 1, chosen =>
            Want(handle, ResultWant.MemberForces, null, ids, chosen));
        clock?.Mark("the app's answer");
        if (results is null) return;

        // An empty Tick means the model has not been solved yet, so there is nothing to read.
        if (results.Tick.Length == 0)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "No results yet.");
            return;
        }

        var sel = ResultsInput.Select(this, da, 1, results);
        if (sel is null) return;
        ResultsInput.Show(this, sel, ResultKind.Uls);

        // Span fields are keyed by the case id, or by "envelope" when an envelope is selected.
        var fieldKey = sel.Envelope ? "envelope" : sel.Case.Id;
        if (!results.SpanFields.TryGetValue(fieldKey, out var byQuantity)
            || results.CrossSections is null)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                "The member forces are not in yet; they come with the next solve.");
            return;
        }
        // If every piece is a surface there are no line members to read along.
        if (!results.CrossSections.Pieces.Any(p => !p.Surface))
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The model has no line members.");
            return;
        }

        // The six forces in output order; a force the results lack stays null.
        var outputs = new[] { "N", "Vy", "Vz", "T", "My", "Mz" }
            .Select(q => byQuantity.TryGetValue(q, out var a) ? a : null)
            .ToArray();

        // A side is passed only for envelopes; for a single case the reading helpers get null.
        var side = sel.Envelope ? (EnvelopeReduction?)sel.Side : null;

        // Per member id: each reading's position X, its six forces in output order, and the six
        // governing combination ids.
        var own = new Dictionary<string, List<(double X, double[] F, string[] By)>>();
        var lengths = MemberFunctions.Lengths(results.CrossSections.Pieces);
        // Every member that appears under at least one of the forces present in the results.
        foreach (var member in outputs
            .Where(a => a is not null).SelectMany(a => a!.Members.Keys).Distinct())
        {
            var mine = lengths.GetValueOrDefault(member, []);
            var pieces = outputs
                .Select(a => a is not null && a.Members.TryGetValue(member, out var m)
                    ? m : Array.Empty<SpanPiece>())
                .ToList();
            // Members with no span field in any force are skipped here and handled by the
            // end-force path below.
            if (!pieces.Any(a => a.Any(p => p.HasField))) continue;

            // Where they are read, once the drawn lengths are known.
            var stations = MemberFunctions.Stations(valuesShow, interval * metresPerLength,
                pieces, mine, side);
            // A force that has no value at a station is written as 0.
            own[member] = stations.Select(s => (
                s.X,
                pieces.Select(p => MemberFunctions.At(p, s, side) ?? 0.0).ToArray(),
                pieces.Select(a => MemberFunctions.GovernorAt(a, s, side)).ToArray()
            )).ToList();
        }
        clock?.Mark("the values");

        // Wanted members are the asked ids or, without them, every distinct line member id.
        var wanted = ids ?? results.CrossSections.Pieces
            .Where(p => !p.Surface).Select(p => p.MemberId).Distinct().ToList();
        var missing = wanted.Where(m => !own.ContainsKey(m)).Distinct().ToList();
        if (missing.Count > 0)
        {
            // Members without forces along their length fall back to their end forces.
            Want(handle, ResultWant.MemberEnds, members: missing, chosen: ResultCaseAsk.Of(sel));
            // If the second wait gives no reply, the earlier results are searched for end forces
            // instead.
            var reply = AppWait.Results(this, handle) ?? results;
            foreach (var id in missing)
            {
                var ends = MemberFunctions.EndForces(reply, id, sel.Case?.Id,
                    sel.Envelope ? sel.Side : null);
                if (ends is not null)
                    own[id] = ends.Select(e => (e.Item1, e.Item2, new string[6])).ToList();
            }
        }

        // own.Keys is only used when no members were given.
        var lines = Order(handle, members, own.Keys);
        clock?.Mark("the members with none");

        if (missing.Count > 0)
        {
            var ended = new HashSet<string>(missing, StringComparer.Ordinal);
            // This counts the lines that hold at least one end-force member.
            var onEnds = lines.Count(g => g.Any(p => ended.Contains(p.Id)));
            if (onEnds > 0) AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                onEnds == 1
                    ? "1 member has no forces along its length; its end forces are given instead."
                    : $"{onEnds} members have no forces along their length; their end forces are given instead.");
            // Members still absent from own after the fallback have no forces at all and produce
            // no readings.
            var off = missing.Count(m => !own.ContainsKey(m));
            if (off > 0) AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,
                off == 1
                    ? "1 member has no forces (a rigid link has none) and is left out."
                    : $"{off} members have no forces (a rigid link has none) and are left out.");
        }

        var output = new GH_Structure<GH_Number>[7];
        for (var t = 0; t < 7; t++) output[t] = new GH_Structure<GH_Number>();
        var governing = sel.Envelope ? new GH_Structure<GH_String>() : null;
        if (output.All(t => t is null) && governing is null) return;

        var names = results.Cases.ToDictionary(c => c.Id, c => c.Name);

        // Each branch is the path of input 0 with the line index appended, e.g. {0;2}; governing
        // names add the force index, so My for that line goes to {0;2;4}.
        var path = da.ParameterTargetPath(0);
        var onMember = new List<GH_Number>[7];
        for (var t = 0; t < 7; t++) onMember[t] = [];
        var bound = new List<GH_String>[6];
        for (var c = 0; c < 6; c++) bound[c] = [];

        for (var b = 0; b < lines.Count; b++)
        {
            // The lists are reused for every line, so they must be cleared before each line is
            // filled.
            foreach (var a in onMember) a.Clear();
            foreach (var a in bound) a.Clear();

            foreach (var (id, a, c) in lines[b])
            {
                if (!own.TryGetValue(id, out var at)) continue;
                foreach (var (x, f, by) in at)
                {
                    for (var t = 0; t < 6; t++)
                        onMember[t].Add(new GH_Number(f[t] / 1000.0));
                    // X is mapped into the piece's share of the line, e.g. a piece from 0.25 to
                    // 0.75 with X = 0.5 gives t = 0.5.
                    onMember[6].Add(new GH_Number(a + x * (c - a)));
                    for (var i = 0; i < 6 && governing is not null; i++)
                        bound[i].Add(new GH_String(by[i] is { } name
                            ? names.GetValueOrDefault(name, name) : ""));
                }
            }
            // Lines with no readings get no branch, but b still counts them, so branch indices
            // keep Order's numbering and may have gaps.
            if (onMember[6].Count == 0) continue;

            var branch = path.AppendElement(b);
            for (var t = 0; t < 7; t++)
                output[t].AppendRange(onMember[t], branch);
            for (var i = 0; i < 6 && governing is not null; i++)
                governing.AppendRange(bound[i], branch.AppendElement(i));
        }
        clock?.Mark("the trees");

        for (var t = 0; t < 7; t++)
            if (output[t] is { } tree) da.SetDataTree(t, tree);
        if (governing is not null) da.SetDataTree(7, governing);
        clock?.Mark("the outputs");
        clock?.Say(this);
    }

    /// <summary>
    /// The lines to read along, one per branch: the given members if any, else the
    /// drawn lines that hold a member with forces, then each other member with forces
    /// as a line of its own.
    /// </summary>
    internal static List<List<(string Id, double A, double B)>> Order(
        ModelVersion handle, List<LineMemberGoo>? members,
        IEnumerable<string> found)
    {
        // With members given, found is not used: null entries are dropped, a member with an app id
        // is one whole piece 0 to 1, and one without is split by LineGeometry.RowFractions into
        // pieces, each with its start and end fraction and an id from Binding.DeriveHex on the
        // session namespace.
        if (members is { Count: > 0 })
            return members.Where(m => m?.Value is not null).Select(m =>
            {
                var g = m.Value!;
                return g.AppId is null
                    ? LineGeometry.RowFractions(g).Select(f => (Id: Binding.DeriveHex(handle.Session.Namespace, f.Item1),
                        A: f.Item2, B: f.Item3)).ToList()
                    : [(g.AppId, 0, 1)];
            }).ToList();

        // Drawn lines holding a member with forces, each piece with where it falls.
        var has = found.ToHashSet(StringComparer.Ordinal);
        // A drawn line is kept whole if any piece has forces; pieces without forces stay in it and
        // are skipped when the trees are filled.
        var lines = handle.Lines
            .Select(l => l.Pieces.Select(p => (p.AppId, p.Start, p.End)).ToList())
            .Where(g => g.Any(p => has.Contains(p.AppId))).ToList();
        var drawn = lines.SelectMany(g => g.Select(p => p.AppId)).ToHashSet(StringComparer.Ordinal);
        // Members with forces that lie on no drawn line are added in ordinal id order, each as its
        // own 0 to 1 line, so their branch order stays the same between solves.
        lines.AddRange(has.Where(m => !drawn.Contains(m)).OrderBy(m => m, StringComparer.Ordinal)
            .Select(m => new List<(string, double, double)> { (m, 0, 1) }));
        return lines;
    }
}
