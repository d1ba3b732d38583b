using Google.Protobuf;
using Belnoto.Loopback.V1;
using Belnoto.Model.V1;
using Superstructure.Contracts;

namespace Superstructure.Core;

/// <summary>The shared translation between the store's contract records and the wire model. Both
/// directions live here: units (metres at the contract, integer millimetres on the wire) sit alongside
/// every name map and value-level comparison. Every function here is pure and deterministic.</summary>
internal static class Wire
{
    /// <summary>One wire millimetre in the contract's metres.</summary>
    public const double FromMilli = 1e-3;

    /// <summary>Metres at the contract, as the model's integer millimetres.</summary>
    public static IntVec3 Mm(Vec3d m) => new()
    {
        X = (int)Math.Round(m.X * 1000),
        Y = (int)Math.Round(m.Y * 1000),
        Z = (int)Math.Round(m.Z * 1000),
    };

    public static Vec3 V(double x, double y, double z) => new() { X = x, Y = y, Z = z };

    public static Vec3 V(Vec3d v) => V(v.X, v.Y, v.Z);

    /// <summary><c>k_s</c> at the contract (per cubic metre), as the wire's value per cubic millimetre.</summary>
    public static double KsToWire(double nPerM3) => nPerM3 * 1e-9;

    /// <summary>And back, for stores and manifests that hold the model's own value.</summary>
    public static double KsFromWire(double nPerMm3) => nPerMm3 * 1e9;

    public static Uuid Id(string hex) => Keys.ToUuid(hex);

    public static Uuid Id(byte[] bytes) => Keys.ToUuid(bytes);

    /// <summary>Every open name mapped both ways. A kind the model has no name for projects as a beam.</summary>
    public static LineMemberType MemberType(MemberKind k) => k switch
    {
        MemberKind.Column => LineMemberType.Column,
        MemberKind.Brace => LineMemberType.Brace,
        MemberKind.RigidLink => LineMemberType.RigidLink,
        _ => LineMemberType.Beam,
    };

    /// <summary>
    /// An unknown wire type reads as Beam, which matches how MemberType sends an unknown kind.
    /// </summary>
    public static MemberKind MemberKindOf(LineMemberType t) => t switch
    {
        LineMemberType.Column => MemberKind.Column,
        LineMemberType.Brace => MemberKind.Brace,
        LineMemberType.RigidLink => MemberKind.RigidLink,
        _ => MemberKind.Beam,
    };

    /// <summary>
    /// An unknown contract kind goes out as Z, and GridAxisKindOf reads an unknown wire axis back
    /// as Z.
    /// </summary>
    public static Belnoto.Model.V1.GridAxis GridAxisOf(GridAxisKind k) => k switch
    {
        GridAxisKind.X => Belnoto.Model.V1.GridAxis.X,
        GridAxisKind.Y => Belnoto.Model.V1.GridAxis.Y,
        GridAxisKind.Radius => Belnoto.Model.V1.GridAxis.Radius,
        GridAxisKind.Angle => Belnoto.Model.V1.GridAxis.Angle,
        _ => Belnoto.Model.V1.GridAxis.Z,
    };

    public static GridAxisKind GridAxisKindOf(Belnoto.Model.V1.GridAxis a) => a switch
    {
        Belnoto.Model.V1.GridAxis.X => GridAxisKind.X,
        Belnoto.Model.V1.GridAxis.Y => GridAxisKind.Y,
        Belnoto.Model.V1.GridAxis.Radius => GridAxisKind.Radius,
        Belnoto.Model.V1.GridAxis.Angle => GridAxisKind.Angle,
        _ => GridAxisKind.Level,
    };

    public static Superstructure.Contracts.SectionCategory SectionCategoryOf(Belnoto.Model.V1.SectionCategory c) => c switch
    {
        Belnoto.Model.V1.SectionCategory.Beam => Superstructure.Contracts.SectionCategory.Beam,
        Belnoto.Model.V1.SectionCategory.Column => Superstructure.Contracts.SectionCategory.Column,
        Belnoto.Model.V1.SectionCategory.Brace => Superstructure.Contracts.SectionCategory.Brace,
        Belnoto.Model.V1.SectionCategory.Slab => Superstructure.Contracts.SectionCategory.Slab,
        Belnoto.Model.V1.SectionCategory.Wall => Superstructure.Contracts.SectionCategory.Wall,
        Belnoto.Model.V1.SectionCategory.Plate => Superstructure.Contracts.SectionCategory.Plate,
        _ => Superstructure.Contracts.SectionCategory.Unspecified,
    };

