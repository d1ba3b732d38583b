using System.Globalization;
using Belnoto.Model.V1;
using Superstructure.Contracts;
using Google.Protobuf;

namespace Superstructure.Core;
/// <summary>The model binding's write path: turn a finished `Definition` into one ordered command
/// list that converges the host model to it. Nothing is wired yet - this is the engine a caller
/// later drives as `plan = DefinitionAssembler.Assemble(..)` then `diff = BindingDiff.Diff(mirror,
/// plan)` then `client.Execute(diff)`. Exactness is a contract: a converged binding yields `Diff`
/// with an empty `Commands` list (an idle re-run writes nothing), and a change the kernel cannot
/// swap in place is a `replace`, never a silent divergence. Building the transaction from this
/// list and transporting it is the caller's edge, not this class's. References: contract
/// "Convergence is exact", "Honest mirror".
/// </summary>
internal static partial class BindingDiff
{
    /// One geometry row off the binding mirror: the child table it is in, its element key (or an
    /// empty key for an internal dimension string), and the combinatorial data the line's topology
    /// key reads. A rebuilt line must keep the topology key the binding recorded; a changed key is
    /// a `replace`, because the plan is about connectivity.
    private sealed class Row
    {
        public string Key = "";
        public Vec3d A;
        public Vec3d B;
        public Belnoto.Model.V1.LineMemberType Type;
        public int Index;
        public int Order;
        public string Section = "";
        public Vec3d LocalZ;
        public Releases ReleasesA = Releases.None;
        public Releases ReleasesB = Releases.None;
        public double OffsetY;
        public double OffsetZ;
        public Belnoto.Model.V1.ReferencePoint ReferencePoint;
        public int Stability;
        public int SpanMode;
        public int PrecamberMm;
    }

    /// A member's contact on one end, with the model fact that put it there. Two different facts
    /// landing on one coincident point end on different levels, and welding them would bridge two
    /// model features the plan keeps apart.
    internal sealed class Ep
    {
        public Vec3d Pos;
        public int Order;
        public string Ref = "";
    }

