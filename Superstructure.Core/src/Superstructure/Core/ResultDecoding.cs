using Belnoto.Loopback.V1;
using Superstructure.Contracts;
using SpanPiece = Superstructure.Contracts.SpanPiece;
using PaletteStop = Superstructure.Contracts.PaletteStop;

namespace Superstructure.Core;

/// <summary>
/// Results contract decoding — the C# mirror of
/// belnoto_store::results::decode_result / belnoto_loopback::results::decode_results
/// / belnoto_core::results. The decoded shapes ARE Superstructure.Contracts.*; the
/// wire↔model translation lives here (TS requests the protobuf frame explicitly and
/// receives these contract shapes directly — web/core/ffi.ts decodeResults).
/// </summary>
internal static class ResultDecoding
{
    // ---------- helpers: protobuf → contract scalars ----------

    /// <summary>Fixed 32-bit blob (f32) — exact `floats_to_bytes` round trip.</summary>
    public static float[] Floats(Google.Protobuf.Collections.RepeatedField<float> field)
    {
        // Empty fields return a shared empty array instead of allocating a new one.
        if (field.Count == 0) return [];
        var arr = new float[field.Count];
        field.CopyTo(arr, 0);
        return arr;
    }

    /// <summary>Fixed 32-bit blob (u32) — bit-preserving as int. stability fp32_bit_equality_is_the_gate over ints: cast uint→int preserves bits.</summary>
    public static int[] Ints(Google.Protobuf.Collections.RepeatedField<uint> field)
    {
        if (field.Count == 0) return [];
        var arr = new uint[field.Count];
        field.CopyTo(arr, 0);
        var ints = new int[arr.Length];
        // BlockCopy copies raw bytes, so each uint keeps its exact bit pattern as an int; values
        // above int.MaxValue come out negative rather than clamped. Count is in bytes: 4 per
        // element, so 10 ids copy 40 bytes.
        Buffer.BlockCopy(arr, 0, ints, 0, arr.Length * 4);
        return ints;
    }

    // ---------- Tessellated mesh — belnoto_loopback::results::decode_mesh ----------

    /// <summary>Tessellated mesh — the single-mesh decode (decode_mesh): owners
    /// unioned in edge→quad→tri order, tier-1 nodes as a per-node index map,
    /// blocks laid out once at decode. web/core/ffi.ts decodeMesh.</summary>
    public static MeshView Mesh(AnalysisMesh m) => Mesh(m, new Dictionary<ulong, SurfacePiece>(), out _);

    /// <summary>Tessellated mesh WITH the per-tick payload carry
    /// (stability results_payload_carry — belnoto_loopback::results::decode_mesh_held):
    /// pieces are keyed by content fingerprint; a surface that carries a payload
    /// is (re)held under its fingerprint, one that omits it decodes against the
    /// held piece with the same fingerprint. `used` collects the fingerprints
    /// that were laid out.</summary>
    public static MeshView Mesh(AnalysisMesh m, IDictionary<ulong, SurfacePiece> held, out HashSet<ulong> used)
    {
        used = [];
        // Any per-member surface switches to the concatenated layout, and the flat top-level
        // arrays are then ignored.
        if (m.Surfaces.Count > 0) return PerMember(m, held, used);
        // ToDictionary throws on a duplicate owner key, so each entity may appear only once per
        // owner list.
        static Dictionary<string, int[]> Owners(IEnumerable<MeshOwner> owners) =>
            owners.ToDictionary(o => Keys.Hex(o.Entity.Value), o => Ints(o.Elements));
        var mesh = new MeshView(
            Fingerprint: m.Fingerprint,
            PositionsM: Floats(m.PositionsM),
            Edges: Ints(m.Edges),
            Quads: Ints(m.Quads),
            Triangles: Ints(m.Triangles),
            EdgeOwners: Owners(m.EdgeOwners),
            QuadOwners: Owners(m.QuadOwners),
            TriangleOwners: Owners(m.TriangleOwners),
            Tier1Nodes: m.Tier1Nodes.ToDictionary(n => Keys.Hex(n.Node.Value), n => (int)n.MeshIndex));
        return MeshBlocks.Layout(mesh);
    }