    public static MaterialKind MaterialKindOf(Belnoto.Model.V1.MaterialType t) => t switch
    {
        Belnoto.Model.V1.MaterialType.Steel => MaterialKind.Steel,
        Belnoto.Model.V1.MaterialType.Concrete => MaterialKind.Concrete,
        Belnoto.Model.V1.MaterialType.Timber => MaterialKind.Timber,
        Belnoto.Model.V1.MaterialType.Masonry => MaterialKind.Masonry,
        _ => MaterialKind.Unspecified,
    };

    /// <summary>
    /// An unknown wire type reads as Slab, the same fallback that SurfaceType uses going out.
    /// </summary>
    public static SurfaceKind SurfaceKindOf(SurfaceMemberType t) => t switch
    {
        SurfaceMemberType.Slab => SurfaceKind.Slab,
        SurfaceMemberType.Wall => SurfaceKind.Wall,
        SurfaceMemberType.Plate => SurfaceKind.Plate,
        SurfaceMemberType.DeepBeam => SurfaceKind.DeepBeam,
        _ => SurfaceKind.Slab,
    };

    public static Superstructure.Contracts.LoadCaseKind CaseKindOf(Belnoto.Model.V1.LoadCaseKind k) => k switch
    {
        Belnoto.Model.V1.LoadCaseKind.SelfWeight => Superstructure.Contracts.LoadCaseKind.SelfWeight,
        Belnoto.Model.V1.LoadCaseKind.Permanent => Superstructure.Contracts.LoadCaseKind.Permanent,
        Belnoto.Model.V1.LoadCaseKind.Imposed => Superstructure.Contracts.LoadCaseKind.Imposed,
        Belnoto.Model.V1.LoadCaseKind.Wind => Superstructure.Contracts.LoadCaseKind.Wind,
        Belnoto.Model.V1.LoadCaseKind.Snow => Superstructure.Contracts.LoadCaseKind.Snow,
        Belnoto.Model.V1.LoadCaseKind.Seismic => Superstructure.Contracts.LoadCaseKind.Seismic,
        Belnoto.Model.V1.LoadCaseKind.Temperature => Superstructure.Contracts.LoadCaseKind.Temperature,
        Belnoto.Model.V1.LoadCaseKind.Accidental => Superstructure.Contracts.LoadCaseKind.Accidental,
        Belnoto.Model.V1.LoadCaseKind.Construction => Superstructure.Contracts.LoadCaseKind.Construction,
        _ => Superstructure.Contracts.LoadCaseKind.Permanent,
    };

    /// <summary>A case observed off the wire. The self-weight factor is only kept where it differs from
    /// the kind's own default, so a default factor is no divergence. The imposed category is recorded
    /// whatever the kind; a wire value with no contract name becomes uncategorised.</summary>
    public static LoadCaseSpec CaseSpec(string hex, Belnoto.Model.V1.LoadCase r)
    {
        // An unknown or unspecified wire kind reads as Dead. CaseKind sends an unknown contract
        // kind as Unspecified, so such a case does not survive a round trip.
        var kind = CaseKindOf(r.Kind);
        return new LoadCaseSpec(EntityKey.Of(hex), r.Name, kind)
        {
            Category = ImposedOf(r.ImposedCategory),
            SelfWeightFactor = r.SelfWeightFactor != LoadCases.DefaultSelfWeight(kind) ? r.SelfWeightFactor : null,
        };
    }

    /// <summary>A support fixity as the model's preset; a fixity without a preset of its own is pinned.</summary>
    public static SupportPreset Preset(SupportFixity f) => f switch
    {
        SupportFixity.Pinned => SupportPreset.Pinned,
        SupportFixity.Fixed => SupportPreset.Fixed,
        SupportFixity.RollerX => SupportPreset.RollerX,
        SupportFixity.RollerY => SupportPreset.RollerY,
        SupportFixity.RollerZ => SupportPreset.RollerZ,
        _ => SupportPreset.Pinned,
    };

    /// <summary>
    /// A preset with no fixity reads as null rather than falling back to pinned, unlike Preset in
    /// the other direction.
    /// </summary>
    public static SupportFixity? FixityOfPreset(SupportPreset p) => p switch
    {
        SupportPreset.Fixed => SupportFixity.Fixed,
        SupportPreset.Pinned => SupportFixity.Pinned,
        SupportPreset.RollerX => SupportFixity.RollerX,
        SupportPreset.RollerY => SupportFixity.RollerY,
        SupportPreset.RollerZ => SupportFixity.RollerZ,
        _ => null,
    };

