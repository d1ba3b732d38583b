/*
 * Makes ProfileSpec values through PassThroughComponent, with each component tied to one table of
 * fields. ProfileShapeComponent chooses that table and the icon from its abstract Kind. Every
 * sealed subclass fixes one shape: it passes the shape to the base on creation and returns it from
 * Kind, which is what a component read back from IO relies on. FromCurveProfileComponent uses the
 * perimeter table instead and overrides In and Out, so a wired curve enters as its list of corners
 * and a ring leaves as a Rhino curve again.
 */
using System.Collections.Generic;
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using Grasshopper2.Parameters.Standard;
using Grasshopper2.UI.Icon;
using Rhino.Geometry;
using Superstructure.Contracts;
using Superstructure.Rhino;
using AnyTable = Superstructure.Contracts.PassThrough<Superstructure.Contracts.ProfileSpec>;

namespace Superstructure.Grasshopper2.Components;

/// <summary>
/// A <see cref="ProfileShapeComponent">profile of a shape</see> — rectangle, I, channel, … — passed
/// through its shape's table.
/// </summary>
public abstract class ProfileShapeComponent : PassThroughComponent<ProfileSpec>
{
    /// <summary>
    /// Icon stem for each shape; IconName indexes this with Kind, so every shape a subclass returns
    /// needs an entry here or the lookup throws KeyNotFoundException. For DoubleAngle the name
    /// becomes double_angle_profile_icon_10x10@2x, and Channel and CShape share the stem c, so both
    /// show the same icon.
    /// </summary>
    private static readonly Dictionary<ProfileShape, string> IconStems = new()
    {
        [ProfileShape.Rectangle] = "rectangle", [ProfileShape.Circle] = "circle", [ProfileShape.IShape] = "i", [ProfileShape.CircularHollow] = "chs",
        [ProfileShape.RectangularHollow] = "rhs", [ProfileShape.Channel] = "c", [ProfileShape.Angle] = "angle", [ProfileShape.Tee] = "tee",
        [ProfileShape.DoubleAngle] = "double_angle", [ProfileShape.DoubleChannel] = "double_c", [ProfileShape.CShape] = "c", [ProfileShape.ZShape] = "z",
        [ProfileShape.Cruciform] = "x", [ProfileShape.Trapezoid] = "trapez", [ProfileShape.Ellipse] = "ellipse", [ProfileShape.EllipseHollow] = "elliptical_hollow",
        [ProfileShape.RoundedRectangle] = "rounded_rect", [ProfileShape.RoundedRectangularHollow] = "rounded_rhs", [ProfileShape.CustomI] = "custom_i",
    };

    /// <summary>
    /// On creation the base gets the table of the shape argument, while Table later answers from
    /// Kind; each subclass passes the same shape it returns as Kind, so the two agree.
    /// </summary>
    protected ProfileShapeComponent(ProfileShape shape)
        : base(ProfileShapes.TableOf(shape), "Profiles") { }

    /// <summary>
    /// Read back from IO there is no shape argument, so the table comes only from Kind through
    /// Table.
    /// </summary>
    protected ProfileShapeComponent(IReader reader)
        : base(reader) { }

    /// <summary>
    /// Sealed, so no shape subclass can pair its Kind with another shape's table.
    /// </summary>
    protected sealed override AnyTable Table => ProfileShapes.TableOf(Kind);

    /// <summary>The shape this component makes.</summary>
    protected abstract ProfileShape Kind { get; }

    /// <summary>The app's icon for this shape.</summary>
    protected sealed override string IconName => IconStems[Kind] + "_profile_icon_10x10@2x";
}

/// <summary>A rectangular profile.</summary>
[IoId("355a7bdf-77b2-4db7-a296-a63e751b93fd")]
public sealed class RectangleProfileComponent : ProfileShapeComponent
{
    /// <summary>
    /// Both the new component's shape and Kind name ProfileShape.Rectangle; the same pairing holds
    /// in every shape class below, each differing only in the shape it names.
    /// </summary>
    public RectangleProfileComponent() : base(ProfileShape.Rectangle) { }
    public RectangleProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.Rectangle;
}

/// <summary>A circular profile.</summary>
[IoId("29b0bcf0-183d-4297-bf8a-44129aa4bbf0")]
public sealed class CircleProfileComponent : ProfileShapeComponent
{
    public CircleProfileComponent() : base(ProfileShape.Circle) { }
    public CircleProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.Circle;
}

/// <summary>An I profile.</summary>
[IoId("2d207747-47e1-42a2-99e2-8aeccd276cd0")]
public sealed class IProfileComponent : ProfileShapeComponent
{
    public IProfileComponent() : base(ProfileShape.IShape) { }
    public IProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.IShape;
}

