/*
 * Collects members, supports and surfaces that carry both a piece id and a placement transform,
 * along with the loads that arrive on them or on loose curves and surfaces, and writes both into
 * their Definition once everything has been added. The Add methods only record, and Put must be
 * called last. Put runs in a fixed order. Settle rekeys each shared part so that one piece keeps
 * the id key, other pieces take arrival keys and same-place pieces are marked as copies. Then
 * pieces of one part with one move are joined into runs, deferred support point loads are written,
 * and PutLoads places member and surface loads. Id-keyed loads go to a LoadCopies collector
 * flushed at the end; others are written directly, with sets of (definition, place or arrival,
 * key) keeping each from being written twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Grasshopper2.Spike;

namespace Superstructure.Grasshopper2;

/// Sees to a Define's Members by the PART, not the row.  Two definitions
/// reaching the same part part here, where they can be seen together: a part shared so, and a
/// branch of the chain copied poses.  Then only three things can be true of a part come back
/// twice, and each is put into its own words rather than forced into one.  Joined end to
/// end, it is one part: its ends are wounded as one extent, its loads are read off both pieces,
/// one above the other, and the result is divided once at the place they meet.  Stacked
/// where no two pieces meet, it is written once, in the lower of the two.  And forked, apart
/// from either kindly, a member can be at but one place and nobody's ends can be wounded as
/// one: the first is written in place, words said where it lies, and each after it is a copy.
/// A piece whose part is resolved elsewhere is left out of it,
/// including its loads, which are seen, if there is one, where its part was resolved.  The
/// coarser writes last, so what is written shows who comes back and where, free of what left.
internal sealed class MemberPieces
{
    /// <summary>
    /// Conversion from model units to metres; dividing toleranceM by it gives the tolerance in
    /// model units used to compare transforms.
    /// </summary>
    private readonly double _metresPerUnit;
    /// <summary>
    /// Distance tolerance in metres, used to compare end points, vertices and support points.
    /// </summary>
    private readonly double _toleranceM;
    /// <summary>
    /// Member rows that carried both a piece id and a move; rows without them are never rekeyed or
    /// joined, though their loads are still placed.
    /// </summary>
    private readonly List<Piece> _pieces = [];
    private readonly List<Piece> _supportPieces = [];
    /// <summary>
    /// Slots given a fresh arrival key by Settle; their loads are written under new keys rather
    /// than sent on under the id key.
    /// </summary>
    private readonly HashSet<Slot> _new = [];
    /// <summary>
    /// The part of _new that lies in the keeper group; those members still claim id-keyed loads in
    /// PutLoads.
    /// </summary>
    private readonly HashSet<Slot> _later = [];
    /// <summary>
    /// Slots lying at the same place as an earlier piece of the same part; Put and PutLoads skip
    /// them entirely, loads included.
    /// </summary>
    private readonly HashSet<Slot> _twice = [];
    /// <summary>
    /// Point loads on supports, held back until Settle has said whether the support is a copy or
    /// new.
    /// </summary>
    private readonly List<(Definition Def, int Support, Arrival From, Vec3d Point, CarriedLoads Loads)> _onSupports = [];
    /// <summary>
    /// Each joined member's placement along its run, set by Join and read by Attach to place loads
    /// and to rank claims.
    /// </summary>
    private readonly Dictionary<(Definition Def, int Member), LoadPlacing.Along> _along = new();
    private readonly List<(Definition Def, int Member, CarriedLoads Loads, MetaData Meta)> _carried = [];
    private readonly List<(Definition Def, Arrival From, Curve Curve, MetaData Meta, CarriedLoads Loads, Guid? Id, Transform Move)> _loaded = [];
    private readonly List<(Definition Def, int Surface, CarriedLoads Loads)> _surfaceCarried = [];
    private readonly List<Piece> _surfaces = [];
    private readonly List<(Definition Def, Arrival From, object Item, MetaData Meta, CarriedLoads Loads, Guid? Id, Transform Move)> _surfaceLoaded = [];
    /// <summary>
    /// Point loads and settlements already written, keyed by exact place text and original load
    /// key.
    /// </summary>
    private readonly HashSet<(Definition Def, string Point, string Key)> _pointsGiven = [];
    private readonly LoadCopies _copies = new();
    /// <summary>
    /// First arrival key to claim a member point load at a given exact point; see Owns.
    /// </summary>
    private readonly Dictionary<(Definition Def, string Point, string Key), string> _meeting = new();
    /// <summary>
    /// Area and surface-line loads already written, keyed by the exact text of their polygon or
    /// polyline.
    /// </summary>
    private readonly HashSet<(Definition Def, string Move, string Key)> _areasGiven = [];
    private readonly HashSet<(Definition Def, string Move, string Key)> _linesGiven = [];

    public MemberPieces(double metresPerUnit, double toleranceM)
    {
        _metresPerUnit = metresPerUnit;
        _toleranceM = toleranceM;
    }

    /// <summary>
    /// Records a member row, where 'at' indexes def.Members. Its loads are kept whenever present,
    /// but the row becomes a piece for rekeying and joining only when Mark finds both id and move.
    /// </summary>
    public void Add(Definition def, string input, int at, object item, MetaData meta)
    {
        var carried = MemberLoads.Of(item, meta);
        if (carried is not null)
        {
            _carried.Add((def, at, carried, meta));
        }

        if (Mark(meta) is not var (id, move))
        {
            return;
        }

        _pieces.Add(new Piece(def, input, at, id, move));
    }

    /// <summary>
    /// Returns null unless both the piece id and the move are present; a lone id is ignored.
    /// </summary>
    private static (Guid Id, Transform Move)? Mark(MetaData meta)
    {
        return meta.Get<Guid>(StructuralNames.PieceId, out var id) && meta.Get<Transform>(StructuralNames.PieceMove, out var move) ? (id, move) : null;
    }

    /// <summary>
    /// Supports become pieces under the fixed input name "Members", so all support pieces of a
    /// definition group by id alone.
    /// </summary>
    public void AddSupport(Definition def, int at, MetaData meta)
    {
        if (Mark(meta) is var (id, move))
        {
            _supportPieces.Add(new Piece(def, "Members", at, id, move));
        }
    }

    /// <summary>
    /// A negative support index means the point is on no support, and its loads are written now.
    /// </summary>
    public void AddPointLoads(Definition def, Arrival at, Vec3d point, CarriedLoads loads, int support = -1)
    {
        if (support >= 0)
        {
            _onSupports.Add((def, support, at, point, loads));
        }
        else
        {
            GivePoints(def, at, point, loads);
        }
    }

    /// <summary>
    /// With isNew true, id-keyed loads are written directly under a fresh key instead of going to
    /// _copies.
    /// </summary>
    private void GivePoints(Definition def, Arrival at, Vec3d point, CarriedLoads loads, bool isNew = false)
    {
        // Exact text of the point, so two loads with the same key at the same exact point are
        // written once.
        var place = point.Exact();
        foreach (var load in loads.Points)
        {
            var keyed = load with { Key = KeyOf(at.Key("pointload"), load.Key, isNew), Point = point };
            // An id key from a piece that was not rekeyed goes to the copy collector under its
            // unchanged key.
            if (EntityKey.IsId(load.Key) && !isNew)
            {
                _copies.Add(def, load.Key, keyed);
            }
            else if (_pointsGiven.Add((def, place, load.Key)))
            {
                def.PointLoads.Add(keyed);
            }
        }

        // Settlements follow the same rule and share the _pointsGiven set with point loads.
        foreach (var load in loads.Settlements)
        {
            var keyed = load with { Key = KeyOf(at.Key("settlement"), load.Key, isNew), Point = point };
            if (EntityKey.IsId(load.Key) && !isNew)
            {
                _copies.Add(def, load.Key, keyed);
            }
            else if (_pointsGiven.Add((def, place, load.Key)))
            {
                def.Settlements.Add(keyed);
            }
        }
    }

    /// <summary>
    /// Decides whether arrival 'where' may write member point load 'load'. A load with no at-point
    /// in meta is always allowed. Otherwise the first arrival to reach that (definition, key, exact
    /// point) owns it, and only that same arrival passes again. Example: arrivals X then Y at one
    /// point give X true, Y false, then X again true.
    /// </summary>
    private bool Owns(Definition def, string load, MetaData meta, string where)
    {
        if (!MemberLoads.AtOf(meta, load, out var point))
        {
            return true;
        }

        var key = (def, load, new Vec3d(point.X, point.Y, point.Z).Exact());
        return _meeting.TryAdd(key, where) || _meeting[key] == where;
    }

    /// <summary>
    /// Example: where "w" with a plain key "L1" gives "w/L1"; an id key stays as it is unless
    /// isNew, when it is prefixed too.
    /// </summary>
    private static string KeyOf(string where, string load, bool isNew = false)
    {
        return !EntityKey.IsId(load) || isNew ? where + "/" + load : load;
    }

    /// <summary>
    /// Writes area loads on a free item. Nothing happens when there are no area loads or when the
    /// item gives no polygon.
    /// </summary>
    public void AddFreeAreas(Definition def, Arrival at, object item, CarriedLoads loads)
    {
        IReadOnlyList<Vec3d>? polygon;
        if (!loads.Areas.Any() || (polygon = SurfaceMembers.AreaPolygon(item, _metresPerUnit, _toleranceM)) is null)
        {
            return;
        }

        // Deduplication uses the exact polygon text, so the same key on an identical polygon is
        // written once.
        var place = Place(polygon);
        foreach (var load in loads.Areas)
        {
            var keyed = load with { Key = KeyOf(at.Key("areaload"), load.Key), Polygon = polygon };
            if (EntityKey.IsId(load.Key))
            {
                _copies.Add(def, load.Key, keyed);
            }
            else if (_areasGiven.Add((def, place, load.Key)))
            {
                def.AreaLoads.Add(keyed);
            }
        }
    }

    /// <summary>
    /// Surface line loads are placed on a duplicate of the curve; loads that MemberLoads.OnCurve
    /// rejects are dropped.
    /// </summary>
    public void AddInSurfaces(Definition def, Arrival at, Curve curve, MetaData meta, CarriedLoads loads)
    {
        if (!loads.InSurfaces.Any())
        {
            return;
        }

        var onCurve = curve.DuplicateCurve();
        foreach (var load in loads.InSurfaces)
        {
            if (MemberLoads.OnCurve(load, onCurve, meta, _metresPerUnit, _toleranceM) is not { } owned)
            {
                continue;
            }

            // The dedupe place is the polyline of the placed load, not the input curve.
            var keyed = owned with { Key = KeyOf(at.Key("lineload"), load.Key) };
            if (EntityKey.IsId(load.Key))
            {
                _copies.Add(def, load.Key, keyed);
            }
            else if (_linesGiven.Add((def, Place(owned.Polyline), load.Key)))
            {
                def.SurfaceLineLoads.Add(keyed);
            }
        }
    }

    /// <summary>
    /// A surface without meta is ignored. Surface loads wait for PutLoads, which needs Settle's
    /// results; area loads are written at once.
    /// </summary>
    public void AddSurface(Definition def, int at, Arrival arrival, object item, MetaData meta)
    {
        if (meta is null)
        {
            return;
        }

        if (Mark(meta) is var (id, move))
        {
            _surfaces.Add(new Piece(def, "Members", at, id, move));
        }

        if (MemberLoads.Of(item, meta) is { } loads)
        {
            if (loads.Surfaces.Any())
            {
                _surfaceCarried.Add((def, at, loads));
            }

            AddFreeAreas(def, arrival, item, loads);
        }
    }

    /// <summary>
    /// Area loads are written even when there are no surface loads. A missing id or move leaves the
    /// item unpaired with the identity move, so it can only be placed through its own geometry.
    /// </summary>
    public void AddLoadedSurface(Definition def, Arrival at, object item, MetaData meta, CarriedLoads loads)
    {
        AddFreeAreas(def, at, item, loads);
        if (!loads.Surfaces.Any())
        {
            return;
        }

        Guid? pair = null;
        var move = Transform.Identity;
        if (meta.Get<Guid>(StructuralNames.PieceId, out var pairKey) && meta.Get<Transform>(StructuralNames.PieceMove, out var posed))
        {
            pair = pairKey;
            move = posed;
        }

        _surfaceLoaded.Add((def, at, item, meta, loads, pair, move));
    }

    /// <summary>
    /// Every loaded curve is recorded, paired with a piece id when both id and move are present.
    /// PutLoads first tries that pairing, then falls back to building a member from the curve.
    /// </summary>
    public void AddLoaded(Definition def, Arrival at, Curve curve, MetaData meta, CarriedLoads loads)
    {
        Guid? pair = null;
        var move = Transform.Identity;
        if (meta.Get<Guid>(StructuralNames.PieceId, out var key) && meta.Get<Transform>(StructuralNames.PieceMove, out var posed))
        {
            pair = key;
            move = posed;
        }

        _loaded.Add((def, at, curve, meta, loads, pair, move));
    }

    /// <summary>
    /// Must run after all Add calls. Joining reads the keys Settle set and skips copies, support
    /// point loads need _new and _twice, and PutLoads needs the _along placements that Join stores.
    /// </summary>
    public void Put(IDataAccess access, OwnRows own)
    {
        var toleranceM = _toleranceM;
        var metresPerUnit = _metresPerUnit;
        var toleranceUnits = toleranceM / metresPerUnit;
        Settle(toleranceM, toleranceUnits);
        // Groups the remaining member pieces by definition, input and piece id. ByMove then splits
        // pieces posed differently, and only groups of two or more are joined.
        foreach (var ofSlot in _pieces.Where(p => !_twice.Contains(new Slot(p.Def, Part.Member, p.At))).GroupBy(p => (p.Def, p.Input, p.Id)))
        {
            foreach (var together in ByMove(ofSlot, toleranceUnits))
            {
                if (together.Count > 1)
                {
                    Join(together, toleranceM);
                }
            }
        }

        // Copies of a support drop its point loads; a rekeyed support writes them under fresh
        // keys.
        foreach (var (def, support, at, point, loads) in _onSupports)
        {
            var held = new Slot(def, Part.Support, support);
            if (!_twice.Contains(held))
            {
                GivePoints(def, at, point, loads, _new.Contains(held));
            }
        }

        PutLoads(toleranceM, metresPerUnit, own);
    }

    /// Gives every piece of a shared part a key of its own: a piece at the same place as one
    /// already found takes that one's key and is left out as a copy, and in the group that was
    /// not moved the first member along the run keeps the part's key.
    private void Settle(double toleranceM, double toleranceUnits)
    {
        // Runs the same steps for members, supports and surfaces, each with its own sameness test
        // and key field.
        foreach (var (pieces, part) in new[] { (_pieces, Part.Member), (_supportPieces, Part.Support), (_surfaces, Part.Surface) })
        {
            // Pieces whose current key is an id are grouped by definition, input and that key, so
            // each group is one shared part.
            foreach (var add in pieces.Where(p => EntityKey.IsId(Held(p, part))).GroupBy(p => (p.Def, p.Input, Held(p, part))).ToList())
            {
                var groups = ByMove(add, toleranceUnits);

                // The keeper is the group posed with the identity move, or the first group when
                // none is. Only in the keeper does a piece keep the part's key.
                var keeper = groups.FirstOrDefault(g => SameMove(g[0].Move, Transform.Identity, toleranceUnits)) ?? groups[0];
                foreach (var together in groups)
                {
                    var found = new List<Piece>();
                    var copies = new List<(Piece Piece, int Of)>();
                    foreach (var piece in together)
                    {
                        // A piece at the same place as one already found becomes a copy of it;
                        // otherwise it joins the found pieces. Comparison is made only against
                        // found pieces, in order.
                        var place = found.FindIndex(d => SamePlace(d, piece, part, toleranceM));
                        if (place >= 0)
                        {
                            copies.Add((piece, place));
                        }
                        else
                        {
                            found.Add(piece);
                        }
                    }

                    // A value of -1 skips no index, so every found piece in a moved group is
                    // rekeyed.
                    var first = ReferenceEquals(together, keeper) ? FirstAlong(found, part, toleranceM) : -1;
                    for (var i = 0; i < found.Count; i++)
                    {
                        if (i == first)
                        {
                            continue;
                        }

                        // Rekeyed pieces get the key of their arrival; they count as new, and in
                        // the keeper group also as later.
                        Rekey(found[i], part, Arrived(found[i], part));
                        var apart = new Slot(found[i].Def, part, found[i].At);
                        _new.Add(apart);
                        if (ReferenceEquals(together, keeper))
                        {
                            _later.Add(apart);
                        }
                    }

                    // Copies run after the found pieces are rekeyed, so each copy takes its twin's
                    // new key.
                    foreach (var (piece, of) in copies)
                    {
                        Rekey(piece, part, Held(found[of], part));
                        _twice.Add(new Slot(piece.Def, part, piece.At));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives the index within pieces of the one that keeps the key. It returns 0 for supports,
    /// surfaces, single pieces, forked runs and runs without a clean order; otherwise it returns
    /// the piece at the start of the walked run.
    /// </summary>
    private static int FirstAlong(List<Piece> pieces, Part part, double toleranceM)
    {
        if (part != Part.Member || pieces.Count < 2)
        {
            return 0;
        }

        var partner = Meetings(EndsOf(pieces), toleranceM, out var forked);
        if (forked || InOrder(partner) is not { } order)
        {
            return 0;
        }

        return order[0].At;
    }

    /// <summary>
    /// Supports compare points. Surfaces compare the outer ring and each opening in order. Members
    /// need an equal Shape and matching vertices.
    /// </summary>
    private static bool SamePlace(Piece a, Piece b, Part part, double toleranceM)
    {
        switch (part)
        {
            case Part.Support:
                return a.Def.Supports[a.At].Point.DistanceTo(b.Def.Supports[b.At].Point) <= toleranceM;
            case Part.Surface:
            {
                var one = a.Def.Surfaces[a.At];
                var other = b.Def.Surfaces[b.At];
                return one.Openings.Count == other.Openings.Count
                    && SameRing(one.Vertices, other.Vertices, toleranceM)
                    && one.Openings.Zip(other.Openings).All(o => SameRing(o.First, o.Second, toleranceM));
            }
            default:
            {
                var one = a.Def.Members[a.At];
                var other = b.Def.Members[b.At];
                return one.Shape == other.Shape && SameRing(one.Vertices, other.Vertices, toleranceM);
            }
        }
    }

    /// <summary>
    /// Rings match when they have the same length and every vertex is within tolerance, either in
    /// the same order or fully reversed; a shifted start does not match. Example: [P,Q,R] matches
    /// [R,Q,P] but not [Q,R,P].
    /// </summary>
    private static bool SameRing(IReadOnlyList<Vec3d> a, IReadOnlyList<Vec3d> b, double toleranceM)
    {
        return a.Count == b.Count
            && (Enumerable.Range(0, a.Count).All(i => a[i].DistanceTo(b[i]) <= toleranceM)
                || Enumerable.Range(0, a.Count).All(i => a[i].DistanceTo(b[b.Count - 1 - i]) <= toleranceM));
    }

    /// <summary>
    /// Input is the input name a member arrived through, At indexes the Definition list for its
    /// part, and Move is the pose read from meta.
    /// </summary>
    private readonly record struct Piece(Definition Def, string Input, int At, Guid Id, Transform Move);

    private static string Held(Piece piece, Part part)
    {
        return part switch
        {
            Part.Support => piece.Def.Supports[piece.At].Key,
            Part.Surface => piece.Def.Surfaces[piece.At].Key,
            _ => piece.Def.Members[piece.At].Key,
        };
    }

    /// <summary>
    /// Falls back to the current key when the row has no arrival, in which case Rekey leaves the
    /// key unchanged.
    /// </summary>
    private static string Arrived(Piece piece, Part part)
    {
        var (from, kind) = part switch
        {
            Part.Support => (piece.Def.Supports[piece.At].At, "support"),
            Part.Surface => (piece.Def.Surfaces[piece.At].At, "surface"),
            _ => (piece.Def.Members[piece.At].At, "member"),
        };
        return from is { } arrival ? arrival.Key(kind) : Held(piece, part);
    }

    /// <summary>
    /// Rows are records replaced with a changed Key, written back into the Definition list in
    /// place.
    /// </summary>
    private static void Rekey(Piece piece, Part part, string key)
    {
        switch (part)
        {
            case Part.Support:
                piece.Def.Supports[piece.At] = piece.Def.Supports[piece.At] with { Key = key };
                break;
            case Part.Surface:
                piece.Def.Surfaces[piece.At] = piece.Def.Surfaces[piece.At] with { Key = key };
                break;
            default:
                piece.Def.Members[piece.At] = piece.Def.Members[piece.At] with { Key = key };
                break;
        }
    }

    /// <summary>
    /// Order matters: carried member loads first, then loaded curves (paired or standalone), then
    /// surface loads the same way, then resolved claims, and last the copy collector is flushed.
    /// 'given' dedupes by (definition, arrival key or "@" plus exact place, load key).
    /// </summary>
    private void PutLoads(double toleranceM, double metresPerUnit, OwnRows own)
    {
        var toleranceUnits = toleranceM / metresPerUnit;
        var given = new HashSet<(Definition Def, string Member, string Key)>();
        // Id-keyed member loads from pieces that keep the part's key are gathered here per
        // (definition, key) and resolved after all members are seen.
        var claims = new Dictionary<(Definition Def, string Key), List<(Slot Slot, (double From, int At) Rank, object OnMember, MemberSpec Member, string Where)>>();
        foreach (var (def, at, loads, meta) in _carried)
        {
            Attach(def, at, loads, meta);
        }

        // Only pieces from the "Members" input take loads from a paired curve. A curve with a
        // matching id attaches to every such piece posed with its move.
        var byMove = _pieces.Where(p => p.Input == "Members").ToLookup(p => (p.Def, p.Id));
        foreach (var (def, from, item, meta, loads, pair, posed) in _loaded)
        {
            var found = false;
            if (pair is { } id)
            {
                foreach (var piece in byMove[(def, id)])
                {
                    if (SameMove(piece.Move, posed, toleranceUnits))
                    {
                        found = true;
                        Attach(piece.Def, piece.At, loads, meta);
                    }
                }
            }

            if (found)
            {
                continue;
            }

            // An unpaired curve, or one whose pose matches no piece, is turned into a member from
            // its own geometry; a curve that cannot become a member drops its loads.
            if (MemberValues.OfCurve(item, meta, metresPerUnit, toleranceM, out _, out _) is not { } member)
            {
                continue;
            }

            // "@" plus the exact vertex text marks the place, so Attach may already have taken
            // these keys for a member at the same place.
            var where = "@" + Place(member);
            var onMember = new LoadPlacing(member, meta, metresPerUnit, toleranceM);
            foreach (var load in loads.Lines)
            {
                if (onMember.Of(load) is { } owned)
                {
                    var keyed = owned with { Key = KeyOf(from.Key("lineload"), load.Key), Member = Carried(load.Key, member) };
                    if (EntityKey.IsId(load.Key))
                    {
                        _copies.Add(def, load.Key, keyed);
                    }
                    else if (given.Add((def, where, load.Key)))
                    {
                        def.LineLoads.Add(keyed);
                    }
                }
            }

            // Member point loads also need Owns, so a load at a point reached by several arrivals
            // is written by the first one only.
            var inward = from.Key("memberpointload");
            foreach (var load in loads.MemberPoints)
            {
                if (onMember.Of(load) is not { } owned || !Owns(def, load.Key, meta, inward))
                {
                    continue;
                }

                var keyed = owned with { Key = KeyOf(inward, load.Key), Member = Carried(load.Key, member) };
                if (EntityKey.IsId(load.Key))
                {
                    _copies.Add(def, load.Key, keyed);
                }
                else if (given.Add((def, where, load.Key)))
                {
                    def.MemberPointLoads.Add(keyed);
                }
            }
        }

        foreach (var (def, at, loads) in _surfaceCarried)
        {
            AttachSurface(def, at, loads);
        }

        // Surface pieces from any input take loads from a paired surface item.
        var facesByMove = _surfaces.ToLookup(p => (p.Def, p.Id));
        foreach (var (def, from, item, meta, loads, pair, posed) in _surfaceLoaded)
        {
            var found = false;
            if (pair is { } id)
            {
                foreach (var piece in facesByMove[(def, id)])
                {
                    if (SameMove(piece.Move, posed, toleranceUnits))
                    {
                        found = true;
                        AttachSurface(piece.Def, piece.At, loads);
                    }
                }
            }

            if (found)
            {
                continue;
            }

            if (SurfaceMembers.Of(item, meta, metresPerUnit, toleranceM, out _, out _) is not { } surface)
            {
                continue;
            }

            var where = "@" + Place(surface.Vertices);
            foreach (var load in loads.Surfaces)
            {
                var keyed = load with { Key = KeyOf(from.Key("surfaceload"), load.Key), Surface = Carried(load.Key, surface) };
                if (EntityKey.IsId(load.Key))
                {
                    _copies.Add(def, load.Key, keyed);
                }
                else if (given.Add((def, where, load.Key)))
                {
                    def.SurfaceLoads.Add(keyed);
                }
            }
        }

        // Each id-keyed load claimed by members is resolved here. The claim with the smallest rank
        // (lowest start along the run, then lowest row index) keeps the id key in the copy
        // collector, with its member's arrival cleared. Example: ranks (0, 5) and (3.2, 2) keep
        // (0, 5).
        foreach (var ((def, key), choices) in claims)
        {
            var kept = choices.MinBy(c => c.Rank).Slot;
            foreach (var (slot, _, onMember, member, where) in choices)
            {
                if (slot == kept)
                {
                    _copies.Add(def, key, With(onMember, key, member with { At = null }));
                }
                else if (onMember is LineLoadSpec && given.Add((def, where, key)))
                {
                    // Other claimants write only line loads, under fresh keys and once per
                    // arrival; their member point loads are not written again.
                    LoadCopies.Give(def, With(onMember, KeyOf(where, key, isNew: true), member));
                }
            }
        }

        // Id-keyed loads gathered by every step are written in one go at the end.
        _copies.Put(own);

        // Places the loads one member row carries. Copies are skipped, and rows without an arrival
        // write nothing. keep is true for pieces never rekeyed and for rekeyed pieces of the
        // keeper group. Only then do id-keyed loads become claims; otherwise they are written
        // under fresh keys.
        void Attach(Definition def, int at, CarriedLoads loads, MetaData meta)
        {
            var slot = new Slot(def, Part.Member, at);
            if (_twice.Contains(slot))
            {
                return;
            }

            var isNew = _new.Contains(slot);
            var keep = !isNew || _later.Contains(slot);
            var member = def.Members[at];
            if (member.At is not { } from)
            {
                return;
            }

            var inward = from.Key("lineload");
            // Only when loaded curves exist is the exact place also marked in 'given', so the
            // curve fallback in PutLoads does not write the same key again at this place.
            var atPlace = _loaded.Count > 0 ? "@" + Place(member) : null;
            // A member outside any joined run has no placement, and its rank then starts at 0.
            var along = _along.GetValueOrDefault((def, at));
            var onMember = new LoadPlacing(member, meta, _metresPerUnit, _toleranceM, along);
            var rank = (From: along?.From ?? 0, At: at);
            foreach (var load in loads.Lines)
            {
                if (onMember.Of(load) is not { } owned)
                {
                    continue;
                }

                if (EntityKey.IsId(load.Key) && keep)
                {
                    Claim(load.Key, owned, inward);
                }
                else
                {
                    var keyed = owned with { Key = KeyOf(inward, load.Key, isNew), Member = Carried(load.Key, member, isNew) };
                    if (given.Add((def, inward, load.Key)))
                    {
                        if (atPlace is not null)
                        {
                            given.Add((def, atPlace, load.Key));
                        }

                        def.LineLoads.Add(keyed);
                    }
                }
            }

            var inwardPoint = from.Key("memberpointload");
            foreach (var load in loads.MemberPoints)
            {
                if (onMember.Of(load) is not { } owned)
                {
                    continue;
                }

                // Claims skip Owns; the winner is picked later by rank.
                if (EntityKey.IsId(load.Key) && keep)
                {
                    Claim(load.Key, owned, inwardPoint);
                }
                else if (Owns(def, load.Key, meta, inwardPoint))
                {
                    var keyed = owned with { Key = KeyOf(inwardPoint, load.Key, isNew), Member = Carried(load.Key, member, isNew) };
                    if (given.Add((def, inwardPoint, load.Key)))
                    {
                        if (atPlace is not null)
                        {
                            given.Add((def, atPlace, load.Key));
                        }

                        def.MemberPointLoads.Add(keyed);
                    }
                }
            }

            // Captures this row's slot, rank and member, so all claims for one key can be
            // compared.
            void Claim(string key, object onMember, string whereKey)
            {
                if (!claims.TryGetValue((def, key), out var choices))
                {
                    claims[(def, key)] = choices = [];
                }

                choices.Add((slot, rank, onMember, member, whereKey));
            }
        }

        // Surfaces make no claims. An id key on a surface that was not rekeyed goes straight to
        // the copy collector, and a rekeyed surface writes under a fresh key. Unlike members, a
        // rekeyed surface in the keeper group does not keep its ids.
        void AttachSurface(Definition def, int at, CarriedLoads loads)
        {
            var slot = new Slot(def, Part.Surface, at);
            if (_twice.Contains(slot))
            {
                return;
            }

            var keep = !_new.Contains(slot);
            var surface = def.Surfaces[at];
            if (surface.At is not { } from)
            {
                return;
            }

            var inward = from.Key("surfaceload");
            var atPlace = _surfaceLoaded.Count > 0 ? "@" + Place(surface.Vertices) : null;
            foreach (var load in loads.Surfaces)
            {
                var keyed = load with { Key = KeyOf(inward, load.Key, !keep), Surface = Carried(load.Key, surface, !keep) };
                if (EntityKey.IsId(load.Key) && keep)
                {
                    _copies.Add(def, load.Key, keyed);
                }
                else if (given.Add((def, inward, load.Key)))
                {
                    if (atPlace is not null)
                    {
                        given.Add((def, atPlace, load.Key));
                    }

                    def.SurfaceLoads.Add(keyed);
                }
            }
        }
    }

    /// <summary>
    /// Sets key and member on line and member point loads; any other load is returned as it was.
    /// </summary>
    private static object With(object load, string key, MemberSpec member)
    {
        return load switch
        {
            LineLoadSpec line => line with { Key = key, Member = member },
            MemberPointLoadSpec point => point with { Key = key, Member = member },
            _ => load,
        };
    }

    /// <summary>
    /// An id-keyed load on a row that was not rekeyed gets the member with its arrival cleared;
    /// plain keys and new rows keep the arrival.
    /// </summary>
    private static MemberSpec Carried(string load, MemberSpec member, bool isNew = false)
    {
        return isNew || !EntityKey.IsId(load) ? member : member with { At = null };
    }

    private static SurfaceSpec Carried(string load, SurfaceSpec surface, bool isNew = false)
    {
        return isNew || !EntityKey.IsId(load) ? surface : surface with { At = null };
    }

    private static string Place(MemberSpec member)
    {
        return Place(member.Vertices);
    }

    /// <summary>
    /// Exact text of the vertex list, used as an equality key for places.
    /// </summary>
    private static string Place(IReadOnlyList<Vec3d> vertices)
    {
        return Vec3d.Exact(vertices);
    }

    /// <summary>
    /// Groups pieces by move, comparing each against the first piece of every existing group, and
    /// keeps input order. An empty fallback list means no match, and that list is added as a new
    /// group.
    /// </summary>
    private static List<List<Piece>> ByMove(IEnumerable<Piece> sameId, double toleranceUnits)
    {
        var pieces = new List<List<Piece>>();
        foreach (var piece in sameId)
        {
            var holds = pieces.FirstOrDefault(g => SameMove(g[0].Move, piece.Move, toleranceUnits)) ?? [];
            if (holds.Count == 0)
            {
                pieces.Add(holds);
            }

            holds.Add(piece);
        }

        return pieces;
    }

    /// <summary>
    /// Translation entries (rows 0 to 2 of column 3) may differ by the tolerance in model units;
    /// every other entry may differ by 1e-9. Example: with toleranceUnits 0.001, X translations of
    /// 10.0000 and 10.0005 match.
    /// </summary>
    private static bool SameMove(Transform a, Transform b, double toleranceUnits)
    {
        for (var row = 0; row < 4; row++)
        {
            for (var column = 0; column < 4; column++)
            {
                var slack = column == 3 && row < 3 ? toleranceUnits : 1e-9;
                if (System.Math.Abs(a[row, column] - b[row, column]) > slack)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// Joins a run of members that are pieces of one part: the ends that meet lose their
    /// releases, the free ends keep theirs, and with no fork the run's order sets where its
    /// loads are read along it.
    private void Join(List<Piece> together, double toleranceM)
    {
        // partner[2i] and partner[2i+1] hold the end that member i's A and B ends met, or -1.
        var partner = Meetings(EndsOf(together), toleranceM, out var forked);
        for (var i = 0; i < together.Count; i++)
        {
            var (def, _, at, _, _) = together[i];
            var member = def.Members[at];
            // Ends that meet another piece get no releases; free ends keep theirs.
            def.Members[at] = member with
            {
                ReleasesA = partner[2 * i] >= 0 ? Releases.None : member.ReleasesA,
                ReleasesB = partner[(2 * i) + 1] >= 0 ? Releases.None : member.ReleasesB,
            };
        }

        // Releases are cleared even for forked runs; only the placement along the run needs a
        // single chain.
        if (forked || InOrder(partner) is not { } order)
        {
            return;
        }

        // Members are passed in walk order with their flip flags, so along[i] belongs to order[i].
        if (LoadPlacing.Along.Of(order.Select(o => (together[o.At].Def.Members[together[o.At].At], o.Flipped)).ToList()) is not { } along)
        {
            return;
        }

        for (var i = 0; i < order.Count; i++)
        {
            _along[(together[order[i].At].Def, together[order[i].At].At)] = along[i];
        }
    }

    /// <summary>
    /// End 2i is member i's A and end 2i+1 its B, so k/2 gives the member and k's parity the end.
    /// </summary>
    private static Vec3d[] EndsOf(List<Piece> together)
    {
        var ends = new Vec3d[2 * together.Count];
        for (var i = 0; i < together.Count; i++)
        {
            var member = together[i].Def.Members[together[i].At];
            ends[2 * i] = member.A;
            ends[(2 * i) + 1] = member.B;
        }

        return ends;
    }

    /// Pairs each end with an end of another member lying within tolerance of it.  An end
    /// met a second time marks a fork and says so, since a run with a fork in it has no order at all.
    private static int[] Meetings(Vec3d[] ends, double toleranceM, out bool forked)
    {
        // Ends are sorted by X, so only ends within toleranceM in X are compared; the inner loop
        // stops at the first end beyond that window.
        var partner = Enumerable.Repeat(-1, ends.Length).ToArray();
        forked = false;
        var along = Enumerable.Range(0, ends.Length).OrderBy(k => ends[k].X).ToArray();
        for (var i = 0; i < along.Length; i++)
        {
            for (var j = i + 1; j < along.Length && ends[along[j]].X - ends[along[i]].X <= toleranceM; j++)
            {
                // Skips the two ends of one member and ends farther apart than the tolerance.
                if (along[i] / 2 == along[j] / 2 || ends[along[i]].DistanceTo(ends[along[j]]) > toleranceM)
                {
                    continue;
                }

                // An end that already had a partner marks a fork, and the newer pairing overwrites
                // it. Example: three ends at one point give a fork.
                forked |= partner[along[i]] >= 0 || partner[along[j]] >= 0;
                partner[along[i]] = along[j];
                partner[along[j]] = along[i];
            }
        }

        return partner;
    }

    /// The order of a run of joined members, walked from whichever end never met another.
    private static List<(int At, bool Flipped)>? InOrder(int[] partner)
    {
        // A simple chain has exactly two free ends; any other count means a ring or a break.
        var free = Enumerable.Range(0, partner.Length).Where(k => partner[k] < 0).ToList();
        if (free.Count != 2)
        {
            return null;
        }

        var order = new List<(int, bool)>();
        // The walk starts at a free A end when there is one. Entering a member at its B end marks
        // it flipped, and the next member is the partner of the end it leaves by.
        for (int end = free.FirstOrDefault(k => k % 2 == 0, free[0]), met; end >= 0; end = met)
        {
            order.Add((end / 2, (end & 1) == 1));
            met = partner[end ^ 1];
        }

        // A walk that does not reach every member, such as a chain beside a separate ring, gives
        // null. Example: M0 A(0,0,0) B(1,0,0) and M1 A(2,0,0) B(1,0,0) have free ends 0 and 2, and
        // the walk gives (0, false) then (1, true).
        return order.Count == partner.Length / 2 ? order : null;
    }

    /// <summary>
    /// Identifies a row by definition, part kind and index.
    /// </summary>
    private readonly record struct Slot(Definition Def, Part Part, int At);

    private enum Part
    {
        Member,
        Support,
        Surface,
    }
}