    /// <summary>A point on the wire, as contract metres; an absent point is the origin.</summary>
    public static Vec3d Vec(Vec3? v) => v is null ? Vec3d.Zero : new(v.X, v.Y, v.Z);

    /// <summary>An integer-millimetre grid point, as a contract point in metres.</summary>
    public static Vec3d M(IntVec3 mm) => new(mm.X / 1000.0, mm.Y / 1000.0, mm.Z / 1000.0);

    public static Belnoto.Model.V1.SectionCategory Category(Superstructure.Contracts.SectionCategory c) => c switch
    {
        Superstructure.Contracts.SectionCategory.Beam => Belnoto.Model.V1.SectionCategory.Beam,
        Superstructure.Contracts.SectionCategory.Column => Belnoto.Model.V1.SectionCategory.Column,
        Superstructure.Contracts.SectionCategory.Brace => Belnoto.Model.V1.SectionCategory.Brace,
        Superstructure.Contracts.SectionCategory.Slab => Belnoto.Model.V1.SectionCategory.Slab,
        Superstructure.Contracts.SectionCategory.Wall => Belnoto.Model.V1.SectionCategory.Wall,
        Superstructure.Contracts.SectionCategory.Plate => Belnoto.Model.V1.SectionCategory.Plate,
        Superstructure.Contracts.SectionCategory.Unspecified => Belnoto.Model.V1.SectionCategory.Unspecified,
        _ => Belnoto.Model.V1.SectionCategory.Beam,
    };

    public static Belnoto.Model.V1.MaterialType MaterialType(MaterialKind k) => k switch
    {
        MaterialKind.Steel => Belnoto.Model.V1.MaterialType.Steel,
        MaterialKind.Concrete => Belnoto.Model.V1.MaterialType.Concrete,
        MaterialKind.Timber => Belnoto.Model.V1.MaterialType.Timber,
        MaterialKind.Masonry => Belnoto.Model.V1.MaterialType.Masonry,
        _ => Belnoto.Model.V1.MaterialType.Unspecified,
    };

    public static Belnoto.Model.V1.LoadCaseKind CaseKind(Superstructure.Contracts.LoadCaseKind k) => k switch
    {
        Superstructure.Contracts.LoadCaseKind.SelfWeight => Belnoto.Model.V1.LoadCaseKind.SelfWeight,
        Superstructure.Contracts.LoadCaseKind.Permanent => Belnoto.Model.V1.LoadCaseKind.Permanent,
        Superstructure.Contracts.LoadCaseKind.Imposed => Belnoto.Model.V1.LoadCaseKind.Imposed,
        Superstructure.Contracts.LoadCaseKind.Wind => Belnoto.Model.V1.LoadCaseKind.Wind,
        Superstructure.Contracts.LoadCaseKind.Snow => Belnoto.Model.V1.LoadCaseKind.Snow,
        Superstructure.Contracts.LoadCaseKind.Seismic => Belnoto.Model.V1.LoadCaseKind.Seismic,
        Superstructure.Contracts.LoadCaseKind.Temperature => Belnoto.Model.V1.LoadCaseKind.Temperature,
        Superstructure.Contracts.LoadCaseKind.Accidental => Belnoto.Model.V1.LoadCaseKind.Accidental,
        Superstructure.Contracts.LoadCaseKind.Construction => Belnoto.Model.V1.LoadCaseKind.Construction,
        _ => Belnoto.Model.V1.LoadCaseKind.Unspecified,
    };

    /// <summary>The imposed-load category, carried value for value.</summary>
    public static Belnoto.Model.V1.ImposedCategory Imposed(Superstructure.Contracts.ImposedCategory c) =>
        (Belnoto.Model.V1.ImposedCategory)c;

    /// <summary>As observed: a value with no contract name is dropped rather than rejected, and the case
    /// becomes uncategorised.</summary>
    public static Superstructure.Contracts.ImposedCategory ImposedOf(Belnoto.Model.V1.ImposedCategory c) =>
        Enum.IsDefined(typeof(Superstructure.Contracts.ImposedCategory), (int)c)
            ? (Superstructure.Contracts.ImposedCategory)c : Superstructure.Contracts.ImposedCategory.None;