/// <summary>A CHS profile.</summary>
[IoId("66ff94d1-bb76-4bca-a81d-da711531af69")]
public sealed class ChsProfileComponent : ProfileShapeComponent
{
    /// <summary>
    /// CircularHollow maps to the chs stem, so its icon is chs_profile_icon_10x10@2x.
    /// </summary>
    public ChsProfileComponent() : base(ProfileShape.CircularHollow) { }
    public ChsProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.CircularHollow;
}

/// <summary>An RHS profile.</summary>
[IoId("ccd21024-f883-484a-8ed8-2d4f5f157112")]
public sealed class RhsProfileComponent : ProfileShapeComponent
{
    public RhsProfileComponent() : base(ProfileShape.RectangularHollow) { }
    public RhsProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.RectangularHollow;
}

/// <summary>A channel profile.</summary>
[IoId("807cf9d9-766a-4fd1-8ff2-38291ec7c7b1")]
public sealed class ChannelProfileComponent : ProfileShapeComponent
{
    public ChannelProfileComponent() : base(ProfileShape.Channel) { }
    public ChannelProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.Channel;
}

/// <summary>An angle profile.</summary>
[IoId("c8d53a13-3375-4f5a-b0e2-a80d0a61aaf8")]
public sealed class AngleProfileComponent : ProfileShapeComponent
{
    public AngleProfileComponent() : base(ProfileShape.Angle) { }
    public AngleProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.Angle;
}

/// <summary>A tee profile.</summary>
[IoId("013815b2-dfa2-4e58-bc4b-4af46eece326")]
public sealed class TeeProfileComponent : ProfileShapeComponent
{
    public TeeProfileComponent() : base(ProfileShape.Tee) { }
    public TeeProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.Tee;
}

/// <summary>A double-angle profile.</summary>
[IoId("5b02b487-e934-4793-89f2-08bab1566812")]
public sealed class DoubleAngleProfileComponent : ProfileShapeComponent
{
    public DoubleAngleProfileComponent() : base(ProfileShape.DoubleAngle) { }
    public DoubleAngleProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.DoubleAngle;
}

/// <summary>A double-channel profile.</summary>
[IoId("9869d148-80dc-424f-b738-546588368024")]
public sealed class DoubleChannelProfileComponent : ProfileShapeComponent
{
    public DoubleChannelProfileComponent() : base(ProfileShape.DoubleChannel) { }
    public DoubleChannelProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.DoubleChannel;
}

/// <summary>A C profile.</summary>
[IoId("6f096af2-5a07-4fdf-9974-09fe7f45241f")]
public sealed class CProfileComponent : ProfileShapeComponent
{
    /// <summary>
    /// Kind is CShape rather than Channel, so the table comes from ProfileShapes.TableOf(CShape),
    /// even though the icon stem is the same c.
    /// </summary>
    public CProfileComponent() : base(ProfileShape.CShape) { }
    public CProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.CShape;
}

/// <summary>A Z profile.</summary>
[IoId("b1a1aa16-bc16-43df-9348-626aef32a642")]
public sealed class ZProfileComponent : ProfileShapeComponent
{
    public ZProfileComponent() : base(ProfileShape.ZShape) { }
    public ZProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.ZShape;
}

/// <summary>A cruciform profile.</summary>
[IoId("ca4b6f42-5afa-44f2-a86b-522c8099849d")]
public sealed class CruciformProfileComponent : ProfileShapeComponent
{
    public CruciformProfileComponent() : base(ProfileShape.Cruciform) { }
    public CruciformProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.Cruciform;
}

/// <summary>A trapezoid profile.</summary>
[IoId("da9ae155-78d6-4e73-a0ea-a092c7768324")]
public sealed class TrapezoidProfileComponent : ProfileShapeComponent
{
    public TrapezoidProfileComponent() : base(ProfileShape.Trapezoid) { }
    public TrapezoidProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.Trapezoid;
}

/// <summary>An ellipse profile.</summary>
[IoId("17a61928-2afa-4fbb-bfe1-3e9eabe39437")]
public sealed class EllipseProfileComponent : ProfileShapeComponent
{
    public EllipseProfileComponent() : base(ProfileShape.Ellipse) { }
    public EllipseProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.Ellipse;
}

/// <summary>An elliptical-hollow profile.</summary>
[IoId("65691a74-0220-41b2-8841-57a128fcf3a8")]
public sealed class EllipticalHollowProfileComponent : ProfileShapeComponent
{
    /// <summary>
    /// The shape is EllipseHollow while its stem is elliptical_hollow, giving
    /// elliptical_hollow_profile_icon_10x10@2x.
    /// </summary>
    public EllipticalHollowProfileComponent() : base(ProfileShape.EllipseHollow) { }
    public EllipticalHollowProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.EllipseHollow;
}