    /// <summary>belnoto_loopback::results::decode_mesh_per_member — the per-member
    /// concatenation: the SAME single owner rule, element ids offset by the running
    /// vertex total.</summary>
    private static MeshView PerMember(AnalysisMesh m, IDictionary<ulong, SurfacePiece> held, HashSet<ulong> used)
    {
        // Summed as long so a large total vertex count does not overflow before the array size is
        // computed.
        var totalVerts = m.Surfaces.Sum(s => (long)s.VertexCount);
        var positions = new float[totalVerts * 3];
        var quads = new List<int>();
        var triangles = new List<int>();
        var edgeOwners = new Dictionary<string, int[]>();
        var faceOwners = new Dictionary<string, int[]>();
        var vertexOffset = 0;
        foreach (var surface in m.Surfaces)
        {
            var member = Keys.Hex(surface.Member.Value);
            // Fingerprint dedup: a surface WITH a payload is (re)held; one WITHOUT
            // reuses the held piece under the same fingerprint.
            SurfacePiece? piece = null;
            if (surface.PositionsM.Count > 0)
            {
                piece = new SurfacePiece(Floats(surface.PositionsM), Ints(surface.Quads),
                    Ints(surface.Triangles));
                // Re-holding under the same fingerprint replaces the earlier piece, so later
                // surfaces that omit the payload read the newest one.
                held[surface.Fingerprint] = piece;
            }
            else if (held.TryGetValue(surface.Fingerprint, out var h)) piece = h;
            var verts = (int)surface.VertexCount;
            // A piece is laid out only when its position count matches the declared vertex count
            // (3 floats per vertex). A surface with no payload and no held piece, or a mismatched
            // one, gets no faces or owners, but its positions stay zero-filled.
            if (piece is not null && piece.PositionsM.Length == 3 * verts)
            {
                used.Add(surface.Fingerprint);
                Array.Copy(piece.PositionsM, 0, positions, 3 * vertexOffset, piece.PositionsM.Length);
                // Owner ids are face indices, not offsets into the flat array: with 2 quads
                // already added (8 ints), this member's first quad is face 2.
                var quadBase = quads.Count / 4;
                foreach (var q in piece.Quads) quads.Add(q + vertexOffset);
                var triBase = triangles.Count / 3;
                foreach (var t in piece.Triangles) triangles.Add(t + vertexOffset);
                // Quads are recorded as this member's edge owners and triangles as its face
                // owners. Each member key keeps only the last surface written under it.
                edgeOwners[member] = Enumerable.Range(quadBase, piece.Quads.Length / 4).ToArray();
                faceOwners[member] = Enumerable.Range(triBase, piece.Triangles.Length / 3).ToArray();
            }
            // Advanced even for a skipped surface, so later surfaces still land at their declared
            // slots. For example, surfaces of 4 and 6 vertices put the second at vertex 4, float
            // 12.
            vertexOffset += verts;
        }
        return MeshBlocks.Layout(new MeshView(
            m.Fingerprint, positions, [], [.. quads], [.. triangles],
            new Dictionary<string, int[]>(), edgeOwners, faceOwners,
            new Dictionary<string, int>()));
    }

    // ---------- Member span family — decode_spans ----------