    /// <summary>Two sets of wire DOF constraints agree DOF by DOF: an unset DOF is free, and springs
    /// agree within a relative 1e-9. Two absent sets agree; an absent set agrees with no present one.</summary>
    public static bool SameConstraints(DofConstraints6 a, DofConstraints6 b)
    {
        // An absent set agrees only with another absent set, never with a present set of all-free
        // DOFs.
        if (a is null || b is null) return a is null && b is null;
        return SameDof(a.U, b.U) && SameDof(a.V, b.V) && SameDof(a.W, b.W)
            && SameDof(a.Rx, b.Rx) && SameDof(a.Ry, b.Ry) && SameDof(a.Rz, b.Rz);
    }

    /// <summary>The wire's constraints, as the store's six-lock spelling: translational springs are
    /// scaled by 1000, rotational ones by 1/1000.</summary>
    public static RestraintRelease SixOf(DofConstraints6? c) => new(
        DofOf(c?.U, 1e3), DofOf(c?.V, 1e3), DofOf(c?.W, 1e3),
        DofOf(c?.Rx, FromMilli), DofOf(c?.Ry, FromMilli), DofOf(c?.Rz, FromMilli));

    /// <summary>The store's six locks, as wire DOF constraints; the inverse scaling of <see cref="SixOf"/>.</summary>
    public static DofConstraints6 Constraints(RestraintRelease r)
    {
        // A spring wins over the on flag: a spring DOF is written as stiffness whether or not it
        // is also locked.
        static DofConstraint D(Dof f, double fromSi) => f.IsSpring
            ? new DofConstraint { Kind = DofConstraint.Types.Kind.Stiffness, Stiffness = f.Stiffness * fromSi }
            : (f.On ? new DofConstraint { Kind = DofConstraint.Types.Kind.Fixed }
                    : new DofConstraint { Kind = DofConstraint.Types.Kind.Free });

        // Translations scale by 1/1000 and rotations by 1000, the inverse of SixOf. A
        // translational spring of 2e6 goes out as 2000, and a rotational spring of 5 goes out as
        // 5000.
        return new DofConstraints6
        {
            U = D(r.Ux, FromMilli), V = D(r.Uy, FromMilli), W = D(r.Uz, FromMilli),
            Rx = D(r.Rx, 1e3), Ry = D(r.Ry, 1e3), Rz = D(r.Rz, 1e3),
        };
    }

    /// <summary>An end release pattern, wire-side.</summary>
    public static EndReleases Releases(Superstructure.Contracts.Releases r) => new()
    {
        U = r.X, V = r.Y, W = r.Z, Rx = r.XX, Ry = r.YY, Rz = r.ZZ,
    };

    /// <summary>An end release pattern, as observed off the wire; an absent record is none.</summary>
    public static Superstructure.Contracts.Releases ReleasesOf(EndReleases? r) =>
        r is null ? Superstructure.Contracts.Releases.None : new(r.U, r.V, r.W, r.Rx, r.Ry, r.Rz);

    /// <summary>Two release patterns record the same thing. An absent record is no releases; the
    /// projection of <see cref="ReleasesOf"/> decides the comparison.</summary>
    public static bool SameReleases(EndReleases? a, EndReleases? b) =>
        ReleasesOf(a) == ReleasesOf(b);

    /// <summary>Value-level point agreement within a tolerance; two absent points agree.</summary>
    public static bool SameVec(Vec3? a, Vec3? b, double tol = 1e-9)
    {
        // An absent point agrees only with another absent point, never with the origin.
        if (a is null || b is null) return a is null && b is null;
        return Math.Abs(a.X - b.X) <= tol && Math.Abs(a.Y - b.Y) <= tol && Math.Abs(a.Z - b.Z) <= tol;
    }

    public static Belnoto.Model.V1.ReferencePoint ReferencePoint(global::Superstructure.Contracts.ReferencePointKind k) => k switch
    {
        ReferencePointKind.Top => Belnoto.Model.V1.ReferencePoint.Top,
        ReferencePointKind.Bottom => Belnoto.Model.V1.ReferencePoint.Bottom,
        ReferencePointKind.Left => Belnoto.Model.V1.ReferencePoint.Left,
        ReferencePointKind.Right => Belnoto.Model.V1.ReferencePoint.Right,
        _ => Belnoto.Model.V1.ReferencePoint.Unspecified,
    };