    /// <summary>The removal command list. Child rows go first, then what they are built
    /// from: sections, then materials.</summary>
    public static List<Command> Purge(IReadOnlyList<(string Kind, string Uuid)> rows, Mirror mirror)
    {
        var cmds = new List<Command>();
        // Block instances are removed before every other kind, ahead of the loads and members
        // below them.
        cmds.AddRange(BlockRows.PurgeInstances(rows, mirror));
        Add<SurfaceLoad>("surfaceload", mirror.SurfaceLoads, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSurfaceLoad = new RemoveSurfaceLoad { Id = Wire.Id(u) } });
        Add<AreaLoad>("areaload", mirror.AreaLoads, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveAreaLoad = new RemoveAreaLoad { Id = Wire.Id(u) } });
        Add<SurfaceLineLoad>("surfacelineload", mirror.SurfaceLineLoads, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSurfaceLineLoad = new RemoveSurfaceLineLoad { Id = Wire.Id(u) } });
        Add<FreeLineLoad>("freelineload", mirror.FreeLineLoads, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveFreeLineLoad = new RemoveFreeLineLoad { Id = Wire.Id(u) } });
        Add<FreePointLoad>("freepointload", mirror.FreePointLoads, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveFreePointLoad = new RemoveFreePointLoad { Id = Wire.Id(u) } });
        Add<SurfaceEdgeSupport>("edgesupport", mirror.EdgeSupports, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSurfaceEdgeSupport = new RemoveSurfaceEdgeSupport { Id = Wire.Id(u) } });
        Add<MemberLoad>("load", mirror.MemberLoads, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveMemberLoad = new RemoveMemberLoad { Id = Wire.Id(u) } });
        Add<MemberPointLoad>("memberpointload", mirror.MemberPointLoads, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveMemberPointLoad = new RemoveMemberPointLoad { Id = Wire.Id(u) } });
        Add<SettlementLoad>("settlement", mirror.Settlements, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSettlementLoad = new RemoveSettlementLoad { Id = Wire.Id(u) } });
        // Node loads share the kind "load" with member loads, so a "load" row is removed from
        // whichever of the two tables holds its uuid.
        Add<NodeLoad>("load", mirror.NodeLoads, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveNodeLoad = new RemoveNodeLoad { Id = Wire.Id(u) } });
        // Supports and loads go before the surfaces and members they sit on, and those go before
        // masses, framings and grids.
        Add<NodeSupport>("support", mirror.Supports, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveNodeSupport = new RemoveNodeSupport { Id = Wire.Id(u) } });
        Add<SurfaceMember>("surface", mirror.Surfaces, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSurfaceMember = new RemoveSurfaceMember { Id = Wire.Id(u) } });
        Add<LineMember>("member", mirror.Members, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveLineMember = new RemoveLineMember { Id = Wire.Id(u) } });
        Add<Mass>("mass", mirror.Masses, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveMass = new RemoveMass { Id = Wire.Id(u) } });
        Add<Framing>("framing", mirror.Framings, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveFraming = new RemoveFraming { Id = Wire.Id(u) } });
        Add<Riser>("voidcutter", mirror.Risers, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveRiser = new RemoveRiser { Id = Wire.Id(u) } });
        Add<Gridline>("gridline", mirror.Gridlines, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveGridline = new RemoveGridline { Id = Wire.Id(u) } });
        Add<GridSeries>("gridseries", mirror.GridSeries, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveGridSeries = new RemoveGridSeries { Id = Wire.Id(u) } });
        // blocks before their definitions. A differing definition is an in-place re-body
        // and never shows up here.
        cmds.AddRange(BlockRows.PurgeDefinitions(rows, mirror));
        // Combinations come before the load cases their terms refer to.
        Add<LoadCombination>("combination", mirror.Combinations, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveLoadCombination = new RemoveLoadCombination { Id = Wire.Id(u) } });
        Add<LoadCase>("case", mirror.Cases, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveLoadCase = new RemoveLoadCase { Id = Wire.Id(u) } });
        // Sections are removed before materials, because a section refers to its material.
        Add<Section>("section", mirror.Sections, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveSection = new RemoveSection { Id = Wire.Id(u) } });
        Add<Material>("material", mirror.Materials, u =>
            new Command { Id = Wire.Id(Keys.Uuid7()), RemoveMaterial = new RemoveMaterial { Id = Wire.Id(u) } });
        return cmds;

        // one removal per listed row of this kind that the mirror still holds
        void Add<T>(string kind, Dictionary<string, T> table, Func<string, Command> remove)
        {
            // A listed row that the mirror no longer holds is skipped, so asking for a removal
            // twice or for a stale row emits nothing.
            foreach (var row in rows.Where(o => o.Kind == kind))
                if (table.ContainsKey(row.Uuid))
                    cmds.Add(remove(row.Uuid));
        }
    }

    private static bool SectionChanged(Section have, string name, Belnoto.Model.V1.SectionCategory category, string designation,
        string materialHex, SectionSpec spec, Profile profile, SectionProperties props, LineSectionOffset offset)
    {
        if (have.Name != name || have.Category != category) return true;
        // An empty wanted designation is not compared, so a stored designation survives when the
        // plan names none.
        if (designation.Length > 0 && have.Designation != designation) return true;
        // A missing material reference compares as the hex of an empty id, so it differs from any
        // wanted material.
        if (Keys.Hex(have.Material?.Value ?? ByteString.Empty) != materialHex) return true;
        // the properties the catalogue plus the build-wide sheet thickness fix; a differing
        // thickness re-derives A/I, and that is a derived fact, not a named definition.
        if (!Close(have.Props?.Thickness ?? 0d, props.Thickness)) return true;
        // the line-to-geometry offset: settable like a support offset,
        // an id-keeping in-place update, never a rebuild.
        if (!Close(have.DefaultLineOffset?.YMm ?? 0d, offset?.YMm ?? 0d)
            || !Close(have.DefaultLineOffset?.ZMm ?? 0d, offset?.ZMm ?? 0d)) return true;
        // The profile is compared last and by value, after the cheaper scalar checks have had
        // their chance to return early.
        return !Equals(have.Profile, profile);
    }

    private static bool SameTerms(IReadOnlyList<LoadCombinationTerm> a, IReadOnlyList<LoadCombinationTerm> b)
    {
        if (a.Count != b.Count) return false;
        for (int i = 0; i < a.Count; i++)
            if (Keys.Hex(a[i].LoadCase?.Value ?? ByteString.Empty) != Keys.Hex(b[i].LoadCase.Value)
                || !Close(a[i].Factor, b[i].Factor)) return false;
        return true;
    }

    /// <summary>
    /// No wanted bound matches only when none is stored; a wanted bound needs one stored and close
    /// to it.
    /// </summary>
    private static bool SameBound(bool has, double value, double? want)
        => want is { } w ? has && Close(value, w) : !has;

    /// <summary>Volume cutters act by plain containment: any structure artifact whose reference
    /// point lies within a cutting member's volume is removed. Each volume cutter is moved off
    /// the cutter list and restated as a cutting mass.</summary>
    internal static void CutterMasses(Definition def, Mirror mirror, Func<string, string> U)
    {
        // The filter is copied to a list first, because the loop removes entries from the same
        // collection it walks.
        foreach (var v in def.VoidCutters.Where(v => v.Cuts == VoidCuts.Masses).ToList())
        {
            def.VoidCutters.Remove(v);
            // the mass keeps the cutter's key only while that key is an id the mirror does not
            // already hold as a riser; otherwise it takes a derived key of its own.
            var massKey = EntityKey.IsId(v.Key) && !mirror.Risers.ContainsKey(U(v.Key))
                ? v.Key : v.Key + "#masses";
            // The cutter's prisms, prism ids and placement carry over unchanged, so the mass
            // covers the same volume the cutter did.
            def.Masses.Add(new MassSpec(massKey, v.Prisms)
            {
                VoidCutter = true,
                Details = MassDetails.Default with { Name = v.Name },
                PrismIds = v.PrismIds, At = v.At,
                Solids = v.Mesh is { } m ? [m] : null,   // the mass node serves the source mesh
            });
        }
    }

    private static string? RuleProblem(FramingDetails d)
    {
        // A set count takes precedence over spacing: with a count, spacing is never checked, and a
        // count of zero or less is the problem reported.
        if (d.Count is { } c) return c >= 1 ? null : "a count of at least one";
        // With no count, spacing must be strictly positive; zero or negative spacing is reported.
        return d.MaxSpacingM > 0 ? null : "a maximum spacing above zero";
    }

    private static bool MassDiffers(Mass have, AddMass want)
    {
        static IEnumerable<string> Ids(IEnumerable<Uuid> ids) => ids.Select(id => Keys.Hex(id.Value));
        static IEnumerable<string> Crossings(IEnumerable<GridIntersection> xs)
            => xs.Select(x => Keys.Hex(x.GridX.Value) + "/" + Keys.Hex(x.GridY.Value));
        // Prisms are matched by position, so a different count or a reordering rebuilds the mass.
        if (have.Prisms.Count != want.Prisms.Count) return true;
        for (int i = 0; i < want.Prisms.Count; i++)
        {
            var (h, w) = (have.Prisms[i], want.Prisms[i]);
            // an outline override on the wanted prism always rebuilds the mass
            if (!Wire.SamePolygon(h.Base, w.Base) || !Wire.SameIntVec(h.Extrusion, w.Extrusion)
                || !Wire.SameUuid(h.Id, w.Id) || w.OutlineStyle is not null) return true;
        }
        // A wanted slab or column section left null is not compared, so a stored section stays as
        // it is.
        if (have.Name != want.Name || have.VoidCutter != want.VoidCutter
            || (want.SlabSection is not null && !Wire.SameUuid(have.SlabSection, want.SlabSection))
            || (want.ColumnSection is not null && !Wire.SameUuid(have.ColumnSection, want.ColumnSection)))
            return true;
        // a cutting solid never derives anything: the framing fields in the row are not the
        // host's facts to compare
        if (want.VoidCutter) return false;
        // Only the field that the rule uses is compared: the count under the count rule, otherwise
        // spacing within 0.001. Under no rule, neither field is compared.
        bool countRule = want.FramingRule == FramingRule.Count;
        if (have.BaseSupports != want.BaseSupports || have.FramingRule != want.FramingRule
            || !Wire.SameUuid(have.FramingSection, want.FramingSection)
            || have.FramingSpanFlipped != want.FramingSpanFlipped
            || (want.FramingRule != FramingRule.Unspecified && (countRule
                ? have.FramingCount != want.FramingCount
                : Math.Abs(have.FramingMaxSpacing - want.FramingMaxSpacing) > 0.001))
            || !Ids(have.ExcludedLevels).SequenceEqual(Ids(want.ExcludedLevels))
            || !Crossings(have.ExcludedIntersections).SequenceEqual(Crossings(want.ExcludedIntersections))
            || !Ids(have.UnsupportedGrids).SequenceEqual(Ids(want.UnsupportedGrids))
            || have.PrimaryBeams != want.PrimaryBeams
            || (want.PrimaryBeams && !Wire.SameUuid(have.BeamSection, want.BeamSection))
            || !Wire.SameReleases(have.ColumnReleasesA, want.ColumnReleasesA)
            || !Wire.SameReleases(have.ColumnReleasesB, want.ColumnReleasesB)
            || !Wire.SameReleases(have.BeamReleasesA, want.BeamReleasesA)
            || !Wire.SameReleases(have.BeamReleasesB, want.BeamReleasesB)
            || !Wire.SameReleases(have.FramingReleasesA, want.FramingReleasesA)
            || !Wire.SameReleases(have.FramingReleasesB, want.FramingReleasesB))
            return true;
        return false;
    }

    /// <summary>
    /// Copies every field of the wanted mass, including prisms and exclusion lists, into an update
    /// that keeps the mass id.
    /// </summary>
    private static UpdateMass Restate(AddMass want)
    {
        var u = new UpdateMass
        {
            Id = want.Id, Name = want.Name, SlabSection = want.SlabSection, ColumnSection = want.ColumnSection,
            BaseSupports = want.BaseSupports, VoidCutter = want.VoidCutter,
            FramingSection = want.FramingSection, FramingRule = want.FramingRule, FramingCount = want.FramingCount,
            FramingMaxSpacing = want.FramingMaxSpacing, FramingSpanFlipped = want.FramingSpanFlipped,
            ColumnReleasesA = want.ColumnReleasesA, ColumnReleasesB = want.ColumnReleasesB,
            PrimaryBeams = want.PrimaryBeams, BeamSection = want.BeamSection,
            BeamReleasesA = want.BeamReleasesA, BeamReleasesB = want.BeamReleasesB,
            FramingReleasesA = want.FramingReleasesA, FramingReleasesB = want.FramingReleasesB,
        };
        u.Prisms.AddRange(want.Prisms);
        u.ExcludedLevels.AddRange(want.ExcludedLevels);
        u.ExcludedIntersections.AddRange(want.ExcludedIntersections);
        u.UnsupportedGrids.AddRange(want.UnsupportedGrids);
        return u;
    }

    /// <summary>
    /// Only the first argument is null-checked; a null stored set never matches, while the wanted
    /// set must be present.
    /// </summary>
    private static bool SameProps(MaterialProperties a, MaterialProperties b)
        => a != null && Close(a.YoungModulus, b.YoungModulus) && Close(a.PoissonRatio, b.PoissonRatio)
           && Close(a.Density, b.Density);

    /// <summary>
    /// Relative tolerance, scaled by the larger magnitude but never below 1, so values under 1
    /// compare absolutely within 1e-9. Example: 200000 against 200000.0001 differ by 1e-4, which is
    /// above 1e-9 * 200000 = 2e-4? No, it is below it, so they are close; 0.5 against 0.5000001
    /// differ by 1e-7 &gt; 1e-9, so they are not.
    /// </summary>
    private static bool Close(double a, double b) => Math.Abs(a - b) <= 1e-9 * Math.Max(1, Math.Max(Math.Abs(a), Math.Abs(b)));

    /// The start and end fractions of each row a member is split into.
    internal static List<(double, double)> MemberSplits(MemberSpec m)
        => LineGeometry.RowFractions(m).Select(f => (f.Item2, f.Item3)).ToList();

    internal static string IdHex(Uuid id) => Keys.Hex(id.Value);

    /// The number after a one-character prefix, or -1 when there is none.
    internal static int Ordinal(string s)
        => int.TryParse(s.AsSpan(1), NumberStyles.None, CultureInfo.InvariantCulture, out var n) ? n : -1;

    /// Whether the stored constraints already match the wanted support, and the explicit
    /// constraints to write when a six-way release is given.
    internal static (bool, DofConstraints6?) Constraints(DofConstraints6? stored, SupportFixity fixity, RestraintRelease? six)
    {
        // With an explicit six-way release, the exact constraints are compared and returned for
        // writing. Otherwise only the preset fixity is compared and nothing explicit is written.
        if (six != null)
        {
            var want = Wire.Constraints(six);
            // A support with nothing stored never matches, so it is always written.
            return (stored != null && Wire.SameConstraints(stored, want), want);
        }
        return (stored != null && SupportPresets.FixityOf(stored) == fixity, null);
    }

    /// A direction on the wire, or null for a zero vector.
    internal static Vec3? NearZero(Vec3d v) => v.Length > 0 ? Wire.V(v) : null;
    /// A scalar on the wire, with anything within 1e-9 of zero sent as zero.
    internal static double NearZero(double v) => Math.Abs(v) <= 1e-9 ? 0 : v;

    internal static bool SameNearby(Vec3? a, Vec3? b, double tol = 1e-9)
        => Wire.SameVec(a ?? Wire.V(0, 0, 0), b ?? Wire.V(0, 0, 0), tol);
    internal static bool SameNearby(double a, double b, double tol) => Math.Abs(a - b) <= tol;
}
