/*
 * Turns the cross-section pieces of a solved model into solids, with parallel lists of each shown
 * piece's designation and member id. Process reads the pinned units and the optional member list,
 * warns about each value that is not a member, and registers the members it wants. It then reads
 * the results; if the sections are not in yet, it returns with a remark. Laid solids are cached in
 * _laid under a key made of the sections' fingerprint, the scale and a hash of the member order,
 * so solids are rebuilt only when one of these changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Superstructure.Contracts;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using GrasshopperIO;
using Rhino.Geometry;
using Superstructure.Rhino;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// The cross-sections as solids, each on its layer. One for every member, or only the
/// ones named, in the order named; pieces that cannot be placed are left out, and a
/// warning counts them.
/// </summary>
[IoIdAttribute("4f6a2c8e-9d3b-4e71-a5c0-7b2e1d8f3a96")]
public sealed class CrossSectionsComponent : DrawingResultComponent
{
    private static readonly ComponentText T = ResultTexts.CrossSections;
    /// <summary>
    /// Index of the member list both in T.Inputs and among the input parameters; AddInputs must add
    /// it right after the model input so it stays at this index.
    /// </summary>
    private const int MembersIn = 1;

    /// <summary>The last laid solids, kept until the sections, the scale or the order change.</summary>
    private Laid? _laid;
    private readonly PlainMetas _metas = new(supports: false);

    /// <summary>For a new component.</summary>
    public CrossSectionsComponent() : base(T, "Display") { }

    /// <summary>From a file.</summary>
    public CrossSectionsComponent(IReader reader) : base(reader) { }

    protected override string IconName => "2dElements";

    protected override void AddInputs(InputAdder inputs)
    {
        var inputTexts = T.Inputs;
        AddModel(inputs);
        inputs.AddGeneric(inputTexts[MembersIn].Name, inputTexts[MembersIn].Nickname,
            inputTexts[MembersIn].Text, Access.List, Requirement.MayBeMissing);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
        var outputTexts = T.Outputs;
        outputs.AddGeneric(outputTexts[0].Name, outputTexts[0].Nickname, outputTexts[0].Text, Access.List);
        outputs.AddText(outputTexts[1].Name, outputTexts[1].Nickname, outputTexts[1].Text, Access.List);
        outputs.AddText(outputTexts[2].Name, outputTexts[2].Nickname, outputTexts[2].Text, Access.List);
    }

    /// <summary>There is no map to release.</summary>
    protected override void SweepCaches() { }

    protected override void Process(IDataAccess access)
    {
        if (Handle(access) is not { } handle)
        {
            return;
        }

        var pinned = PinnedUnits.Read(access, Document, this, handle);
        var order = ContourParts.MemberIds(access, MembersIn, handle,
            Parameters.Input(MembersIn), pinned, lines: true, out var missed);
        foreach (var value in missed)
        {
            access.AddWarning("Not a member", DrawnResultTexts.NotAMember(ValueNames.Of(value)));
        }
        Want(handle, ResultWant.CrossSections, members: order);

        if (AppWait.Results(access, handle, InstanceId) is not { } view)
        {
            return;
        }
        if (view.CrossSections is not { } sections)
        {
            access.AddRemark("Not in yet", "The cross-sections are not in yet; they come with the next solve.");
            return;
        }

        var scale = pinned.MetresPerUnit;
        // Zero stands for "no member list". OR-ing with 1 makes every list's hash odd, so a given
        // list, even an empty one, never shares the key of no list. For example, a raw hash of 4
        // becomes 5, and a raw hash of 0 becomes 1.
        var orderHash = 0;
        if (order is not null)
        {
            var hash = new HashCode();
            foreach (var id in order)
            {
                hash.Add(id);
            }
            orderHash = hash.ToHashCode() | 1;
        }
        var key = (sections.Fingerprint, scale, orderHash);
        // The key is a value tuple, so != compares all three parts; a cached result is reused only
        // when the fingerprint, the scale and the order all match.
        if (_laid is null || _laid.Key != key)
        {
            _laid = Lay(key, sections, order, scale);
        }
        var laid = _laid;
        // The warning is raised on every solve while the cached result has failures, not only on
        // the solve that built it.
        if (laid.Failed > 0)
        {
            access.AddWarning("Not built", DrawnResultTexts.NotBuilt(laid.Failed));
        }

        var metas = _metas.Of(Document, handle, scale);
        // Shown and Solids have the same length and order, so each solid lines up with its piece's
        // bake data, designation and member id. A null solid keeps its slot, and the third array
        // flags it.
        access.SetTwig(0, laid.Solids,
            laid.Shown.Select(p => BakeMeta(ContourDrawing.Of(metas, p.MemberId), p)).ToArray(),
            laid.Solids.Select(s => s is null).ToArray());
        access.SetTwig(1, laid.Shown.Select(p => p.Designation).ToArray());
        access.SetTwig(2, laid.Shown.Select(p => p.MemberId).ToArray());
    }

    /// <summary>One piece's own bake recipe: the drawing's values with the layer and
    /// name set to the piece's own.</summary>
    internal static MetaData BakeMeta(MetaData values, SolidPiece piece) => values
        .Add(StandardNames.Rhino.Layer, CrossSectionGeometry.LayerPath(piece.Designation))
        .Add(StandardNames.Rhino.Name, piece.MemberId);

    private static Laid Lay(
        (ulong Fingerprint, double Scale, int Order) key,
        CrossSectionsView view, List<string>? order, double scale)
    {
        var pieces = view.Pieces;
        if (order is not null)
        {
            // A lookup gives an empty sequence for an id it lacks, so unknown ids add nothing. A
            // repeated id repeats that member's pieces, and the pieces of members not listed are
            // dropped.
            var byMember = pieces.ToLookup(p => p.MemberId);
            pieces = order.SelectMany(id => byMember[id]).ToList();
        }
        var list = pieces.ToList();
        // Failed counts only the pieces dropped here: those with no frame or with fewer than three
        // outline points. A piece that passes but whose build gives null stays in Shown with a
        // null solid.
        var shown = list.Where(p => SolidPlacement.Frame(p) is not null
            && SolidPlacement.Outline(p.Outer, true).Item1.Count >= 3).ToList();
        var solids = new Brep?[shown.Count];
        // Each iteration writes only its own slot of the array, so the parallel loop needs no
        // locking.
        System.Threading.Tasks.Parallel.For(0, shown.Count, i =>
            solids[i] = CrossSectionGeometry.Build(shown[i], scale)?.ToBrep());
        return new Laid(key, shown, solids, list.Count - shown.Count);
    }

    private sealed record Laid(
        (ulong Fingerprint, double Scale, int Order) Key, List<SolidPiece> Shown,
        Brep?[] Solids, int Failed);
}