    /// <summary>
    /// Unspecified and unknown wire values read as Centroid. ReferencePoint sends Centroid as
    /// Unspecified, so a round trip keeps it.
    /// </summary>
    public static global::Superstructure.Contracts.ReferencePointKind ReferencePointOf(Belnoto.Model.V1.ReferencePoint p) => p switch
    {
        Belnoto.Model.V1.ReferencePoint.Top => ReferencePointKind.Top,
        Belnoto.Model.V1.ReferencePoint.Bottom => ReferencePointKind.Bottom,
        Belnoto.Model.V1.ReferencePoint.Left => ReferencePointKind.Left,
        Belnoto.Model.V1.ReferencePoint.Right => ReferencePointKind.Right,
        _ => ReferencePointKind.Centroid,
    };

    /// <summary>
    /// Comparing the projections lets two different unknown wire values agree, because both read as
    /// Centroid.
    /// </summary>
    public static bool SameReferencePoint(Belnoto.Model.V1.ReferencePoint a, Belnoto.Model.V1.ReferencePoint b) =>
        ReferencePointOf(a) == ReferencePointOf(b);

    public static int Stability(global::Superstructure.Contracts.StabilityChoice s) => s switch
    {
        global::Superstructure.Contracts.StabilityChoice.Included => 1,
        global::Superstructure.Contracts.StabilityChoice.Excluded => 2,
        _ => 0,
    };

    /// <summary>
    /// Any number other than 1 or 2 reads as Auto, and Auto is written back as 0.
    /// </summary>
    public static global::Superstructure.Contracts.StabilityChoice StabilityOf(int v) => v switch
    {
        1 => global::Superstructure.Contracts.StabilityChoice.Included,
        2 => global::Superstructure.Contracts.StabilityChoice.Excluded,
        _ => global::Superstructure.Contracts.StabilityChoice.Auto,
    };

    public static int SpanMode(SpanModeChoice s) => s switch
    {
        SpanModeChoice.Cantilever => 1,
        SpanModeChoice.NotChecked => 2,
        _ => 0,
    };

    /// <summary>
    /// Any number other than 1 or 2 reads as Auto.
    /// </summary>
    public static SpanModeChoice SpanModeOf(int v) => v switch
    {
        1 => SpanModeChoice.Cantilever,
        2 => SpanModeChoice.NotChecked,
        _ => SpanModeChoice.Auto,
    };

    public static int Span(SlabSpan s) => s switch
    {
        SlabSpan.TwoWay => 1,
        SlabSpan.OneWay => 2,
        _ => 0,
    };

    /// <summary>
    /// Any number other than 1 or 2 reads as NotSet.
    /// </summary>
    public static SlabSpan SpanOf(int v) => v switch
    {
        1 => SlabSpan.TwoWay,
        2 => SlabSpan.OneWay,
        _ => SlabSpan.NotSet,
    };

    /// <summary>The per-member mesh density, wire-side: the target size in integer millimetres (0 when
    /// unset) and the triangulator as its wire number (0 when unset). No spec means no edit — null until
    /// one is set.</summary>
    public static MeshParams? Mesh(double? sizeM, Superstructure.Contracts.MeshMethod? method) => sizeM is null && method is null ? null : new()
    {
        TargetSize = sizeM is double m ? (int)Math.Round(m * 1000) : 0,
        Refinement = method switch
        {
            Superstructure.Contracts.MeshMethod.Uniform => 1u,
            Superstructure.Contracts.MeshMethod.Adaptive => 2u,
            _ => 0u,
        },
    };

    /// <summary>The observed mesh density, back in metres; an unset size or an unknown method reads as
    /// absent.</summary>
    public static (double? Size, Superstructure.Contracts.MeshMethod? Method) MeshOf(MeshParams? m) => m is null
        ? (null, null)
        : (m.TargetSize > 0 ? m.TargetSize / 1000.0 : (double?)null,
           m.Refinement switch
           {
               1u => (Superstructure.Contracts.MeshMethod?)Superstructure.Contracts.MeshMethod.Uniform,
               2u => Superstructure.Contracts.MeshMethod.Adaptive,
               _ => null,
           });

    /// <summary>Two mesh densities agree: size and method exactly. An unset density agrees only with an
    /// unset one.</summary>
    public static bool SameMesh(MeshParams? a, MeshParams? b) =>
        (a is null) == (b is null) && (a is null || (a.TargetSize == b.TargetSize && a.Refinement == b.Refinement));

