using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Grasshopper2.Components;
using Grasshopper2.Data;
using Grasshopper2.Data.Meta;
using Grasshopper2.Display;
using Grasshopper2.Doc;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2;

/// <summary>
/// A keeper's member, read once and drawn from what that yields.
/// </summary>
internal sealed record MemberToDraw(MemberSpec Member, double Scale, MetaData Meta)
{
    private (Mesh Mesh, Polyline[] Silhouette)? _solid;
    private MemberToDraw _before;
    private IReadOnlyList<SolidPiece> _pieces;

    // Takes over the geometry of the same member's earlier keeper, so a member whose
    // pieces have not changed is not built again.
    public void Follows(MemberToDraw before)
    {
        // Locking the earlier keeper keeps its solid from being read while it is still being
        // built; an earlier keeper that never drew passes on its own predecessor, so the chain
        // stays one step long.
        lock (before)
            _before = before._solid != null ? before : before._before;
    }

    public (Mesh Mesh, Polyline[] Silhouette) Solid()
    {
        lock (this)
        {
            // A keeper builds once; later calls return the same mesh and silhouette.
            if (_solid != null) return _solid.Value;

            var section = KnownOutlines.Of(Member.Section);
            // A section with no known outline draws nothing rather than failing, and is not
            // stored, so a later call tries again.
            if (section == null) return (null, System.Array.Empty<Polyline>());

            // The pieces first, and the mesh built only when no earlier keeper's geometry
            // fits them.
            var pieces = SolidPlacement.MemberPieces(Member, section, "");
            _pieces = pieces;
            _solid = _before?.SweptAlong(pieces, Scale);
            // The earlier keeper is let go once it has been asked, so a chain of keepers is not
            // held across solutions.
            _before = null;

            if (_solid == null)
            {
                var (mesh, lines) = MemberMeshes.Solid(pieces, Scale);
                _solid = (mesh, MemberSolids.Runs(lines));
            }

            return _solid.Value;
        }
    }

    // This keeper's geometry, when every piece is the same as the given ones. Null - a
    // changed outline, a changed scale, a changed piece somewhere - builds fresh instead.
    private (Mesh Mesh, Polyline[] Silhouette)? SweptAlong(
        IReadOnlyList<SolidPiece> pieces, double scale)
    {
        lock (this)
        {
            // A keeper that never drew, or was drawn at another scale, has nothing to lend.
            if (_solid == null || Scale != scale
                || _pieces is not { } before)
                return null;
            return before.Count == pieces.Count && before.Zip(pieces).All(p => Same(p.First, p.Second))
                ? _solid : null;
        }
    }

    /// <summary>
    /// The record equality covers every field but the outline arrays, which compare by reference;
    /// those are copied over and then compared point by point.
    /// </summary>
    private static bool Same(SolidPiece a, SolidPiece b) =>
        (a with { Outer = b.Outer, Holes = b.Holes }).Equals(b)
        && a.Outer.SequenceEqual(b.Outer)
        && a.Holes.Count == b.Holes.Count
        && a.Holes.Zip(b.Holes).All(h => h.First.SequenceEqual(h.Second));
}

/// <summary>
/// Keeping and showing each member's piece, shared by Jam and Slide.
/// </summary>
internal static class MemberSolids
{
    // Recall runs once per piece, and the solid once from what it yields.
    public static void Keep(IDataAccess access, MemberSpec member, MetaData meta, double scale)
    {
        // Members whose section has no known outline are not kept, as they would draw nothing.
        if (KnownOutlines.Key(member.Section) != null)
            access.CustomData.Add(new MemberToDraw(member, scale, meta));
    }

    // Learns the outlines of every section the members use first, so this solution's
    // members draw with this solution's sections; complete says whether all are known.
    public static List<MemberToDraw> Keep(
        IDataAccess access, global::Grasshopper2.Doc.Document doc,
        IReadOnlyList<(MemberSpec Member, MetaData Meta)> members, double scale,
        out bool complete, IReadOnlyList<MemberToDraw> before = null)
    {
        var sections = new HashSet<SectionSpec>(ReferenceEqualityComparer.Instance);
        foreach (var (member, _) in members)
            if (member.Section is { } section) sections.Add(section);
        // Outlines are learnt before any member is kept, so the Key test below sees this
        // solution's sections.
        SectionOutlines.Learn(access, doc, sections, new HashSet<string>(StringComparer.Ordinal), true);
        complete = KnownOutlines.Missing(sections).Count == 0;

        // Each member follows the earlier keeper of the same key, so an unchanged member's
        // geometry is reused rather than built again.
        var followed = new Dictionary<string, MemberToDraw>(before?.Count ?? 0, StringComparer.Ordinal);
        if (before != null)
            foreach (var b in before)
                if (b.Member.Key.Length > 0) followed.TryAdd(b.Member.Key, b);

        var noted = new List<MemberToDraw>(members.Count);
        foreach (var (member, meta) in members)
            if (KnownOutlines.Key(member.Section) != null)
            {
                var piece = new MemberToDraw(member, scale, meta);
                // Only a keyed member can follow; the reuse still depends on every piece being
                // equal, so a changed member builds fresh.
                if (member.Key.Length > 0 && followed.TryGetValue(member.Key, out var b)) piece.Follows(b);
                noted.Add(piece);
            }

        Note(access, noted);
        return noted;
    }

    // Each kept once per solution, for Show to draw.
    public static void Note(IDataAccess access, List<MemberToDraw> noted)
    {
        foreach (var piece in noted)
            access.CustomData.Add(piece);
    }

    // Grows the given bounds by the preview's clipping box, where the cache has a valid one.
    public static BoundingBox Bounds(BoundingBox own, DisplayCache cache)
    {
        if (cache?.Clipping is { IsValid: true } box)
            own.Union(box);
        return own;
    }

    // Joins consecutive lines into the polylines a silhouette is drawn from, starting a new
    // one wherever a line does not start where the last one ended.
    public static Polyline[] Runs(Line[] lines)
    {
        var runs = new List<Polyline>();
        Polyline run = null;
        foreach (var line in lines)
        {
            // Exact point equality: lines that meet only within tolerance start a new run. For
            // example, lines A to B, B to C and D to E give two runs, A-B-C and D-E.
            if (run == null || run.Last != line.From)
            {
                run = new Polyline();
                run.Add(line.From);
                runs.Add(run);
            }

            run.Add(line.To);
        }

        return runs.ToArray();
    }

    // The tubes go onto the model as meshes; everything else the toolkit draws already.
    public static void Show(SolutionData result, DisplayBag bag, CancellationToken token)
    {
        foreach (var item in result.CustomData.BagContents)
            if (item is MemberToDraw member)
            {
                // Cancelling stops before the next build; members already added stay in the bag.
                if (token.IsCancellationRequested) return;
                var (mesh, lines) = member.Solid();

                if (mesh != null) bag.AddMesh(Pear<Mesh>.Create(mesh, member.Meta));
                foreach (var run in lines) bag.AddCurve(Pear<Polyline>.Create(run, member.Meta));
            }
    }

}
