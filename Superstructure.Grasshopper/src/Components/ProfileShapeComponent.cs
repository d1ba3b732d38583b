/*
 * Backs every parametric profile shape with one abstract component. Each empty sealed subclass is
 * found by its runtime type in Shapes, which gives its shape and GUID. The shape in turn selects
 * the field table, built once from ProfileShapes, and the icon stem. The PassThroughComponent base
 * does the input and output work through that table, ObjectParam and Wrap.
 * FromCurveProfileComponent uses the perimeter table instead and overrides In and Out to turn a
 * curve into a ring of corners and back.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Superstructure.Contracts;

namespace Superstructure.Grasshopper.Components;

/// <summary>
/// A profile created from its dimensions, with one component per shape. Each component carries
/// its shape's parameters.
/// </summary>
public abstract class ProfileShapeComponent : PassThroughComponent<ProfileSpec>
{
    // The shape and the component GUID for each of them.
    static readonly Dictionary<System.Type, (ProfileShape Shape, System.Guid Guid)> Shapes = new()
    {
        [typeof(RectangleProfileComponent)] = (ProfileShape.Rectangle, new System.Guid("355a7bdf-77b2-4db7-a296-a63e751b93fd")),
        [typeof(CircleProfileComponent)] = (ProfileShape.Circle, new System.Guid("29b0bcf0-183d-4297-bf8a-44129aa4bbf0")),
        [typeof(IProfileComponent)] = (ProfileShape.IShape, new System.Guid("2d207747-47e1-42a2-99e2-8aeccd276cd0")),
        [typeof(ChsProfileComponent)] = (ProfileShape.CircularHollow, new System.Guid("66ff94d1-bb76-4bca-a81d-da711531af69")),
        [typeof(RhsProfileComponent)] = (ProfileShape.RectangularHollow, new System.Guid("ccd21024-f883-484a-8ed8-2d4f5f157112")),
        [typeof(ChannelProfileComponent)] = (ProfileShape.Channel, new System.Guid("807cf9d9-766a-4fd1-8ff2-38291ec7c7b1")),
        [typeof(AngleProfileComponent)] = (ProfileShape.Angle, new System.Guid("c8d53a13-3375-4f5a-b0e2-a80d0a61aaf8")),
        [typeof(TeeProfileComponent)] = (ProfileShape.Tee, new System.Guid("013815b2-dfa2-4e58-bc4b-4af46eece326")),
        [typeof(DoubleAngleProfileComponent)] = (ProfileShape.DoubleAngle, new System.Guid("5b02b487-e934-4793-89f2-08bab1566812")),
        [typeof(DoubleChannelProfileComponent)] = (ProfileShape.DoubleChannel, new System.Guid("9869d148-80dc-424f-b738-546588368024")),
        [typeof(CProfileComponent)] = (ProfileShape.CShape, new System.Guid("6f096af2-5a07-4fdf-9974-09fe7f45241f")),
        [typeof(ZProfileComponent)] = (ProfileShape.ZShape, new System.Guid("b1a1aa16-bc16-43df-9348-626aef32a642")),
        [typeof(CruciformProfileComponent)] = (ProfileShape.Cruciform, new System.Guid("ca4b6f42-5afa-44f2-a86b-522c8099849d")),
        [typeof(TrapezoidProfileComponent)] = (ProfileShape.Trapezoid, new System.Guid("da9ae155-78d6-4e73-a0ea-a092c7768324")),
        [typeof(EllipseProfileComponent)] = (ProfileShape.Ellipse, new System.Guid("17a61928-2afa-4fbb-bfe1-3e9eabe39437")),
        [typeof(EllipticalHollowProfileComponent)] = (ProfileShape.EllipseHollow, new System.Guid("65691a74-0220-41b2-8841-57a128fcf3a8")),
        [typeof(RoundedRectangleProfileComponent)] = (ProfileShape.RoundedRectangle, new System.Guid("027b8720-7cf2-4436-b17a-9722ceeba7df")),
        [typeof(RoundedRhsProfileComponent)] = (ProfileShape.RoundedRectangularHollow, new System.Guid("03dfaf75-312a-4683-8d9b-1902e1f2d831")),
        [typeof(CustomIProfileComponent)] = (ProfileShape.CustomI, new System.Guid("3d9ff620-954e-4fa4-9c6c-ecce7c656a72")),
    };

    /// <summary>
    /// Built once, during static initialisation, from Shapes' values. ToDictionary throws if two
    /// types map to the same shape, so each shape must appear once in Shapes.
    /// </summary>
    static readonly Dictionary<ProfileShape, PassThrough<ProfileSpec>> Tables = Shapes.Values
        .ToDictionary(s => s.Shape, s => ProfileShapes.Table(ProfileShapes.Of(s.Shape)));

    /// <summary>
    /// Has an entry for every shape in Shapes. Channel and CShape share the "c" stem.
    /// </summary>
    static readonly Dictionary<ProfileShape, string> IconStems = new()
    {
        [ProfileShape.Rectangle] = "rectangle",
        [ProfileShape.Circle] = "circle",
        [ProfileShape.IShape] = "i",
        [ProfileShape.CircularHollow] = "chs",
        [ProfileShape.RectangularHollow] = "rhs",
        [ProfileShape.Channel] = "c",
        [ProfileShape.Angle] = "angle",
        [ProfileShape.Tee] = "tee",
        [ProfileShape.DoubleAngle] = "double_angle",
        [ProfileShape.DoubleChannel] = "double_c",
        [ProfileShape.CShape] = "c",
        [ProfileShape.ZShape] = "z",
        [ProfileShape.Cruciform] = "x",
        [ProfileShape.Trapezoid] = "trapez",
        [ProfileShape.Ellipse] = "ellipse",
        [ProfileShape.EllipseHollow] = "elliptical_hollow",
        [ProfileShape.RoundedRectangle] = "rounded_rect",
        [ProfileShape.RoundedRectangularHollow] = "rounded_rhs",
        [ProfileShape.CustomI] = "custom_i",
    };

    protected ProfileShapeComponent() : base("Profiles") { }

    /// <summary>
    /// Looks up the runtime type, so a new subclass left out of Shapes makes Shape, Table,
    /// ComponentGuid and Icon throw KeyNotFoundException.
    /// </summary>
    ProfileShape Shape => Shapes[GetType()].Shape;
    /// <summary>
    /// Sealed, so a shape subclass cannot replace the table its shape selects.
    /// </summary>
    internal sealed override PassThrough<ProfileSpec> Table => Tables[Shape];

    /// <summary>
    /// Grasshopper identifies components in saved documents by this GUID, so an entry in Shapes
    /// must keep its GUID once documents use it.
    /// </summary>
    public sealed override Guid ComponentGuid => Shapes[GetType()].Guid;
    protected override Bitmap Icon => Icons.Profile(IconStems[Shape]);
    public override GH_Exposure Exposure => Shape is ProfileShape.Rectangle or ProfileShape.Circle or ProfileShape.IShape
        ? GH_Exposure.primary : GH_Exposure.secondary | GH_Exposure.obscure;

    /// <summary>
    /// The output parameter carries profiles, and Wrap puts each built spec into the goo that
    /// parameter holds.
    /// </summary>
    protected override IGH_Param ObjectParam() => new ProfileParam();
    protected override global::Grasshopper.Kernel.Types.IGH_Goo Wrap(ProfileSpec value) => new ProfileGoo(value);
}

public sealed class RectangleProfileComponent : ProfileShapeComponent { }
public sealed class CircleProfileComponent : ProfileShapeComponent { }
public sealed class IProfileComponent : ProfileShapeComponent { }
public sealed class ChsProfileComponent : ProfileShapeComponent { }
public sealed class RhsProfileComponent : ProfileShapeComponent { }
public sealed class ChannelProfileComponent : ProfileShapeComponent { }
public sealed class AngleProfileComponent : ProfileShapeComponent { }
public sealed class TeeProfileComponent : ProfileShapeComponent { }
public sealed class DoubleAngleProfileComponent : ProfileShapeComponent { }
public sealed class DoubleChannelProfileComponent : ProfileShapeComponent { }
public sealed class CProfileComponent : ProfileShapeComponent { }
public sealed class ZProfileComponent : ProfileShapeComponent { }
public sealed class CruciformProfileComponent : ProfileShapeComponent { }
public sealed class TrapezoidProfileComponent : ProfileShapeComponent { }
public sealed class EllipseProfileComponent : ProfileShapeComponent { }
public sealed class EllipticalHollowProfileComponent : ProfileShapeComponent { }
public sealed class RoundedRectangleProfileComponent : ProfileShapeComponent { }
public sealed class RoundedRhsProfileComponent : ProfileShapeComponent { }
public sealed class CustomIProfileComponent : ProfileShapeComponent { }

/// <summary>A profile from any closed planar curve: the practical way to get an arbitrary section.</summary>
public sealed class FromCurveProfileComponent : PassThroughComponent<ProfileSpec>
{
    public FromCurveProfileComponent() : base("Profiles") { }

    // Input accepts any curve; we convert it.
    internal override PassThrough<ProfileSpec> Table => Perimeters.Table;

    public override Guid ComponentGuid => new("b6aea2ad-7111-4519-9d99-1fba26015e09");
    protected override Bitmap Icon => Icons.Profile("perimeter");

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override IGH_Param ObjectParam() => new ProfileParam();
    protected override global::Grasshopper.Kernel.Types.IGH_Goo Wrap(ProfileSpec value) => new ProfileGoo(value);

    /// <summary>
    /// Converts an incoming field value before the table uses it. Values that are not curves pass
    /// through unchanged. A curve is reduced to its corners at the document scale with a tolerance
    /// of 0.0001. A reason from Corners is reported as a warning when no ring came back, and as a
    /// remark when one did.
    /// </summary>
    private protected override object In(PassField<ProfileSpec> f, object value, double scale, Notes notes)
    {
        if (value is not global::Rhino.Geometry.Curve curve) return value;
        var ring = Superstructure.Rhino.RhinoGeometry.Corners(curve, scale, 0.0001, out var reason);
        if (reason is not null) notes.Add(ring is null ? GH_RuntimeMessageLevel.Warning : GH_RuntimeMessageLevel.Remark, f.Name + ": " + reason);
        // A ring needs three or more corners to enclose an area. A 2-corner ring, or a null one,
        // becomes null; a 4-corner ring from a rectangle is returned as is.
        return ring is { Count: >= 3 } ? (object)ring : null;
    }

    /// <summary>
    /// The reverse of In: a ring of Vec3d corners becomes a curve again at the same scale, and any
    /// other value goes to the base conversion.
    /// </summary>
    protected override object Out(PassField<ProfileSpec> f, object value, double scale)
    {
        if (value is not IReadOnlyList<Vec3d> ring) return base.Out(f, value, scale);
        return MemberGeometry.RingCurve(ring, scale);
    }
}