    /// <summary>The contract's support plane as a wire plane. The world plane reads as absent, so the
    /// common case costs the wire nothing.</summary>
    public static LocalPlane? Plane(SupportPlane p) => p is null || p.IsWorld ? null : new LocalPlane
    {
        Base = p.Base switch
        {
            SupportPlaneBase.XZ => LocalPlane.Types.Base.Xz,
            SupportPlaneBase.YZ => LocalPlane.Types.Base.Yz,
            _ => LocalPlane.Types.Base.Xy,
        },
        AngleDeg = p.AngleDeg,
    };

    /// <summary>The plane a wire record carries, as the contract hands it; an absent record or the world
    /// plane is null.</summary>
    public static SupportPlane? PlaneOf(LocalPlane? lp)
    {
        if (lp is null) return null;
        var plane = new SupportPlane(lp.Base switch
        {
            LocalPlane.Types.Base.Xz => SupportPlaneBase.XZ,
            LocalPlane.Types.Base.Yz => SupportPlaneBase.YZ,
            _ => SupportPlaneBase.XY,
        }, lp.AngleDeg);
        // The world plane reads as null, the same as an absent record. This is why SamePlane
        // treats a present world plane and a missing one as equal.
        return plane.IsWorld ? null : plane;
    }

    /// <summary>
    /// This compares the projections, so only what PlaneOf keeps matters, including the angle
    /// exactly.
    /// </summary>
    public static bool SamePlane(LocalPlane? a, LocalPlane? b) =>
        PlaneOf(a) == PlaneOf(b);

    /// <summary>Two line offsets agree within a millionth of a millimetre; an absent offset agrees only
    /// with an absent one.</summary>
    public static bool SameLineOffset(LineSectionOffset? a, LineSectionOffset? b) =>
        Math.Abs((a?.YMm ?? 0) - (b?.YMm ?? 0)) <= 1e-6 &&
        Math.Abs((a?.ZMm ?? 0) - (b?.ZMm ?? 0)) <= 1e-6 &&
        (a is null) == (b is null);

    /// <summary>
    /// As with line offsets, the null check keeps an absent offset from matching a present zero
    /// offset.
    /// </summary>
    public static bool SameSurfaceOffset(SurfaceSectionOffset? a, SurfaceSectionOffset? b) =>
        Math.Abs((a?.NormalMm ?? 0) - (b?.NormalMm ?? 0)) <= 1e-6 &&
        (a is null) == (b is null);

    /// <summary>
    /// An absent id and an id with empty bytes both read as ByteString.Empty and so agree.
    /// </summary>
    public static bool SameUuid(Uuid? a, Uuid? b) =>
        (a?.Value ?? ByteString.Empty).Equals(b?.Value ?? ByteString.Empty);

    public static SurfaceMemberType SurfaceType(Superstructure.Contracts.SurfaceKind k) => k switch
    {
        SurfaceKind.Wall => SurfaceMemberType.Wall,
        SurfaceKind.Plate => SurfaceMemberType.Plate,
        SurfaceKind.DeepBeam => SurfaceMemberType.DeepBeam,
        _ => SurfaceMemberType.Slab,
    };

    public static LoadCombinationKind CombinationKind(Superstructure.Contracts.CombinationKind k) => k switch
    {
        Superstructure.Contracts.CombinationKind.Sls => LoadCombinationKind.Sls,
        Superstructure.Contracts.CombinationKind.Uls => LoadCombinationKind.Uls,
        Superstructure.Contracts.CombinationKind.Accidental => LoadCombinationKind.Accidental,
        Superstructure.Contracts.CombinationKind.SlsCharacteristic => LoadCombinationKind.SlsCharacteristic,
        Superstructure.Contracts.CombinationKind.SlsFrequent => LoadCombinationKind.SlsFrequent,
        Superstructure.Contracts.CombinationKind.SlsQuasiPermanent => LoadCombinationKind.SlsQuasiPermanent,
        Superstructure.Contracts.CombinationKind.UlsEqu => LoadCombinationKind.UlsEqu,
        Superstructure.Contracts.CombinationKind.UlsStr => LoadCombinationKind.UlsStr,
        Superstructure.Contracts.CombinationKind.UlsGeo => LoadCombinationKind.UlsGeo,
        _ => LoadCombinationKind.Unspecified,
    };

