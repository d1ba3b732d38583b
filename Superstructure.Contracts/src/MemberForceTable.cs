namespace Superstructure.Contracts
{
    // A result's member forces - the six at each end of the solids with a member under them -
    // read ready to draw: the rank-1 slice in the shown unit, the governing member's name beside
    // it only in an envelope, the members resolved against a chosen set, and what a send
    // carries. The reading is the writer's: SpanFieldsView, ResultMembers and their spans arrive
    // ready, so nothing here recomputes a least square or sorts a station.
    public sealed class MemberForceTable
    {
        // The six forces in their fixed order: axial, shears, torsion, bending moments.
        public static readonly string[] Actions =
            { "N", "Vy", "Vz", "T", "My", "Mz" };

        private readonly Dictionary<string, List<(double S, double[] V, string[] G)>> _byMember;
        private readonly IReadOnlyDictionary<string, string>[] _corners;

        private MemberForceTable(
            Dictionary<string, List<(double, double[], string[])>> byMember,
            IReadOnlyList<string> bare,
            IReadOnlyDictionary<string, string>[] corners)
        {
            _byMember = byMember;
            Bare = bare;
            _corners = corners;
        }

        // The governor's name at each of the six corners, where the chosen result is an
        // envelope - over exactly the cases the sweeps sweep. In a case every value already
        // is its own.
        public Dictionary<string, string> GovernorNames(ResultsView results, ResultSelection chosen) =>
            chosen.Envelope ? Envelopes.GovernorNames(results.Cases, _corners) : null;

        // The wanted members that carry no forces along their length; AddEnds gives them
        // their end forces where they have any.
        public IReadOnlyList<string> Bare { get; }

        public IEnumerable<string> Members => _byMember.Keys;

        // Every member's forces at the chosen selection, plus which of the wanted members
        // carry none along their length. A quantity absent (the averaging write first ran after
        // this version's cache) or a model with no line members is a note, not a blank result.
        public static MemberForceTable Read(
            ResultsView results, ResultSelection chosen, ValueShow show, double spacingM,
            IReadOnlyList<string> ids, out ResultNote missing)
        {
            missing = null;
            // An envelope's fields sit under the single key "envelope"; a case reads under its own
            // id.
            string keyOf = chosen.Envelope ? "envelope" : chosen.Case.Id;
            if (!results.SpanFields.TryGetValue(keyOf, out var byQuantity)
                || results.CrossSections is not { } cross)
            {
                missing = ResultNote.Remark(
                    "Not in yet", "The member forces are not in yet; they come with the next solve.");
                return null;
            }
            // Only a piece that is not a surface is a line member; a model of surfaces alone has
            // no member forces to read.
            if (!cross.Pieces.Any(p => !p.Surface))
            {
                missing = ResultNote.Warning("No line members", "The model has no line members.");
                return null;
            }

            // A side applies only to an envelope; a case passes null, and the lookups read its
            // values as they are.
            EnvelopeReduction? side = chosen.Envelope ? chosen.Side : null;
            SpanFieldsView[] actions = Actions.Select(q => byQuantity.TryGetValue(q, out var a) ? a : null).ToArray();
            var members = new Dictionary<string, List<(double, double[], string[])>>();

            // Each member's lengths from the solid pieces (an empty list where it has none)
            // bound its stations; a member with no field along any action is left out here.
            var lengths = MemberFunctions.Lengths(cross.Pieces);
            var none = new List<double>();
            foreach (string member in actions.Where(a => a != null).SelectMany(a => a.Members.Keys).Distinct())
            {
                var own = lengths.GetValueOrDefault(member, none);
                // An action absent from the quantities, or one without this member, gives an empty
                // span list, so the six slots stay aligned with Actions.
                var spans = actions.Select(a => a is not null && a.Members.TryGetValue(member, out var s)
                    ? s : (IReadOnlyList<SpanPiece>)[]).ToList();
                // A member listed in an action but with no field piece in any of them is skipped
                // here, so it falls to the bare list below.
                if (!spans.Any(a => a.Any(p => p.HasField)))
                    continue;
                var stations = MemberFunctions.Stations(show, spacingM, spans, own, side);
                // A station where an action gives no value reads 0.0, so every row holds all six
                // forces.
                members[member] = stations.Select(s => (s.X,
                    spans.Select(p => MemberFunctions.At(p, s, side) ?? 0.0).ToArray(),
                    spans.Select(p => MemberFunctions.GovernorAt(p, s, side)).ToArray())).ToList();
            }

            // The members on the wanted list that carry no forces (a rigid link's case): every
            // wanted member, else every line member of the cross sections.
            IReadOnlyList<string> by = ids ?? cross.Pieces.Where(p => !p.Surface).Select(p => p.MemberId).Distinct().ToList();
            // Distinct because a wanted list may repeat an id, or a member may span several
            // pieces.
            var bare = by.Where(m => !members.ContainsKey(m)).Distinct().ToList();
            // Corners keep one slot per action, null where the action is absent, so governor
            // lookup stays aligned with Actions.
            return new MemberForceTable(members, bare, actions.Select(a => a?.Corners).ToArray());
        }

        // The bare members' forces at their end nodes, at the chosen selection. The view
        // (ResultMembers.EndForces) reads and reduces them: an accepted case's forces, or an
        // envelope's per-corner maxima - an envelope names no case (SCHEMA.md
        // "CombinationResult"). Each end is a station; the governors' names stay empty.
        public void AddEnds(ResultsView rows, ResultSelection chosen)
        {
            foreach (string member in Bare)
            {
                var ends = MemberFunctions.EndForces(
                    rows, member, chosen.Case?.Id, chosen.Envelope ? chosen.Side : null);
                if (ends is null)
                    continue;
                // The end rows replace the member's entry; the governor array is all nulls, so
                // Branches writes "" for each of its names.
                _byMember[member] = ends.Select(e => (
                    e.Item1, e.Item2, new string[Actions.Length])).ToList();
            }
        }

        // The summary: a member whose forces are its end forces and one that has none,
        // counted once, their end forces - or the lack of them - not repeated down a list.
        // A note, not a warning: the forces draw and the row is named either way.
        public IEnumerable<ResultNote> EndNotes(List<List<(string Id, double From, double To)>> order)
        {
            if (Bare.Count == 0)
                yield break;
            // Counted as the order draws them: every order that holds a bare member counts once.
            var endsOnly = Bare.ToHashSet(StringComparer.Ordinal);
            // This counts orders, not members: two bare members on one line count as one, and a
            // bare member not in any order is not counted here.
            int ends = order.Count(g => g.Any(p => endsOnly.Contains(p.Id)));
            if (ends > 0)
                yield return ResultNote.Remark("End forces", ends == 1
                    ? $"1 member has no forces along its length; its end forces are given instead."
                    : $"{ends} members have no forces along their length; their end forces are given instead.");
            // A bare member still missing from the table got no end forces from AddEnds; before
            // AddEnds runs every bare member counts here.
            int none = Bare.Count(m => !_byMember.ContainsKey(m));
            if (none > 0)
                yield return ResultNote.Remark("No forces", none == 1
                    ? "1 member has no forces (a rigid link has none) and is left out."
                    : $"{none} members have no forces (a rigid link has none) and are left out.");
        }

        // What a send carries, in units (CONTRACTS.md "net.json"): with member specs, each
        // member's rows; otherwise every drawn line that holds a found id, as drawn, and each
        // found id no line draws on its own, whole, in ordinal order.
        //
        // Two members may draw (and stamp) along the same span - an arch rib and its
        // supporting hanger, a brace telescoping within its end - so one order can carry
        // several rows.
        public static List<List<(string Id, double From, double To)>> Order(
            ModelVersion handle, IReadOnlyList<MemberSpec> members, IEnumerable<string> found)
        {
            if (members != null)
                return members.Select(m => ResultMembers.Rows(m, handle.Session.Namespace)).ToList();

            var has = found.ToHashSet(StringComparer.Ordinal);
            List<List<(string Id, double From, double To)>> order = handle.Lines
                .Select(l => l.Pieces.Select(p => (p.AppId, p.Start, p.End)).ToList())
                .Where(g => g.Any(p => has.Contains(p.AppId)))
                .ToList();

            // A found id that no drawn line carries rides whole, on its own.
            var drawn = order.SelectMany(g => g.Select(p => p.Id)).ToHashSet(StringComparer.Ordinal);
            // Ids on no drawn line go last in ordinal order, so the send's order stays the same
            // from run to run whatever order the found ids come in.
            order.AddRange(has
                .Where(k => !drawn.Contains(k))
                .OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => new List<(string Id, double From, double To)> { (k, 0.0, 1.0) }));
            return order;
        }

        // The net's order in units: each branch's stations - the six forces, scaled, then
        // the position along the order - plus, where names are given, each station's governor
        // name per force ("" where a corner has none), looked up in the names or kept as is.
        public List<MemberForceBranch> Branches(
            List<List<(string Id, double From, double To)>> order,
            IReadOnlyDictionary<string, string> names, ResultUnits units)
        {
            // The factors follow Actions: the first three (N, Vy, Vz) scale as forces, the last
            // three (T, My, Mz) as moments. Reordering Actions without reordering these would
            // scale a moment as a force.
            double[] factors =
            {
                units.Force.Scale, units.Force.Scale, units.Force.Scale,
                units.Moment.Scale, units.Moment.Scale, units.Moment.Scale,
            };
            var branches = new List<MemberForceBranch>();
            for (int g = 0; g < order.Count; g++)
            {
                // Seven columns: the six forces in Actions order, then the position along the
                // order in the seventh, which is also the count of stations kept.
                var values = Enumerable.Range(0, 7).Select(_ => new List<double>()).ToArray();
                var stations = names != null
                    ? Enumerable.Range(0, 6).Select(_ => new List<string>()).ToArray() : null;
                foreach (var (id, from, to) in order[g])
                {
                    // An id on a drawn line with no forces, a bare member that got no end forces,
                    // adds nothing, and the rest of its line still draws.
                    if (!_byMember.TryGetValue(id, out var members))
                        continue;
                    foreach (var (t, vs, gs) in members)
                    {
                        for (int c = 0; c < 6; c++)
                            values[c].Add(vs[c] * factors[c]);
                        // Each member's station position t is in 0..1 along it and maps onto its
                        // span of the order: From 0.2, To 0.6 and t 0.5 give 0.4. A whole member
                        // rides as 0..1, so t passes through unchanged.
                        values[6].Add(from + t * (to - from));
                        for (int c = 0; c < 6 && stations != null; c++)
                        {
                            string key = gs[c];
                            // A station with no governor writes "" rather than skipping, so each
                            // name list stays as long as the position column. A name absent from
                            // the lookup is kept as its own key.
                            stations[c].Add(key != null ? names.GetValueOrDefault(key, key) : "");
                        }
                    }
                }
                // An order none of whose ids has forces adds no branch, but g still counts it, so
                // a branch's index can skip numbers and names its place in the order, not in the
                // list returned.
                if (values[6].Count > 0)
                    branches.Add(new MemberForceBranch(g, values.Select(v => v.ToArray()).ToArray(),
                        stations?.Select(g => g.ToArray()).ToArray()));
            }
            return branches;
        }

        // The drawn members as they stand: each line whose pieces carry a found id, once,
        // unless one of its pieces was already taken by an earlier line; an id no line
        // drew rides whole, on its own.
        internal static List<List<(string Id, double From, double To)>> AsDrawn(
            IReadOnlyList<DrawnMember> drawn, IEnumerable<string> found)
        {
            var has = found.ToHashSet(StringComparer.Ordinal);
            var order = new List<List<(string Id, double From, double To)>>();
            var taken = new HashSet<string>(StringComparer.Ordinal);
            foreach (var line in drawn ?? Array.Empty<DrawnMember>())
            {
                // A line sharing any piece with an earlier line is dropped whole, so each id lands
                // in at most one order. Order, by contrast, keeps every line holding a found id,
                // so an id can ride in several.
                if (!line.Pieces.Any(p => has.Contains(p.AppId))
                    || line.Pieces.Any(p => taken.Contains(p.AppId)))
                    continue;
                order.Add(line.Pieces.Select(p => (p.AppId, p.Start, p.End)).ToList());
                foreach (var p in line.Pieces)
                    taken.Add(p.AppId);
            }
            // A found id no line took rides whole, once, in ordinal order.
            order.AddRange(has.Where(k => !taken.Contains(k)).OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => new List<(string Id, double From, double To)> { (k, 0.0, 1.0) }));
            return order;
        }
    }
}
