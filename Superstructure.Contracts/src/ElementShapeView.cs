using System.Linq;

namespace Superstructure.Contracts;

/// <summary>
/// The shape strokes a model element's records hold (<see cref="Monkey.Mwm.ShapeRecord"/>),
/// flattened for the plugin. Meters throughout — the model's internal unit
/// (<see cref="Geometry.LengthUnit"/>). Lives in Contracts rather than the SDK host's
/// <c>MwmInspectModel</c> because both the host and the Grasshopper Document's
/// <c>GH_SuperstructureElement</c> (which answers the same inspect calls) carry it — the
/// shared home they agreed on. Program and axis orientation is
/// <see cref="ElementCurve.FromShape"/>'s business, not this view's: <see cref="Axes"/>
/// is exactly the <c>[ex, ey, ez]</c> triple the visible geometry is built from.
/// </summary>
/// <remarks>
/// Vector fields flatten as float arrays (serviceable as JSON numbers) with typed accessors
/// over them — the same shape-construction tolerances as the Mesh3D.Validate check.
/// Init-only property setters keep the positional shape while making the object declarative
/// and immutable to callers.
/// </remarks>
public sealed record ElementShapeView
{
    /// <summary>The model's stroke edge index at the element's roots (0-based);
    /// <c>-1</c> when it has none (its <see cref="Curve"/> then needs a caller fallback).</summary>
    public int Edge { get; init; }
    /// <summary>Rest-configuration stroke first-pair endpoints <c>[ax, ay, az, bx, by, bz]</c>, meters.</summary>
    public float[] RestM { get; init; }
    /// <summary>Per-record stroke orientation triads, record-major <c>[ex; ey; ez]</c> concatenated.</summary>
    public float[] Axes { get; init; }
    /// <summary>1D knot positions along <see cref="RestM"/>, meters, ascending, first = root A.</summary>
    public float[] KnotsM { get; init; }
    /// <summary>Displaced polyline position, meters: root A first, root B last.</summary>
    public float[] PositionM { get; init; }
    /// <summary>Per-record 6-vector rotation-vector displacements, record-major; radians.</summary>
    public float[] RotationRad { get; init; }

    /// <summary>
    /// The explicit constructor keeps positional construction alongside the init-only properties.
    /// Parameter names equal the property names, so named arguments read the same either way.
    /// </summary>
    public ElementShapeView(
        int Edge,
        float[] RestM,
        float[] Axes,
        float[] KnotsM,
        float[] PositionM,
        float[] RotationRad)
    {
        // The arrays are stored as given, with no copy and no length check. A caller that later
        // mutates one changes this view, and RestI, RestJ and Axis index straight into them.
        this.Edge = Edge;
        this.RestM = RestM;
        this.Axes = Axes;
        this.KnotsM = KnotsM;
        this.PositionM = PositionM;
        this.RotationRad = RotationRad;
    }

    /// <summary>Stroke endpoint A (root A) at rest, meters.</summary>
    public Vec3d RestI => new(RestM[0], RestM[1], RestM[2]);
    /// <summary>Stroke endpoint B (root B) at rest, meters.</summary>
    public Vec3d RestJ => new(RestM[3], RestM[4], RestM[5]);
    /// <summary>Orientation triad of record <paramref name="i"/>: its local x, y, z axes.</summary>
    public Vec3d Axis(int i) => new(Axes[3 * i], Axes[3 * i + 1], Axes[3 * i + 2]);
    /// <summary>False when the element has no real shape data — callers then draw the
    /// connection-line fallback (Mesh3D.Validate's <c>initNoShape</c> case, e.g. ordinary tied
    /// trusses).</summary>
    public bool HasShape => KnotsM.Length >= 2 && RestM.Length >= 6 && Axes.Length >= 9;

    /// <summary>
    /// This element's visible shape as an <see cref="ElementCurve"/> (produced by Core v2.5's
    /// <see cref="Extraction.MwmExtraction.ExtractElementCurve"/>, now carried in the inspect
    /// response and turned back into a fully local object by
    /// <see cref="ElementCurve.FromShape"/>), oriented so its source end — the end
    /// meeting <paramref name="restA"/> — is evaluated at parameter 0, with the displacement
    /// field intact all the way out to both roots. Null when the element has no shape
    /// (<see cref="HasShape"/> false). The end nearest <paramref name="restA"/> is the same rule
    /// the bridge's face and Mesh3D.Validate apply.
    /// </summary>
    public ElementCurve? Curve(Vec3d restA, Vec3d restB)
    {
        // This check must come before any accessor runs. Axis(2) reads Axes[6..8] and RestJ reads
        // RestM[3..5], so shorter arrays would throw rather than fall back. Two knots is the least
        // that still gives a segment.
        if (!HasShape)
            return null;

        // Only the first triad, Axis(0) to Axis(2), is passed as the orientation. Any later
        // records in Axes do not reach the curve through this call.
        var curve = ElementCurve.FromShape(
            RestI, RestJ, Axis(0), Axis(1), Axis(2),
            KnotsM, PositionM, RotationRad);
        // FromShape may still decline valid-length data; that also maps to null, the same answer
        // as no shape.
        if (curve == null)
            return null;
        // Orientation is chosen by comparing this view's rest end A against the two given rest
        // points. On a tie the curve is kept as built. For example, RestI 0.0 m from restA and 0.0
        // m from restB returns curve unreversed.
        return RestI.DistanceTo(restA) <= RestI.DistanceTo(restB)
            ? curve
            : curve.Reversed();
    }

    /// <summary>
    /// The out order mirrors the constructor, so a deconstructed view can be rebuilt positionally.
    /// </summary>
    public void Deconstruct(
        out int Edge,
        out float[] RestM,
        out float[] Axes,
        out float[] KnotsM,
        out float[] PositionM,
        out float[] RotationRad)
    {
        // The outputs are the same array references the view holds, not copies.
        Edge = this.Edge;
        RestM = this.RestM;
        Axes = this.Axes;
        KnotsM = this.KnotsM;
        PositionM = this.PositionM;
        RotationRad = this.RotationRad;
    }
}