    /// <summary>
    /// A wire kind with no contract name reads as Other. CombinationKind sends Other as
    /// Unspecified.
    /// </summary>
    public static Superstructure.Contracts.CombinationKind CombinationKindOf(LoadCombinationKind k) => k switch
    {
        LoadCombinationKind.Sls => Superstructure.Contracts.CombinationKind.Sls,
        LoadCombinationKind.Uls => Superstructure.Contracts.CombinationKind.Uls,
        LoadCombinationKind.Accidental => Superstructure.Contracts.CombinationKind.Accidental,
        LoadCombinationKind.SlsCharacteristic => Superstructure.Contracts.CombinationKind.SlsCharacteristic,
        LoadCombinationKind.SlsFrequent => Superstructure.Contracts.CombinationKind.SlsFrequent,
        LoadCombinationKind.SlsQuasiPermanent => Superstructure.Contracts.CombinationKind.SlsQuasiPermanent,
        LoadCombinationKind.UlsEqu => Superstructure.Contracts.CombinationKind.UlsEqu,
        LoadCombinationKind.UlsStr => Superstructure.Contracts.CombinationKind.UlsStr,
        LoadCombinationKind.UlsGeo => Superstructure.Contracts.CombinationKind.UlsGeo,
        _ => Superstructure.Contracts.CombinationKind.Unspecified,
    };

    /// <summary>A surface opening, from the contract's outline in metres to the model's millimetres.</summary>
    public static Opening Opening(IReadOnlyList<Superstructure.Contracts.Vec3d> outline, bool ellipse = false,
        IEnumerable<Opening>? stored = null)
    {
        var o = new Opening();
        // Each vertex rounds to the nearest millimetre, so 1.2344 m goes out as 1234.
        o.Outline.AddRange(outline.Select(Mm));
        // The style of a stored opening with the same ring travels along, so only its shape changes;
        // a style is set only where the shape differs from the stored one.
        var have = stored?.FirstOrDefault(t => SameRing(t.Outline, o.Outline))?.OutlineStyle;
        if (Style(have, ellipse) is { } style) o.OutlineStyle = style;
        return o;
    }

    /// <summary>The outline style with the asked shape, every other field of the held style intact. Null
    /// when the held style already has that shape.</summary>
    public static OutlineStyle? Style(OutlineStyle? have, bool ellipse)
    {
        // Null means the held style already has the asked shape, so nothing is written. An absent
        // held style counts as linear, so asking for a linear shape with no held style writes
        // nothing.
        if (IsEllipse(have) == ellipse) return null;
        // Cloning keeps every other field of the held style and leaves the stored record
        // untouched.
        var style = have?.Clone() ?? new OutlineStyle();
        style.Shape = ellipse ? OutlineShape.Ellipse : OutlineShape.Unspecified;
        return style;
    }

    public static bool IsEllipse(OutlineStyle? style) => style?.Shape == OutlineShape.Ellipse;

    /// <summary>The indices of the openings the model carries with an elliptical shape.</summary>
    public static IReadOnlyList<int> EllipseOpenings(IEnumerable<Opening> openings) =>
        openings.Select((o, i) => IsEllipse(o.OutlineStyle) ? i : -1).Where(i => i >= 0).ToList();

    /// <summary>
    /// Unlike the other comparisons, an absent point never agrees here, not even with another
    /// absent point, so a ring holding a null vertex never matches.
    /// </summary>
    public static bool SameIntVec(IntVec3? a, IntVec3? b) =>
        a is not null && b is not null && a.X == b.X && a.Y == b.Y && a.Z == b.Z;

    /// <summary>A block's own axes as a wire orientation. No axes and identity axes are both no wire
    /// field, so the field's presence alone means a turned block.</summary>
    public static BlockOrientation? Orientation(BlockAxes? a)
    {
        // Identity axes send no field, so a present field always means the block is turned.
        if (a is null || a.IsIdentity) return null;
        return Turn(a);
    }

    /// <summary>A block's axes as the wire carries them — bare vectors, identity included.</summary>
    public static BlockOrientation Turn(BlockAxes a) =>
        new() { X = V(a.X), Y = V(a.Y), Z = V(a.Z) };

    /// <summary>The axes a wire orientation carries, as the contract hands them; an absent record or
    /// the identity is null.</summary>
    public static BlockAxes? AxesOf(BlockOrientation? o)
    {
        if (o is null) return null;
        var axes = new BlockAxes(Vec(o.X), Vec(o.Y), Vec(o.Z));
        return axes.IsIdentity ? null : axes;
    }