/// <summary>A rounded-rectangle profile.</summary>
[IoId("027b8720-7cf2-4436-b17a-9722ceeba7df")]
public sealed class RoundedRectangleProfileComponent : ProfileShapeComponent
{
    public RoundedRectangleProfileComponent() : base(ProfileShape.RoundedRectangle) { }
    public RoundedRectangleProfileComponent(IReader reader) : base(reader) { }
    /// <summary>
    /// RoundedRectangle maps to the stem rounded_rect, and RoundedRectangularHollow below maps to
    /// rounded_rhs.
    /// </summary>
    protected override ProfileShape Kind => ProfileShape.RoundedRectangle;
}

/// <summary>A rounded-RHS profile.</summary>
[IoId("03dfaf75-312a-4683-8d9b-1902e1f2d831")]
public sealed class RoundedRhsProfileComponent : ProfileShapeComponent
{
    public RoundedRhsProfileComponent() : base(ProfileShape.RoundedRectangularHollow) { }
    public RoundedRhsProfileComponent(IReader reader) : base(reader) { }
    protected override ProfileShape Kind => ProfileShape.RoundedRectangularHollow;
}

/// <summary>A custom I profile.</summary>
[IoId("3d9ff620-954e-4fa4-9c6c-ecce7c656a72")]
public sealed class CustomIProfileComponent : ProfileShapeComponent
{
    /// <summary>A new profile of this shape.</summary>
    public CustomIProfileComponent() : base(ProfileShape.CustomI) { }

    /// <summary>A profile record from IO.</summary>
    public CustomIProfileComponent(IReader reader) : base(reader) { }

    /// <summary>
    /// Kind is CustomI rather than IShape, so the table comes from ProfileShapes.TableOf(CustomI)
    /// and the icon stem is custom_i.
    /// </summary>
    protected override ProfileShape Kind => ProfileShape.CustomI;
}

/// <summary>
/// A profile from a closed planar curve: the curve's corners are the profile's perimeter, the rest
/// is passed through the perimeter table as wired.
/// </summary>
[IoId("b6aea2ad-7111-4519-9d99-1fba26015e09")]
public sealed class FromCurveProfileComponent : PassThroughComponent<ProfileSpec>
{
    /// <summary>
    /// The table passed to the base and the one Table returns are both Perimeters.Table, so a new
    /// and a read-back component use the same fields.
    /// </summary>
    public FromCurveProfileComponent() : base(Perimeters.Table, "Profiles") { }
    public FromCurveProfileComponent(IReader reader) : base(reader) { }

    protected override AnyTable Table => Perimeters.Table;

    /// <summary>The app's icon.</summary>
    protected override string IconName => "perimeter_profile_icon_10x10@2x";

    /// <summary>A curve is read as its corners.</summary>
    protected override object? In(PassField<ProfileSpec> f, object? value, Units units, IDataAccess access)
    {
        // Any value that Geometry.Curve does not read as a curve gets the base conversion for this
        // field.
        if (Geometry.Curve(value) is not { } curve)
            return base.In(f, value, units, access);

        // Corners are read with the document's metres-per-unit scale and the fixed 0.0001
        // argument; the ring may be null, and a remark may come with a ring or without one.
        List<Vec3d>? ring = RhinoGeometry.Corners(curve, units.MetresPerUnit, 0.0001, out var remark);
        // For example, a curve read as two corners with no remark returns null without any
        // message, while a null ring with a remark adds a warning and also returns null.
        if (remark is not null)
        {
            // No ring at all is a warning; a ring that was read with a note is a remark.
            if (ring is null)
                access.AddWarning(f.Name, $"{f.Name}: {remark}");
            else
                access.AddRemark(f.Name, $"{f.Name}: {remark}");
        }

        // Fewer than three corners make no area.
        return ring is null || ring.Count < 3 ? null : ring;
    }

    /// <summary>The ring as a Rhino curve, handed on as a curve.</summary>
    protected override object? Out(PassField<ProfileSpec> f, object? value, double scale)
    {
        // Values other than a list of Vec3d get the base output conversion.
        if (value is not IReadOnlyList<Vec3d> ring)
            return base.Out(f, value, scale);
        // The flag tells RingCurve whether the ring is an EllipseRing, and the scale is handed on
        // with it.
        return RhinoGeometry.RingCurve(ring, value is EllipseRing, scale);
    }
}