    /// <summary>decode_spans — cumulative-station pieces, IEEE-754 bit-exact
    /// (byte_gather fp32_bit_equality_is_the_gate over ints; fixed_point_and_byte_gathers_are_bit_exact).
    /// Merges over an EXISTING member map (web/core/ffi.ts spansOf).</summary>
    public static SpanFieldsView Spans(SpanFieldsView? existing, SpanFields s)
    {
        // When the existing map is a concrete Dictionary, it is updated in place, so the earlier
        // view sees the new members too. Any other map type starts afresh and drops the earlier
        // members.
        var members = existing?.Members as Dictionary<string, IReadOnlyList<SpanPiece>>
            ?? new Dictionary<string, IReadOnlyList<SpanPiece>>();
        foreach (var m in s.Members)
        {
            // The curve count applies only to envelopes, with a minimum of 1. Order 0 on the wire
            // means the default of 4.
            var curves = s.Envelope ? (int)Math.Max(1u, s.Curves) : 1;
            var order = (int)(s.Order == 0 ? 4u : s.Order);
            members[Keys.Hex(m.Member.Value)] =
                [.. m.Pieces.Select(p => new SpanPiece(Floats(p.TEnd), Floats(p.A), Floats(p.B), Floats(p.C))
                {
                    Curves = curves,
                    Order = order,
                    Governors = [.. p.Governors
                        .Select(g => g.Value.Length > 0 ? Keys.Hex(g.Value) : null)],
                })];
        }
        // The corner-id → label table is CUMULATIVE: each payloaded chart states
        // its own corners → pooled across charts.
        var corners = existing?.Corners as Dictionary<string, string>
            ?? new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var c in s.Corners)
            if (c.Id is { Value.Length: > 0 }) corners[Keys.Hex(c.Id.Value)] = c.Label;
        return new SpanFieldsView(
            s.Envelope ? "envelope" : Keys.Hex(s.LoadCase.Value),
            s.Quantity, s.Unit, s.RangeMin, s.RangeMax, s.Magnitude, members)
        {
            Envelope = s.Envelope,
            Purpose = ResultDecoding.Purpose(s.EnvelopePurpose),
            MaxSideRange = (s.MaxSideRangeMin, s.MaxSideRangeMax),
            MinSideRange = (s.MinSideRangeMin, s.MinSideRangeMax),
            CurveCombinations = [.. s.CurveCombinations.Select(u => Keys.Hex(u.Value))],
            Corners = corners,
        };
    }

    /// <summary>Cross-tick result-family carry (decodeResults): families flagged in
    /// `carried` take the fresh copy; the others keep last tick's copy unchanged.
    /// A tick change (or an empty previous tick) returns the fresh view as is.</summary>
    public static ResultsView Merge(
        ResultsView before,
        IReadOnlySet<ResultFamily> carried,
        ResultsView fresh)
    {
        bool Has(ResultFamily f) => carried.Contains(f);
        // An empty tick on the previous view means there is nothing to carry, and a tick change
        // makes last tick's families stale, so the fresh view wins outright.
        if (before.Tick != fresh.Tick || before.Tick.Length == 0) return fresh;
        var env = Has(ResultFamily.Envelope);
        return fresh with
        {
            Deflections = Has(ResultFamily.Deflections) ? fresh.Deflections : before.Deflections,
            Reactions = Has(ResultFamily.Reactions) ? fresh.Reactions : before.Reactions,
            MemberForces = Has(ResultFamily.MemberForces) ? fresh.MemberForces : before.MemberForces,
            Arrays = Has(ResultFamily.MeshArrays) ? fresh.Arrays : before.Arrays,
            SpanFields = Has(ResultFamily.SpanFields) ? fresh.SpanFields : before.SpanFields,
            BeamShapes = Has(ResultFamily.BeamShapes) ? fresh.BeamShapes : before.BeamShapes,
            EnvelopeStations = env ? fresh.EnvelopeStations : before.EnvelopeStations,
            EnvelopePeakM = env ? fresh.EnvelopePeakM : before.EnvelopePeakM,
            EnvelopePeakNode = env ? fresh.EnvelopePeakNode : before.EnvelopePeakNode,
            EnvelopeGovernor = env ? fresh.EnvelopeGovernor : before.EnvelopeGovernor,
            CombinationsFolded = env ? fresh.CombinationsFolded : before.CombinationsFolded,
            CombinationsTotal = env ? fresh.CombinationsTotal : before.CombinationsTotal,
            EnvelopeNodes = env ? fresh.EnvelopeNodes : before.EnvelopeNodes,
            EnvelopeReactions = env ? fresh.EnvelopeReactions : before.EnvelopeReactions,
            EnvelopeGovernorId = env ? fresh.EnvelopeGovernorId : before.EnvelopeGovernorId,
            // The mesh family is immutable per build → carried forward identically.
            Mesh = fresh.Mesh ?? before.Mesh,
        };
    }

    /// <summary>Cross-layer composition — the wire family rule (5.2a.6): an absent
    /// result family means "unchanged", so diffs compose in tick order; a map
    /// family unions cumulatively per key (later layer wins); span charts union
    /// per case, then per member (decodeResults' compose).</summary>
    public static ResultsView Compose(
        IReadOnlyList<(ResultsView Part, IReadOnlySet<ResultFamily> Carried)> parts)
    {
        ResultsView? acc = null;
        foreach (var (res, carried) in parts)
        {
            bool Has(ResultFamily f) => carried.Contains(f);
            // Layers with an empty tick are skipped, and the first non-empty layer becomes the
            // base as is, without checking its carried flags.
            if (res.Tick.Length == 0) continue;
            if (acc is null)
            {
                acc = res;
                continue;
            }
            var env = Has(ResultFamily.Envelope);
            // Only the first layer that brings envelope data while the accumulator still has no
            // peak and no governor id sets the envelope scalars. Later envelope layers do not
            // overwrite them.
            var envOwner = env && acc.EnvelopePeakM == 0
                           && acc.EnvelopeGovernorId is null;
            static IReadOnlyDictionary<string, IReadOnlyDictionary<string, SpanFieldsView>> UnionSpans(
                IReadOnlyDictionary<string, IReadOnlyDictionary<string, SpanFieldsView>> under,
                IReadOnlyDictionary<string, IReadOnlyDictionary<string, SpanFieldsView>> over)
            {
                // Same two-level union as UnionSpanCases: cases union, and members within a shared
                // case over-merge.
                if (under.Count == 0) return over;
                var merged = new Dictionary<string, IReadOnlyDictionary<string, SpanFieldsView>>(under);
                foreach (var (case_, members) in over)
                {
                    merged[case_] = merged.TryGetValue(case_, out var prev) ? OverMerge(prev, members) : members;
                }
                return merged;
            }
            // Absent families leave the accumulator untouched, so applying the layers in order
            // gives the later layer the win per key.
            acc = acc with
            {
                Cases = Has(ResultFamily.Cases) ? res.Cases : acc.Cases,
                Edition = Has(ResultFamily.Cases) ? res.Edition : acc.Edition,
                EnvelopePeakM = envOwner ? res.EnvelopePeakM : acc.EnvelopePeakM,
                EnvelopePeakNode = envOwner ? res.EnvelopePeakNode : acc.EnvelopePeakNode,
                EnvelopeGovernor = envOwner ? res.EnvelopeGovernor : acc.EnvelopeGovernor,
                EnvelopeGovernorId = envOwner ? res.EnvelopeGovernorId : acc.EnvelopeGovernorId,
                CombinationsFolded = envOwner ? res.CombinationsFolded : acc.CombinationsFolded,
                CombinationsTotal = envOwner ? res.CombinationsTotal : acc.CombinationsTotal,
                Deflections = Has(ResultFamily.Deflections)
                    ? OverMerge(acc.Deflections, res.Deflections)
                    : acc.Deflections,
                Reactions = Has(ResultFamily.Reactions)
                    ? OverMerge(acc.Reactions, res.Reactions)
                    : acc.Reactions,
                MemberForces = Has(ResultFamily.MemberForces)
                    ? OverMerge(acc.MemberForces, res.MemberForces)
                    : acc.MemberForces,
                Arrays = Has(ResultFamily.MeshArrays)
                    ? OverMerge(acc.Arrays, res.Arrays)
                    : acc.Arrays,
                SpanFields = Has(ResultFamily.SpanFields)
                    ? UnionSpans(acc.SpanFields, res.SpanFields)
                    : acc.SpanFields,
                BeamShapes = Has(ResultFamily.BeamShapes)
                    ? OverMerge(acc.BeamShapes, res.BeamShapes)
                    : acc.BeamShapes,
                EnvelopeStations = env && res.EnvelopeStations.Count > 0
                    ? res.EnvelopeStations
                    : acc.EnvelopeStations,
                EnvelopeNodes = env && res.EnvelopeNodes.Count > 0
                    ? res.EnvelopeNodes
                    : acc.EnvelopeNodes,
                EnvelopeReactions = env && res.EnvelopeReactions.Count > 0
                    ? res.EnvelopeReactions
                    : acc.EnvelopeReactions,
                Mesh = res.Mesh ?? acc.Mesh,
                CrossSections = res.CrossSections ?? acc.CrossSections,
            };
        }
        return acc ?? ResultsView.Empty;
    }

    /// <summary>Per-key over-merge: an id present in both takes the OVER value
    /// wholesale (the protocol sends a whole family per changed value);
    /// under-only keys survive.</summary>
    internal static IReadOnlyDictionary<string, T> OverMerge<T>(
        IReadOnlyDictionary<string, T> under, IReadOnlyDictionary<string, T> over)
    {
        // When under is empty, the over map itself is returned, not a copy, so both results share
        // it.
        if (under.Count == 0) return over;
        var merged = new Dictionary<string, T>(under);
        foreach (var (key, value) in over) merged[key] = value;
        return merged;
    }

    /// <summary>Two-level per-key union: case → member → view. Cases absent
    /// from `over` survive; a case present in both unions per member by the
    /// same over-merge rule one level down.</summary>
    internal static IReadOnlyDictionary<string, IReadOnlyDictionary<string, SpanFieldsView>> UnionSpanCases(
        IReadOnlyDictionary<string, IReadOnlyDictionary<string, SpanFieldsView>> under,
        IReadOnlyDictionary<string, IReadOnlyDictionary<string, SpanFieldsView>> over)
    {
        if (under.Count == 0) return over;
        var merged = new Dictionary<string, IReadOnlyDictionary<string, SpanFieldsView>>(under);
        foreach (var (case_, members) in over)
        {
            merged[case_] = merged.TryGetValue(case_, out var prev) ? OverMerge(prev, members) : members;
        }
        return merged;
    }

    /// <summary>Result case identities from a family's cases: AUTHORITATIVE and
    /// classifiable — they win over the bridged `/attributes` mirror. Same
    /// contract as decode_cases (preserving Order); empty → mirror.</summary>
    public static IReadOnlyList<CaseInfo> Cases(
        IReadOnlyList<CaseInfo> mirror,
        ResultCases? family) =>
        family is null || family.Cases.Count == 0
            ? mirror
            : [.. family.Cases.Select(c => new CaseInfo(
                Keys.Hex(c.Id.Value),
                c.Name,
                c.Combination)
            {
                Group = (ResultGroup)c.Group,
                Number = (int)c.Number,
                Purposes = [.. c.Purposes.Select(Purpose)],
            })];

    // ---------- §1b Beam-shape detail — decode_shapes / decode_purpose ----------

    /// <summary>Unified result-purpose vocab decode (core::results::ResultPurpose::from_wire)
    /// — the wire value maps one-to-one onto the contract enum.</summary>
    public static ResultPurpose Purpose(CasePurpose p) => (ResultPurpose)(int)p;

    /// <summary>Beam-shape detail decode — belnoto_loopback::results::decode_shapes.
    /// Merges over `existing` (web/core/ffi.ts shapesOf).</summary>
    public static BeamShapesView Shapes(BeamShapesView? existing, BeamShapes s)
    {
        // As with spans, a Dictionary-typed existing map is updated in place; other map types
        // start afresh.
        var members = existing?.Members as Dictionary<string, IReadOnlyList<ElementShapeView>>
            ?? new Dictionary<string, IReadOnlyList<ElementShapeView>>();
        foreach (var m in s.Members)
            members[Keys.Hex(m.Member.Value)] = [.. m.Elements.Select(e =>
                new ElementShapeView((int)e.Edge, Floats(e.RestM), Floats(e.Axes), Floats(e.KnotsM),
                    Floats(e.PositionM), Floats(e.RotationRad)))];
        return new BeamShapesView(Keys.Hex(s.LoadCase.Value), members);
    }

    /// <summary>Whole-mesh arrays as reported. Merges over `existing`
    /// (web/core/ffi.ts arraysOf): incoming displacements and rotations are
    /// appended to the existing ones, and an empty incoming array keeps them;
    /// scalars merge per key; an empty palette keeps the existing one.</summary>
    public static MeshArraysView Arrays(MeshArraysView? existing, MeshArrays a)
    {
        var displacements = Floats(a.DisplacementsM);
        // Incoming displacements are appended after the existing ones, not substituted. For
        // example, 6 existing floats plus 6 incoming give 12. An empty incoming array keeps the
        // existing ones.
        if (existing?.DisplacementsM.Length > 0)
        {
            displacements = displacements.Length == 0
                ? existing.DisplacementsM
                : Concat(existing.DisplacementsM, displacements);
        }
        var scalars = existing?.Scalars as Dictionary<string, ScalarField>
            ?? new Dictionary<string, ScalarField>();
        foreach (var s in a.Scalars)
            scalars[s.Key] = new ScalarField(s.Key, s.Unit, Floats(s.Values), s.RangeMin, s.RangeMax)
            {
                Palette = [.. s.Palette.Select(p => new PaletteStop(p.T, p.R, p.G, p.B))],
                EnvelopePurpose = Purpose(s.EnvelopePurpose),
            };
        // An empty incoming palette keeps the existing one, or an empty list when there is none.
        IReadOnlyList<PaletteStop> palette = a.Palette.Count > 0
            ? [.. a.Palette.Select(p => new PaletteStop(p.T, p.R, p.G, p.B))]
            : existing?.Palette ?? Array.Empty<PaletteStop>();
        var rotations = Floats(a.RotationsRad);
        if (existing?.RotationsRad.Length > 0)
        {
            rotations = rotations.Length == 0
                ? existing.RotationsRad
                : Concat(existing.RotationsRad, rotations);
        }
        return new MeshArraysView(a.Fingerprint, displacements, scalars, palette)
        {
            RotationsRad = rotations,
            EnvelopePurpose = a.EnvelopeDisplacementPurpose != CasePurpose.Unspecified
                ? Purpose(a.EnvelopeDisplacementPurpose)
                : existing?.EnvelopePurpose ?? ResultPurpose.Unspecified,
        };
    }

    private static float[] Concat(float[] a, float[] b)
    {
        var arr = new float[a.Length + b.Length];
        Array.Copy(a, arr, a.Length);
        Array.Copy(b, 0, arr, a.Length, b.Length);
        return arr;
    }

    /// <summary>One piece — the C# mirror of `SurfacePiece` (belnoto_loopback::results::decode).</summary>
    internal sealed record SurfacePiece(float[] PositionsM, int[] Quads, int[] Triangles);
}