    /// <summary>Two block orientations agree axis by axis within 1e-9; an absent record is the identity.</summary>
    public static bool SameOrientation(BlockOrientation? a, BlockOrientation? b)
    {
        // Both an absent record and identity axes fall back to the identity, so they agree with
        // each other.
        var x = AxesOf(a) ?? BlockAxes.Identity;
        var y = AxesOf(b) ?? BlockAxes.Identity;
        return SameVec(V(x.X), V(y.X), 1e-9) && SameVec(V(x.Y), V(y.Y), 1e-9) && SameVec(V(x.Z), V(y.Z), 1e-9);
    }

    /// <summary>The snap tolerance, written on both wire spellings (whole millimetres and microns);
    /// clearing it writes -1 to both.</summary>
    public static void SetSnapTolerance(DefinitionRules rules, double? toleranceM)
    {
        // The two tolerance fields are written together, so they never disagree. 0.0125 m gives 13
        // mm (rounding to even gives 12) and 12500 µm. The -1 marks a cleared tolerance.
        rules.SnapToleranceMm = toleranceM is double m ? (int)Math.Round(m * 1000) : -1;
        rules.SnapToleranceUm = toleranceM is double m2 ? (int)Math.Round(m2 * 1e6) : -1;
    }

    /// <summary>The model's snap tolerance, in metres: the microns field wins where the model carries
    /// it, the integer-millimetre field where it does not.</summary>
    public static double SnapToleranceM(ModelSettings s) =>
        s.HasSnapToleranceUm ? s.SnapToleranceUm / 1e6 : s.SnapTolerance / 1000.0;

    /// <summary>Two rings, index for index — no rotation equivalence applies.</summary>
    public static bool SamePolygon(IReadOnlyList<IntVec3> a, IReadOnlyList<IntVec3> b)
    {
        if (a.Count != b.Count) return false;
        for (var i = 0; i < a.Count; i++)
            if (!SameIntVec(a[i], b[i])) return false;
        return true;
    }

    /// <summary>Two non-empty rings agree up to a rotation of their starting point.</summary>
    public static bool SameRing(IReadOnlyList<IntVec3> a, IReadOnlyList<IntVec3> b)
    {
        // Two empty rings never agree, so an empty stored outline never lends its style to a new
        // opening.
        if (a.Count != b.Count || a.Count == 0) return false;
        for (var k = 0; k < a.Count; k++)
        {
            var same = true;
            // Each k is one starting offset into a; for a square [p0,p1,p2,p3] and b =
            // [p2,p3,p0,p1], k = 2 matches. Each check is O(n²) in the ring's length.
            for (var i = 0; same && i < a.Count; i++) same = SameIntVec(a[(i + k) % a.Count], b[i]);
            if (same) return true;
        }
        return false;
    }

    /// <summary>Two opening lists agree opening for opening and in order, and the second list carries
    /// no outline styles.</summary>
    public static bool SameOpenings(IReadOnlyList<Opening> a, IReadOnlyList<Opening> b) =>
        a.Count == b.Count
        && a.Zip(b).All(p => SamePolygon(p.First.Outline, p.Second.Outline)
                             && p.Second.OutlineStyle is null);

    internal static DofConstraint.Types.Kind KindOf(DofConstraint? c) =>
        c is null || c.Kind == DofConstraint.Types.Kind.Unspecified ? DofConstraint.Types.Kind.Free : c.Kind;

    /// <summary>
    /// Springs compare relative to the larger magnitude, so 1000 and 1000.000001 agree, while 0
    /// agrees only with 0. An unset or unspecified DOF reads as free on both sides.
    /// </summary>
    internal static bool SameDof(DofConstraint x, DofConstraint y) =>
        KindOf(x) == KindOf(y) && (KindOf(x) != DofConstraint.Types.Kind.Stiffness
            || Math.Abs(x.Stiffness - y.Stiffness) <= 1e-9 * Math.Max(Math.Abs(x.Stiffness), Math.Abs(y.Stiffness)));

    /// <summary>
    /// A null record, a free DOF or an unspecified kind all read as free. A spring's stiffness is
    /// scaled by toSi, the inverse of the factor used in Constraints.
    /// </summary>
    internal static Dof DofOf(DofConstraint? d, double toSi) => d?.Kind switch
    {
        DofConstraint.Types.Kind.Fixed => Dof.True,
        DofConstraint.Types.Kind.Stiffness => Dof.Spring(d.Stiffness * toSi),
        _ => Dof.False,
    };
}
